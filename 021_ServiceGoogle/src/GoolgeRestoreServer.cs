/*
 * Moves data chosen from Google or WhatsApp backups either onto an Android device over its HTTP
 * restore service or into export files on the PC, and reports login results, progress and
 * completion through events. TransferDataToAndroid sorts each selected category into Wi-Fi
 * entries, protobuf device records, WhatsApp accounts or media files, then runs the steps in a
 * fixed order, each owning a share of the 0–100 progress bar. WhatsApp steps back up the target
 * device first and merge the chosen chats or calls in its completion handler, which reads fields
 * set just before the backup starts. TransferFileToPC dispatches each category to an exporter
 * whose file format comes from configuration. Success counts collect in ResultDataManager, and
 * CompleteEvent reports false when nothing succeeded.
 */
#define TRACE
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Diagnostics;
using Core.AndroidSupport.Communicate.Restore;
using Core.AndroidSupport.Communicate.Wifi;
using Core.AndroidSupport.Communicate.Wifi.entity;
using Core.Google.AndroidBackup;
using Core.Google.AndroidBackup.Models;
using Core.Google.Data.Login;
using Core.Google.Data.Model.calendar;
using Core.Google.Data.Model.contact;
using Core.Google.Data.Models.user;
using Core.Google.Data.QueryData;
using Project.DB.WhatsApp;
using Project.DB.WhatsApp.Model;
using Project.Enums.Data;
using Project.Events;
using IMBContact = SELLEVEXContact;
using System.Threading.Tasks;
using Core.Google.Data.Tool.BaseTool;
using System.Security.Policy;
using Google.Protobuf;
using Service.Export.ExportFormat;
using Utilities.Config;
using Utilities.AppTool;
using Utilities.FileOperation;
using Utilities.CorrectString;
using Core.Google.Data.Model.device;
using Core.Downloader;
using Core.Downloader.Business;
using Utilities.ThreadInvoke;
using calriVio.Service.WhatsApp.Backup;
using calriVio.Service.WhatsAppTransfer.Transfer;
using System.Diagnostics.PerformanceData;
using Utilities.Converts;
using Utilities.TimeStamp;
using Utilities.Exceptions;
using Service.Export;
using Service.Export.ExportService;
using Service.Export.Model;
using Service.Export.Model.SocailModel;
using Service.Export.Tool;
using Service.Export.Tool.ChatHistoryExport;
using Service.Export.Tool.CallHistoryExport;
using Service.Google.Enums;
using Service.Google.Model;
using Service.Google.Service;
using Service.GoogleBuffTransfer.ConvertBak;

namespace Service.Google
{
    /// <summary>
    /// One instance holds progress state and the WhatsApp restore context across calls, so a
    /// transfer or export needs to finish before the next one starts on the same instance.
    /// </summary>
    public class GoolgeRestoreServer : IGoogle
    {

        #region Progress

        /// <summary>
        /// Counts the files copied so far in the current TransferMediaToPc call. It is reset at the
        /// start of that call and turned into a percentage of that category's file count.
        /// </summary>
        private int _completedCount;

        /// <summary>
        /// Number of selected categories holding at least one item. Calculateprogress divides each
        /// value by it: with 4 such categories, a category at 80% reports 20.
        /// </summary>
        private int _TransferCatelogCount;

        /// <summary>
        /// The exporter most recently created by an export method. Each export replaces it, and the
        /// progress handler it was given stays attached to that instance only.
        /// </summary>
        private HistoryExport _historyExport;

        /// <summary>
        /// Last value computed by Calculateprogress or TransferMediaToPc. The transfer entry points
        /// reset it to 0.
        /// </summary>
        private double _currentProgress;

        /// <summary>
        /// Copied from TransferDataToAndroid's isGoogleData argument and passed on as isGoogle when
        /// a WhatsApp step starts.
        /// </summary>
        private bool _isGoogleData;

        #region 传输Progress

        /// <summary>
        /// Shares of the Android progress bar, each from 0 to 1, set only when their step has data.
        /// With no media each present step gets 1/4, otherwise 1/10, so media keeps most of the
        /// bar.
        /// </summary>
        private double _perWifi;

        private double _perInfo;

        private double _perWhatsAppCallLog;

        private double _perWhatsApp;

        /// <summary>
        /// Whatever the other four shares leave. With Wi-Fi and info present and no media, it is 1
        /// - 0.25 - 0.25 = 0.5, and the empty media step then reports the full 100.
        /// </summary>
        private double _perMedia;

        #endregion

        #endregion

        #region IGOOGLE

        #region Event

        public event TransferProgressEvent.TransferCompleteHandle CompleteEvent;
        public event TransferProgressEvent.LoginGoogleAndroidResultHandle LoginGoogleAndroidEvent;
        public event TransferProgressEvent.LoginGoogleResultHandle LoginGoogleEvent;
        public event TransferProgressEvent.LoginGoogleAndroidTwoAuthHandle LoginGoogleTwoAuthEvent;
        public event TransferProgressEvent.TransferProgressValueHandle ProgressValueEvent;
        public event TransferProgressEvent.TransferErrorHandle ErrorEvent;
        #endregion

        #region 登录
        /// <summary>
        /// 安卓Google登录
        /// </summary>
        /// <param name="Account"></param>
        /// <param name="Password"></param>
        public void LoginAdnroidGoogle(string Account, string Password)
        {
            // The handler is attached before InitService, so a verification URL raised during
            // initialisation reaches LoginGoogleTwoAuthEvent.
            GoogleMobileService googleMobileService = new GoogleMobileService(Account, Password);
            googleMobileService.GoogleTwoVerificationEvent += GoogleMobileService_GoogleTwoVerificationEvent;
            if (googleMobileService.InitService())
            {

                // The live service goes to subscribers. GetGoogleData needs it for messages, calls
                // and Wi-Fi, and GetAndroidDevice reads devices through it.
                LoginGoogleAndroidEvent?.Invoke(true, googleMobileService);

            }
            else
            { 

                LoginGoogleAndroidEvent?.Invoke(false, null);
            }


        }

        /// <summary>
        /// 安卓Google二次认证
        /// </summary>
        /// <param name="url"></param>
        private void GoogleMobileService_GoogleTwoVerificationEvent(string url)
        {
            // Passes the verification URL on unchanged, so the UI can show it to the user.
            LoginGoogleTwoAuthEvent?.Invoke(url);
        }

        /// <summary>
        /// IOS登录
        /// </summary>
        public void LoginGoogle()
        {
            // Works on the shared LoginAccount instance. The result comes back through its
            // LoginResult event, not a return value.
            LoginAccount.Getinstance().LoginGoogle();
            // This handler is added to the shared instance on every call and stays there, so each
            // attached handler raises LoginGoogleEvent for a single result.
            LoginAccount.Getinstance().LoginResult += (issuccsss, LoginInfo) =>
            {
                if (issuccsss)
                {
                    LoginGoogleEvent?.Invoke(true, LoginInfo);
                }
                else
                {

                    LoginGoogleEvent?.Invoke(false, null);
                }
            };
        }

        public void WhatsAppBackupLogin(string Email,string Password)
        {
            // The backup client reports only through its two events, which are forwarded to
            // WhatsappBackupErrorEvent and WhatsappBackupResultEvent.
            WhatsAppGoogleBackupClient whatsAppGoogleBackupClient = new WhatsAppGoogleBackupClient();
            whatsAppGoogleBackupClient.ErrorResultEvent += Client_ErrorResultEvent;
            whatsAppGoogleBackupClient.InfoResultEvent += Client_InfoResultEvent;

            WhatsAppAccount whatsAppAccount = new WhatsAppAccount() { Email=Email,Password=Password };
            // GetInfo starts the lookup. The list of InfoModel or an error code with text arrives
            // through the events subscribed above.
            whatsAppGoogleBackupClient.GetInfo(whatsAppAccount);
        }

        private void Client_InfoResultEvent(List<InfoModel> obj)
        {
            // Raised with the backup entries the client found for the account.
            WhatsappBackupResultEvent?.Invoke(obj);
        }

        private void Client_ErrorResultEvent(WhatsAppResultCodeEnum arg1, string arg2)
        {

            // Forwards the result code and its message text as received.
            WhatsappBackupErrorEvent?.Invoke(arg1, arg2);
        }
        #endregion

        #region GetData

        /// <summary>
        /// Both events start with an empty handler, so they have a target before anyone subscribes.
        /// </summary>
        public event Action<WhatsAppResultCodeEnum, string> WhatsappBackupErrorEvent=new Action<WhatsAppResultCodeEnum, string>((d,e)=> { });
        public event Action<List<InfoModel>> WhatsappBackupResultEvent=new Action<List<InfoModel>>((d) => { });
        #region GetData
        /// <summary>
        /// 获取Google备份的数据，用于展示
        /// </summary>
        /// <param name="dataTypeEnum"></param>
        /// <param name="GoogleID"></param>
        /// <param name="googleMobileService"></param>
        /// <returns></returns>
        public List<T> GetGoogleData<T>(GoogleDataTypeEnum dataTypeEnum, string GoogleID, GoogleMobileService googleMobileService = null, string Parameter = "")
        {
            // OfType<T> keeps only the items that really are T. Asking for a T that does not match
            // the category returns an empty list rather than throwing.
            List<T> @object = new List<T>();
            // Message, Call and WiFi read through the logged-in mobile service with Parameter as
            // device id. The other categories use the Google account id instead.
            switch (dataTypeEnum)
            {
                case GoogleDataTypeEnum.Message:
                    @object = GetMessage(googleMobileService, Parameter).OfType<T>().ToList();
                    break;

                case GoogleDataTypeEnum.Call:
                    @object = GetAndroidCall(googleMobileService, Parameter).OfType<T>().ToList();
                    break;
                case GoogleDataTypeEnum.WiFi:
                    @object = GetWifiConfigs(googleMobileService,Parameter).OfType<T>().ToList();
                    break;

                case GoogleDataTypeEnum.Contacts:
                    @object = GetContacts(GoogleID).OfType<T>().ToList();
                    break;

                case GoogleDataTypeEnum.Calender:
                    @object = GetCalender(GoogleID).OfType<T>().ToList();
                    break;

                case GoogleDataTypeEnum.Phone:
                case GoogleDataTypeEnum.PhoneVedio:
                    // Photos and videos share one loader, with Parameter passed through as the
                    // album id.
                    @object = GetPhone(GoogleID, Parameter).OfType<T>().ToList();
                    break;

                case GoogleDataTypeEnum.Album:
                    @object = GetPhotoAlbum(GoogleID).OfType<T>().ToList();
                    break;

                // An unknown or none category returns the empty list created above.
                case GoogleDataTypeEnum.none:
                default:
                    break;
            }

            return @object;
        }



