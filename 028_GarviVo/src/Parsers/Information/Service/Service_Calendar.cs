/*
 * Reads, counts, adds, changes and deletes calendar events on an iOS device through a mobile sync
 * session, converting between the device's plist dictionaries and CalendarEvent, DisplayAlarm and
 * Recurrent objects. The operations open a session on the calendars domain through the shared
 * MobieSyncBase, send or read plist messages, then end the session. The device has to be set
 * through devicePod before use, because the sync layer and the date conversions both read it.
 * QueryCalendarTypes fills AllCalendarsDic with one entry per device calendar. QueryCalendar then
 * hangs each event under its calendars and each alarm or recurrence under its owning events, and
 * ConvertDictionaryToEventCalenders turns that tree into objects. Writes go the other way: events
 * become record dictionaries, which PrepareCalendarPlist wraps in a process-changes message.
 */
using GarviVo.Parsers.Information.Interface;
using GarviVo.Parsers.Information.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GarviVo.Parsers.Information.Service
{
    /// <summary>
    /// One instance keeps a calendar cache in AllCalendarsDic between calls, so QueryCalendar
    /// reuses the calendar list from an earlier QueryCalendarTypes call and only fetches it again
    /// when the cache is empty.
    /// </summary>
    public class Service_Calendar : IServiceCalendar, ICalendarBase
    {
        #region Fields
        /// <summary>
        /// One-shot stop flag read by ConvertCalendarEventToDictionary before each event. When set,
        /// conversion stops before that event and the flag is reset to false, so the message
        /// carries only the events converted so far.
        /// </summary>
        public bool isSkip = false;
        /// <summary>
        /// 关键字
        /// </summary>
        public const string CALENDARS_ENTITY_NAME = "com.apple.syncservices.RecordEntityName";
        /// <summary>
        /// com.apple.calendars.Calendar
        /// </summary>
        public const string DOMAIN_CALENDAR = "com.apple.calendars.Calendar";
        /// <summary>
        /// com.apple.calendars.Event
        /// </summary>
        public const string DOMAIN_CALENDARS_EVENT = "com.apple.calendars.Event";
        /// <summary>
        /// com.apple.calendars.DisplayAlarm
        /// </summary>
        public const string DOMAIN_CALENDARS_DISPLAYALARM = "com.apple.calendars.DisplayAlarm";
        /// <summary>
        /// com.apple.calendars.Recurrence
        /// </summary>
        public const string DOMAIN_CALENDARS_RECURRENCE = "com.apple.calendars.Recurrence";
        /// <summary>
        /// calendar
        /// </summary>
        public const string ITEM_CALENDAR_KEY = "calendar";
        /// <summary>
        /// owner
        /// </summary>
        public const string ITEM_OWNER_KEY = "owner";
        /// <summary>
        /// 当前同步类
        /// </summary>
        private MobieSyncBase mobieSyncInstence;
        /// <summary>
        /// 缓存所有日历域名的变量
        /// </summary>
        private Dictionary<string, object> AllCalendarsDic = new Dictionary<string, object>();
        #endregion

        /// <summary>
        /// Raised once per event with its Summary as ConvertCalendarEventToDictionary converts it,
        /// on both insert and modify, before the event's fields are read.
        /// </summary>
        public event AddCalendarHandler AddCalendarEvent;
        public delegate void AddCalendarHandler(string message);

        #region Construct
        /// <summary>
        /// The sync helper exists from construction, but it has no device until devicePod is
        /// assigned or OpenCalendarService copies _zentevan into it.
        /// </summary>
        public Service_Calendar()
        {
            mobieSyncInstence = new MobieSyncBase();
        }
        #endregion

        /// <summary>
        /// Returns this same instance as a plain object.
        /// </summary>
        public Object getCalendarObject()
        {
            return this;
        }

        /// <summary>
        /// 检查是否打开ICloud日历
        /// </summary>
        /// <returns>true打开，false关闭</returns>
        public bool CheckCalendarValid()
        {
            // Asks the sync layer whether the iCloud calendars service is on for the current
            // device.
            return mobieSyncInstence.IsICloudOpen(ServiceType.Calendars);
        }

        #region Insert
        /// <summary>
        /// 向iPod中写入归并的日历事件信息
        /// </summary>
        /// <param name="calendars">一个CalendarEvents的列表</param>
        /// <returns>结果</returns>
        public bool InsertCalendars(List<CalendarEvent> calendars)
        {
            // An empty or null batch is rejected before any session is opened.
            if (calendars == null || calendars.Count == 0)
            {                
                return false;
            }

            List<Object> SendCalendarPlistPropertylist = null;
            List<Object> ReadCalendarPlistPropertylist = null;
            String sendMessage = "";

            // Each event is marked as an event record and given a fresh one-item calendar list
            // holding calendars[0].DomainKey. The whole batch therefore goes into the first
            // event's calendar whatever DomainKey the other events carry, and any earlier
            // CalendarBelong entries are replaced.
            for (int i = 0; i < calendars.Count; i++)
            {
                calendars[i].RecordEntityName = DOMAIN_CALENDARS_EVENT;
                calendars[i].CalendarBelong = new List<string>();
                calendars[i].CalendarBelong.Add(calendars[0].DomainKey);
            }            

            // The session has to be open before the message is sent. The order is open, send and
            // read the reply, then end.
            mobieSyncInstence.InsertSession(ServiceParameter.CalendarsDomain, ServiceParameter.CalendarsAnchor);

            // In insert mode the conversion renumbers the events' keys as "1", "2", … and writes
            // the new keys back onto the CalendarEvent objects in the list.
            SendCalendarPlistPropertylist = PrepareCalendarPlist(calendars, CommonEnum.InformationOperationType.Insert);

            if (SendCalendarPlistPropertylist == null || SendCalendarPlistPropertylist.Count == 0) return false;

            // Global plist writer setting, turned on before each serialisation in this class.
            Utilities.Plist.PListReadWrite.InsertLineBreaks = true;

            sendMessage = Utilities.Plist.PListReadWrite.writeXml(SendCalendarPlistPropertylist);
            // The reply is read inside the session; the session is ended only after it arrives.
            ReadCalendarPlistPropertylist = mobieSyncInstence.SendMessageGetReply(sendMessage, true);

            mobieSyncInstence.EndSession(ServiceParameter.CalendarsDomain);

            // Success is read from the first dictionary found in the reply. The result is true
            // only if that dictionary holds the key "1", which is the key the insert conversion
            // gave the first event. Later items are not examined, and a reply with no dictionary,
            // or no reply at all, gives false.
            bool resultBool = false;
            if (null != ReadCalendarPlistPropertylist && ReadCalendarPlistPropertylist.Count > 0)
            {
                foreach (object item in ReadCalendarPlistPropertylist)
                {
                    if (item is Dictionary<string, object>)
                    {
                        if ((item as Dictionary<string, object>).ContainsKey("1"))
                            resultBool = true;
                        else
                            resultBool = false;

                        break;
                    }
                }
            }

            return resultBool;
        }
        #endregion

        #region Modify
        /// <summary>
        /// 修改日历信息
        /// </summary>
        public bool ModifyCalendars(List<CalendarEvent> calendars, List<CalendarEvent> AllCalendars)
        {
            // Only calendars[0] is used. It has to be non-null, and AllCalendars has to contain at
            // least one event with the same Key, because the first match is indexed directly.
            if (AllCalendars == null) return false;

            string sendMessage = "";
            List<CalendarEvent> ComputerCalendars = new List<CalendarEvent>();
            
            // The stored event is edited rather than the incoming one, so the message keeps the
            // stored event's alarms, recurrence, calendar list and key. Only the six fields copied
            // below come from calendars[0].
            ComputerCalendars = AllCalendars.Where(ca => ca.Key == calendars[0].Key).ToList();
            ComputerCalendars[0].Summary = calendars[0].Summary;
            ComputerCalendars[0].Description = calendars[0].Description;
            ComputerCalendars[0].Url = calendars[0].Url;
            ComputerCalendars[0].Location = calendars[0].Location;
            ComputerCalendars[0].TimeStarted = calendars[0].TimeStarted;
            ComputerCalendars[0].TimeEnded = calendars[0].TimeEnded;


            // The same open, send, end order as insert, but the reply is not inspected. The method
            // returns true whenever it gets this far.
            mobieSyncInstence.InsertSession(ServiceParameter.CalendarsDomain, ServiceParameter.CalendarsAnchor);

            // Modify mode keeps each event's existing Key, so the device can match the record. If
            // several stored events share the key, all of them are sent and only the first carries
            // the new values.
            List<Object> SendCalendarPlistPropertylist = PrepareCalendarPlist(ComputerCalendars, CommonEnum.InformationOperationType.Modify);
            Utilities.Plist.PListReadWrite.InsertLineBreaks = true;
            sendMessage = Utilities.Plist.PListReadWrite.writeXml(SendCalendarPlistPropertylist);
            mobieSyncInstence.SendMessageGetReply(sendMessage, true);

            mobieSyncInstence.EndSession(ServiceParameter.CalendarsDomain);
            return true;
        }
        #endregion

        #region Delete
        /// <summary>
        /// 从iPod数据库中删除指定CalendarEvents信息
        /// </summary>
        /// <param name="calendars">指定CalendarEvents的列表</param>
        /// <returns>结果</returns>
        public bool DeleteCalendars(List<CalendarEvent> calendars)
        {
            // Deletion sends only the events' keys. Keys have to be unique within the list,
            // because PrepareCalendarPlist adds them to a dictionary.
            string sendMessage = "";

            // The reply is not inspected, so true is returned whatever the device answered.
            mobieSyncInstence.InsertSession(ServiceParameter.CalendarsDomain, ServiceParameter.CalendarsAnchor);

            sendMessage = Utilities.Plist.PListReadWrite.writeXml(PrepareCalendarPlist(calendars, CommonEnum.InformationOperationType.Delete));
            mobieSyncInstence.SendMessageGetReply(sendMessage, true);

            mobieSyncInstence.EndSession(ServiceParameter.CalendarsDomain);
            return true;
        }
        #endregion

        #region Query Count
        /// <summary>
        /// 查询ios设备上的日历的数量
        /// </summary>
        /// <returns>一个整数，日历事件的数量</returns>
        public int QueryCalendarsCount()
        {

            // Running total of event records seen across all batches read in this session.
            int allCalendarNum = 0;
            List<Object> getCalendarsPlistPropertylist = null;
            Dictionary<string, object> getCalensarsDictionary = null;

            // The start-of-session reply is walked, but nothing is taken from it. The count comes
            // from the event records of the batches read below, until the device is ready to
            // receive changes.
            getCalendarsPlistPropertylist = mobieSyncInstence.StartQuerySession(ServiceParameter.CalendarsDomain);
            
            if (getCalendarsPlistPropertylist != null)
            {
                foreach (var item in getCalendarsPlistPropertylist)
                {
                    if (typeof(Dictionary<string, object>).IsAssignableFrom(item.GetType()))
                    {
                        Dictionary<string, object> dbdict = (Dictionary<string, object>)item;
                    }
                }
            }

            // Reads batches until the reply is null or its first element is the
            // ready-to-receive-changes message; the same outgoing message is resent each time to
            // ask for the next batch.
            getCalendarsPlistPropertylist = mobieSyncInstence.SendMessageGetReply(mobieSyncInstence.mobieSync.SendMsg, true);
            //Is empty?
            while (getCalendarsPlistPropertylist != null && getCalendarsPlistPropertylist[0].ToString().Trim() != "SDMessageDeviceReadyToReceiveChanges")
            {
                getCalensarsDictionary = mobieSyncInstence.GetDictionaryFromReply(getCalendarsPlistPropertylist);
                if (getCalensarsDictionary != null)
                {
                    // Counts only the batch values that are dictionaries with an entity name equal
                    // to the event entity. Calendars, alarms and recurrences in the same batch are
                    // not counted. For example, a batch with two events and one alarm adds 2.
                    allCalendarNum += getCalensarsDictionary.Values.OfType<Dictionary<string, object>>().Count(d => d.ContainsKey(CALENDARS_ENTITY_NAME) && Convert.ToString(d[CALENDARS_ENTITY_NAME]) == DOMAIN_CALENDARS_EVENT);
                }
                getCalendarsPlistPropertylist = mobieSyncInstence.SendMessageGetReply(mobieSyncInstence.mobieSync.SendMsg, true);
            }

            // The session is ended once reading stops.
            mobieSyncInstence.EndSession(ServiceParameter.CalendarsDomain);
            return allCalendarNum;
        }

        public List<CalendarDomainEvent> QueryCalendarTypes()
        {
            // The cache is rebuilt from scratch on every call. Events that an earlier
            // QueryCalendar attached are dropped along with the old calendar entries.
            if (AllCalendarsDic != null && AllCalendarsDic.Keys.Count > 0)
            {
                AllCalendarsDic.Clear();
            }

            List<CalendarDomainEvent> calendarDomainEventList = null;
            
            List<Object> getCalendarTypesPlistPropertylist = null;
            Dictionary<string, object> getCalendarTypesDictionary = null;

            try
            {
                // The calendar records are taken from the start-of-session reply itself. A failure
                // to start is logged and leaves the list null, so the method then returns null.
                getCalendarTypesPlistPropertylist = mobieSyncInstence.StartQuerySession(ServiceParameter.CalendarsDomain);
            }
            catch (Exception ex)
            {
                getCalendarTypesPlistPropertylist = null;
                ToolsHelper.SysLog.LogMessager.WriteInfo("start query session exception：" + ex.Message);
            }
            finally
            {
                // The session is ended here whether the start succeeded or threw, as long as the
                // sync status flag is set. QueryCalendar therefore has to open a new session to
                // read events.
                if (mobieSyncInstence.mobieSync.MobileSyncStatus)
                {
                    mobieSyncInstence.EndSession(ServiceParameter.CalendarsDomain);
                }
            }
            // The list is created only when the start reply arrived, so a caller gets null on
            // failure and an empty list when the device has no calendars.
            if (getCalendarTypesPlistPropertylist != null)
            {
                calendarDomainEventList = new List<CalendarDomainEvent>();

                //从列表中获取字典
                getCalendarTypesDictionary = mobieSyncInstence.GetDictionaryFromReply(getCalendarTypesPlistPropertylist);
                Dictionary<string, object> dict = null;
                //遍历字典
                foreach (KeyValuePair<string, object> item in getCalendarTypesDictionary)
                {
                    // One CalendarDomainEvent per calendar key. Fields whose keys are missing keep
                    // their defaults.
                    CalendarDomainEvent calndaerTypes = new CalendarDomainEvent();
                    calndaerTypes.KeyID = item.Key;
                    // For example, a key "calendar/12" gives KeyIndex 12. Keys without a numeric
                    // tail give 0.
                    calndaerTypes.KeyIndex = ConvertKeyIDToIndex(item.Key);
                    if (item.Value is Dictionary<string, object>)
                    {
                        Dictionary<string, object> calendarTypeDict = item.Value as Dictionary<string, object>;
                        if (calendarTypeDict.ContainsKey("colorComponents"))
                        {
                            calndaerTypes.ColorComponents = calendarTypeDict["colorComponents"] as List<Object>;
                        }
                        if (calendarTypeDict.ContainsKey("title"))
                        {
                            calndaerTypes.DomainName = calendarTypeDict["title"] != null ? calendarTypeDict["title"].ToString() : "";
                        }
                        if (calendarTypeDict.ContainsKey(CALENDARS_ENTITY_NAME))
                        {
                            calndaerTypes.RecordEntityName = calendarTypeDict[CALENDARS_ENTITY_NAME] != null ? calendarTypeDict[CALENDARS_ENTITY_NAME].ToString() : "";
                        }
                        if (calendarTypeDict.ContainsKey("read only"))
                        {
                            // The "read only" value is converted to an int, with 0 when the value
                            // is null.
                            calndaerTypes.ReadOnly = calendarTypeDict["read only"] != null ? Convert.ToInt32(calendarTypeDict["read only"]) : 0;
                        }                        
                    }
                    calendarDomainEventList.Add(calndaerTypes);

                    // Each cache entry is a small dictionary that starts with the calendar record
                    // under DOMAIN_CALENDAR. QueryCalendar later adds the calendar's events to it
                    // under DOMAIN_CALENDARS_EVENT, keyed by event key.
                    dict = new Dictionary<string, object>();
                    dict[DOMAIN_CALENDAR] = item.Value!=null?(Dictionary<string, object>)item.Value:null;
                    AllCalendarsDic[item.Key] = dict;

                }
            }

            // Null when the session could not start; otherwise one item per key in the start
            // reply.
            return calendarDomainEventList;
        }

        /// <summary>
        /// Takes the text after the first '/' and parses it as an int. For "abc/7" the result is 7.
        /// For "a/b/3" the tail "b/3" fails to parse, and for "abc" there is no '/'; both give 0
        /// and are logged. A null or empty key gives 0 without logging.
        /// </summary>
        private int ConvertKeyIDToIndex(string key)
        {
            int id = 0;
            if (!string.IsNullOrEmpty(key))
            {
                if (key.Contains('/'))
                {
                    string index = key.Substring(key.IndexOf('/') + 1);
                    try
                    {
                        id = Convert.ToInt32(index);
                    }
                    catch (Exception ex)
                    {
                        ToolsHelper.SysLog.LogMessager.WriteInfo("CalenderKeyID To Int32 error ,KeyID:" + key + "ErrorMessage:" + ex.Message);
                    }
                }
                else
                {
                    ToolsHelper.SysLog.LogMessager.WriteDebug("CalenderKeyID Not Contains \"/\",KeyID:" + key);
                }
            }

            return id;
        }

        #endregion

        #region Query
        /// <summary>
        /// 获取ios设备上的所有日历信息
        /// </summary>
        /// <returns>一个CalendarEvent的列表，该列表中的每一项代表了一个日历信息</returns>
        public List<CalendarEvent> QueryCalendar()        
        {
            // Stays null if conversion throws, and null is also returned when the session could
            // not be started.
            List<CalendarEvent> allCalendarEvents = null;

            // The calendar list is fetched only when the cache is empty. An already filled cache
            // is reused, and events from this call overwrite any earlier ones stored under the
            // same keys.
            if (AllCalendarsDic == null || AllCalendarsDic.Count == 0)
            {
                QueryCalendarTypes();
            }

            ToolsHelper.SysLog.LogMessager.WriteInfo("Open calendar mobile sync service.");
            List<Object> getCalendarsPlistPropertylist = null;
            
            try
            {
                getCalendarsPlistPropertylist = mobieSyncInstence.StartQuerySession(ServiceParameter.CalendarsDomain);
            }
            catch (Exception ex)
            {
                getCalendarsPlistPropertylist = null;
                ToolsHelper.SysLog.LogMessager.WriteInfo("start query session exception：" + ex.Message);
            }
            // On a failed start, the session is ended and the mobile sync service closed before
            // returning null, provided the status flag shows an open session.
            if (getCalendarsPlistPropertylist == null || AllCalendarsDic == null)
            {
                if (mobieSyncInstence.mobieSync.MobileSyncStatus)
                {
                    mobieSyncInstence.EndSession(ServiceParameter.CalendarsDomain);
                    mobieSyncInstence.CloseMobileSync();
                }

                ToolsHelper.SysLog.LogMessager.WriteInfo("Caldner StartQuerySession method return null.");
                return null;
            }
            // Each pass requests and processes one batch. The loop exits on a null reply or on the
            // ready-to-receive-changes message, so records arriving after that message are never
            // read.
            while (true)
            {
                // 继续读
                getCalendarsPlistPropertylist = mobieSyncInstence.SendMessageGetReply(mobieSyncInstence.mobieSync.SendMsg, true);
                if (getCalendarsPlistPropertylist == null)
                {
                    ToolsHelper.SysLog.LogMessager.WriteInfo("Read caldner message return null.");
                    break;
                }
                if (getCalendarsPlistPropertylist[0].ToString().Trim() == "SDMessageDeviceReadyToReceiveChanges")
                {
                    ToolsHelper.SysLog.LogMessager.WriteInfo("Quit query calender message reason:" + getCalendarsPlistPropertylist[0].ToString().Trim());
                    break;
                }
                //从列表中获取字典
                Dictionary<string, object> getCalendarsDictionary = mobieSyncInstence.GetDictionaryFromReply(getCalendarsPlistPropertylist);
                if (getCalendarsDictionary != null)
                {
                    foreach (KeyValuePair<string, Object> item in getCalendarsDictionary)
                    {
                        if (item.Value == null)
                        {
                            continue;                            
                        }
                        // Every non-null value in a batch is cast to a record dictionary.
                        // value_domain stays null for a record with no entity name, and such a
                        // record takes the non-event branch.
                        Dictionary<string, object> value_jtem = (Dictionary<string, object>)item.Value;
                        string value_domain = null;
                        if (value_jtem.ContainsKey(CALENDARS_ENTITY_NAME))
                        {
                            value_domain = value_jtem[CALENDARS_ENTITY_NAME].ToString();
                        }
                        // Event records are filed under each of their calendars. All other records
                        // are treated as children to attach to events.
                        if (value_domain == DOMAIN_CALENDARS_EVENT)//com.apple.calendars.Event
                        {
                            List<Object> calendar = null;
                            if (value_jtem.ContainsKey(ITEM_CALENDAR_KEY))
                            {
                                Object calendarValue = value_jtem[ITEM_CALENDAR_KEY];
                                if (calendarValue != null && calendarValue is List<Object>)
                                {
                                    calendar = (List<Object>)value_jtem[ITEM_CALENDAR_KEY];
                                }
                            }

                            // An event with no calendar list, or an empty one, is not stored
                            // anywhere and so never reaches the result.
                            if (calendar != null && calendar.Count > 0)
                            {
                                Dictionary<string, object> hashitem = null;
                                foreach (var calendaritem in calendar)
                                {
                                    
                                    // Calendar ids that QueryCalendarTypes did not return are
                                    // skipped. An event listed in two known calendars is stored
                                    // under both and later comes out as two CalendarEvent objects
                                    // with different DomainKey.
                                    if (AllCalendarsDic.ContainsKey((string)calendaritem))
                                    {
                                        Dictionary<string, object> diclist = (Dictionary<string, object>)AllCalendarsDic[(string)calendaritem];
                                        if (diclist.ContainsKey(value_domain))
                                        {
                                            hashitem = (Dictionary<string, object>)diclist[value_domain];
                                        }
                                        else
                                        {
                                            hashitem = new Dictionary<string, object>();
                                            diclist[value_domain] = hashitem;
                                        }
                                        // The stored value is the record dictionary itself, not a
                                        // copy. Alarms and recurrences attached to it later in
                                        // this loop are therefore visible when
                                        // ConvertDictionaryToEventCalenders reads the event's
                                        // fields. A repeated event key replaces the earlier
                                        // record.
                                        hashitem[item.Key] = getCalendarsDictionary[item.Key];
                                    }
                                }
                            }
                        }
                        else //com.apple.calendars.DisplayAlarm || com.apple.calendars.Recurrence
                        {
                            // Stays null when the record has no owner list. Such a record matches
                            // no event and is attached nowhere.
                            List<Object> ownerkeys = null;
                            if (value_jtem.ContainsKey(ITEM_OWNER_KEY))
                            {
                                object owner_value= value_jtem[ITEM_OWNER_KEY];
                                if (owner_value != null && owner_value is List<Object>)
                                {
                                    ownerkeys = (List<Object>)owner_value;
                                }
                            }

                            // The record is attached only to the events its owner list names.
                            foreach (var Key in AllCalendarsDic.Keys)
                            {
                                #region solve no calendar

                                /*
                                 * 此处注意下
                                 * 若iCloud中无日历数据
                                 * 会抛出异常
                                 * 所以做try catch
                                 */

                                if (AllCalendarsDic.ContainsKey((string)Key))
                                {
                                    // Each cache entry is checked for an event map. The try block
                                    // turns a failed cast of that entry into "no events".
                                    Dictionary<string, object> dic = (Dictionary<string, object>)AllCalendarsDic[(string)Key];
                                    Dictionary<string, object> com_apple_calendars_Event = null;

                                    try
                                    {
                                        if (dic.ContainsKey(DOMAIN_CALENDARS_EVENT))
                                        {
                                            com_apple_calendars_Event = (Dictionary<string, object>)dic[DOMAIN_CALENDARS_EVENT];
                                        }
                                    }
                                    catch (Exception)
                                    {
                                        com_apple_calendars_Event = null;
                                    }

                                    // A calendar that has no events yet is skipped. A child record
                                    // is attached only to events that arrived in an earlier batch.
                                    if (com_apple_calendars_Event == null)
                                    {
                                        continue;
                                    }

                                    // The calendar's event keys are copied into a list first, and
                                    // each event is then looked up by key.
                                    List<string> keylist = new List<string>();

                                    foreach (KeyValuePair<string, object> kvp in com_apple_calendars_Event)
                                    {
                                        keylist.Add(kvp.Key);
                                    }

                                    foreach (string kvp in keylist)
                                    {                                        
                                        Dictionary<string, object> com_apple_calendars_Event_Item = null;
                                        if (com_apple_calendars_Event.ContainsKey(kvp))
                                        {
                                            com_apple_calendars_Event_Item = (Dictionary<string, object>)com_apple_calendars_Event[kvp];
                                        }
                                        // A child is attached only to events named in its owner
                                        // list. For example, an alarm "A1" owned by ["E7"] goes
                                        // only to event E7, and to every calendar that holds E7.
                                        if (com_apple_calendars_Event_Item != null && ownerkeys != null && ownerkeys.Contains(kvp))
                                        {
                                            // The event keeps one map per child entity, keyed by
                                            // child record key. An existing map gets the record
                                            // added or replaced, and otherwise a one-entry map is
                                            // created. In the example, the alarm ends up at event
                                            // E7's DisplayAlarm entry under "A1".
                                            if (com_apple_calendars_Event_Item.ContainsKey(value_domain))
                                            {
                                                Dictionary<string, object> com_apple_calendars_Event_Item_Value = (Dictionary<string, object>)com_apple_calendars_Event_Item[value_domain];
                                                //write value 
                                                if (!com_apple_calendars_Event_Item_Value.ContainsKey(item.Key))
                                                {
                                                    com_apple_calendars_Event_Item_Value.Add(item.Key, getCalendarsDictionary[item.Key]);
                                                }
                                                else
                                                {
                                                    com_apple_calendars_Event_Item_Value[item.Key] = getCalendarsDictionary[item.Key];
                                                }
                                            }
                                            else
                                            {
                                                Dictionary<string, object> dicvalue = new Dictionary<string, object>();
                                                dicvalue.Add(item.Key, getCalendarsDictionary[item.Key]);
                                                com_apple_calendars_Event_Item.Add(value_domain, dicvalue);                                                
                                            }

                                        }
                                    }
                                    keylist.Clear();
                                }
                                #endregion
                            }
                        }
                    }
                }                
            }

            ToolsHelper.SysLog.LogMessager.WriteInfo("Read calendar messge end. close session!");
            
            // The session is ended only when the status flag shows it is still open. The mobile
            // sync service itself stays open here.
            if (mobieSyncInstence.mobieSync.MobileSyncStatus)
            {
                mobieSyncInstence.EndSession(ServiceParameter.CalendarsDomain);
            }

            try
            {
                // Conversion errors are logged and leave the result null. Events that arrived in
                // this session stay in the cache either way.
                allCalendarEvents = ConvertDictionaryToEventCalenders(AllCalendarsDic);
            }
            catch (Exception e)
            {
                ToolsHelper.SysLog.LogMessager.WriteInfo("Convert calendar dictionary exception:" + e.Message);
            }

            return allCalendarEvents;
        }
        #endregion

        #region Inner implementation

        /// <summary>
        /// 指定的ios设备，该属性是私有数据成员_ipod的访问方法
        /// </summary>
        ZenteVan _zentevan;
        /// <summary>
        /// Setting the device also hands it to the sync helper. Date conversions read the offset
        /// from UTC through this property, so it has to be set before any query or write that
        /// converts dates.
        /// </summary>
        public ZenteVan devicePod
        {
            get
            {
                return _zentevan;
            }
            set
            {
                _zentevan = value;
                mobieSyncInstence.zentevan = _zentevan;
            }
        }

        /// <summary>
        /// Builds the five-item process-changes message: topic, domain, records, a false "more
        /// changes" flag and an empty-parameter placeholder. Insert and Modify send full record
        /// dictionaries, Delete sends key-to-placeholder pairs, and the none and Query types leave
        /// the records item null.
        /// </summary>
        public List<Object>PrepareCalendarPlist(List<CalendarEvent> calendarEvents,CommonEnum.InformationOperationType operationType)
        {
            List<Object> sendMessagePlist = new List<object>();
            //topic
            sendMessagePlist.Add("SDMessageProcessChanges");
            //domain
            sendMessagePlist.Add(ServiceParameter.CalendarsDomain);

            //"Records:{calendarse}"
            Object addedRecords = null;
            switch (operationType)
            {
                case CommonEnum.InformationOperationType.Insert:
                    addedRecords = ConvertCalendarEventToDictionary(calendarEvents, false);
                    break;
                case CommonEnum.InformationOperationType.Modify:
                    addedRecords = ConvertCalendarEventToDictionary(calendarEvents, true);
                    break;
                case CommonEnum.InformationOperationType.Delete:
                    //convert calendarEvents into Dictionary<string(Key),object string(____EmptyParameterString___)
                    Dictionary<string, object> calendarsDict = new Dictionary<string, object>();
                    foreach (CalendarEvent item in calendarEvents)
                    {
                        // Duplicate keys throw here, because Dictionary.Add rejects a key that is
                        // already present.
                        calendarsDict.Add(item.Key, "___EmptyParameterString___");
                    }
                    addedRecords = calendarsDict;
                    break;
                case CommonEnum.InformationOperationType.none:
                    break;
                case CommonEnum.InformationOperationType.Query:
                    break;
                default:
                    break;
            }
            // The records item is always added, even when it is null, so the message keeps its
            // fixed five-item layout.
            sendMessagePlist.Add(addedRecords);
            //moreChanges is false
            sendMessagePlist.Add(false);
            //___EmptyParameterString___ is the syncAnchor 
            sendMessagePlist.Add("___EmptyParameterString___");

            return sendMessagePlist;
        }

        /// <summary>
        /// convert calendar's infomation from plist object to CalendarEvent
        /// </summary>
        /// <param name="calendarConverted"></param>
        /// <returns></returns>
        public List<CalendarEvent> ConvertDictionaryToEventCalenders(Dictionary<string, object> calendarConverted)
        {
            // Walks the cache built by QueryCalendar. For each calendar with a non-empty event
            // map, it makes one CalendarEvent per event key, with DomainKey set to the calendar
            // id. A null source gives an empty list, not null.
            List<CalendarEvent> calendarlist = new List<CalendarEvent>();

            if (calendarConverted == null)
            {
                ToolsHelper.SysLog.LogMessager.WriteInfo("Convert calendar failed,source is null.");
                return calendarlist;
            }

            foreach (KeyValuePair<string, object> item in calendarConverted)
            {
                if (item.Value == null)
                    continue;

                // Limits the wrong-type log lines to three per calendar, because the counter is
                // reset for each calendar entry.
                int countcal = 0;

                CalendarEvent calendarEvent;
                string value_jtem_name = item.Key;

                Dictionary<string, object> calenda_valuedic = (Dictionary<string, object>)item.Value;
                // Calendars without an event map are skipped silently. An event map that is null
                // instead logs the entry's keys; an empty one does not.
                if (calenda_valuedic.ContainsKey(DOMAIN_CALENDARS_EVENT))
                {
                    Dictionary<string, object> calenda_valuedic_caluser = (Dictionary<string, object>)calenda_valuedic[DOMAIN_CALENDARS_EVENT];
                    if (calenda_valuedic_caluser == null || calenda_valuedic_caluser.Count==0)
                    {
                        if (calenda_valuedic_caluser == null)
                        {
                            foreach (string key in calenda_valuedic.Keys)
                            {
                                ToolsHelper.SysLog.LogMessager.WriteInfo("Calendar event key:" + key);
                            }
                        }
                        continue;
                    }

                    foreach (KeyValuePair<string, object> item2 in calenda_valuedic_caluser)
                    {
                        // The event is added to the result even when its value is not a
                        // dictionary, in which case only Key and DomainKey are set.
                        calendarEvent = new CalendarEvent();
                        calendarEvent.Key = item2.Key;
                        calendarEvent.DomainKey = value_jtem_name;

                        Dictionary<string, object> calenda_valuedic_caluser_value = new Dictionary<string, object>();
                        if (item2.Value != null && item2.Value is Dictionary<string, object>)
                        {
                            calenda_valuedic_caluser_value = (Dictionary<string, object>)item2.Value;

                            foreach (string key in calenda_valuedic_caluser_value.Keys)
                            {
                                if (key == null)
                                {
                                    continue;
                                }

                                switch (key)
                                {
                                    case "description":
                                        calendarEvent.Description = calenda_valuedic_caluser_value[key] != null ? (string)calenda_valuedic_caluser_value[key] : "";
                                        break;
                                    case "url":
                                        calendarEvent.Url = calenda_valuedic_caluser_value[key] != null ? (string)calenda_valuedic_caluser_value[key] : "";
                                        break;
                                    case "start date":
                                        // A present start date is cast to DateTime. A null one
                                        // falls back to the current local time, which is then
                                        // shifted by the offset too.
                                        calendarEvent.TimeStarted = calenda_valuedic_caluser_value[key] != null ? (DateTime)calenda_valuedic_caluser_value[key] : DateTime.Now;
                                        // Device dates are shifted forward by the device's offset
                                        // from UTC, in seconds. For example, an offset of 28800
                                        // adds 8 hours. ConvertCalendarEventToDictionary takes the
                                        // shift off again when it writes times back.
                                        calendarEvent.TimeStarted = calendarEvent.TimeStarted.AddSeconds(devicePod.DeviceInfo.TimeZoneOffsetFromUTC);
                                        break;
                                    case CALENDARS_ENTITY_NAME:
                                        calendarEvent.RecordEntityName =calenda_valuedic_caluser_value[key] != null ? (string)calenda_valuedic_caluser_value[key] : "";
                                        break;
                                    case "summary":
                                        calendarEvent.Summary = calenda_valuedic_caluser_value[key] != null ? (string)calenda_valuedic_caluser_value[key] : "";
                                        break;
                                    case "location":
                                        calendarEvent.Location = calenda_valuedic_caluser_value[key] != null ? (string)calenda_valuedic_caluser_value[key] : "";
                                        break;
                                    case "end date":
                                        // The end date follows the same rules as the start date: a
                                        // null value becomes the current time, and the offset from
                                        // UTC is added.
                                        calendarEvent.TimeEnded = calenda_valuedic_caluser_value[key] != null ? (DateTime)calenda_valuedic_caluser_value[key] : DateTime.Now;
                                        calendarEvent.TimeEnded = calendarEvent.TimeEnded.AddSeconds(devicePod.DeviceInfo.TimeZoneOffsetFromUTC);
                                        break;
                                    case ITEM_CALENDAR_KEY:
                                        // Every calendar id in the record's list is appended, so
                                        // an event can belong to several calendars here, although
                                        // the write path sends only the first.
                                        List<Object> belongdic = calenda_valuedic_caluser_value[key] != null ? (List<Object>)calenda_valuedic_caluser_value[key] : null;
                                        if (belongdic != null)
                                        {
                                            foreach (string item3 in belongdic)
                                            {
                                                calendarEvent.CalendarBelong.Add(item3);
                                            }
                                        }
                                        break;
                                    case DOMAIN_CALENDARS_DISPLAYALARM:
                                        // The alarm map is the one QueryCalendar attached to this
                                        // event record.
                                        Dictionary<string, object> alarm = calenda_valuedic_caluser_value[key] != null ? (Dictionary<string, object>)calenda_valuedic_caluser_value[key] : null;
                                        if (alarm != null)
                                        {
                                            List<DisplayAlarm> alarmlist = ConvertDictionaryToAlarm(alarm);
                                            if (alarmlist != null)
                                            {
                                                // Only alarms whose Owner lists this event's key
                                                // are kept.
                                                calendarEvent.Alarms = alarmlist.FindAll(p=>p.Owner.Contains(item2.Key));
                                            }
                                        }
                                        break;
                                    case DOMAIN_CALENDARS_RECURRENCE:
                                        // A fresh Recurrent is set even when the value is null, so
                                        // any event carrying the recurrence key ends up with a
                                        // non-null Recurrence.
                                        calendarEvent.Recurrence = new Recurrent();

                                        Dictionary<string, object> recurrence = calenda_valuedic_caluser_value[key] != null ? (Dictionary<string, object>)calenda_valuedic_caluser_value[key] : null;
                                        if (recurrence != null)
                                        {
                                            calendarEvent.Recurrence = ConvertDictionaryToRecurrent(recurrence);
                                        }
                                        break;
                                    default:
                                        break;
                                }
                            }
                        }
                        else
                        {
                            // The value is not a dictionary, so its type is logged and the event
                            // keeps only its keys.
                            if (item2.Value != null && countcal < 3)
                            {
                                ToolsHelper.SysLog.LogMessager.WriteInfo("Convert calendar data error:" + item2.Value.GetType().FullName);
                                countcal++;
                            }
                        }

                        calendarlist.Add(calendarEvent);
                    }
                }
            }
            return calendarlist;
        }

        /// <summary>
        /// 将CalendarEvent 转换为Dictionary<string,Object>
        /// </summary>
        /// <param name="calendarEvents">CalendarEvent数组</param>
        /// <returns></returns>
        public Dictionary<string, object> ConvertCalendarEventToDictionary(List<CalendarEvent> calendarEvents, bool isEdit)
        {
            // Turns events into record dictionaries keyed by event key. Insert mode numbers them
            // "1", "2", …, while edit mode keeps each event's Key. Text fields go in only when
            // non-empty, and dates always go in, shifted back to device time.
            Dictionary<string, object> returnDictionary = new Dictionary<string, object>();

            int Count = 0;
            foreach (CalendarEvent item in calendarEvents)
            {
                // Checked before each event, including the first. A flag set before the call
                // therefore yields an empty dictionary, which is still sent.
                if (isSkip)
                {
                    isSkip = false;
                    break;
                }
                if (AddCalendarEvent != null)
                {
                    AddCalendarEvent((item as CalendarEvent).Summary);
                }
                Dictionary<string, object> caluser_value = new Dictionary<string, object>();

                if (!string.IsNullOrEmpty(item.Description))
                {
                    caluser_value.Add("description", item.Description);                     
                }
                if (!String.IsNullOrEmpty(item.Url))
                {
                    caluser_value.Add("url", item.Url);                    
                }

                // The start and end dates are written whatever their values, while empty text
                // fields are left out. Clearing a field on modify sends no key for that field
                // rather than an empty value.
                caluser_value.Add("start date", item.TimeStarted.AddSeconds(-devicePod.DeviceInfo.TimeZoneOffsetFromUTC));

                if (!String.IsNullOrEmpty(item.RecordEntityName))
                {
                    caluser_value.Add(CALENDARS_ENTITY_NAME, item.RecordEntityName);
                }
                if (!string.IsNullOrEmpty(item.Summary))
                {
                    caluser_value.Add("summary", item.Summary);
                }
                if (!string.IsNullOrEmpty(item.Location))
                {
                    caluser_value.Add("location", item.Location);
                }

                caluser_value.Add("end date", item.TimeEnded.AddSeconds(-devicePod.DeviceInfo.TimeZoneOffsetFromUTC));

                // Only the first calendar id is sent, even when CalendarBelong holds several.
                if (item.CalendarBelong.Count > 0)
                {               
                    List<Object> belongList = new List<Object>();
                    belongList.Add(item.CalendarBelong[0]);
                    caluser_value.Add(ITEM_CALENDAR_KEY, belongList);
                }
                // Alarms and CalendarBelong are read without a null check, so both lists have to
                // exist on every event passed in.
                if (item.Alarms.Count > 0)
                {
                    Dictionary<string, object> alarmDictionary = ConvertAlarmsToDictionary(item.Alarms);

                    caluser_value.Add(DOMAIN_CALENDARS_DISPLAYALARM, alarmDictionary);
                }
                // The recurrence is sent only when set, and ConvertRecurrentToDictionary needs at
                // least one Owner entry in it.
                if (item.Recurrence != null)
                {
                    Dictionary<string, object> recurrentDictionary = ConvertRecurrentToDictionary(item.Recurrence);
                
                    caluser_value.Add(DOMAIN_CALENDARS_RECURRENCE, recurrentDictionary);
                }

                // In edit mode the keys have to be unique, since Dictionary.Add throws on a
                // repeated key.
                if (isEdit)
                {
                    returnDictionary.Add(item.Key, caluser_value);
                }
                else
                {
                    // The numbering restarts at 1 on every call and overwrites the event's own
                    // Key. For example, three events become "1", "2" and "3", and those keys stay
                    // on the objects afterwards.
                    Count += 1;
                    item.Key = Count.ToString();
                    returnDictionary.Add(item.Key, caluser_value);
                }

            }

            return returnDictionary;
        }


        /// <summary>
        /// 将Dictionary<string,object> 转换为DisplayAlarm对象
        /// </summary>
        /// <param name="dictConverted">Dictionary<string,object>数组</param>
        /// <returns>返回一个DisplayAlarm集合</returns>
        public List<DisplayAlarm> ConvertDictionaryToAlarm(Dictionary<string, object> dictConverted)
        {
            // One DisplayAlarm per entry, keyed by the entry's key. The fields are filled from the
            // recognised keys of the inner dictionary, and non-dictionary values give an alarm
            // with only its Key.
            List<DisplayAlarm> alarm = new List<DisplayAlarm>();

            DisplayAlarm displayalarm;

            foreach (KeyValuePair<string, object> item in dictConverted)
            {
                displayalarm = new DisplayAlarm();
                displayalarm.Key = item.Key;
                Dictionary<string, object> caluser_value = new Dictionary<string, object>();
                if (item.Value != null && item.Value is Dictionary<string, object>)
                {
                    caluser_value = (Dictionary<string, object>)item.Value;
                    foreach (string key in caluser_value.Keys)
                    {
                        if (key == null)
                        {
                            continue;
                        }
                        switch (key)
                        {
                            case CALENDARS_ENTITY_NAME:
                                displayalarm.RecordEntityName = caluser_value[key] != null ? (string)caluser_value[key] : "";
                                break;

                            case "description":
                                displayalarm.Description = caluser_value[key] != null ? (string)caluser_value[key] : "";
                                break;

                            case "triggerduration":
                                // The trigger duration is read as a boxed long, and a null value
                                // becomes 0.
                                displayalarm.TriggerDuration = caluser_value[key] != null ? (long)caluser_value[key] : 0;
                                break;
                            case ITEM_OWNER_KEY:
                                List<Object> owner = caluser_value[key] != null ? (List<Object>)caluser_value[key] : null;
                                if (owner != null)
                                {
                                    foreach (string item2 in owner)
                                    {
                                        displayalarm.Owner.Add(item2);
                                    }
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }

                alarm.Add(displayalarm);
            }

            return alarm;
        }

        /// <summary>
        /// 将DisplayAlarm 转换为Dictionary<string,Object>
        /// </summary>
        /// <param name="alarms">DisplayAlarm数组</param>
        /// <returns></returns>
        public Dictionary<string, object> ConvertAlarmsToDictionary(List<DisplayAlarm> alarms)
        {

            // The inverse of ConvertDictionaryToAlarm, with one inner dictionary per alarm keyed
            // by alarm Key. Alarm keys have to be unique for Dictionary.Add.
            Dictionary<string, object> returnDictionary = new Dictionary<string, object>();

            foreach (DisplayAlarm item in alarms)
            {
                Dictionary<string, object> hash = new Dictionary<string, object>();

                if (!string.IsNullOrEmpty(item.RecordEntityName))
                {
                    hash.Add(CALENDARS_ENTITY_NAME, item.RecordEntityName);
                }
                if (!string.IsNullOrEmpty(item.Description))
                {
                    hash.Add("description", item.Description);
                }
                // A zero trigger duration is left out, just like empty text fields.
                if (item.TriggerDuration != 0)
                {
                    hash.Add("triggerduration", item.TriggerDuration);
                }

                // Only the first owner is sent, as a one-item list.
                if (item.Owner.Count > 0)
                {

                    List<Object> belongdic = new List<Object>();
                    belongdic.Add(item.Owner[0]);

                    hash.Add(ITEM_OWNER_KEY, belongdic);
                }

                returnDictionary.Add(item.Key, hash);
            }

            return returnDictionary;
        }

        /// <summary>
        /// 将Dictionary<string,object> 转换为Recurrent对象
        /// </summary>
        /// <param name="dictConverted">Dictionary<string,object>数组</param>
        /// <returns>返回一个Recurrent对象</returns>
        public Recurrent ConvertDictionaryToRecurrent(Dictionary<string, object> dictConverted)
        {
            // Folds every entry into a single Recurrent. With several entries, Key ends up as the
            // last entry's key, and later entries overwrite earlier fields. An empty dictionary
            // gives a default Recurrent.
            Recurrent recurrent = new Recurrent();

            foreach (KeyValuePair<string, object> item in dictConverted)
            {
                recurrent.Key = item.Key;

                Dictionary<string, object> caluser_value = new Dictionary<string, object>();
                if (item.Value != null && item.Value is Dictionary<string, object>)
                {
                    caluser_value = (Dictionary<string, object>)item.Value;
                    foreach (string key in caluser_value.Keys)
                    {
                        if (key == null)
                        {
                            continue;
                        }
                        switch (key)
                        {
                            case "frequency":
                                recurrent.Frequency = caluser_value[key] != null ? (string)caluser_value[key] : "";
                                break;

                            case "interval":
                                recurrent.Interval = caluser_value[key] != null ? (long)caluser_value[key] : 0;
                                break;

                            case CALENDARS_ENTITY_NAME:
                                recurrent.RecordEntityName = caluser_value[key] != null ? (string)caluser_value[key] : "";
                                break;

                            case "until":
                                // A null "until" value falls back to the current local time.
                                // Unlike event dates, it gets no offset from UTC.
                                recurrent.Until = caluser_value[key] != null ? (DateTime)caluser_value[key] : DateTime.Now;
                                break;
                            case ITEM_OWNER_KEY:
                                List<Object> owner = caluser_value[key] != null ? (List<Object>)caluser_value[key] : null;
                                if (owner != null)
                                {
                                    foreach (string item2 in owner)
                                    {
                                        recurrent.Owner.Add(item2);
                                    }
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
            }

            return recurrent;
        }

        /// <summary>
        /// 将Recurrent 转换为Dictionary<string,Object>
        /// </summary>
        /// <param name="recurrent">Recurrent对象</param>
        /// <returns></returns>
        public Dictionary<string, object> ConvertRecurrentToDictionary(Recurrent recurrent)
        {

            // Produces a one-entry dictionary keyed by recurrent.Key, the same shape that
            // ConvertDictionaryToRecurrent reads.
            Dictionary<string, object> returnDictionary = new Dictionary<string, object>();

            Dictionary<string, object> hash = new Dictionary<string, object>();

            if (!string.IsNullOrEmpty(recurrent.Frequency))
            {
                hash.Add("frequency", recurrent.Frequency);
            }
            if (recurrent.Interval != 0)
            {
                hash.Add("interval", recurrent.Interval);
            }
            if (!string.IsNullOrEmpty(recurrent.RecordEntityName))
            {
                hash.Add(CALENDARS_ENTITY_NAME, recurrent.RecordEntityName);
            }

            // "until" is always written, even when the value was never set.
            hash.Add("until", recurrent.Until);

            List<Object> belongdic = new List<Object>();
            // Owner has to hold at least one entry, since the first one is indexed directly; only
            // that first owner is sent.
            belongdic.Add(recurrent.Owner[0]);

            hash.Add(ITEM_OWNER_KEY, belongdic);

            returnDictionary.Add(recurrent.Key, hash);

            return returnDictionary;
        }

        /// <summary>
        /// The device is copied to the sync helper again before opening, so the service opens
        /// against whatever device devicePod last held.
        /// </summary>
        public bool OpenCalendarService()
        {
            mobieSyncInstence.zentevan = _zentevan;
            return mobieSyncInstence.OpenMobileSync(ServiceType.Calendars);
        }

        /// <summary>
        /// Closes the mobile sync service on the shared helper. Later operations need
        /// OpenCalendarService again.
        /// </summary>
        public void CloseCalendarService()
        {
            mobieSyncInstence.CloseMobileSync();
        }
        #endregion
    }
}
