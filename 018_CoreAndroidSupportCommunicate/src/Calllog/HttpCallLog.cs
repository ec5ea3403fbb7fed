/*
 * Moves call-log records between this program and an Android device over HTTP. Each operation
 * builds a JSON body with SerializerHelper, formats a URL from AdHttpRequestURLManager with the
 * device IP, and posts it through the base class's RequestHttpData. Query pages through the
 * device's call log and stores the combined list in Data, which DistinctData later reads so that
 * Import can drop records already on the device. Import then posts records one at a time, raising
 * item, success, failure and progress events, while Delete sends every id in one request. Delete,
 * Import, Query and QueryList trace and swallow exceptions, so callers get "", a partial response
 * or default(T) instead of a throw.
 */
using Core.AndroidSupport.Model;
using Core.AndroidSupport.Model.RequestModel;
using Core.AndroidSupport.Utility;
using DllRegSvrLibrary.Serializa;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Utilities.AppTool;

namespace Core.AndroidSupport.Communicate.Calllog
{
    public class HttpCallLog : BaseHttpCommunicate
    {
        public HttpCallLog(string requestIP) : base(requestIP)
        {
        }

        /// <summary>
        /// Expects a List&lt;HttpCallLogModel&gt;; null or any other type is traced and returns "".
        /// All ids go out in one POST. The number of strings in the JSON array the device answers
        /// with is reported as the success count against the number of ids sent; for example, 3
        /// strings for 5 ids raises (true, 3, 5). If an exception occurs after the request, the
        /// response already received is still returned.
        /// </summary>
        public override string Delete(object deleteObject)
        {
            string result = "";
            try
            {
                List<HttpCallLogModel> eventModelList = deleteObject as List<HttpCallLogModel>;
                if (eventModelList == null)
                {
                    Trace.TraceInformation(string.Format("Delete HttpCallog is NULL"));
                    return result;
                }
                var requestPara = new HttpRequestDelCallLogTrack();
                requestPara.delCalllog = new List<HttpRequestDelCallLogItemTrack>();
                foreach (var item in eventModelList)
                {
                    requestPara.delCalllog.Add(new HttpRequestDelCallLogItemTrack()
                    {
                        id = item.id
                    });
                }

                string requestData = SerializerHelper.SerializerObject(requestPara);
                var requestUrl = string.Format(AdHttpRequestURLManager.getInstance().requestCallogDelURL, _requestIP);

                Trace.TraceInformation("Start Delete HttpCallog");

                result = RequestHttpData(requestUrl, 10000, RequsetType.POST.ToString(), requestData, true);

                // If the reply deserializes to null, the success count becomes 0.
                var jsonResponseString = SerializerHelper.DeserializeObject<List<string>>(result);
                var successCount = jsonResponseString == null ? 0 : jsonResponseString.Count;
                var totalCount = requestPara.delCalllog.Count;
                OnSingleTransferSuccessEvent(true, successCount, totalCount);
            }
            catch (Exception ex)
            {
                Trace.TraceInformation(string.Format("Delete HttpCallog Exception:{0}", ex.StackTrace));
            }

            return result;
        }

        /// <summary>
        /// There is no try block here, so anything thrown by EraseDeviceData reaches the caller; a
        /// false result is only traced.
        /// </summary>
        public override bool EraseDevice()
        {
            var requestUrl = string.Format(AdHttpRequestURLManager.getInstance().requestCallLogEraseURL, _requestIP);

            Trace.TraceInformation("Start EraseDevice HttpCallLog");
            bool success = EraseDeviceData(requestUrl);
            if (!success)
            {
                Trace.TraceInformation("EraseDevice HttpCallLog Failed");
            }

            return success;
        }