        /// <summary>
        /// 获取该账户下Google的设备数据
        /// </summary>
        /// <param name="googleMobileService"></param>
        /// <returns></returns>
        public List<DeviceModel> GetAndroidDevice(GoogleMobileService googleMobileService)
        {
            // Lists the devices that the logged-in mobile service knows for this account.
            return googleMobileService.GetListDevicesModel();
        }

        /// <summary>
        /// 获取whatsapp备份数据
        /// </summary>
        /// <param name="socialGBackupPath"></param>
        public SocialDetailModel GetGoogleWhatsAppData(string socialGBackupPath)
        {
            // Reads chats and calls from a Google WhatsApp backup at the given local path through
            // the shared QueryGoogle instance.
            return QueryGoogle.Instance.GetSocialDetail(socialGBackupPath);
        }

        /// <summary>
        /// 获取Android上面的WhatsApp备份数据
        /// </summary>
        /// <param name="AndroirdPath"></param>
        /// <returns></returns>
        public SocialDetailModel GetAndroidWhatsAppData(string AndroirdPath)
        {
            // Same as the Google variant, but for WhatsApp data pulled from an Android device.
            return QueryGoogle.Instance.GetAndroidSocialDetail(AndroirdPath);
        }

        /// <summary>
        /// 获取Android通话记录
        /// </summary>
        /// <param name="googleMobileService"></param>
        /// <param name="DeviceID"></param>
        /// <returns></returns>
        private List<Call> GetAndroidCall(GoogleMobileService googleMobileService, string DeviceID)
        {
            List<Call> calls = new List<Call>();

            // A null device id becomes an empty string here. GetMessages and GetWifiConfig receive
            // their id unchanged.
            calls = googleMobileService.GetCalls(DeviceID == null ? "" : DeviceID);

            return calls;
        }

        /// <summary>
        /// 获取短信
        /// </summary>
        /// <param name="googleMobileService"></param>
        /// <param name="DeviceID"></param>
        /// <returns></returns>
        private List<Message> GetMessage(GoogleMobileService googleMobileService, string DeviceID)
        {
            List<Message> messages = new List<Message>();

            // Messages are read only when InitMessageService succeeds. Otherwise the empty list is
            // returned and no error is raised.
            if (googleMobileService.InitMessageService())
            {

                messages = googleMobileService.GetMessages(DeviceID);
            }

            return messages;
        }

        /// <summary>
        /// 获取WIFI备份
        /// </summary>
        /// <param name="googleMobileService"></param>
        /// <param name="DeviceID"></param>
        /// <returns></returns>
        private List<WifiConfig> GetWifiConfigs(GoogleMobileService googleMobileService,string DeviceID)
        {
            List<WifiConfig> wifiConfigs = new List<WifiConfig>();

            wifiConfigs = googleMobileService.GetWifiConfig(DeviceID);

            return wifiConfigs;
        }

        /// <summary>
        /// 获取Google联系人
        /// </summary>
        /// <param name="GoogleID"></param>
        /// <returns></returns>
        private List<GoogleContactData> GetContacts(string GoogleID)
        {
            List<GoogleContactData> googleContactDatas = new List<GoogleContactData>();
            GoogleAllContact googleAllContact = new GoogleAllContact(GoogleID);
            // Starts the load on a task and blocks the caller until that task ends.
            Task.Factory.StartNew(async () =>
            {
               googleAllContact.InitData();
            }).Wait();
            // Data is taken only when the loader reports a full load. The single contact container
            // it holds is wrapped in a one-item list, so callers get one GoogleContactData, not
            // one entry per contact.
            if (googleAllContact.IsLoadComplete)
            {
                var data = googleAllContact.Contact;
                googleContactDatas = new List<GoogleContactData>();
                googleContactDatas.Add(data);
            }
            return googleContactDatas;
        }

        /// <summary>
        /// 获取Google日历
        /// </summary>
        /// <param name="GoogleID"></param>
        /// <returns></returns>
        private List<GoogleCalendarEntity> GetCalender(string GoogleID)
        {
            List<GoogleCalendarEntity> googleCalendar = new List<GoogleCalendarEntity>();
            GoogleAllCalender googleAllContact = new GoogleAllCalender(GoogleID);
            // Blocks until the calendar load ends. If IsLoadComplete stays false, the empty list
            // is returned.
            Task.Factory.StartNew(() =>
            {
                googleAllContact.InitData();
            }).Wait();

            if (googleAllContact.IsLoadComplete)
            {
                var data = googleAllContact.CalendarList.Datas;
                googleCalendar.AddRange(data);
            }
            return googleCalendar;


        }


        /// <summary>
        /// 获取Google手机照片/视频
        /// </summary>
        /// <param name="GoogleID"></param>
        /// <returns></returns>
        private List<Core.Google.Data.DriveApi.model.ItemMetaData> GetPhone(string GoogleID, string Albumid = "")
        {

            List<Core.Google.Data.DriveApi.model.ItemMetaData> itemMetaDatas = new List<Core.Google.Data.DriveApi.model.ItemMetaData>();
            GoolgleAllPhoto goolgleAll = new GoolgleAllPhoto(GoogleID);
            Task.Factory.StartNew(() =>
            {
                // Passes the album id straight to the loader, so the same method serves both the
                // photo and the video categories.
                goolgleAll.InitData(Albumid);
            }).Wait();

            if (goolgleAll.IsLoadComplete)
            {
                var data = goolgleAll.PhotoData.Datas;
                itemMetaDatas.AddRange(data);
            }
            return itemMetaDatas;
        }

        /// <summary>
        /// 获取相册
        /// </summary>
        /// <param name="GoogleID"></param>
        /// <returns></returns>
        private List<Core.Google.Data.DriveApi.model.AlbumData> GetPhotoAlbum(string GoogleID)
        {

            List<Core.Google.Data.DriveApi.model.AlbumData> albumData = new List<Core.Google.Data.DriveApi.model.AlbumData>();
            GoolgleAllPhoto goolgleAll = new GoolgleAllPhoto(GoogleID);
            Task.Factory.StartNew(() =>
            {
                // The inner Wait blocks the task until the album list has loaded, and the outer
                // Wait blocks the caller until that task ends.
                goolgleAll.LoadGooglePhotoAlbunm().Wait();
            }).Wait();

            // A null album list leaves the empty list created above in place.
            if (goolgleAll.Albums != null)
            {

                albumData = goolgleAll.Albums;
            }
            return albumData;
        }

        #endregion

        #endregion Event




        #region 传输

