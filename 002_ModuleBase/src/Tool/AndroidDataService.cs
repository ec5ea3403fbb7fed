/*
 * Wraps one Android device, found by its serial number, and turns the device's data into display
 * models for photos, audio, video, documents, messages, calendars, contacts, call logs, apps,
 * archives and files. The internal QueryData first calls GetDeviceService, which resolves the
 * device IP, builds or reuses an AndroidData and stores the resulting data service in _device; the
 * Query* methods then read _device and map each record into a Data* model. When deleted data is
 * requested, GetDeviceService also pulls a database folder into _dbPath, and the QueryDeleted*
 * methods read it through DAL classes. Deletes, creates and edits go through per-category HTTP
 * clients built from a fresh IP lookup. Chat attachments are listed with `adb shell ls -R` and
 * parsed into a tree.
 */
using DB.AndroidDataBase.AndroidDataBaseDAl;
using DB.AndroidDataBase.Model.InfomationModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Media;
using Core.AndroidSupport;
using Core.AndroidSupport.Communicate;
using Core.AndroidSupport.Communicate.Audio;
using Core.AndroidSupport.Communicate.Calendar;
using Core.AndroidSupport.Communicate.Calllog;
using Core.AndroidSupport.Communicate.Contact;
using Core.AndroidSupport.Communicate.Document;
using Core.AndroidSupport.Communicate.Photo;
using Core.AndroidSupport.Communicate.SMS;
using Core.AndroidSupport.Communicate.Video;
using Core.AndroidSupport.Data;
using Core.AndroidSupport.Model;
using Module.Base.Model.DataDisplayed;
using Module.Base.Model.DataDisplayed.Data;
using Resource.Utilities;
using Service.Android.Device;
using Service.Android.Device.Backup;
using Utilities;
using Utilities.AppTool;
using Utilities.Converts;
using Utilities.CorrectString;
using Utilities.Extensions;
using Utilities.ThreadInvoke;
using Utilities.ThreadOperation;
using Utilities.TimeStamp;
using Utilities.WPF.Photo;
using Project.Enums.Data;
using Project.Enums.SocialApp;

namespace Module.Base.Tool
{
    /// <summary>
    /// Keeps per-device state between calls: the serial number, the last data service, the pulled
    /// database folder and the delete-query flag. GetDeviceService must run before any Query*
    /// method that reads _device. The internal QueryData does this itself; the file methods
    /// (FQuery, FRename and the rest) instead look up the IP on every call and do not touch
    /// _device.
    /// </summary>
    public class AndroidDataService : ThreadControl
    {
        /// <summary>
        /// Serial number of the device. Every operation uses it to look up the current IP through
        /// AndroidDeviceTool. It is also passed to `adb -s`, but only after it passes
        /// IsSafeCmdArgument.
        /// </summary>
        private string _deviceNumber;
        /// <summary>
        /// Data service returned by AndroidData.GetDataService for the most recent category. It
        /// stays null until GetDeviceService succeeds once, and the internal QueryData returns an
        /// empty list while it is null.
        /// </summary>
        private IMBDevice _device;
        /// <summary>
        /// Serializes GetDeviceService, so two concurrent queries cannot both start a database pull
        /// or both replace _androidData at the same time.
        /// </summary>
        private readonly object _lockInit;
        /// <summary>
        /// Folder holding the device databases pulled by BackupTool. QueryDeleteMessage,
        /// QueryDeletedCalendar, QueryDeletedContact, QueryDeletedCallLog, QueryLine and
        /// QueryWhatsApp all open it through InitNormalDataBase. GetDeviceService pulls it again
        /// only when the folder does not exist.
        /// </summary>
        private string _dbPath;
        /// <summary>
        /// Overwritten by every internal QueryData call. GetDeviceService reads it to decide
        /// whether to pull the database, and the Query* methods read it to decide whether to append
        /// deleted records.
        /// </summary>
        private bool _isCanQueryDeleteData;
        /// <summary>
        /// When true, GetDeviceService builds a new AndroidData on every call instead of reusing
        /// the one it already has.
        /// </summary>
        private bool _isFromDeviceManage;
        /// <summary>
        /// Connection wrapper built from the device IP on the first successful GetDeviceService. It
        /// is reused for later categories unless _isFromDeviceManage forces a rebuild.
        /// </summary>
        private AndroidData _androidData;


        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="deviceNumber"></param>
        public AndroidDataService(string deviceNumber)
        {
            // Only stores the serial number and creates the lock. Nothing contacts the device
            // until the first query.
            _deviceNumber = deviceNumber;
            _lockInit = new object();
        }

        /// <summary>
        /// 提供给模拟器调用的接口
        /// </summary>
        /// <param name="dataCategory"></param>
        /// <param name="isCanQueryDeleteData"></param>
        /// <param name="isShowDeleteData"></param>
        public void QueryData(DataCategoryBase dataCategory, bool isCanQueryDeleteData = false, bool isShowDeleteData = true)
        {
            // Runs the cache service's async query on the thread pool and blocks until it
            // finishes. Because the await runs inside Task.Run, its continuation does not need the
            // caller's synchronization context, so Wait does not deadlock a UI thread. Exceptions
            // arrive wrapped in an AggregateException. isShowDeleteData is not forwarded.
            Task.Run(async () =>
            {
                await AndroidDataCacheService.Instance.QueryData(_deviceNumber, dataCategory, isCanQueryDeleteData);
            }).Wait();
        }

        /// <summary>
        /// Works in two phases: get a data service for the category, then dispatch to the matching
        /// Query* method. The result is never null; unsupported categories, and a failed device
        /// lookup, give an empty list.
        /// </summary>
        internal List<DataItemBase> QueryData(Project.Enums.Data.DataCategory category, bool isCanQueryDeleteData)
        {
            _isCanQueryDeleteData = isCanQueryDeleteData;
            switch (category)
            {
                // These three categories skip GetDeviceService. The two attachment queries list
                // files over adb and need no data service. Files has no case in the second switch,
                // so it returns an empty list here; file browsing goes through FQuery instead.
                case Project.Enums.Data.DataCategory.LineAttachment:
                case Project.Enums.Data.DataCategory.WhatsAppAttachment:
                case Project.Enums.Data.DataCategory.Files:
                    break;
                default:
                    GetDeviceService(category);
                    // If no data service was ever obtained (for example, the IP lookup failed),
                    // return an empty list rather than letting a Query* method read a null
                    // _device.
                    if (_device == null)
                    {
                        return new List<DataItemBase>();
                    }

                    break;
            }

            // Stays null for any category with no case below, and for Line or WhatsApp when
            // deleted-data querying is off. The final `??` turns that into an empty list.
            List<DataItemBase> dataItemBases = null;
            switch (category)
            {
                case Project.Enums.Data.DataCategory.LocalPhoto:
                case Project.Enums.Data.DataCategory.Photo:
                    dataItemBases = QueryPhoto();
                    break;
                case Project.Enums.Data.DataCategory.Ringtone:
                    dataItemBases = QueryRingtone();
                    break;
                case Project.Enums.Data.DataCategory.Music:
                case Project.Enums.Data.DataCategory.Audio:
                    dataItemBases = QueryAudio();
                    break;
                case Project.Enums.Data.DataCategory.Video:
                    dataItemBases = QueryVideo();
                    break;
                case Project.Enums.Data.DataCategory.Document:
                    dataItemBases = QueryDocument();
                    break;

                case Project.Enums.Data.DataCategory.Messages:
                case Project.Enums.Data.DataCategory.Message:
                    dataItemBases = QueryMessage();
                    break;
                case Project.Enums.Data.DataCategory.Calendar:
                    dataItemBases = QueryCalendar();
                    break;
                case Project.Enums.Data.DataCategory.Contact:
                    dataItemBases = QueryContact();
                    break;
                case Project.Enums.Data.DataCategory.Call_Log:
                case Project.Enums.Data.DataCategory.CallLog:
                    dataItemBases = QueryCallLog();
                    break;
                case Project.Enums.Data.DataCategory.Line:
                    // Line chats come only from the pulled database. When deleted-data querying is
                    // off, no database was fetched and the category stays empty.
                    if (isCanQueryDeleteData)
                    {
                        dataItemBases = QueryLine();
                    }

                    break;
                case Project.Enums.Data.DataCategory.WhatsApp:
                case Project.Enums.Data.DataCategory.Whatsapp:
                    // Same rule as the Line case: WhatsApp chats are read only from the pulled
                    // database.
                    if (isCanQueryDeleteData)
                    {
                        dataItemBases = QueryWhatsApp();
                    }

                    break;
                case Project.Enums.Data.DataCategory.APK:
                    dataItemBases = QueryAPK();
                    break;
                case Project.Enums.Data.DataCategory.App:
                    dataItemBases = QueryAPP();
                    break;
                case Project.Enums.Data.DataCategory.Book:
                case Project.Enums.Data.DataCategory.Books:
                    dataItemBases = QueryBooks();
                    break;
                case Project.Enums.Data.DataCategory.ZIP:
                case Project.Enums.Data.DataCategory.Zip:
                    dataItemBases = QueryZip();
                    break;
                case Project.Enums.Data.DataCategory.LineAttachment:
                    dataItemBases = QueryLineAttachment();
                    break;
                case Project.Enums.Data.DataCategory.WhatsAppAttachment:
                    dataItemBases = QueryWhatsAppAttachment();
                    break;
            }

            // Coalesces every null result, including the one QueryPhoto returns on a null _device,
            // so callers can always enumerate the result.
            return dataItemBases ?? new List<DataItemBase>();
        }

        /// <summary>
        /// Only Calendar and Contact can be created. Any other category returns false without
        /// contacting the device. IsAdd is true, so EditModel leaves out the existing contact ids
        /// and the device treats the records as new.
        /// </summary>
        public bool CreateData(List<DataItemBase> dataCategory, Project.Enums.Data.DataCategory dataCategoryType)
        {
            var result = false;
            switch (dataCategoryType)
            {
                case Project.Enums.Data.DataCategory.Calendar:
                    result = AddCalendar(dataCategory, true);
                    break;
                case Project.Enums.Data.DataCategory.Contact:
                    result = AddContact(dataCategory, true);
                    break;
            }

            return result;
        }

        /// <summary>
        /// Only Calendar and Contact are editable. Other categories return false. Both update paths
        /// build their payloads from the items' OriginalData and edited fields.
        /// </summary>
        public bool UpdateData(List<DataItemBase> dataCategory, Project.Enums.Data.DataCategory dataCategoryType)
        {
            var result = false;
            switch (dataCategoryType)
            {
                case Project.Enums.Data.DataCategory.Calendar:
                    result = UpdateCalendar(dataCategory);
                    break;
                case Project.Enums.Data.DataCategory.Contact:
                    result = UpdateContact(dataCategory);
                    break;
            }

            return result;
        }

