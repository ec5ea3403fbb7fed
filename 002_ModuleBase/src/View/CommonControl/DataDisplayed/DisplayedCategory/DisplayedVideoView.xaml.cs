/*
 * Holds two list controls. DisplayedVideoView only sets the widths of LV's four columns after
 * loading. DisplayedWhatsAppChatView sorts its chat list from a combo box and rounds images and
 * circular videos when they change size. Clicking a message opens its attachment: the path comes
 * from a field chosen by the message type. A confirmation dialog appears, and an error is traced,
 * when the path is empty, is neither an existing file nor an http or https address, or cannot be
 * started.
 */
using Utilities.WPF.UI;
using System.Windows;
using System.Windows.Controls;
using Module.Base.Utilities;

namespace Module.Base.View.CommonControl.DataDisplayed.DisplayedCategory
{
    /// <summary>
    /// 类名：视频信息列表
    /// <para> 功能描述：UserControl</para> 
    /// </summary>
    public partial class DisplayedVideoView : UserControl
    {
        public DisplayedVideoView()
        {
            InitializeComponent();
            // Fixed widths of 340, 120, 200 and 134 give a total of 794.
            LV.Colum1.Width = 340;
            LV.Colum2.Width = 120;
            LV.Colum3.Width = 200;
            LV.Colum4.Width = 134;
        }
    }


    public partial class DisplayedWhatsAppChatView : UserControl
    {
        public DisplayedWhatsAppChatView()
        {
            this.InitializeComponent();
        }
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // Index 0 sorts by Title; any other index sorts by ChatDateTime.
            Sort(CB.SelectedIndex == 0 ? "Title" : "ChatDateTime");
        }

        private void Sort(string name) {
            // Selection can change before the control is loaded; in that case no sort is applied.
            if (!this.IsLoaded) return;
            // Cleared first so only the newly chosen property orders the list, always descending.
            LV.Items.SortDescriptions.Clear();
            var sortDescription = new System.ComponentModel.SortDescription {
                PropertyName = name,
                Direction = System.ComponentModel.ListSortDirection.Descending
            };
            LV.Items.SortDescriptions.Add(sortDescription);
        }


        private void Image_SizeChanged(object sender, SizeChangedEventArgs e) {
            UITool.Clip(sender as FrameworkElement, new CornerRadius(10));
        }
        private void CircleVideo_SizeChanged(object sender, SizeChangedEventArgs e) {
            // A radius of 105 on each corner gives the circular shape of the video element.
            UITool.Clip(sender as FrameworkElement, new CornerRadius(105));
        }

        private void Attacment_Click(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            var ui = sender as FrameworkElement;
            if (ui != null) {
                var item = ui.DataContext as Model.DataDisplayed.Data.DataChat;
                string path = "";
                // Location messages use the URL of their show info, and GPS types use the Location
                // field. Media, file and link types use AttacmentUrl. Any other type leaves the
                // path empty, which leads to the failure dialog.
                switch (item.MsgType){
                    case Service.Export.Model.SocailModel.MsgTypeEnum.Location:
                        path = item.ShowInfo.URL;
                        break;
                    case Service.Export.Model.SocailModel.MsgTypeEnum.Audio:
                    case Service.Export.Model.SocailModel.MsgTypeEnum.Image:
                    case Service.Export.Model.SocailModel.MsgTypeEnum.Video:
                    case Service.Export.Model.SocailModel.MsgTypeEnum.Contact:
                    case Service.Export.Model.SocailModel.MsgTypeEnum.Zip:
                    case Service.Export.Model.SocailModel.MsgTypeEnum.LinxInfo:
                    case Service.Export.Model.SocailModel.MsgTypeEnum.SM:
                    case Service.Export.Model.SocailModel.MsgTypeEnum.StickerPhoto:
                    case Service.Export.Model.SocailModel.MsgTypeEnum.JPMailPhoto:
                        path = item.AttacmentUrl;
                        break;
                    case Service.Export.Model.SocailModel.MsgTypeEnum.LocalGPS:
                    case Service.Export.Model.SocailModel.MsgTypeEnum.GPSWeb:
                        path = item.Location;
                        break;
                    default:
                        break;
                }
                if (!string.IsNullOrEmpty(path)){
                    // Rejects paths that are neither an existing file nor a web address before
                    // anything is started.
                    if (!CanOpenAttachment(path)){
                        OpenAttachmentFailed();
                        System.Diagnostics.Trace.TraceError(string.Format("WhatsappMessage Attachment Failed: path is not a file or web address,type:{0}", item.MsgType));
                        return;
                    }
                    try{
                        // Hands the path to the system, which opens a file or web address with its
                        // associated program.
                        System.Diagnostics.Process.Start(path);
                    }
                    catch (System.Exception ex){
                        OpenAttachmentFailed();
                        System.Diagnostics.Trace.TraceError(string.Format("Open WhatsappMessage Attachment Failed:{0},type:{1}", ex, item.MsgType));
                    }
                }
                else{
                    OpenAttachmentFailed();
                    System.Diagnostics.Trace.TraceError(string.Format("WhatsappMessage Attachment Failed: path is null,type:{0}", item.MsgType));
                }
            }
        }

        /// <summary>
        /// Returns true for an existing file, or for an absolute URI whose scheme is http or https.
        /// An ftp address or a missing relative path returns false.
        /// </summary>
        private static bool CanOpenAttachment(string path) {
            if (System.IO.File.Exists(path)) return true;
            System.Uri uri;
            return System.Uri.TryCreate(path, System.UriKind.Absolute, out uri)
                && (uri.Scheme == System.Uri.UriSchemeHttp || uri.Scheme == System.Uri.UriSchemeHttps);
        }

        /// <summary>
        /// Shows the confirmation window with the localized not-found message and only an OK
        /// button.
        /// </summary>
        private void OpenAttachmentFailed() {
            var dialogParameters = new Prism.Services.Dialogs.DialogParameters();
            var parameter = new Module.Base.Model.Parameter.ConfirmWindowParameter()
            {
                description = Resource.Utilities.ResourceManager.GetResourceValue("WhatsappMessage_Attachment_NotFound"),
                buttonType = Project.Enums.Control.ConfirmWindow.ConfirmWindowButtonType.Ok
            };
            dialogParameters.Add(Project.Enums.Control.DialogWindowParameter.ConfirmMessage.ToString(), parameter);
            DialogWindowTool.Instance.OpenDialogWindow(Project.Enums.Control.DialogWindowName.ConfirmationView, dialogParameters);
        }
    }

}
