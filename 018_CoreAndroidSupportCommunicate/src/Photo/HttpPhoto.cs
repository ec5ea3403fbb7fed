/*
 * Moves photos between the PC and a connected phone over HTTP: listing albums and photos, fetching
 * thumbnails, exporting to a local folder, uploading files, deleting in batches, creating albums
 * and erasing. Every request URL comes from an AdHttpRequestURLManager template formatted with the
 * inherited _requestIP. The actual transfers go to inherited helpers such as RequestHttpData,
 * ExportHttpData, ImportHttpData and EraseDeviceData. Results flow back through inherited events:
 * Delete raises one event per deleted item and then a final total, and Import briefly subscribes
 * to SingleTransferSuccessEvent to sum successful uploads into TransferSuccessCount. Most methods
 * trace and swallow exceptions, returning an empty string, null or default(T).
 */
using calriVio.HttpLib;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using DllRegSvrLibrary.Serializa;
using Core.AndroidSupport.Utility;
using Core.AndroidSupport.Model;

namespace Core.AndroidSupport.Communicate.Photo
{
    public class HttpPhoto : BaseHttpCommunicate
    {
        public HttpPhoto(string ip)
            : base(ip)
        {

        }

        /// <summary>
        /// Export passes this to ExportHttpData together with each photo's createTime, so it must
        /// be set before Export is called.
        /// </summary>
        public bool IsKeepCreateDate
        {
            get;
            set;
        }

        /// <summary>
        /// Deletes in requests of at most 100 items and always returns an empty string, so callers
        /// learn the outcome only from the raised events.
        /// </summary>
        public override string Delete(object deleteObject)
        {
            string result = "";
            try
            {
                // Anything other than a non-empty List<HttpPhotoModel> returns at once, with no
                // request and no events.
                List<HttpPhotoModel> deleteList = deleteObject as List<HttpPhotoModel>;
                if (deleteList == null || deleteList.Count == 0)
                {
                    Trace.TraceInformation(string.Format("PhotoDeleteTrack deleteTrack is NULL"));
                    return "";
                }
                //转换为httpbean的包括下列属性：id，albumId，thumbnailId
                List<PhotoDeleteTrack> deleteTrack = new List<PhotoDeleteTrack>();
                int successCount = 0;
                int totalCount = deleteList.Count;
                foreach (HttpPhotoModel item in deleteList)
                {
                    PhotoDeleteTrack trackItem = new PhotoDeleteTrack();
                    trackItem.albumId = item.albumId;
                    trackItem.thumbnailId = item.thumbnailId;
                    trackItem.id = item.id;
                    deleteTrack.Add(trackItem);
                }
                // The batch count is the ceiling of Count/100. For 250 items, 250/100 = 2 with
                // remainder 50, giving three batches. For 200 items the remainder is 0, giving
                // exactly two.
                int batchCountSetting = 100;
                int batchFileCount = deleteTrack.Count / batchCountSetting;
                int remainingFileCount = deleteTrack.Count % batchCountSetting;
                if (remainingFileCount > 0)
                {
                    batchFileCount++;
                }
                for (int i = 0; i < batchFileCount; i++)
                {
                    List<PhotoDeleteTrack> tempTrack = new List<PhotoDeleteTrack>();
                    // Only the last batch can be short. In the 250-item example, batches 0 and 1
                    // take 100 items starting at 0 and 100, and batch 2 starts at 200 and takes
                    // the remaining 50.
                    if (i == batchFileCount - 1 && remainingFileCount > 0)
                    {
                        int startTrack = batchCountSetting * i;
                        tempTrack = deleteTrack.GetRange(startTrack, remainingFileCount);
                    }
                    else
                    {
                        int startTrack = batchCountSetting * i;
                        tempTrack = deleteTrack.GetRange(startTrack, batchCountSetting);
                    }
                    string deleteString = SerializerHelper.SerializerObject(new PhotoDeleteTrackList() { delPhotoData = tempTrack });
                    // The reply is read as a list of strings. Its length is added to the success
                    // count, and each string is raised as a per-item event. A null parse adds
                    // nothing; a thrown parse error ends the whole loop and skips the final event.
                    List<string> revivedResult = SerializerHelper.DeserializeObject<List<string>>(DeletePhoto(deleteString));
                    if (revivedResult != null)
                    {
                        if (revivedResult != null)
                        {
                            successCount += revivedResult.Count;
                            foreach (string singleResult in revivedResult)
                            {
                                //处理完成时发送
                                OnSingleDeleteADTrackEvent(singleResult);

                            }
                        }
                    }
                }
                // This is raised once after all batches, always with true. For example, if 250
                // items were requested and only the two full batches were acknowledged, it reports
                // 200 of 250.
                OnSingleTransferSuccessEvent(true, successCount, totalCount);
                return result;
            }
            catch (Exception e)
            {
                Trace.TraceInformation(string.Format("PhotoDeleteTrack Exception:{0}", e.StackTrace));
                return "";
            }
        }