        /// <summary>
        /// Dispatches a batch delete by category. Ringtone reports true without any device call.
        /// Files keeps only DataFiles items through OfType. Categories with no case, such as Book,
        /// ZIP, Line and WhatsApp, fall through to false. DeleteMessage and DeleteCalllog rethrow
        /// their exceptions, so those two categories can throw out of this method instead of
        /// returning false.
        /// </summary>
        public bool DeleteData(List<DataItemBase> dataCategory, Project.Enums.Data.DataCategory dataCategoryType)
        {
            var result = false;
            switch (dataCategoryType)
            {
                case Project.Enums.Data.DataCategory.LocalPhoto:
                case Project.Enums.Data.DataCategory.Photo:
                    result = DeletePhoto(dataCategory);
                    break;
                case Project.Enums.Data.DataCategory.Ringtone:
                    result = true;
                    break;
                case Project.Enums.Data.DataCategory.Music:
                case Project.Enums.Data.DataCategory.Audio:
                    result = DeleteAudio(dataCategory);
                    break;
                case Project.Enums.Data.DataCategory.Video:
                    result = DeleteVideo(dataCategory);
                    break;
                case Project.Enums.Data.DataCategory.Document:
                    result = DeleteDocment(dataCategory);
                    break;
                case Project.Enums.Data.DataCategory.Books:
                    result = DeleteBooks(dataCategory);
                    break;
                case Project.Enums.Data.DataCategory.Messages:
                case Project.Enums.Data.DataCategory.Message:
                    result = DeleteMessage(dataCategory);
                    break;
                case Project.Enums.Data.DataCategory.Calendar:
                    result = DeleteCalendar(dataCategory);
                    break;
                case Project.Enums.Data.DataCategory.Contact:
                    result = DeleteContact(dataCategory);
                    break;
                case Project.Enums.Data.DataCategory.Call_Log:
                case Project.Enums.Data.DataCategory.CallLog:
                    result = DeleteCalllog(dataCategory);
                    break;
                case Project.Enums.Data.DataCategory.App:
                    result = DeleteAPP(dataCategory);
                    break;
                case Project.Enums.Data.DataCategory.APK:
                    result = DeleteAPK(dataCategory);
                    break;
                case Project.Enums.Data.DataCategory.Zip:
                    result = DeleteZip(dataCategory);
                    break;
                case Project.Enums.Data.DataCategory.Files:
                    result = FDelete(dataCategory.OfType<DataFiles>().ToList());
                    break;
            }

            return result;
        }

        /// <summary>
        /// 获取设备服务
        /// </summary>
        private void GetDeviceService(Project.Enums.Data.DataCategory category)
        {
            // Everything that sets shared state happens inside the lock: the database pull,
            // _androidData and _device.
            lock (_lockInit)
            {
                // Pulls the device databases only when deleted data is wanted and the folder is
                // missing. BackupTool.GetDeviceBDStart receives the argument "su" and returns the
                // folder path. While that folder exists, later calls reuse it and skip the pull.
                if (_isCanQueryDeleteData && !_dbPath.IsExistsFolder())
                {
                    var backintTool = new BackupTool(_deviceNumber);
                    _dbPath = backintTool.GetDeviceBDStart("su");
                }

                // The IP is looked up fresh on each call, so an address change is picked up. An
                // empty IP logs a warning and returns early, and _device keeps whatever value it
                // had before.
                var info = AndroidDeviceTool.Instance.GetDeviceFromSerialNumber(_deviceNumber);
                var deviceIP = info?.IP;
                if (string.IsNullOrEmpty(deviceIP))
                {
                    Trace.TraceWarning("device ip is empty while load data");
                    return;
                }

                if (_androidData == null)
                {
                    // The second argument is the inverse of IsDeviceManagerModule, read when the
                    // wrapper is first created.
                    _androidData = new AndroidData(deviceIP, !AndroidDataCacheService.Instance.IsDeviceManagerModule);
                }
                if (_isFromDeviceManage)
                {
                    // Overwrites the wrapper built just above, so with this flag set each call
                    // gets a new AndroidData.
                    _androidData = new AndroidData(deviceIP, !AndroidDataCacheService.Instance.IsDeviceManagerModule);
                }

                // Requests a service for this single category only. _device is replaced by this
                // result, and every later Query* call reads from it.
                _device = _androidData.GetDataService(new List<Project.Enums.Data.DataCategory> { category });
            }
        }

        /// <summary>
        /// 相册
        /// </summary>
        private List<DataItemBase> QueryPhoto()
        {
            // The only Query* method with its own null check. The null it returns becomes an empty
            // list in QueryData.
            if (_device == null)
            {
                return null;
            }

            // One default image is fetched up front and shared by every photo thumbnail, instead
            // of one resource lookup per photo.
            var defaultImage = ResourceManager.GetImageSourceValue("IMG_Data_FileType_Photo_Grid");
            var dataAlbums = new List<DataAlbum>();

            foreach (var album in _device.Album)
            {
                // The album named "Lost Photos" is hidden in the device manager module. In other
                // modules it is kept and marked as deleted a few lines below.
                if (AndroidDataCacheService.Instance.IsDeviceManagerModule &&
                    album.AName.Equals("Lost Photos"))
                {
                    continue;
                }

                // An empty album is skipped only if an album with the same name was already added.
                // For example, two albums named "Camera" where the second has no photos give one
                // entry, while a single empty "Camera" album still appears with zero children.
                if (album.Photo.Count == 0 && dataAlbums.Any(J => J.AlbumName == album.AName))
                {
                    continue;
                }

                var tempAlbum = new DataAlbum
                {
                    OriginalData = album,
                    AlbumName = album.AName
                };
                if (album.AName.Equals("Lost Photos"))
                {
                    tempAlbum.IsDeleted = true;
                }

                dataAlbums.Add(tempAlbum);

                foreach (var photo in album.Photo)
                {
                    // Deleted photos are shown everywhere except in the device manager module,
                    // matching the album rule above.
                    if (AndroidDataCacheService.Instance.IsDeviceManagerModule && photo.IsDelete)
                    {
                        continue;
                    }

                    // Zero-size photos are logged and left out. They are also left out of the
                    // album's ItemCount, because the count is computed from the added children.
                    if (photo.PSize == 0)
                    {
                        WriteWarning($"photo size of <{photo.PName}> is zero");
                        continue;
                    }
                    // FileFormat shows the pixel dimensions. A photo with PWidth 1920 and PHeight
                    // 1080 becomes "1920 x 1080". ID comes from PId.IdInt, which DeletePhoto later
                    // sends back to the device.
                    var dp = new DataPhoto
                    {
                        ID = photo.PId.IdInt,
                        Parent = tempAlbum,
                        FileName = photo.PName,
                        FileSize = photo.PSize,
                        IsDeleted = photo.IsDelete,
                        FileFormat = $"{photo.PWidth} x {photo.PHeight}",
                        CreateTime = photo.PCreateTime.ConvertDateTimeAuto(),
                        OriginalData = photo
                    };

                    // The thumbnail is assigned through the main thread because WPF image sources
                    // and bound model properties belong to the UI thread.
                    FunctionInvoke.InvokeByMainThread(() =>
                    {
                        dp.ThumbnailImage = defaultImage;
                    });
                    tempAlbum.Child.Add(dp);
                }
                // Computed after the inner loop, so it sums GetTotalCount over exactly the photos
                // that passed the filters.
                tempAlbum.ItemCount = tempAlbum.Child.Sum(p => p.GetTotalCount());
               
            }

            return dataAlbums.OfType<DataItemBase>().ToList();
        }

        /// <summary>
        /// 删除照片
        /// </summary>
        /// <param name="dataCategory"></param>
        private bool DeletePhoto(List<DataItemBase> dataCategory)
        {
            try
            {
                // The IP can be null if the device is gone. HttpPhoto is built anyway, and any
                // failure surfaces as an exception that the catch turns into false.
                var ip = AndroidDeviceTool.Instance.GetDeviceFromSerialNumber(_deviceNumber)?.IP;
                var deleteTracks = new List<HttpPhotoModel>();
                var _httpCommunicate = new HttpPhoto(ip);

                dataCategory.ForEach(i =>
                {
                    // Every item must be a DataPhoto; anything else throws InvalidCastException
                    // and the whole batch returns false. Only the photo id is sent; albumId and
                    // thumbnailId go out as empty strings.
                    var model = (DataPhoto)i;
                    var deletModel = new HttpPhotoModel();
                    deletModel.id = model.ID.ToString();
                    deletModel.albumId = "";
                    deletModel.thumbnailId = "";
                    deleteTracks.Add(deletModel);
                });
                // All ids go in one Delete call. True means the call did not throw; the method
                // does not read anything back from the device.
                _httpCommunicate.Delete(deleteTracks);
                return true;
            }
            catch (Exception e)
            {
                Trace.TraceError("Delete Phtot Data Failed" + e.Message);
                return false;
            }
        }

        /// <summary>
        /// 创建相册
        /// </summary>
        /// <param name="name"></param>
        public bool CreatePhotoAlbum(string name)
        {
            try
            {
                // Returns true whenever CreateAlbumGroup completes without throwing. The returned
                // status model is not inspected.
                Trace.TraceInformation("Start Create Photo Album");
                var ip = AndroidDeviceTool.Instance.GetDeviceFromSerialNumber(_deviceNumber)?.IP;
                var _httpStatusModel = new HttpPhoto(ip).CreateAlbumGroup(name);
                return true;
            }
            catch (Exception e)
            {
                Trace.TraceInformation("Create Photo Alnum Error:" + e.Message);
                return false;
            }
        }

        /// <summary>
        /// 查询音频
        /// </summary>
        private List<DataItemBase> QueryAudio()
        {
            // No null check on _device here; this relies on QueryData having returned early when
            // no service exists.
            var dataMusics = new List<DataMusic>();
            foreach (var music in _device.Audio)
            {
                // Records with both zero duration and zero size are dropped silently. A record
                // whose MUrl matches one already added is dropped as well, so the first occurrence
                // of each URL wins.
                if (music.MDuration == 0 && music.MSize == 0)
                {
                    continue;
                }
                if (AndroidDataCacheService.Instance.IsDeviceManagerModule && music.IsDelete)
                {
                    continue;
                }
                if (dataMusics.Any(J => J.MUrl == music.MUrl))
                {
                    continue;
                }

                // Reached by records that have a duration but zero size. They are logged and
                // dropped, so nothing with MSize 0 reaches the list.
                if (music.MSize == 0)
                {
                    Trace.TraceInformation($"audio size of <{music.MName}> is zero");
                    continue;
                }
                // Duration is MDuration divided by 1000 and truncated to a uint; 215500 becomes
                // 215. ID is MId cast to int, and DeleteAudio later sends it back as a string.
                var dataMusic = new DataMusic
                {
                    ID = (int)music.MId,
                    FileName = music.MName,
                    MUrl = music.MUrl,
                    Title = music.MName.TryGetFileName(),
                    Singer = music.MSinger,
                    Album = music.MAlbum,
                    IsDeleted = music.IsDelete,
                    CreateTime = music.MCreateTime.ConvertDateTimeAuto(),
                    FileSize = music.MSize,
                    Duration = (uint)(music.MDuration / 1000),
                    OriginalData = music
                };
                // When the device gives no name, the file name is taken from the URL:
                // "/sdcard/Music/a.mp3" gives "a.mp3". It is also written back into music.MName,
                // so OriginalData shows the same name as the display model.
                if (string.IsNullOrEmpty(dataMusic.FileName))
                {
                    var fileName = Path.GetFileName(music.MUrl);
                    dataMusic.FileName = fileName;
                    dataMusic.Title = fileName;
                    music.MName = fileName;
                }

                dataMusics.Add(dataMusic);
            }

            return dataMusics.OfType<DataItemBase>().ToList();
        }

        /// <summary>
        /// 查询铃声
        /// </summary>
        private List<DataItemBase> QueryRingtone()
        {
            // Unlike QueryAudio, there is no URL de-duplication and no ID is set, so ringtones
            // keep the default ID. DeleteData reports success for ringtones without calling the
            // device.
            var dataMusics = new List<DataMusic>();
            foreach (var music in _device.Ringtone)
            {
                if (AndroidDataCacheService.Instance.IsDeviceManagerModule && music.IsDelete)
                {
                    continue;
                }

                if (music.MSize == 0)
                {
                    Trace.TraceInformation($"ringtone size of <{music.MName}> is zero");
                    continue;
                }

                var dataMusic = new DataMusic
                {
                    FileName = music.MName,
                    Title = music.MName.TryGetFileName(),
                    Singer = music.MSinger,
                    Album = music.MAlbum,
                    IsDeleted = music.IsDelete,
                    CreateTime = music.MCreateTime.ConvertDateTimeAuto(),
                    FileSize = music.MSize,
                    Duration = (uint)(music.MDuration / 1000),
                    OriginalData = music
                };
                dataMusics.Add(dataMusic);
            }

            return dataMusics.OfType<DataItemBase>().ToList();
        }

