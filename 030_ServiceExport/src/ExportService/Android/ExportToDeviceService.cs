/*
 * Sends exported data to a connected Android device in two stages: files first, then structured
 * records. OnStartExport maps each incoming category through ExportCategories. Items in file
 * categories become UploadFileModel entries. Contacts, messages, calendars and call logs are
 * converted, written to the cache as protobuf files and uploaded through HttpRestore. Files from a
 * PC go straight to the device over HTTP. Files from an Apple or Android source are first
 * downloaded into a temporary cache folder per category, then each folder is packed with bsdtar,
 * pushed with adb, unpacked on the device and the media is rescanned. Overall progress is split
 * into a download share (0.4 on that path), a records share (0.2 when records exist) and the rest
 * for pushing files. Counters such as utype, currentFileIndex and exportedDir are shared between
 * the command runner and the output parser. Every loop checks CheckThread/IsSkip, and
 * OnCurretnThreadSkiped kills whichever command is running.
 */
using Google.Protobuf;
using Core.AndroidSupport.Communicate;
using Core.AndroidSupport.Communicate.Restore;
using Core.Downloader.Business;
using Project.Enums.Data;
using GarviVo.Parsers.iTunesDB;
using DorlaNo.Parsers.Photo;
using Service.Android.Device;
using Service.Apple;
using Service.Export.Enums;
using Service.Export.ExportService.Android.DataConvert;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Utilities.AppTool;
using Utilities.CorrectString;
using Utilities.Extensions;
using Utilities.FileOperation;
using Utilities.UnitConversion;
using Utilities.ThreadOperation;
using IMBContact = SELLEVEXContact;

namespace Service.Export.ExportService.Android
{
    /// <summary>
    /// export to connected device
    /// </summary>
    public class ExportToDeviceService : ExportBase
    {
        #region declare fields

        /// <summary>
        /// The categories the pages hand their data under, by the names this exporter sorts them by.
        /// </summary>
        static readonly Dictionary<DataCategory, DataCategory> ExportCategories = new Dictionary<DataCategory, DataCategory>()
        {
            {DataCategory.Contact, DataCategory.ART_ADDRESS },
            {DataCategory.Message, DataCategory.ART_CHAT },
            {DataCategory.Calendar, DataCategory.ART_CALENDAR },
            {DataCategory.CallLog, DataCategory.ART_CALLLOG },
            {DataCategory.Photo, DataCategory.ART_PHOTO },
            {DataCategory.Photos, DataCategory.fileCamera },
            {DataCategory.Video, DataCategory.fileMovie },
            {DataCategory.Music, DataCategory.fileMusic },
            {DataCategory.Ringtone, DataCategory.ART_RINGTONE },
            {DataCategory.Books, DataCategory.ART_BOOK },
            {DataCategory.Book, DataCategory.ART_BOOK },
            {DataCategory.Document, DataCategory.fileDocument },
            {DataCategory.App, DataCategory.fileAPK },
            {DataCategory.Apk, DataCategory.fileAPK },
            {DataCategory.LocalPhoto, DataCategory.fileCamera },
            {DataCategory.Zip, DataCategory.fileCompressed },
            {DataCategory.ZIP, DataCategory.fileCompressed },
            {DataCategory.CompressedFolder, DataCategory.fileCompressed },
            {DataCategory.Doc, DataCategory.fileDocument },
            {DataCategory.Media, DataCategory.fileMusic },
            {DataCategory.OtherCategory, DataCategory.fileMusic },
            {DataCategory.SIMContact, DataCategory.ART_ADDRESS },
            {DataCategory.Calender, DataCategory.ART_CALENDAR },
            {DataCategory.CallLogs, DataCategory.ART_CALLLOG },
            {DataCategory.Call_Log, DataCategory.ART_CALLLOG },
            {DataCategory.Podcast, DataCategory.ART_AUDIO },
            {DataCategory.Audiobook, DataCategory.ART_AUDIO },
            {DataCategory.TVShow, DataCategory.ART_VIDEO },
            {DataCategory.Files, DataCategory.fileDownload },
        };

        /// <summary>
        /// Accepted extensions for each exporter category, without dots. GetFileType matches a
        /// file's extension against these lists by substring. GetSelectFileFilter turns them into a
        /// file-dialog filter.
        /// </summary>
        static Dictionary<DataCategory, List<String>> SupportFiles = new Dictionary<DataCategory, List<string>>()
        {
            {DataCategory.fileAPK, new List<String>(){"apk"} },
            {DataCategory.fileIPA, new List<String>(){"apk"} },

            {DataCategory.ART_ADDRESS, new List<String>(){"vcf"} },

            {DataCategory.fileCompressed, new List<String>(){"zip"} },

            {DataCategory.fileDocument, new List<String>(){"doc","docx","xls","xlsx","ppt","pptx","txt"} },

            {DataCategory.ART_BOOK, new List<String>(){"pdf","pdfx","epub","epubx"} },

            {DataCategory.fileMusic, new List<String>(){"mp3","m4a","wma","wav","mdi","flac","amr","ogg","ac3","ape","aac","mka"} },
            {DataCategory.fileRingtone, new List<String>(){"mp3","m4a","wma","wav","mdi","flac","amr","ogg","ac3","ape","aac","mka"} },

            {DataCategory.fileCamera, new List<String>(){"png","jpg","jpeg","gif","bmp"} },

            {DataCategory.fileMovie, new List<String>(){"mp4","m4v","mov","wmv","rmvb","mkv","avi","flv","3gp","mpg","webm"} },

        };

        /// <summary>
        /// Device folder used by GetSavePath when no parent path was given; the file name is
        /// appended after a "/".
        /// </summary>
        public string SelectedAlbumPath { get; set; }

        /// <summary>
        /// Share of overall progress kept for the record upload in UploadInfo. OnStartExport sets
        /// it to 0.2 when any records exist, otherwise 0, before any upload starts.
        /// </summary>
        private double otherDataProgressProportion = 0;
        /// <summary>
        /// Share of overall progress for the download-to-PC stage. UploadFiles sets it to 0.4 for
        /// Apple and Android sources; on every other path it stays 0.
        /// </summary>
        private double downloadProgressProportion = 0;

        /// <summary>
        /// Set only by the third constructor. When non-empty, GetSavePath places files under this
        /// device folder instead of the default layout.
        /// </summary>
        private string _parentPathInDevice;

        /// <summary>
        /// Serial of the source device. DownloadFromApple and DownloadFromAndroid read it; only the
        /// second constructor sets it.
        /// </summary>
        private string _sourceNumber;

        /// <summary>
        /// Temporary folder created by DownloadFileV2 and deleted at the end of OnStartExport. It
        /// stays null when the download path is not taken.
        /// </summary>
        string downloadCachePath;

        /// <summary>
        /// Chooses how CreateExportFile reads each item and which upload path UploadFiles uses.
        /// </summary>
        EExportType _exportType;

        /// <summary>
        /// Optional callback, given the target device serial. UploadInfo stops only when it returns
        /// false; if no callback is set the result is null and the upload goes ahead.
        /// </summary>
        public Func<string, Boolean> RequestDevicePermission;

        #endregion


        #region constructor