        /// <summary>
        /// Formats the photo erase URL and returns EraseDeviceData's result; a failure is only
        /// traced.
        /// </summary>
        public override bool EraseDevice()
        {
            string deleteStr = string.Format(AdHttpRequestURLManager.getInstance().requestPhotoEraseURL, _requestIP);
            Trace.TraceInformation("Start EraseDevice HttpPhoto");
            bool isSuccess = EraseDeviceData(deleteStr);
            if (!isSuccess)
            {
                Trace.TraceInformation("EraseDevice HttpPhoto Failed");
            }
            return isSuccess;
        }
        /// <summary>
        /// Accepts either a list of HttpPhotoModel or a single HttpPhotoModel, which is wrapped
        /// into a list. Any other object, null or an empty list returns an empty string.
        /// </summary>
        public override string Export(string targetPath, object exportObject)
        {
            try
            {
                List<HttpPhotoModel> exportTrack = null;
                if (exportObject is List<HttpPhotoModel>)
                {
                    exportTrack = exportObject as List<HttpPhotoModel>;
                }
                else
                {
                    HttpPhotoModel singleData = exportObject as HttpPhotoModel;
                    if (singleData != null)
                    {
                        exportTrack = new List<HttpPhotoModel>();
                        exportTrack.Add(singleData);
                    }
                }
                if (exportTrack == null || exportTrack.Count == 0)
                {
                    Trace.TraceInformation(string.Format("Export HttpPhoto Failed:importFiles is NULL"));
                    return "";
                }
                List<ExportRequestEntity> ImportUrlList = new List<ExportRequestEntity>();
                // Each entry pairs the phone-side download URL with the local target folder and
                // the photo's name, size and createTime for the transfer helper.
                foreach (HttpPhotoModel document in exportTrack)
                {
                    ExportRequestEntity sourceFile = new ExportRequestEntity();
                    sourceFile.fileName = document.name;
                    sourceFile.fileSize = document.size;
                    // The photo's downloadUrl is formatted into the download template after the
                    // address.
                    string requestUrl = string.Format(AdHttpRequestURLManager.getInstance().requestDownloadURL, _requestIP, document.downloadUrl);
                    sourceFile.requestUrl = requestUrl;
                    sourceFile.ip = _requestIP;
                    sourceFile.exportUrl = targetPath;
                    sourceFile.PhotoCreateTime = document.createTime;
                    ImportUrlList.Add(sourceFile);
                }
                Trace.TraceInformation(string.Format("Export HttpPhoto Start"));
                // The value 8 goes straight to ExportHttpData, as it does to ImportHttpData in the
                // import methods.
                return ExportHttpData(targetPath, ImportUrlList, 8,this.IsKeepCreateDate);
            }
            catch (Exception e)
            {
                Trace.TraceInformation(string.Format("Export HttpPhoto Exception:{0} ", e.StackTrace));
                return "";
            }

        }
        /// <summary>
        /// Uploads every listed file into album id "/" and returns ImportHttpData's result as a
        /// string; an empty string means invalid input or a caught exception.
        /// </summary>
        public override string Import(object importObject)
        {
             // This is reset before the transfer so the trace at the end shows only this call's
             // successes.
             TransferSuccessCount = 0;
            try
            {
                List<string> importList = importObject as List<string>;
                if (importList == null || importList.Count == 0)
                {
                    Trace.TraceInformation(string.Format("Import HttpDocument importList is NULL"));
                    return "";
                }

                List<ImportRequestEntity> importTrackList = new List<ImportRequestEntity>();
                // The upload URL is computed once and shared by every entry.
                string photoUriStr = string.Format(AdHttpRequestURLManager.getInstance().requestPhotoUploadURL, _requestIP);

                Trace.TraceInformation("Import photo start, total count: " + importList.Count.ToString());
                foreach (string file in importList)
                {
                    ImportRequestEntity photoTrack = new ImportRequestEntity();
                    photoTrack.requestUrl = photoUriStr;
                    photoTrack.ip = _requestIP;
                    photoTrack.sourceUrl = file;

                    FileInfo fileInfo = new FileInfo(file);
                    string fileName = fileInfo.Name;
                    photoTrack.attributes.Add("albumId", "/");
                    // Each file gets its own session id from GenerateSessionIdCode(7) and a
                    // URL-encoded file name. Unlike ImportDocument, no size attribute is sent
                    // here.
                    photoTrack.attributes.Add("sessionId", GenerateSessionIdCode(7));
                    photoTrack.attributes.Add("fileName", RequestUrlEncode(fileName));
                    importTrackList.Add(photoTrack);
                }

                // The handler is attached only for the duration of ImportHttpData. Removing it
                // with a new delegate instance works because delegates compare equal by target and
                // method.
                SingleTransferSuccessEvent += new BaseHttpCommunicate.SingleTransferSuccessHandler(HttpDocument_SingleTransferSuccessEvent);
                string result = ImportHttpData(importTrackList, 8).ToString();
                SingleTransferSuccessEvent -= new BaseHttpCommunicate.SingleTransferSuccessHandler(HttpDocument_SingleTransferSuccessEvent);
                Trace.TraceInformation("Import photo end, success count: " + TransferSuccessCount.ToString());

                return result;
            }
            catch (Exception ex)
            {
                Trace.TraceInformation(string.Format("Import HttpDocument Exception:{0} ", ex.StackTrace));
            }
            return "";
        }