        /// <summary>
        /// 删除铃声
        /// </summary>
        /// <returns></returns>
        private bool DeleteRingtone()
        {
            return true;
        }

        /// <summary>
        /// 删除音频
        /// </summary>
        /// <returns></returns>
        private bool DeleteAudio(List<DataItemBase> dataCategory)
        {
            try
            {
                // Each item is cast to DataMusic and its ID is sent as a string in one batched
                // Delete. A wrong item type throws and the batch returns false.
                var ip = AndroidDeviceTool.Instance.GetDeviceFromSerialNumber(_deviceNumber)?.IP;
                var _httpAudio = new HttpAudio(ip);
                var model = new List<HttpAudioModel>();

                foreach (var i in dataCategory)
                {
                    var _model = new HttpAudioModel();
                    _model.id = ((DataMusic)i).ID.ToString();
                    model.Add(_model);
                }
                _httpAudio.Delete(model);
                return true;
            }
            catch (Exception e)
            {
                Trace.TraceError("Delete Audio Data Failed" + e.Message);
                return false;
            }
        }

        /// <summary>
        /// 查询视频
        /// </summary>
        private List<DataItemBase> QueryVideo()
        {
            // Same filters as the audio query: deleted videos are hidden in the device manager
            // module and zero-size videos are skipped. One shared default thumbnail is used.
            var defaultImage = ResourceManager.GetImageSourceValue("IMG_Data_FileType_Video_Grid");
            var dataVideos = new List<DataVideo>();
            foreach (var video in _device.Video)
            {
                if (AndroidDataCacheService.Instance.IsDeviceManagerModule && video.IsDelete)
                {
                    continue;
                }

                if (video.MSize == 0)
                {
                    Trace.TraceInformation($"video size of <{video.MName}> is zero");
                    continue;
                }

                // FileFormat holds the dimensions, for example "1280 x 720". ToolTip repeats the
                // file name, and ID is MId cast to int for DeleteVideo.
                var dataVideo = new DataVideo
                {
                    ID = (int)video.MId,
                    FileName = video.MName,
                    IsDeleted = video.IsDelete,
                    FileFormat = $"{video.MWidth} x {video.MHeight}",
                    CreateTime = video.MCreateTime.ConvertDateTimeAuto(),
                    FileSize = video.MSize,
                    OriginalData = video,
                    ToolTip = video.MName
                };

                // The shared thumbnail is assigned on the main thread because it is a WPF image
                // source.
                FunctionInvoke.InvokeByMainThread(() => { dataVideo.ThumbnailImage = defaultImage; });

                dataVideos.Add(dataVideo);
            }

            return dataVideos.OfType<DataItemBase>().ToList();
        }

        /// <summary>
        /// 删除视频
        /// </summary>
        /// <param name="dataCategory"></param>
        private bool DeleteVideo(List<DataItemBase> dataCategory)
        {
            try
            {
                var ip = AndroidDeviceTool.Instance.GetDeviceFromSerialNumber(_deviceNumber)?.IP;
                var _httpVideo = new HttpVideo(ip);
                var model = new List<HttpVideoModel>();

                // Accepts DataVideo and DataMusic items and takes the ID from whichever type the
                // item is, so both kinds can go through the video endpoint in one call.
                foreach (var i in dataCategory)
                {
                    var _model = new HttpVideoModel();
                    if (i is DataVideo video)
                    {
                        _model.id = video.ID.ToString();
                    }
                    else if (i is DataMusic music)
                    {
                        _model.id = music.ID.ToString();
                    }

                    model.Add(_model);
                }

                _httpVideo.Delete(model);
                return true;
            }
            catch (Exception e)
            {
                Trace.TraceError("Delete Video Data Failed" + e.Message);
                return false;
            }
        }

        /// <summary>
        /// 查询文档
        /// </summary>
        private List<DataItemBase> QueryDocument()
        {
            // Documents carry no ID. DeleteDocment identifies them by FilePath, so FilePath must
            // be kept intact on the model.
            var dataDocumentList = new List<DataDocument>();

            foreach (var dock in _device.Document)
            {
                if (AndroidDataCacheService.Instance.IsDeviceManagerModule && dock.IsDelete)
                {
                    continue;
                }

                if (dock.DFileSize == 0)
                {
                    Trace.TraceInformation($"document size of <{dock.DName}> is zero");
                    continue;
                }

                var document = new DataDocument
                {
                    FileName = dock.DName,
                    FilePath = dock.DFilePath,
                    CreateTime = dock.DCreateTime.ConvertDateTimeAuto(),
                    FileSize = dock.DFileSize,
                    OriginalData = dock,
                    DocumentType = DataDocument.GetDocumentType(dock.DName)
                };

                // MatchSource loads image resources, so it runs on the main thread along with the
                // assignment.
                FunctionInvoke.InvokeByMainThread(() =>
                {
                    document.ThumbnailImage = MatchSource(dock.DName);
                });

                dataDocumentList.Add(document);
            }

            return dataDocumentList.OfType<DataItemBase>().ToList();
        }


        /// <summary>
        /// Picks an icon in two passes. The document type chooses Word, Excel, PPT, Txt or the
        /// unknown icon. The book type then overrides that choice for PDF or Epub and otherwise
        /// leaves it alone, so a path classed as a PDF book ends with the Pdf icon whatever the
        /// first switch chose. QueryDocument and QueryBooks both use this method.
        /// </summary>
        private ImageSource MatchSource(string path)
        {
            ImageSource source;

            var type = DataDocument.GetDocumentType(path);
            switch (type)
            {
                case DocumentType.World:
                    source = ResourceManager.GetImageSourceValue("IMG_Data_FileType_Icon_Word");
                    break;
                case DocumentType.Excel:
                    source = ResourceManager.GetImageSourceValue("IMG_Data_FileType_Icon_Excel");
                    break;
                case DocumentType.PPT:
                    source = ResourceManager.GetImageSourceValue("IMG_Data_FileType_Icon_PPT");
                    break;
                case DocumentType.TXT:
                    source = ResourceManager.GetImageSourceValue("IMG_Data_FileType_Icon_Txt");
                    break;
                default:
                    source = ResourceManager.GetImageSourceValue("IMG_Data_FileType_Unknown");
                    break;
            }

            var type2 = DataBooks.GetBookType(path);
            switch (type2)
            {
                case BookType.PDF:
                    source = ResourceManager.GetImageSourceValue("IMG_Data_FileType_Icon_Pdf");
                    break;
                case BookType.Epub:
                    source = ResourceManager.GetImageSourceValue("IMG_Data_FileType_Icon_Epub");
                    break;
            }

            return source;
        }

        /// <summary>
        /// 删除文档
        /// </summary>
        /// <param name="dataItemBases"></param>
        /// <returns></returns>
        private bool DeleteDocment(List<DataItemBase> dataItemBases)
        {
            // Documents are deleted by file path, not by id. The same HttpDocument path-based
            // delete is also used for APKs, books and archives.
            try
            {
                var ip = AndroidDeviceTool.Instance.GetDeviceFromSerialNumber(_deviceNumber)?.IP;
                var httpDocuments = new List<HttpDocumentModel>();
                var httpDocument = new HttpDocument(ip);

                dataItemBases.ForEach(i =>
                {
                    var model = new HttpDocumentModel();
                    var data = (DataDocument)i;
                    model.filePath = data.FilePath;
                    httpDocuments.Add(model);
                });
                httpDocument.Delete(httpDocuments);
                return true;
            }
            catch (Exception e)
            {
                Trace.TraceError("Delete Docment Error:" + e.Message);
                return false;
            }
        }

        /// <summary>
        /// 查询短信
        /// </summary>
        private List<DataItemBase> QueryMessage()
        {
            // Builds one DataChat per conversation, with its messages as children. Deleted records
            // from the pulled database are appended at the end when requested.
            var dataChats = new List<DataChat>();

            foreach (var chat in _device.SmsChat)
            {
                if (AndroidDataCacheService.Instance.IsDeviceManagerModule && chat.IsDelete)
                {
                    continue;
                }

                // The conversation row shows CName as its title and CLastName as its description.
                // Its ChatDateTime is filled from the messages in the loop below.
                var chatItem = new DataChat(DataCategory.Message)
                {
                    isAndroidMessage = true,
                    ID = chat.CId,
                    OriginalData = chat,
                    Title = chat.CName,
                    Descrition = chat.CLastName,
                    IsDeleted = chat.IsDelete
                };

                dataChats.Add(chatItem);

                var dataList = new List<DataChat>();

                foreach (var message in chat.SmsMessage)
                {
                    var sm = new DataChat(DataCategory.Message)
                    {
                        isAndroidMessage = true,
                        ID = (int)message.MId,
                        OtherType = message.MType,
                        Parent = chatItem,
                        OriginalData = message,
                        MsgText = message.MName,
                        ChatDateTime = message.MDate.ConvertDateTimeAuto(),
                        IsOneself = message.MKindType == 2,
                        IsAttachment = message.HasAttachments,
                        IsDeleted = message.IsDelete
                    };
                    // Overwrites the HasAttachments value from the initializer, so IsAttachment
                    // reflects whether the attachment list actually has entries.
                    sm.IsAttachment = message.Attachment.Any();
                    // The conversation's time is updated for every message, so it ends with the
                    // time of the last message in device order. The children are sorted only
                    // afterwards.
                    chatItem.ChatDateTime = sm.ChatDateTime;
                    chatItem.ChatTimeString = sm.ChatDateString;

                    // Skips only a message that claims attachments but has an empty list. Every
                    // non-null attachment adds the message to the conversation's Attachments once,
                    // so a message with two attachments appears there twice. The last attachment's
                    // MIME type decides its thumbnail.
                    if (!message.HasAttachments || message.Attachment.Any())
                    {
                        foreach (var attachment in message.Attachment)
                        {
                            if (attachment != null)
                            {
                                FunctionInvoke.InvokeByMainThread(() =>
                                {
                                    var type = MatchDefaultImage(attachment.ACt);
                                    chatItem.Attachments.Add(sm);
                                    sm.ThumbnailImage = type;
                                    sm.Img = type;
                                    sm.IsAttachment = true;
                                    sm.isAndroidMessage = true;

                                });

                            }
                        }
                    }

                    dataList.Add(sm);
                }
                // Children are added in ascending time order, whatever order the device returned
                // them in.
                chatItem.Child.AddRange(dataList.OrderBy(p => p.ChatDateTime));
            }

            if (_isCanQueryDeleteData)
            {
                // Deleted conversations are appended after the live ones, so the list order is
                // always live first, then deleted.
                dataChats.AddRange(QueryDeleteMessage());
            }

            return dataChats.OfType<DataItemBase>().ToList();
        }

        /// <summary>
        /// Chooses an icon from a MIME-type substring: "image/jpeg" gives the photo icon,
        /// "video/mp4" the video icon, "audio/amr" the audio icon, and anything else, such as
        /// "text/plain", the default icon.
        /// </summary>
        private ImageSource MatchDefaultImage(string type)
        {
            ImageSource source;
            if (type.Contains("image/"))
            {
                source = ResourceManager.GetImageSourceValue("IMG_Chat_Attachment_Photo");
            }
            else if (type.Contains("video/"))
            {
                source = ResourceManager.GetImageSourceValue("IMG_Chat_Attachment_Video");
            }
            else if (type.Contains("audio/"))
            {
                source = ResourceManager.GetImageSourceValue("IMG_Chat_Attachment_Audio");
            }
            else
            {
                source = ResourceManager.GetImageSourceValue("IMG_Chat_Attachment_Default");
            }

            return source;
        }