        /// <summary>
        /// Stores the target device, the data and the export type. _sourceNumber and
        /// _parentPathInDevice stay null.
        /// </summary>
        public ExportToDeviceService(string deviceNumber, Dictionary<DataCategory, List<Object>> data, EExportType exportType)
        {
            _deviceNumber = deviceNumber;
            _exportData = data;
            _exportType = exportType;
        }

        /// <summary>
        /// Also stores the source device serial, which the download stage needs to read files from
        /// an Apple or Android source.
        /// </summary>
        public ExportToDeviceService(string sourceNumber, string deviceNumber, Dictionary<DataCategory, List<Object>> data, EExportType exportType)
        {
            _sourceNumber = sourceNumber;
            _deviceNumber = deviceNumber;
            _exportData = data;
            _exportType = exportType;
        }

        /// <summary>
        /// Fixes the type to PCToAndroid and records the device folder that GetSavePath puts files
        /// under.
        /// </summary>
        public ExportToDeviceService(string deviceNumber, Dictionary<DataCategory, List<Object>> data, string parentPathInDevice)
        {
            _deviceNumber = deviceNumber;
            _exportData = data;
            _exportType = EExportType.PCToAndroid;
            _parentPathInDevice = parentPathInDevice;
        }
        #endregion

        #region public methods

        /// <summary>
        /// Sorts the page data into file uploads and structured records, uploads the files, then
        /// the records, and finally deletes the download cache. The order matters for progress:
        /// files fill the range up to (1 - records share) and records use their reserved share.
        /// </summary>
        protected override void OnStartExport()
        {
            // Holds one converted list per exporter category of structured data. UploadInfo later
            // casts each value back to List<object>.
            Dictionary<DataCategory, Object> restoreInfo = new Dictionary<DataCategory, object>();

            var uploadFiles = new List<UploadFileModel>();

            // Builds a single log line that lists every category handled in this run.
            var sb=new StringBuilder();
            sb.Append($"to device type: {_exportType}, category: ");

            foreach (var pagePair in _exportData)
            {
                // Translates a page category into the exporter's own category; keys with no
                // mapping pass through unchanged. For example, Photos becomes fileCamera, while
                // fileMusic stays fileMusic.
                var dataPair = new KeyValuePair<DataCategory, List<Object>>(ExportCategories.TryGetValue(pagePair.Key, out var name) ? name : pagePair.Key, pagePair.Value);
                sb.Append($"{dataPair.Key}, ");
                switch (dataPair.Key)
                {
                    case DataCategory.fileCamera:
                    case DataCategory.fileMusic:
                    case DataCategory.fileMovie:
                    case DataCategory.fileDocument:
                    case DataCategory.fileBook:
                    case DataCategory.fileAPK:
                    case DataCategory.ART_BOOK:
                    case DataCategory.fileCompressed:
                    case DataCategory.fileRingtone:
                    case DataCategory.ART_PHOTO:
                    case DataCategory.ART_RINGTONE:
                    case DataCategory.fileDownload:
                    case DataCategory.fileIPA:
                    case DataCategory.ART_AUDIO:
                    case DataCategory.ART_VIDEO:
                    case DataCategory.ART_VOICEMEMO:
                        // Each item becomes an UploadFileModel. Items that CreateExportFile
                        // rejects come back null and are dropped.
                        uploadFiles.AddRange(CreateExportFiles(dataPair));
                        break;

                    // WhatsApp attachments are accepted without error but are not transferred.
                    case DataCategory.fileWhatsAppAttachment:
                        break;

                    case DataCategory.ART_ADDRESS:
                    case DataCategory.fileVCard:
                    case DataCategory.ART_CALENDAR:
                    case DataCategory.ART_CALLLOG:
                    case DataCategory.ART_CHAT:
                        {
                            // Every key that reaches this block has a matching converter below, so
                            // convert is set before it is used.
                            ConvertBase convert = null;
                            switch (dataPair.Key)
                            {
                                case DataCategory.ART_CHAT:
                                    convert = new ConvertChat();
                                    break;
                                case DataCategory.ART_CALENDAR:
                                    convert=new ConvertCalendar();
                                    break;
                                case DataCategory.ART_ADDRESS:
                                case DataCategory.fileVCard:
                                    convert = new ConvertContact();
                                    break;
                                case DataCategory.ART_CALLLOG:
                                    convert=new ConvertCallLog();
                                    break;
                            }
                            // Dictionary.Add throws on a repeated key. Two page categories that
                            // map to the same exporter category here, such as Contact and
                            // SIMContact (both ART_ADDRESS), cannot both be present in one run.
                            restoreInfo.Add(dataPair.Key, convert.ConvertToExportToDeviceModel(dataPair.Value));
                            break;
                        }

                    default:
                        // Categories with no handling are logged and skipped; the rest of the
                        // export continues.
                        WriteError($"{dataPair.Key} is not support to analysis while transfer");
                        break;
                }
            }

            WriteInfo(sb.ToString());

            // Reserves 20% of the progress bar for records only when there are any. With no
            // records, files use the full range.
            otherDataProgressProportion = restoreInfo.Count == 0 ? 0 : 0.2;
            UploadFiles(uploadFiles);
            
            // Marks the end of the file share, for example 80 when records follow, or 100 when
            // there are none.
            OnExportProgressChangedEvent((1.0 - otherDataProgressProportion) * 100);
            UploadInfo(restoreInfo);

            DirectoryTool.DeleteFolder(downloadCachePath);
        }

        /// <summary>
        /// Builds one model per item of a category, keeping only non-null results from
        /// CreateExportFile.
        /// </summary>
        private List<UploadFileModel> CreateExportFiles(KeyValuePair<DataCategory, List<Object>> data)
        {
            var models = new List<UploadFileModel>();

            foreach (Object obj in data.Value)
            {
                var model = CreateExportFile(data.Key, obj);
                if (model != null)
                {
                    models.Add(model);
                }
            }

            return models;
        }

