/*
 * Dialog view model that lists expired products and closes with true when OK is pressed. On open
 * it reads a list of CurrentExpiredFeature from the dialog parameters. It then rebuilds
 * ExpiredOrders with one ExpiredProductModel per entry, using a display name from FeatureNameTool
 * and an order line formatted from a localized resource.
 */
using Module.Base.Activity.Model;
using Module.Base.ViewModel.DialogWindow;
using Project.Enums.Control;
using Prism.Commands;
using Service.DllResSvrLibrary;
using Service.DllResSvrLibrary.Model;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using Utilities.Extensions;

namespace Module.Base.Activity.ViewModel
{
    public class ExpiredFeatureViewModel : DialogWindowBase
    {
        public DelegateCommand OKCommand { get; set; }

        public ObservableCollection<ExpiredProductModel> ExpiredOrders { get; } = new ObservableCollection<ExpiredProductModel>();
        public ExpiredFeatureViewModel()
        {
            OKCommand = new DelegateCommand(OnOk);
        }

        private void OnOk()
        {
            CloseDialog(true);
        }

        public override void DialogOpened(Prism.Services.Dialogs.IDialogParameters parameters)
        {
            base.DialogOpened(parameters);
            // The opener must store a List<CurrentExpiredFeature> under the string form of
            // Parameter1, because GetValue looks the list up by that exact key and type.
            var Features = parameters.GetValue<List<CurrentExpiredFeature>>(DialogWindowParameter.Parameter1.ToString());
            CreateExpiredModel(Features);
        }
        private void CreateExpiredModel(List<CurrentExpiredFeature> ExpiredFeatures)
        {
            // The same flag goes by ref into every GetName call, so each call sees whatever the
            // previous entry left in it.
            bool isToolkit = false;
            // Clearing first keeps a reopened dialog from showing rows twice.
            ExpiredOrders.Clear();
            ExpiredFeatures.ForEach(i =>
            {
                var name = Activity.Utilities.FeatureNameTool.GetName(i.FeatureName, Utilities.FeatureEnun.feature, ref isToolkit);
                // FeatureCode keeps the raw feature name and FeatureName the display name. OrderID
                // is the localized order text with the order ID substituted in.
                ExpiredOrders.Add(new ExpiredProductModel() 
                {
                    FeatureName = name,
                    FeatureCode=i.FeatureName ,
                    OrderID = GetResourceValue("DroidKit_Expired_Order").Format(i.OrderID), 
                    ProductID = i.ProductID,
                    isExitsOtherOrder=i.isExitsOtherOrder
                });
            });
        }
    }
}
