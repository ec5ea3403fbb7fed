/*
 * Moves contacts between this program and an Android device over HTTP, following the same pattern
 * as the call-log class: JSON bodies from SerializerHelper, URLs formatted with the device IP from
 * AdHttpRequestURLManager, and requests sent through the base class. Query pages through the
 * device's contacts, and each page's QueryList downloads head images for contacts flagged isImage
 * before returning. The combined list is kept in Data so that Import's DistinctData can drop
 * contacts already on the device. Import posts one contact per request with progress and result
 * events, Edit posts updates one by one, and Delete removes a batch in one request. The
 * UploadContatHeadImg overloads send an image file or byte array to the device's upload endpoint.
 */
using Core.AndroidSupport.Model;
using Core.AndroidSupport.Model.RequestModel;
using Core.AndroidSupport.Utility;
using DllRegSvrLibrary.Serializa;
using calriVio.HttpLib;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Utilities.AppTool;

namespace Core.AndroidSupport.Communicate.Contact
{
    public class HttpContact : BaseHttpCommunicate
    {
        public HttpContact(string requestIP): base(requestIP)
        {
        }

        /// <summary>
        /// Expects a List&lt;HttpContactModel&gt; and sends every id and rowContactId in one POST.
        /// The timeout argument allows half a second per contact with a 10-second floor, using
        /// integer division: 50 contacts give max(25, 10) * 1000 = 25000, while 5 contacts give
        /// max(2, 10) * 1000 = 10000.
        /// </summary>
        public override string Delete(object deleteObject)
        {
            string result = "";
            try
            {
                List<HttpContactModel> eventModelList = deleteObject as List<HttpContactModel>;
                if (eventModelList == null)
                {
                    Trace.TraceInformation(string.Format("Delete HttpContact is NULL"));
                    return result;
                }
                var requestPara = new HttpRequestDelContactTrack();
                requestPara.delContact = new List<HttpRequestDelContactItemTrack>();
                foreach (var item in eventModelList)
                {
                    requestPara.delContact.Add(new HttpRequestDelContactItemTrack()
                    {
                        id = item.id,
                        rowContactId = item.rowContactId
                    });
                }

                string requestData = SerializerHelper.SerializerObject(requestPara);
                var requestUrl = string.Format(AdHttpRequestURLManager.getInstance().requestContactDelURL, _requestIP);

                // 0.5s获取一条，预留10s
                Trace.TraceInformation("Start Delete HttpContact");
                var deleteMilliseconds = Math.Max(eventModelList.Count / 2, 10) * 1000;
                result = RequestHttpData(requestUrl, deleteMilliseconds, RequsetType.POST.ToString(), requestData, true);

                // Each string in the returned array is passed to OnSingleDeleteADTrackEvent, and
                // the array's length is reported as the success count against the number sent. A
                // reply that deserializes to null reports 0.
                var deleteFailedList = SerializerHelper.DeserializeObject<List<string>>(result);
                if (deleteFailedList != null)
                {                // 通知删除成功断点配置文件
                    for (int index = 0; index < deleteFailedList.Count; index++)
                    {
                        OnSingleDeleteADTrackEvent(deleteFailedList[index]);
                    }
                }
                var successCount = deleteFailedList == null ? 0 : deleteFailedList.Count;
                var totalCount = requestPara.delContact.Count;
                OnSingleTransferSuccessEvent(true, successCount, totalCount);
            }
            catch (Exception ex)
            {
                Trace.TraceInformation(string.Format("Delete HttpContact Exception:{0}", ex.StackTrace));
            }

            return result;
        }

        /// <summary>
        /// There is no try block here, so exceptions from EraseDeviceData reach the caller; a false
        /// result is only traced.
        /// </summary>
        public override bool EraseDevice()
        {
            var requestUrl = string.Format(AdHttpRequestURLManager.getInstance().requestContactEraseURL, _requestIP);
            Trace.TraceInformation("Start EraseDevice HttpContact");
            bool success = EraseDeviceData(requestUrl);
            if (!success)
            {
                Trace.TraceInformation("EraseDevice HttpContact Failed");
            }

            return success;
        }

