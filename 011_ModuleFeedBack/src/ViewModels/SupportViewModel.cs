using Module.Base.ViewModel;
using Module.Base.ViewModel.DialogWindow;
using Prism.Commands;
using Prism.Services.Dialogs;
using Project.Enums.Control;
using System;
using System.Diagnostics;
using System.IO;
using Utilities.AppTool;

namespace Module.FeedBack.ViewModels
{
    /// <summary>
    /// The support dialog: self-service help, the feedback form, or the online chat (offered when
    /// the opener says so).
    /// </summary>
    public class SupportViewModel : DialogWindowBase
    {
        private bool isShowOnlineSupport;
        private int _supportType;

        public SupportViewModel()
        {
            CommandSelfService = new DelegateCommand(OnSelfService);
            CommandFeedBack = new DelegateCommand(OnFeedBack);
            CommandOnlineSupport = new DelegateCommand(OnOnlineSupport);
            CloseCommand = new DelegateCommand(CloseDialog);
        }

        public bool IsShowOnlineSupport
        {
            get { return isShowOnlineSupport; }
            set { SetProperty(ref isShowOnlineSupport, value); }
        }

        public DelegateCommand CommandSelfService { get; }

        public DelegateCommand CommandFeedBack { get; }

        public DelegateCommand CommandOnlineSupport { get; }

        public DelegateCommand CloseCommand { get; }

        public override void DialogOpened(IDialogParameters parameters)
        {
            base.DialogOpened(parameters);
            IsShowOnlineSupport = ViewModelBase.GetDialogParameterValue<bool>(parameters, DialogWindowParameter.SupportIsShow);
            _supportType = ViewModelBase.GetDialogParameterValue<int>(parameters, DialogWindowParameter.SupportType);
        }

        private void OnSelfService()
        {
            CloseDialog();
            AddDialogWindowParameter(DialogWindowParameter.SupportType, _supportType);
            OpenDialogWindow(DialogWindowName.SelfServiceView);
        }

        private void OnFeedBack()
        {
            CloseDialog();
            AddDialogWindowParameter(DialogWindowParameter.FeedBackType, FeedBackWindowType.Normal);
            OpenDialogWindow(DialogWindowName.FeedBackView);
        }

        /// <summary>
        /// The online chat is the web view program beside the application.
        /// </summary>
        private void OnOnlineSupport()
        {
            CloseDialog();
            try
            {
                Process.Start(Path.Combine(ApplicationTool.GetWebViewFolderPath(), "webview_x86.exe"));
            }
            catch (Exception ex)
            {
                WriteError(ex);
            }
        }
    }
}
