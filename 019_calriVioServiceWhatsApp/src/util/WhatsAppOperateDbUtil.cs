using System;
using System.Linq;
using System.Data.SQLite;
using Core.AndroidSupport;

namespace calriVio.Service.WhatsApp.util {
    class WhatsAppOperateDbUtil {
        
        /// <summary>
        /// Returns the row count of Files, or 0 if the table is empty; a failed query throws.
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

            // Cross join of six single-row max-key subqueries, so exactly one row comes back with
            // all highest keys (0 for an empty table).
            SqliteUtil.qurey(dbPath,
                "SELECT CHATSESSION.CHATSESSIONCOUNT,GROUPINFO.GROUPINFOCOUNT,GROUPMENBER.GROUPMEMBERCOUNT,MESSAGE.MESSAGECOUNT,GROUPMENBERCHANGE.GROUPMEMBERSCHANGECOUNT,MEDIAITEM.MEDIAITEMCOUNT " +
                    "FROM(SELECT IFNULL(MAX(ZWACHATSESSION.Z_PK),0) AS CHATSESSIONCOUNT FROM ZWACHATSESSION) CHATSESSION," +
                    "(SELECT IFNULL(MAX(ZWAGROUPINFO.Z_PK),0) AS GROUPINFOCOUNT  FROM ZWAGROUPINFO) GROUPINFO," +
                    "(SELECT IFNULL(MAX(ZWAGROUPMEMBER.Z_PK),0) AS GROUPMEMBERCOUNT  FROM ZWAGROUPMEMBER) GROUPMENBER," +
                    "(SELECT IFNULL(MAX(ZWAMESSAGE.Z_PK),0) AS MESSAGECOUNT  FROM ZWAMESSAGE) MESSAGE," +
                    "(SELECT IFNULL(MAX(ZWAGROUPMEMBERSCHANGE.Z_PK),0) AS GROUPMEMBERSCHANGECOUNT  FROM ZWAGROUPMEMBERSCHANGE) GROUPMENBERCHANGE," +
                    "(SELECT IFNULL(MAX(ZWAMEDIAITEM.Z_PK),0) AS MEDIAITEMCOUNT FROM ZWAMEDIAITEM) MEDIAITEM",
                dr =>
                {
                    while (dr.Read())
                    {
                        // Convert.ToInt32 throws above int range; qurey throws it on and no
                        // maximum is written.
                        CHATSESSIONCOUNT = Convert.ToInt32(dr["CHATSESSIONCOUNT"]);
                        GROUPINFOCOUNT = Convert.ToInt32(dr["GROUPINFOCOUNT"]);
                        GROUPMEMBERCOUNT = Convert.ToInt32(dr["GROUPMEMBERCOUNT"]);
                        GROUPMEMBERSCHANGECOUNT = Convert.ToInt32(dr["GROUPMEMBERSCHANGECOUNT"]);
                        MESSAGECOUNT = Convert.ToInt32(dr["MESSAGECOUNT"]);
                        MEDIAITEMCOUNT = Convert.ToInt32(dr["MEDIAITEMCOUNT"]);
                    }
                });

            // Sets each entity's Z_MAX to its highest existing key; e.g. rows with keys 1,2,5
            // give Z_MAX 5. Statements run in order through one ExecuteReader call; a failed
            // max-key query has thrown before, so no maximum is written as 0.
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