        /// <summary>
        /// 查询已经删除的消息
        /// </summary>
        /// <returns></returns>
        private List<DataChat> QueryDeleteMessage()
        {
            // Opens the SMS database in _dbPath and loads its deleted records. A null list yields
            // an empty result. Each record becomes a deleted conversation titled by its address,
            // with its MessageList entries as deleted children.
            var dataMsgs = new List<DataChat>();
            var dataBaseDal = new SMSDBDAL();
            dataBaseDal.InitNormalDataBase(_dbPath);
            dataBaseDal.QueryDataBaseDelData();
            var datas = dataBaseDal.SMSDelItemList;
            if (datas != null)
            {
                foreach (var item in datas)
                {
                    var msg = new DataChat(DataCategory.Message)
                    {
                        OriginalData = item,
                        Title = item.Address,
                        Descrition = item.SmsText,
                        IsDeleted = true
                    };
                    dataMsgs.Add(msg);

                    item.MessageList?.ForEach(p =>
                    {
                        var cm = new DataChat(DataCategory.Message)
                        {
                            IsDeleted = true,
                            Parent = msg,
                            OriginalData = p,
                            MsgText = p.SmsText,
                            IsOneself = p.IsRead != 1,
                            ChatDateTime = p.Date.ConvertDateTimeAuto()
                        };
                        msg.Child.Add(cm);
                    });
                }
            }

            return dataMsgs.OfType<DataChat>().ToList();
        }

        /// <summary>
        /// 删除短信
        /// </summary>
        /// <param name="dataCategory"></param>
        private bool DeleteMessage(List<DataItemBase> dataCategory)
        {
            try
            {
                var ip = AndroidDeviceTool.Instance.GetDeviceFromSerialNumber(_deviceNumber)?.IP;
                // Keys have the form "<MId>:SMS" or "<MId>:MMS" with the value 1. A message with
                // MId 42 and no attachments becomes "42:SMS"; with any attachment it becomes
                // "42:MMS". Dictionary.Add throws on a duplicate key, so passing the same message
                // twice fails the batch.
                var model = new Dictionary<string, int>();
                var _httpSMS = new HttpSMS(ip);
                dataCategory.ForEach(i =>
                {
                    // Each item must be a DataChat whose OriginalData is a device message.
                    // Conversation rows and database records fail these casts and end in the
                    // catch.
                    var _ = ((DataChat)i);
                    var message = (IMBSMSChat.Types.Message)i.OriginalData;
                    if (message.Attachment.Count == 0)
                    {
                        model.Add(message.MId + ":SMS", 1);
                    }
                    else
                    {
                        if (message.Attachment.Count > 0)
                        {
                            model.Add(message.MId + ":MMS", 1);
                        }

                    }
                });
                _httpSMS.Delete(model);
                return true;
            }
            catch (Exception e)
            {
                Trace.TraceInformation("Delete Message failed:" + e.Message);
                // Unlike the other deletes, this rethrows after logging, so DeleteData's caller
                // receives the exception instead of false.
                throw;
            }
        }

        /// <summary>
        /// 设置默认短信应用
        /// </summary>
        /// <returns></returns>
        public bool SetDefailtSMSApp()
        {
            try
            {
                var ip = AndroidDeviceTool.Instance.GetDeviceFromSerialNumber(_deviceNumber)?.IP;
                var httpResult = new HttpSMS(ip).SetDefaultSMSApp();
                // Returns the flag from the device's reply, not just whether the call completed.
                // Any exception is logged and returns false.
                return httpResult.setDefaultSMSApp;
            }
            catch (Exception e)
            {
                Trace.TraceError("Set Default SMS App Error" + e.Message);
                return false;
            }
        }

        /// <summary>
        /// 查询日历
        /// </summary>
        private List<DataItemBase> QueryCalendar()
        {
            // One group per account, with its events as children. Deleted accounts are hidden in
            // the device manager module, and accounts with no events are skipped in every module.
            var dataCalendarGroups = new List<DataCalendarGroup>();
            foreach (var calendar in _device.Account)
            {
                if (AndroidDataCacheService.Instance.IsDeviceManagerModule && calendar.IsDelete)
                {
                    continue;
                }
                if (calendar.Event.Count == 0)
                {
                    continue;
                }

                var dataCalendarGroup = new DataCalendarGroup
                {
                    OriginalData = calendar,
                    GroupName = calendar.CaAccountName
                };
                dataCalendarGroups.Add(dataCalendarGroup);
                foreach (var item in calendar.Event)
                {
                    // CalendarId comes from the account and Id from the event. EditCalendarModel
                    // sends both back when an event is edited or imported.
                    var model = new DataCalendar
                    {
                        Id = item.EId,
                        CalendarId = calendar.CaId,
                        Parent = dataCalendarGroup,
                        Title = item.EName,
                        Description = item.EDescription,
                        Location = item.ELocation,
                        OriginalData = item,
                        IsNewAdd = false
                    };

                    // A zero or negative start or end time leaves the field unset instead of
                    // converting it. EditCalendarModel reads both values with .Value, so an event
                    // that came in without times cannot be edited until both are filled.
                    if (item.EStartTime > 0)
                    {
                        model.StartDateTime = item.EStartTime.ConvertDateTimeAuto();
                    }

                    if (item.EEndTime > 0)
                    {
                        model.EndDateTime = item.EEndTime.ConvertDateTimeAuto();
                    }

                    if (item.EName != "")
                    {
                        model.Name = item.EName;
                    }

                    dataCalendarGroup.Child.Add(model);
                }
            }

            if (_isCanQueryDeleteData)
            {
                dataCalendarGroups.AddRange(QueryDeletedCalendar());
            }

            // The first group is marked selected, so the view opens with an account already
            // chosen.
            if (dataCalendarGroups.Any())
            {
                dataCalendarGroups.First().IsSelected = true;
            }

            return dataCalendarGroups.OfType<DataItemBase>().ToList();
        }

        /// <summary>
        /// 查询删除的日历
        /// </summary>
        /// <returns></returns>
        private List<DataCalendarGroup> QueryDeletedCalendar()
        {
            // Puts every deleted event into a single group whose name comes from the resource key
            // "Call_Log_Type_Call_Unknow" and whose OriginalData is a new, empty CalendarDALModel.
            // The group is added whenever the list is non-null, even if it holds no events.
            var dataCalendarGroupList = new List<DataCalendarGroup>();
            var dataBaseDal = new CalendarDBDAL();
            dataBaseDal.InitNormalDataBase(_dbPath);
            dataBaseDal.QueryDataBaseDelData();
            var datas = dataBaseDal.CalendarDelItemList;
            if (datas != null)
            {
                var dataCalendarGroup = new DataCalendarGroup()
                {
                    GroupName = ResourceManager.GetResourceValue("Call_Log_Type_Call_Unknow"),
                    IsDeleted = true,
                    OriginalData = new CalendarDALModel()
                };
                dataCalendarGroupList.Add(dataCalendarGroup);
                foreach (var item in datas)
                {
                    var userCalendar = new DataCalendar
                    {
                        OriginalData = item,
                        Parent = dataCalendarGroup,
                        IsDeleted = true,
                        Title = item.Summary,
                        Location = item.Location,
                        Description = item.Description,
                        StartDateTime = item.StartTime.ConvertDateTimeAuto(),
                        EndDateTime = item.EndTime.ConvertDateTimeAuto()
                    };
                    dataCalendarGroup.Child.Add(userCalendar);
                }
            }

            return dataCalendarGroupList;
        }

        /// <summary>
        /// 添加日历事件
        /// </summary>
        /// <param name="dataCategory"></param>
        /// <param name="IsAdd"></param>
        /// <returns></returns>
        private bool AddCalendar(List<DataItemBase> dataCategory, bool IsAdd = false)
        {
            // There is no try/catch, so HTTP or conversion errors propagate to CreateData's
            // caller. The whole list is sent in one Import, and success means a non-empty response
            // string.
            var ip = AndroidDeviceTool.Instance.GetDeviceFromSerialNumber(_deviceNumber)?.IP;
            var _httpCalendar = new HttpCalendar(ip);
            var eventModel = new List<HttpCalendarEventModel>();
            dataCategory.ForEach(i =>
            {
                eventModel.Add(EditCalendarModel(i));
            });

            var httpResult = _httpCalendar.Import(eventModel);
            return !string.IsNullOrEmpty(httpResult);
        }

        /// <summary>
        /// 更新日历事件
        /// </summary>
        /// <param name="dataCategory"></param>
        /// <returns></returns>
        private bool UpdateCalendar(List<DataItemBase> dataCategory)
        {
            // Sends one Edit request per event. result is overwritten on every pass, so the return
            // value reflects only the last item, and an empty list returns false.
            bool result = false;
            var deviceIp = AndroidDeviceTool.Instance.GetDeviceFromSerialNumber(_deviceNumber)?.IP;
            var http = new HttpCalendar(deviceIp);
            var lists = new List<HttpContactModel>();
            dataCategory.ForEach(i =>
            {
                var httpResult = http.Edit(EditCalendarModel(i));
                result = !string.IsNullOrEmpty(httpResult);
            });
            return result;
        }

        /// <summary>
        /// 转换日历模型
        /// </summary>
        /// <param name="i"></param>
        /// <returns></returns>
        private HttpCalendarEventModel EditCalendarModel(DataItemBase i)
        {
            // The item is converted with `as`, so a non-calendar item gives null and the next line
            // throws NullReferenceException. Start and end are converted to UTC and then to
            // timestamps counted from 1970 by TimeStampConverter. Both must have values, or .Value
            // throws.
            var data = i as DataCalendar;
            var model = new HttpCalendarEventModel();
            model.id = data.Id.ToString();
            model.calendarId = data.CalendarId.ToString();
            model.dtend = TimeStampConverter.GetTimeStamp1970(data.EndDateTime.Value.ToUniversalTime());
            model.dtstart = TimeStampConverter.GetTimeStamp1970(data.StartDateTime.Value.ToUniversalTime());
            model.title = data.Title;
            model.description = data.Description;
            model.location = data.Location;
            return model;
        }

        /// <summary>
        /// 删除日历
        /// </summary>
        /// <param name="dataCategory"></param>
        /// <returns></returns>
        private bool DeleteCalendar(List<DataItemBase> dataCategory)
        {
            try
            {
                var ip = AndroidDeviceTool.Instance.GetDeviceFromSerialNumber(_deviceNumber)?.IP;
                var _httpCalendar = new HttpCalendar(ip);
                var model = new List<HttpCalendarEventModel>();
                // Only ids are sent. Items must be DataCalendar; a wrong type, or an empty
                // response string, returns false.
                dataCategory.ForEach(i =>
                {
                    model.Add(new HttpCalendarEventModel()
                    {
                        id = ((DataCalendar)i).Id.ToString()
                    });
                });
                var httpResult = _httpCalendar.Delete(model);
                return !string.IsNullOrEmpty(httpResult);
            }
            catch (Exception e)
            {
                Trace.TraceError("Delete Calendar Error:" + e.Message);
                return false;
            }
        }

