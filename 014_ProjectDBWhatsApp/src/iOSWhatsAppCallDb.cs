/*
 * Reads WhatsApp call history from an iOS Core Data SQLite store through SqlSugar, joining each
 * call event to its aggregate call record and that aggregate's participants. GetWACalls returns
 * the fuller WACall rows and turns each raw ZDATE, counted in seconds since 2001-01-01, into a
 * local CallTime through GetDateTime and GetiOSTime. GetWhatsAppCalls runs the same join into a
 * lighter WACallModel without that conversion.
 */
using Project.DB.DataAccessBase.Database;
using Project.DB.WhatsApp.Entity;
using Project.DB.WhatsApp.iOSEntity.CallHistory;
using Project.DB.WhatsApp.Model;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Project.DB.WhatsApp
{
    public class iOSWhatsAppCallDb : DbContext
    {
        public iOSWhatsAppCallDb(string dbPath) : base(dbPath, true)
        {

        }


        public List<WACall> GetWACalls()
        {
            try
            {
                // Both joins go through the aggregate's Z_PK, so an event with several
                // participants yields one row per participant, and an event with no aggregate or
                // participant gets null in those columns.
                var data = Db.Queryable<ZWACDCALLEVENT, ZWAAGGREGATECALLEVENT, ZWACDCALLEVENTPARTICIPANT>((we, wg, wp) => new JoinQueryInfos(
                                JoinType.Left, we.Z1CALLEVENTS == wg.Z_PK,
                                JoinType.Left, wp.Z1PARTICIPANTS == wg.Z_PK))
                            .Select((we, wg, wp) => new WACall
                            {
                                JidString = wp.ZJIDSTRING,
                                Duration = we.ZDURATION,
                                CallDate = we.ZDATE,
                                BytesReceived = we.ZBYTESRECEIVED,
                                IsMissed = SqlFunc.ToBool(wg.ZMISSED),
                                IsIncoming = SqlFunc.ToBool(wg.ZINCOMING),
                                IsVideo = SqlFunc.ToBool(wg.ZVIDEO),
                                call_id = we.ZGROUPJIDSTRING,
                            }).ToList();

                // The date is converted in memory, after the rows are loaded, with the private
                // helpers below.
                foreach (WACall item in data)
                {
                    item.CallTime = GetDateTime(item.CallDate);
                }

                return data;
            }
            catch
            {
                // Any failure, such as a missing table, yields an empty list, so callers cannot
                // tell an error from a store with no calls.
                return new List<WACall>();
            }
        }



        private DateTime GetDateTime(double iosTime)
        {
            // A zero date is treated as unset and replaced by the current time, so such a call
            // shows the moment of reading rather than 2001-01-01.
            if (iosTime == 0)
            {
                iosTime = GetiOSTime(DateTime.UtcNow);
            }

            DateTime dt2 = new DateTime(2001, 1, 1, 0, 0, 0);

            // The sign is dropped, so -3600 and 3600 both give 01:00 on 2001-01-01. ToLocalTime
            // treats the Unspecified-kind base as UTC, so 86400 becomes 2001-01-02 00:00 UTC,
            // shown in the machine's time zone.
            dt2 = dt2.AddSeconds(Math.Abs(iosTime)).ToLocalTime();

            return dt2;
        }

        private double GetiOSTime(DateTime createTime)
        {
            // The base is 2001-01-01 UTC, and the result is truncated to whole seconds.
            DateTime dt2 = new DateTime(2001, 1, 1, 0, 0, 0);

            TimeSpan timedifference = createTime - dt2;
            return (int)timedifference.TotalSeconds;
        }


        public List<WACallModel> GetWhatsAppCalls()
        {
            // Unlike GetWACalls, this has no catch, so query errors reach the caller, and CallDate
            // stays the raw seconds value.
            List<WACallModel> data = Db.Queryable<ZWACDCALLEVENT, ZWAAGGREGATECALLEVENT, ZWACDCALLEVENTPARTICIPANT>((we, wg, wp) => new JoinQueryInfos(
                                JoinType.Left, we.Z1CALLEVENTS == wg.Z_PK,
                                JoinType.Left, wp.Z1PARTICIPANTS == wg.Z_PK))
                            .Select((we, wg, wp) => new WACallModel
                            {
                                JidString = wp.ZJIDSTRING,
                                Duration = we.ZDURATION,
                                CallDate = we.ZDATE,
                                IsMissed = SqlFunc.ToBool(wg.ZMISSED),
                                IsIncoming = SqlFunc.ToBool(wg.ZINCOMING),
                                IsVideo = SqlFunc.ToBool(wg.ZVIDEO),
                            }).ToList();

            return data;
        }
    }
}