        public override string Export(string targetPath, object exportObject)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Null or empty input returns "" without raising any events. totalProgress is fixed before
        /// DistinctData runs, so progress is measured against the pre-dedup count: with 10 records
        /// of which 2 are duplicates, the last record reports 8/10*100 = 80. A list emptied by
        /// dedup returns "0100". Otherwise result ends up holding the last insert response.
        /// </summary>
        public override string Import(object importObject)
        {
            string result = "";

            int totalProgress = 0;
            int progressItem = 0;

            var eventModel = importObject as List<HttpCallLogModel>;
            if (eventModel == null || eventModel.Count == 0)
            {
                Trace.TraceInformation(string.Format("Import HttpCallog is NULL"));
                return result;
            }
            try
            {
                totalProgress = eventModel.Count;

                // 删除重复数据
                DistinctData(eventModel);
                // 去重后，没有数据，则跳过
                if (eventModel.Count == 0)
                {
                    result = "0100";
                    return result;
                };

                int successCount = 0;
                Trace.TraceInformation("Import call log start, total count: " + totalProgress);
                foreach (var item in eventModel)
                {
                    progressItem += 1;
                  
                    var transferName = item.cachedname;
                    if (string.IsNullOrEmpty(transferName))
                    {
                        transferName = item.number;
                    }
                    OnSingleTransferItemEvent(transferName);
                    // 用户在操作界面取消
                    if (this.IsSkip || DeviceIsDisConned())
                    {
                        // The skip and disconnect checks run for each record after its item event.
                        // A cancel in mid-run does not leave the loop; it records every remaining
                        // record as skipped and reports it failed. Skipped records do not advance
                        // the progress event.
                        ResultDataManager.Instance.Record(TransmissionType.iOSCallLog, EnumTransferResult.Skip, item.cachedname);

                        OnImportFailedEvent((int)EnumCallLogType.AndroidCallLog, item);
                        continue;
                    }

                    var jsonString = SerializerHelper.SerializerObject(new HttpCalllogInsertTrack()
                    {
                        duration = item.duration,
                        type = item.type,
                        number = item.number,
                        date = item.Date
                    });
                    var requestUrl = string.Format(AdHttpRequestURLManager.getInstance().requestCallogInsertURL, _requestIP);
                    result = RequestHttpData(requestUrl, 10000, RequsetType.POST.ToString(), jsonString, true);

                    HttpCalllogInsertTrack jsonResponse = null;
                    // Any reply that deserializes to a non-null HttpCalllogInsertTrack counts as
                    // inserted; its content is not inspected further.
                    jsonResponse = SerializerHelper.DeserializeObject<HttpCalllogInsertTrack>(result);
                    if (jsonResponse != null)
                    {
                        successCount += 1;
                        OnSingleTransferSuccessEvent(true, 1, eventModel.Count);
                    }
                    else
                    {
                        OnImportFailedEvent((int)EnumCallLogType.AndroidCallLog, item);

                        ResultDataManager.Instance.Record(TransmissionType.iOSCallLog, EnumTransferResult.Fail, item.cachedname);

                        OnSingleTransferSuccessEvent(false, 0, eventModel.Count);
                    }

                    OnTransferProgressEvent(((double)progressItem / totalProgress) * 100);
                }
                Trace.TraceInformation("Import call log start, success count: " + successCount);
            }
            catch (Exception ex)
            {
                // 通知报告, 导入失败， 没有导入成功的为失败数据
                for (int i = progressItem; i < eventModel.Count; i++)
                {
                    // progressItem was already incremented for the record being processed, so this
                    // reports only the records after it. The indices refer to the list as
                    // shortened by DistinctData. A throw inside DistinctData leaves progressItem
                    // at 0, so the whole remaining list is reported.
                    OnImportFailedEvent((int)EnumCallLogType.AndroidCallLog, eventModel[i]);
                }

                Trace.TraceInformation(string.Format("HttpCallLog Import Exception:{0}", ex.StackTrace));
            }

            return result;
        }