        /// <summary>
        /// 查询联系人
        /// </summary>
        private List<DataItemBase> QueryContact()
        {
            // Maps each device contact into a DataContact with its multi-value fields. Deleted
            // contacts are hidden in the device manager module, and deleted database contacts are
            // appended at the end when requested.
            var dataContact = new List<DataContact>();

            foreach (var contact in _device.Contact)
            {
                if (AndroidDataCacheService.Instance.IsDeviceManagerModule && contact.IsDelete)
                {
                    continue;
                }

                var userContact = new DataContact
                {
                    OriginalData = contact,
                };

                // CCompany is dereferenced directly, unlike CNote, which is null-checked just
                // below.
                userContact.Organization = contact.CCompany.Value;
                userContact.Cid = contact.CId.ToString();
                if (contact.CNote != null)
                {
                    userContact.Note = new ValueModel
                    {
                        DataID = contact.CNote.DataId,
                        Value = contact.CNote.Value
                    };
                }
                // The head-image bytes are read on the calling thread. The bitmap is built and
                // IsHasHead set on the main thread, and only when there is at least one byte.
                // HeaderName keeps the image's label either way.
                var res = contact.CHeadImage.Data.ToByteArray();
                userContact.HeaderName = contact.CHeadImage.Label;
                if (res.Length > 0)
                {
                    FunctionInvoke.InvokeByMainThread(() =>
                    {
                        userContact.Header = ImageHelper.GetBitMapSource(res);
                        userContact.IsHasHead = true;
                    });
                }

                userContact.NickName = contact.CNickName?.Value;
                userContact.FullName = contact.CFullName?.Value;
                // With no nickname and no full name, the first phone number becomes the full name.
                // A contact with neither name and phones "A" and "B" is shown as "A". With no
                // phones it stays null.
                if (string.IsNullOrEmpty(userContact.NickName) && string.IsNullOrEmpty(userContact.FullName))
                {
                    userContact.FullName = contact.CPhoneNumber.FirstOrDefault()?.Value;
                }

                // Each value copies its DataId. EditModel later matches DataIDs against the source
                // contact to set the isdelete flags, so these ids must survive editing.
                contact.CPhoneNumber.ToList().ForEach(p =>
                {
                    userContact.PhoneNumber.Add(new ValueModel
                    {
                        Lable = p.Label,
                        Value = p.Value,
                        DataID = p.DataId
                    });
                });

                contact.CEmail.ToList().ForEach(p =>
                {
                    userContact.Email.Add(new ValueModel
                    {
                        Lable = p.Label,
                        Value = p.Value,
                        DataID = p.DataId
                    });
                });

                contact.CAddress.ToList().ForEach(p =>
                {
                    // Only the street part of each address is kept as the display value.
                    userContact.postalAddress.Add(new ValueModel
                    {
                        Lable = p.Label,
                        Value = p.Street,
                        DataID = p.DataId
                    });
                });

                contact.CWebsite.ToList().ForEach(p =>
                {
                    var website = new ValueModel()
                    {
                        Lable = p.Label,
                        Value = p.Value,
                        DataID = p.DataId
                    };
                    // Websites with no label get "WebSite", so every website row has a label.
                    if (string.IsNullOrEmpty(website.Lable))
                    {
                        website.Lable = "WebSite";
                    }

                    userContact.WebSite.Add(website);
                });

                contact.CDate.ToList().ForEach(p =>
                {
                    userContact.EventData.Add(new ValueModel
                    {
                        Lable = p.Label,
                        Value = p.Value,
                        DataID = p.DataId
                    });
                });

                contact.CIM.ToList().ForEach(p =>
                {
                    userContact.ImData.Add(new ValueModel
                    {
                        Lable = p.Label,
                        Value = p.Value,
                        DataID = p.DataId
                    });
                });

                dataContact.Add(userContact);

            }

            if (_isCanQueryDeleteData)
            {
                dataContact.AddRange(QueryDeletedContact());
            }

            return dataContact.OfType<DataItemBase>().ToList();
        }

        /// <summary>
        /// 查询删除了的联系人
        /// </summary>
        /// <returns></returns>
        private List<DataContact> QueryDeletedContact()
        {
            // Opens the contact database in _dbPath and builds one deleted DataContact per record,
            // with phones and emails copied without data ids. A null list yields an empty result.
            var dataContactList = new List<DataContact>();
            var dataBaseDal = new ContactDBDAL();
            dataBaseDal.InitNormalDataBase(_dbPath);
            dataBaseDal.QueryDataBaseDelData();
            var datas = dataBaseDal.ContactDelItemList;
            if (datas != null)
            {
                foreach (var item in datas)
                {
                    var userContact = new DataContact
                    {
                        OriginalData = item,
                        IsDeleted = true
                    };
                    dataContactList.Add(userContact);

                    var name = item.LastName + item.FirstName;
                    // The display name is ContactName. When that is empty, the first phone number
                    // is used; for example, no name and phones "A" and "B" give "A". The result is
                    // stored as NickName.
                    name = item.ContactName;
                    foreach (var ph in item.PhoneNumber)
                    {
                        if (name.IsNullOrEmpty())
                        {
                            name = ph.Value;
                        }

                        var model = new ValueModel
                        {
                            Lable = ph.Lable,
                            Value = ph.Value
                        };
                        userContact.PhoneNumber.Add(model);
                    }

                    userContact.NickName = name;
                    foreach (var ph in item.EmailAddress)
                    {
                        var model = new ValueModel
                        {
                            Lable = ph.Lable,
                            Value = ph.Value
                        };
                        userContact.Email.Add(model);
                    }
                }
            }

            return dataContactList;
        }

        /// <summary>
        /// 更新联系人
        /// </summary>
        /// <param name="dataCategory"></param>
        private bool UpdateContact(List<DataItemBase> dataCategory)
        {
            // Converts every contact with EditModel in edit mode, so each one must have a device
            // contact as OriginalData. All are sent in one Edit call. There is no try/catch, and
            // success means a non-empty response.
            var ip = AndroidDeviceTool.Instance.GetDeviceFromSerialNumber(_deviceNumber)?.IP;
            var _http = new HttpContact(ip);
            var model = new List<HttpContactModel>();

            dataCategory.ForEach(i =>
            {
                model.Add(EditModel(i));
            });
            var httpResult = _http.Edit(model);

            return !string.IsNullOrEmpty(httpResult);
        }

        /// <summary>
        /// 添加联系人
        /// </summary>
        /// <param name="dataCategory"></param>
        /// <param name="IsAdd"></param>
        /// <returns></returns>
        private bool AddContact(List<DataItemBase> dataCategory, bool IsAdd = false)
        {
            // Passes IsAdd to EditModel; CreateData passes true, which leaves out the existing
            // ids. Success means Import returned a non-empty string.
            var ip = AndroidDeviceTool.Instance.GetDeviceFromSerialNumber(_deviceNumber)?.IP;
            var _http = new HttpContact(ip);
            var model = new List<HttpContactModel>();

            dataCategory.ForEach(i =>
            {
                model.Add(EditModel(i, IsAdd));
            });
            var httpResult = _http.Import(model);
            return !string.IsNullOrEmpty(httpResult);
        }

        /// <summary>
        /// 上传截图，真正设置截图到设备上是保存时会做
        /// </summary>
        /// <param name="i"></param>
        /// <param name="headImg"></param>
        public bool UpdateHeader(DataItemBase i, byte[] headImg, out string contactImgName)
        {
            // A null image returns false with an empty name. Otherwise the bytes are written to a
            // temporary file in the application cache, named by a four-character code from
            // GenerateSessionIdCode, and uploaded from there. The contact itself changes only
            // later, when EditModel sends HeaderName as the head-image value.
            bool result = false;
            if (headImg == null)
            {
                contactImgName = "";
                return false;
            }
            contactImgName = "";

            //截图名称
            string oldImgName = "";
            try
            {
                var _http = new HttpContact(AndroidDeviceTool.Instance.GetDeviceFromSerialNumber(_deviceNumber)?.IP);
                string imgPath = ApplicationTool.GetApplicationCachePath();
                contactImgName = _http.GenerateSessionIdCode(4);
                // The generated name is kept here because the upload call overwrites
                // contactImgName through its out parameter.
                oldImgName = contactImgName;
                imgPath = Path.Combine(imgPath, contactImgName);
                using (var fs = new FileStream(imgPath, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite))
                {
                    fs.Write(headImg, 0, headImg.Length);
                }
                result = !string.IsNullOrEmpty(_http.UploadContatHeadImg(imgPath, out contactImgName));
                // On success the contact stores the locally generated name, not the name the
                // upload returned. The temporary file is deleted after the upload attempt.
                if (result)
                {
                    ((DataContact)i).HeaderName = oldImgName;
                }
                File.Delete(imgPath);
            }
            catch (Exception e)
            {
                // Any failure is only traced, and the method returns result, which is false unless
                // the upload succeeded.
                Trace.TraceInformation(e.Message);
            }
            return result;
        }

        /// <summary>
        /// Builds the HTTP payload for a contact. item is the device contact from OriginalData and
        /// is null for a contact created locally. displayname is flagged isdelete when there is no
        /// source contact. In edit mode the contact and raw-contact ids are required, so an item
        /// without a device contact throws there.
        /// </summary>
        private HttpContactModel EditModel(DataItemBase i, bool isAdd = false)
        {
            var item = (SELLEVEXContact)i.OriginalData;
            var data = (DataContact)i;
            var edit = new HttpContactModel();
            edit.displayname = new HttpStringValues
            {
                dataid = 0,
                value = data.FullName,
                isdelete = item == null
            };

            if (!isAdd)
            {
                edit.id = item.CId.ToString();
                edit.rowContactId = item.CRawId.ToString();
            }

            // An empty note is sent as a single space. isdelete follows whether the source contact
            // had a note, and dataid is that note's id or 0. With no source contact, dataid is 0
            // and isdelete is true.
            if (data.Note != null)
            {
                edit.note = new HttpStringValues
                {
                    value = string.IsNullOrEmpty(data.Note.Value) ? " " : data.Note.Value
                };
                if (item != null)
                {
                    edit.note.isdelete = string.IsNullOrEmpty(item.CNote?.Value);
                    edit.note.dataid = item.CNote?.DataId ?? 0;
                }
                else
                {
                    edit.note.dataid = 0;
                    edit.note.isdelete = true;
                }
            }

            edit.companyName = new HttpStringValues
            {
                isdelete = false,
                value = data.Organization
            };
            if (item != null)
            {
                edit.companyName.dataid = item.CCompany.DataId;
            }

            // Every phone entry gets the label type of the source contact's first phone, or "3"
            // when there is none. isdelete is true for any entry whose DataID is not among the
            // source contact's phone ids. Source ids {11, 12} and entries with DataIDs 11 and 0
            // give false and true.
            if (data.PhoneNumber != null && data.PhoneNumber.Count > 0)
            {
                edit.phoneData = new List<HttpLableValues>();
                string type = "3";
                if (item != null && item.CPhoneNumber.Any())
                {
                    type = item.CPhoneNumber.First().LabelType.ToString();
                }

                foreach (var model in data.PhoneNumber)
                {
                    var lables = new HttpLableValues();
                    lables.isdelete = item != null ? !item.CPhoneNumber.Any(j => j.DataId == model.DataID) : true;
                    lables.value = model.Value;
                    lables.dataid = model.DataID;
                    lables.lable = model.Lable;
                    lables.labletype = type;

                    edit.phoneData.Add(lables);
                }
            }

            // Same rule as phones, with "4" as the default label type. Emails also send their
            // dataid and label.
            if (data.Email != null && data.Email.Count > 0)
            {
                edit.emailData = new List<HttpLableValues>();
                string type = "4";
                if (item != null && item.CEmail.Any())
                {
                    type = item.CEmail.First().LabelType.ToString();
                }

                foreach (var model in data.Email)
                {
                    var lables = new HttpLableValues();
                    lables.isdelete = item != null ? !item.CEmail.Any(j => j.DataId == model.DataID) : true;
                    lables.lable = model.Lable;
                    lables.value = model.Value;
                    lables.dataid = model.DataID;
                    lables.labletype = type;
                    edit.emailData.Add(lables);
                }
            }

            // Website entries carry only value and isdelete. The label type computed here is not
            // written into them, and they send no dataid.
            if (data.WebSite != null && data.WebSite.Count > 0)
            {
                edit.websiteData = new List<HttpStringValues>();
                string type = "6";
                if (item != null && item.CWebsite.Any())
                {
                    type = item.CWebsite.First().LabelType.ToString();
                }

                foreach (var model in data.WebSite)
                {
                    var models = new HttpStringValues();
                    models.isdelete = item != null ? !item.CWebsite.Any(j => j.DataId == model.DataID) : true;
                    models.value = model.Value;
                    edit.websiteData.Add(models);
                }
            }

            // Addresses use "5" as the default label type and send label, value and type but no
            // dataid. isdelete uses the same id match against the source contact's addresses.
            if (data.postalAddress != null && data.postalAddress.Count > 0)
            {
                edit.addressData = new List<HttpLableValues>();
                string type = "5";
                if (item != null && item.CAddress.Any())
                {
                    type = item.CAddress.First().LabelType.ToString();
                }

                foreach (var model in data.postalAddress)
                {
                    var lables = new HttpLableValues();
                    lables.isdelete = item != null ? !item.CAddress.Any(j => j.DataId == model.DataID) : true;
                    lables.lable = model.Lable;
                    lables.value = model.Value;
                    lables.labletype = type;
                    edit.addressData.Add(lables);
                }
            }

            // Event dates and IM entries below follow the address pattern, each with "3" as its
            // default label type.
            if (data.EventData != null && data.EventData.Count > 0)
            {
                edit.eventData = new List<HttpLableValues>();
                string type = "3";
                if (item != null && item.CDate.Any())
                {
                    type = item.CDate.First().LabelType.ToString();
                }

                foreach (var model in data.EventData)
                {
                    var lables = new HttpLableValues();
                    lables.isdelete = item != null ? !item.CDate.Any(j => j.DataId == model.DataID) : true;
                    lables.lable = model.Lable;
                    lables.value = model.Value;
                    lables.labletype = type;
                    edit.eventData.Add(lables);
                }
            }

            if (data.ImData != null && data.ImData.Count > 0)
            {
                edit.imData = new List<HttpLableValues>();
                string type = "3";
                if (item != null && item.CIM.Any())
                {
                    type = item.CIM.First().LabelType.ToString();
                }

                foreach (var model in data.ImData)
                {
                    var lables = new HttpLableValues();
                    lables.isdelete = item != null ? !item.CIM.Any(j => j.DataId == model.DataID) : true;
                    lables.lable = model.Lable;
                    lables.value = model.Value;
                    lables.labletype = type;
                    edit.imData.Add(lables);
                }
            }

            // By default the head image is sent with isdelete true and dataid 0, carrying the
            // HeaderName set by QueryContact or UpdateHeader. If the source contact already has
            // image bytes, its DataId is reused and isdelete becomes false.
            edit.headImage = new HttpStringValues
            {
                isdelete = true,
                value = data.HeaderName,
                dataid = 0
            };
            if (item != null && item.CHeadImage.Data.Length > 0)
            {
                edit.headImage.dataid = item.CHeadImage.DataId;
                edit.headImage.isdelete = false;
            }

            return edit;
        }