        /// <summary>
        /// Adds each reported count to TransferSuccessCount and ignores the success flag and the
        /// total.
        /// </summary>
        void HttpDocument_SingleTransferSuccessEvent(bool isSucess, int count, int totalCount)
        {
            TransferSuccessCount += count;
        }

        /// <summary>
        /// Single method to import documents.
        /// </summary>
        /// <param name="importObject"></param>
        /// <param name="importDirPath"></param>
        /// <returns></returns>
        public override string ImportDocument(object importObject, string importDirPath)
        {
            // Works like Import, except that importDirPath is URL-encoded as the destination
            // albumId, each upload carries its file size, and no success count is collected.
            try
            {
                List<string> importList = importObject as List<string>;
                if (importList == null || importList.Count == 0)
                {
                    Trace.TraceInformation(string.Format("Import HttpDocument importList is NULL"));
                    return "";
                }

                List<ImportRequestEntity> importTrackList = new List<ImportRequestEntity>();
                string PhotoUriStr = string.Format(AdHttpRequestURLManager.getInstance().requestPhotoUploadURL, _requestIP);
                foreach (string file in importList)
                {
                    ImportRequestEntity companyTrack = new ImportRequestEntity();
                    companyTrack.requestUrl = PhotoUriStr;
                    companyTrack.ip = _requestIP;
                    companyTrack.sourceUrl = file;

                    FileInfo fileInfo = new FileInfo(file);
                    string fileName = fileInfo.Name;
                    companyTrack.attributes.Add("albumId", RequestUrlEncode(importDirPath));
                    companyTrack.attributes.Add("sessionId", GenerateSessionIdCode(7));
                    companyTrack.attributes.Add("fileName", RequestUrlEncode(fileName));
                    // FileInfo.Length throws for a missing file, and the catch below then drops
                    // the whole list and returns an empty string.
                    companyTrack.attributes.Add("size", fileInfo.Length.ToString());
                    importTrackList.Add(companyTrack);
                }
                Trace.TraceInformation(string.Format("ImportDocument HttpPhoto Start"));
                return ImportHttpData(importTrackList, 8).ToString();
            }
            catch (Exception ex)
            {
                Trace.TraceInformation(string.Format("Import HttpDocument Exception:{0} ", ex.StackTrace));
            }
            return "";
        }
        /// <summary>
        /// Performs the same upload as the two-argument overload, but first filters the list
        /// through DistinctData. When isImpotyDevice is true, importDirPath is sent as parentNode
        /// instead of albumId.
        /// </summary>
        public override string ImportDocument(object importObject, string importDirPath, bool isImpotyDevice = false)
        {
            try
            {
                List<string> importList = importObject as List<string>;
                if (importList == null || importList.Count == 0)
                {
                    Trace.TraceInformation(string.Format("Import HttpDocument importList is NULL"));
                    return "";
                }
                // The count is checked again after DistinctData, which hands this same list to
                // FilesDistinct. If the list comes back empty, "0100" is returned and nothing is
                // uploaded.
                DistinctData(importList);
                if(importList.Count ==0)
                {
                    return "0100";
                }
                List<ImportRequestEntity> importTrackList = new List<ImportRequestEntity>();
                string PhotoUriStr = string.Format(AdHttpRequestURLManager.getInstance().requestPhotoUploadURL, _requestIP);
                foreach (string file in importList)
                {
                    ImportRequestEntity companyTrack = new ImportRequestEntity();
                    companyTrack.requestUrl = PhotoUriStr;
                    companyTrack.ip = _requestIP;
                    companyTrack.sourceUrl = file;

                    FileInfo fileInfo = new FileInfo(file);
                    string fileName = fileInfo.Name;
                    if (isImpotyDevice)
                        companyTrack.attributes.Add("parentNode", RequestUrlEncode(importDirPath));
                    else
                        companyTrack.attributes.Add("albumId", RequestUrlEncode(importDirPath));
                    companyTrack.attributes.Add("sessionId", GenerateSessionIdCode(7));
                    companyTrack.attributes.Add("fileName", RequestUrlEncode(fileName));
                    companyTrack.attributes.Add("size", fileInfo.Length.ToString());
                    importTrackList.Add(companyTrack);
                }
                Trace.TraceInformation(string.Format("ImportDocument HttpPhoto Start"));
                return ImportHttpData(importTrackList, 8).ToString();
            }
            catch (Exception ex)
            {
                Trace.TraceInformation(string.Format("Import HttpPhoto Exception:{0} ", ex.StackTrace));
            }
            return "";
        }

