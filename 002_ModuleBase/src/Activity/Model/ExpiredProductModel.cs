using Module.Base.ViewModel;
using Prism.Commands;
using Project.Enums.Control;
using System;
using System.Diagnostics;

namespace Module.Base.Activity.Model
{
    /// <summary>
    /// expired model
    /// </summary>
    public  class ExpiredProductModel: ViewModelBase
    {
        #region Fields

        private string _FeatureName;
        private int _ProductID;
        private string _OrderID;
        private string _LimitStr;
        private bool _isExitsOtherOrder;

        #endregion

        #region Method
        

        /// <summary>
        /// Both commands take an object parameter. OnGet ignores it, and Replace only checks it for
        /// null.
        /// </summary>
        public ExpiredProductModel()
        {
            ToGetCommand = new DelegateCommand<object>(OnGet);
            ReplaceCommand = new DelegateCommand<object>(Replace);
        }

        private void Replace(object arg)
        {
            if (arg != null)
            {
                // The dialog receives this model's FeatureCode and ProductID as a tuple, not the
                // command parameter. The tuple is registered before the dialog opens so the
                // Replace dialog can read it.
                AddDialogWindowParameter(DialogWindowParameter.Parameter1, (FeatureCode, ProductID));
                OpenDialogWindow(DialogWindowName.ReplaceProductView, "", true);
            }
            else
            {
                // A null parameter opens nothing and only logs an error.
                Trace.TraceError("Replace parameter is Null");
            }
          
        }

        private void OnGet(object arg)
        {
            // Activate is the fallback for a null or unlisted FeatureCode. The eight codes below
            // must stay in step with FeatureNameTool.
            var page = Module.Base.Utilities.PageType.Activate;

            if ("35-004" == FeatureCode)
            {
                page = Module.Base.Utilities.PageType.Recovery_Lock;
            }
            else if ("35-005" == FeatureCode)
            {
                page = Module.Base.Utilities.PageType.Extract_Lock;
            }
            else if ("35-002" == FeatureCode)
            {
                page = Module.Base.Utilities.PageType.Fix_Lock;
            }
            else if ("35-006" == FeatureCode)
            {
                page = Module.Base.Utilities.PageType.ReinstallOS_Lock;
            }
            else if ("35-007" == FeatureCode)
            {
                page = Module.Base.Utilities.PageType.CleanSystem_Lock;
            }
            else if ("35-003" == FeatureCode)
            {
                page = Module.Base.Utilities.PageType.ByPass_Lock;
            }
            else if ("35-008" == FeatureCode)
            {
                page = Module.Base.Utilities.PageType.DeviceManage_Lock;
            }
            else if ("35-001" == FeatureCode)
            {
                page = Module.Base.Utilities.PageType.Remove_Lock;
            }

            // Tracing is set for the page before the buy URL for that same page is built and
            // opened.
            Module.Base.Utilities.URLManager.SetTracing(page);
            global::Utilities.TWeb.WebTool.OpenWebPage(Module.Base.Utilities.URLManager.Instance.GetBuyURL(page, true));
        }


        #endregion

        #region Taxonomy

        /// <summary>
        /// 功能编号
        /// </summary>
        public string FeatureCode { get; set; }

        /// <summary>
        /// 功能名称
        /// </summary>
        public string FeatureName
        {
            get => _FeatureName;
            set
            {
                SetProperty(ref _FeatureName, value);
            }
        }

        /// <summary>
        /// 产品ID
        /// </summary>
        public int ProductID
        {
            get => _ProductID;
            set
            {
                SetProperty(ref _ProductID, value);
            }
        }

        /// <summary>
        /// 订单ID
        /// </summary>
        public string OrderID
        {
            get => _OrderID;
            set
            {
                SetProperty(ref _OrderID, value);
            }
        }

        /// <summary>
        /// 信息
        /// </summary>
        public string LimitStr
        {
            get => _LimitStr;
            set
            {
                SetProperty(ref _LimitStr, value);
            }
        }

        /// <summary>
        /// 是否存在其他订单
        /// </summary>
        public bool isExitsOtherOrder
        {
            get => _isExitsOtherOrder;
            set
            {
                SetProperty(ref _isExitsOtherOrder, value);
            }
        }

        #endregion

        #region Command
        /// <summary>
        /// 前往命令
        /// </summary>
        public DelegateCommand<object> ToGetCommand { get; set; }
        /// <summary>
        /// 替换测试命令
        /// </summary>
        public DelegateCommand<object> ReplaceCommand { get; set; }
        #endregion
    }
}
