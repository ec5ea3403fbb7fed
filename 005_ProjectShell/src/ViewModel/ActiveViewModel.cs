/*
 * View model for a promotional sale dialog that shows an image, opens a web page and reports user
 * actions for tracking. DialogOpened must run first: it reads a nested parameter set whose IsOver
 * flag selects the end-of-sale image and the CMC event category, or otherwise the CMI category.
 * Each command submits one event in that category. Closing the dialog by any path other than the
 * Close command is reported as a skip.
 */
using Core.Tracing;
using Core.Tracing.Enum;
using Module.Base.ViewModel.DialogWindow;
using Prism.Commands;
using Prism.Regions;
using Prism.Services.Dialogs;
using Service.DllResSvrLibrary.Resister;
using System;
using System.Windows;
using System.Windows.Media;
using Utilities.Config;
using Utilities.TWeb;
using DialogParameter = Project.Enums.Control.DialogWindowParameter;

namespace Project.Shell.ViewModel {

    /// <summary>
    /// ViewModel of activity .
    /// </summary>
    public class ActiveViewModel : DialogWindowBase {

        /// <summary>
        /// Stays true unless the Close command runs; DialogClosed relies on it to turn every other
        /// way of closing into a skip event.
        /// </summary>
        private bool IsTopRightClose = true;

        /// <summary>
        /// <see cref="DelegateCommand"/> bind to load user control.
        /// </summary>
        public DelegateCommand LoadCommand { get; }

        /// <summary>
        /// <see cref="DelegateCommand"/> bind to open web user control.
        /// </summary>
        public DelegateCommand OpenWebCommand { get; }

        /// <summary>
        /// Bind image.
        /// </summary>
        public ImageSource BlackFriImage {
            get { return this._blackFriImage; }
            set { this.SetProperty(ref this._blackFriImage, value); }
        }
        private DialogParameters dialogParameters;
        /// <summary>
        /// This is the image shown until DialogOpened picks one from the IsOver flag.
        /// </summary>
        private ImageSource _blackFriImage = Application.Current.FindResource("IMG_Christmas_Sale") as ImageSource;
        /// <summary>
        /// Bind close button.
        /// </summary>
        public DelegateCommand CloseCommand { get; }

        /// <summary>
        /// Bind skip button.
        /// </summary>
        public DelegateCommand SkipCommand { get; }

        /// <summary>
        /// Until DialogOpened sets it from IsOver, it stays false, so events report under CMI.
        /// </summary>
        private bool isEnd;

        /// <summary>
        /// Init Instance.
        /// </summary>
        public ActiveViewModel() {
            this.LoadCommand = new DelegateCommand(this.OnLoad);
            this.OpenWebCommand = new DelegateCommand(this.OnOpenWeb);
            this.CloseCommand = new DelegateCommand(this.OnClose);
            this.SkipCommand = new DelegateCommand(this.OnSkip);
            this.IsShowTitle = Visibility.Hidden;
            this.CloseButtonColor = new SolidColorBrush(Colors.White);
            // The alpha bytes 0x50 and 0x32 make the hover overlay more opaque than the pressed
            // overlay.
            this.CloseButtonHoverColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#50FFFFFF"));
            this.CloseButtonPressColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#32FFFFFF"));

        }

        private void OnLoad() {

        }

        /// <inheritdoc/>
        public override bool CanClose() {
            return base.CanClose();
        }

        private void OnOpenWeb() {
            // The URL comes from the ActiveURL application resource; when that resource is
            // missing, the ?. operator passes null to OpenWebPage.
            WebTool.OpenWebPage(Application.Current.FindResource("ActiveURL")?.ToString());

            if (isEnd) {
                TracingUserAction.Instance.SubmitAction(EventCategory.CMC, "CMC Open Button", "Success", null, false);
            } else {
                TracingUserAction.Instance.SubmitAction(EventCategory.CMI, "CMI Open Button", "Success", null, false);
            }
        }

        private void OnClose() {
            // Clearing the flag before closing stops DialogClosed from also submitting a skip, so
            // one Close press records one close event.
            this.IsTopRightClose = false;
            if (isEnd) {
                TracingUserAction.Instance.SubmitAction(EventCategory.CMC, "CMC Close Button", "Success", null, false);
            } else {
                TracingUserAction.Instance.SubmitAction(EventCategory.CMI, "CMI Close Button", "Success", null, false);
            }
            this.CloseDialog(false, null);
        }

        private void OnSkip() {
            if (isEnd) {
                TracingUserAction.Instance.SubmitAction(EventCategory.CMC, "CMC Close", "Success", null, false);
            } else {
                TracingUserAction.Instance.SubmitAction(EventCategory.CMI, "CMI Close", "Success", null, false);
            }
        }

        /// <inheritdoc/>
        public override void DialogClosed() {
            base.DialogClosed();
            // Only closes that did not come through OnClose reach this skip report.
            if (IsTopRightClose)
                OnSkip();
        }

        /// <inheritdoc/>
        public override void DialogOpened(IDialogParameters parameters) {
            base.DialogOpened(parameters);
            // The web date from RegisterTools is used when it is available, with the local clock
            // as a fallback; .Date truncates to midnight, so only the day is stored.
            var current = RegisterTools.GetInstence().GetHttpWebDate() ?? DateTime.Now;
            current = current.Date;
            // The nested parameters come under the DownloadPromptWindow key and must carry an IsOver
            // flag; a missing set throws here.
            dialogParameters = parameters.GetValue<DialogParameters>(Project.Enums.Control.DialogWindowParameter.DownloadPromptWindow.ToString());
            isEnd = dialogParameters.GetValue<bool>("IsOver");
            if (isEnd) {
                BlackFriImage = Application.Current.FindResource("IMG_Christmas_Sale_End") as ImageSource;
                // Both branches store today's date under the BlackFriday root key; IsOver changes
                // only the image and the tracking category.
                ConfigTool.Instance.SetValueOfRoot(CRootKey.BlackFriday, current);
                TracingUserAction.Instance.SubmitAction(EventCategory.CMC, "CMC POP-UP", "Success", null, false);
            } else {
                BlackFriImage = Application.Current.FindResource("IMG_Christmas_Sale") as ImageSource;
                ConfigTool.Instance.SetValueOfRoot(CRootKey.BlackFriday, current);
                TracingUserAction.Instance.SubmitAction(EventCategory.CMI, "CMI POP-UP", "Success", null, false);
            }
        }
    }
}