        /// <summary>
        /// 如果是tiff格式的图片那么在导入之前将其转化为jpg格式的图片
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private string ImageFormatConversion(string filePath)
        {
            // A missing file yields an empty string. Any extension other than .tiff returns the
            // path unchanged; the comparison is in lower case, so .TIFF matches but .tif does not.
            if (!File.Exists(filePath))
                return "";
            FileInfo fileInfo = new FileInfo(filePath);
            if (!fileInfo.Extension.ToLower().EndsWith(".tiff"))
            {
                return filePath;
            }
            string fileName = HttpTools.ClearExistExtensionName(fileInfo.Name);
            // The file is copied into the application cache path under fileName plus ".jpg". The
            // copy path is returned even when CopyFile reports a non-zero result, which is only
            // traced.
            string copyTo = Path.Combine(Utilities.AppTool.ApplicationTool.GetApplicationCachePath(), fileName + ".jpg");
            int copyResult = Utilities.FileOperation.FileTool.CopyFile(filePath, copyTo, null);
            if (copyResult != 0)
            {
                Trace.TraceInformation(string.Format("ImageFormatConversion Copy Exception copyResult:{0}", copyResult));
            }
            return copyTo;
        }
        /// <summary>
        /// Convert.ChangeType on the album list succeeds only when T is exactly
        /// List&lt;HttpPhotoAlbumModel&gt;, or when the parsed list is null and T is a reference
        /// type. Any other T throws InvalidCastException, which is caught and returned as
        /// default(T).
        /// </summary>
        public override T Query<T>()
        {
            if (string.IsNullOrEmpty(_requestIP))
            {
                Trace.TraceInformation(string.Format("ADPhoto Query _requestIP is NULL"));
                return default(T);
            }
            try
            {
                return (T)Convert.ChangeType(RequestAlbumPhotoList(), typeof(T));
            }
            catch (Exception ex)
            {
                Trace.TraceInformation(string.Format("ADPhoto Query Error:" + ex.StackTrace));
                return default(T);
            }
        }
        /// <summary>
        /// The same conversion rule applies here with HttpPhotoRoot: T must be that type, and a
        /// null photo root gives default(T) without converting.
        /// </summary>
        public override T QueryList<T>(string listId, int start, int count)
        {
            try
            {
                HttpPhotoRoot photoRoot = RequestPhotoList(listId, start, count);
                if (photoRoot == null)
                {
                    return default(T);
                }
                return (T)Convert.ChangeType(photoRoot, typeof(T));
            }
            catch (Exception ex)
            {
                Trace.TraceInformation(string.Format("ADPhoto QueryList Error:" + ex.StackTrace));
                return default(T);
            }
        }
        public override void StopQuery()
        {

        }
        /// <summary>
        /// Returns null for any argument that is not an HttpPhotoModel, and null or a partial
        /// result when an exception is caught.
        /// </summary>
        public override byte[] GetThumbnailData(object thumbnail)
        {
            byte[] queryResult = null;
            try
            {
                HttpPhotoModel photo = thumbnail as HttpPhotoModel;
                if (photo == null) return queryResult;
                string requestUrl = String.Format(AdHttpRequestURLManager.getInstance().requestThumbnailURL, _requestIP, photo.thumbnailUrl);
                queryResult = RequestHttpByteData(requestUrl, 10000, "Get", "");
                // A null reply, or one of exactly 64 bytes, triggers a second request built from
                // photo.url and the photo-thumbnail template. That second reply is returned as it
                // is, even if it is also null.
                if (queryResult == null || queryResult.Length == 64)
                {
                     requestUrl = String.Format(AdHttpRequestURLManager.getInstance().requestPhotoThumbnailURL, _requestIP, photo.url);
                     queryResult = RequestHttpByteData(requestUrl, 10000, "Get", "");
                }
            }
            catch (Exception ex)
            {
                Trace.TraceInformation("QueryPhotoThumbnail exception:" + ex.Message);
            }
            return queryResult;
        }
        /// <summary>
        /// Returns null without any request when albumId is empty or when start or count is
        /// negative; zero is allowed for both.
        /// </summary>
        private HttpPhotoRoot RequestPhotoList(string albumId, int start, int count)
        {
            if (string.IsNullOrEmpty(albumId) || start < 0 || count < 0)
            {
                Trace.TraceInformation(string.Format("argument error albumId:{0} == start{1} == count{2}", albumId, start, count));
                return null;
            }
            // The album id and the paging window are serialized into the POST body, and the reply
            // is parsed straight into HttpPhotoRoot.
            string requestData = SerializerHelper.SerializerObject(new Core.AndroidSupport.Model.RequestModel.AlbumRequestTrack() { albumId = albumId, start = start, count = count });
            if (string.IsNullOrEmpty(requestData))
            {
                Trace.TraceInformation(string.Format("requestData is NULL"));
                return null;
            }
            string sectionIPStr = string.Format(AdHttpRequestURLManager.getInstance().requestPhotoListURL, _requestIP);
            return SerializerHelper.DeserializeObject<HttpPhotoRoot>(RequestHttpData(sectionIPStr, 10000, "POST", requestData, true));
        }
        /// <summary>
        /// Sends a GET for the album list and parses the reply, which Query then converts to the
        /// caller's type.
        /// </summary>
        private List<HttpPhotoAlbumModel> RequestAlbumPhotoList()
        {
            string sectionIPStr = string.Format(AdHttpRequestURLManager.getInstance().requestPhotoAlbumURL, _requestIP);
            Trace.TraceInformation(string.Format("Start RequestAlbumPhotoList"));
            return SerializerHelper.DeserializeObject<List<HttpPhotoAlbumModel>>(RequestHttpData(sectionIPStr, 10000, "GET", "", true));
        }
        /// <summary>
        /// Delete calls this once per batch. An empty body skips the request and returns an empty
        /// string. This call passes 30000 where the other requests in this class pass 10000.
        /// </summary>
        private string DeletePhoto(string requestData)
        {
            if (string.IsNullOrEmpty(requestData))
            {
                Trace.TraceInformation(string.Format("requestData is NULL"));
                return "";
            }
            string sectionIPStr = string.Format(AdHttpRequestURLManager.getInstance().requestPhotoDelURL, _requestIP);
            Trace.TraceInformation(string.Format("Start DeletePhoto deleteItem{0}", requestData));
            return RequestHttpData(sectionIPStr, 30000, "POST", requestData, true);
        }

