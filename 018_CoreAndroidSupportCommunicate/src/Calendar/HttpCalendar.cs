/*
 * Reads, adds, edits and deletes calendar events on an Android device over HTTP. Query pages
 * through the calendars, QueryList fetches each calendar's events with a further request, and the
 * full result is kept in Data. A later Import uses that cached list to drop events whose title
 * already exists on the device. It then posts the rest one at a time and raises success, failure
 * and progress events for each item. Delete sends every id in a single request, and Edit posts one
 * event, counting any reply that deserializes to an event as success.
 */
using Core.AndroidSupport.Model;
using Core.AndroidSupport.Model.RequestModel;
using Core.AndroidSupport.Utility;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;

namespace Core.AndroidSupport.Communicate.Calendar
{
    /// <summary>
    /// Data holds the calendars from the last Query, which DistinctData compares imports against.
    /// </summary>
    public class HttpCalendar : BaseHttpCommunicate
    {


        public HttpCalendar(string requestIP)
            : base(requestIP)
        {


        }

        public override string Delete(object deleteObject)
        {
            string httpCallBack = "";
            try
            {
                // A wrong type or null ends here with an empty string and no request.
                List<HttpCalendarEventModel> calendarEvents = deleteObject as List<HttpCalendarEventModel>;
                if (calendarEvents == null)
                {
                    Trace.TraceInformation(string.Format("Delete HttpCalendar is NULL"));
                    return httpCallBack;
                }
                HttpRequestDelCalendar delEvent = new HttpRequestDelCalendar();
                delEvent.delCalendar = new List<HttpRequestDelCalendarItem>();
                // All ids go out in one request, unlike audio deletes, which are split into
                // batches of 100.
                foreach (HttpCalendarEventModel calendarEvent in calendarEvents)
                {
                    delEvent.delCalendar.Add(new HttpRequestDelCalendarItem { id = calendarEvent.id });
                }

                string requestData = DllRegSvrLibrary.Serializa.SerializerHelper.SerializerObject(delEvent);
                string requestURL = String.Format(AdHttpRequestURLManager.getInstance().requestCalendarEventDelURL, _requestIP);
                Trace.TraceInformation("Start Delete HttpCalendar");

                httpCallBack = RequestHttpData(requestURL, 10000, "POST", requestData, true);
                // The response is read as the ids actually deleted. A response that does not parse
                // reports zero successes, but the raw response is still returned.
                List<string> deleteID = DllRegSvrLibrary.Serializa.SerializerHelper.DeserializeObject<List<string>>(httpCallBack);
                int successCount = (deleteID == null) ? 0 : deleteID.Count;
                int totalCount = delEvent.delCalendar.Count;

                // One summary event, for example 3 deleted of 4 requested.
                this.OnSingleTransferSuccessEvent(true, successCount, totalCount);


            }
            catch (Exception ex)
            {
                Trace.TraceInformation(string.Format("Delete HttpCalendar Exception:{0}", ex.StackTrace));
            }
            return httpCallBack;

        }

        public override bool EraseDevice()
        {
            string requestURL = String.Format(AdHttpRequestURLManager.getInstance().requestCalendarEraseURL, _requestIP);
            Trace.TraceInformation("Start EraseDevice HttpCalendar");
            bool isStatus = EraseDeviceData(requestURL);
            if (!isStatus)
            {
                Trace.TraceInformation("EraseDevice HttpCalendar Failed");
            }
            return isStatus;
        }

