/*
 * Dialog view model that lets the user choose which bound order supplies a feature. DialogOpened
 * stores the (name code, product ID) pair in Product, then CreateProductView asks IRegisterService
 * for all orders and builds one ProductModel for each order that contains the feature and has a
 * bound code. The row for the current product is preselected. OK saves the selected row's
 * ProductID for the feature through UpdatelocalProductConfig and closes with that call's result;
 * Cancel closes with false.
 */
using Module.Base.Model.Activation.Preferences;
using Module.Base.ViewModel.DialogWindow;
using Project.Enums.Control;
using Prism.Commands;
using Service.DllResSvrLibrary;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Utilities.EncryptAndDecrypt;
using Utilities.Extensions;


namespace Module.Base.Activity.ViewModel
{
    public class ReplaceProductViewModel : DialogWindowBase
    {
        public DelegateCommand OKCommand { get; set; }
        public DelegateCommand CancelCommand { get; set; }

        public DelegateCommand<object> SwitchChangeCommand { get; set; }
        public ObservableCollection<ProductModel> Products { get; } = new ObservableCollection<ProductModel>();

       

        /// <summary>
        /// Set by DialogOpened. Its NameCode filters the orders and names the feature in OnOK, and
        /// its ProductID picks the initial selection, so OnOK and CreateProductView depend on it
        /// being set first.
        /// </summary>
        FeatureModel Product;
        public ReplaceProductViewModel()
        {
            OKCommand = new DelegateCommand(OnOK);
            CancelCommand = new DelegateCommand(OnCancel);
            SwitchChangeCommand=new DelegateCommand<object>(OnSwitch);
        }

        private void OnSwitch(object obj)
        {
            var isenable=(obj as ProductModel).isEnabel;
        }
        private void OnCancel()
        {
           CloseDialog(false);
        }

        private void OnOK()
        { 
            // Takes the first selected row. IsSelected is set only for the preselected row in this
            // class.
            var product=Products.Where(j=>j.IsSelected).FirstOrDefault();
            var result=CommonServiceLocator.ServiceLocator.Current.GetInstance<IRegisterService>().UpdatelocalProductConfig(Product.NameCode, product.ProductID);
            CloseDialog(result);
        }

        public override void DialogOpened(Prism.Services.Dialogs.IDialogParameters parameters)
        {
            base.DialogOpened(parameters);
            // The parameter must be a (string, int) value tuple, which is the shape
            // FeatureModel.OnReplace passes.
            var infos = parameters.GetValue<(string, int)>(DialogWindowParameter.Parameter1.ToString());
            Product = new FeatureModel() { NameCode= infos.Item1, ProductID =infos.Item2};
            CreateProductView();
        }

        private void CreateProductView() {
            Products.Clear();
            CommonServiceLocator.ServiceLocator.Current.GetInstance<IRegisterService>().GetAllOrderInfo().ForEach(i => {
                // An order qualifies only when its Features list contains this feature's code and
                // hadBindCode is true.
                if (i.Features.Contains(Product.NameCode) && i.hadBindCode)
                {
                  
                        ProductModel productModel = new ProductModel() {
                        ProductID = i.ProductID,
                        FeatureCode = i.Features,
                        OrderID = i.OrderID.AESDecrypt()
                    };
                    // Both branches below overwrite this default.
                    string timestring="--";

                    // An empty or null OverTime means the order has no end, so the "forever" text
                    // is shown.
                    if (string.IsNullOrEmpty(i.OverTime))
                    {
                        timestring = GetResourceValue("DroidKit_User_Forever");
                    }
                    else
                    {
                        // Keeps only the first 10 characters, so a 19-character timestamp is cut
                        // to its date part. A string shorter than 10 characters makes Substring
                        // throw.
                        timestring = i.OverTime.Substring(0, 10);
                    }
                    // The error text sets the row state. With "expire" the row shows the expired
                    // text plus the limit summary and is disabled. With "bind" it shows the end
                    // time plus the over-limit text and is disabled. Any other value shows the end
                    // time plus the limit summary and enables the row.
                    if("expire".Equals(i.error))
                    {
                        productModel.ExpiredTime=GetResourceValue("Activate_Expired");
                        // A null userDevice list counts as 0 devices in the status text.
                        productModel.LimitStr = GetResourceValue("Droick_Limited") + ": " + Activity.Utilities.FeatureNameTool.GetStatus(i.Max_used_Limited, i.Max_Bind_Limited, i.userDevice == null ? 0 : i.userDevice.Count, i.alreadyBindCount);
                        productModel.isEnabel = false;
                    }
                    else if("bind".Equals(i.error))
                    {
                        productModel.ExpiredTime=GetResourceValue("DroidKit_User_Time")+":" + timestring;
                        productModel.LimitStr=GetResourceValue("Activate_Morethan");
                        productModel.isEnabel = false;
                    }
                    else
                    {
                        productModel.ExpiredTime=GetResourceValue("DroidKit_User_Time")+": "+ timestring;
                        productModel.LimitStr=GetResourceValue("Droick_Limited")+": " + Activity.Utilities.FeatureNameTool.GetStatus(i.Max_used_Limited, i.Max_Bind_Limited, i.userDevice == null ? 0 : i.userDevice.Count, i.alreadyBindCount);
                        productModel.isEnabel = true;
                    }
                    Products.Add(productModel);
                }
            });
            // Preselects the row whose ProductID equals the one passed in; if no row matches,
            // nothing starts selected.
            if (Products.FirstOrDefault(j => j.ProductID == Product.ProductID) != null) 
            {
                Products.FirstOrDefault(j => j.ProductID == Product.ProductID).IsSelected = true;

            }
            // After the rows are built, the Desc extension is applied to the collection, keyed on
            // isEnabel.
            Products.Desc(j => j.isEnabel);
        }
    }
}