        /// <summary>
        /// 删除联系人
        /// </summary>
        /// <param name="dataCategory"></param>
        /// <returns></returns>
        private bool DeleteContact(List<DataItemBase> dataCategory)
        {
            try
            {
                var ip = AndroidDeviceTool.Instance.GetDeviceFromSerialNumber(_deviceNumber)?.IP;
                var httpContact = new HttpContact(ip);
                var contactModels = new List<HttpContactModel>();
                foreach (var f in dataCategory)
                {
                    // Items whose OriginalData is null cast to null and are skipped, so unsaved
                    // contacts send nothing. OriginalData of any other type throws
                    // InvalidCastException and the batch returns false. An all-skipped batch still
                    // calls Delete with an empty list.
                    var contact = (SELLEVEXContact)f.OriginalData;
                    var dataContact = (DataContact)f;
                    if (contact != null)
                    {
                        var model = new HttpContactModel { id = contact.CId.ToString(), rowContactId = contact.CRawId.ToString() };
                        contactModels.Add(model);
                    }
                }

                var httpResult = httpContact.Delete(contactModels);
                return !string.IsNullOrEmpty(httpResult);
            }
            catch (Exception e)
            {
                Trace.TraceError("Delete Contact Error:" + e.Message);
                return false;
            }
        }

        /// <summary>
        /// 查询通话记录
        /// </summary>
        private List<DataItemBase> QueryCallLog()
        {
            // Builds one DataCallLog per contact, with IsAsChildren false, and one child per
            // history entry. Deleted records from the database are appended when requested.
            var dataCallLog = new List<DataCallLog>();

            foreach (var callLog in _device.CallContact)
            {
                if (AndroidDataCacheService.Instance.IsDeviceManagerModule && callLog.IsDelete)
                {
                    continue;
                }

                var userCall = new DataCallLog
                {
                    OriginalData = callLog,
                    PhoneNumber = callLog.CcName,
                    IsAsChildren = false,
                };

                dataCallLog.Add(userCall);

                foreach (var callHistories in callLog.History)
                {
                    // The second constructor argument is false for live history and true in
                    // QueryDeletedCallLog. ID is HId, and DeleteCalllog sends it back.
                    var userCallLog = new DataCallLog(MatchCallLogType(callHistories.HType), false)
                    {
                        ID = callHistories.HId,
                        Parent = userCall,
                        PhoneNumber = callHistories.HPhoneNumber,
                        DateTime = callHistories.HDate.ConvertDateTimeAuto(),
                        Duration = (uint)callHistories.HDuration,
                        OriginalData = callHistories
                    };

                    userCall.Child.Add(userCallLog);

                }
            }

            if (_isCanQueryDeleteData)
            {
                dataCallLog.AddRange(QueryDeletedCallLog());
            }

            return dataCallLog.OfType<DataItemBase>().ToList();
        }

        /// <summary>
        /// 匹配通话记录类型
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private CallEnum MatchCallLogType(string type)
        {
            // Maps the device's call type string: "1" is incoming, "2" is outgoing, "3" and "5"
            // are quietly Unknown, and any other value, such as "4", is Unknown with a warning
            // trace.
            var enumType = CallEnum.Unknown;
            switch (type)
            {
                case @"1":
                    enumType = CallEnum.IncomingCall;
                    break;
                case "2":
                    enumType = CallEnum.OutgoingCall;
                    break;
                case "3":
                case "5":
                    enumType = CallEnum.Unknown;
                    break;
                default:
                    Trace.TraceWarning($"type(<{type}>) of call log is not matched");
                    break;
            }
            return enumType;
        }

        /// <summary>
        /// 查询通话记录
        /// </summary>
        /// <returns></returns>
        private List<DataCallLog> QueryDeletedCallLog()
        {
            // Groups deleted call records by address into one root per number, each with an empty
            // CallHistoryDALModel as OriginalData. Records with an empty address are dropped:
            // three records, two for address X and one with no address, give one root with two
            // children.
            var dataCallLogs = new List<DataCallLog>();
            var dataBaseDal = new CallHistoryDBDAL();
            dataBaseDal.InitNormalDataBase(_dbPath);
            dataBaseDal.QueryDataBaseDelData();
            var datas = dataBaseDal.CallHistoryDelItemList;
            if (datas != null && datas.Count > 0)
            {
                var groups = datas.GroupBy(p => p.Address);
                foreach (var g in groups)
                {
                    if (string.IsNullOrEmpty(g.Key))
                    {
                        continue;
                    }

                    var root = new DataCallLog()
                    {
                        IsDeleted = true,
                        IsAsChildren = false,
                        OriginalData = new CallHistoryDALModel(),
                        PhoneNumber = g.Key
                    };
                    dataCallLogs.Add(root);

                    foreach (var item in g.ToList())
                    {
                        var userCallLog = new DataCallLog(MatchCallLogType(item.CallingType), true)
                        {
                            OriginalData = item,
                            Parent = root,
                            IsDeleted = true,
                            PhoneNumber = item.Address,
                            Duration = (uint)item.Duration,
                            DateTime = item.Date.ConvertDateTimeAuto()
                        };
                        root.Child.Add(userCallLog);
                    }
                }
            }

            return dataCallLogs;
        }

        /// <summary>
        /// The database records carry flags instead of strings. Only OUTGOING and INCOMING map to a
        /// direction; any other flag gives Unknown.
        /// </summary>
        private CallEnum MatchCallLogType(CallingFlags flags)
        {
            var enumType = CallEnum.Unknown;
            switch (flags)
            {
                case CallingFlags.OUTGOING:
                    enumType = CallEnum.OutgoingCall;
                    break;
                case CallingFlags.INCOMING:
                    enumType = CallEnum.IncomingCall;
                    break;
            }

            return enumType;
        }