        public override string Export(string targetPath, object exportObject)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Only null input returns "" early. An empty list still goes through DistinctData and then
        /// returns "0100", the same as a list emptied by dedup. Progress uses the post-dedup count,
        /// so with 8 remaining contacts the third reports 3/8*100 = 37.5. result ends up holding
        /// the last insert response.
        /// </summary>
        public override string Import(object importObject)
        {
            string result = "";
            var eventModel = importObject as List<HttpContactModel>;
            if (eventModel == null)
            {
                Trace.TraceInformation(string.Format("Import HttpContact is NULL"));
                return result;
            }

            double transferPercent = 0;
            try
            {
                // 删除重复数据
                DistinctData(eventModel);

                // 去重后，没有数据，则跳过
                if (eventModel.Count == 0)
                {
                    result = "0100";
                    return result;
                };

                int successCount = 0;
                double totalCount = eventModel.Count;
                Trace.TraceInformation("Import contact start, total count: " + totalCount);
                foreach (var item in eventModel)
                {
                    // Pauses 5 ms before each contact, whatever its outcome.
                    Thread.Sleep(5);
                    transferPercent += 1;
                    // The name announced for the item falls back from nickname to display name to
                    // the first phone number. It is null if the contact has none of these.
                    var transferName = item.nickname == null ? "" : item.nickname.value;
                    if (string.IsNullOrEmpty(transferName))
                    {
                        transferName = item.displayname == null ? "" : item.displayname.value;
                    }
                    if (string.IsNullOrEmpty(transferName))
                    {
                        transferName = item.phoneData?.FirstOrDefault()?.value;
                    }

                    // 用户在操作界面取消
                    if (this.IsSkip)
                    {
                        // Unlike the call-log import, only IsSkip is checked, and the check comes
                        // before the item event. Skipped contacts are therefore recorded and
                        // reported failed without being announced or sent, and without a progress
                        // event.
                        ResultDataManager.Instance.Record(TransmissionType.iOSContact, EnumTransferResult.Skip, item.displayname?.value);

                        OnImportFailedEvent((int)EnumContactType.AndroidContact, item);
                        continue;
                    }

                    OnSingleTransferItemEvent(transferName);
                    // The whole contact model is serialized as the request body.
                    string requestData = SerializerHelper.SerializerObject(item);
                    var requestUrl = string.Format(AdHttpRequestURLManager.getInstance().requestContactInsertURL, _requestIP);
                    result = RequestHttpData(requestUrl, 10000, RequsetType.POST.ToString(), requestData, true);

                    HttpContactModel importbackModel = null;
                    // A reply of exactly "001" is treated as a failure without being parsed. Any
                    // other reply counts as success only if it deserializes to a non-null
                    // HttpContactModel.
                    if (result != "001")
                    {
                        importbackModel = SerializerHelper.DeserializeObject<HttpContactModel>(result);
                    }

                    OnTransferProgressEvent((transferPercent / totalCount) * 100);
                    if (importbackModel != null)
                    {
                        OnSingleTransferSuccessEvent(true, 1, eventModel.Count);
                        successCount += 1;
                    }
                    else
                    {
                        OnImportFailedEvent((int)EnumContactType.AndroidContact, item);

                        OnSingleTransferSuccessEvent(false, 0, eventModel.Count);

                        ResultDataManager.Instance.Record(TransmissionType.iOSContact, EnumTransferResult.Fail, item.displayname?.value);
                    }
                }
                
                Trace.TraceInformation("Import contact end, success count: " + successCount);
            }
            catch (Exception ex)
            {

                // 通知报告, 导入失败， 没有导入成功的为失败数据
                for (int i = (int)transferPercent; i < eventModel.Count; i++)
                {
                    // transferPercent was already incremented for the contact in progress, so this
                    // loop starts after that contact. A throw inside DistinctData leaves the
                    // counter at 0, so every remaining contact is reported failed.
                    OnImportFailedEvent((int)EnumContactType.AndroidContact, eventModel[i]);
                }

                Trace.TraceInformation(string.Format("Import HttpContact Exception:{0}", ex.StackTrace));
            }

            return result;
        }

        /// <summary>
        /// Requests 900 contacts per page, following the start value each response returns until it
        /// is -1 or a page comes back null or without a list. Each QueryList call also downloads
        /// head images for that page. Data is set before the cast, so it holds the list even when T
        /// is not exactly List&lt;HttpContactModel&gt; and default(T) is returned.
        /// </summary>
        public override T Query<T>()
        {
            try
            {
                List<HttpContactModel> contactList = new List<HttpContactModel>();
                int start = 0;
                int everyCount = 900; // 每次获取数量
                Trace.TraceInformation(string.Format("Start requestContactListURL count:{0}", everyCount));
                int responseStart = 0;
                HttpContactRoot httpContactRoot = null;
                do
                {
                    responseStart = start;
                    httpContactRoot = QueryList<HttpContactRoot>(null, responseStart, everyCount);
                    if (httpContactRoot == null || httpContactRoot.list == null)
                    {
                        break;
                    }
                    start = httpContactRoot.start;
                    httpContactRoot.list.ForEach(p =>
                    {
                        contactList.Add(p);
                    });
                } while (httpContactRoot.start != -1);

                Trace.TraceInformation(string.Format("End requestContactListURL count:{0}", contactList?.Count));
                this.Data = contactList;

                return (T)Convert.ChangeType(contactList, typeof(T));
            }
            catch (Exception)
            {
                return default(T);
            }
        }

