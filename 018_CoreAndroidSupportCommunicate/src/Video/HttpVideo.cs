/*
 * Talks to a phone's video service over HTTP. It lists albums and the videos in one album,
 * downloads videos to a local folder, uploads local files, deletes videos in batches, erases all
 * videos and fetches thumbnails. Most methods format an endpoint from AdHttpRequestURLManager with
 * the device address held by the base class, then pass the request to base helpers such as
 * RequestHttpData, ExportHttpData or ImportHttpData. Errors are mostly logged with Trace and
 * returned as null, default, false or an empty string, so callers must check results. Import is
 * the only method that keeps state across a call, through TransferSuccessCount and a temporary
 * event subscription.
 */
using DllRegSvrLibrary.Serializa;
using Core.AndroidSupport.Model;
using Core.AndroidSupport.Model.RequestModel;
using Core.AndroidSupport.Utility;
using calriVio.HttpLib;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Utilities.FileOperation;
namespace Core.AndroidSupport.Communicate.Video
{
    /// <summary>
    /// Video-specific BaseHttpCommunicate; its generic query methods work only when T matches the
    /// list type they build.
    /// </summary>
    public class HttpVideo : BaseHttpCommunicate
    {
        /// <summary>
        /// The address goes to the base class, and the methods below read it back as _requestIP
        /// when formatting endpoints.
        /// </summary>
        public HttpVideo(string ip)
            : base(ip)
        {
        }

        /// <summary>
        /// 请求视频专辑列表的数据
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public override T Query<T>()
        {
            // Stays null if the request or the parsing fails, so the caller gets null rather than
            // an empty list.
            List<HttpVideoAlbumModel> list = null;
            string requestURL = string.Format(AdHttpRequestURLManager.getInstance().requestVideoAlbumURL, _requestIP);
            Trace.TraceInformation(string.Format("Start Query Video"));
            try
            {
                // POST with an empty body and a 10000 timeout; the reply text is parsed as a JSON
                // array of albums.
                list = SerializerHelper.DeserializeObject<List<HttpVideoAlbumModel>>(RequestHttpData(requestURL, 10000, "POST", "", true));
                if (list != null)
                {
                    Trace.TraceInformation("Query Video videoalbumlist:" + list.Count.ToString());
                }
            }
            catch (Exception exception)
            {
                Trace.TraceInformation("Query http video exception:" + exception.Message);
            }
            // T must be exactly List<HttpVideoAlbumModel>. A List is not IConvertible, so
            // Convert.ChangeType returns it only when the types match and throws outside the try
            // otherwise; after a failed request it returns null for that reference type.
            return (T)Convert.ChangeType(list, typeof(T));
        }
        /// <summary>
        /// 请求视频数据
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="albumId">专辑ID</param>
        /// <param name="start">开始位置</param>
        /// <param name="count">请求个数</param>
        /// <returns></returns>
        public override T QueryList<T>(string albumId, int start, int count)
        {
            // Zero is accepted for start and count; only a missing album id or a negative number
            // is rejected. For example, albumId "", start 0, count 20 returns default(T) with no
            // request.
            if (string.IsNullOrEmpty(albumId) || start < 0 || count < 0)
            {
                Trace.TraceInformation(string.Format("videolist argument error albumId:{0} == start{1} == count{2}"
                    , albumId, start, count));
                return default(T);
            }
            List<HttpVideoModel> list = null;
            try
            {
                // The paging values travel in a JSON body built from AlbumRequestTrack, not in the
                // URL.
                string requestData = SerializerHelper.SerializerObject(new AlbumRequestTrack()
                {
                    albumId = albumId,
                    start = start,
                    count = count
                });
                // An empty serialization result stops the call before any network request.
                if (string.IsNullOrEmpty(requestData))
                {
                    Trace.TraceInformation(string.Format("videolist requestData is NULL"));
                    return default(T);
                }
                string requestURL = string.Format(AdHttpRequestURLManager.getInstance().requestVideoListURL, _requestIP);
                HttpVideoModelList requestList = SerializerHelper.DeserializeObject<HttpVideoModelList>(RequestHttpData(requestURL, 10000, "POST", requestData, true));
                // The reply wraps the videos in a list field; a reply without it leaves list null,
                // the same as a failed request.
                if (requestList != null && requestList.list != null)
                {
                    list = requestList.list;
                    Trace.TraceInformation("Query Video VideoList:" + requestList.list.Count.ToString());
                }
            }
            catch (Exception exception)
            {
                Trace.TraceInformation("Query http videolist exception:" + exception.Message);
            }
            // Same conversion rule as Query: T must be List<HttpVideoModel>, and a failure yields
            // null.
            return (T)Convert.ChangeType(list, typeof(T));
        }

