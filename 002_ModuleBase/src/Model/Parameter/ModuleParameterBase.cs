using Module.Base.Model.Parameter.Navigate;
using Module.Base.ViewModel.CommonControl;
using System;

namespace Module.Base.Model.Parameter
{
    /// <summary>
    /// 模块导航基类
    /// </summary>
    public abstract class ModuleParameterBase : NavigateParameterBase
    {
        /// <summary>
        /// 标记传输是否成功
        /// </summary>
        public bool IsTransferSuccess { get; set; }
        /// <summary>
        /// 标记传输是否跳过
        /// </summary>
        public bool IsTransferSkiped { get; set; }

        /// <summary>
        /// 标记当前组件的导航视图模型
        /// </summary>
        public NavigationBarViewModel NavigationBarVM { get; set; }

        /// <summary>
        /// 辅助参数
        /// </summary>
        public ExtendParameter ExtendParameter { get; set; }
        /// <summary>
        /// Set when the flow went from its home page straight to the "not connected" page, so
        /// that page knows where it came from.
        /// </summary>
        public bool IsHomeToUnConnectView { get; set; }

        /// <summary>
        /// 功能页面，提供给统计模块
        /// </summary>
        public string Feature { get; set; }

        /// <summary>
        /// This is a public field, so any holder can replace or clear it. OnGoBackEvent does
        /// nothing when it is unset.
        /// </summary>
        public Action GoBackEvent;

        public event Func<bool> RequestCanGoHomeEvent;
        public override void OnGoBackEvent()
        {
            GoBackEvent?.Invoke();
        }

        /// <summary>
        /// Going home is allowed when no handler is attached. With several handlers, only the last
        /// one's return value counts.
        /// </summary>
        public bool OnRequestCanGoHomeEvent()
        {
            if (this.RequestCanGoHomeEvent == null)
                return true;
            return this.RequestCanGoHomeEvent.Invoke();
        }

        protected ModuleParameterBase()
        {
        }
    }
}