        public void TransferDataToAndroid(string DeviceIP, string SerialNumber, Dictionary<DataCategory, List<object>> Selectdata,bool isNeedDownload=false,object parameter=null,bool isGoogleData=true)
        {
            // Resets run state for this transfer. The per-step shares set later are only assigned
            // when their step has data.
            _isGoogleData = isGoogleData;
            _currentProgress = 0;
            // Counted over every entry, so a null list value here throws before the null check
            // inside the worker runs.
            _TransferCatelogCount = Selectdata.Count(j => j.Value.Count > 0);

            // Clears the success and failure records. The completion callback decides between true
            // and false from the success count alone.
            ResultDataManager.ClearRecord();
            new HttpWifi(DeviceIP);

            HttpRestore httpRestore = new HttpRestore(DeviceIP, true);
            // Scales upload progress by the number of categories before Calculateprogress divides
            // it again.
            httpRestore.UploadProgressEvent += (msg, e) =>
            {
                Calculateprogress(msg, e /  _TransferCatelogCount);
            };

            // Downloaded media goes into a Media folder under the application cache. TransferFile
            // keeps names inside it through TryCombineInFolder.
            string SavePath = Path.Combine(ApplicationTool.GetApplicationCachePath(), "Media");

            if (!Directory.Exists(SavePath))
            {
                Directory.CreateDirectory(SavePath);
            }

        



            List<MediaModel> medias = new List<MediaModel>();
            List<WifiInfo> wifi = new List<WifiInfo>();
            Dictionary<DataCategory, IMBDevice> info = new Dictionary<DataCategory, IMBDevice>();
            List<string> whatsapp = new List<string>();
            List<string> whatsappCallLog = new List<string>();
            // Sorting and all five transfer steps run on a worker through FunctionInvoke. The
            // first callback after the name reports failure, and the last one reports success only
            // if something was counted.
            FunctionInvoke.InvokeByThread(() =>
            {
                foreach (var item in Selectdata)
                {

                    IMBDevice iMBDevice = null;

                    // Null or empty categories are skipped, so they neither get an IMBDevice nor
                    // change any progress share.
                    if (item.Value == null || item.Value.Count == 0) continue;



                    switch (item.Key)
                    {


                        case DataCategory.RestorePhoto:
                        case DataCategory.RestoreVideo:
                        case DataCategory.RestoreAudio:
                        case DataCategory.Docs:
                        case DataCategory.Restore_OtherFiles:
                        case DataCategory.Music:
                            // All file-like categories go into one media list. An item that is not
                            // a MediaModel is added as null.
                            item.Value.ToList().ForEach(i => medias.Add(i as MediaModel));
                            break;

                        case DataCategory.Wifi:
                            item.Value.ToList().ForEach(i =>
                            {
                                WifiInfo wifiInfo1 = new WifiInfo();
                                // Only the SSID and the pre-shared key are carried to the device.
                                // Each item must be a WifiConfig or this line throws.
                                wifiInfo1.name = (i as WifiConfig).SSID;
                                wifiInfo1.password = (i as WifiConfig).PreSharedKey;
                                wifi.Add(wifiInfo1);
                            });
                            break;
                        case DataCategory.SMS:
                            iMBDevice = new IMBDevice();
                            List<Message> messages = new List<Message>();
                            foreach (var temp in item.Value)
                            {
                                messages.Add(temp as Message);
                            }
                            // Converts the Google messages into the SMS chat records the device
                            // restore expects. The records go into a fresh IMBDevice used only for
                            // this category.
                            var smsioslist = CreateGoogleBuffData<IMBSMSChat>(item.Key, messages);
                            iMBDevice.SmsChat.AddRange(smsioslist);
                            break;

                        case DataCategory.Calendar:
                            iMBDevice = new IMBDevice();
                            List<EventItemsItem> eventItemItems = new List<EventItemsItem>();
                            foreach (var temp in item.Value)
                            {
                                eventItemItems.Add(temp as EventItemsItem);
                            }
                            // Calendar events become calendar accounts stored in the device
                            // record's Account list.
                            var calenderios = CreateGoogleBuffData<IMBCalendarAccount>(item.Key, eventItemItems);
                            iMBDevice.Account.AddRange(calenderios);
                            break;
                        case DataCategory.Contact:
                            iMBDevice = new IMBDevice();
                            List<EntryItem> EntryItemList = new List<EntryItem>();
                            foreach (var temp in item.Value)
                            {
                                EntryItemList.Add(temp as EntryItem);
                            }
                            // Contact entries are converted through the alias type and stored in
                            // the device record's Contact list.
                            var contactiosList = CreateGoogleBuffData<IMBContact>(item.Key, EntryItemList);
                            iMBDevice.Contact.AddRange(contactiosList);
                            break;

                        case DataCategory.CallLog:
                            iMBDevice = new IMBDevice();
                            // Filled fresh for each CallLog category, mapping WhatsApp call_id to
                            // ContactID. The map is handed to the call-log restore. A repeated
                            // call_id makes Dictionary.Add throw.
                            CallDic = new Dictionary<string, string>();


                            List<IMBCallContact> callLogiosList = new List<IMBCallContact>();
                            List<Call> callslist = new List<Call>();
                            foreach (var temp in item.Value)
                            {
                                // One CallLog category can mix WhatsApp calls, restored through
                                // the WhatsApp path, and Google backup calls, restored as protobuf
                                // call records.
                                if (temp is SocialCallModel)
                                {
                                    whatsappCallLog.Add((temp as SocialCallModel).ContactID);
                                    CallDic.Add((temp as SocialCallModel).call_id, (temp as SocialCallModel).ContactID);
                                }
                             
                               
                                if (temp is Call)
                                {
                                    callslist.Add(temp as Call);
                                }
                            }
                            // This break leaves the new IMBDevice set, so the check after the
                            // switch still adds an empty call-log record, which TransferInfo
                            // uploads with no entries.
                            if (!callslist.Any()) break;
                            callLogiosList = CreateGoogleBuffData<IMBCallContact>(item.Key, callslist);
                            iMBDevice.CallContact.AddRange(callLogiosList);
                            break;

                        case DataCategory.RestoreWhatsApp:
                            foreach (var temp in item.Value)
                            {
                                if (temp != null)
                                {
                                    if (whatsapp.Contains(temp)) continue;
                                    // The account comes from a message's recipient or a chat's
                                    // account, and any other item falls back to its ToString text.
                                    whatsapp.Add((temp as WAMessage)?.ToAccount ?? (temp as WAChat)?.ChatAccount ?? temp.ToString());
                                }
                            }
                           
                            break;
                        default:
                            break;
                    }
                   // Only SMS, Calendar, Contact and CallLog create a device record, so info gets
                   // at most one entry per category key.
                   if(iMBDevice!=null) info.Add(item.Key, iMBDevice);
                }


              

                // Shares are fixed before any step runs. For example, with media, Wi-Fi and SMS
                // selected, Wi-Fi and info get 0.1 each and media gets 0.8.
                if (!medias.Any())
                {
                    if (wifi.Any()) _perWifi = 1.0 / 4;
                    if (info.Any()) _perInfo = 1.0 / 4;
                    if (whatsappCallLog.Any()) _perWhatsAppCallLog = 1.0 / 4;
                    if (whatsapp.Any()) _perWhatsApp = 1.0 / 4;
                }
                else
                {
                    if (wifi.Any()) _perWifi = 1.0 / 10;
                    if (info.Any()) _perInfo = 1.0 / 10;
                    if (whatsappCallLog.Any()) _perWhatsAppCallLog = 1.0 / 10;
                    if (whatsapp.Any()) _perWhatsApp = 1.0 / 10;
                }

                // Media takes the rest even when it is empty, so the last step can always bring
                // the bar to 100.
                _perMedia = 1.0 - _perWifi - _perInfo - _perWhatsAppCallLog - _perWhatsApp ;

                // The order matters: each step reports from the sum of the shares before it, and a
                // skipped step reports its end point so the bar never goes back.
                TransferWifi(DeviceIP, wifi);

                TransferInfo(DeviceIP, info);

                TransferWhatsAppCallLog(DeviceIP, SerialNumber, whatsappCallLog, parameter);

                TransferWhatsApp(DeviceIP, SerialNumber, whatsapp, parameter);

                TransferFile(DeviceIP, medias, isNeedDownload, SavePath);

            }, "", error =>
            {
                // Any exception from the worker ends the transfer with false, whatever had already
                // been sent.
                CompleteEvent?.Invoke(false);
            }, Complete =>
            {
                // The result is true if anything at all was counted as sent, even when other items
                // were recorded as failed.
                if (ResultDataManager.Instance.SuccessCount == 0)
                {
                    CompleteEvent?.Invoke(false);
                }
                else
                {
                    CompleteEvent?.Invoke(true);
                }
            });

        }

        private void TransferWifi(string ip, List<WifiInfo> wifi)
        {
            // With nothing to send, the step jumps to the end of its share so the next step starts
            // from there.
            if (!wifi.Any())
            {
                OnProgressEvent(_perWifi * 100);
                return;
            }

            double all = wifi.Count;
            double indx = 0;
            HttpWifi httpWifi = new HttpWifi(ip);
            foreach (var info in wifi)
            {
                // The value is reported before each insert. With 4 networks and a 0.1 share, the
                // reports are 0, 2.5, 5 and 7.5, and TransferInfo's first report moves past 10.
                OnProgressEvent(_perWifi * (indx++) / all * 100, info.name);

                // One HttpWifi call per network. A failure is recorded under the network name as
                // unsupported, and the loop goes on.
                if (httpWifi.InsertWifi(info))
                {
                    ResultDataManager.Instance.AddSuccessCount(1);
                }
                else
                {
                    ResultDataManager.Instance.Record(TransmissionType.PhoneToPhone, Utilities.AppTool.EnumTransferResult.Error_NoSupport, info.name);
                }
            }
        }

        private void TransferInfo(string ip, Dictionary<DataCategory, IMBDevice> info)
        {
            if (!info.Any())
            {
                OnProgressEvent((_perWifi + _perInfo) * 100);
                return;
            }

            // Info progress starts where the Wi-Fi share ends.
            double baseProgress = _perWifi * 100;

            double all = info.Count;
            double indx = 0;

            HttpRestore httpRestore = new HttpRestore(ip, true);
            foreach (var res in info)
            {
                IMBDevice iMBDevice = res.Value;

                switch (res.Key)
                {
                   
                    case DataCategory.SMS:


                        // The whole device record for the category is serialized as one protobuf
                        // payload, so the upload succeeds or fails for all its SMS chats together.
                        var smsResult=httpRestore.UploadInfo("",DataCategory.SMS, new MemoryStream(iMBDevice.ToByteArray()), "/message.list", 20000);
                        if(smsResult)
                        { 
                            // On success every chat in the record counts. On failure each chat id
                            // is recorded separately.
                            ResultDataManager.Instance.AddSuccessCount((double)iMBDevice.SmsChat.Count);
                        }
                        else
                        {
                            foreach(var item in iMBDevice.SmsChat)
                            {
                                ResultDataManager.Instance.Record(TransmissionType.PhoneToPhone, EnumTransferResult.Error_NoSupport,item.CId);
                            }
                        }
                        break;

                    case DataCategory.Calendar:

                        // Calendars use the same single-payload upload. Failures are recorded by
                        // calendar account name.
                        var calendarResult=httpRestore.UploadInfo("",DataCategory.Calendar, new MemoryStream(iMBDevice.ToByteArray()), "/Calender.list", 20000);
                        if (calendarResult)
                        {
                            ResultDataManager.Instance.AddSuccessCount((double)iMBDevice.Account.Count);
                        }
                        else
                        {
                            foreach (var item in iMBDevice.Account)
                            {
                                ResultDataManager.Instance.Record(TransmissionType.PhoneToPhone, EnumTransferResult.Error_NoSupport, item.CaName);
                            }
                        }

                        break;

                    case DataCategory.Contact:
                        // Failed contacts are recorded by full name.
                        var contactResult=httpRestore.UploadInfo("" ,DataCategory.Contact, new MemoryStream(iMBDevice.ToByteArray()), "/Contact.list", 20000);
                        if (contactResult)
                        {
                            ResultDataManager.Instance.AddSuccessCount((double)iMBDevice.Contact.Count);
                        }
                        else
                        {
                            foreach (var item in iMBDevice.Contact)
                            {
                                ResultDataManager.Instance.Record(TransmissionType.PhoneToPhone, EnumTransferResult.Error_NoSupport,item.CFullName);
                            }
                        }
                        break;

                    case DataCategory.CallLog:
                        // Failed calls are recorded by phone number. An empty call-log record
                        // uploads and adds zero.
                        var calllogResult= httpRestore.UploadInfo("", DataCategory.CallLog, new MemoryStream(iMBDevice.ToByteArray()), "/calllog.list", 20000);
                        if (calllogResult)
                        {
                            ResultDataManager.Instance.AddSuccessCount((double)iMBDevice.CallContact.Count);
                        }
                        else
                        {
                            foreach (var item in iMBDevice.CallContact)
                            {
                                ResultDataManager.Instance.Record(TransmissionType.PhoneToPhone, EnumTransferResult.Error_NoSupport, item.CcPhoneNumber);
                            }
                        }
                        break;
                    default:
                        break;
                }

                // Progress moves after each category finishes. With a 0.25 share and 2 categories,
                // the reports go base+12.5, then base+25.
                OnProgressEvent(baseProgress + _perInfo * (++indx) / all * 100);
            }
        }

