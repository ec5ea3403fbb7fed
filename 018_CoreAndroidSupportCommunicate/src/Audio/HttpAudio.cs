/*
 * Moves audio tracks between this host and an Android device over HTTP. Every request URL comes
 * from formatting a template from AdHttpRequestURLManager with the device IP given to the
 * constructor. Deletes go out in batches of 100 ids, and each id the device confirms is reported
 * separately. Imports first pass the local paths through the device's duplicate check, then hand
 * upload descriptors to the shared import routine while a temporarily attached handler counts
 * successes. Query pages through the track list with QueryList until the device reports a start of
 * -1. The generic results convert only when T is exactly the list or root type being built.
 */
using Core.AndroidSupport.Model;
using Core.AndroidSupport.Model.RequestModel;
using Core.AndroidSupport.Utility;
using calriVio.HttpLib;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace Core.AndroidSupport.Communicate.Audio
{
    /// <summary>
    /// Depends on the base class for the HTTP calls, for the device IP in _requestIP and for the
    /// transfer events it raises.
    /// </summary>
    public class HttpAudio : BaseHttpCommunicate
    {
        public HttpAudio(string requestIP): base(requestIP)
        {

        }


        /// <summary>
        ///  删除方法
        /// </summary>
        /// <param name="deleteObject"></param>
        /// <returns></returns>
        public override string Delete(object deleteObject)
        {
            List<HttpAudioModel> audio = null;
            // Null also fails this type test, so both null and a wrong type return an empty string
            // without contacting the device.
            if (!(deleteObject is List<HttpAudioModel>))
            {
                Trace.TraceError(string.Format("delete audiolist deleteObject is NULL"));
                return "";
            }
            string httpCallBack = "";
            audio = (deleteObject as List<HttpAudioModel>);

            try
            {
                // Only the id of each model is sent to the device.
                List<HttpAudioDeleteItemTrack> audioTracks = new List<HttpAudioDeleteItemTrack>();
                foreach (HttpAudioModel dc in audio)
                {
                    HttpAudioDeleteItemTrack dataItem = new HttpAudioDeleteItemTrack();
                    dataItem.id = dc.id;

                    audioTracks.Add(dataItem);
                }

                int resultCount = 0;//请求response中返回的成功删除的个数

                // Ids are sent in chunks of 100. With 250 ids, cutcount1 is 2 and cutcount2 is 50,
                // so cutcount1 becomes 3 batches covering 0-99, 100-199 and 200-249. With exactly
                // 200 ids the remainder is 0 and two full batches go out. An empty list sends no
                // request.
                int cutcount = 100;//一次删除的条数
                int cutcount1 = audioTracks.Count / cutcount;
                int cutcount2 = audioTracks.Count % cutcount;
                if (cutcount2 > 0)
                {
                    cutcount1++;
                }

                for (int i = 0; i < cutcount1; i++)
                {
                    HttpAudioDeleteTrack reqAudio = new HttpAudioDeleteTrack();
                    List<HttpAudioDeleteItemTrack> dc = new List<HttpAudioDeleteItemTrack>();

                    // Only the last batch can be short, and only when the count is not a multiple
                    // of 100.
                    if (i == cutcount1 - 1 && cutcount2 > 0)
                    {
                        dc = audioTracks.GetRange(cutcount * i, cutcount2);
                    }
                    else
                    {
                        dc = audioTracks.GetRange(cutcount * i, cutcount);
                    }
                    reqAudio.delAudioData = dc;


                    string requestData = DllRegSvrLibrary.Serializa.SerializerHelper.SerializerObject(reqAudio);
                    // Returning here abandons the remaining batches and skips the final success
                    // event, even if earlier batches were already deleted.
                    if (string.IsNullOrEmpty(requestData))
                    {
                        Trace.TraceInformation(string.Format("delete audiolist requestData is NULL"));
                        return "";
                    }

                    string requestDeleteAudioURL = string.Format(AdHttpRequestURLManager.getInstance().requestAudioDeleteURL, _requestIP);
                    // httpCallBack is overwritten on each batch, so the method returns the raw
                    // response of the last batch sent.
                    httpCallBack = RequestHttpData(requestDeleteAudioURL, 10000, "POST", requestData, true);

                    // The response is read as the list of ids the device deleted. A response that
                    // does not deserialize counts as zero deletions for this batch.
                    List<string> deleteIDs = DllRegSvrLibrary.Serializa.SerializerHelper.DeserializeObject<List<string>>(httpCallBack);
                    if (deleteIDs != null)
                    {
                        foreach (string id in deleteIDs)
                        {
                            // Listeners hear about each confirmed id separately, so they can drop
                            // tracks one at a time.
                            this.OnSingleDeleteADTrackEvent(id);
                        }
                    }
                    resultCount += deleteIDs == null ? 0 : deleteIDs.Count;

                }
                Trace.TraceInformation(string.Format("Start Delete audiolist :" + resultCount));

                int successCount = resultCount;
                // One summary event reports confirmed deletions against the number requested, for
                // example 98 of 100.
                this.OnSingleTransferSuccessEvent(true, successCount, audioTracks.Count);

            }
            catch (Exception ex)
            {

                // The exception is swallowed, and the response from the last completed batch is
                // still returned.
                Trace.TraceInformation("Delete http audiolist exception:" + ex.Message);
            }
            return httpCallBack;
        }

        public override bool EraseDevice()
        {
            string requestURL = String.Format(AdHttpRequestURLManager.getInstance().requestAudioEraseURL, _requestIP);
            Trace.TraceInformation("Start EraseDevice HttpAudio");
            // The base class EraseDeviceData performs the request; the result is only logged here
            // and passed back.
            bool isStatus = EraseDeviceData(requestURL);
            if (!isStatus)
            {
                Trace.TraceInformation("EraseDevice HttpAudio Failed");
            }
            return isStatus;
        }

        public override string Export(string targetPath, object exportObject)    
        {
            try
            {
                List<HttpAudioModel> httpAudios = null;
                // Accepts either a list or a single model, which is wrapped into a one-item list.
                // Anything else, including null, ends with an empty string.
                if (exportObject is List<HttpAudioModel>)
                {
                    httpAudios = exportObject as List<HttpAudioModel>;
                }
                else
                {
                    HttpAudioModel audioItem = exportObject as HttpAudioModel;
                    if (audioItem != null)
                    {
                        httpAudios = new List<HttpAudioModel>();
                        httpAudios.Add(audioItem);
                    }
                }

                if (httpAudios == null || httpAudios.Count == 0)
                {
                    Trace.TraceInformation(string.Format("Export HttpAudio Failed:importFiles is NULL"));
                    return "";
                }

                List<ExportRequestEntity> exportEntityList = new List<ExportRequestEntity>();
                foreach (HttpAudioModel httpAudioItem in httpAudios)
                {
                    ExportRequestEntity item = new ExportRequestEntity();
                    item.fileName = httpAudioItem.displayName;
                    item.fileSize = httpAudioItem.size;
                    // The download URL template takes the device IP and the track's own
                    // downloadUrl. The same target folder is copied onto every entity.
                    string requestDataURL = string.Format(AdHttpRequestURLManager.getInstance().requestDownloadURL, _requestIP, httpAudioItem.downloadUrl);
                    item.requestUrl = requestDataURL;
                    item.ip = _requestIP;
                    item.exportUrl = targetPath;
                    exportEntityList.Add(item);
                }
                Trace.TraceInformation(string.Format("HttpAudio Start Export"));
                // The shared export routine runs the transfer under the AUDIO category, and its
                // string result is returned unchanged.
                return ExportHttpData(targetPath, exportEntityList, (int)Project.Enums.Data.DataCategory.AUDIO, false);
            }
            catch (Exception exc)
            {
                Trace.TraceInformation(string.Format("Export Audio Exception:{0} ", exc.StackTrace));
            }

            return "";
        }

        public override string Import(object importObject)
        {
            // Reset here so the count logged at the end covers only this call.
            TransferSuccessCount = 0;
            string httpCallBack = "";
            try
            {
                // The items are local file paths.
                List<string> importList = importObject as List<string>;
                if (importList == null || importList.Count==0)
                {
                    Trace.TraceInformation(string.Format("Import HttpAudio importList is NULL"));
                    return httpCallBack;
                }

                // Import checks the same list object again after this call. If no paths remain,
                // "0100" is returned and nothing is uploaded.
                DistinctData(importList);
                if (importList.Count == 0)
                {
                    httpCallBack = "0100";
                    return httpCallBack;
                }

                List<ImportRequestEntity> importFiles = new List<ImportRequestEntity>();
                string requestImportAudioURL = string.Format(AdHttpRequestURLManager.getInstance().requestAudioUploadURL, _requestIP);

                Trace.TraceInformation("Import audio start, total count: " + importList.Count.ToString());

                foreach (string item in importList)
                {
                    ImportRequestEntity importFile = new ImportRequestEntity();
                    importFile.requestUrl = requestImportAudioURL;
                    importFile.ip = _requestIP;
                    importFile.sourceUrl = item;

                    // FileInfo.Length throws for a missing file. That lands in the catch below,
                    // and the whole import returns an empty string before any upload.
                    FileInfo fi = new FileInfo(item);
                    string displayName = fi.Name;
                    string fileSize = fi.Length.ToString();

                    // Each upload carries a 7-character code from GenerateSessionIdCode, a fixed
                    // albumId, the URL-encoded file name and the byte size as a decimal string.
                    importFile.attributes.Add("sessionId", GenerateSessionIdCode(7));
                    importFile.attributes.Add("albumId", "phonetransfer_audio_albumId");
                    importFile.attributes.Add("fileName", RequestUrlEncode(displayName));
                    importFile.attributes.Add("size", fileSize);

                    importFiles.Add(importFile);
                }

                // The handler is attached only around ImportHttpData, so TransferSuccessCount sums
                // just the counts reported during this import.
                SingleTransferSuccessEvent += new SingleTransferSuccessHandler(HttpAudio_SingleTransferSuccessEvent);
                httpCallBack = ImportHttpData(importFiles, (int)Project.Enums.Data.DataCategory.AUDIO).ToString();
                SingleTransferSuccessEvent -= new SingleTransferSuccessHandler(HttpAudio_SingleTransferSuccessEvent);


                Trace.TraceInformation("Import audio end, success count: " + TransferSuccessCount.ToString());

                return httpCallBack;
            }
            catch (Exception ex)
            {
                Trace.TraceInformation(string.Format("Import HttpAudio Exception:{0} ", ex.StackTrace));
            }
            
            return "";
        }
        /// <summary>
        /// Adds each reported count and ignores the success flag and the total.
        /// </summary>
        private void HttpAudio_SingleTransferSuccessEvent(bool isSucess, int count, int totalCount)
        {
            TransferSuccessCount += count;
        }

        /// <summary>
        ///  Query Audio
        /// </summary>
        public override T Query<T>()
        {
            try
            {
                List<HttpAudioModel> audioPhotos = new List<HttpAudioModel>();
                int start = 0;
                // Pages hold 100 tracks. Each reply carries the start to request next, and -1 once
                // the list is finished.
                int count = 100;
                

                int requestStart = 0;
                HttpAudioRoot state = null;
                do
                {
                    requestStart = start;
                    state = this.QueryList<HttpAudioRoot>(null, requestStart, count);
                    // A failed or empty page ends the loop, keeping the tracks collected so far.
                    if (state == null || state.list == null)
                    {
                        break;
                    }
                    start = state.start;
                    state.list.ForEach(p => { audioPhotos.Add(p); });

                } while (state.start != -1);


                Trace.TraceInformation(string.Format("Start requestAudioAlbumURL count:{0}", audioPhotos.Count));
                // Convert.ChangeType returns the list itself only when T is exactly
                // List<HttpAudioModel>. Any other T throws, and the catch turns that into
                // default(T).
                return (T)Convert.ChangeType(audioPhotos, typeof(T));
            }
            catch (Exception)
            {
                return default(T);
            }
        }

        public override T QueryList<T>(string albumId, int start, int count)
        {
            try
            {
                // Negative paging values are refused locally, without a request.
                if (start < 0 || count < 0)
                {
                    Trace.TraceInformation(string.Format("argument error albumId:{0} == start{1} == count{2}", albumId, start, count));
                    return default(T);
                }

                AlbumRequestTrack albumRequestTrack = new AlbumRequestTrack();
                // albumId is sent as given; Query passes null.
                albumRequestTrack.albumId = albumId;
                albumRequestTrack.count = count;
                albumRequestTrack.start = start;
                string requestTrackStr = DllRegSvrLibrary.Serializa.SerializerHelper.SerializerObject(albumRequestTrack);
                if (string.IsNullOrEmpty(requestTrackStr))
                {
                    Trace.TraceInformation(string.Format("requestData is NULL"));
                    return default(T);
                }
                string requestDataURL = string.Format(AdHttpRequestURLManager.getInstance().requestAudioListURL, _requestIP);
                string audioListStr = RequestHttpData(requestDataURL, 10000, "POST", requestTrackStr, true);
                // A response that does not deserialize gives null, which ChangeType passes through
                // as null when T is a reference type.
                HttpAudioRoot httpAudioRoot = DllRegSvrLibrary.Serializa.SerializerHelper.DeserializeObject<HttpAudioRoot>(audioListStr);

                return (T)Convert.ChangeType(httpAudioRoot, typeof(T));
            }
            catch (Exception exc)
            {
                Trace.TraceInformation(string.Format("HttpAudio requestAudioAlbumURL Exception:{0}", exc.StackTrace));
                return default(T);
            }
        }

        public override void StopQuery()
        {
            
        }
        /// <summary>
        /// /Audio相册 
        /// </summary>
        /// <returns></returns>
        public T RequestAudioAlbumList<T>()
        {
            try
            {
                string requestDataURL = String.Format(AdHttpRequestURLManager.getInstance().requestAudioAlbumURL, _requestIP);
                Trace.TraceInformation(string.Format("Start requestAudioAlbumURL"));

                // A GET with an empty body. T must be List<HttpAudioAlbumModel> for the conversion
                // to succeed.
                string audioAlbumListStr = RequestHttpData(requestDataURL, 10000, "GET","",true);
                List<HttpAudioAlbumModel> audioAlbum = DllRegSvrLibrary.Serializa.SerializerHelper.DeserializeObject<List<HttpAudioAlbumModel>>(audioAlbumListStr);

                return (T)Convert.ChangeType(audioAlbum, typeof(T));
            }
            catch (Exception exc)
            {
                Trace.TraceInformation(string.Format("requestAudioAlbumURL Exception:{0}", exc.StackTrace));
                return default(T);
            }
        }

        public byte[] QueryAudioArtWork(HttpAudioModel audio)
        {
            byte[] data = null;

            try
            {
                // The thumbnail template takes the device IP and the track's thumbnailUrl. A null
                // audio throws here and is caught, so data stays null.
                string requestDataURL = string.Format(AdHttpRequestURLManager.getInstance().requestAudioThumbnailURL, _requestIP, audio.thumbnailUrl);

                data = RequestHttpByteData(requestDataURL, 10000, "Get", "");
            }
            catch (Exception ex)
            {
                Trace.TraceInformation("Query http videoArtWork exception:" + ex.Message);
            }

            // Callers get null whenever building the URL or the request failed.
            return data;
        }


        private void DistinctData(List<string> eventModel)
        {
          // Uses the device's audio check endpoint, and the base FilesDistinct receives the
          // caller's own list object.
          string  requestDataURL = string.Format(AdHttpRequestURLManager.getInstance().requestAudioeigenURL, _requestIP);

            FilesDistinct(eventModel, requestDataURL);
        }
    }
}