        public override string Import(object importObject)
        {
            string httpCallBack = "";
            List<HttpCalendarEventModel> eventModel = importObject as List<HttpCalendarEventModel>;
            // Empty or wrong-type input returns an empty string before any duplicate check.
            if (eventModel == null || eventModel.Count == 0)
            {
                Trace.TraceInformation(string.Format("Import HttpCalendar is NULL"));
                return httpCallBack;
            }
            // i counts the items taken from the list, skipped ones included. It drives the
            // progress value and tells the catch block where to start reporting failures.
            int i = 0;
            try
            {
                // This can remove events from eventModel itself, so totalCount below is taken
                // afterwards. If every event was a duplicate, "0100" is returned.
                DistinctData(eventModel);

                if(eventModel.Count == 0)
                {
                    httpCallBack = "0100";
                    return httpCallBack;
                }
                int successCount = 0;
                int totalCount = eventModel.Count;
                Trace.TraceInformation("Import calendar start, total count: " + totalCount.ToString());
                foreach (HttpCalendarEventModel eventItem in eventModel)
                {
                    i++;

                    // While the base IsSkip flag is set, each remaining event is recorded as a
                    // failed add under its title and reported as failed, with no request. The
                    // continue also skips the progress update for that item.
                    if (IsSkip)
                    {
                        Utilities.AppTool.ResultDataManager.Instance.Record(Utilities.AppTool.TransmissionType.Calendar, Utilities.AppTool.EnumTransferResult.AddFailed, eventItem.title);
                        this.OnImportFailedEvent((int)TransferDataType.CALENDAR, eventItem);

                        continue;
                    }
                   
                    // The whole event model is posted as the insert body.
                    string reqesutData = DllRegSvrLibrary.Serializa.SerializerHelper.SerializerObject(eventItem);
                    string requestURL = String.Format(AdHttpRequestURLManager.getInstance().requestCalendarEventInsertURL, _requestIP);

                    this.OnSingleTransferItemEvent(eventItem.title);

                    httpCallBack = RequestHttpData(requestURL, 10000, "POST", reqesutData, true);

                    HttpCalendarEventModel eventResult = DllRegSvrLibrary.Serializa.SerializerHelper.DeserializeObject<HttpCalendarEventModel>(httpCallBack);
                    // Any reply that deserializes into an event counts as added, and httpCallBack
                    // becomes "0000". Otherwise httpCallBack keeps the raw reply, so the return
                    // value reflects the last event actually sent.
                    if (eventResult != null)
                    {
                        httpCallBack = "0000";
                        successCount++;
                        // Each success is reported as one item against the total left after
                        // duplicate removal.
                        this.OnSingleTransferSuccessEvent(true, 1, eventModel.Count);
                    }
                    else
                    {
                        this.OnImportFailedEvent((int)TransferDataType.CALENDAR, eventItem);
                        this.OnSingleTransferSuccessEvent(false, 0, eventModel.Count);

                        // The failure is recorded only when the event has a title or a
                        // description, under the title, else the description.
                        string showName = eventItem.title;
                        if (string.IsNullOrEmpty(showName))
                        {
                            showName = eventItem.description;
                        }

                        if (!string.IsNullOrEmpty(showName))
                        {
                            Utilities.AppTool.ResultDataManager.Instance.Record(Utilities.AppTool.TransmissionType.Calendar, Utilities.AppTool.EnumTransferResult.AddFailed, showName);
                        }

                    }
                    // The cast comes before the division so the ratio is not truncated: item 3 of
                    // 4 gives 75.0, where integer division would give 0.
                    double percent = (double)i / totalCount * 100;
                    OnTransferProgressEvent(percent);
                }
                Trace.TraceInformation("Import calendar end, success count: " + successCount.ToString());
            }
            catch (Exception ex)
            {
                // i already counts the item in progress, so this reports the items after it. An
                // exception on the 2nd of 5 reports indices 2, 3 and 4. An exception from
                // DistinctData leaves i at 0, so every event is reported.
                for (int j = i; j < eventModel.Count; j++)
                {
                    this.OnImportFailedEvent((int)TransferDataType.CALENDAR, eventModel[j]);
                }

                Trace.TraceInformation(string.Format("Import HttpCalendar Exception:{0}", ex.StackTrace));
            }
            
            return httpCallBack;
        }