        private void TransferWhatsAppCallLog(string ip, string serialNumber, List<string> whatsappCallLog, object parameter)
        {
            // With no WhatsApp calls, the bar jumps to the end of the call-log share.
            if (!whatsappCallLog.Any())
            {
                OnProgressEvent((_perWifi + _perInfo + _perWhatsAppCallLog) * 100);
                return;
            }

            // The source path comes from the caller's parameter.
            _isPartOfTransfer = true;
            // isCall true makes the backup handler take the call-log path and report within the
            // call-log share. The flag makes it count successes instead of raising CompleteEvent.
            TransferWhatsAppToAndroid(ip, serialNumber, whatsappCallLog, parameter?.ToString(), _isGoogleData,true);
            _isPartOfTransfer = false;
        }

        private void TransferWhatsApp(string ip, string serialNumber, List<string> whatsapp, object parameter)
        {
            if (!whatsapp.Any())
            {
                OnProgressEvent((_perWifi + _perInfo + _perWhatsAppCallLog + _perWhatsApp) * 100);
                return;
            }

            _isPartOfTransfer = true;
            // Same as the call-log step, but restores the selected chats within the WhatsApp
            // share.
            TransferWhatsAppToAndroid(ip, serialNumber, whatsapp, parameter?.ToString(), _isGoogleData,false);
            _isPartOfTransfer = false;
        }

        private void TransferFile(string ip, List<MediaModel> meidas, bool isNeedDownload, string savePath)
        {
            // With no media, this reports the sum of all shares, which is 100 given how _perMedia
            // is derived.
            if (!meidas.Any())
            {
                OnProgressEvent((_perWifi + _perInfo + _perWhatsAppCallLog + _perWhatsApp + _perMedia) * 100);
                return;
            }

            // Each file owns _perMedia/all of the bar: the first half is for download, the second
            // half for upload.
            double pro = (_perWifi + _perInfo + _perWhatsAppCallLog + _perWhatsApp) * 100;
            double all = meidas.Count;
            double cs = 0;

            foreach (var item in meidas)
            {
                // A file with no local copy and no download counts only toward progress. It is
                // neither a success nor a failure.
                if (!isNeedDownload && string.IsNullOrEmpty(item.Localpath))
                {
                    OnProgressEvent(pro + _perMedia * (++cs) / all * 100, item.FileName);
                    continue;
                }

                if (isNeedDownload)
                {
                    Downloader downloader = new Downloader();
                    downloader.DownloadingCallback += (s, e) =>
                    {

                        // Download fills the first half of the file's slice. With pro 40, share
                        // 0.6 and 2 files, the first file at 50% gives 40 + 0.6*0.25/2*100 = 47.5.
                        OnProgressEvent(pro + _perMedia * (cs + (e.CurrentProgressInPercent / 100f * 0.5)) / all * 100, item.FileName);
                    };

                    string path;
                    // Download starts only if the cleaned name stays inside the cache folder.
                    // Otherwise, or on a failed download, the file is recorded as not downloaded
                    // and the next check skips the upload.
                    if (TryCombineInFolder(savePath, CorrectStringTool.CorrectFileName(item.FileName), out path) && downloader.Download(item.DownloadUrl, path))
                    {
                        item.Localpath = path;
                    }
                    else
                    {
                        ResultDataManager.Instance.Record(TransmissionType.PhoneToComputer, EnumTransferResult.Error_NoDownload, item.FileName);
                    }
                }

                // A missing local file after download still advances progress, so the step keeps
                // moving.
                if (string.IsNullOrEmpty(item.Localpath) || !File.Exists(item.Localpath))
                {
                    OnProgressEvent(pro + _perMedia * (++cs) / all * 100, item.FileName);
                    continue;
                }

                HttpRestore httpRestore = new HttpRestore(ip, true);
                // Upload progress fills the second half of the file's slice: at 100 it reaches
                // cs+1 files' worth.
                httpRestore.UploadProgressEvent += (arg, progress) =>
                {
                    OnProgressEvent(pro + _perMedia * (cs + (0.5 + progress / 100 * 0.5)) / all * 100, item.FileName);

                };

                string remotePath = "";

                // Any local path containing WhatsApp is sent under a WhatsApp folder. Everything
                // else goes under GoogleCloud.
                if (item.Localpath.Contains("WhatsApp"))
                {
                    remotePath = Path.Combine("WhatsApp", item.FileName);
                }
                else
                {
                    remotePath = "GoogleCloud/" + item.FileName;
                }

                // Each upload gets a fresh GUID as its id.
                if (httpRestore.UploadFile(Guid.NewGuid().ToString(), item.Localpath, remotePath))
                {
                    ResultDataManager.Instance.AddSuccessCount(1);
                }
                else
                {
                    ResultDataManager.Instance.Record(TransmissionType.PhoneToPhone, EnumTransferResult.Error_NoSupport, item.FileName);
                }

                // Advances to the end of this file's slice whatever the upload result was.
                OnProgressEvent(pro + _perMedia * (++cs) / all * 100, item.FileName);
            }
        }

        private List<string> DownloadFile(List<MediaModel> Medias, string SavePath)
        {
            // Fills the list with local paths of files already present or downloaded. Each
            // download also sets Localpath on its model.
            List<string> resultList = new List<string>();
            foreach (var media in Medias)
            {
                if (File.Exists(media.Localpath))
                {
                    resultList.Add(media.Localpath);

                    // Each existing file reports one file's share, not a running total, so the bar
                    // shows per-file values.
                    Calculateprogress(media.FileName, 1.0 / Medias.Count * 100);

                    // For fewer than 100 files a short pause separates the progress reports.
                    if (Medias.Count < 100)
                    {
                        Thread.Sleep(100);
                    }

                    continue;
                }

                Downloader downloader = new Downloader();

                downloader.DownloadingCallback += (s, e) =>
                {

                    // The download percent is divided by the file count and then halved. With 4
                    // files at 80%, the value is 80/4/2 = 10.
                    double a = Math.Round(e.CurrentProgressInPercent, 2) / Medias.Count;

                    Calculateprogress(media.FileName, a / 2);
                };
                string savePath;
                // The path check runs first. The name GetAvailableFilePath picks is assigned back
                // to savePath, so the list and Localpath hold the name actually written.
                if (TryCombineInFolder(SavePath, CorrectStringTool.CorrectFileName(media.FileName), out savePath) && downloader.Download(media.DownloadUrl, savePath = FileTool.GetAvailableFilePath(savePath)))
                {
                    resultList.Add(savePath);
                    media.Localpath = savePath;
                    ResultDataManager.Instance.AddSuccessCount(1);
                    Console.WriteLine("记录成功" + media.FileName);
                }
                else
                {
                    ResultDataManager.Instance.Record(TransmissionType.PhoneToComputer,  EnumTransferResult.Error_NoDownload,  media.FileName);
                    Console.WriteLine("下载失败" + media.FileName);
                }
                
            }
            return resultList;
        }