        /// <summary>
        /// 导出视频
        /// </summary>
        /// <param name="targetPath"></param>
        /// <param name="exportObject"></param>
        /// <returns></returns>
        public override string Export(string targetPath, object exportObject)
        {
            try
            {
                List<HttpVideoModel> exportlist = null;
                // Accepts either a whole list or a single HttpVideoModel, which is wrapped in a
                // one-item list. Any other object, or an empty list, ends at the check below with
                // "".
                if (exportObject is List<HttpVideoModel>)
                {
                    exportlist = exportObject as List<HttpVideoModel>;
                }
                else
                {
                    HttpVideoModel mediamodel = exportObject as HttpVideoModel;
                    if (mediamodel != null)
                    {
                        exportlist = new List<HttpVideoModel>();
                        exportlist.Add(mediamodel);
                    }
                }
                if (exportlist == null || exportlist.Count == 0)
                {
                    Trace.TraceInformation(string.Format("Export HttpVideo Failed:importFiles is NULL"));
                    return "";
                }
                List<ExportRequestEntity> requestEntities = new List<ExportRequestEntity>();
                foreach (var item in exportlist)
                {
                    ExportRequestEntity requestEntity = new ExportRequestEntity();
                    requestEntity.fileName = item.name;
                    requestEntity.fileSize = item.size;
                    // Each video gets its own download endpoint built from the device address and
                    // its downloadUrl, while all entries share targetPath as the destination.
                    string requestUrl = string.Format(AdHttpRequestURLManager.getInstance().requestDownloadURL, _requestIP, item.downloadUrl);
                    requestEntity.requestUrl = requestUrl;
                    requestEntity.ip = _requestIP;
                    requestEntity.exportUrl = targetPath;
                    requestEntities.Add(requestEntity);
                }
                // The transfer and the returned string come from the base ExportHttpData.
                return ExportHttpData(targetPath, requestEntities, 11);
            }
            catch (Exception exception)
            {
                Trace.TraceInformation(string.Format("Export HttpVideo Exception:{0} ", exception.StackTrace));
                return "";
            }
        }

        private string FilterFileName(string target)
        {
            string path = "";
            string dir = "";
            string fileName = "";
            try
            {
                dir = Path.GetDirectoryName(target);
                fileName = Path.GetFileName(target);
                if (!string.IsNullOrEmpty(fileName))
                {
                    fileName = FileTool.GetAvailableFilePath(fileName);
                    path = Path.Combine(dir, fileName);
                }
                else
                {
                    path = target;
                }
            }
            catch (Exception)
            {
                path = target;
            }
            return path;
        }

        /// <summary>
        /// 导入视频
        /// </summary>
        /// <param name="importObject"></param>
        /// <returns></returns>
        public override string Import(object importObject)
        {

            // Reset on each call so the closing log counts only this import; the success handler
            // adds to it while ImportHttpData runs.
            TransferSuccessCount = 0;
            try
            {
                // Expects a list of local file paths; any other object gives "".
                List<string> importList = importObject as List<string>;
                if (importList == null || importList.Count == 0)
                {
                    Trace.TraceInformation(string.Format("Import HttpDocument importList is NULL"));
                    return "";
                }
                // The list is checked again after DistinctData passes it to FilesDistinct with
                // another device endpoint. If nothing is left, "0100" is returned and no upload is
                // made.
                DistinctData(importList);
                if (importList.Count == 0)
                {
                    return "0100";
                }
                List<ImportRequestEntity> requestEntities = new List<ImportRequestEntity>();
                // Every file is posted to the same upload endpoint; only the attributes differ.
                string requestUrl = string.Format(AdHttpRequestURLManager.getInstance().requestVideoUploadURL, _requestIP);


                Trace.TraceInformation("Import photo start, total count: " + importList.Count);
                foreach (var item in importList)
                {
                    ImportRequestEntity requestEntity = new ImportRequestEntity();
                    requestEntity.requestUrl = requestUrl;
                    requestEntity.ip = _requestIP;
                    requestEntity.sourceUrl = item;
                    // FileInfo.Length throws for a missing file, and the outer catch then turns
                    // the whole import into "".
                    FileInfo info = new FileInfo(item);
                    string fileName = info.Name;
                    string fileSize = info.Length.ToString();
                    // Each file gets its own session id and a fixed album id. The name goes
                    // through RequestUrlEncode, while the size is plain decimal text.
                    requestEntity.attributes.Add("sessionId", GenerateSessionIdCode());
                    requestEntity.attributes.Add("albumId", "phonetransfer_video_albumId");
                    requestEntity.attributes.Add("fileName", RequestUrlEncode(fileName));
                    requestEntity.attributes.Add("size", fileSize);
                    requestEntities.Add(requestEntity);

                }

                // The handler is attached only while ImportHttpData runs, so each reported success
                // adds its count to TransferSuccessCount.
                SingleTransferSuccessEvent += HttpDocument_SingleTransferSuccessEvent;
                string result = ImportHttpData(requestEntities, 11).ToString();
                SingleTransferSuccessEvent -= HttpDocument_SingleTransferSuccessEvent;

                Trace.TraceInformation("Import photo end, success count: " + TransferSuccessCount);
                return result;
            }
            catch (Exception exception)
            {
                Trace.TraceInformation(string.Format("Import HttpDocument Exception: {0}", exception.ToString()));
            }
            return "";
        }