        /// <summary>
        /// Fills an UploadFileModel according to the item's runtime type and the export type. It
        /// returns null, after a warning or a recorded result, when the type is not supported or a
        /// local file is missing.
        /// </summary>
        private UploadFileModel CreateExportFile(DataCategory category, Object data)
        {
            UploadFileModel model = new UploadFileModel();
            model.Category = category;
            model.Data = data;

            // Apple sources support only Track and NewPhoto items; any other type is logged and
            // skipped.
            if (_exportType == EExportType.AppleToAndroid)
            {
                if (data is Track)
                {
                    var track = data as Track;
                    switch (track.MediaType)
                    {
                        case MediaType.Podcast:
                        case MediaType.CompleteTVShow:
                        case MediaType.Movie:
                        case MediaType.MusicVideo:
                        case MediaType.VoiceMemo:
                        case MediaType.Audiobook:
                            // For these media types the track extension is appended to the cleaned
                            // title; every other type, such as music, uses the cleaned title
                            // alone.
                            model.FileName = CorrectStringTool.CorrectFileName(track.Title) + track.Extension;
                            break;
                        default:
                            model.FileName = CorrectStringTool.CorrectFileName(track.Title);
                            break;
                    }

                    // The same device path serves as both download and phone path.
                    // DownloadFromApple copies from PhonePath.
                    model.DownloadUrl = track.FilePath;
                    model.PhonePath = track.FilePath;
                    //only needed for books
                    if (category == DataCategory.ART_BOOK)
                    {
                        // Books take their size from BookSize, which DownloadFromApple passes to
                        // ExportBook.
                        model.FileSize = track.BookSize;
                    }
                    else
                    {
                        model.FileSize = track.FileSize.ByteCount;
                    }
                }
                else if (data is NewPhoto)
                {
                    NewPhoto photo = data as NewPhoto;
                    model.FileName = CorrectStringTool.CorrectFileName(photo.FileName);
                    model.DownloadUrl = photo.FilePath;
                    model.PhonePath = photo.FilePath;
                    model.FileSize = photo.FileSize;

                    // The thumbnail paths are fallbacks that DownloadFromApple tries in order if
                    // copying the main path produced no file.
                    model.DownloadUrls.Add(photo.ThumFilePath);
                    model.DownloadUrls.Add(photo.ThumbnailImageDirectory);
                }
                else
                {
                    WriteWarning($"apple data type<{data.GetType().Name}> is not support to transfer");
                    return null;
                }
            }
            else if (data is IMBMedia media)
            {
                model.FileName = ToLocalFileName(media.MName);
                model.DownloadUrl = media.MDownloadUrl;
                model.PhonePath = media.MUrl;
                model.FileSize = media.MSize;
            }
            else if (data is IMBDocument document)
            {
                model.FileName = ToLocalFileName(document.DName);
                model.DownloadUrl = document.DDownloadUrl;
                model.PhonePath = document.DUrl;
                model.FileSize = document.DFileSize;
            }
            else if (data is IMBApp app)
            {
                // ".apk" is appended before cleaning so the saved package keeps its extension.
                model.FileName = ToLocalFileName(app.AName + ".apk");
                model.DownloadUrl = app.ADownloadUrl;
                model.PhonePath = app.AUrl;
                model.FileSize = app.ASize;
            }
            else if (data is IMBAlbum album)
            {
                // An album model carries no Data itself. Each child holds its own photo as Data,
                // so results are recorded per photo and UploadFiles counts the children, not the
                // album.
                model.Data = null;
                model.AlbumName = ToLocalFileName(album.AName);
                model.IsAlbum = true;
                foreach (IMBAlbum.Types.Photo p in album.Photo)
                {
                    // Each child gets its own target path on the device, computed from the photo
                    // name and category.
                    model.Child.Add(new UploadFileModel()
                    {
                        Category = category,
                        FileName = ToLocalFileName(p.PName),
                        DownloadUrl = p.PDownloadUrl,
                        PhonePath = p.PUrl,
                        FileSize = p.PSize,
                        Data = p,
                        UploadSavePath = GetSavePath(p.PName, category),
                    });
                }
            }
            else
            {
                // For a PC export the item is a local file path string.
                if (_exportType == EExportType.PCToAndroid && data is String path)
                {
                    if (!File.Exists(path))
                    {
                        // A missing local file is recorded as a per-file result and left out of
                        // the upload.
                        ResultDataManager.Instance.Record(TransmissionType.File, EnumTransferResult.File_Dose_Not_Exists,
                            path);
                        return null;
                    }

                    // SavePath is the local source for the HTTP upload; UploadSavePath is where
                    // the file goes on the device.
                    model.FileName = Path.GetFileName(path);
                    model.UploadSavePath = GetSavePath(Path.GetFileName(path), category);
                    model.FileSize = new FileInfo(path).Length;
                    model.SavePath = path;
                }
                else
                {
                    WriteWarning($"data type<{data.GetType().Name}> is not support to transfer");
                    return null;
                }
            }

            return model;
        }

        /// <summary>
        /// Replaces every character that is not valid in a file name with '_', and turns a name
        /// made only of dots into "_". Null or empty input is returned unchanged. On Windows, for
        /// example, "a:b.jpg" becomes "a_b.jpg" and "..." becomes "_".
        /// </summary>
        private static string ToLocalFileName(string name)
        {
            if (string.IsNullOrEmpty(name)) return name;

            var invalid = Path.GetInvalidFileNameChars();
            var result = new string(name.Select(c => invalid.Contains(c) ? '_' : c).ToArray());
            return result.Trim('.').Length == 0 ? "_" : result;
        }

        /// <summary>
        /// Chooses the device target in this order: the parent path from the constructor, then
        /// SelectedAlbumPath, then a default folder under /storage/emulated/0/ with a category
        /// subfolder. For example, parent "/storage/emulated/0/Music" with "x.mp3" gives
        /// "Music/x.mp3". With no parent or album, category fileMusic gives
        /// "/storage/emulated/0/&lt;fixed folder&gt;/fileMusic/x.mp3".
        /// </summary>
        private string GetSavePath(string fileName, DataCategory category)
        {
            string dir = "DroidKit";
            // The subfolder is the enum name, except ART_PHOTO, which uses "Photos".
            string cate = category == DataCategory.ART_PHOTO ? "Photos" : category.ToString();

            // Removes only one leading dot, so ".a.jpg" becomes "a.jpg" and "..a" becomes ".a".
            if (!string.IsNullOrEmpty(fileName) && fileName.StartsWith(".")) fileName = fileName.Substring(1);

            string parentPath = _parentPathInDevice;
            if (!string.IsNullOrEmpty(parentPath))
            {
                if (!parentPath.EndsWith("/")) parentPath += "/";

                // Strips the external storage prefix from the trailing-slash form, leaving a path
                // relative to it; Replace removes every occurrence.
                parentPath = parentPath.Replace("/storage/emulated/0/", "");

                dir = parentPath + fileName;
            }
            else if (!String.IsNullOrEmpty(SelectedAlbumPath))
            {
                dir = SelectedAlbumPath + "/" + fileName;
            }
            else
            {
                dir = "/storage/emulated/0/" + dir + "/" + cate + "/" + fileName;
            }

            return dir;
        }

        #region upload restore data

