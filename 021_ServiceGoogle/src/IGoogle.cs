using System;
using System.Collections.Generic;
using Core.Google.AndroidBackup;
using Core.Google.Data.Model.device;
using Project.Enums.Data;
using Project.Events;
using Service.Export.Model.SocailModel;
using Service.Google.Enums;
using Service.Google.Model;

namespace Service.Google
{
    /// <summary>
    /// The Google account jobs the recover, extract and device manager modules call (GoolgeRestoreServer):
    /// sign-in, reading the account's backups and data, and restoring them to a phone or the computer.
    /// </summary>
    public interface IGoogle
    {
        event TransferProgressEvent.TransferCompleteHandle CompleteEvent;
        event TransferProgressEvent.LoginGoogleAndroidResultHandle LoginGoogleAndroidEvent;
        event TransferProgressEvent.LoginGoogleResultHandle LoginGoogleEvent;
        event TransferProgressEvent.LoginGoogleAndroidTwoAuthHandle LoginGoogleTwoAuthEvent;
        event TransferProgressEvent.TransferProgressValueHandle ProgressValueEvent;
        event TransferProgressEvent.TransferErrorHandle ErrorEvent;
        event Action<WhatsAppResultCodeEnum, string> WhatsappBackupErrorEvent;
        event Action<List<InfoModel>> WhatsappBackupResultEvent;

        void LoginAdnroidGoogle(string Account, string Password);

        void LoginGoogle();

        void WhatsAppBackupLogin(string Email, string Password);

        List<T> GetGoogleData<T>(GoogleDataTypeEnum dataTypeEnum, string GoogleID, GoogleMobileService googleMobileService = null, string Parameter = "");

        List<DeviceModel> GetAndroidDevice(GoogleMobileService googleMobileService);

        SocialDetailModel GetGoogleWhatsAppData(string socialGBackupPath);

        SocialDetailModel GetAndroidWhatsAppData(string AndroirdPath);

        void TransferDataToAndroid(string DeviceIP, string SerialNumber, Dictionary<DataCategory, List<object>> Selectdata, bool isNeedDownload = false, object parameter = null, bool isGoogleData = true);

        void TransferWhatsAppToAndroid(string DeviceIPAndPort, string serialNumber, List<string> SessionAccount, string SourcePath, bool isGoogle, bool isCall = false);

        void TransferFileToPC(ExtractDataType extractype, Dictionary<DataCategory, List<object>> Selectdata, SocialDetailModel socialDetailModel);

        void TransferFileToPC(Dictionary<DataCategory, List<object>> Selectdata, SocialDetailModel socialDetailModel);
    }
}
