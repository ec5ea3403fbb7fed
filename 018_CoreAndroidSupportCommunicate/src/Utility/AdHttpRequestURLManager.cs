namespace Core.AndroidSupport.Utility
{
    /// <summary>
    /// Addresses of the phone-side helper app's services. {0} is the phone's forwarded address
    /// (host:port); where a second value is sent it is {1}.
    /// </summary>
    public class AdHttpRequestURLManager
    {
        private static readonly AdHttpRequestURLManager _instance = new AdHttpRequestURLManager();

        public static AdHttpRequestURLManager getInstance()
        {
            return _instance;
        }

        public string requestAudioAlbumURL { get; } = "http://{0}/audio/album";
        public string requestAudioDeleteURL { get; } = "http://{0}/audio/delete";
        public string requestAudioEraseURL { get; } = "http://{0}/audio/erase";
        public string requestAudioListURL { get; } = "http://{0}/audio/list";
        public string requestAudioThumbnailURL { get; } = "http://{0}/audio/thumbnail?key={1}";
        public string requestAudioUploadURL { get; } = "http://{0}/audio/upload";
        public string requestAudioeigenURL { get; } = "http://{0}/audioeigen";
        public string requestBackupApkURL { get; } = "http://{0}/backup/apk";
        public string requestBackupAppURL { get; } = "http://{0}/backup/app";
        public string requestBackupAudioURL { get; } = "http://{0}/backup/audio";
        public string requestBackupBookURL { get; } = "http://{0}/backup/book";
        public string requestBackupCalendarURL { get; } = "http://{0}/backup/calendar";
        public string requestBackupCallLogURL { get; } = "http://{0}/backup/call/log";
        public string requestBackupContactURL { get; } = "http://{0}/backup/contact";
        public string requestBackupDocumentURL { get; } = "http://{0}/backup/document";
        public string requestBackupFilesURL { get; } = "http://{0}/backup/files";
        public string requestBackupMessageURL { get; } = "http://{0}/backup/message";
        public string requestBackupPhotoURL { get; } = "http://{0}/backup/photo";
        public string requestBackupRingtoneURL { get; } = "http://{0}/backup/ringtone";
        public string requestBackupVideoURL { get; } = "http://{0}/backup/video";
        public string requestBackupZipURL { get; } = "http://{0}/backup/zip";
        public string requestCalendarEraseURL { get; } = "http://{0}/calendar/erase";
        public string requestCalendarEventDelURL { get; } = "http://{0}/calendar/event/del";
        public string requestCalendarEventInsertURL { get; } = "http://{0}/calendar/event/insert";
        public string requestCalendarEventURL { get; } = "http://{0}/calendar/event";
        public string requestCalendarEventUpdateURL { get; } = "http://{0}/calendar/event/update";
        public string requestCalendarListURL { get; } = "http://{0}/calendar/list";
        public string requestCallLogEraseURL { get; } = "http://{0}/call/log/erase";
        public string requestCallogDelURL { get; } = "http://{0}/callog/del";
        public string requestCallogInsertURL { get; } = "http://{0}/callog/insert";
        public string requestCallogListURL { get; } = "http://{0}/callog/list";
        public string requestCheckExistMediaListURL { get; } = "http://{0}/check/exist/media/list";
        public string requestCheckWhatsAppInstallURL { get; } = "http://{0}/check/whats/app/install";
        public string requestContactDelURL { get; } = "http://{0}/contact/del";
        public string requestContactEraseURL { get; } = "http://{0}/contact/erase";
        public string requestContactHeadImgURL { get; } = "http://{0}/contact/head/img?key={1}";
        public string requestContactInsertURL { get; } = "http://{0}/contact/insert";
        public string requestContactListURL { get; } = "http://{0}/contact/list";
        public string requestContactUpateURL { get; } = "http://{0}/contact/upate";
        public string requestDeviceInfoURL { get; } = "http://{0}/deviceinfo";
        public string requestDownloadURL { get; } = "http://{0}/download?key={1}";
        public string requestFileUploadURL { get; } = "http://{0}/file/upload";
        public string requestGoogleBackupInsertURL { get; } = "http://{0}/google/backup/insert";
        public string requestJavaArrayListContactsURL { get; } = "http://{0}/java/array/list/contacts";
        public string requestJavaMediaDataURL { get; } = "http://{0}/java/media/data";
        public string requestNewWhatsAppMediaListURL { get; } = "http://{0}/new/whats/app/media/list";
        public string requestPermissionURL { get; } = "http://{0}/permission";
        public string requestPhotoAlbumCreateURL { get; } = "http://{0}/photo/album/create";
        public string requestPhotoAlbumURL { get; } = "http://{0}/photo/album";
        public string requestPhotoDelURL { get; } = "http://{0}/photo/del";
        public string requestPhotoEraseURL { get; } = "http://{0}/photo/erase";
        public string requestPhotoListURL { get; } = "http://{0}/photo/list";
        public string requestPhotoThumbnailURL { get; } = "http://{0}/photo/thumbnail?key={1}";
        public string requestPhotoUploadURL { get; } = "http://{0}/photo/upload";
        public string requestPhotoeigenURL { get; } = "http://{0}/photoeigen";
        public string requestResetNewURL { get; } = "http://{0}/reset/new";
        public string requestResetURL { get; } = "http://{0}/reset";
        public string requestSimContactURL { get; } = "http://{0}/sim/contact";
        public string requestThumbnailURL { get; } = "http://{0}/thumbnail?key={1}";
        public string requestUnPackWhatsAppStatusURL { get; } = "http://{0}/un/pack/whats/app/status";
        public string requestUnPackWhatsAppURL { get; } = "http://{0}/un/pack/whats/app";
        public string requestVedioeigenURL { get; } = "http://{0}/vedioeigen";
        public string requestVideoAlbumURL { get; } = "http://{0}/video/album";
        public string requestVideoDelURL { get; } = "http://{0}/video/del";
        public string requestVideoDownloadURL { get; } = "http://{0}/video/download?key={1}";
        public string requestVideoEraseURL { get; } = "http://{0}/video/erase";
        public string requestVideoListURL { get; } = "http://{0}/video/list";
        public string requestVideoThumbnailURL { get; } = "http://{0}/video/thumbnail?key={1}";
        public string requestVideoUploadURL { get; } = "http://{0}/video/upload";
        public string requestWhatsAppAppInfoURL { get; } = "http://{0}/whats/app/app/info?key={1}";
        public string requestWhatsAppCheckPermissionURL { get; } = "http://{0}/whats/app/check/permission";
        public string requestWhatsAppContactListURL { get; } = "http://{0}/whats/app/contact/list";
        public string requestWhatsAppIsLoginURL { get; } = "http://{0}/whats/app/is/login";
        public string requestWhatsAppIsRestoreURL { get; } = "http://{0}/whats/app/is/restore";
        public string requestWhatsAppIsbackupURL { get; } = "http://{0}/whats/app/isbackup";
        public string requestWhatsAppMediaListURL { get; } = "http://{0}/whats/app/media/list";
        public string requestWhatsAppbackupURL { get; } = "http://{0}/whats/appbackup";
        public string requestSMSDelURL { get; } = "http://{0}/sms/del";
        public string requestIsDefaultSMSAppURL { get; } = "http://{0}/sms/is/default/app";
        public string requestSetDefaultSMSAppURL { get; } = "http://{0}/sms/set/default/app";
        public string requestResetDefaultSMSAppURL { get; } = "http://{0}/sms/reset/default/app";
        public string requestAppDelURL { get; } = "http://{0}/app/del";
        public string requestApkUploadURL { get; } = "http://{0}/apk/upload";
        public string requestRestoreInfoURL { get; } = "http://{0}/restore/info";
        public string requestWifiInsertURL { get; } = "http://{0}/wifi/insert";
        public string requestFilesListURL { get; } = "http://{0}/files/list";
        public string requestFilesDeleteURL { get; } = "http://{0}/files/delete";
        public string requestFilesRenameURL { get; } = "http://{0}/files/rename";
        public string requestFilesCreateFolderURL { get; } = "http://{0}/files/create/folder";
        public string requestMediaScanURL { get; } = "http://{0}/media/scan";
    }
}