        /// <summary>
        /// Writes each category of records into a protobuf IMBDevice file in the application cache
        /// and uploads it through HttpRestore. Successful uploads add their item count to the
        /// result totals.
        /// </summary>
        private void UploadInfo(Dictionary<DataCategory, Object> info)
        {
            if (info.Count == 0)
            {
                return;
            }

            // A missing callback gives null, which is not false, so the upload goes ahead.
            var canUpload = RequestDevicePermission?.Invoke(_deviceNumber);
            if(canUpload == false)
            {
                WriteWarning("request device permission return false");
                return;
            }

            CheckThread();
            if (IsSkip) return;

            string ip = AndroidDeviceTool.Instance.GetDeviceIpAddressBySerialNumber(_deviceNumber);
            // Kept in a field so OnCurretnThreadSkiped can tell it to stop.
            restore = new HttpRestore(ip, true);
            restore.UploadProgressEvent += Restore_UploadProgressEvent;

            var tempCachePath = ApplicationTool.GetApplicationCachePath();
            string tempItemPath = "";
            string infoFile = "";

            int itemCount = 0;

            // total and uploaded drive Restore_UploadProgressEvent: one unit per category.
            total = info.Count;
            foreach (var pair in info)
            {
                OnExportCategoryEvent(pair.Key);

                CheckThread();
                if (IsSkip) return;
                // Base timeout, multiplied below per started block of 100 items. For example, 250
                // messages give ceil(2.5) = 3, so s = 180000. With zero items the factor is 0, so
                // s becomes 0.
                int s = 60000;

                // A fresh message per category, so each file holds only that category's records.
                IMBDevice device = new IMBDevice();
                // Assumes the converter returned a List<object>; any other type throws
                // InvalidCastException here.
                var infos = (List<object>)pair.Value;
                switch (pair.Key)
                {
                    case DataCategory.ART_CHAT:
                        {
                            // The relative name starts with a backslash so it can be appended to
                            // the cache path. The cache folder and this name are then passed to
                            // UploadInfo separately.
                            tempItemPath = "\\Messages.list";
                            infoFile = tempCachePath + tempItemPath;

                            var chats = infos.OfType<IMBSMSChat>().ToList();
                            // Counts messages, not chats. Calendar counts events, call logs count
                            // history entries and contacts count contacts, so the success count
                            // reflects individual records.
                            itemCount = chats.Sum(p => p.SmsMessage.Count);
                            chats.ForEach(p => device.SmsChat.Add(p));
                        }
                        break;

                    case DataCategory.ART_CALENDAR:
                        {
                            tempItemPath = "\\Calendar.list";
                            infoFile = tempCachePath + tempItemPath;

                            var accounts = infos.OfType<IMBCalendarAccount>().ToList();
                            itemCount = accounts.Sum(p => p.Event.Count);
                            accounts.ForEach(p => device.Account.Add(p));
                        }
                        break;

                    case DataCategory.ART_ADDRESS:
                    case DataCategory.fileVCard:
                        {
                            tempItemPath = "\\Contacts.list";
                            infoFile = tempCachePath + tempItemPath;

                            var contacts = infos.OfType<IMBContact>().ToList();
                            itemCount = contacts.Count;
                            contacts.ForEach(p => device.Contact.Add(p));
                        }
                        break;

                    case DataCategory.ART_CALLLOG:
                        {
                            tempItemPath = "\\CallLogs.list";
                            infoFile = tempCachePath + tempItemPath;

                            var contacts = infos.OfType<IMBCallContact>().ToList();
                            itemCount = contacts.Sum(p => p.History.Count);
                            contacts.ForEach(p => device.CallContact.Add(p));
                        }
                        break;

                    default:
                        break;
                }

                //every 100 items need 60 seconds
                s *= (int)Math.Ceiling(itemCount / 100.0);
                // Removes any stale file first, then writes the serialized message bytes.
                FileTool.DeleteFile(infoFile);
                FileTool.SaveFile(infoFile, device.ToByteArray());
                if (restore.UploadInfo("", pair.Key, tempCachePath, tempItemPath, s))
                {
                    ResultDataManager.Instance.AddSuccessCount(itemCount);
                }

                // The temp file is deleted and uploaded is advanced whether or not the upload
                // succeeded, so progress keeps moving on failure.
                FileTool.DeleteFile(infoFile);
                uploaded++;
            }
        }

        /// <summary>
        /// Maps HttpRestore progress into the records share. For example, with uploaded 1, total 2,
        /// arg2 50 and a share of 0.2: (1 + 0.5) / 2 * 100 * 0.2 = 15.
        /// </summary>
        private void Restore_UploadProgressEvent(string arg1, double arg2)
        {
            double pro = (uploaded + arg2 / 100) / total * 100 * otherDataProgressProportion;
            OnExportProgressChangedEvent(pro);
        }

        /// <summary>
        /// Number of record categories to upload; a double, so the progress division is fractional.
        /// </summary>
        private double total;
        /// <summary>
        /// Record categories finished so far, whether they succeeded or failed.
        /// </summary>
        private double uploaded;

        /// <summary>
        /// Number of files the download stage has attempted. It is never reset on an instance and
        /// is shared by both download progress handlers.
        /// </summary>
        private double downloaded;
        private HttpRestore restore;
        #endregion

        #region upload files

        /// <summary>
        /// Totals the work, checks the target device can be reached, then picks either the direct
        /// HTTP upload or the download-then-push path.
        /// </summary>
        private void UploadFiles(List<UploadFileModel> files)
        {
            if (files.Count == 0) return;

            totalCount = 0;
            totalSize = 0;
            foreach (var file in files)
            {
                // An album counts as its number of photos. totalCount is the divisor for every
                // per-file progress figure.
                totalCount += file.IsAlbum ? file.Child.Count : 1;
                if (file.IsAlbum)
                {
                    file.Child.ForEach(p => totalSize += p.FileSize);
                }
                else
                {
                    totalSize += file.FileSize;
                }
            }

            string ip = AndroidDeviceTool.Instance.GetDeviceIpAddressBySerialNumber(_deviceNumber);
            // If the target device has no IP, every item (each album photo separately) is recorded
            // as a connection failure and nothing is uploaded, on either path.
            if (ip.IsNullOrEmpty())
            {
                foreach (var file in files)
                {
                    if (file.IsAlbum)
                    {
                        file.Child.ForEach(p => ResultDataManager.Instance.Record(TransmissionType.Category, EnumTransferResult.Connect_Device_Failed, p.Data));
                    }
                    else
                    {
                        ResultDataManager.Instance.Record(TransmissionType.Category, EnumTransferResult.Connect_Device_Failed, file.Data);
                    }
                }

                return;
            }

            WriteInfo("download files, total size: " + UnitTool.GetFileSizeString((long)totalSize));
            switch (_exportType)
            {
                case EExportType.AppleToAndroid:
                case EExportType.AndroidToAndroid:
                    // Apple and Android sources reserve 40% of progress for downloading to the PC
                    // before pushing.
                    downloadProgressProportion = 0.4;
                    UploadFileToDeviceV2(files);
                    break;

                default:
                    // Every other type, such as PC exports, uploads files one by one over HTTP.
                    UploadFileToDeivce(ip, files);
                    break;
            }
        }

        /// <summary>
        /// Sum of all file sizes, used here for the size shown in the log line.
        /// </summary>
        private double totalSize;

        private double exportedSize;

        /// <summary>
        /// Total number of files including album photos. exportedCount counts those processed by
        /// the direct upload.
        /// </summary>
        private double totalCount;
        private double exportedCount;

        /// <summary>
        /// Names the cache subfolder a file is downloaded into. The push stage uses these names as
        /// top-level folders under /sdcard, with "Camera" placed under DCIM. Any category not
        /// listed, such as ART_BOOK or fileIPA, falls back to "Documents".
        /// </summary>
        string GetCategoryName(DataCategory category)
        {
            string cat = "";
           if (category == DataCategory.fileCamera || category == DataCategory.ART_PHOTO)
            {
                cat = "Camera";
            }
            else if (category == DataCategory.fileDocument)
            {
                cat = "Documents";
            }
            else if (category == DataCategory.fileDownload)
            {
                cat = "Download";
            }
            else if (category == DataCategory.fileMovie)
            {
                cat = "Movies";
            }
            else if (category == DataCategory.fileMusic || category == DataCategory.ART_AUDIO)
            {
                cat = "Music";
            }
            else if (category == DataCategory.ART_RINGTONE)
            {
                cat = "Ringtones";
            }
            else if (category == DataCategory.fileCompressed)
            {
                cat = "Archives";
            }
            else if (category == DataCategory.fileAPK)
            {
                cat = "Apks";
            }
            else
            {
                cat = "Documents";
            }

            return cat;
        }

