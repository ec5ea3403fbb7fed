/*
 * Drives a feedback dialog that gathers a question, a description and attached files, then uploads
 * them through FeedbackUpload. When the dialog opens, DialogOpened reads the window type, language
 * and version, then on a background thread PrepareFile copies small files from the
 * application-data log folders into a temp FeedBack folder and zips them into an attachment. The
 * user can add more files through AddSendFeedBackFile, and DataList holds at most five entries
 * counting the log zip. SubmiteLogFile validates the inputs, merges more than one attachment into
 * a single zip with CompressedFiles, uploads each remaining entry in turn with an HTML body from
 * GetBody, and closes the dialog once any upload succeeds. SetError and HideErrorPanel drive one
 * shared message panel that shows warnings, progress and success text.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Core.Json;
using Core.Tracing;
using Core.Tracing.Enum;
using Module.Base.ViewModel;
using Module.Base.ViewModel.DialogWindow;
using Module.FeedBack.Models;
using Module.FeedBack.Uitilites;
using Prism.Commands;
using Prism.Regions;
using Prism.Services.Dialogs;
using Service.Android.Connection;
using System.Windows.Forms;
using Project.AndroidData.Connect;
using Project.Enums.Control;
using Project.Enums.Data;
using Utilities.AppTool;
using Utilities.FileOperation;
using Utilities.ThreadInvoke;
using Utilities.TWeb;
using Utilities.WPF.UI;
using Utilities.ZIP;
using Resource.Utilities;
using Utilities.Config;
using ConfirmWindow = Project.Enums.Control.ConfirmWindow;
using Button = System.Windows.Controls.Button;
using DialogResult = System.Windows.Forms.DialogResult;
using HorizontalAlignment = System.Windows.HorizontalAlignment;

namespace Module.FeedBack.ViewModels
{
    /// <summary>
    /// feedback vm
    /// </summary>
    public class FeedBackViewModel : DialogWindowBase
    {
        /// <summary>
        /// isNomalFeedBackWindow
        /// </summary>
        public bool IsNomalFeedBackWindow { get { return _isNomalFeedBackWindow; } set { _isNomalFeedBackWindow = value; RaisePropertyChanged("IsNomalFeedBackWindow"); } }

        /// <summary>
        /// isLoading
        /// </summary>
        public bool IsLoading { get { return isLoading; } set { isLoading = value; RaisePropertyChanged("IsLoading"); } }

        /// <summary>
        /// sendSuccessVisual
        /// </summary>
        public bool SendSuccessVisual { get { return sendSuccessVisual; } set { sendSuccessVisual = value; RaisePropertyChanged("SendSuccessVisual"); } }

        /// <summary>
        /// logVisual
        /// </summary>
        public bool LogVisual { get { return logVisual; } set { logVisual = value; RaisePropertyChanged("LogVisual"); } }

        /// <summary>
        /// 错误信息
        /// </summary>
        private StringBuilder errorTxt = new StringBuilder();

        /// <summary>
        /// 限制上传的大小
        /// </summary>
        private long _limitUploadSize = 1 * 1024 * 1024 * 2;

        /// <summary>
        /// _language
        /// </summary>
        private string _language = "en";

        /// <summary>
        /// _versionGA
        /// </summary>
        private string _versionGA = "en";

        /// <summary>
        /// _NeedLog
        /// </summary>
        private bool _NeedLog = true;

        /// <summary>
        /// _userName
        /// </summary>
        public string UserNameText { get { return userNameText; } set { userNameText = value; RaisePropertyChanged("UserNameText"); } }

        /// <summary>
        /// _email
        /// </summary>
        public string EmailText { get { return emailText; } set { emailText = value; RaisePropertyChanged("EmailText"); } }

        /// <summary>
        /// Sent as the title argument of UpLoadFile. CheckDataAvailable rejects it unless it
        /// contains "@", and shows the email-validation tip when it fails; a null value fails as
        /// well.
        /// </summary>
        public string SubmitTitleText
        {
            get { return submitTitleText; }
            set
            {
                submitTitleText = value;
                RaisePropertyChanged("SubmitTitleText");
            }
        }

        /// <summary>
        /// GetDeviceModelVersion fills this when the dialog opens. GetBody calls that method again
        /// only while the text is empty, so a non-empty value set here is kept and sent as the
        /// Device line.
        /// </summary>
        public string SubmitDeviceText
        {
            get { return submitDeviceText; }
            set { SetProperty(ref submitDeviceText, value, "SubmitDeviceText"); }
        }

        /// <summary>
        /// Zero-based. In the normal window CheckDataAvailable treats 0 as "no question chosen".
        /// GetBody adds 1 to form the resource key, and it reads the backing field directly.
        /// </summary>
        public int SelectedQuestionIndex { get { return selectedQuestionIndex; } set { SetProperty(ref selectedQuestionIndex, value); } }

        /// <summary>
        /// Must not be empty once every "\r\n" is removed. For example "\r\n\r\n" fails the check,
        /// while a single space passes. GetBody appends it to the end of the body.
        /// </summary>
        public string SubmitTitleDecriptionText
        {
            get { return submitTitleDecriptionText; }
            set
            {
                submitTitleDecriptionText = value;
                RaisePropertyChanged("SubmitTitleDecriptionText");
            }
        }

        /// <summary>
        /// isuploading
        /// </summary>
        public bool IsUploading
        {
            // Set by SubmiteLogFile before the background upload starts and cleared after it ends.
            // While it is true, new submit clicks return early and CanClose refuses to close.
            get { return isUploading; }
            set
            {
                isUploading = value;
                RaisePropertyChanged("IsUploading");
            }
        }

        /// <summary>
        /// iserror
        /// </summary>
        public bool IsErrorVisibility
        {
            // SetError sets this to true together with ErrorText and ErrorForground.
            // HideErrorPanel sets it back to false.
            get { return isErrorVisibility; }
            set
            {
                isErrorVisibility = value;
                RaisePropertyChanged("IsErrorVisibility");
            }
        }

        /// <summary>
        /// ErrorText
        /// </summary>
        public string ErrorText
        {
            // Holds warnings and also progress and success messages. TextBoxGotFocus and CanClose
            // clear only this text and leave IsErrorVisibility unchanged.
            get { return errorText; }
            set
            {
                errorText = value;
                RaisePropertyChanged("ErrorText");
            }
        }

        /// <summary>
        /// SetError assigns this brush: the explanation brush for success or progress text, and the
        /// warning brush otherwise.
        /// </summary>
        public Brush ErrorForground
        {
            get { return errorForground; }
            set
            {
                errorForground = value;
                RaisePropertyChanged("ErrorForground");
            }
        }

        /// <summary>
        /// _dataList
        /// </summary>
        private ObservableCollection<FeedBackModel> _dataList =
            new ObservableCollection<FeedBackModel>();

        /// <summary>
        /// AddSendFileCommand
        /// </summary>
        public DelegateCommand AddSendFileCommand
        {
            // Each read builds a new DelegateCommand that runs AddSendFeedBackFile. A value passed
            // to the setter goes into _addSendFileCommand and is not what the getter returns.
            get
            {
                return new DelegateCommand(() =>
                {
                    AddSendFeedBackFile();
                });
            }
            set
            {
                _addSendFileCommand = value;
            }
        }

        /// <summary>
        /// SubmitClickCommand
        /// </summary>
        public DelegateCommand SubmitClickCommand { get; }

        /// <summary>
        /// CancelClickCommand
        /// </summary>
        public DelegateCommand CancelClickCommand { get; }

        /// <summary>
        /// CloseCommand
        /// </summary>
        public DelegateCommand CloseCommand { get; }

        /// <summary>
        /// TextBoxGotFocusCommand
        /// </summary>
        public DelegateCommand TextBoxGotFocusCommand { get; }



        /// <summary>
        /// _dataList
        /// </summary>
        public ObservableCollection<FeedBackModel> DataList { get { return _dataList; } set { _dataList = value; } }

        /// <summary>
        /// folderList
        /// </summary>
        private List<string> folderList = new List<string>();

        /// <summary>
        /// subQuestion
        /// </summary>
        string subQuestionModule = "";

        /// <summary>
        /// logVisual
        /// </summary>
        private bool logVisual = true;

        private Dictionary<string, string> googledic;

        /// <summary>
        /// Chosen in DialogOpened from the FeedBackWindowType parameter. It stays false (emergency
        /// behaviour) when the parameter matches neither known type.
        /// </summary>
        private bool _isNomalFeedBackWindow = false;

        private bool isLoading = false;

        private bool sendSuccessVisual = false;

        private string userNameText;

        private string emailText;

        private string submitTitleText;

        private string submitDeviceText;

        /// <summary>
        /// Backing field for SelectedQuestionIndex. GetBody reads it directly when it builds the
        /// question resource key.
        /// </summary>
        private int selectedQuestionIndex;

        private string submitTitleDecriptionText;

        private bool isUploading = false;

        private bool isErrorVisibility = false;

        private string errorText;

        private Brush errorForground;

        private DelegateCommand _addSendFileCommand;

        /// <summary>
        /// FeedBackControl
        /// </summary>
        /// <param name="regionManager"></param>
        public FeedBackViewModel(IRegionManager regionManager) : base()
        {
            // The submit button runs SubmiteLogFile. Cancel and Close both go through CloseDialog,
            // so CanClose still decides whether the dialog can close during an upload.
            SubmitClickCommand = new DelegateCommand(SubmiteLogFile);
            CancelClickCommand = new DelegateCommand(CancelClick);
            CloseCommand = new DelegateCommand(OnCloseCommand);
            TextBoxGotFocusCommand = new DelegateCommand(TextBoxGotFocus);
            // Prefills the email and user name from the Internet section of the configuration, so
            // a returning user doesn't have to type them again.
            EmailText = ConfigTool.Instance.GetValueOfSecondNode<string>(CRootKey.Internet, CSecondNodeKey.User_Email);
            UserNameText = ConfigTool.Instance.GetValueOfSecondNode<string>(CRootKey.Internet, CSecondNodeKey.User_UserName);
        }

        private void OnCloseCommand()
        {
            this.CloseDialog();
        }

        private void TextBoxGotFocus()
        {
            // Only clears the text. The panel's visibility flag stays as it was.
            ErrorText = "";
        }

        void CancelClick()
        {
            this.CloseDialog();
        }

        /// <summary>
        /// fileSize
        /// </summary>
        private long fileSize;

        /// <summary>
        /// 准备文件
        /// </summary>
        private void PrepareFile()
        {
            // Source root for the log folders. If the path is empty or missing, the failure is
            // recorded in errorTxt and no log zip is created, but the dialog stays usable.
            string logFilePath = ApplicationTool.GetAPPDATAPath();
            if (string.IsNullOrEmpty(logFilePath) || !Directory.Exists(logFilePath))
            {
                errorTxt.AppendLine("Log file temp path is null.");
                Trace.TraceError("Log file temp path is null.");
                return;
            }

            //指定存放日志文件的位置
            string destFolder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "FeedBack");
            // An existing FeedBack folder is passed to DirectoryTool.DeleteFolder before copying
            // starts. CopyFile later recreates its target path with Directory.CreateDirectory,
            // which also creates any missing parent folders.
            if (!Directory.Exists(destFolder))
            {
                Directory.CreateDirectory(destFolder);
            }
            else
            {
                DirectoryTool.DeleteFolder(destFolder);
            }

            // Each folderList entry, only "ErrorLog" as set in DialogOpened, is copied from
            // <appdata>\ErrorLog to <temp>\FeedBack\LogFile\ErrorLog.
            var targetFolder = System.IO.Path.Combine(destFolder, "LogFile");
            try
            {
                foreach (var item in folderList)
                {
                    var sPath = System.IO.Path.Combine(logFilePath, item);
                    var tPath = System.IO.Path.Combine(targetFolder, item);
                    CopyFile(sPath, tPath);
                }

                // The zip is made only if CopyFile counted some bytes. For example, one
                // 1,048,576-byte file next to a 5,000,000-byte file gives fileSize 1,048,576, so a
                // zip is created. If there are only oversized or empty files, the total stays 0
                // and no zip is made.
                if (fileSize > 0)
                {
                    ZipFileOutPut(destFolder, targetFolder);
                }
            }
            catch (Exception ex)
            {
                // Any exception from copying or from creating the zip stops the remaining folders.
                // The message is added to errorTxt and traced, and the exception does not
                // propagate out of the background work.
                errorTxt.AppendLine("Create log file failed: " + ex.Message);
                Trace.TraceInformation("Create log file failed:" + ex.Message);
            }
        }

        private void CopyFile(string source, string target)
        {
            // A missing source folder is skipped silently. Directory.GetFiles without a search
            // option returns only the top-level files, so subfolders are not copied.
            if (!Directory.Exists(source))
            {
                return;
            }

            Directory.CreateDirectory(target);
            var files = Directory.GetFiles(source);
            foreach (var file in files)
            {
                var fileInfo = new FileInfo(file);
                // Files over 4 MiB (4,194,304 bytes) are skipped and not counted. For example, a
                // 5,000,000-byte log is left out while a 4,000,000-byte log is copied.
                if (fileInfo.Length > (4 * 1024 * 1024))
                {
                    continue;
                }
                // fileSize is a field that grows with each copied file and is never reset here.
                // PrepareFile only tests whether it is above zero.
                fileSize += fileInfo.Length;
                File.Copy(file, System.IO.Path.Combine(target, fileInfo.Name));
            }
        }

        /// <summary>
        /// Zip file
        /// </summary>
        /// <param name="saveFolder">The folder of save compress file</param>
        /// <param name="fileFolder">The file need to compress</param>
        private void ZipFileOutPut(string saveFolder, string fileFolder)
        {
            try
            {
                // The zip is written to <temp>\FeedBack\logfile.zip, next to the LogFile folder
                // rather than inside it, so it is not part of its own input.
                var zipFilePath = System.IO.Path.Combine(saveFolder, "logfile.zip");
                if (File.Exists(zipFilePath))
                {
                    FileTool.DeleteFile(zipFilePath);
                }

                // 6 is the compression level passed to ZipClass.MakeZipFile, and ZipClass.GetFiles
                // supplies the list of files under LogFile.
                ZipClass.MakeZipFile(ZipClass.GetFiles(fileFolder), zipFilePath, 6);
                // isLog is true, so the 2 MiB user-file limit is skipped. A 3 MiB log zip is still
                // added to DataList.
                AddFileToList(zipFilePath, true);
            }
            catch (Exception ex)
            {
                errorTxt.AppendLine("Zip file failed: " + ex.Message);
                Trace.TraceInformation("Zip file failed:" + ex.Message);
                return;
            }
        }

        /// <summary>
        /// 添加发送文件
        /// </summary>
        public void AddSendFeedBackFile()
        {
            // Clears any earlier warning before the user chooses new files.
            HideErrorPanel();
            OpenFileDialog openFile = new OpenFileDialog();
            openFile.Multiselect = true;
            // Multiselect lets one dialog return several files. Nothing happens if the user
            // cancels.
            if (openFile.ShowDialog() == DialogResult.OK)
            {
                List<string> fileNames = openFile.FileNames.ToList();
                if (fileNames != null && fileNames.Count > 0)
                {
                    for (int i = 0; i < fileNames.Count; i++)
                    {
                        // The cap counts every DataList entry, including the log zip from
                        // PrepareFile; when that zip is present, the user can add four files.
                        // Files chosen before the cap is reached stay in the list. The rest of the
                        // selection is dropped after the warning.
                        if (this.DataList.Count >= 5)
                        {
                            SetError(false, Resource.Utilities.ResourceManager.GetResourceValue("FeedBackControl_UploadWarnTips"));
                            return;
                        }
                        AddFileToList(fileNames[i]);
                    }
                }
            }
        }


        private void AddFileToList(string path, bool isLog = false)
        {
            FunctionInvoke.InvokeByMainThread(() =>
            {
                // The size check runs inside the lambda. Its early return exits only that lambda,
                // so AddSendFeedBackFile goes on with the next chosen file.
                var fileSizeTemp = new FileInfo(path).Length;
                // User files over 2,097,152 bytes (the _limitUploadSize value, 2 MiB) are not
                // added and show the same warning as the count cap. For example, a 2,100,000-byte
                // file is rejected.
                if (!isLog && fileSizeTemp > this._limitUploadSize)
                {
                    SetError(false, Resource.Utilities.ResourceManager.GetResourceValue("FeedBackControl_UploadWarnTips"));
                    return;
                }

                FeedBackModel model = new FeedBackModel();
                model.FileName = System.IO.Path.GetFileName(path);
                model.FilePath = path;
                model.FileSize = fileSizeTemp;
                // Every entry gets the compressed-file image, whatever the file type.
                model.FileImage = GetImageSourceValue("IMG_Feedback_Compress");
                // Both commands capture this model, so the remove and reveal buttons act on their
                // own entry.
                model.CancelCommand = new DelegateCommand(() =>
                {
                    // 取消上传文件
                    CancelUploadFile(model);
                });
                model.FindFileCommand = new DelegateCommand(() =>
                {
                    // 查看文件
                    OnFindFileCommand(model);
                });
                this.DataList.Add(model);
            });
        }

        /// <summary>
        /// 取消正在上传的文件
        /// </summary>
        /// <param name="model">需要取消的文件对象</param>
        private void CancelUploadFile(FeedBackModel model)
        {
            FunctionInvoke.InvokeByMainThread(() =>
            {
                // The Contains check makes a second cancel on an entry already removed do nothing.
                if (model != null && this.DataList.Contains(model))
                {
                    this.DataList.Remove(model);
                }
            });
        }

        /// <summary>
        /// 查找文件命令
        /// </summary>
        /// <param name="model">文件数据</param>
        private void OnFindFileCommand(FeedBackModel model)
        {
            FunctionInvoke.InvokeByMainThread(() =>
            {
                // Explorer's /select switch opens the containing folder with the file highlighted.
                // A missing file does nothing, and start errors are only traced.
                if (File.Exists(model.FilePath))
                {
                    try
                    {
                        Process.Start("Explorer", $"/select,{model.FilePath}");
                    }
                    catch (Exception ex)
                    {
                        Trace.TraceInformation("OnFindFileCommand :" + ex.ToString());
                    }
                }
            });
        }

        /// <summary>
        /// 提交
        /// </summary>
        public void SubmiteLogFile()
        {
            // Tracking runs before the IsUploading guard, so a click made during an upload is
            // still recorded even though it is ignored.
            base.SetTracingDevice();
            TracingUserAction.Instance.SubmitAction(EventCategory.Feedback, EventAction.Submit, "By:Click");

            if (IsUploading)
            {
                return;
            }

            if (!CheckDataAvailable())
            {
                return;
            }
            // The flag is raised on the calling thread before the background work starts, which
            // blocks a second submit and CanClose at once. The "submitting" text uses the success
            // brush.
            IsUploading = true;
            SetError(true, Resource.Utilities.ResourceManager.GetResourceValue("FeedBack_text_Submiting"));
            // The suffix is reset on every submit. Only the emergency window takes one, from the
            // current module, and modules not listed keep it empty.
            subQuestionModule = "";
            if (!IsNomalFeedBackWindow)
            {
                switch (Module.Base.ViewModel.Module.ModuleBase.CurrentModuleName)
                {
                    case NavigationName.RecoverView:
                        subQuestionModule = "-DataRecovery";
                        break;
                    case NavigationName.ExtractView:
                        subQuestionModule = "-DataExtract";
                        break;
                    case NavigationName.FixView:
                        subQuestionModule = "-SystemFix";
                        break;
                    case NavigationName.RemoveView:
                        subQuestionModule = "-ScreenUnlcoker";
                        break;
                    case NavigationName.ByPassView:
                        subQuestionModule = "-FRPBypass";
                        break;
                    case NavigationName.DeviceManageView:
                        subQuestionModule = "-DataManager";
                        break;
                    case NavigationName.CleanSystemView:
                        subQuestionModule = "-SystemClean";
                        break;
                    case NavigationName.ReinstallOSView:
                        subQuestionModule = "-SystemReinstall";
                        break;
                }
            }

            // The lambda awaits each UpLoadFile call before starting the next, so the attachments
            // upload one after another, not in parallel.
            FunctionInvoke.InvokeByThread(async () =>
            {
                // Works on a copy, so CompressedFiles and the empty placeholder change only this
                // list, not the DataList the UI shows.
                var uploadFilesList = DataList.ToList();
                // 复制日志文件
                if (uploadFilesList.Count > 1) // 大于1个日志才需要复制打包
                {
                    CompressedFiles(uploadFilesList);
                }
                else if (uploadFilesList.Count == 0) //就算为0也要进入收集log
                {
                    // The placeholder has no FilePath, so the loop still calls UpLoadFile once and
                    // the title and body are sent with no file.
                    uploadFilesList.Add(new FeedBackModel());
                }
                foreach (var item in uploadFilesList)
                {
                    // Each upload gets its own CancellationTokenSource. This class keeps no
                    // reference to it.
                    FBUploadModel temp = new FBUploadModel(item.FilePath, new CancellationTokenSource());

                    FeedbackUpload fu = new FeedbackUpload();
                    // GetBody is rebuilt for each call. The last argument tells the uploader
                    // whether this is the normal window.
                    await fu.UpLoadFile(submitTitleText, GetBody(), _language, _versionGA, temp, (progress, fileSize, taskId) =>
                    {
                        // The progress callback is used only to trace a failed task, signalled by
                        // progress and size both being 0.
                        if (progress == 0 && fileSize == 0)
                        {
                            System.Diagnostics.Trace.TraceInformation($"Upload file filed: {taskId}");
                        }
                    }, (resultStr) =>
                    {
                        if (!string.IsNullOrEmpty(resultStr))
                        {
                            // A "422" result shows a repeat-submission window on the main thread
                            // and marks this item as failed. The callback then returns before any
                            // JSON parsing.
                            if (resultStr.Equals("422"))
                            {
                                var title = GetResourceValue("Feedback_Repeat_Title");

                                FunctionInvoke.InvokeByMainThread(() =>
                                {
                                    StackPanel stackPanel = new StackPanel();
                                    stackPanel.HorizontalAlignment = HorizontalAlignment.Left;
                                    TextBlock textBlock1 = new TextBlock();
                                    textBlock1.TextWrapping = System.Windows.TextWrapping.Wrap;
                                    textBlock1.Foreground = GetResourceObject("Brush_Foreground_Explian") as Brush;
                                    Run run1 = new Run();
                                    run1.Text = GetResourceValue("Feedback_Repeat_Submit");
                                    run1.FontSize = 12;
                                    textBlock1.Inlines.Add(run1);
                                    Run run2 = new Run();
                                    run2.Text = GetResourceValue("Feedback_Repeat_Submit_Tip");
                                    run2.FontWeight = System.Windows.FontWeights.SemiBold;
                                    textBlock1.Inlines.Add(run2);
                                    stackPanel.Children.Add(textBlock1);
                                    Button button = UITool.CreateReviewBtn("StyleFontButton");
                                    button.Content = GetResourceValue("Feedback_Repeat_Submit_Url");
                                    button.HorizontalAlignment = HorizontalAlignment.Left;
                                    button.Command = new DelegateCommand(OpenWebURL);
                                    stackPanel.Children.Add(button);
                                    // OK in the window opens the same page as the button inside
                                    // it. Both use the Feedback_Repeat_Submit_Url resource.
                                    var result = OpenConfirmationWindow(stackPanel, title, ConfirmWindow.ConfirmWindowButtonType.OKCancelButtons, "Feedback_Repeat_CloseTicket", "Button_Cancel");

                                    if (result)
                                    {
                                        OpenWebURL();
                                    }
                                });
                                item.IsUploadSuccess = false;
                                return;
                            }

                            // Any other non-empty result that parses to a non-null Feedbackfile
                            // counts as success. An empty result leaves IsUploadSuccess unchanged.
                            var response = JsonConvert.DeserializeObject<Feedbackfile>(resultStr);
                            if (response != null)
                            {
                                item.IsUploadSuccess = true;
                            }
                        }
                    }, IsNomalFeedBackWindow);

                }

                // One successful item is enough to treat the whole submission as done. The 1500 ms
                // sleep blocks the background thread so the success text stays visible before the
                // success view appears and the dialog closes with a true result.
                if (uploadFilesList.FirstOrDefault(p => p.IsUploadSuccess) != null)
                {
                    SetError(true, Resource.Utilities.ResourceManager.GetResourceValue("FeedBack_text_success"));
                    Thread.Sleep(1500);
                    SendSuccessVisual = true;
                    this.IsUploading = false;
                    base.SetTracingDevice();
                    TracingUserAction.Instance.SubmitAction(EventCategory.Feedback, EventAction.SubmitSuccess, "By:Click");
                    this.CloseDialog(true);
                }
                else
                {
                    // When nothing succeeded, the dialog stays open with the failure text. The
                    // line after this clears IsUploading in both branches so the user can submit
                    // again.
                    SetError(false, Resource.Utilities.ResourceManager.GetResourceValue("FeedBack_text_failed"));
                }
                IsUploading = false;
            });
        }

        private bool CheckDataAvailable()
        {
            bool result = true;

            // Contains on a null title gives null, the negation stays null, and ?? true turns that
            // into a failure. For example, null fails, "abc" fails and "a@b" passes.
            if (!SubmitTitleText?.Contains("@") ?? true)
            {
                this.SetError(false, Resource.Utilities.ResourceManager.GetResourceValue("FeedBack_EmailValidTips"));
                result = false;
            }
            if (result)
            {
                // The question check applies only to the normal window. Because of the else-if,
                // the description is checked only when the question check passes.
                if (SelectedQuestionIndex <= 0 && IsNomalFeedBackWindow)
                {
                    this.SetError(false, Resource.Utilities.ResourceManager.GetResourceValue("feedback_question_tips"));
                    result = false;
                }
                else if (string.IsNullOrEmpty(SubmitTitleDecriptionText?.Replace("\r\n", "")))
                {
                    this.SetError(false, Resource.Utilities.ResourceManager.GetResourceValue("FeedBackControl_DescriptionNullErrorTip"));
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// Feeds the Module line that GetBody writes into the feedback body.
        /// </summary>
        private string GetModuleName()
        {
            // "HP" is the value used for any module not listed, including DeviceManageView,
            // which has a suffix in SubmiteLogFile but no name here. The cases are the module
            // names the home page sets when it opens a module.
            string moduleName = "HP";
            switch (Module.Base.ViewModel.Module.ModuleBase.CurrentModuleName)
            {
                case NavigationName.RecoverView:
                    moduleName = "Recovery";
                    break;
                case NavigationName.ExtractView:
                    moduleName = "Extract";
                    break;
                case NavigationName.FixView:
                    moduleName = "Repair";
                    break;
                case NavigationName.ReinstallOSView:
                    moduleName = "Reinstall";
                    break;
                case NavigationName.RemoveView:
                    moduleName = "Remove";
                    break;
                case NavigationName.ByPassView:
                    moduleName = "Bypass";
                    break;
                case NavigationName.CleanSystemView:
                    moduleName = "Clean";
                    break;
            }
            return moduleName;
        }
        /// <summary>
        /// GetBody
        /// </summary>
        /// <returns></returns>
        private string GetBody()
        {
            // The body is made of HTML fragments, each line wrapped as <br>…</br>, and is passed
            // to UpLoadFile on each call.
            StringBuilder sBuilder = new StringBuilder();
            sBuilder.Append("<br><b>OS:</b> Win</br>");
            sBuilder.Append("<br><b>Module:</b> " + GetModuleName() + "</br>");
            // When no device is connected, GetDeviceModelVersion leaves the text empty and the
            // Device line is left out.
            if (string.IsNullOrEmpty(SubmitDeviceText))
            {
                this.GetDeviceModelVersion();
            }
            if (!string.IsNullOrEmpty(SubmitDeviceText))
            {
                sBuilder.Append("<br><b>Device:</b> " + SubmitDeviceText + "</br>");
            }
            // The normal window uses "feedback_question_type" plus index+1 (the keys its list
            // shows). The emergency window uses "EmergencyAssistance_Problems_Tip" plus index+1,
            // and adds the module suffix. For example, emergency index 0 on the FRP page gives key
            // "EmergencyAssistance_Problems_Tip1" followed by "-FRPBypass".
            sBuilder.Append("<br><b>Question Type:</b> " + this.GetResourceValue(IsNomalFeedBackWindow ? "feedback_question_type" + (selectedQuestionIndex + 1).ToString() : "EmergencyAssistance_Problems_Tip" + (selectedQuestionIndex + 1).ToString()) + (IsNomalFeedBackWindow ? "" : subQuestionModule) + "</br>");
            sBuilder.Append("<br>" + this.SubmitTitleDecriptionText + "</br>");
            return sBuilder.ToString();
        }

        /// <summary>
        /// OpenWebURL
        /// </summary>
        private void OpenWebURL()
        {
            // The key Feedback_Repeat_Submit_Url is also used as the text of the button in the
            // repeat-submission window.
            WebTool.OpenWebPage(this.GetResourceValue("Feedback_Repeat_Submit_Url"));
        }

        private void GetDeviceModelVersion()
        {
            // Nothing is set when no device is connected. With a device, the text is "<brand>
            // <model>" plus ", Version: <androidVersion>" only when that version is non-empty. A
            // null brand or model joins as an empty string.
            if (AndroidConnect.Instance.IsHasDevice)
            {
                var device = AndroidConnect.Instance.GetDevice;
                if (string.IsNullOrEmpty(device?.DeviceInfo?.androidVersion))
                {
                    SubmitDeviceText = device?.Brand + " " + device?.DeviceInfo?.deviceModel;
                }
                else
                {
                    SubmitDeviceText = device?.Brand + " " + device?.DeviceInfo?.deviceModel + ", Version: " + device?.DeviceInfo?.androidVersion;
                }
            }
        }

        /// <summary>
        /// CompressedFiles
        /// </summary>
        /// <param name="uploadList"></param>
        private void CompressedFiles(List<FeedBackModel> uploadList)
        {
            try
            {
                // Uses <temp>\FeedBack\LogFiles, a different folder from PrepareFile's LogFile.
                // Any existing LogFiles folder is passed to DeleteFolder first.
                var destFolder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "FeedBack");
                if (!Directory.Exists(destFolder))
                {
                    Directory.CreateDirectory(destFolder);
                }

                var targetFolder = System.IO.Path.Combine(destFolder, "LogFiles");
                if (Directory.Exists(targetFolder))
                {
                    DirectoryTool.DeleteFolder(targetFolder);
                }
                foreach (var item in uploadList)
                {
                    // Entries with no path or with a file that no longer exists, such as the empty
                    // placeholder, are skipped. FileTool.GetAvailableFilePath turns each target
                    // name into the path used for the copy.
                    if (!string.IsNullOrEmpty(item.FilePath) && File.Exists(item.FilePath))
                    {
                        string fileName = System.IO.Path.GetFileName(item.FilePath);
                        string targetFile = System.IO.Path.Combine(targetFolder, fileName);
                        string availableFile = FileTool.GetAvailableFilePath(targetFile);
                        FileTool.CopyFile(item.FilePath, availableFile);
                    }
                }
                // The zip sits inside the folder it packs. ZipClass.GetFiles runs as an argument
                // before MakeZipFile starts, so the listing is taken before the zip file exists.
                var zipFilePath = System.IO.Path.Combine(targetFolder, "logfiles.zip");
                if (File.Exists(zipFilePath))
                {
                    FileTool.DeleteFile(zipFilePath);
                }

                ZipClass.MakeZipFile(ZipClass.GetFiles(targetFolder), zipFilePath, 6);
                // The list is replaced only after the zip is built. If anything throws earlier,
                // the catch leaves the original entries, and each of them is then uploaded on its
                // own.
                uploadList.Clear();
                var zipItem = new FeedBackModel();
                zipItem.FilePath = zipFilePath;
                uploadList.Add(zipItem);
            }
            catch (Exception ex)
            {
                errorTxt.AppendLine("Create log files failed: " + ex.Message);
                Trace.TraceInformation("Create log files failed:" + ex.Message);
                return;
            }
        }

        /// <summary>
        /// CanClose
        /// </summary>
        /// <returns></returns>
        public override bool CanClose()
        {
            // During an upload the dialog refuses to close and only clears the message. Otherwise
            // the whole <temp>\FeedBack folder is passed to DeleteFolder before the base decides.
            if (isUploading)
            {
                ErrorText = "";
                return false;
            }
            DirectoryTool.DeleteFolder(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "FeedBack"));
            return base.CanClose();
        }

        /// <summary>
        /// DialogOpened
        /// </summary>
        /// <param name="parameters"></param>
        public override void DialogOpened(IDialogParameters parameters)
        {
            // GetDeviceModelVersion runs first, so SubmitDeviceText is ready before the user
            // types.
            base.DialogOpened(parameters);

            GetDeviceModelVersion();
            switch (ViewModelBase.GetDialogParameterValue<FeedBackWindowType>(parameters, DialogWindowParameter.FeedBackType))
            {
                case FeedBackWindowType.Normal:
                    this.IsNomalFeedBackWindow = true;
                    break;
                case FeedBackWindowType.EmergencyAssistance:
                    this.IsNomalFeedBackWindow = false;
                    break;
                default:
                    break;
            }
            // _versionGA and _language keep their field defaults only until here. Both are
            // overwritten, then checked for empty values below.
            _versionGA = this.GetResourceValue("Product_Version_GA");
            // 默认小写 zh-cn jp de es fr
            _language = LanguageSwitchTool.Instance.GetCurrentCultureName();
            // Log collection is limited to the ErrorLog folder under the application-data path.
            folderList = new List<string>() { "ErrorLog" };
            this.googledic = new Dictionary<string, string>();
            this.SetTracingDevice();
            TracingUserAction.Instance.SubmitAction(EventCategory.Feedback, EventAction.ShowGroupPage, "By:Click");
            if (folderList == null)
            {
                folderList = new List<string>();
            }
            // Contains matches any culture name holding "nl" or "tr". An empty culture name or any
            // such match is sent as "en".
            if (string.IsNullOrEmpty(_language) || _language.Contains("nl") || _language.Contains("tr"))
            {
                _language = "en"; //  当为荷兰，或者土耳其时，默认英文
            }

            // An empty product version resource is replaced with "0.0.1" so the upload always gets
            // a version string.
            if (string.IsNullOrEmpty(_versionGA))
            {
                _versionGA = "0.0.1"; //  当为版本为空时，默认版本号
            }

            // _NeedLog starts true and this class never reassigns it, so each opening prepares the
            // log zip on a background thread, with IsLoading true while PrepareFile runs.
            if (_NeedLog)
            {
                FunctionInvoke.InvokeByThread(() =>
                {
                    IsLoading = true;
                    PrepareFile();
                    IsLoading = false;
                });
            }
            else
            {
                LogVisual = false;
            }
        }

        /// <summary>
        /// SetError
        /// </summary>
        /// <param name="isSuccess"></param>
        /// <param name="text"></param>
        public void SetError(bool isSuccess, string text)
        {
            // The panel is shown in both cases. isSuccess only picks the brush, so the same panel
            // carries progress and success messages as well as warnings.
            IsErrorVisibility = true;
            ErrorText = text;
            ErrorForground = ResourceManager.GetBrushValue(isSuccess ? "Brush_Foreground_Explian" : "Brush_Foreground_Warning");
        }

        private void HideErrorPanel()
        {
            // Hides the panel and clears its text. The brush is left as it was.
            IsErrorVisibility = false;
            ErrorText = "";
        }
    }
}
