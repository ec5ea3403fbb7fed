using CommonServiceLocator;
using Module.Base.Activity.Utilities;
using Module.Base.Model.Activation.Preferences;
using Prism.Commands;
using Prism.Services.Dialogs;
using Service.DllResSvrLibrary;
using Service.DllResSvrLibrary.Model;
using System.Collections.ObjectModel;

namespace Module.Base.ViewModel.DialogWindow.Activation.Preferences
{
    /// <summary>
    /// The orders bought on this computer with their features, as the registration service keeps
    /// them. A feature bound or replaced from here reloads the list.
    /// </summary>
    public class PrefernecesViewModel : DialogWindowBase
    {
        public ObservableCollection<OrderModel> Orders { get; } = new ObservableCollection<OrderModel>();

        public DelegateCommand CommandClose { get; }

        public PrefernecesViewModel()
        {
            CommandClose = new DelegateCommand(() => CloseDialog(false));
        }

        public override string GetTitle()
        {
            return GetResourceValue("Order_Setting_Title");
        }

        public override void DialogOpened(IDialogParameters parameters)
        {
            LoadOrders();
        }

        private void LoadOrders()
        {
            Orders.Clear();
            foreach (OrderInfomation info in ServiceLocator.Current.GetInstance<IRegisterService>().GetAllOrderInfo())
            {
                OrderModel order = new OrderModel
                {
                    ProductionID = info.ProductID,
                    OrderID = info.OrderID,
                    Email = info.Email,
                    Limit = info.LimitFeature,
                    Time = string.IsNullOrEmpty(info.OverTime) ? "--" : info.OverTime
                };
                foreach (string code in info.Features ?? new System.Collections.Generic.List<string>())
                {
                    bool isToolkit = false;
                    FeatureModel feature = new FeatureModel
                    {
                        ProductID = info.ProductID,
                        NameCode = code,
                        Name = FeatureNameTool.GetName(code, FeatureEnun.feature, ref isToolkit),
                        IsToolkit = isToolkit,
                        orderID = info.OrderID,
                        email = info.Email,
                        Order = order,
                        Time = order.Time,
                        LockVisibility = !info.hadBindCode,
                        IsCanOperation = info.hadBindCode
                    };
                    feature.RefreshView += isChanged =>
                    {
                        if (isChanged)
                        {
                            LoadOrders();
                        }
                    };
                    order.Features.Add(feature);
                }
                order.IsFeatrue = order.Features.Count > 0;
                Orders.Add(order);
            }
            if (Orders.Count > 0)
            {
                Orders[Orders.Count - 1].IsLastItem = true;
            }
        }
    }
}