        /// <summary>
        /// Builds the same page request as the call-log version, with 100000 as the timeout
        /// argument; listId is not used. Before returning, it fills contactPhoto for every contact
        /// whose isImage is set, with one extra request per contact, so a page takes longer the
        /// more pictured contacts it holds. T must be exactly HttpContactRoot.
        /// </summary>
        public override T QueryList<T>(string listId, int start, int count)
        {
            try
            {
                if (start < 0 || count < 0)
                {
                    Trace.TraceInformation(string.Format("HttpContact argument error start{0} == count{1}", start, count));
                    return default(T);
                }

                var requestPara = new HttpPageRequestTrack();
                requestPara.start = start;
                requestPara.count = count;

                string requestData = SerializerHelper.SerializerObject(requestPara);
                if (string.IsNullOrEmpty(requestData))
                {
                    Trace.TraceInformation(string.Format("HttpContact requestData is NULL"));
                    return default(T);
                }
                var requestUrl = string.Format(AdHttpRequestURLManager.getInstance().requestContactListURL, _requestIP);

                HttpContactRoot jsonRoot = null;
                var jsonResponseString = RequestHttpData(requestUrl, 100000, RequsetType.POST.ToString(), requestData, true);

                jsonRoot = SerializerHelper.DeserializeObject<HttpContactRoot>(jsonResponseString);

                // 单独修改头像
                if (jsonRoot != null && jsonRoot.list != null)
                {
                    var headImgList = jsonRoot.list.FindAll(c => { return c.isImage; });
                    if (headImgList != null && headImgList.Count > 0)
                    {
                        QueryContactHeadImage(headImgList);
                    }
                }

                return (T)Convert.ChangeType(jsonRoot, typeof(T));
            }
            catch (Exception ex)
            {
                Trace.TraceInformation(string.Format("HttpContact requestContactListURL Exception:{0}", ex.StackTrace));
            }

            return default(T);
        }

        public override void StopQuery()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Sends each contact in its own POST to the update URL. No reply is checked, a throw stops
        /// the remaining contacts, and only the last response is returned.
        /// </summary>
        public override string Edit(object editObject)
        {
            string result = "";
            try
            {
                List<HttpContactModel> eventModelList = editObject as List<HttpContactModel>;
                if (eventModelList == null)
                {
                    Trace.TraceInformation(string.Format("Edit HttpContact is NULL"));
                    return result;
                }

                foreach (var p in eventModelList)
                {
                    string requestData = SerializerHelper.SerializerObject(p);
                    var requestUrl = string.Format(AdHttpRequestURLManager.getInstance().requestContactUpateURL, _requestIP);

                    Trace.TraceInformation("Start Edit HttpContact");
                    result = RequestHttpData(requestUrl, 10000, RequsetType.POST.ToString(), requestData, true);
                }
            }
            catch (Exception ex)
            {
                Trace.TraceInformation(string.Format("Edit HttpContact Exception:{0}", ex.StackTrace));
            }

            return result;
        }

        // 导入头像
        public string UploadContatHeadImg(string path, out string contactImgName)
        {
            // Uploads the file at path as a contact head image. The request carries the fileType,
            // the file's own name, a session code from GenerateSessionIdCode(7) and the file size,
            // and goes through ImportHttpData with 5 as its second argument. A reply that
            // deserializes to an HttpDocumentModel yields "0000" and sets contactImgName to the
            // file name; any other outcome returns "" with an empty name.
            string result = "";
            try
            {
                contactImgName = "";
                List<ImportRequestEntity> listEntity = new List<ImportRequestEntity>();
                string requestUrl = string.Format(AdHttpRequestURLManager.getInstance().requestFileUploadURL, _requestIP);

                ImportRequestEntity entity = new ImportRequestEntity();
                entity.requestUrl = requestUrl;
                entity.ip = _requestIP;
                entity.sourceUrl = path;
                // If the file does not exist, reading file.Length throws, and the catch turns that
                // into an empty result.
                FileInfo file = new FileInfo(path);

                // The picture goes under the name the contact is saved with (the file's).
                var fileName = file.Name;
                var size = file.Length.ToString();
                entity.attributes.Add("fileType", "contactHeadImage");
                entity.attributes.Add("fileName", fileName);
                entity.attributes.Add("sessionId", GenerateSessionIdCode(7));
                entity.attributes.Add("size", size);
                listEntity.Add(entity);

                // 上传文件
                string resultTemp = ImportHttpData(listEntity, 5).ToString();
                var documentModel = SerializerHelper.DeserializeObject<HttpDocumentModel>(resultTemp);

                if (documentModel != null)
                {
                    result = "0000";
                    contactImgName = fileName;
                }
            }
            catch (Exception ex)
            {
                Trace.TraceInformation(string.Format("Import HttpContact Exception:{0}", ex.StackTrace));
                // Assigned again here because C# requires an out parameter to be set on every exit
                // path, including this catch.
                contactImgName = "";
            }

            return result;
        }

