/*
 * Bindable model for one order: order ID, email, limit, time text and the list of its FeatureModel
 * items, which the constructor creates empty. IsLastItem, IsPopupOpen and IsFeatrue notify
 * bindings when they change, while the other members are plain values. The two hover commands open
 * and close the order's popup.
 */
using System;
using System.Collections.Generic;
using Module.Base.Model.Activation.Preferences;
using Prism.Commands;

namespace Module.Base.Model.Activation.Preferences
{
    public class OrderModel : ModelBase
    {
        /// <summary>
        /// 产品ID
        /// </summary>
        public int ProductionID { get; set; }



        /// <summary>
        /// bool是否时最后一个订单
        /// </summary>
        bool isLastItem;
        bool isPopupOpen;

        public string OrderID { get; set; }
        public string Email { get; set; }
        public List<FeatureModel> Features { get; set; }
        public string Limit { get; set; }
      
        /// <summary>
        /// "--" is shown until a real time text is assigned.
        /// </summary>
        public string Time { get; set; }="--";
        public bool IsFullOrder { get; set; }
        public bool IsLastItem { get => isLastItem; set => SetProperty(ref isLastItem, value); }
        public bool IsPopupOpen { get => isPopupOpen; set => SetProperty(ref isPopupOpen, value); }

        public DelegateCommand<Object> SignOutCommand { get; set; }
        public DelegateCommand CommandMouseOver { get; set; }
        public DelegateCommand CommandMouseLeave { get; set; }


        bool _IsFeatrue;
        public bool IsFeatrue { get => _IsFeatrue; set => SetProperty(ref _IsFeatrue, value); }
        public OrderModel()
        {
            Features = new List<FeatureModel>();
            CommandMouseOver = new DelegateCommand(OnCommandMouseOver);
            CommandMouseLeave = new DelegateCommand(OnCommandMouseLeave);
        }

        private void OnCommandMouseLeave()
        {
            IsPopupOpen = false;
        }

        private void OnCommandMouseOver()
        {
            // Resetting to false first makes the change notify even when the popup was already
            // open.
            IsPopupOpen = false;
            IsPopupOpen = true;
        }
    }
}
