/*
 * Registers three dialog windows (feedback, support and self-service), each pairing a view with
 * its view model under a DialogWindowName key so it can later be opened by that name.
 */
using Module.Base;
using Module.Base.ViewModel.DialogWindow;
using Module.FeedBack.Views;
using Module.FeedBack.ViewModels;
using Project.Enums.Control;
using Prism.Ioc;

namespace Module.FeedBack
{
    public class ModuleContainerFeedBack : ContainerBase
    {
        public override void OnInitialized(IContainerProvider containerProvider)
        {
        }

        /// <summary>
        /// Registration goes through the ContainerBase RegisterDialog helper, while the
        /// initialization hook above stays empty.
        /// </summary>
        public override void OnRegisterTypes()
        {
            //反馈
            RegisterDialog<FeedBackView, FeedBackViewModel>(DialogWindowName.FeedBackView);
            //客服
            RegisterDialog<SupportView, SupportViewModel>(DialogWindowName.SupportDialogWindow);
            //自服务
            RegisterDialog<SelfServiceView, SelfServiceViewModel>(DialogWindowName.SelfServiceView);
        }

    }
}
