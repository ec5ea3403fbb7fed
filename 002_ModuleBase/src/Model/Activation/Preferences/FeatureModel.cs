/*
 * Bindable model for one feature of an order in the activation preferences, holding display state
 * such as time, limits, popup, lock and refresh flags. The hover commands open and close a popup.
 * ReplaceCommand opens the replace-product dialog with a feature's code and product ID and passes
 * the dialog's result on through RefreshView. ActicatedCommand asks for confirmation, then on a
 * worker thread binds this product to the decrypted email and order ID, syncs registration info,
 * and updates the view on the main thread.
 */
using System;
using System.Collections.Generic;
using Module.Base.ViewModel;
using Prism.Commands;
using System.Windows;
using Project.Enums.Control;
using Service.DllResSvrLibrary;
using System.Diagnostics;
using Utilities;
using Project.DB.Config.Model;
using Utilities.ThreadInvoke;
using Utilities.EncryptAndDecrypt;
using Utilities.Extensions;

namespace Module.Base.Model.Activation.Preferences
{
    public class FeatureModel : ViewModelBase
    {
        /// <summary>
        /// "--" is the placeholder shown until a real limit text is assigned.
        /// </summary>
        public string SimpleLimited { get; set; }="--";
        /// <summary>
        /// 产品ID
        /// </summary>
        public int ProductID { get; set; }






       
        /// <summary>
        /// Backing field for Time, showing "--" until an expiry time is set.
        /// </summary>
        string _time="--";
        




        /// <summary>
        /// _isPopupOpen
        /// </summary>
        bool isPopupOpen;
        /// <summary>
        /// _LockVisibility
        /// </summary>
        bool _LockVisibility;
        bool _isRefresh;
        string _orderID;
        string _NameCode;
        string _DetailLimited;
        bool isLastItem;
        bool isTimeWarning;
        bool isCanOperation;
        bool _isExistOther;
        List<string> _featureList;
        bool _IsToolkit;

        #region command 
        public DelegateCommand CommandMouseOver { get; set; }
        public DelegateCommand CommandMouseLeave { get; set; }
        #endregion

        #region 构造
        public FeatureModel()
        {
            CommandMouseOver = new DelegateCommand(OnCommandMouseOver);
            CommandMouseLeave = new DelegateCommand(OnCommandMouseLeave);
            ReplaceCommand=new DelegateCommand<Object>(OnReplace);
            ActicatedCommand=new DelegateCommand<object>(OnActicated);
        }