        /// <summary>
        /// Uploads files one at a time over HTTP. Once a skip is flagged, each remaining item is
        /// recorded as skipped instead of the loop ending, so every item gets a result.
        /// </summary>
        private void UploadFileToDeivce(string ip, List<UploadFileModel> files)
        {
            var http = new HttpRestore(ip, true);
            http.UploadProgressEvent += Http_UploadProgressEvent;

            foreach (var file in files)
            {
                CheckThread();
                if (IsSkip)
                {
                    if (file.IsAlbum)
                    {
                        file.Child.ForEach(p => ResultDataManager.Instance.Record(TransmissionType.Category, EnumTransferResult.File_Export_Skiped,
                            p.Data));
                    }
                    else
                    {
                        ResultDataManager.Instance.Record(TransmissionType.Category, EnumTransferResult.File_Export_Skiped,
                            file.Data);
                    }
                }
                else
                {
                    OnExportCategoryEvent(file.Category);
                    if (file.IsAlbum)
                    {
                        foreach (var child in file.Child)
                        {
                            OnExportItemNameEvent(child.FileName);
                            // Album photos are read from their device path. Each success records a
                            // File_Export_Success entry as well as the count; single files below
                            // only add to the count.
                            if (http.UploadFile(child.PhonePath, ((UploadFileModel)child).UploadSavePath))
                            {
                                ResultDataManager.Instance.AddSuccessCount(1);
                                ResultDataManager.Instance.Record(TransmissionType.Category, EnumTransferResult.File_Export_Success,
                                    child.Data);
                            }
                            else
                            {
                                ResultDataManager.Instance.Record(TransmissionType.Category, EnumTransferResult.Connect_Device_Failed,
                                    child.Data);
                            }

                            exportedCount++;
                            exportedSize += child.FileSize;
                            // Progress here is the plain fraction of files done, e.g. 3 of 12
                            // gives 25.
                            OnExportProgressChangedEvent(exportedCount / totalCount * 100);
                        }

                        continue;
                    }

                    OnExportItemNameEvent(file.FileName);

                    bool isSucceed;
                    // Entries in this category are installed with adb, using the item's Data
                    // string as the package path.
                    if (file.Category == DataCategory.fileIPA)
                    {
                        isSucceed = InstallApp(file.Data.ToString());
                    }
                    else if (_exportType == EExportType.PCToAndroid)
                    {
                        // A PC export uses the three-argument overload, sending the local file in
                        // SavePath to UploadSavePath.
                        isSucceed = http.UploadFile("", file.SavePath, file.UploadSavePath);
                    }
                    else
                    {
                        // Other sources send from the device path in PhonePath.
                        isSucceed = http.UploadFile(file.PhonePath, file.UploadSavePath);
                    }

                    if (isSucceed)
                    {
                        ResultDataManager.Instance.AddSuccessCount(1);
                    }
                    else
                    {
                        ResultDataManager.Instance.Record(TransmissionType.Category, EnumTransferResult.Connect_Device_Failed,
                            file.Data);
                    }

                    exportedCount++;
                    exportedSize += file.FileSize;
                    OnExportProgressChangedEvent(exportedCount / totalCount * 100);
                }
            }
        }

        /// <summary>
        /// Runs adb through cmd.exe from the application folder, so adb is found there or on PATH.
        /// The install counts as successful only if the output contains "Success".
        /// </summary>
        private bool InstallApp(string url)
        {
            string cmd = $"adb -s {_deviceNumber} install \"{url}\"";
            string result = ExecuteCmd(cmd);
            return result.Contains("Success");
        }

        /// <summary>
        /// Adds the current file's reported progress to the files done, inside the share after
        /// records. For example, with share 0.2, exportedCount 3, arg2 0.5 and totalCount 10: 20 +
        /// 0.8 * 3.5 / 10 * 100 = 48.
        /// </summary>
        private void Http_UploadProgressEvent(string arg1, double arg2)
        {
            OnExportProgressChangedEvent(otherDataProgressProportion * 100 + (1 - otherDataProgressProportion) * (exportedCount + arg2) / totalCount * 100);
        }

        /// <summary>
        /// Runs a single command line in cmd.exe and returns its standard output followed by its
        /// standard error. Appending "&amp;exit" ends the shell once the command finishes.
        /// </summary>
        public string ExecuteCmd(string cmd)
        {
            var process = new Process();
            process.StartInfo.FileName = "cmd.exe";
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.RedirectStandardInput = true;
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.RedirectStandardError = true;
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
            process.Start();
            process.StandardInput.WriteLine(cmd + "&exit");
            process.StandardInput.AutoFlush = true;

            // Reads stderr asynchronously while stdout is read to the end. This avoids the known
            // deadlock when one redirected pipe fills while the other is being read.
            var errTask = process.StandardError.ReadToEndAsync();
            string output = process.StandardOutput.ReadToEnd();
            Trace.TraceInformation(output);
            string error = errTask.Result;
            if (!string.IsNullOrEmpty(error))
            {
                Trace.TraceInformation(error);
            }

            process.WaitForExit();
            process.Close();
            return output + error;
        }

        #region v2