        /// <summary>
        /// This method has no try block. QueryList handles its own errors, but a T other than
        /// List&lt;HttpCalendarDataModel&gt; makes ChangeType throw to the caller.
        /// </summary>
        public override T Query<T>()
        {
            List<HttpCalendarDataModel> calendarList = new List<HttpCalendarDataModel>();
            int start = 0;
            // Pages hold 200 calendars. Paging follows the start returned by the device until it
            // is -1, and a null page stops early.
            int count = 200;
            Trace.TraceInformation("Start HttpCalenda");
            int requestStart = 0;
            HttpCalendarRoot httpCalendarRoot = null;

            do
            {
                requestStart = start;
                httpCalendarRoot = QueryList<HttpCalendarRoot>(null, requestStart, count);
                if (httpCalendarRoot == null || httpCalendarRoot.list == null)
                {
                    break;
                }
                start = httpCalendarRoot.start;
                httpCalendarRoot.list.ForEach(p => {calendarList.Add(p); });

            } while (httpCalendarRoot.start != -1);

            // Cached for DistinctData, so a Query before Import is what makes duplicate removal
            // possible.
            this.Data = calendarList;
            Trace.TraceInformation(string.Format("End HttpCalendar requestCalendarListURL count:{0}", calendarList.Count));
            return (T)Convert.ChangeType(calendarList, typeof(T));
        }

        public override T QueryList<T>(string listId, int start, int count)
        {
            try
            {
                if (start < 0 || count < 0)
                {
                    Trace.TraceInformation(string.Format("HttpCalendar argument error start{0} == count{1}", start, count));
                    return default(T);
                }

                HttpPageRequestTrack pageRequestTrack = new HttpPageRequestTrack();
                pageRequestTrack.count = count;
                pageRequestTrack.start = start;

                string requestData = DllRegSvrLibrary.Serializa.SerializerHelper.SerializerObject(pageRequestTrack);
                if (String.IsNullOrEmpty(requestData))
                {
                    Trace.TraceInformation(string.Format("HttpCalendar requestData is NULL"));
                    return default(T);
                }
                string requestListURL = String.Format(AdHttpRequestURLManager.getInstance().requestCalendarListURL, _requestIP);
                HttpCalendarRoot calendarRoot = null;
                string responseData = RequestHttpData(requestListURL, 10000, "POST", requestData, true);
                calendarRoot = DllRegSvrLibrary.Serializa.SerializerHelper.DeserializeObject<HttpCalendarRoot>(responseData);
                // Each calendar on the page triggers one more request for its events, so a page of
                // n calendars costs n + 1 requests. A calendar whose event fetch fails gets a null
                // event list.
                if (calendarRoot != null && calendarRoot.list != null)
                {
                    foreach (HttpCalendarDataModel calendarDataItem in calendarRoot.list)
                    {
                        List<HttpCalendarEventModel> calendarEventItemList = GetHttpCalendarEvent(calendarDataItem.id);
                        calendarDataItem.calendarEventList = calendarEventItemList;
                    }
                }

                return (T)Convert.ChangeType(calendarRoot, typeof(T));
            }
            catch (Exception ex)
            {
                Trace.TraceInformation(string.Format("HttpCalendar requestCalendarListURL Exception:{0}", ex.StackTrace));
                return default(T);
            }
        }

        public override string Edit(object editObject)
        {
            string httpCallBack = "";
            try
            {
                // Only a single HttpCalendarEventModel is accepted; anything else returns an empty
                // string.
                HttpCalendarEventModel calendarEvent = editObject as HttpCalendarEventModel;
                if (calendarEvent == null)
                {
                    Trace.TraceInformation(string.Format("Edit HttpCalendar is NULL"));
                    return httpCallBack;
                }
                string requestData = DllRegSvrLibrary.Serializa.SerializerHelper.SerializerObject(calendarEvent);
                string requestURL = String.Format(AdHttpRequestURLManager.getInstance().requestCalendarEventUpdateURL, _requestIP);
                Trace.TraceInformation("Start Edit HttpCalendar");

                string responseData = RequestHttpData(requestURL, 10000, "POST", requestData, true);
                HttpCalendarEventModel eventResult = DllRegSvrLibrary.Serializa.SerializerHelper.DeserializeObject<HttpCalendarEventModel>(responseData);
                // Success returns "0000" and raises no success event. Failure raises the
                // import-failed event with the edited model and returns an empty string.
                if (eventResult != null)
                {
                    httpCallBack = "0000";
                }
                else
                {
                    this.OnImportFailedEvent((int)TransferDataType.CALENDAR, calendarEvent);
                }

            }
            catch (Exception ex)
            {
                Trace.TraceInformation(string.Format("Edit HttpCalendar Exception:{0}", ex.StackTrace));
            }
            return httpCallBack;
        }