        #endregion
        /// <summary>
        /// The confirmation text uses the decrypted order ID and the feature Name; nothing is bound
        /// unless the user answers with a confirming choice.
        /// </summary>
        private void OnActicated(object arg)
        {
          
                bool isConfirmed = OpenConfirmationWindow(

                                GetResourceValue("Order_Setting_Bind_Alert_Tip").Format(orderID.AESDecrypt(),Name),
                                GetResourceValue("Order_Setting_Bind_Alert_Title").Format(Name),
                                Project.Enums.Control.ConfirmWindow.ConfirmWindowButtonType.YesNo,

                                "",

                                "",
                                "");
                if (isConfirmed)
                {

                // The work runs through FunctionInvoke.InvokeByThread. The error callback clears
                // IsRefresh and shows the lock again, and the final callback clears IsRefresh.
                FunctionInvoke.InvokeByThread(
                    () =>
                    {
                        var registerService = CommonServiceLocator.ServiceLocator.Current.GetInstance<IRegisterService>();
                        List<int> productIDList = new List<int>();
                        // Only this feature's product ID is sent. BindFeature takes the list by
                        // ref, so it may replace the list.
                        productIDList.Add(this.ProductID);
                        var _email = email.AESDecrypt();
                        var _orderID = orderID.AESDecrypt();
                        // The refresh indicator goes on and the lock is hidden before the bind
                        // call, so the view shows progress while the call runs.
                        IsRefresh = true;
                        LockVisibility = false;
                        var result = registerService.BindFeature(_email, _orderID, ref productIDList);
                        // A non-empty result triggers a registration sync followed by a
                        // main-thread update. An empty result just shows the lock again.
                        if (result.Count > 0)
                        {
                            registerService.SyncRegisterInfo(null);
                            FunctionInvoke.InvokeByMainThread(() =>
                            {
                                LockVisibility = false;
                                foreach (var item in result)
                                {
                                    if (item != null)
                                    {
                                        // The return leaves the whole main-thread lambda, so later
                                        // results are skipped. For example, with results [A
                                        // without Limit, B with Limit], RefreshView(true) fires
                                        // once for A, and the loop stops at B.
                                        if (!string.IsNullOrEmpty(item.Limit))
                                        {

                                            return;
                                        }
                                        RefreshView?.Invoke(true);
                                        LockVisibility = false;
                                    }
                                }
                            });
                        }
                        else
                        {
                            LockVisibility = true;

                        }
                    }, "",
               (error) =>
               {
                   IsRefresh = false;
                   LockVisibility = true;
               },
               (resultEve) =>
               {
                   IsRefresh = false;

               });
                }

        
        }
        public bool IsPopupOpen { get => isPopupOpen; set => SetProperty(ref isPopupOpen, value); }
        public DelegateCommand<Object> ActicatedCommand { get; set; }
        public bool LockVisibility { get => _LockVisibility; set => SetProperty(ref _LockVisibility, value); }
        public bool IsRefresh { get => _isRefresh; set => SetProperty(ref _isRefresh, value); }
        public string orderID { get => _orderID; set => SetProperty(ref _orderID, value); }
        public string email{get;set;}
        public string Name { get; set; }
        public string NameCode { get=>_NameCode; set=>SetProperty(ref _NameCode,value); }
        public OrderModel Order { get; set; }

        public string DetailLimited { get => _DetailLimited; set => SetProperty(ref _DetailLimited, value); }

        /// <summary>
        /// 产品过期截止时间
        /// </summary>
        public string Time { get => _time; set => SetProperty(ref _time, value); }
        /// <summary>
        /// 是否是订单的最后一个产品
        /// </summary>
        public bool IsLastItem { get => isLastItem; set => SetProperty(ref isLastItem, value); }

        public bool IsTimeWarning { get => isTimeWarning; set => SetProperty(ref isTimeWarning, value); }
        public bool IsCanOperation { get => isCanOperation; set => SetProperty(ref isCanOperation, value); }

        public bool isExistOther { get=>_isExistOther; set=>SetProperty(ref _isExistOther,value); }
       
        public List<string> FeatureList { get => _featureList; set => SetProperty(ref _featureList, value); }
        public bool IsToolkit { get => _IsToolkit; set => SetProperty(ref _IsToolkit, value); }
        public DelegateCommand<Object> ReplaceCommand { get; set; }
       
       


        /// <summary>
        /// Starts with an empty handler, so raising the event works even with no subscribers.
        /// </summary>
        public event Action<bool> RefreshView = c => { };


        #region Method 
        void OnReplace(object obj)
        {
            // The command parameter must be a FeatureModel; its NameCode and ProductID are used
            // rather than this instance's. Any other parameter only writes a trace error.
            if (obj is FeatureModel feature)
            {
                 // The tuple (NameCode, ProductID) matches the (string, int) value that
                 // ReplaceProductViewModel reads from Parameter1.
                 AddDialogWindowParameter(DialogWindowParameter.Parameter1, (feature.NameCode,feature.ProductID));
                // The dialog's boolean result, false on Cancel and otherwise the save result,
                // tells RefreshView subscribers whether anything changed.
                var result=OpenDialogWindow(DialogWindowName.ReplaceProductView,"",true);
                RefreshView?.Invoke(result);
            }
            else
            {
                Trace.TraceError("Replace parameter is Null");
            }
        }


        private void OnCommandMouseOver()
        {
            // Setting false before true reports a change even when the popup is already open, so
            // hovering again reopens it.
            IsPopupOpen = false;
            IsPopupOpen = true;
        }

        private void OnCommandMouseLeave()
        {
            IsPopupOpen = false;
        }

        #endregion

    }
}