        /// <summary>
        /// Returns the parsed reply, or null when the reply is empty or an exception is caught.
        /// </summary>
        public HttpCreatePhotoGroupTrack CreateAlbumGroup(string albumName)
        {
            try
            {
                string requestData = SerializerHelper.SerializerObject(new CreatePhotoAlbumTrack { albumName = albumName });
                string sectionIPStr = string.Format(AdHttpRequestURLManager.getInstance().requestPhotoAlbumCreateURL, _requestIP);

                string requestResult = RequestHttpData(sectionIPStr, 10000, "POST", requestData, true);
                HttpCreatePhotoGroupTrack t = null;
                if (!string.IsNullOrEmpty(requestResult))
                {
                    t = SerializerHelper.DeserializeObject<HttpCreatePhotoGroupTrack>(requestResult);

                }
                else
                {
                    Trace.TraceInformation("Create Photo Album Result:" + false.ToString() + requestResult);
                }
                return t;
            }
            catch (Exception ex)
            {
                Trace.TraceInformation("RenameAlbumGroup exception:" + ex.Message);
                return null;
            }
        }
        public HttpPhotoAlbumModel RenameAlbumGroup(string oldName, string newName)
        {
            return null;
        }

        /// <summary>
        /// Filter the phone's duplicate photo
        /// </summary>
        /// <param name="eventModel"></param>
        private void DistinctData(List<string> eventModel)
        {
            // Formats the duplicate-check URL and hands it to FilesDistinct along with the
            // caller's list. ImportDocument then checks that same list object afterwards.
            string IPAddress = string.Format(AdHttpRequestURLManager.getInstance().requestPhotoeigenURL, _requestIP);
            FilesDistinct(eventModel, IPAddress);
        }

    }
}
