using System;
using System.IO;
using Prism.Commands;
using Prism.Mvvm;
using Service.Google.Model;
using Service.Google.Service;
using Utilities.AppTool;
using Utilities.ThreadInvoke;

namespace Module.Extract.Model.Google
{
    /// <summary>
    /// One WhatsApp backup in the list: one already on this computer, or one in the account's Drive
    /// that can be downloaded. A downloaded backup is recorded, so it is listed again without
    /// signing in.
    /// </summary>
    public class GoogleBackupItem : BindableBase
    {
        private readonly WhatsAppGoogleBackupClient _client;
        private readonly WhatsAppAccount _account;
        private bool _isSelected;
        private bool _isDownloaded;
        private bool _isShowDownload = true;
        private bool _isShowProgress;
        private double _progress;

        public GoogleBackupItem(WhatsAppGoogleBackupClient client, WhatsAppAccount account, Action<InfoModel> viewDetail, Action<GoogleBackupItem> delete)
        {
            _client = client;
            _account = account;
            ViewCommand = new DelegateCommand(() => viewDetail?.Invoke(InfoModel));
            DeleteCommand = new DelegateCommand(() => delete?.Invoke(this));
            DownloadCommand = new DelegateCommand(() => FunctionInvoke.InvokeByThread(() => Download(), "DownloadGoogleWhatsApp"));
            _client.DownloadProgressEvent += p => Progress = p;
        }

        public string Name { get; set; }

        public string Size { get; set; }

        public string Version { get; set; }

        public DateTime Date { get; set; }

        public InfoModel InfoModel { get; set; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }

        public bool IsDownloaded
        {
            get { return _isDownloaded; }
            set { SetProperty(ref _isDownloaded, value); }
        }

        public bool IsShowDownload
        {
            get { return _isShowDownload; }
            set { SetProperty(ref _isShowDownload, value); }
        }

        public bool IsShowProgress
        {
            get { return _isShowProgress; }
            set { SetProperty(ref _isShowProgress, value); }
        }

        public double Progress
        {
            get { return _progress; }
            set { SetProperty(ref _progress, value); }
        }

        public DelegateCommand<GoogleBackupItem> SelectCommand { get; set; }

        public DelegateCommand ViewCommand { get; }

        public DelegateCommand DeleteCommand { get; }

        public DelegateCommand DownloadCommand { get; }

        /// <summary>
        /// Downloads the backup into the program's GoogleBackup folder (one folder a phone number),
        /// where the client records it; on failure the download button shows again.
        /// </summary>
        public bool Download()
        {
            IsShowDownload = false;
            IsShowProgress = true;
            Progress = 0;
            string savePath = Path.Combine(ApplicationTool.GetAPPDATAPath(), "GoogleBackup", InfoModel.name);
            bool result = _client.Download(_account, InfoModel, savePath);
            IsShowProgress = false;
            IsDownloaded = result;
            IsShowDownload = !result;
            return result;
        }
    }
}
