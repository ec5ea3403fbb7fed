/*
 * Reads calendar events from a SQLite calendar database and picks the table layout from the major
 * iOS version the caller supplies. Callers set databasePath and iosVersion, then call
 * QueryCalendar, which parses the version through CheckiosAbove4. It routes major version 5 and up
 * to QueryDataAbove4 and lower versions to QueryData4. Each reader opens the connection through
 * the base class, maps every row of its table to a CalendarEvent and closes the connection,
 * returning null when nothing could be read. Dates and the all-day flag are mapped the same way in
 * both readers, but only the newer layout can mark reminders.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Text;
using GarviVo.Parsers.Information.Interface;
using GarviVo.Parsers.Information.Model;

namespace GarviVo.Parsers.Information.Backup
{
    public class Backup_Calendar : SqliteBase, IBackupCalendar, ICalendarBase
    {
        /// <summary>
        /// Version text such as "4.3.5"; only the part before the first dot is used.
        /// </summary>
        private string _iosVersion;

        #region IBackupCalendar 成员

        /// <summary>
        /// 数据库文件
        /// </summary>
        public string databasePath
        {
            get { return dbPath; }
            set { dbPath = value; }
        }

        /// <summary>
        /// iOS版本
        /// </summary>
        public string iosVersion
        {
            get { return _iosVersion; }
            set { _iosVersion = value; }
        }

        /// <summary>
        /// 获取日程
        /// </summary>
        /// <returns></returns>
        public List<CalendarEvent> QueryCalendar()
        {
            // There are three outcomes: true and false each pick a table layout, while null means
            // the version was empty or could not be parsed, and then the database is never
            // touched.
            bool? checkResult = CheckiosAbove4();
            if (checkResult == true)
            {
                return QueryDataAbove4();
            }
            else if (checkResult == false)
            {
                return QueryData4();
            }
            else
            {
                // An empty or malformed iosVersion therefore yields null even when the database
                // file itself is readable.
                return null;
            }
        }

        #endregion

        /// <summary>
        /// 获取iOS系统5以上的日程
        /// </summary>
        /// <returns></returns>
        public List<CalendarEvent> QueryDataAbove4()
        {
            // Stays null when the connection fails, the calendaritem table is missing or it has no
            // rows.
            List<CalendarEvent> retList = null;

            if (OpenDBCon())
            {
                if (CheckTableExist("calendaritem"))
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append("select ci.rowid,ci.summary,ci.description,ci.start_date,ci.end_date,ci.completion_date,ci.all_day,ci.url,ci.entity_type,l.title as location ");
                    // The left join keeps items that have no matching location row. Their location
                    // column is NULL and ends up as an empty string, because DBNull converts to
                    // "".
                    sb.Append("from calendaritem as ci left join location as l on ci.location_id=l.rowid");

                    using (SQLiteCommand command = new SQLiteCommand(sb.ToString(), dbConnection))
                    {
                        using (SQLiteDataReader dr = command.ExecuteReader())
                        {
                            if (dr.HasRows)
                            {
                                retList = new List<CalendarEvent>();
                                while (dr.Read())
                                {
                                    CalendarEvent calendarEvent = new CalendarEvent();
                                    calendarEvent.Summary = (dr["summary"]) != null ? dr["summary"].ToString() : "";
                                    calendarEvent.Description = (dr["Description"]) != null ? dr["Description"].ToString() : "";
                                    calendarEvent.Location = (dr["location"]) != null ? dr["location"].ToString() : "";
                                    calendarEvent.Url = (dr["url"]) != null ? dr["url"].ToString() : "";

                                    //开始时间
                                    if (dr["start_date"] != null && !string.IsNullOrEmpty(dr["start_date"].ToString()))
                                    {
                                        // Dates are kept as the raw stored numbers. A NULL
                                        // start_date leaves StartTime at its default, because
                                        // DBNull converts to an empty string and fails the check
                                        // above.
                                        calendarEvent.StartTime = Convert.ToDouble(dr["start_date"]);
                                    }

                                    //结束时间
                                    if (dr["end_date"] != null && !string.IsNullOrEmpty(dr["end_date"].ToString()))
                                    {
                                        calendarEvent.EndTime = Convert.ToDouble(dr["end_date"]);
                                    }

                                    //是否全天（与数据库中的值相反）
                                    if (dr["all_day"] != null && !string.IsNullOrEmpty(dr["all_day"].ToString()) 
                                        && Convert.ToInt32(dr["all_day"]) == 0)
                                    {
                                        // Example: all_day 0 gives AllDay true, all_day 1 gives
                                        // false, and a NULL all_day also gives false.
                                        calendarEvent.AllDay = true;
                                    }
                                    else
                                    {
                                        calendarEvent.AllDay = false;
                                    }

                                    //是否提醒事件
                                    if (dr["entity_type"] != null && !string.IsNullOrEmpty(dr["entity_type"].ToString())
                                        && Convert.ToInt32(dr["entity_type"]) == 3)
                                    {
                                        // Only entity_type 3 marks a reminder; every other value,
                                        // and NULL, gives an ordinary event.
                                        calendarEvent.IsReminder = true;
                                    }
                                    else
                                    {
                                        calendarEvent.IsReminder = false;
                                    }
                                    retList.Add(calendarEvent);
                                }
                            }
                        }
                    }
                }
                CloseDBCon();
            }

            return retList;
        }

        /// <summary>
        /// 获取iOS系统4的日程
        /// </summary>
        /// <returns></returns>
        public List<CalendarEvent> QueryData4()
        {
            // Uses the same null-on-failure rule as the newer layout, but reads the event table.
            List<CalendarEvent> retList = null;
            if (OpenDBCon())
            {
                if (CheckTableExist("event"))
                {
                    StringBuilder sb = new StringBuilder();

                    sb.Append("select rowid,summary,location,description,start_date,end_date,all_day,url ");
                    // In this layout location is a column of the event table itself, so no join is
                    // needed.
                    sb.Append("from event");

                    using (SQLiteCommand command = new SQLiteCommand(sb.ToString(), dbConnection))
                    {
                        using (SQLiteDataReader dr = command.ExecuteReader())
                        {
                            if (dr.HasRows)
                            {
                                retList = new List<CalendarEvent>();
                                while (dr.Read())
                                {
                                    CalendarEvent calendarEvent = new CalendarEvent();
                                    calendarEvent.Summary = (dr["summary"]) != null ? dr["summary"].ToString() : "";
                                    calendarEvent.Description = (dr["description"]) != null ? dr["description"].ToString() : "";
                                    calendarEvent.Location = (dr["location"]) != null ? dr["location"].ToString() : "";
                                    calendarEvent.Url = (dr["url"]) != null ? dr["url"].ToString() : "";

                                    //开始时间
                                    if (dr["start_date"] != null && !string.IsNullOrEmpty(dr["start_date"].ToString()))
                                    {
                                        calendarEvent.StartTime = Convert.ToDouble(dr["start_date"]);
                                    }

                                    //结束时间
                                    if (dr["end_date"] != null && !string.IsNullOrEmpty(dr["end_date"].ToString()))
                                    {
                                        calendarEvent.EndTime = Convert.ToDouble(dr["end_date"]);
                                    }

                                    //是否全天（与数据库中的值相反）
                                    if (dr["all_day"] != null && !string.IsNullOrEmpty(dr["all_day"].ToString())
                                        && Convert.ToInt32(dr["all_day"]) == 0)
                                    {
                                        calendarEvent.AllDay = true;
                                    }
                                    else
                                    {
                                        calendarEvent.AllDay = false;
                                    }

                                    //是否提醒事件
                                    //在iOS4中这个值没有判断，都是否
                                    calendarEvent.IsReminder = false;
                                    retList.Add(calendarEvent);
                                }
                            }
                        }
                    }
                }
                CloseDBCon();
            }

            return retList;
        }

        /// <summary>
        /// 检测当前是否为iOS5.0之后的版本
        /// </summary>
        /// <returns>
        /// null :无法取得版本的信息
        /// true: iOS5以上  
        /// false:iOS5之下
        /// </returns>
        private bool? CheckiosAbove4()
        {
            // Null is the default result and is returned both for empty text and for text whose
            // first segment is not an integer.
            bool? retValue = null;

            if (string.IsNullOrEmpty(iosVersion))
            {
                return retValue;
            }

            try
            {
                // Example: "4.3.5" splits to "4", giving 4 and a false result; "10.2" gives 10 and
                // true; "beta" makes int.Parse throw, and the catch turns that into null.
                int iosVersionNumber = int.Parse(iosVersion.Split('.')[0]);
                // The dividing line is major version 5: anything below it uses the old event
                // table.
                if (iosVersionNumber < 5)
                {
                    retValue = false;
                }
                else
                {
                    retValue = true;
                }
            }
            catch
            {
                retValue = null;
            }
            return retValue;
        }
    }
}