        /// <summary>
        /// 通过先下载到PC端，再推送到设备的方式传输
        /// </summary>
        /// <param name="files"></param>
        private void UploadFileToDeviceV2(List<UploadFileModel> files)
        {
            // The download stage fills cache subfolders, one per category, under
            // downloadCachePath.
            DownloadFileV2(files);
            if (!IsSkip)
            {
                // Progress jumps to the end of the download share, e.g. 40, unless the run was
                // skipped.
                OnExportProgressChangedEvent(downloadProgressProportion * 100);
            }

            // Each top-level cache folder is packed, pushed and unpacked as one unit; dirCount is
            // the divisor for the per-folder progress.
            var dirs = Directory.GetDirectories(downloadCachePath);
            dirCount = dirs.Count();

            var workDir = AppDomain.CurrentDomain.BaseDirectory;
            foreach (var dir in dirs)
            {
                // Taken before packing. This count is added to the success total only after the
                // whole folder has been unpacked and rescanned.
                var datas = Directory.GetFiles(dir, "*", SearchOption.AllDirectories);

                WriteInfo($"upload <{dir}>");

                CheckThread();
                if (IsSkip) break;
                // Number of file entries that the tar and untar output parsers count against.
                totalFileCount = Directory.GetFiles(dir, "*", SearchOption.AllDirectories).Count();
                var bsdtar = Path.Combine(workDir, "bsdtar.exe");
                var fname = Path.GetFileName(dir);
                // Runs from inside the cache folder so archive entries are relative
                // ("./Name/..."), which is what the parser in HandleProcessMessage expects. The
                // archive is written next to the folder as "<dir>.tar".
                string cmd = $"cd /d \"{downloadCachePath}\" && \"{bsdtar}\" cvf \"{dir}.tar\" \".\\{fname}\" ";
                // utype tells HandleProcessMessage which output to parse: 1 pack, 2 push, 3
                // unpack, 4 broadcast, 5 cleanup. Only stages 1 to 3 produce progress.
                utype = 1;
                currentFileIndex = 0;
                WriteInfo($"package <{fname}>");
                SyncCmdExcute(cmd);
                CheckThread();
                if (IsSkip) break;
                // If packing produced no archive, the folder is skipped. No result is recorded for
                // its files and exportedDir is not advanced.
                if(!File.Exists(dir+".tar"))
                {
                    WriteInfo($"package tar of <{dir}> failed");
                    continue;
                }
                WriteInfo($"send <{fname}.tar>");

                // The Camera folder is unpacked under DCIM, so its files end up in
                // /sdcard/DCIM/Camera. Every other folder, e.g. Music, lands at /sdcard/Music.
                string sub = fname == "Camera" ? "DCIM/" : "";
                string adb = "\"" + string.Format(Path.Combine(workDir, "adb.exe") + "\" -s {0} ", _deviceNumber);
                // ADB_TRACE makes adb print its write trace. When no percentage appears in the
                // output, the push parser falls back on the "len=" values in those lines.
                cmd = $"set ADB_TRACE=rwx && {adb} push -p \"{downloadCachePath}/{fname}.tar\" /sdcard/{sub}";
                //push cost most time
                utype = 2;
                currentFileIndex = 0;
                currentFileLength = 0;
                // Archive size, the denominator for bytes counted from the trace during the push.
                totalFileLength = new FileInfo(dir + ".tar").Length;
                SyncCmdExcute(cmd);

                CheckThread();
                if (!IsSkip)
                {
                    WriteInfo($"unpackage <{fname}.tar>");
                    // Extracts on the device in verbose mode; each "./..." line it prints moves
                    // the unpack progress on.
                    cmd = $"set ADB_TRACE=0 && {adb} shell \"cd /sdcard/{sub} && tar xvf {fname}.tar\"";
                    utype = 3;
                    currentFileIndex = 0;
                    SyncCmdExcute(cmd);

                    CheckThread();
                    if (!IsSkip)
                    {
                        utype = 4;
                        WriteInfo($"refresh device");
                        cmd = $"{adb} shell am broadcast android.intent.action.MEDIA_MOUNTED";
                        SyncCmdExcute(cmd);

                        CheckThread();
                        if (!IsSkip)
                        {
                            //scan the files so that the medias become visible on the device
                            new HttpFiles(AndroidDeviceTool.Instance.GetDeviceIpAddressBySerialNumber(_deviceNumber)).RefreshMedia($"/sdcard/{sub}/{fname}");
                            // Only reached when packing, pushing, unpacking and the broadcast all
                            // ran without a skip. Command exit codes are not checked here.
                            ResultDataManager.Instance.AddSuccessCount(datas.Length);
                        }
                    }
                }

                // Cleanup also runs after a skip, removing the archive from both the device and
                // the PC.
                utype = 5;
                WriteInfo($"delete <{fname}.tar>");
                cmd = $"{adb} shell \"cd /sdcard/{sub} && rm -rf {fname}.tar\"";
                SyncCmdExcute(cmd, 5);//always keep going after remove, wait at most 5 seconds
                FileTool.DeleteFile(dir + ".tar");
                exportedDir++;
                // For example, with download share 0.4, records share 0.2 and 2 of 4 folders done:
                // (0.4 + 0.5 * 0.4) * 100 = 60.
                OnExportProgressChangedEvent((downloadProgressProportion + ((exportedDir / dirCount) * (1 - downloadProgressProportion - otherDataProgressProportion))) * 100);
            }
        }

        /// <summary>
        /// Bytes summed from adb trace lines during the current push, compared against
        /// totalFileLength.
        /// </summary>
        double currentFileLength;
        double totalFileLength;

        private void DownloadFileV2(List<UploadFileModel> files)
        {
            // Creates a fresh cache folder named from the hash of a new Guid. For export types
            // other than the two below it stays empty.
            downloadCachePath = Path.Combine(ApplicationTool.GetApplicationCachePath(), Guid.NewGuid().GetHashCode().ToString());
            Directory.CreateDirectory(downloadCachePath);
            if (_exportType == EExportType.AppleToAndroid)
            {
                DownloadFromApple(downloadCachePath, files, true);
            }
            else if (_exportType == EExportType.AndroidToAndroid)
            {
                DownloadFromAndroid(downloadCachePath, files, true);
            }
        }

        /// <summary>
        /// Copies Apple files into the cache. The top-level call files each item under its category
        /// folder; an album recurses into "&lt;category&gt;/&lt;album&gt;" with isCreateRootFolder
        /// false, so no extra category level is added. A file counts as downloaded only if it
        /// exists at the target afterwards.
        /// </summary>
        private void DownloadFromApple(string cp, List<UploadFileModel> files, bool isCreateRootFolder)
        {
            var rawFiles = new List<UploadFileModel>();
            rawFiles.AddRange(files);
            var device = AppleDeviceManager.Instance.GetAppleDevice(_sourceNumber);
            device.ECopySignleFileProgress += Device_ECopySignleFileProgress;

            int succeedCount = 0;

            for (int i = 0; i < rawFiles.Count; i++)
            {
                UploadFileModel file = files[i];
                OnExportCategoryEvent(file.Category);

                CheckThread();
                if (IsSkip)
                {
                    if (file.IsAlbum)
                    {
                        file.Child.ForEach(p => ResultDataManager.Instance.Record(TransmissionType.Category, EnumTransferResult.File_Export_Skiped,
                            p.Data));
                    }
                    else
                    {
                        ResultDataManager.Instance.Record(TransmissionType.Category, EnumTransferResult.File_Export_Skiped,
                            file.Data);
                    }
                }
                else
                {
                    var cp1 = cp;
                    if (isCreateRootFolder)
                    {
                        cp1 = Path.Combine(cp, GetCategoryName(file.Category));
                    }

                    Directory.CreateDirectory(cp1);
                    if (file.IsAlbum)
                    {
                        var path = Path.Combine(cp1, file.AlbumName);
                        DownloadFromApple(path, file.Child.OfType<UploadFileModel>().ToList(), false);
                    }
                    else if (String.IsNullOrEmpty(file.FileName))
                    {
                        ResultDataManager.Instance.Record(TransmissionType.Category, EnumTransferResult.File_Name_Missing,
                            file.Data);
                        // An item with no name gets a recorded result and does not advance
                        // downloaded.
                        continue;
                    }
                    else
                    {
                        OnExportItemNameEvent(file.FileName);
                        var fname = CorrectStringTool.TryGetFileName(file.FileName);
                        var fex = CorrectStringTool.TryGetExtension(file.FileName);
                        var sp = Path.Combine(cp1, file.FileName);
                        // Avoids overwriting an existing file: "a.jpg" becomes "a(1).jpg", then
                        // "a(2).jpg", and so on.
                        var i2 = 1;
                        while (File.Exists(sp))
                        {
                            sp = Path.Combine(cp1, $"{fname}({i2++}){fex}");
                        }

                        bool isBook = false;
                        // Books whose device path ends in .epub or .ibooks are exported with
                        // ExportBook and their size; everything else is a plain file copy.
                        if (file.Category == DataCategory.ART_BOOK)
                        {
                            switch (CorrectStringTool.TryGetExtension(file.PhonePath)?.ToLower())
                            {
                                case ".epub":
                                case ".ibooks":
                                    isBook = true;
                                    break;
                            }
                        }

                        if (isBook)
                        {
                            device.ExportBook(file.PhonePath, sp, file.FileSize);
                        }
                        else
                        {

                            device.ExportFile(file.PhonePath, sp);
                        }

                        // The existence of the target file is the only test of success. If the
                        // main copy failed, each fallback URL is tried until one produces the
                        // file.
                        if (!File.Exists(sp))
                        {
                                foreach (var p in file.DownloadUrls)
                                {
                                    device.ExportFile(p, sp);
                                    if (File.Exists(sp)) break;
                                }

                                if (!File.Exists(sp))
                                {
                                    Trace.TraceInformation($"export <{file.PhonePath}> failed");
                                    ResultDataManager.Instance.Record(TransmissionType.Category, EnumTransferResult.File_Export_Failed,
                                        file.Data);
                                }
                                else
                                {
                                    file.SavePath = sp;
                                    succeedCount++;
                                }
                        }
                        else
                        {
                            file.SavePath = sp;
                            succeedCount++;
                        }

                        // fix filesize count error
                        downloaded++;
                    }
                }
            }

            WriteInfo($"download apple file result: total: {files.Count}, success: {succeedCount}");
            device.ECopySignleFileProgress -= Device_ECopySignleFileProgress;
        }

