/*
 * Shows the Android connection help dialog. When it opens, it records a view event and fills three
 * content slots. Each slot is a text block with a clickable link, built by UITool from a body
 * resource and a link-text resource. Clicking a link closes this guide and then opens a more
 * specific help dialog. CommandOK just closes the dialog and passes no result value.
 */
using Project.Enums.Control;
using Prism.Commands;
using Prism.Services.Dialogs;
using System.Windows.Input;
using Utilities.WPF.UI;

namespace Module.Base.ViewModel.DialogWindow
{
    public class AndroidGuideViewModel : DialogWindowBase
    {
        #region private

        /// <summary>
        /// These hold the link text blocks built in DialogOpened. They stay null until the dialog
        /// is opened, so bindings show nothing before then.
        /// </summary>
        private object _secondContent;
        private object _thirdContent;
        private object _fourthContent;

        #endregion

        #region public properties

        public object SecondContent
        {
            get { return _secondContent; }
            set
            {
                SetProperty(ref _secondContent, value);
            }
        }

        public object ThirdContent
        {
            get { return _thirdContent; }
            set
            {
                SetProperty(ref _thirdContent, value);
            }
        }

        public object FourthContent
        {
            get { return _fourthContent; }
            set
            {
                SetProperty(ref _fourthContent, value);
            }
        }

        #endregion

        #region Command

        public ICommand CommandOK { get; set; }

        #endregion

        public AndroidGuideViewModel()
        {
            this.CommandOK = new DelegateCommand(OnOK);
        }

        public override void DialogOpened(IDialogParameters parameters)
        {
            base.DialogOpened(parameters);
            Core.Tracing.TracingUserAction.Instance.SubmitAction(Core.Tracing.Enum.EventCategory.DialogView, Core.Tracing.Enum.EventAction.Overall, "OS: Android");
            // Each link command calls CloseDialog before OpenDialogWindow, so this guide is
            // dismissed before its replacement is requested. This link leads to the allow-tips
            // dialog. ThirdContent and FourthContent follow the same pattern and lead to the MTP
            // help and transfer-install tips dialogs.
            SecondContent = UITool.CreateClickTextBlock(GetResourceValue("Android_Connect_Help_Debug"), GetBrushValue(ResourceBrush.BrushForegroundExplian), "{0}", GetResourceValue("Android_Connect_Help_Debug_TextBtn"), new DelegateCommand(() =>
              {
                  this.CloseDialog();
                  OpenDialogWindow(DialogWindowName.AndroidAllowTips);
              }));

            ThirdContent = UITool.CreateClickTextBlock(GetResourceValue("Android_Connect_Help_MTP"), GetBrushValue(ResourceBrush.BrushForegroundExplian), "{0}", GetResourceValue("Android_Connect_Help_MTP_TextBtn"), new DelegateCommand(() =>
            {
                this.CloseDialog();
                OpenDialogWindow(DialogWindowName.EnableMTPHelp);
            }));

            FourthContent = UITool.CreateClickTextBlock(GetResourceValue("Android_Connect_Help_Team"), GetBrushValue(ResourceBrush.BrushForegroundExplian), "{0}", GetResourceValue("Android_Connect_Help_Team_TextBtn"), new DelegateCommand(() =>
            {
                this.CloseDialog();
                OpenDialogWindow(DialogWindowName.InstallTransferToDeviceTipsWindow);
            }));
        }


        private void OnOK()
        {
            this.CloseDialog();
        }

    }
}