        /// <summary>
        /// True when fileName, combined with folder, resolves inside folder. For folder
        /// C:\cache\Media and name ..\x, the full path C:\cache\x fails the prefix test.
        /// </summary>
        private static bool TryCombineInFolder(string folder, string fileName, out string path)
        {
            path = Path.Combine(folder, fileName);
            // An empty folder means the current directory, resolved to a full path so it can be
            // compared.
            string root = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
            // The trailing separator stops a sibling such as C:\cache\MediaX from matching the
            // prefix C:\cache\Media.
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            // The comparison ignores case, as Windows paths do. A rooted fileName makes
            // Path.Combine return it unchanged, and then the check fails.
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Uploads every file over one HttpRestore connection, reporting each upload event as a
        /// share of the file count.
        /// </summary>
        private void TransferFileToAndroid(string DeviceIP, List<MediaModel> FilePath, bool isNeedDownload = false)
        {
            //计算总大小：

            double totalSize = 0;
            long dSize = 0;
            HttpRestore httpRestore = new HttpRestore(DeviceIP, true);
            // Adds up the sizes of files that exist. Entries with no local path are left out.
            FilePath.ForEach(p =>
            {
                if (p.Localpath == null)
                {
                    return;
                }

                FileInfo fileInfo = new FileInfo(p.Localpath);
                if (fileInfo.Exists)
                {
                    totalSize += fileInfo.Length;
                }
            });
            httpRestore.UploadProgressEvent += (arg1, progress) =>
            {
                Console.WriteLine($"{arg1}====={progress}&============");
                // Adds each reported progress value to a running total, using Interlocked in case
                // upload events come from another thread.
                Interlocked.Add(ref dSize, (long)progress);
                // When downloads shared the bar, uploads fill only half of it. With 4 files, a
                // progress of 1 gives 100/4/2 = 12.5.
                if (isNeedDownload)
                {
                    Calculateprogress(arg1, progress * 100 / FilePath.Count / 2);
                }
                else
                {
                    Calculateprogress(arg1, progress * 100 / FilePath.Count);
                }
            };
            foreach (var item in FilePath)
            {
                string remotePath = "";

                // Same remote-folder rule as TransferFile.
                if (item.Localpath.Contains("WhatsApp"))
                {
                    remotePath = Path.Combine("WhatsApp", item.FileName);
                }
                else
                {
                    remotePath = "GoogleCloud/" + item.FileName;
                }

                if (httpRestore.UploadFile(Guid.NewGuid().ToString(), item.Localpath, remotePath))
                {
                    ResultDataManager.Instance.AddSuccessCount(1);
                }
                else
                {
                    ResultDataManager.Instance.Record(TransmissionType.PhoneToPhone, EnumTransferResult.Error_NoSupport, item.FileName);
                }
            }
        }

        /// <summary>
        /// 讲信息类型转换为transfer版本数据
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="dataCategory"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        private List<T> CreateGoogleBuffData<T>(DataCategory dataCategory, object data, bool isWhatsApp=false)
        {
            // Converts Google backup items into the device-restore types through AndroidConvert.
            // OfType<T> drops anything the converter returns that is not T.
            List<T> resDatas = new List<T>();
            switch (dataCategory)
            {
               
                case DataCategory.SMS:
                    resDatas = AndroidConvert.Instance().ConvertMessage(data).OfType<T>().ToList();
                    break;
                case DataCategory.Calendar:
                    resDatas = AndroidConvert.Instance().ConvertCalendar(data).OfType<T>().ToList();
                    break;
                case DataCategory.Contact:
                    resDatas = AndroidConvert.Instance().ConvertContact(data).OfType<T>().ToList();
                    break;
                case DataCategory.CallLog:
                    // For call logs, isWhatsApp selects the WhatsApp call converter. The default,
                    // false, uses the phone call converter.
                    if (isWhatsApp)
                    {
                        resDatas = AndroidConvert.Instance().ConvertWhatsAppCallHistory(data).OfType<T>().ToList();
                    }
                    else
                    {
                        resDatas = AndroidConvert.Instance().ConvertCallHistory(data).OfType<T>().ToList();
                    }
                    break;
                default:
                    break;
            }
            return resDatas;
        }


        #region Android平台上面的WhatsApp转移
        /// <summary>
        /// Shared WhatsApp restore context. TransferWhatsAppToAndroid sets it before the backup
        /// starts, and the completion handler reads it.
        /// </summary>
        private string _sourcePath;
        private List<string> _socialModels;
        /// <summary>
        /// Filled by TransferDataToAndroid's CallLog branch and passed to the call-log restore.
        /// </summary>
        private Dictionary<string, string> CallDic;
        private string _DeviceIPAndPort;
        private string _serialNumber;
        /// <summary>
        /// The most recent HTML-to-PDF converter process, kept so a timeout can kill it.
        /// </summary>
        Process _process;
        /// <summary>
        /// Chooses which progress share and which restore method the backup handlers use.
        /// </summary>
        private bool _isCall;
        /// <summary>
        /// Set while TransferDataToAndroid runs a WhatsApp step: its success is counted with the
        /// other categories', and the completion is reported once, at the end of that transfer.
        /// </summary>
        private bool _isPartOfTransfer;
        /// <summary>
        /// Backs up the target device to a new cache folder, then restores the chosen accounts in
        /// the completion handler. A second call before that handler runs overwrites the shared
        /// context.
        /// </summary>
        public void TransferWhatsAppToAndroid(string DeviceIPAndPort,string serialNumber,List<string>SessionAccount,string SourcePath,bool isGoogle,bool isCall=false)
        {
            // The WhatsApp steps report through OnProgressEvent, which does not use
            // _currentProgress, so resetting it here does not move their bar.
            _currentProgress = 0;
            _serialNumber = serialNumber;
            _DeviceIPAndPort = DeviceIPAndPort;
            _isCall = isCall;

            // A Google backup's decrypted databases and media are under its WhatsApp folder, as a
            // local source's are.
            _sourcePath = SourcePath;

            _socialModels = SessionAccount;
         

            // A GUID folder under the cache keeps each backup apart from earlier ones.
            string savePath = Path.Combine(Utilities.AppTool.ApplicationTool.GetApplicationCachePath(), Guid.NewGuid().ToString());

            BackupAndroid backupAndroidTarget = new BackupAndroid(DeviceIPAndPort,savePath);
            // The backup fills the first half of the step's share. With Wi-Fi and info at 0.1 each
            // and call log at 0.1, s=50 gives 20 + 0.1*0.5*50 = 22.5.
            backupAndroidTarget.ProcessCountEvent += (s, d, g) => {



                if (_isCall)
                {

                    OnProgressEvent((_perWifi + _perInfo) * 100 + _perWhatsAppCallLog * 0.5 * s / 100 * 100);
                }
                else
                {
                    OnProgressEvent((_perWifi+_perInfo+_perWhatsAppCallLog) * 100 + _perWhatsApp * 0.5 * s / 100 * 100);
                }

            };

            // The restore only starts when this handler runs with success.
            backupAndroidTarget.CompleteEvent += BackupAndroidTarget_CompleteEvent;

          


            backupAndroidTarget.Backup();
          

        }

        /// <summary>
        /// 备份Android完成
        /// </summary>
        /// <param name="arg1"></param>
        /// <param name="arg2"></param>
        private void BackupAndroidTarget_CompleteEvent(bool arg1, string arg2)
        {
            // A failed backup ends here with no event and no record.
            if (arg1)
            {
                // Merges from the source path into the data the backup returned, with arg2 passed
                // through as received.
                WhatsAppToAndroidTransfer whatsAppToAndroidTransfer = new WhatsAppToAndroidTransfer(_DeviceIPAndPort, _serialNumber, _sourcePath, arg2);
                // The merge fills the second half of the share. In the example above, g=50 gives
                // 20 + 10*(0.25+0.5) = 27.5.
                whatsAppToAndroidTransfer.MergeProgress += (g, s) =>
                {
                    if (_isCall)
                    {
                        OnProgressEvent((_perWifi + _perInfo) * 100 + _perWhatsAppCallLog * 100 * (0.5 * g / 100 + 0.5));
                    }
                    else
                    {
                        OnProgressEvent((_perWifi + _perInfo + _perWhatsAppCallLog) * 100 + _perWhatsApp * 100 * (0.5 * g / 100 + 0.5));
                    }
                };
                if (_isCall)
                {
                    // A successful restore is counted within TransferDataToAndroid, else fires
                    // CompleteEvent(true). A failure here raises no event from this method.
                    if (whatsAppToAndroidTransfer.TransCallLogRestore(_socialModels,CallDic))
                    { if (_isPartOfTransfer) ResultDataManager.Instance.AddSuccessCount(_socialModels.Count); else CompleteEvent?.Invoke(true); }
                }
                else
                {

                    if (whatsAppToAndroidTransfer.TransWhatsappSelectChatRestore(_socialModels))
                    { if (_isPartOfTransfer) ResultDataManager.Instance.AddSuccessCount(_socialModels.Count); else CompleteEvent?.Invoke(true); }
                }

            }
        }
        #endregion

        #endregion

        #region 传输文件

        private bool isConvertToPDF;

        /// <summary>
        /// 传输至PC端
        /// </summary>
        /// <param name="extractype"></param>
        /// <param name="Selectdata"></param>
        /// <param name="socialDetailModel"></param>
        public void TransferFileToPC(ExtractDataType extractype, Dictionary<DataCategory, List<object>> Selectdata, SocialDetailModel socialDetailModel)
        {
            // Resets export state, the category count and the records before the worker starts.
            ExportBase.BeginTransmission();
            _TransferCatelogCount = Selectdata.Count(j => j.Value.Count > 0);
            _currentProgress = 0;

            ResultDataManager.ClearRecord();

            FunctionInvoke.InvokeByThread(() =>
            {
                foreach (var item in Selectdata)
                {

                    // A continue inside this switch moves to the next category, so an empty
                    // category exports nothing.
                    switch (item.Key)
                    {
                       

                        case DataCategory.RestorePhoto:
                        case DataCategory.RestoreVideo:
                        case DataCategory.RestoreAudio:
                        case DataCategory.Docs:
                        case DataCategory.WhatsAppMedia:
                        case DataCategory.Restore_OtherFiles:
                        case DataCategory.Music:
                        case DataCategory.Voice:
                         

                            List<MediaModel> Medias = new List<MediaModel>();
                            // Non-MediaModel items are added as null here.
                            item.Value.ToList().ForEach(i => Medias.Add(i as MediaModel));
                            if (!Medias.Any()) continue;
                            TransferMediaToPc(Medias, item.Key);
                            break;

                        case DataCategory.Calendar:
                            List<EventItemsItem> eventItemItems = new List<EventItemsItem>();
                            foreach (var temp in item.Value)
                            {
                                eventItemItems.Add(temp as EventItemsItem);
                            }

                            if (!eventItemItems.Any()) continue;
                            ExportCalenderToPC(eventItemItems);

                            break;
                        case DataCategory.Contact:
                            List<EntryItem> EntryItemList = new List<EntryItem>();
                            foreach (var temp in item.Value)
                            {
                                EntryItemList.Add(temp as EntryItem);
                            }

                            if (!EntryItemList.Any()) continue;
                            ExportContactToPC(EntryItemList);
                            break;

                        case DataCategory.CallLog:

                            List<SocialCallModel> socialList = new List<SocialCallModel>();
                            List<Call> callslist = new List<Call>();
                            foreach (var temp in item.Value)
                            {
                                if (temp == null) continue;

                                // extractype chooses what the call-log items are: WhatsApp call
                                // models for Whatsapp, and Google backup calls for GoogleBackup.
                                // For GoogleBackup every item is cast to Call.
                                if (extractype == ExtractDataType.Whatsapp)
                                {

                                    if (temp is SocialCallModel)
                                    {
                                        socialList.Add(temp as SocialCallModel);
                                    }
                                }

                                if (extractype == ExtractDataType.GoogleBackup)
                                {
                                    callslist.Add(temp as Call);

                                }

                            }

                            // Only the list that matches extractype is exported. Any other
                            // extractype exports no call log.
                            if (extractype == ExtractDataType.Whatsapp)
                            {
                                if (!socialList.Any()) continue;
                                ExportWhatsAppCallhistory(socialList);
                            }

                            if (extractype== ExtractDataType.GoogleBackup)
                            {
                                if (!callslist.Any()) continue;
                                ExportAndroidCallhistory(callslist);
                            }
                            break;

                        case DataCategory.Wifi:
                            List<WifiConfig> wifiInfos = new List<WifiConfig>();
                            foreach (var temp in item.Value)
                            {
                                wifiInfos.Add(temp as WifiConfig);
                            }

                            if (!wifiInfos.Any()) continue;
                            ExportWifiToPC(wifiInfos);
                            break;

                        case DataCategory.RestoreWhatsApp:
                            List<string> Accounts = new List<string>();
                            foreach (var temp in item.Value)
                            {
                                if (temp == null) continue;
                                // Compares the raw item with the collected account strings.
                                // Accounts are resolved the same way as in TransferDataToAndroid.
                                if (Accounts.Contains(temp)) continue;
                                if (temp is WAMessage)
                                {
                                    Accounts.Add((temp as WAMessage).ToAccount);
                                }
                                else if (temp is WAChat)
                                {
                                    Accounts.Add((temp as WAChat).ChatAccount);
                                }
                                else
                                {
                                    Accounts.Add(temp.ToString());
                                }
                            }
                            if (!Accounts.Any()) continue;
                            ExportWhatsApp(Accounts, socialDetailModel);
                            break;

                        // SMS items are collected only for GoogleBackup. Other types leave the
                        // list empty and nothing is exported.
                        case DataCategory.SMS:
                            List<Message> messages = new List<Message>();
                            foreach (var temp in item.Value)
                            {
                                if (temp == null) continue;
                                if (extractype == ExtractDataType.GoogleBackup)
                                {
                                    messages.Add(temp as Message);
                                }
                            }
                            if (messages.Any())
                            {
                                ExportMessage(messages);
                            }

                            break;
                        default:
                            break;
                    }
                }
            }, "transferMedia", null, r =>
            {
                // Reports completion once after all categories, using the same success-count rule
                // as the device transfer.
                ExportFinishEvent();
            });

           
        }
        /// <summary>
        /// Variant without extractype: call logs and exported chats are both treated as WhatsApp
        /// call models, and WhatsApp chats come in as WAChat objects. SMS is not handled.
        /// </summary>
        public void TransferFileToPC(Dictionary<DataCategory, List<object>> Selectdata, SocialDetailModel socialDetailModel)
        {
            ExportBase.BeginTransmission();
            _TransferCatelogCount = Selectdata.Count(j => j.Value.Count > 0);
            _currentProgress = 0;

            ResultDataManager.ClearRecord();

            FunctionInvoke.InvokeByThread(() =>
            {
                foreach (var item in Selectdata)
                {

                    switch (item.Key)
                    {
                        case DataCategory.RestorePhoto:
                        case DataCategory.RestoreVideo:
                        case DataCategory.RestoreAudio:
                        case DataCategory.Docs:
                        case DataCategory.WhatsAppMedia:
                        case DataCategory.Restore_OtherFiles:
                        case DataCategory.Music:
                        case DataCategory.Voice:
                        // WhatsApp restore attachments are copied like other media in this
                        // variant.
                        case DataCategory.WhatsApp_Restore_Atteachment:
                            List<MediaModel> Medias = new List<MediaModel>();
                            item.Value.ToList().ForEach(i => Medias.Add(i as MediaModel));
                            if (!Medias.Any()) continue;
                            TransferMediaToPc(Medias, item.Key);
                            break;

                        case DataCategory.Calendar:
                            List<EventItemsItem> eventItemItems = new List<EventItemsItem>();
                            foreach (var temp in item.Value)
                            {
                                eventItemItems.Add(temp as EventItemsItem);
                            }

                            if (!eventItemItems.Any()) continue;
                            ExportCalenderToPC(eventItemItems);

                            break;
                        case DataCategory.Contact:
                            List<EntryItem> EntryItemList = new List<EntryItem>();
                            foreach (var temp in item.Value)
                            {
                                EntryItemList.Add(temp as EntryItem);
                            }

                            if (!EntryItemList.Any()) continue;
                            ExportContactToPC(EntryItemList);
                            break;

                        case DataCategory.CallLog:
                        case DataCategory.WhatsApp_Export_Chat:
                            List<SocialCallModel> CalllogList = new List<SocialCallModel>();
                            foreach (var temp in item.Value)
                            {
                                if (temp is SocialCallModel)
                                {
                                    CalllogList.Add(temp as SocialCallModel);
                                }
                            }
                            // Called even when the list is empty. The export returns at once in
                            // that case.
                            ExportWhatsAppCallhistory(CalllogList);
                            break;

                        case DataCategory.Wifi:
                            List<WifiConfig> wifiInfos = new List<WifiConfig>();
                            foreach (var temp in item.Value)
                            {
                                wifiInfos.Add(temp as WifiConfig);
                            }

                            if (!wifiInfos.Any()) continue;
                            ExportWifiToPC(wifiInfos);
                            break;

                        case DataCategory.WhatsAppTransfer:
                        case DataCategory.WhatsApp_Export_Message:

                            List<WAChat> WatsAppList = new List<WAChat>();
                            foreach (var temp in item.Value)
                            {
                                if (temp == null) continue;
                                // Skips a chat object already in the list, and any item that is
                                // not a WAChat.
                                if (WatsAppList.Contains(temp)) continue;
                                if (temp is WAChat)
                                {
                                    WatsAppList.Add(temp as WAChat);
                                }
                            }
                            if (!WatsAppList.Any()) continue;
                            ExportWhatsApp(WatsAppList, socialDetailModel);
                            break;

                        default:
                            break;
                    }
                }
            }, "transferWhatsApp", null, r =>
            {
                ExportFinishEvent();
            });
        }

        /// <summary>
        /// 传输媒体文件至PC
        /// </summary>
        /// <param name="Medias"></param>
        /// <param name="category"></param>
        private void TransferMediaToPc(List<MediaModel> Medias, DataCategory category)
        {
            // Copies files that already exist locally and collects the rest for download into the
            // same category folder.
            _completedCount = 0;
            string SavePath = "";
            List<MediaModel> NeedDownlaodList = new List<MediaModel>();
            foreach (var media in Medias)
            {

                // The export folder is looked up and created inside the loop, so even a list where
                // every file needs download sets SavePath.
                SavePath = ExportBase.GetExportPath(category);
                Console.WriteLine($"=============== Transfer:{_currentProgress}%==========");
                if (!Directory.Exists(SavePath))
                {
                    Directory.CreateDirectory(SavePath);
                }
                string CorrectFileName = CorrectStringTool.CorrectFileName(media.FileName);
                // Asks FileTool for an available file path built from the cleaned name, and copies
                // onto that path with overwrite on.
                string path = FileTool.GetAvailableFilePath(SavePath, CorrectFileName);
                if (File.Exists(media.Localpath))
                {
                    _completedCount++;
                    // Percent of this category's files copied so far. With 3 of 4 done it is 75,
                    // which Calculateprogress then divides by the category count.
                    _currentProgress = ((double)(_completedCount) / (double)Medias.Count) * 100;
                    File.Copy(media.Localpath, path, true);
                    ResultDataManager.Instance.AddSuccessCount(1);
                    Calculateprogress(Path.GetFileName(media.Localpath), _currentProgress);
                }
                else
                {
                    NeedDownlaodList.Add(media);
                }

              
            }

            // Missing files download into the last folder found, the one GetExportPath returned
            // for this category.
            DownloadFile(NeedDownlaodList, SavePath);
        }


        /// <summary>
        /// 导出WhatsApp
        /// </summary>
        /// <param name="Accounts"></param>
        /// <param name="socialDetailModel"></param>
        private void ExportWhatsApp(List<string> Accounts, SocialDetailModel socialDetailModel)
        {
            // Takes the chats for the chosen accounts from the backup model in one export.
            // Accounts with no matching chat or an empty account are skipped, and a chat is added
            // once.
            if (!Accounts.Any()) return;

            List<SocialChatModel> SocialChatModels = new List<SocialChatModel>();
            foreach (var temp in Accounts)
            {
                string account = temp;
                SocialChatModel socialChatModel = socialDetailModel.ChatCollection.FirstOrDefault(j => j.Account == account);
                if (string.IsNullOrEmpty(socialChatModel?.Account)) continue;
                if (SocialChatModels.Contains(socialChatModel)) continue;

                SocialChatModels.Add(socialChatModel);

            }


            // The chat format comes from configuration, compared in lower case. Any value other
            // than .pdf, .html or .txt gets HTML.
            string chatType = ConfigTool.Instance.GetValueOfSecondNode<string>(CRootKey.Setting, CSecondNodeKey.whatsappFileFormat).ToLower();
            switch (chatType)
            {
                case ".pdf":
                    _historyExport = new ChatHistoryToPDF(DataCategory.WhatsAppTransfer);
                    break;
                case ".html":
                    _historyExport = new ChatHistoryToHtml(DataCategory.WhatsAppTransfer);
                    break;
                case ".txt":
                    _historyExport = new ChatHistoryToTxt(DataCategory.WhatsAppTransfer);
                    break;
                default:
                    _historyExport = new ChatHistoryToHtml(DataCategory.WhatsAppTransfer);
                    break;
            }
            if (_historyExport != null)
            {
                _historyExport.socialDetailModel = new SocialDetailModel()
                {
                    ChatCollection = SocialChatModels
                };
                _historyExport._progressValueEvent += _transferBase_ProgressValueEvent;
                _historyExport.HistoryToExport();
                // Success counts every message in the exported chats, read after HistoryToExport
                // returns.
                ResultDataManager.Instance.AddSuccessCount(SocialChatModels.Sum(p => p.MsgList.Count));
            }
        }
        /// <summary>
        /// 导出WhatsApp
        /// </summary>
        /// <param name="Accounts"></param>
        /// <param name="socialDetailModel"></param>
        private void ExportWhatsApp(List<WAChat> Accounts, SocialDetailModel socialDetailModel)
        {
            // Builds a chat model from each WAChat, skipping a model already in the list.
            if (!Accounts.Any()) return;

            List<SocialChatModel> SocialChatModels = new List<SocialChatModel>();
            foreach (var temp in Accounts)
            {
                SocialChatModel socialChatModel = new SocialChatModel(temp);
                if (SocialChatModels.Contains(socialChatModel)) continue;

                SocialChatModels.Add(socialChatModel);

            }
           

            string chatType = ConfigTool.Instance.GetValueOfSecondNode<string>(CRootKey.Setting, CSecondNodeKey.whatsappFileFormat).ToLower();
            // Reset on every call so a PDF choice from an earlier export does not carry over.
            isConvertToPDF = false;
            switch (chatType)
            {
                // The PDF path exports HTML first. Each page is converted in
                // Export__signleFileExported. isConvertToPDF is set for this export only.
                case ".pdf":
                    isConvertToPDF = true;
                    var htmlFormat= new ChatHistoryToHtml(DataCategory.WhatsAppTransfer);
                    htmlFormat._signleFileExported += Export__signleFileExported;
                    _historyExport = htmlFormat;
                    break;
                case ".html":
                    _historyExport = new ChatHistoryToHtml(DataCategory.WhatsAppTransfer);
                    break;
                case ".txt":
                    _historyExport = new ChatHistoryToTxt(DataCategory.WhatsAppTransfer);
                    break;
                default:
                    _historyExport = new ChatHistoryToHtml(DataCategory.WhatsAppTransfer);
                    break;
            }
            if (_historyExport != null)
            {
                _historyExport.socialDetailModel = new SocialDetailModel()
                {
                    ChatCollection = SocialChatModels
                };
                _historyExport._progressValueEvent += _exportBase_progressValueEvent;
                _historyExport.HistoryToExport();
                // For PDF, no success is counted here.
                if (!isConvertToPDF)
                {
                    ResultDataManager.Instance.AddSuccessCount(SocialChatModels.Sum(p => p.MsgList.Count));
                }
            }
        }

        /// <summary>
        /// 单个HTML页面导出完成后转换为PDF
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="lastPage"></param>
        /// <param name="filePath"></param>
        private bool Export__signleFileExported(int pageIndex, bool lastPage, string filePath)
        {
            CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();

            // 创建要执行的任务，并传递取消标记
            var task = Task.Run(() =>
            {

                ExecuteCmd(pageIndex, lastPage, filePath);
            }, cancellationTokenSource.Token);
            // 等待任务完成或超时
            bool isCompletedSuccessfully = task.Wait(TimeSpan.FromSeconds(300));
            if (isCompletedSuccessfully)
            {
                Trace.TraceInformation("Export PDF Not TimeOut");
            }
            else
            {
                // 任务未完成，进行超时处理
                Trace.TraceInformation("Export PDF TimeOut,Export failed");
                cancellationTokenSource.Cancel();//终止线程
                _process.Kill();//终止转换进程
            }
            cancellationTokenSource.Dispose();
            return isCompletedSuccessfully;


        }

        /// <summary>
        /// Converts one HTML page into a numbered PDF beside it with the bundled converter. Success
        /// is judged by whether the PDF file exists.
        /// </summary>
        public void ExecuteCmd(int pageIndex, bool lastPage,string filePath)
        {
            _process = new Process();
            var ext = Path.GetExtension(filePath);
            // Every occurrence of the extension in the path is replaced, so chat.html with page 2
            // becomes chat_2.pdf.
            var pdfPath = filePath.Replace(ext, $"_{pageIndex}.pdf");
            // 设置转换程序的文件名和参数，路径带有+，所以前后都加双引号
            _process.StartInfo.FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "resource", "htmlconvertor.exe");
            // The page index goes into the first argument as a query on the HTML path. The last
            // argument, 0.5, is passed as given.
            _process.StartInfo.Arguments = $"\"{filePath}?page={pageIndex}\" \"{pdfPath}\" 0.5";

            // 将控制台窗口隐藏
            _process.StartInfo.CreateNoWindow = true;
            // 创建无窗口启动
            _process.StartInfo.UseShellExecute = false;
            // 重定向进程的标准输出和错误流，从窗口转为代码流
            _process.StartInfo.RedirectStandardOutput = true;
            _process.StartInfo.RedirectStandardError = true;
            // 启动进程
            _process.Start();

            // 读取输出结果
            var errTask = _process.StandardError.ReadToEndAsync();
            // Standard error is read asynchronously while standard output is read to the end, so
            // neither pipe can fill up and stall the converter.
            string output = _process.StandardOutput.ReadToEnd();
            // 读取错误输出
            string error = errTask.Result;

            if (!File.Exists(pdfPath))
            {
                Trace.TraceWarning("convert html to pdf failed: output: " + output + ", error: " + error);
                return;
            }

            // The HTML file is deleted only after the last page has converted, since every page is
            // read from it.
            if (lastPage)
            {
                FileTool.DeleteFile(filePath);
            }
        }