        /// <summary>
        /// Places the current file's progress inside the download share. For example, with
        /// downloaded 2, obj 50, totalCount 10 and share 0.4: 2.5 / 10 * 100 * 0.4 = 10.
        /// </summary>
        private void Device_ECopySignleFileProgress(double obj)
        {
            double pro = (downloaded + obj / 100) * 1 / totalCount * 100 * downloadProgressProportion;
            OnExportProgressChangedEvent(pro);
        }

        /// <summary>
        /// Same folder layout and naming as DownloadFromApple, but fetches each file over HTTP from
        /// the source device. Without a source IP every item is recorded as a connection failure.
        /// </summary>
        private void DownloadFromAndroid(string cp, List<UploadFileModel> files, bool isCreateRootFolder)
        {
            var rawFiles = new List<UploadFileModel>();
            rawFiles.AddRange(files);
            string ip = AndroidDeviceTool.Instance.GetDeviceIpAddressBySerialNumber(_sourceNumber);
            if (ip.IsNullOrEmpty())
            {
                foreach (var file in files)
                {
                    if (file.IsAlbum)
                    {
                        file.Child.ForEach(p => ResultDataManager.Instance.Record(TransmissionType.Category, EnumTransferResult.Connect_Device_Failed,
                            p.Data));
                    }
                    else
                    {
                        ResultDataManager.Instance.Record(TransmissionType.Category, EnumTransferResult.Connect_Device_Failed,
                            file.Data);
                    }
                }

                return;
            }

            Downloader downloader = new Downloader();
            downloader.DownloadingCallback += Downloader_DownloadingCallback;
            int succeedCount = 0;

            for (int i = 0; i < files.Count; i++)
            {
                UploadFileModel file = files[i];
                OnExportCategoryEvent(file.Category);

                CheckThread();
                if (IsSkip)
                {
                    // Stops the downloader once a skip is seen. Each remaining item is still
                    // visited so it can be recorded as skipped.
                    downloader?.Stop();
                    if (file.IsAlbum)
                    {
                        file.Child.ForEach(p => ResultDataManager.Instance.Record(TransmissionType.Category, EnumTransferResult.File_Export_Skiped,
                            p.Data));
                    }
                    else
                    {
                        ResultDataManager.Instance.Record(TransmissionType.Category, EnumTransferResult.File_Export_Skiped,
                            file.Data);
                    }
                }
                else
                {
                    var cp1 = cp;
                    if (isCreateRootFolder)
                    {
                        cp1 = Path.Combine(cp, GetCategoryName(file.Category));
                    }

                    Directory.CreateDirectory(cp1);
                    if (file.IsAlbum)
                    {
                        var path = Path.Combine(cp1, file.AlbumName);
                        DownloadFromAndroid(path, file.Child.OfType<UploadFileModel>().ToList(), false);
                    }
                    else if (String.IsNullOrEmpty(file.FileName))
                    {
                        ResultDataManager.Instance.Record(TransmissionType.Category, EnumTransferResult.File_Name_Missing,
                            file.Data);
                        continue;
                    }
                    else
                    {
                        OnExportItemNameEvent(file.FileName);
                        var fname = CorrectStringTool.TryGetFileName(file.FileName);
                        var fex = CorrectStringTool.TryGetExtension(file.FileName);

                        var sp = Path.Combine(cp1, file.FileName);
                        var i2 = 1;
                        while (File.Exists(sp))
                        {
                            sp = Path.Combine(cp1, $"{fname}({i2++}){fex}");
                        }

                        // DownloadUrl is appended directly after the host, and the download result
                        // decides success.
                        if (!downloader.Download("http://" + ip + file.DownloadUrl, sp, file.FileSize))
                        {
                            ResultDataManager.Instance.Record(TransmissionType.Category, EnumTransferResult.File_Export_Failed,
                                file.Data);
                        }
                        else
                        {
                            file.SavePath = sp;
                            succeedCount++;
                        }

                        // fix filesize count error
                        downloaded++;
                    }
                }
            }
            WriteInfo($"download android file result: total: {files.Count}, success: {succeedCount}");
        }

        /// <summary>
        /// Same formula as the Apple handler, using the downloader's percentage for the current
        /// file.
        /// </summary>
        private void Downloader_DownloadingCallback(object sender, DownloadingInfoEventArgs e)
        {
            double pro = ((downloaded + e.CurrentProgressInPercent / 100f) * 1 / totalCount * 100 * downloadProgressProportion);

            OnExportProgressChangedEvent(pro);
        }

        /// <summary>
        /// Runs one command line in cmd.exe and streams each output line to HandleProcessMessage.
        /// It waits without limit unless waitSeconds is positive. The process is kept in
        /// _currentProcess so a skip can kill it; Close releases the handle without ending a
        /// process still running after a timeout.
        /// </summary>
        public void SyncCmdExcute(string cmd, int waitSeconds = -1)
        {
            isCMDError = false;
            Trace.TraceInformation($"restore android cmd: {cmd}");
            _currentProcess = new Process();
            _currentProcess.StartInfo.CreateNoWindow = true;
            _currentProcess.StartInfo.FileName = "cmd.exe";
            _currentProcess.StartInfo.UseShellExecute = false;
            _currentProcess.StartInfo.RedirectStandardError = true;
            _currentProcess.OutputDataReceived += Process_OutputDataReceived;
            _currentProcess.ErrorDataReceived += Process_ErrorDataReceived;
            _currentProcess.StartInfo.RedirectStandardInput = true;
            _currentProcess.StartInfo.RedirectStandardOutput = true;
            _currentProcess.Start();
            _currentProcess.StandardInput.WriteLine(cmd + " & exit");
            _currentProcess.BeginOutputReadLine();
            _currentProcess.BeginErrorReadLine();
            if (waitSeconds > 0)
            {
                _currentProcess.WaitForExit(waitSeconds * 1000);
            }
            else
            {
                _currentProcess.WaitForExit();
            }

            _currentProcess.Close();
        }