        /// <summary>
        /// Adds the reported count whatever isSucess holds.
        /// </summary>
        private void HttpDocument_SingleTransferSuccessEvent(bool isSucess, int count, int totalCount)
        {
            TransferSuccessCount += count;
        }

        /// <summary>
        /// 删除视频
        /// </summary>
        /// <param name="deleteObject"></param>
        /// <returns></returns>
        public override string Delete(object deleteObject)
        {
            List<HttpVideoModel> deleteList = null;
            // Only a List<HttpVideoModel> is accepted; a single model or anything else returns ""
            // with no request.
            if ((deleteObject is List<HttpVideoModel>) == false)
            {
                return "";
            }
            string resultStr = "";
            deleteList = deleteObject as List<HttpVideoModel>;
            try
            {
                // Only the id of each video is sent to the device.
                List<HttpDeleteVideoModel> list = new List<HttpDeleteVideoModel>();
                foreach (var item in deleteList)
                {
                    HttpDeleteVideoModel model = new HttpDeleteVideoModel();
                    model.id = item.id;
                    list.Add(model);
                }
                // Batches of 100. For 250 ids, times is 2 plus 1 for the remainder of 50, giving
                // ranges 0–99, 100–199 and 200–249. For exactly 200 ids the remainder is 0 and
                // both batches are full. An empty list runs no batch and returns "".
                int eachCount = 100;
                int times = list.Count / eachCount;
                int remainderCount = list.Count % eachCount;
                if (remainderCount > 0)
                {
                    times += 1;
                }
                for (int i = 0; i < times; i++)
                {
                    HttpDeleteVideoList requestTask = new HttpDeleteVideoList();
                    List<HttpDeleteVideoModel> modelList = new List<HttpDeleteVideoModel>();
                    // Only the last batch can be short, and only when there is a remainder.
                    if (i == times - 1 && remainderCount > 0)
                    {
                        modelList = list.GetRange(eachCount * i, remainderCount);
                    }
                    else
                    {
                        modelList = list.GetRange(eachCount * i, eachCount);
                    }
                    requestTask.delVideoData = modelList;
                    string requestData = SerializerHelper.SerializerObject(requestTask);
                    // Stops at the first batch that fails to serialize and returns "", even after
                    // earlier batches were already posted.
                    if (string.IsNullOrEmpty(requestData))
                    {
                        Trace.TraceInformation(string.Format("delete videolist requestData is NULL"));
                        return "";
                    }
                    string requestURL = string.Format(AdHttpRequestURLManager.getInstance().requestVideoDelURL, _requestIP);
                    Trace.TraceInformation(string.Format("Start Delete VideoList"));
                    // Each batch overwrites resultStr, so the method returns the reply to the last
                    // batch only.
                    resultStr = RequestHttpData(requestURL, 10000, "POST", requestData, true);
                }
            }
            catch (Exception exception)
            {
                Trace.TraceInformation("Delete http videolist exception:" + exception.Message);
            }
            return resultStr;
        }

        /// <summary>
        /// Hands the video erase endpoint to the base EraseDeviceData; a false result is logged and
        /// returned.
        /// </summary>
        public override bool EraseDevice()
        {
            string erasePhotoURL = string.Format(AdHttpRequestURLManager.getInstance().requestVideoEraseURL, _requestIP);
            Trace.TraceInformation("Start EraseDevice HttpVideo");
            bool isSuccess = EraseDeviceData(erasePhotoURL);

            if (!isSuccess)
            {
                Trace.TraceInformation("EraseDevice HttpVideo Failed");
            }
            return isSuccess;
        }

        public override void StopQuery()
        {
        }

        /// <summary>
        /// Fetches raw thumbnail bytes with a GET after encoding the thumbnail path with
        /// CNUrlEncode. Returns null on any exception, including a null video.
        /// </summary>
        public byte[] QueryVideoArtWork(HttpVideoModel video)
        {
            byte[] result = null;
            try
            {
                string requestURL = string.Format(AdHttpRequestURLManager.getInstance().requestVideoThumbnailURL, _requestIP, CNUrlEncode(video.thumbnailUrl));
                result = RequestHttpByteData(requestURL, 10000, "Get", "");
            }
            catch (Exception exception)
            {
                Trace.TraceInformation("Query http videoArtWork exception:" + exception.Message);
            }
            return result;
        }

        /// <summary>
        /// Builds the endpoint that FilesDistinct uses to filter the import list; Import then
        /// checks whether anything remains.
        /// </summary>
        private void DistinctData(List<string> eventModel)
        {
            string url = string.Format(AdHttpRequestURLManager.getInstance().requestVedioeigenURL, _requestIP);
            FilesDistinct(eventModel, url);
        }
    }
}