        private List<HttpCalendarEventModel> GetHttpCalendarEvent(string id)
        {
            List<HttpCalendarEventModel> calendarEventList = null;
            try
            {
                // An empty id returns null without a request.
                if (string.IsNullOrEmpty(id))
                {
                    return calendarEventList;
                }
                HttpRequestCalendarEventTrack requestEventTrack = new HttpRequestCalendarEventTrack();
                requestEventTrack.calendarId = id;
                requestEventTrack.start = 0;
                // Only the first 1000 events of a calendar are fetched, in a single page.
                requestEventTrack.count = 1000;
                string requestData = DllRegSvrLibrary.Serializa.SerializerHelper.SerializerObject(requestEventTrack);

                string requestURL = String.Format(AdHttpRequestURLManager.getInstance().requestCalendarEventURL, _requestIP);
                Trace.TraceInformation(string.Format("Start GetHttpCalendarEvent id:{0}", id));

                string responseData = RequestHttpData(requestURL, 10000, "POST", requestData, true);
                HttpCalendarEventRoot root = null;
                // A reply of "001" is not parsed, so the caller sees null.
                if (responseData != "001")
                {
                    root = DllRegSvrLibrary.Serializa.SerializerHelper.DeserializeObject<HttpCalendarEventRoot>(responseData);
                }
                if (root != null)
                {
                    calendarEventList = root.list;
                }
            }
            catch (Exception ex)
            {
                Trace.TraceInformation(string.Format("HttpCalendar GetHttpCalendarEvent Exception:{0}", ex.StackTrace));
                return calendarEventList;
            }

            return calendarEventList;

        }

        private void DistinctData(List<HttpCalendarEventModel> eventModel)
        {

            // _isDistinct acts as a one-shot switch. The check runs only when it is set and clears
            // it at once, so later imports skip the check until something sets it again.
            if (!_isDistinct)
                return;
            _isDistinct = false;
            // Without a cached Query result in Data, no events are removed.
            if (this.Data is List<HttpCalendarDataModel>)
            {
                List<HttpCalendarDataModel> queryRes = this.Data as List<HttpCalendarDataModel>;
                List<HttpCalendarEventModel> ComparisonList = new List<HttpCalendarEventModel>();
                foreach (HttpCalendarDataModel item in queryRes)
                {
                    if (eventModel.Count == 0)
                    {
                        break;
                    }
                    // Collects the import events whose title matches some event in this calendar.
                    List<HttpCalendarEventModel> findResult = eventModel.FindAll(delegate (HttpCalendarEventModel a)
                    {
                        bool eigenvalue = false;
                        if (item.calendarEventList != null)
                        {
                            foreach (HttpCalendarEventModel e in item.calendarEventList)
                            {

                                // Events match on trimmed title only, case-sensitive; a null title
                                // on either side never matches.
                                if (a.title != null && e.title != null && a.title.Trim() == e.title.Trim())
                                {
                                    eigenvalue = true;

                                    break;

                                }

                            }
                        }
                        return eigenvalue;
                    });

                    if (findResult.Count > 0)
                    {
                        // An event that matches in more than one calendar is added once for each
                        // of them.
                        ComparisonList.AddRange(findResult);
                    }
                }
                if (ComparisonList != null)
                {
                    foreach (HttpCalendarEventModel item in ComparisonList)
                    {
                        // Each removal raises a success event with the remaining count. Importing
                        // 5 events with 2 duplicates fires 4, then 3.
                        eventModel.Remove(item);
                        this.OnSingleTransferSuccessEvent(true, 1, eventModel.Count);
                    }
                }
            }
        }
    }

}