        private void _exportBase_progressValueEvent(string msg, double progress)
        {
            // Chat exports route through here to the shared progress handler.
            _transferBase_ProgressValueEvent(msg, progress);
        }

        private void _transferBase_ProgressValueEvent(string msg, double progress)
        {
            // Drops the exporter's message and reports only its value, scaled by the category
            // count.
            Calculateprogress("", progress);
        }


        /// <summary>
        /// 导出WhatsApp CallHistory
        /// </summary>
        /// <param name="Selectnumbers"></param>
        private void ExportWhatsAppCallhistory(List<SocialCallModel> Selectnumbers)
        {
            // Groups the chosen WhatsApp calls into call groups and exports them in the configured
            // call-log format.
            if (!Selectnumbers.Any()) return;
            SocialDetailModel socialDetailModel = new SocialDetailModel();
            socialDetailModel.CreateCallGroup(Selectnumbers);

            string callFileType = ConfigTool.Instance.GetValueOfSecondNode<string>(CRootKey.Setting, CSecondNodeKey.CallLogForamt).ToLower();
            // A format with no call-history writer gets the HTML one, as the chat exports do.
            switch (callFileType)
            {
                case ".pdf":
                    _historyExport = new CallHistoryToPDF();
                    break;
                case ".txt":
                    _historyExport = new CallHistoryToTxt();
                    break;
                default:
                    _historyExport = new CallHistoryToHTML();
                    break;
            }
            if (_historyExport != null)
            {
                _historyExport.socialDetailModel = new SocialDetailModel()
                {
                    CallCollection = socialDetailModel.CallCollection
                };
                _historyExport._progressValueEvent += _transferBase_ProgressValueEvent;
                _historyExport.HistoryToExport();
                // Success counts each chosen call, not each group.
                ResultDataManager.Instance.AddSuccessCount(Selectnumbers.Count);
            }
        }

