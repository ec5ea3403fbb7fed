using Module.Base.ViewModel.DialogWindow;
using Prism.Commands;
using Project.Enums.Control;
using Utilities.TWeb;

namespace Module.FeedBack.ViewModels
{
    /// <summary>
    /// Self-service help: the FAQ and the online guide, and, when they do not help, the emergency
    /// assistance form.
    /// </summary>
    public class SelfServiceViewModel : DialogWindowBase
    {
        public SelfServiceViewModel()
        {
            CommandFAQ = new DelegateCommand(() => WebTool.OpenWebPage(GetResourceValue("URL_FAQ")));
            CommandGuide = new DelegateCommand(() => WebTool.OpenWebPage(GetResourceValue("URL_OnlineGuide")));
            CommandAssistance = new DelegateCommand(OnAssistance);
            CloseCommand = new DelegateCommand(CloseDialog);
        }

        public DelegateCommand CommandFAQ { get; }

        public DelegateCommand CommandGuide { get; }

        public DelegateCommand CommandAssistance { get; }

        public DelegateCommand CloseCommand { get; }

        private void OnAssistance()
        {
            CloseDialog();
            AddDialogWindowParameter(DialogWindowParameter.FeedBackType, FeedBackWindowType.EmergencyAssistance);
            OpenDialogWindow(DialogWindowName.FeedBackView);
        }
    }
}