        private bool DeleteCalllog(List<DataItemBase> dataItemBases)
        {
            // Sends the IDs of the selected call records in one Delete. Group rows carry no
            // history ID of their own. The catch only rethrows, so any failure reaches
            // DeleteData's caller instead of returning false.
            try
            {
                var ip = AndroidDeviceTool.Instance.GetDeviceFromSerialNumber(_deviceNumber)?.IP;
                var httpCalllogs = new List<HttpCallLogModel>();
                var httpCalllog = new HttpCallLog(ip);
                dataItemBases.ForEach(i =>
                {
                    var model = new HttpCallLogModel();
                    model.id = ((DataCallLog)i).ID.ToString();
                    httpCalllogs.Add(model);
                });

                httpCalllog.Delete(httpCalllogs);
                return true;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// 查询line
        /// </summary>
        /// <returns></returns>
        private List<DataItemBase> QueryLine()
        {
            // Reads chats from the pulled database; there is no live source for this category.
            // Messages with empty text are skipped, and a chat with no remaining messages is left
            // out. The message time is kept as the raw MsgDate string in ChatTimeString instead of
            // being converted.
            var dataChats = new List<DataChat>();
            var dataBaseDal = new LineDBDAL();
            dataBaseDal.InitNormalDataBase(_dbPath);
            dataBaseDal.QueryDataBaseDelData();
            var datas = dataBaseDal.LineChatItemList;
            if (datas != null)
            {
                foreach (var item in datas)
                {
                    var dataChat = new DataChat(DataCategory.Line)
                    {
                        OriginalData = item,
                        IsDeleted = item.IsDeleted,
                        Title = item.ContactNames,
                        Descrition = item.LastMsgText
                    };

                    foreach (var mm in item.MsgModelList)
                    {
                        if (mm.MsgText.IsNullOrEmpty())
                        {
                            continue;
                        }

                        var dd = new DataChat(DataCategory.Line)
                        {
                            OriginalData = mm,
                            Parent = dataChat,
                            IsDeleted = mm.IsDeleted,
                            MsgText = mm.MsgText,
                            ChatTimeString = mm.MsgDate
                        };
                        dataChat.Child.Add(dd);
                    }

                    if (dataChat.Child.Count > 0)
                    {
                        dataChats.Add(dataChat);
                    }
                }
            }

            return dataChats.OfType<DataItemBase>().ToList();
        }

        /// <summary>
        /// 查询line附件
        /// </summary>
        /// <returns></returns>
        private List<DataItemBase> QueryLineAttachment()
        {
            // Lists the app's files folder on the device recursively through adb, parses the
            // listing into a tree, and turns every file under the chats and stickers subfolders
            // into a DataFileBase. The relative path is kept as OriginalData.
            var defaultImage = ResourceManager.GetImageSourceValue("IMG_Chat_Attachment_Photo");
            var videoImage = ResourceManager.GetImageSourceValue("IMG_Chat_Attachment_Video");

            var list = new List<DataFileBase>();
            // Lines are split on CRLF with empty entries removed. An empty string from
            // GetAndroidDeviceFiles therefore gives no lines, AnalysisFiles returns null, and the
            // result is an empty list.
            var results = GetAndroidDeviceFiles(_deviceNumber, "/sdcard/Android/data/jp.naver.line.android/files").Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            Queue<string> qlines = new Queue<string>();
            results.ToList().ForEach(p => { qlines.Enqueue(p); });

            var root = AnalysisFiles(qlines);
            if (root != null)
            {
                var attachmentFiles = new List<AndroidAttachmentFile>();
                attachmentFiles.AddRange(root.GetFiles("/sdcard/Android/data/jp.naver.line.android/files/chats"));
                attachmentFiles.AddRange(root.GetFiles("/sdcard/Android/data/jp.naver.line.android/files/stickers"));
                ResourceManager.GetImageSourceValue("IMG_Chat_Attachment_Photo");
                attachmentFiles.ForEach(p =>

                 {
                     var dataFile = new DataFileBase
                     {
                         OriginalData = p.RelativePath,
                         FileName = p.FileName
                     };
                     // The extension is lowercased before matching, so ".MOV" is treated like
                     // ".mov" and gets the video icon. Image extensions and every unknown
                     // extension share the photo icon.
                     switch (p.RelativePath.GetExtension()?.ToLower())
                     {
                         case ".jpg":
                         case ".png":
                         case ".heic":
                         case ".gif":
                             dataFile.ThumbnailImage = defaultImage;
                             break;
                         case ".mp4":
                         case ".mov":
                             dataFile.ThumbnailImage = videoImage;
                             break;
                         default:
                             dataFile.ThumbnailImage = defaultImage;
                             break;
                     }
                     dataFile.ItemType = DataCategory.LineAttachment;
                     list.Add(dataFile);
                 });

            }
            return list.OfType<DataItemBase>().ToList();
        }

        /// <summary>
        /// 查询whatsapp
        /// </summary>
        /// <returns></returns>
        private List<DataItemBase> QueryWhatsApp()
        {
            // Same mapping as QueryLine, except that message times are converted to DateTime. The
            // chat's time is updated for each kept message, so it ends with the last one's time.
            var dataChats = new List<DataChat>();
            var dataBaseDal = new WhatsAppDBDAL();
            dataBaseDal.InitNormalDataBase(_dbPath);
            dataBaseDal.QueryDataBaseDelData();
            var datas = dataBaseDal.WAChatItemList;
            if (datas != null)
            {
                foreach (var item in datas)
                {
                    var dataChat = new DataChat(DataCategory.WhatsApp)
                    {
                        OriginalData = item,
                        IsDeleted = item.IsDeleted,
                        Title = item.ContactNames,
                        Descrition = item.LastMsgText
                    };

                    foreach (var mm in item.MsgModelList)
                    {
                        if (mm.MsgText.IsNullOrEmpty())
                        {
                            continue;
                        }

                        var dd = new DataChat(DataCategory.WhatsApp)
                        {
                            OriginalData = mm,
                            Parent = dataChat,
                            MsgText = mm.MsgText,
                            IsDeleted = mm.IsDeleted,
                            ChatDateTime = mm.MsgDate.ConvertDateTimeAuto()
                        };
                        dataChat.Child.Add(dd);
                        dataChat.ChatDateTime = dd.ChatDateTime;
                        dataChat.ChatTimeString = dd.ChatDateString;
                    }

                    if (dataChat.Child.Count > 0)
                    {
                        dataChats.Add(dataChat);
                    }
                }
            }

            return dataChats.OfType<DataItemBase>().ToList();
        }

        /// <summary>
        /// 查询whatsapp附件
        /// </summary>
        /// <returns></returns>
        private List<DataItemBase> QueryWhatsAppAttachment()
        {
            // Same flow as QueryLineAttachment, but the listing starts at the media folder and
            // every file in the parsed tree is collected through the GetFiles overload without a
            // path filter.
            var defaultImage = ResourceManager.GetImageSourceValue("IMG_Chat_Attachment_Photo");
            var videoImage = ResourceManager.GetImageSourceValue("IMG_Chat_Attachment_Video");

            var list = new List<DataFileBase>();
            var results = GetAndroidDeviceFiles(_deviceNumber, "/sdcard/whatsapp/media").Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            Queue<string> qlines = new Queue<string>();
            results.ToList().ForEach(p => { qlines.Enqueue(p); });

            var root = AnalysisFiles(qlines);
            if (root != null)
            {
                var attachmentFiles = new List<AndroidAttachmentFile>();
                attachmentFiles.AddRange(root.GetFiles());
                defaultImage = ResourceManager.GetImageSourceValue("IMG_Chat_Attachment_Photo");

                attachmentFiles.ForEach(p =>
                 {
                     var dataFile = new DataFileBase
                     {
                         OriginalData = p.RelativePath,
                         FileName = p.FileName
                     };
                     switch (p.RelativePath.GetExtension()?.ToLower())
                     {
                         case ".jpg":
                         case ".png":
                         case ".heic":
                         case ".gif":
                             dataFile.ThumbnailImage = defaultImage;
                             break;
                         case ".mp4":
                         case ".mov":
                             dataFile.ThumbnailImage = videoImage;
                             break;
                         default:
                             dataFile.ThumbnailImage = defaultImage;
                             break;
                     }

                     dataFile.ItemType = DataCategory.WhatsAppAttachment;
                     list.Add(dataFile);
                 });
            }
            return list.OfType<DataItemBase>().ToList();
        }

        /// <summary>
        /// 查询apk
        /// </summary>
        /// <returns></returns>
        private List<DataItemBase> QueryAPK()
        {
            // APKs with zero size are logged and skipped. Unlike documents and photos, the icon is
            // assigned here directly, not through the main thread.
            var dataApks = new List<DataApk>();
            foreach (var doc in _device.Apk)
            {
                if (doc.DFileSize == 0)
                {
                    Trace.TraceInformation($"apk size of <{doc.DName}> is zero");
                    continue;
                }

                var model = new DataApk
                {
                    FileName = doc.DName,
                    PackageName = doc.DPackageName,
                    FilePath = doc.DFilePath,
                    FileSize = doc.DFileSize,
                    VersionString = doc.DVersion,
                    ThumbnailImage = ResourceManager.GetImageSourceValue("IMG_Data_FileType_APK"),
                    CreateTime = doc.DCreateTime.ConvertDateTimeAuto(),
                    OriginalData = doc
                };
                dataApks.Add(model);
            }

            return dataApks.OfType<DataItemBase>().ToList();

        }

        /// <summary>
        /// 删除apk
        /// </summary>
        /// <returns></returns>
        private bool DeleteAPK(List<DataItemBase> dataItemBases)
        {
            // APKs are deleted as files by FilePath through the document endpoint, not by package
            // name.
            try
            {
                var ip = AndroidDeviceTool.Instance.GetDeviceFromSerialNumber(_deviceNumber)?.IP;
                var httpDocuments = new List<HttpDocumentModel>();
                var httpDocument = new HttpDocument(ip);

                dataItemBases.ForEach(i =>
                {
                    var model = new HttpDocumentModel();
                    var data = (DataApk)i;
                    model.filePath = data.FilePath;
                    httpDocuments.Add(model);
                });
                httpDocument.Delete(httpDocuments);
                return true;
            }
            catch (Exception e)
            {
                Trace.TraceError("Delete Apk Error:" + e.Message);
                return false;
            }
        }

        /// <summary>
        /// 查询app
        /// </summary>
        /// <returns></returns>
        private List<DataItemBase> QueryAPP()
        {
            // Every app is kept, with no size or delete filtering. The generic app icon is a
            // placeholder; ThumbnailUrl with IsCanLoadThumbnail true and IsLoadingThumbnail false
            // leaves the real icon to be fetched later.
            var dataApps = new List<DataApp>();
            foreach (var model in _device.App)
            {
                var dataApp = new DataApp
                {
                    FileName = model.AName,
                    AppName = model.AName,
                    PackageName = model.APackageName,
                    FileSize = model.ASize,
                    VersionString = model.AVersion,
                    ThumbnailImage = ResourceManager.GetImageSourceValue("IMG_Data_FileType_APP"),
                    ThumbnailUrl = model.AThumbnailUrl,
                    OriginalData = model,
                    IsCanLoadThumbnail = true,
                    IsLoadingThumbnail = false
                };
                dataApps.Add(dataApp);
            }

            return dataApps.OfType<DataItemBase>().ToList();
        }

        /// <summary>
        /// 删除app
        /// </summary>
        /// <param name="dataItemBases"></param>
        /// <returns></returns>
        private bool DeleteAPP(List<DataItemBase> dataItemBases)
        {
            // Uninstalls each app with `adb -s <serial> uninstall "<package>"` through ExecuteCmd.
            // The `return` statements inside the lambda only end the current item. Any rejected or
            // failed item sets the result to false while the others are still processed: packages
            // "a.b" and "c d" uninstall "a.b", reject "c d", and return false.
            bool suscess;
            try
            {
                suscess = true;

                dataItemBases.ForEach(i =>
                {
                    var packageName = ((DataApp)i).PackageName;
                    if (!IsSafeCmdArgument(_deviceNumber) || !IsSafeCmdArgument(packageName))
                    {
                        suscess = false;
                        return;
                    }
                    var result = ExecuteCmd(string.Concat($"adb -s {_deviceNumber} uninstall \"{packageName}\""));
                    Trace.TraceInformation(result);
                    // ExecuteCmd returns standard output and standard error joined together, so
                    // "Success" appearing in either stream counts as a successful uninstall.
                    if (result.Contains("Success"))
                    {
                        return;
                    }
                    suscess = false;
                });
                return suscess;
            }
            catch (Exception e)
            {
                Trace.TraceError("Delete App Error:" + e.Message);
                return false;
            }
        }

        /// <summary>
        /// 查询文档
        /// </summary>
        /// <returns></returns>
        private List<DataItemBase> QueryBooks()
        {
            // Books use the same zero-size filter and main-thread icon lookup as documents, and
            // record BookType from the file name for the view.
            var dataBooks = new List<DataBooks>();
            foreach (var doc in _device.Book)
            {
                if (doc.DFileSize == 0)
                {
                    Trace.TraceInformation($"book size of <{doc.DName}> is zero");
                    continue;
                }

                var document = new DataBooks
                {
                    FileName = doc.DName,
                    FilePath = doc.DFilePath,
                    CreateTime = doc.DCreateTime.ConvertDateTimeAuto(),
                    FileSize = doc.DFileSize,
                    OriginalData = doc,
                    BookType = DataBooks.GetBookType(doc.DName)
                };

                FunctionInvoke.InvokeByMainThread(() =>
                {
                    document.ThumbnailImage = MatchSource(doc.DName);
                });
                dataBooks.Add(document);
            }

            return dataBooks.OfType<DataItemBase>().ToList();
        }

        /// <summary>
        /// 删除文档
        /// </summary>
        /// <param name="dataItemBases"></param>
        /// <returns></returns>
        private bool DeleteBooks(List<DataItemBase> dataItemBases)
        {
            // Books are deleted by FilePath through the document endpoint, the same way as
            // documents.
            try
            {
                var ip = AndroidDeviceTool.Instance.GetDeviceFromSerialNumber(_deviceNumber)?.IP;
                var httpDocuments = new List<HttpDocumentModel>();
                var httpDocument = new HttpDocument(ip);

                dataItemBases.ForEach(i =>
                {
                    var model = new HttpDocumentModel();
                    var data = (DataBooks)i;
                    model.filePath = data.FilePath;
                    httpDocuments.Add(model);
                });
                httpDocument.Delete(httpDocuments);
                return true;
            }
            catch (Exception e)
            {
                Trace.TraceError("Delete Books Error:" + e.Message);
                return false;
            }
        }

        /// <summary>
        /// 查询压缩文件
        /// </summary>
        /// <returns></returns>
        private List<DataItemBase> QueryZip()
        {
            // Zero-size archives are logged and skipped. No thumbnail is set here, and FilePath is
            // kept for DeleteZip.
            var dataZips = new List<DataZip>();
            foreach (var doc in _device.Zipped)
            {
                if (doc.DFileSize == 0)
                {
                    Trace.TraceInformation($"zip size of <{doc.DName}> is zero");
                    continue;
                }

                var document = new DataZip
                {
                    FileName = doc.DName,
                    FileSize = doc.DFileSize,
                    FilePath = doc.DFilePath,

                    CreateTime = doc.DCreateTime.ConvertDateTimeAuto(),
                    OriginalData = doc
                };
                dataZips.Add(document);
            }
            return dataZips.OfType<DataItemBase>().ToList();
        }

        /// <summary>
        /// 删除压缩文件
        /// </summary>
        /// <param name="dataItemBases"></param>
        /// <returns></returns>
        private bool DeleteZip(List<DataItemBase> dataItemBases)
        {
            // Archives are deleted by FilePath through the document endpoint.
            try
            {
                var ip = AndroidDeviceTool.Instance.GetDeviceFromSerialNumber(_deviceNumber)?.IP;
                var httpDocuments = new List<HttpDocumentModel>();
                var httpDocument = new HttpDocument(ip);

                dataItemBases.ForEach(i =>
                {
                    var model = new HttpDocumentModel();
                    var data = (DataZip)i;
                    model.filePath = data.FilePath;
                    httpDocuments.Add(model);
                });
                httpDocument.Delete(httpDocuments);
                return true;
            }
            catch (Exception e)
            {
                Trace.TraceError("Delete Zip Error:" + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Runs `adb -s &lt;serial&gt; shell ls -R &lt;path&gt;` through cmd.exe and returns the
        /// raw standard output. A serial that fails IsSafeCmdArgument returns "" without starting a
        /// process. The path is inserted as given; both callers pass fixed strings.
        /// </summary>
        private string GetAndroidDeviceFiles(string deviceNumber, string path)
        {
            if (!IsSafeCmdArgument(deviceNumber))
            {
                return "";
            }
            var cmd = $"cmd /c adb -s {deviceNumber} shell ls -R {path}";
            var process = new Process
            {
                StartInfo =
                {
                    CreateNoWindow = true,
                    FileName = "cmd.exe",
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    Arguments = cmd,
                    WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory // 关键,执行相对路径
                }
            };
            process.Start();
            // Reads all output before waiting, so the child cannot block on a full output pipe.
            // WaitForExit(5000) then waits at most five seconds for the process to end.
            var result = process.StandardOutput.ReadToEnd();
            process.WaitForExit(5000);
            process.Close();
            return result;
        }

        /// <summary>
        /// Accepts only a non-empty string made of ASCII letters, digits, '.', '_', ':' and '-'.
        /// "emulator-5554" passes, while "a b" or "x&amp;y" fail, so spaces, quotes and shell
        /// operators cannot reach the command lines built from these values.
        /// </summary>
        private static bool IsSafeCmdArgument(string value)
        {
            return !string.IsNullOrEmpty(value) && Regex.IsMatch(value, @"^[A-Za-z0-9._:\-]+$");
        }

        /// <summary>
        /// Parses `ls -R` output into a tree. The first line is the root header. Later lines
        /// starting with "/" are directory headers and make that directory current; every other
        /// line is an entry added under the current directory. For "/r:", "b", "c.jpg", "/r/b:",
        /// "d.png", the root /r gets children /r/b and /r/c.jpg, and d.png goes under the node
        /// found or created for /r/b.
        /// </summary>
        private AndroidAttachmentFile AnalysisFiles(Queue<string> lines)
        {
            if (lines == null || lines.Count == 0)
            {
                return null;
            }
            // Removes every colon from the header, not only the trailing one. The root's name is
            // the last path segment: "/r/files:" gives "files".
            var fontLine = lines.Dequeue().Replace(":", "").Replace("\r", "");
            var root = new AndroidAttachmentFile
            {
                IsDirectory = true,
                RelativePath = fontLine,
                FileName = fontLine.Split(new char[] { '/' }).Last()
            };
            var lastParent = root;
            while (lines.Count > 0)
            {
                var line = lines.Dequeue().Replace("\r", "");
                if (string.IsNullOrEmpty(line))
                {
                    continue;
                }


                if (line.StartsWith("/"))
                {
                    // Looks for an existing node for this header, such as the entry added when its
                    // parent was listed. The parent path is the header with its last segment cut
                    // off: "/r/b" gives "/r". When no parent node is found, including the empty
                    // string from a top-level "/x", the root is used.
                    line = line.Replace(":", "");
                    lastParent = root.GetDirectory(line);
                    var index = line.LastIndexOf("/");
                    var datas = line.Remove(index, line.Length - index);
                    var lastParent2 = root.GetDirectory(datas);
                    if (lastParent2 == null)
                    {
                        lastParent2 = root;
                    }
                    // If no node exists yet, one is created under the parent found above. An
                    // existing node found by GetDirectory is marked as a directory instead.
                    if (lastParent == null)
                    {
                        lastParent = new AndroidAttachmentFile()
                        {
                            Parent = lastParent2,
                            RelativePath = line,
                            FileName = line.Split(new char[] { '/' }).Last()
                        };
                        lastParent2.Child.Add(lastParent);
                    }
                    else
                    {
                        lastParent.IsDirectory = true;
                    }
                }
                else
                {

                    // A plain entry's path joins the current directory's path and the name with
                    // "/", so "d.png" under "/r/b" becomes "/r/b/d.png".
                    var child = new AndroidAttachmentFile
                    {
                        Parent = lastParent,
                        RelativePath = lastParent.RelativePath + "/" + line,
                        FileName = line
                    };
                    lastParent.Child.Add(child);
                }
            }

            return root;
        }

        /// <summary>
        /// Starts cmd.exe with redirected input, output and error, types the given command line
        /// into it, and returns everything the command wrote to either stream. The command is run
        /// exactly as passed; DeleteAPP checks its arguments with IsSafeCmdArgument before calling.
        /// </summary>
        public string ExecuteCmd(string cmd)
        {
            var process = new Process
            {
                StartInfo =
                {
                    FileName = "cmd.exe",
                    UseShellExecute = false,
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    CreateNoWindow = true,
                    WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory // 关键,执行相对路径
                }
            };
            process.Start();
            // "&exit" makes the shell exit after the command, so its output streams close and
            // ReadToEnd can finish. Setting AutoFlush to true flushes the line that WriteLine
            // buffered.
            process.StandardInput.WriteLine(cmd + "&exit");
            process.StandardInput.AutoFlush = true;
            // Standard error is drained in the background while standard output is read, and the
            // two are returned joined. Callers that search the text therefore see both streams.
            var errTask = process.StandardError.ReadToEndAsync();
            var outputStr = process.StandardOutput.ReadToEnd();
            Trace.TraceInformation(outputStr);
            // Waits for the background stderr read, which ends when the process closes the stream.
            var errorStr = errTask.Result;
            if (!string.IsNullOrEmpty(errorStr))
            {
                Trace.TraceInformation(errorStr);
            }
            process.WaitForExit();
            process.Close();
            return outputStr + errorStr;
        }

        /// <summary>
        /// 查询文件
        /// </summary>
        /// <returns></returns>
        public void FQuery(DataItemBase parent, string path)
        {
            // Lists one device folder over HTTP and appends the entries to parent.Child, folders
            // first. A missing IP or a null response returns without changes. Children already on
            // the parent are left in place.
            if (!GetDeviceIP(out string ip))
            {
                return;
            }
            var device = new HttpFiles(ip).Query(path);
            if (device == null)
            {
                return;
            }
            var fs = new List<DataFiles>();
            foreach (var df in device.Files)
            {
                var item = new DataFiles()
                {
                    FileName = df.FName,
                    FileSize = df.FSize,
                    CreateTime = df.FDateTime.ConvertDateTimeAuto(),
                    ThumbnailUrl = df.FThumbnailUrl,
                    IsFolder = df.FFormat == 0,
                    Path = df.FPath,
                    ParentPath = df.FParentName,
                    DownloadUrl = df.FDownloadUrl,
                    MimeType = df.FMimeType,
                    IsShowFileName = true,
                    OriginalData = df,
                    Parent = parent
                };
                if (!item.IsFolder)
                {
                    // Files show their extension without the dot, in upper case: "photo.jpg" gives
                    // "JPG". Folders show the localized folder label instead.
                    item.FileFormat = df.FName.TryGetExtension().Replace(".", "").ToUpper();
                }
                else
                {
                    item.FileFormat = ResourceManager.GetResourceValue("DM_FileManage_ItemType_Folder");
                }

                fs.Add(item);
            }
            // OrderByDescending on a bool puts true first, so folders come before files, and the
            // order within each group stays as the device returned it.
            parent.Child.AddRange(fs.OrderByDescending(p => p.IsFolder));
        }

        /// <summary>
        /// 文件删除
        /// </summary>
        /// <param name="files"></param>
        /// <returns></returns>
        private bool FDelete(List<DataFiles> files)
        {
            // Returns false for a null or empty list, or when no IP is found. Otherwise it sends
            // every Path in one Delete and returns true without checking the response.
            if (files == null || files.Count == 0)
            {
                return false;
            }
            if (!GetDeviceIP(out string ip))
            {
                return false;
            }
            var paths = new List<string>();
            foreach (var f in files)
            {
                paths.Add(f.Path);
            }
            new HttpFiles(ip).Delete(paths);
            return true;
        }

        /// <summary>
        /// 重命名
        /// </summary>
        /// <param name="file"></param>
        /// <param name="newName"></param>
        /// <returns></returns>
        public bool FRename(DataFiles file, string newName)
        {
            if (file == null || string.IsNullOrEmpty(newName))
            {
                return false;
            }
            if (!GetDeviceIP(out string ip))
            {
                return false;
            }
            // The new path is ParentPath, "/" and the new name: ParentPath "/sdcard/Download" and
            // "b.txt" give "/sdcard/Download/b.txt". True only when the call returns exactly
            // "0000".
            return new HttpFiles(ip).RenameFileOrFolder(file.Path, file.ParentPath + "/" + newName) == "0000";
        }

        /// <summary>
        /// 创建文件夹
        /// </summary>
        /// <param name="parentPath"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool FCreateFolder(string parentPath, string name)
        {
            if (!GetDeviceIP(out string ip))
            {
                return false;
            }
            // Success means the device returned a non-null response. An empty name is passed
            // through unchanged.
            return new HttpFiles(ip).CreateFolder(parentPath, name) != null;
        }

        /// <summary>
        ///导入到设备
        /// </summary>
        /// <param name="parentPath"></param>
        /// <param name="localPaths"></param>
        /// <returns></returns>
        public List<string> FImportToDevice(string parentPath, List<string> localPaths)
        {
            // An empty or null list, or a missing IP, returns an empty list before any upload.
            // Otherwise each local path is imported in order into parentPath with a separate
            // ImportDocument call.
            if (localPaths == null || localPaths.Count == 0)
            {
                return new List<string>();
            }
            if (!GetDeviceIP(out string ip))
            {
                return new List<string>();
            }
            var result = new List<string>();
            var httpFile = new HttpFiles(ip);
            foreach (var l in localPaths)
            {
                httpFile.ImportDocument(l, parentPath);
            }
            return result;
        }

        /// <summary>
        /// 获取设备ip
        /// </summary>
        /// <param name="ip"></param>
        /// <returns></returns>
        private bool GetDeviceIP(out string ip)
        {
            // Used by the file methods to stop early when the device has no IP. The category
            // delete methods instead build their HTTP clients with whatever IP the lookup returns,
            // even null.
            ip = AndroidDeviceTool.Instance.GetDeviceFromSerialNumber(_deviceNumber)?.IP;
            return !string.IsNullOrEmpty(ip);
        }

    }
}