        /// <summary>
        /// Turns Google backup calls into WhatsApp-style call groups, one per number, so the
        /// WhatsApp call exporters can write them.
        /// </summary>
        private void ExportAndroidCallhistory(List<global::Core.Google.AndroidBackup.Models.Call> calls)
        {

            List<SocialCallGroupModel> socialCallGroupModels = new List<SocialCallGroupModel>();

            // Calls are grouped by number. For example, three calls from one number and one from
            // another make two groups, each titled with its number.
            var callslist = calls.GroupBy(J => J.number).ToList();
            foreach (var group in callslist)
            {
                SocialCallGroupModel socialCallGroupModel = new SocialCallGroupModel();
                List<SocialCallModel> socialCallModels = new List<SocialCallModel>();
                socialCallGroupModel.CallList = socialCallModels;
                socialCallGroupModel.CallTitle = group.Key;
                socialCallGroupModel.Title = group.Key;
                foreach (var call in group)
                {
                    WACall wACall = new WACall();
                    // Types 1, 3 and 5 are marked incoming, type 2 outgoing, and type 3 also
                    // missed. Any other type keeps WACall's defaults.
                    if(call.type ==1 || call.type == 3 || call.type == 5)
                    {
                        wACall.IsIncoming = true;
                    }
                    if (call.type == 2)
                    {
                        wACall.IsIncoming = false;
                    }
                    if (call.type == 3)
                    {
                        wACall.IsMissed = true;
                    }
                    wACall.PhoneNumber = call.number;
                    wACall.Duration = call.duration;
                    // The number also stands in as the name, since the backup call carries no
                    // contact name here.
                    wACall.FullName = call.number;
                    wACall.CallDate = call.date;

                    socialCallModels.Add(new SocialCallModel(wACall));
                }

                socialCallGroupModels.Add(socialCallGroupModel);
            }

            string callFileType = ConfigTool.Instance.GetValueOfSecondNode<string>(CRootKey.Setting, CSecondNodeKey.CallLogForamt).ToLower();
            switch (callFileType)
            {
                case ".pdf":
                    _historyExport = new CallHistoryToPDF();
                    break;
                case ".txt":
                    _historyExport = new CallHistoryToTxt();
                    break;
                default:
                    _historyExport = new CallHistoryToHTML();
                    break;
            }
            if (_historyExport != null)
            {
                _historyExport.socialDetailModel = new SocialDetailModel()
                {
                    CallCollection = socialCallGroupModels
                };
                _historyExport._progressValueEvent += _transferBase_ProgressValueEvent;
                _historyExport.HistoryToExport();
                // Success counts every input call.
                ResultDataManager.Instance.AddSuccessCount(calls.Count);
            }

        }
        /// <summary>
        /// Groups messages into one chat per first recipient and exports them in the configured
        /// message format. Each message needs at least one recipient, or indexing throws.
        /// </summary>
        private void ExportMessage(List<Message> messages)
        {

            List<SocialChatModel> socialChatModels = new List<SocialChatModel>();

            var smslist = messages.GroupBy(J => J.recipients[0]).ToList();//分组


            foreach (var group in smslist)
            {
                List<SocialMsgModel> msgModels = new List<SocialMsgModel>();
                foreach (var msg in group)
                {
                    msgModels.Add(new SocialMsgModel()
                    {
                        MsgText = msg.body,
                        MsgDatetime =ConvertDateTime.ConvertDateTimeAuto(msg.date, 1970),
                        MsgSendDate=TimeStampConverter.ConvertLowToHightTimeSeconds(msg.date_sent),
                        IsSend = msg.type == 2
                    });
                }
                SocialChatModel socialChatModels1 = new SocialChatModel(new AndroidChatModel()
                {
                    IsGroup=false,
                    LastDateTime = ConvertDateTime.ConvertDateTimeAuto(group.Last().date,1970),
                    LastMessage=group.Last().body,
                    Recipient=group.Key,
                    MsgModels=msgModels

                });

                socialChatModels.Add(socialChatModels1);
            }


            string chatType = ConfigTool.Instance.GetValueOfSecondNode<string>(CRootKey.Setting, CSecondNodeKey.MsgFileFormat).ToLower();
            switch (chatType)
            {
                case ".pdf":
                    _historyExport = new ChatHistoryToPDF(DataCategory.SMS);
                    break;
                case ".txt":
                    _historyExport = new ChatHistoryToTxt(DataCategory.SMS);
                    break;
                default:
                    _historyExport = new ChatHistoryToHtml(DataCategory.SMS);
                    break;
            }
            if (_historyExport != null)
            {
                _historyExport.socialDetailModel = new SocialDetailModel()
                {
                    ChatCollection = socialChatModels
                };
                _historyExport._progressValueEvent += _transferBase_ProgressValueEvent;
                _historyExport.HistoryToExport();
                // Success counts every input message.
                ResultDataManager.Instance.AddSuccessCount(messages.Count);
            }
        }
        /// <summary>
        /// Maps Google contact entries onto export contacts and writes them in Excel format,
        /// whatever format is configured.
        /// </summary>
        private void ExportContactToPC(List<EntryItem> entryItems)
        {
            List<EContactModel> eContacts = new List<EContactModel>();
            foreach (var item in entryItems)
            {
                EContactModel eContactModel = new EContactModel();
                eContactModel.FullName = item.contactName?.fullName?.name;
                // An empty nickname falls back to the full name.
                eContactModel.NickName = string.IsNullOrEmpty(item.contactNickName?.nickName) ? item.contactName?.fullName?.name : item.contactNickName?.nickName;
                eContactModel.Note = item.content?.remark;
                // Only the first organization supplies company name and title.
                eContactModel.CompanyName = item.organization?.FirstOrDefault()?.orgName?.orgName;
                eContactModel.CompanyDepartment = item.organization?.FirstOrDefault()?.orgTitle?.orgTitle;
                item.email?.ForEach(p => eContactModel.Email.Add(new global::Service.Export.Model.KeyValue() { Key = p.label ?? "", Value = p.address }));
                item.postalAddress?.ForEach(p => eContactModel.FullAddresses.Add(new global::Service.Export.Model.KeyValue() { Key = p.label ?? "", Value = p.formattedAddress.t }));
                item.website?.ForEach(p => eContactModel.Website.Add(new global::Service.Export.Model.KeyValue() { Key = p.label ?? "", Value = p.href }));
                item.contactRelation?.ForEach(p => eContactModel.RelatedPerson.Add(new global::Service.Export.Model.KeyValue() { Key = p.label ?? "", Value = p.t }));
                item.phoneNumber?.ForEach(p => eContactModel.PhoneNumber.Add(new global::Service.Export.Model.KeyValue() { Key = p.label ?? "", Value = p.phoneNumber }));
                // A missing or unparsable birthday leaves Birthday at its default.
                if (DateTime.TryParse(item.contactBirthday?.when, out DateTime birthday))
                {
                    eContactModel.Birthday = birthday;
                }
                eContacts.Add(eContactModel);
            }
            var export = EFormatService.CreateExportService(ExportCategoryType.Contact, ExportFormatType.EXCEL);
            if (export != null)
            {
                export.ExportSignleFailedEvent += Res_ExportSignleFailedEvent;
                export.ExportProgressEvent += Res_ExportProgressEvent; ;
                export.StartExport(eContacts, ExportBase.GetExportPath(DataCategory.Contact));
                // Success comes from the exporter's own count after StartExport returns.
                ResultDataManager.Instance.AddSuccessCount(export.SuccessCount);
            }
        }