        /// <summary>
        /// Stage code read by HandleProcessMessage; UploadFileToDeviceV2 sets it before each
        /// command.
        /// </summary>
        private int utype;

        private Process _currentProcess;

        /// <summary>
        /// Any stderr line marks the current command as errored. The flag is reset when the next
        /// command starts.
        /// </summary>
        private void Process_ErrorDataReceived(object sender, DataReceivedEventArgs e)
        {
            isCMDError = true;
            HandleProcessMessage(sender, e.Data, isError:true);
        }

        private void Process_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            HandleProcessMessage(sender, e.Data, isError:false);
        }

        private bool isCMDError = false;

        /// <summary>
        /// Logs each output line, then, depending on the stage in utype, turns it into a fraction
        /// of the current stage and into overall progress.
        /// </summary>
        private void HandleProcessMessage(object sender, string msg, bool isError)
        {
            // Empty lines and the null sent when a stream ends are ignored.
            if (String.IsNullOrEmpty(msg)) return;

            if(isError)
            {
                // stderr lines are logged only while the process is still running.
                if((sender as Process).HasExited == false)
                {
                    WriteInfo($"handle cmd error msg: {msg}");
                }
            }
            else
            {
                WriteInfo($"handle cmd msg: {msg}");
            }

            double currentProgressInPercent = 0;
            switch (utype)
            {
                case 1:
                    // bsdtar's verbose output prints "a ./Folder/file" per entry; directory
                    // entries end with "/" and are not counted. For example, 3 of 12 files gives
                    // 0.25.
                    if (msg.StartsWith("a ./") && !msg.EndsWith("/"))
                    {
                        currentFileIndex++;
                        currentProgressInPercent = currentFileIndex / totalFileCount;
                    }
                    break;
                case 2:
                    // Any one-to-three-digit number followed by "%" in a line is read as push
                    // progress, e.g. "45%" gives 0.45.
                    var m = System.Text.RegularExpressions.Regex.Match(msg, "[0-9]{1,3}%");
                    if (m?.Success==true)
                    {
                        if (double.TryParse(m.Value.Replace("%", ""), out var p))
                        {
                            currentProgressInPercent = p / 100.0;
                        }
                    }
                    else
                    {
                        // Fallback for adb trace lines: the value after "len=" is added to the
                        // bytes sent so far.
                        if(msg.Contains("[truncated]")&&msg.Contains("writex")&&msg.Contains("DATA"))
                        {
                            var spl = msg.Split(' ').FirstOrDefault((string s) =>s.StartsWith("len="));
                            if(spl!=null&&double.TryParse(spl.Split('=')[1],out var p1))
                            {
                                currentFileLength += p1;
                            }
                        }
                        // Set even when the line holds no byte count, so it carries the running
                        // ratio of bytes sent to archive size.
                        currentProgressInPercent = currentFileLength / totalFileLength;
                    }
                    break;
                case 3:
                    // The device tar lists each extracted entry as "./Folder/file"; directories
                    // end with "/".
                    if (msg.StartsWith("./") && !msg.EndsWith("/"))
                    {
                        currentFileIndex++;
                        currentProgressInPercent = currentFileIndex / totalFileCount;
                    }
                    break;
                default:
                    break;
            }

            // Only stages 1 to 3 report progress, and a zero fraction (a line that matched
            // nothing) is ignored.
            if (utype <= 3 && currentProgressInPercent != 0)
            {
                //cal all progress
                double smallProgress = ((utype - 1 + Math.Min(1, currentProgressInPercent)) / 3 + exportedDir) / dirCount;
                // Each folder's three stages get a third of its slice each. For example, with
                // utype 2, fraction 0.5, exportedDir 1 and dirCount 4: ((1 + 0.5) / 3 + 1) / 4 =
                // 0.375. With shares 0.4 and 0.2 that gives (0.4 + 0.4 * 0.375) * 100 = 55.
                OnExportProgressChangedEvent((downloadProgressProportion + ((1 - downloadProgressProportion - otherDataProgressProportion) * smallProgress)) * 100);
            }
        }

        /// <summary>
        /// Entries counted so far in the current pack or unpack, compared against totalFileCount.
        /// </summary>
        double currentFileIndex;
        double totalFileCount;

        #endregion

        /// <summary>
        /// Folders finished so far (cleanup done), out of dirCount. Both are doubles so the ratios
        /// are fractional.
        /// </summary>
        double exportedDir;
        double dirCount;
        /// <summary>
        /// Returns the first category whose list has an entry contained in the lower-cased
        /// extension. For example, ".docx" matches "doc" and gives fileDocument. If nothing
        /// matches, it logs a warning and returns Unknown.
        /// </summary>
        public static DataCategory GetFileType(string path)
        {
            var ext = CorrectStringTool.TryGetExtension(path);
            foreach (var item in SupportFiles)
            {
                var fileExtension = item.Value.FirstOrDefault((string p) => ext.ToLower().Contains(p));
                if (!String.IsNullOrEmpty(fileExtension))
                {
                    return item.Key;
                }
            }

            Trace.TraceWarning($"<{path}>'s format is not support");
            return DataCategory.Unknown;
        }

        /// <summary>
        /// Builds a file-dialog filter from the category's extension list after mapping it through
        /// ExportCategories. For example, Document maps to fileDocument and gives
        /// "(*.doc;*.docx;...;*.txt)|*.doc;*.docx;...;*.txt".
        /// </summary>
        public static string GetSelectFileFilter(DataCategory fileType)
        {
            var filterFrom = new StringBuilder();
            SupportFiles.TryGetValue(ExportCategories.TryGetValue(fileType, out var name) ? name : fileType, out var files);
            var suporteds = new List<string>(files ?? new List<string>());

            if (suporteds.Count == 0)
            {
                filterFrom.Append("(*.*)|*.*");
            }

            for (int i = 0; i < suporteds.Count; i++)
            {
                filterFrom.Append("*." + suporteds[i]);
                if (i < suporteds.Count - 1)
                {
                    filterFrom.Append(";");
                }
            }

            return $"({filterFrom})|{filterFrom}";
        }
        #endregion
        /// <summary>
        /// Kills any command that SyncCmdExcute is running. An exception from Kill, for example
        /// when the process exits between the check and the kill, is ignored. The method then marks
        /// the skip as handled and asks a running record upload, if one exists, to stop.
        /// </summary>
        public override void OnCurretnThreadSkiped(ThreadHandle handle)
        {
            try
            {
                if (_currentProcess != null && !_currentProcess.HasExited)
                {
                    _currentProcess.Kill();
                }
            }
            catch (Exception)
            {
            }
            handle.IsHandled = true;
            restore?.SkipThreadWithoutRequest();
        }

        #endregion
    }
}