        /// <summary>
        /// Requests 200 records per page. Each response's start becomes the next request's start,
        /// and the loop ends when the device returns start -1 or a page comes back null or without
        /// a list. Data is set before the cast, so it holds the gathered list even when T is not
        /// exactly List&lt;HttpCallLogModel&gt;. In that case Convert.ChangeType throws and
        /// default(T) is returned.
        /// </summary>
        public override T Query<T>()
        {
            try
            {
                List<HttpCallLogModel> contactList = new List<HttpCallLogModel>();
                int start = 0;
                int everyCount = 200; // 每次获取数量
                int responseStart = 0;
                HttpCallLogRoot httpContactRoot = null;
                do
                {
                    responseStart = start;
                    httpContactRoot = QueryList<HttpCallLogRoot>(null, responseStart, everyCount);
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
                this.Data = contactList;

                Trace.TraceInformation(string.Format("End HttpCallLog requestCallogListURL count:{0}", contactList.Count));
                return (T)Convert.ChangeType(contactList, typeof(T));
            }
            catch (Exception)
            {
                return default(T);
            }
        }

        /// <summary>
        /// Negative start or count returns default(T), and listId is not used. Posts one page
        /// request with 20000 as the timeout argument and deserializes an HttpCallLogRoot. T must
        /// be exactly HttpCallLogRoot for Convert.ChangeType to accept it, while a null root passes
        /// through as null.
        /// </summary>
        public override T QueryList<T>(string listId, int start, int count)
        {
            try
            {
                if (start < 0 || count < 0)
                {
                    Trace.TraceInformation(string.Format("HttpCallLog argument error start{0} == count{1}", start, count));
                    return default(T);
                }

                var requestPara = new HttpPageRequestTrack();
                requestPara.start = start;
                requestPara.count = count;

                string requestData = SerializerHelper.SerializerObject(requestPara);
                if (string.IsNullOrEmpty(requestData))
                {
                    Trace.TraceInformation(string.Format("HttpCallLog requestData is NULL"));
                    return default(T);
                }
                var requestUrl = string.Format(AdHttpRequestURLManager.getInstance().requestCallogListURL, _requestIP);

                var jsonResponseString = RequestHttpData(requestUrl, 20000, RequsetType.POST.ToString(), requestData, true);

                var httpContactRoot = SerializerHelper.DeserializeObject<HttpCallLogRoot>(jsonResponseString);
                return (T)Convert.ChangeType(httpContactRoot, typeof(T));
            }
            catch (Exception ex)
            {
                Trace.TraceInformation(string.Format("HttpCallog requestCallogListURL Exception:{0}", ex.StackTrace));
            }

            return default(T);
        }

        public override void StopQuery()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Runs only while _isDistinct is true and clears it at once, so later imports skip dedup
        /// unless the flag is set true again. Every incoming record with the same Date and number
        /// as a device record in Data (filled by Query) is removed. Each removal raises a success
        /// event with the remaining count, so duplicates are reported as transferred. If Data is
        /// not a List&lt;HttpCallLogModel&gt;, nothing is removed.
        /// </summary>
        private void DistinctData(List<HttpCallLogModel> eventModel)
        {
            if (!this._isDistinct)
            {
                return;
            }

            this._isDistinct = false;

            List<HttpCallLogModel> eventModelList = null;
            if (this.Data is List<HttpCallLogModel>)
            {
                foreach (var item in this.Data as List<HttpCallLogModel>)
                {
                    if (eventModel.Count == 0)
                    {
                        break;
                    }
                    eventModelList = eventModel.FindAll(a =>
                    {
                        bool success = false;
                        if (item.Date == a.Date
                        && item.number == a.number)
                        {
                            success = true;
                        }
                        return success;
                    });

                    if (eventModelList != null)
                    {
                        foreach (var delItem in eventModelList)
                        {
                            eventModel.Remove(delItem);
                            OnSingleTransferSuccessEvent(true, 1, eventModel.Count);
                        }
                    }
                }
            }
        }
    }
}
