using System;
using System.Linq;
using System.Data.SQLite;
using Core.AndroidSupport;

namespace calriVio.Service.WhatsApp.util {
    class WhatsAppOperateDbUtil {
        
        /// <summary>
        /// Returns the row count of Files, or 0 if the query fails or the table is empty.
        /// </summary>
        public static UInt64 GetLastLine(string dbPath)
        {
            UInt64 line = 0;
            SqliteUtil.qurey(dbPath, 
                "select count(*) as line from Files", 
                dr =>
                {
                    while (dr.Read())
                    {
                         line = Convert.ToUInt64(dr["line"]);
                    }
                });
            return line;
        }

        public static void SetPRIMARYKEYTABLE(string dbPath)
        {
            int CHATSESSIONCOUNT = 0;
            int GROUPINFOCOUNT = 0;
            int GROUPMEMBERCOUNT = 0;
            int MESSAGECOUNT = 0;
            int MEDIAITEMCOUNT = 0;
            int GROUPMEMBERSCHANGECOUNT = 0;

            // Cross join of six single-row count subqueries, so exactly one row comes back with
            // all counts.
            SqliteUtil.qurey(dbPath,
                "SELECT CHATSESSION.CHATSESSIONCOUNT,GROUPINFO.GROUPINFOCOUNT,GROUPMENBER.GROUPMEMBERCOUNT,MESSAGE.MESSAGECOUNT,GROUPMENBERCHANGE.GROUPMEMBERSCHANGECOUNT,MEDIAITEM.MEDIAITEMCOUNT " +
                    "FROM(SELECT COUNT(ZWACHATSESSION.Z_PK) AS CHATSESSIONCOUNT FROM ZWACHATSESSION) CHATSESSION," +
                    "(SELECT COUNT(ZWAGROUPINFO.Z_PK) AS GROUPINFOCOUNT  FROM ZWAGROUPINFO) GROUPINFO," +
                    "(SELECT COUNT(ZWAGROUPMEMBER.Z_PK) AS GROUPMEMBERCOUNT  FROM ZWAGROUPMEMBER) GROUPMENBER," +
                    "(SELECT COUNT(ZWAMESSAGE.Z_PK) AS MESSAGECOUNT  FROM ZWAMESSAGE) MESSAGE," +
                    "(SELECT COUNT(ZWAGROUPMEMBERSCHANGE.Z_PK) AS GROUPMEMBERSCHANGECOUNT  FROM ZWAGROUPMEMBERSCHANGE) GROUPMENBERCHANGE," +
                    "(SELECT COUNT(ZWAMEDIAITEM.Z_PK) AS MEDIAITEMCOUNT FROM ZWAMEDIAITEM) MEDIAITEM",
                dr =>
                {
                    while (dr.Read())
                    {
                        // Convert.ToInt32 throws above int range; the exception is swallowed in
                        // qurey and the remaining counts stay 0.
                        CHATSESSIONCOUNT = Convert.ToInt32(dr["CHATSESSIONCOUNT"]);
                        GROUPINFOCOUNT = Convert.ToInt32(dr["GROUPINFOCOUNT"]);
                        GROUPMEMBERCOUNT = Convert.ToInt32(dr["GROUPMEMBERCOUNT"]);
                        GROUPMEMBERSCHANGECOUNT = Convert.ToInt32(dr["GROUPMEMBERSCHANGECOUNT"]);
                        MESSAGECOUNT = Convert.ToInt32(dr["MESSAGECOUNT"]);
                        MEDIAITEMCOUNT = Convert.ToInt32(dr["MEDIAITEMCOUNT"]);
                    }
                });

            // Sets each entity's Z_MAX to its row count. This matches the highest key only when
            // keys run 1..n without gaps; e.g. rows with keys 1,2,5 give Z_MAX 3. Statements run
            // in order through one ExecuteReader call, and if the count query failed all maxima
            // are written as 0.
            SqliteUtil.qurey(dbPath,
                "UPDATE Z_PRIMARYKEY SET Z_MAX="+ CHATSESSIONCOUNT + " WHERE Z_NAME='WAChatSession';"
                + "UPDATE Z_PRIMARYKEY SET Z_MAX="+ GROUPINFOCOUNT + " WHERE Z_NAME='WAGroupInfo';"
                + "UPDATE Z_PRIMARYKEY SET Z_MAX="+ GROUPMEMBERCOUNT + " WHERE Z_NAME='WAGroupMember';"
                + "UPDATE Z_PRIMARYKEY SET Z_MAX="+ MESSAGECOUNT + " WHERE Z_NAME='WAMessage';"
                + "UPDATE Z_PRIMARYKEY SET Z_MAX="+ GROUPMEMBERSCHANGECOUNT + " WHERE Z_NAME='WAGroupMembersChange';"
                + "UPDATE Z_PRIMARYKEY SET Z_MAX="+ MEDIAITEMCOUNT + " WHERE Z_NAME='WAMediaItem';",
                dr =>
                {

                });
        }
    }
}