        // 导入头像
        public string UploadContatHeadImg(byte[] headImg, out string contactImgName)
        {
            // A null array returns "" with an empty name. Otherwise the bytes are written to a
            // file in the application cache path, named by GenerateSessionIdCode(4), and that file
            // is uploaded through the path overload. The name the device receives is therefore
            // that generated name. ApplicationTool.ClearCachePath is called once the upload
            // returns.
            if (headImg == null)
            {
                contactImgName = "";
                return "";
            }

            string result = "";
            contactImgName = "";
            try
            {
                var applicationPath = ApplicationTool.GetApplicationCachePath();
                applicationPath = Path.Combine(applicationPath, GenerateSessionIdCode(4));

                // Disposing the stream before the upload flushes every byte, so the path overload
                // reads the full length and content.
                using (var fs = new FileStream(applicationPath, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite))
                {
                    fs.Write(headImg, 0, headImg.Length);
                }

                result = UploadContatHeadImg(applicationPath, out contactImgName);

                ApplicationTool.ClearCachePath();
            }
            catch (Exception ex)
            {
                Trace.TraceInformation(string.Format("UploadContatHeadImg byte[] Failed : {0}", ex.StackTrace));
            }

            return result;
        }

        // 查询联系人照片
        private void QueryContactHeadImage(List<HttpContactModel> contactList)
        {
            // Fetches each contact's image by id with an empty POST body and stores the raw bytes
            // in contactPhoto. The models are changed in place, which is how the images reach the
            // page QueryList returns. An exception stops the loop, so the remaining contacts keep
            // contactPhoto as it was.
            try
            {
                foreach (var contactModel in contactList)
                {
                    string requestUrl = string.Format(AdHttpRequestURLManager.getInstance().requestContactHeadImgURL, _requestIP, contactModel.id);
                    var headImageData = RequestHttpByteData(requestUrl, 10000, RequsetType.POST.ToString(), "");
                    contactModel.contactPhoto = headImageData;
                }
            }
            catch (Exception ex)
            {
                Trace.TraceInformation(string.Format("QueryContactHeadImage Failed : {0}", ex.StackTrace));
            }
        }

        /// <summary>
        /// Runs only while _isDistinct is true and clears it first. A device contact in Data
        /// matches every incoming contact whose trimmed display name equals its own, and phone
        /// numbers play no part in the match. A device contact without a display name uses "", so
        /// it matches incoming names that trim to empty, while incoming contacts with a null
        /// display name never match.
        /// </summary>
        private void DistinctData(List<HttpContactModel> eventModel)
        {
            if (!this._isDistinct)
            {
                return;
            }

            this._isDistinct = false;
            if (this.Data is List<HttpContactModel>)
            {
                foreach (var item in this.Data as List<HttpContactModel>)
                {
                    if (eventModel.Count == 0)
                    {
                        break;
                    }
                    var name = item.displayname == null ? "" : item.displayname.value;
                    var tvsetList = eventModel.FindAll(p =>
                    {
                        if (p.displayname != null
                        && p.displayname.value != null
                        && p.displayname.value.Trim().Equals(name.Trim())
                        )
                        {
                            // As a side effect of matching, each incoming phone entry whose value
                            // equals one of the device contact's numbers is removed from the
                            // incoming contact's phoneData. The contact itself is then dropped
                            // from the import list below anyway.
                            if (p.phoneData != null && item.phoneData != null)
                            {
                                var tempPhotoData = new List<HttpLableValues>();
                                item.phoneData.ForEach(a => {
                                    var phoneDecletData = p.phoneData.FindAll(b =>
                                    {
                                        if (b.value == a.value)
                                        {
                                            return true;
                                        }
                                        return false;
                                    });
                                    if (phoneDecletData != null && phoneDecletData.Count > 0)
                                    {
                                        tempPhotoData.AddRange(phoneDecletData);
                                    }
                                });
                                foreach (var taItem in tempPhotoData)
                                {
                                    p.phoneData.Remove(taItem);
                                }
                            }
                            return true;
                        }

                        return false;
                    });
                    if (tvsetList != null)
                    {
                        foreach (var delItem in tvsetList)
                        {
                            // Each removal raises a success event with the remaining count, so
                            // duplicates show as transferred.
                            eventModel.Remove(delItem);
                            OnSingleTransferSuccessEvent(true, 1, eventModel.Count);
                        }
                    }
                }
            }
        }
    }
}