        /// <summary>
        /// Maps calendar events onto export models, using the configured calendar format.
        /// </summary>
        private void ExportCalenderToPC(List<EventItemsItem> eventItemsItems)
        {
            List<ECalendarModel> eCalendarModels = new List<ECalendarModel>();
            foreach (var item in eventItemsItems)
            {
                ECalendarModel calendarModel = new ECalendarModel();
                calendarModel.Title = item.summary;
                calendarModel.Description = item.description;
                calendarModel.Place = item.location;

                // A start or end time that is missing or does not parse leaves that field at its
                // default.
                if (DateTime.TryParse(item.start?.dateTime, out DateTime startTime))
                {
                    calendarModel.StartDateTime = startTime;
                }
                if (DateTime.TryParse(item.end?.dateTime, out DateTime endtTime))
                {
                    calendarModel.EndDateTime = endtTime;
                }
                eCalendarModels.Add(calendarModel);
            }

            var exportFormatType = ConfigTool.Instance.GetExportFormat(CSecondNodeKey.CalFileFormat);
            var export = EFormatService.CreateExportService(ExportCategoryType.Calendar, exportFormatType);
            if (export != null)
            {
                export.ExportSignleFailedEvent += Res_ExportSignleFailedEvent;
                export.ExportProgressEvent += Res_ExportProgressEvent; ;
                export.StartExport(eCalendarModels, ExportBase.GetExportPath(DataCategory.Calendar));
                ResultDataManager.Instance.AddSuccessCount(export.SuccessCount);
            }
        }
        /// <summary>
        /// Exports Wi-Fi names and pre-shared keys in the configured Wi-Fi format.
        /// </summary>
        private void ExportWifiToPC(List<WifiConfig> wifiInfos)
        {
            List<EWiFiModel> eWiFiModels = new List<EWiFiModel>();
            foreach (var item in wifiInfos)
            {
                eWiFiModels.Add(new EWiFiModel() { WifiName = item.SSID, Password = item.PreSharedKey });
            }

            var exportFormatType = ConfigTool.Instance.GetExportFormat(CSecondNodeKey.WifiFormart);
            var export = EFormatService.CreateExportService(ExportCategoryType.Wifi, exportFormatType);
            if (export != null)
            {
                export.ExportSignleFailedEvent += Res_ExportSignleFailedEvent;
                export.ExportProgressEvent += Res_ExportProgressEvent; ;
                export.StartExport(eWiFiModels, ExportBase.GetExportPath(DataCategory.Wifi));

                ResultDataManager.Instance.AddSuccessCount(export.SuccessCount);
            }
        }

        #endregion

        #endregion

        #region 进度

        /// <summary>
        /// Used by both PC export entry points. Zero successes report false even when every
        /// category was empty.
        /// </summary>
        private void ExportFinishEvent()
        {
            if (ResultDataManager.Instance.SuccessCount == 0)
            {
                CompleteEvent?.Invoke(false);
                return;
            }

            CompleteEvent?.Invoke(true);
        }

        private void _export_ExportProgressChangedEvent(double obj)
        {
        }

        private void Res_ExportSignleFailedEvent(object obj)
        {
        }

        private void Res_ExportProgressEvent(double obj)
        {
        }


        /// <summary>
        /// Each call overwrites the value instead of adding to it. With 2 categories and 150, it is
        /// 75; values over 100 after division are capped at 100.
        /// </summary>
        private void Calculateprogress(string msg,double ProgressValue)
        {
            _currentProgress = ProgressValue / _TransferCatelogCount;
            if (_currentProgress> 100)
            {
                _currentProgress = 100;
            }
            ProgressValueEvent?.Invoke(msg, _currentProgress);
            Console.WriteLine($"================{_currentProgress}%=====================");
        }

        /// <summary>
        /// 进度
        /// </summary>
        /// <param name="value">0-100</param>
        private void OnProgressEvent(double value, string name="")
        {

            // The value is already a share of the whole bar, so it is only rounded to two
            // decimals, not divided by the category count.
            ProgressValueEvent?.Invoke(name, Math.Round(value,2));

        }

        #endregion
    }
}
