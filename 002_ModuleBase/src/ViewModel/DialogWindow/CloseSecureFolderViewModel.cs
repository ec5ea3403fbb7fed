/*
 * Asks the user to leave the secure folder before going on. On open it sets the window title from
 * resources and records a tracking event. CommandOK closes the dialog with true; no command here
 * closes it with false.
 */
using Core.Tracing.Enum;
using Prism.Commands;
using Prism.Services.Dialogs;
using System.Windows.Input;

namespace Module.Base.ViewModel.DialogWindow
{
    public class CloseSecureFolderViewModel : DialogWindowBase
    {
        #region private & public

        private string windowTitle;
        public string WindowTitle
        {
            get => windowTitle;
            set
            {
                SetProperty(ref windowTitle, value);
            }
        }

        #endregion

        #region Command

        public ICommand CommandOK { get; set; }

        #endregion
        public CloseSecureFolderViewModel()
        {
            this.CommandOK = new DelegateCommand(OnCommandOk);
        }

        private void OnCommandOk()
        {
            this.CloseDialog(true
                );
        }

        public override void DialogOpened(IDialogParameters parameters)
        {
            base.DialogOpened(parameters);

            WindowTitle = GetResourceValue("Alert_SamsungSafeMode_Title");
            Core.Tracing.TracingUserAction.Instance.SubmitAction(Core.Tracing.Enum.EventCategory.DialogView, Core.Tracing.Enum.EventAction.OpenExitSecureFolder, "1");

        }

    }
}
