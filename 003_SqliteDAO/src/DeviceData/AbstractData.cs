/*
 * Base class for reading and rewriting iOS-style backup data stored in SQLite. It opens and closes
 * two connections kept in fields (a working database and a source database). It can also check for
 * tables, clear them and place database files under a backup folder. Its largest part maintains
 * Manifest.db, whose files table holds one row per backed-up file with a binary plist blob; rows
 * are read into MBFileRecord objects through CoreFoundation XML conversion, and the insert and
 * update paths rebuild keyed-archiver plists and write them back as binary. Derived classes supply
 * cleanup paths through OnGetTempFilePath, and workers pause through IsSuspend and the shared
 * autoReset event.
 */
using Utilities.Plist;
using ToolsHelper.SysLog;
using Core.MobileBackup.Model;
using SqliteDAO.Interface;
using SqliteDAO.Utility;
using SqliteDAO.Workspace;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using IPhoneConnector;
using System.Runtime.InteropServices;
using System;

namespace SqliteDAO.DeviceData
{
    /// <summary>
    /// 数据库处理抽象类
    /// </summary>
    public abstract class AbstractData
    {
        /// <summary>
        /// Second connection, opened by OpenDBCon and closed by CloseDBCon when isCurrent is false;
        /// null while not open.
        /// </summary>
        protected SQLiteConnection sourceConnection;
        /// <summary>
        /// Connection used by CheckTableExist and by OpenDBCon/CloseDBCon with the default
        /// isCurrent true; CheckTableExist returns false while it is null.
        /// </summary>
        protected SQLiteConnection dbConnection;
        /// <summary>
        /// When true, BackupDataBaseToFolder places a database file in a subfolder named by the
        /// first two characters of its name instead of directly in the backup folder.
        /// </summary>
        public bool isOverTenVersion;
        public int SuccessCount;
        private bool _isSkip = false;
        /// <summary>
        /// Read only by CheckSuspendThread: setting it blocks nothing until a worker reaches that
        /// method, and clearing it does not wake a worker already waiting, which needs ResetThread.
        /// </summary>
        public bool IsSuspend;

        /// <summary>
        /// 是否跳过
        /// </summary>
        public bool IsSkip
        {
            get
            {
                return _isSkip;
            }
            set
            {
                _isSkip = value;
            }
        }

        /// <summary>
        /// Signals autoReset so one thread blocked in CheckSuspendThread continues. An
        /// AutoResetEvent releases a single waiter and then returns to unsignaled; if no thread is
        /// waiting, the signal stays set and the next WaitOne passes at once.
        /// </summary>
        public void ResetThread()
        {
            if (autoReset != null)
            {
                autoReset.Set();
            }
        }

        /// <summary>
        /// Pause point for workers: while IsSuspend is set, the calling thread blocks on autoReset
        /// until ResetThread is called. The event starts unsignaled, so the first suspended call
        /// waits.
        /// </summary>
        public void CheckSuspendThread()
        {
            if ((IsSuspend) && (autoReset != null))
            {
                autoReset.WaitOne();
            }
        }
        /// <summary>
        /// 打开数据库
        /// </summary>
        /// <param name="dbPath">数据库路径</param>
        /// <returns>是否成功打开数据库</returns>
        protected bool OpenDBCon(string dbPath, bool isCurrent = true)
        {
            // Opens a SQLite connection to an existing file and stores it in dbConnection
            // (isCurrent true) or sourceConnection (false). Returns false without touching either
            // field when the path is null, empty or not an existing file. If opening throws, the
            // message is logged, the field is set back to null and false is returned.
            bool result = false;

            if (isCurrent)
            {
                if (String.IsNullOrEmpty(dbPath))
                {
                    return false;
                }

                if (!File.Exists(dbPath))
                {
                    return false;
                }
                try
                {
                    // The path is concatenated into the connection string as passed, with the same
                    // Version=3 setting used by every connection string in this class.
                    dbConnection = new SQLiteConnection("Data Source=" + dbPath + ";Version=3;");
                    dbConnection.Open();

                    result = true;
                }
                catch (Exception e)
                {
                    LogMessager.WriteInfo("Open Database <" + dbPath + "> ex: " + e.Message);
                    dbConnection.Dispose();
                    dbConnection = null;
                    result = false;
                }
            }
            else
            {
                if (String.IsNullOrEmpty(dbPath))
                {
                    return false;
                }

                if (!File.Exists(dbPath))
                {
                    return false;
                }
                try
                {
                    sourceConnection = new SQLiteConnection("Data Source=" + dbPath + ";Version=3;");
                    sourceConnection.Open();

                    result = true;
                }
                catch
                {
                    LogMessager.WriteInfo("Open Database Is Error.DataBase Path:" + dbPath);
                    sourceConnection.Dispose();
                    sourceConnection = null;
                    result = false;
                }
            }

            return result;
        }

        protected void CloseDBCon(bool isCurrent = true)
        {
            // Closes and disposes the connection chosen by isCurrent and sets the field to null,
            // so a later OpenDBCon starts fresh and a second call does nothing. Errors are logged
            // with the flag, message and stack trace and not rethrown.
            try
            {
                if (isCurrent)
                {
                    if (dbConnection != null)
                    {
                        dbConnection.Close();
                        dbConnection.Dispose();
                        dbConnection = null;
                    }
                }
                else
                {
                    if (sourceConnection != null)
                    {
                        sourceConnection.Close();
                        sourceConnection.Dispose();
                        sourceConnection = null;
                    }
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo(string.Format("Close database failed.isCurrent:{0},Message{1},Stack:{2}", isCurrent, ex.Message, ex.StackTrace));
            }
        }

        /// <summary>
        /// 查看数据表是否存在
        /// </summary>
        /// <param name="tableName">表名称</param>
        /// <returns>是否存在</returns>
        protected bool CheckTableExist(string tableName)
        {
            if (dbConnection == null)
            {
                return false;
            }

            bool isHave = false;
            try
            {
                // The LIKE pattern wraps the name in %, so this tests for any table whose name
                // contains tableName, not an exact match: tableName message is also satisfied by a
                // table named chat_message_join. An underscore in tableName also matches any
                // single character.
                StringBuilder builder = new StringBuilder("SELECT tbl_name FROM sqlite_master WHERE type='table' and tbl_name like @tableName");
                using (SQLiteCommand cmd = new SQLiteCommand(builder.ToString(), dbConnection))
                {
                    cmd.Parameters.AddWithValue("@tableName", "%" + tableName + "%");
                    // ExecuteScalar returns the first matching name, or null when none matches;
                    // only the not-found case is logged, and a query error is logged and reported
                    // as false.
                    if (cmd.ExecuteScalar() != null)
                    {
                        isHave = true;
                    }
                    else
                    {
                        LogMessager.WriteInfo(string.Format("Check {0} Table Exist:{1}", tableName, isHave));
                    }
                }

            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo(tableName + "table error!Message:" + ex.ToString());
            }
            return isHave;
        }


        ///<summary>
        /// 清空表内数据
        /// </summary>
        /// <param name="tableName">表名称</param>
        public void ClearTable(SQLiteCommand targetCmd, string tableName)
        {
            // Runs on the caller's command, so the delete uses whatever connection and transaction
            // that command carries, and its CommandText stays changed afterwards. Failures are
            // logged and not rethrown.
            try
            {
                // The name is wrapped in double quotes with embedded quotes doubled, so my"tbl
                // becomes "my""tbl"; a null name is treated as empty.
                targetCmd.CommandText = "delete from \"" + (tableName ?? "").Replace("\"", "\"\"") + "\"";
                targetCmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                LogMessager.WriteInfo(e.ToString());
            }
        }

        /// <summary>
        /// 返回合并结果的数据库目录，该数据库已经删除相应记录
        /// </summary>
        protected string MergeBackupChangeDataBase(DBTypeEnum dbTypeEnum, string backupPath, string dbName)
        {
            // Prepares the same folders and path as BackupChangeDataBase but does not register the
            // path in DataCachesSingle; dbTypeEnum is not consulted here.
            return BackupDataBaseToFolder(backupPath, dbName);
        }

        protected string BackupChangeDataBase(DBTypeEnum dbTypeEnum, string backupPath, string dbName)
        {
            // The path is registered in the DataCachesSingle cache under dbTypeEnum only when a
            // file exists there; it is returned either way, and is empty when backupPath is
            // missing.
            string targetPath = BackupDataBaseToFolder(backupPath, dbName);
            if (File.Exists(targetPath))
            {
                DataCachesSingle.CreateInstence().AddDataBasePathToCaches(dbTypeEnum, targetPath);
            }
            return targetPath;
        }

        private string BackupDataBaseToFolder(string backupPath, string dbName)
        {
            // Returns an empty path when backupPath is null, empty or not an existing directory;
            // no folders are created in that case.
            if (string.IsNullOrEmpty(backupPath) || !Directory.Exists(backupPath))
            {
                return "";
            }
            string targetPath = "";
            // Example: backupPath C:\bk\DEV1 and dbName ab12cd give C:\bk\DEV1\ab\ab12cd when
            // isOverTenVersion is set and C:\bk\DEV1\ab12cd otherwise. In the first case dbName
            // needs at least two characters or Substring throws.
            if (isOverTenVersion)//判断是否是iOS 10.0版本改变备份数据库存储方式.
            {
                string hashname = dbName.Substring(0, 2);
                targetPath = Path.Combine(Path.Combine(backupPath, hashname), dbName);
            }
            else
            {
                targetPath = Path.Combine(backupPath, dbName);
            }

            // The last segment of backupPath is reused as a child folder, so C:\bk\DEV1 gets
            // C:\bk\DEV1\DEV1 with BackupFiles and ChangeFiles inside. These folders are created
            // if absent but are not part of the returned path, and the file at targetPath is
            // neither checked nor created.
            string sUDID = Path.GetFileName(backupPath);
            string sRootPath = Path.Combine(backupPath, sUDID);
            if (!Directory.Exists(sRootPath))
            {
                Directory.CreateDirectory(sRootPath);
            }

            string sBackupFolder = Path.Combine(sRootPath, "BackupFiles");
            if (!Directory.Exists(sBackupFolder))
            {
                Directory.CreateDirectory(sBackupFolder);
            }
            string sChangeFolder = Path.Combine(sRootPath, "ChangeFiles");
            if (!Directory.Exists(sChangeFolder))
            {
                Directory.CreateDirectory(sChangeFolder);
            }
            // Pauses the calling thread for 100 ms before returning the path.
            Thread.Sleep(100);
            return targetPath;
        }

        public byte[] FormatPlistFromXMLData(byte[] databyte)
        {
            // Converts XML plist bytes to binary plist bytes through CoreFoundation: the bytes are
            // wrapped in a CFData, parsed into a property list and reserialized with format 200,
            // CoreFoundation's binary format v1.0. Returns null when any step yields a null
            // pointer or the output length is 0. databyte must not be null, since its length is
            // read before any check. WriteBinaryManifestPlist uses this to produce the blobs
            // stored in Manifest.db.
            byte[] buffer = null;

            IntPtr dataBufRef = AppleMobileDeviceAPI.CFDataCreate(IntPtr.Zero, databyte, (uint)databyte.Length);
            if (dataBufRef != IntPtr.Zero)
            {
                // Buffer handed to the native call for error text; its contents are not read
                // afterwards.
                char[] pError = new char[1000];
                IntPtr valueRef = AppleMobileDeviceAPI.CFPropertyListCreateFromXMLData(IntPtr.Zero, dataBufRef, 0, pError);
                if (valueRef != IntPtr.Zero)
                {
                    char[] pError1 = new char[1000];
                    IntPtr bytePtrRef = AppleMobileDeviceAPI.CFPropertyListCreateData(IntPtr.Zero, valueRef, 200, 0, pError1);
                    if (bytePtrRef != IntPtr.Zero)
                    {
                        int length = AppleMobileDeviceAPI.CFDataGetLength(bytePtrRef);
                        if (length > 0)
                        {
                            IntPtr bytePtr = AppleMobileDeviceAPI.CFDataGetBytePtr(bytePtrRef);
                            // The buffer is allocated before the pointer check, so a null byte
                            // pointer yields zero-filled bytes of the reported length rather than
                            // null.
                            buffer = new byte[length];
                            if (bytePtr != IntPtr.Zero)
                            {
                                for (int i = 0; i < length; i++)
                                {
                                    byte b = Marshal.ReadByte(bytePtr, i);
                                    buffer[i] = b;
                                }
                            }

                        }
                    }
                }
            }

            return buffer;
        }

        public byte[] FormatPlistToXMLData(byte[] databyte)
        {
            // Reverse of FormatPlistFromXMLData: parses plist bytes, such as the binary blobs from
            // the files table, and reserializes them as XML for PListReadWrite.readPlist. Null or
            // empty input returns null without calling CoreFoundation.
            byte[] buffer = null;
            if (databyte != null && databyte.Length > 0)
            {
                IntPtr dataBufRef = AppleMobileDeviceAPI.CFDataCreate(IntPtr.Zero, databyte, (uint)databyte.Length);
                if (dataBufRef != IntPtr.Zero)
                {
                    char[] pError = new char[1000];
                    IntPtr valueRef = AppleMobileDeviceAPI.CFPropertyListCreateWithData(IntPtr.Zero, dataBufRef, 0, IntPtr.Zero, pError);

                    // The parse result goes straight to CFPropertyListCreateXMLData; when that
                    // call returns null, the method returns null.
                    IntPtr bytePtrRef = AppleMobileDeviceAPI.CFPropertyListCreateXMLData(IntPtr.Zero, valueRef);
                    if (bytePtrRef != IntPtr.Zero)
                    {
                        int length = AppleMobileDeviceAPI.CFDataGetLength(bytePtrRef);
                        IntPtr bytePtr = AppleMobileDeviceAPI.CFDataGetBytePtr(bytePtrRef);
                        // There is no length check here, unlike FormatPlistFromXMLData, so a
                        // length of 0 gives an empty array rather than null.
                        buffer = new byte[length];
                        if (bytePtr != IntPtr.Zero)
                        {
                            for (int i = 0; i < length; i++)
                            {
                                byte b = Marshal.ReadByte(bytePtr, i);
                                buffer[i] = b;
                            }
                        }

                    }
                }
            }
            return buffer;
        }

        /// <summary>
        /// IOS 10.0 从二进制转换为Xml数据
        /// </summary>
        private void GetIOSTenMBDBValue(byte[] xmlDataByte, MBFileRecord mbfile)
        {
            // Fills mbfile from an NSKeyedArchiver plist given as XML bytes, then packs its
            // attributes into mbfile.dbyte and mbfile.data. Every dictionary in $objects is
            // scanned for Size, Birth, LastModified, GroupID, UserID, InodeNumber,
            // LastStatusChange, Mode and ProtectionClass, so when several dictionaries carry a
            // key, the last one wins. Nothing changes when the plist is not a dictionary or has no
            // $objects list.
            Dictionary<string, object> pdic = null;
            var plistobj = PListReadWrite.readPlist(xmlDataByte);
            if (plistobj != null && plistobj is Dictionary<string, object>)
            {
                pdic = plistobj as Dictionary<string, object>;
                if (pdic == null)
                    return;

                if (pdic.ContainsKey("$objects"))
                {
                    if (pdic["$objects"] != null && pdic["$objects"] is List<object>)
                    {
                        var objCount = (pdic["$objects"] as List<object>);
                        foreach (var obj in objCount)
                        {
                            if (obj is Dictionary<string, object>)
                            {

                                Dictionary<string, object> ldic = obj as Dictionary<string, object>;
                                if (ldic != null)
                                {
                                    if (ldic.ContainsKey("Size"))
                                    {
                                        // Size is unboxed directly as long, so the parser must
                                        // return it as a boxed Int64; the other keys go through
                                        // Convert and accept any numeric type.
                                        mbfile.FileLength = (long)(ldic["Size"]);
                                    }
                                    if (ldic.ContainsKey("Birth"))
                                    {
                                        mbfile.aTimeSpan = Convert.ToInt32(ldic["Birth"]);
                                    }
                                    if (ldic.ContainsKey("LastModified"))
                                    {
                                        mbfile.bTimeSpan = Convert.ToInt32(ldic["LastModified"]);
                                    }
                                    if (ldic.ContainsKey("GroupID"))
                                    {
                                        // Negative IDs are stored as 0 because Convert.ToUInt32
                                        // throws on negative values; GroupID -2, for instance,
                                        // becomes 0. UserID below is handled the same way.
                                        if (Convert.ToInt32(ldic["GroupID"]) < 0)
                                            mbfile.GroupId = 0;
                                        else
                                            mbfile.GroupId = Convert.ToUInt32(ldic["GroupID"]);
                                    }
                                    if (ldic.ContainsKey("UserID"))
                                    {
                                        if (Convert.ToInt32(ldic["UserID"]) < 0)
                                            mbfile.UserId = 0;
                                        else
                                            mbfile.UserId = Convert.ToUInt32(ldic["UserID"]);
                                    }

                                    if (ldic.ContainsKey("InodeNumber"))
                                    {
                                        mbfile.inode = Convert.ToUInt64(ldic["InodeNumber"]);
                                    }
                                    if (ldic.ContainsKey("LastStatusChange"))
                                    {
                                        mbfile.cTimeSpan = Convert.ToInt32(ldic["LastStatusChange"]);
                                    }
                                    if (ldic.ContainsKey("Mode"))
                                    {
                                        mbfile.Mode = Convert.ToUInt16(ldic["Mode"]);
                                    }
                                    if (ldic.ContainsKey("ProtectionClass"))
                                    {
                                        // ProtectionClass is narrowed to one byte and also kept as
                                        // a one-element array; Convert.ToByte throws for values
                                        // outside 0 to 255.
                                        mbfile.flag = Convert.ToByte(Convert.ToInt32(ldic["ProtectionClass"]));
                                        mbfile.flagbyte = new byte[] { mbfile.flag };
                                    }
                                }
                            }
                        }
                        // Builds a 30-byte record: Mode (2 bytes), four zero bytes, then inode,
                        // UserId, GroupId, aTimeSpan, bTimeSpan and cTimeSpan at 4 bytes each.
                        // BitConverter yields machine-order bytes and ReverseBytes flips them, so
                        // on a little-endian machine Mode 0x81A4 becomes bytes 81 A4.
                        List<byte> newXmlDataBytes = new List<byte>();
                        byte[] permissionValBytesInt = new byte[2];
                        permissionValBytesInt = ReverseBytes(BitConverter.GetBytes(mbfile.Mode), 0, permissionValBytesInt.Length);
                        newXmlDataBytes.AddRange(permissionValBytesInt);
                        byte[] unknown4Bytes = new byte[4];
                        // The declared array is replaced by BitConverter's four bytes for int 0,
                        // all zero; these are not reversed.
                        unknown4Bytes = BitConverter.GetBytes(0);
                        newXmlDataBytes.AddRange(unknown4Bytes);
                        byte[] inodeValBytesInt = new byte[4];
                        // inode is converted to eight bytes but only the first four are taken; on
                        // a little-endian machine these are the low 32 bits, so inode 0x100000005
                        // is written as 00 00 00 05.
                        inodeValBytesInt = ReverseBytes(BitConverter.GetBytes(mbfile.inode), 0, inodeValBytesInt.Length);
                        newXmlDataBytes.AddRange(inodeValBytesInt);
                        byte[] userValBytesInt = new byte[4];
                        userValBytesInt = ReverseBytes(BitConverter.GetBytes(mbfile.UserId), 0, userValBytesInt.Length);
                        newXmlDataBytes.AddRange(userValBytesInt);
                        byte[] groupValBytesInt = new byte[4];
                        groupValBytesInt = ReverseBytes(BitConverter.GetBytes(mbfile.GroupId), 0, groupValBytesInt.Length);
                        newXmlDataBytes.AddRange(groupValBytesInt);
                        byte[] aTimeValBytesInt = new byte[4];
                        // aTimeSpan, bTimeSpan and cTimeSpan hold Birth, LastModified and
                        // LastStatusChange; flagValBytesInt below holds cTimeSpan, not flag.
                        aTimeValBytesInt = ReverseBytes(BitConverter.GetBytes(mbfile.aTimeSpan), 0, aTimeValBytesInt.Length);
                        newXmlDataBytes.AddRange(aTimeValBytesInt);
                        byte[] bTimeValBytesInt = new byte[4];
                        bTimeValBytesInt = ReverseBytes(BitConverter.GetBytes(mbfile.bTimeSpan), 0, bTimeValBytesInt.Length);
                        newXmlDataBytes.AddRange(bTimeValBytesInt);
                        byte[] flagValBytesInt = new byte[4];
                        flagValBytesInt = ReverseBytes(BitConverter.GetBytes(mbfile.cTimeSpan), 0, flagValBytesInt.Length);
                        newXmlDataBytes.AddRange(flagValBytesInt);

                        mbfile.dbyte = newXmlDataBytes.ToArray();
                        // Hex form of the 30 bytes with spaces between field groups; toHex
                        // explains where the group sizes put the spaces.
                        mbfile.data = toHex(mbfile.dbyte, 2, 4, 4, 4, 4, 4, 4, 4, 8, 1, 1);
                    }
                }
            }

        }

        /// <summary>
        /// hextostring
        /// </summary>
        private static string toHex(byte[] data, params int[] spaces)
        {
            // Writes each byte as two uppercase hex digits and adds a space whenever the index
            // reaches the running sum of the group sizes. With 30 bytes and sizes
            // 2,4,4,4,4,4,4,4,8,1,1, spaces go before bytes 2, 6, 10, 14, 18, 22 and 26, giving 60
            // digits in eight groups; the later sizes lie past the data and are never reached.
            // Capacity data.Length*3 covers two digits plus at most one space per byte.
            StringBuilder sb = new StringBuilder(data.Length * 3);

            int spaceId = 0;
            int position = 0;

            for (int i = 0; i < data.Length; i++)
            {
                if (spaceId < spaces.Length && i == position + spaces[spaceId])
                {
                    sb.Append(' ');
                    position += spaces[spaceId];
                    spaceId++;
                }

                sb.Append(toHex(data[i] >> 4));
                sb.Append(toHex(data[i] & 0xF));
            }

            return sb.ToString();
        }

        private static char toHex(int value)
        {
            // Masks to the low four bits, so any int maps to 0-9 or A-F; for example 0x3C gives C.
            value &= 0xF;

            if (value >= 0 && value <= 9)
                return (char)('0' + value);
            else
                return (char)('A' + (value - 10));
        }

        /// <summary>
        /// Reverse Bytes
        /// </summary>
        public static byte[] ReverseBytes(byte[] inArray, int offset, int count)
        {
            // Returns a new array holding count bytes of inArray from offset in reverse order: A1
            // B2 C3 D4 with offset 0 and count 2 gives B2 A1. The input is not modified, and
            // offset plus count must not exceed inArray.Length.
            int pos = count;
            byte[] result = new byte[count];
            for (int i = offset; i < offset + count; ++i)
                result[--pos] = inArray[i];
            return result;
        }

        #region Create Manifest File

        /// <summary>
        /// 创建Manifest.mbdb文件数据
        /// </summary>
        /// <param name="manifestPath">Manifest.mbdb文件路径</param>
        /// <param name="domainName">域名称</param>
        public List<MBFileRecord> CreateManifestMBDBObject(string manifestPath, string domainName)
        {
            // Reads every files row of Manifest.db whose domain equals domainName into an
            // MBFileRecord. Key, domain and relative path come from columns; the other attributes
            // are decoded from the file blob through FormatPlistToXMLData and GetIOSTenMBDBValue.
            // A missing Manifest.db yields an empty list, and an exception is logged and returns
            // the records read so far.
            List<MBFileRecord> manifestDBData = new List<MBFileRecord>();
            string mdPath = Path.Combine(manifestPath, "Manifest.db");
            if (File.Exists(mdPath))
            {
                try
                {
                    using (SQLiteConnection sourceConnection = new SQLiteConnection("Data Source=" + mdPath + ";Version=3;"))
                    {
                        sourceConnection.Open();
                        using (SQLiteCommand mySqlitecommand = new SQLiteCommand(sourceConnection))
                        {
                            string sqlStr = "select fileID,domain,relativePath,flags,file from files where domain=@domain";
                            mySqlitecommand.CommandText = sqlStr;
                            mySqlitecommand.Parameters.AddWithValue("@domain", domainName);
                            using (SQLiteDataReader sqliteread = mySqlitecommand.ExecuteReader())
                            {
                                if (sqliteread.HasRows)
                                {
                                    while (sqliteread.Read())
                                    {
                                        MBFileRecord MBFile = new MBFileRecord();
                                        // DBNull columns become empty strings here and for domain
                                        // and relativePath below.
                                        string manifestFileKey = sqliteread["fileID"] != DBNull.Value ? sqliteread["fileID"].ToString() : "";
                                        MBFile.key = manifestFileKey;
                                        string fileDomain = sqliteread["domain"] != DBNull.Value ? sqliteread["domain"].ToString() : "";
                                        MBFile.Domain = fileDomain;
                                        MBFile.DomainBytes = Encoding.UTF8.GetBytes(fileDomain);
                                        // The UTF-8 length is cast to byte, so a domain or path of
                                        // more than 255 bytes wraps around: 300 bytes is stored as
                                        // 44.
                                        MBFile.DomainByte1 = (byte)MBFile.DomainBytes.Length;
                                        string filePath = sqliteread["relativePath"] != DBNull.Value ? sqliteread["relativePath"].ToString() : "";
                                        MBFile.Path = filePath;
                                        MBFile.PathBytes = Encoding.UTF8.GetBytes(filePath);
                                        MBFile.PathByte1 = (byte)MBFile.PathBytes.Length;
                                        // Fixed 0xFF marker bytes and an empty property list are
                                        // set on every record; none of these come from the
                                        // database.
                                        MBFile.AlwaysByte0 = 0xFF;
                                        MBFile.AlwaysByte1 = 0xFF;
                                        MBFile.LinkByte0 = 0xFF;
                                        MBFile.LinkByte1 = 0xFF;
                                        MBFile.propertybyte = new byte[] { 0x00 };
                                        MBFile.Properties = new MBFileRecord.Property[] { };

                                        if (!sqliteread.IsDBNull(3))
                                        {
                                            Int32 flag = sqliteread.GetInt32(3);

                                        }
                                        // The raw blob is kept so InsertManifestDB can write it
                                        // back unchanged instead of rebuilding it.
                                        byte[] bytes = sqliteread["file"] as byte[];
                                        MBFile.fileByte = bytes;
                                        byte[] xmlDataByte = FormatPlistToXMLData(bytes);

                                        GetIOSTenMBDBValue(xmlDataByte, MBFile);

                                        manifestDBData.Add(MBFile);
                                    }
                                }
                            }
                        }
                        sourceConnection.Close();
                    }
                }
                catch (Exception ex)
                {
                    LogMessager.WriteInfo("Read Manifest.db file exception:" + ex.Message);
                }
            }
            return manifestDBData;
        }

        public void UpdateManifestDB(string manifestPath, string DBKey, long size, byte[] hashStr)
        {
            // Rewrites the file blob of the row whose fileID is DBKey: the blob is turned into
            // XML, parsed, its $objects list patched with hashStr, converted back to binary and
            // saved. The first byte array of exactly 20 bytes in $objects, the size of a SHA-1
            // digest, is replaced by hashStr; when there is none, a non-empty hashStr is appended.
            // Nothing happens when Manifest.db is missing.
            string mdPath = Path.Combine(manifestPath, "Manifest.db");
            if (File.Exists(mdPath))
            {
                using (SQLiteConnection sourceConnection = new SQLiteConnection("Data Source=" + mdPath + ";Version=3;"))//直接传入连接字符串
                {
                    sourceConnection.Open();//打开数据库连接
                    using (SQLiteCommand mySqlitecommand = new SQLiteCommand(sourceConnection))//创建对象
                    {
                        byte[] bytes = null;
                        byte[] xmlDataByte = null;
                        mySqlitecommand.CommandText = "select file from files where fileID=@fileID";
                        mySqlitecommand.Parameters.AddWithValue("@fileID", DBKey);
                        using (SQLiteDataReader sqliteread = mySqlitecommand.ExecuteReader())
                        {
                            if (sqliteread.HasRows)
                            {
                                // The last row read supplies the blob; with no matching row
                                // xmlDataByte stays null.
                                while (sqliteread.Read())
                                {
                                    bytes = sqliteread["file"] as byte[];
                                    xmlDataByte = FormatPlistToXMLData(bytes);
                                }
                            }

                        }
                        Dictionary<string, object> pdic = null;
                        var plistobj = PListReadWrite.readPlist(xmlDataByte);
                        if (plistobj != null && plistobj is Dictionary<string, object>)
                        {
                            pdic = plistobj as Dictionary<string, object>;
                            if (pdic == null)
                                return;

                            // $objects is read here without ContainsKey, so a plist lacking that
                            // key raises KeyNotFoundException out of this method.
                            if (pdic["$objects"] != null && pdic["$objects"] is List<object>)
                            {
                                bool hasChangeFileFlag = false;
                                var objCount = (pdic["$objects"] as List<object>);
                                for (int i = 0; i < objCount.Count; i++)
                                {
                                    if (objCount[i] is byte[] && (objCount[i] as byte[]).Length == 20)
                                    {
                                        // Only the first 20-byte entry is swapped; the loop stops
                                        // there.
                                        objCount[i] = hashStr;
                                        hasChangeFileFlag = true;
                                        break;
                                    }

                                }

                                if (!hasChangeFileFlag && hashStr != null && hashStr.Length > 0)
                                {
                                    objCount.Add(hashStr);
                                }

                            }


                        }
                        // The patched plist is reserialized to binary; if that yields null or no
                        // bytes, the row is left unchanged.
                        byte[] newXMLDataByte = WriteBinaryManifestPlist(plistobj);

                        if (newXMLDataByte != null && newXMLDataByte.Length > 0)
                        {
                            mySqlitecommand.CommandText = "UPDATE Files SET file=@file WHERE fileID=@sourcefileID";
                            mySqlitecommand.Parameters.AddWithValue("@file", newXMLDataByte);
                            mySqlitecommand.Parameters.AddWithValue("@sourcefileID", DBKey);
                            mySqlitecommand.ExecuteNonQuery();
                        }
                    }
                    sourceConnection.Close();
                }

            }
        }

        public void InsertManifestDB(string manifestPath, List<MBFileRecord> updateFile)
        {
            // Writes each record in updateFile into Manifest.db as a replacement by fileID. A
            // record is inserted when the count is null or 0, or when exactly one row existed and
            // its delete removed one row; any other count skips the record. Insert errors are
            // logged per record and the loop continues, but errors in the count, flags or delete
            // queries propagate out.
            string mdPath = Path.Combine(manifestPath, "Manifest.db");
            if (File.Exists(mdPath))
            {
                using (SQLiteConnection sourceConnection = new SQLiteConnection("Data Source=" + mdPath + ";Version=3;"))//直接传入连接字符串
                {
                    sourceConnection.Open();//打开数据库连接
                    using (SQLiteCommand mySqlitecommand = new SQLiteCommand(sourceConnection))//创建对象
                    {
                        foreach (MBFileRecord MBFile in updateFile)
                        {
                            mySqlitecommand.CommandText = "select Count(*) from files where fileID=@fileID";
                            mySqlitecommand.Parameters.AddWithValue("@fileID", MBFile.key);
                            bool isIn = false;
                            object existingFlags = DBNull.Value;
                            object objCount = Convert.IsDBNull(mySqlitecommand.ExecuteScalar()) ? null : mySqlitecommand.ExecuteScalar();

                            if (objCount == null)
                            {
                                isIn = true;
                            }
                            else
                            {

                                if (Convert.ToInt32(objCount) == 0)
                                {
                                    isIn = true;
                                }
                                else if (Convert.ToInt32(objCount) == 1)//已经存在数据记录则先删除数据在插入
                                {
                                    mySqlitecommand.CommandText = "select flags from files where fileID=@fileID";
                                    // Read before the delete, because afterwards the row is gone;
                                    // a null result becomes DBNull so it can still be bound as a
                                    // parameter.
                                    existingFlags = mySqlitecommand.ExecuteScalar() ?? DBNull.Value;
                                    mySqlitecommand.CommandText = "delete from files where fileID=@fileID";
                                    mySqlitecommand.Parameters.AddWithValue("@fileID", MBFile.key);
                                    if (mySqlitecommand.ExecuteNonQuery() == 1)
                                    {
                                        isIn = true;
                                    }
                                }
                            }
                            if (isIn)
                            {
                                try
                                {
                                    string sqlStr = "insert into files(fileID,domain,relativePath,flags,file) values(@fileID,@domain,@relativePath,@flags,@file)";
                                    mySqlitecommand.CommandText = sqlStr;
                                    // These are the file-type bits of the Unix mode: 0x4000 is a
                                    // directory (flags 2) and 0x8000 a regular file (flags 1).
                                    // Other types keep the flags of the row being replaced.
                                    int ftype = MBFile.Mode & 0xF000;//Folder:16384 File:32768
                                    // Payload files live in a subfolder named by the first two
                                    // characters of the key, so key ab12cd is looked for at
                                    // manifestPath\ab\ab12cd; the key needs at least two
                                    // characters.
                                    var fhead = Path.Combine(manifestPath, MBFile.key.Substring(0, 2));
                                    var fSourcePath = Path.Combine(fhead, MBFile.key);
                                    byte[] fileByte = null;
                                    // A blob captured by CreateManifestMBDBObject is reused as is;
                                    // otherwise a new keyed-archiver blob is built, with the
                                    // builder chosen from the lower-cased relative path.
                                    if (MBFile.fileByte != null)
                                    {
                                        fileByte = MBFile.fileByte;
                                    }
                                    else
                                    {
                                        long newFileLength;
                                        byte[] newhashBytes = null;
                                        if (File.Exists(fSourcePath))
                                        {
                                            // A path containing sms takes precedence over
                                            // voicemail. For sms, only a .jpg path gets the
                                            // ExtendedAttributes entry filled with the payload
                                            // file's full contents; other sms files are built
                                            // without it.
                                            if (MBFile.Path.ToLower().Contains("sms"))
                                            {
                                                newhashBytes = UpdateMessageManifestDBFile(fhead, MBFile.key);
                                                if (MBFile.Path.ToLower().EndsWith(".jpg"))
                                                {
                                                    fileByte = CreateMessageManifestFileBytes(MBFile, newhashBytes, true, true);
                                                }
                                                else
                                                {
                                                    fileByte = CreateMessageManifestFileBytes(MBFile, newhashBytes, false, true);
                                                }
                                            }
                                            else if (MBFile.Path.ToLower().Contains("voicemail"))
                                            {
                                                // For voicemail, the SHA-1 digest of the payload is
                                                // placed under Digest with ProtectionClass 4; the
                                                // length output is not used.
                                                UpdateManifestDBFile(fhead, MBFile.key, out newFileLength, out newhashBytes);
                                                fileByte = CreateVoiceMailManifestFileBytes(MBFile, newhashBytes, true);
                                            }
                                            else
                                            {
                                                // Any other existing payload gets the plain record
                                                // with ProtectionClass 3.
                                                fileByte = CreateNoteManifestFileBytes(MBFile, true);
                                            }
                                        }
                                        else
                                        {
                                            // When the payload file is absent, the record gets
                                            // ProtectionClass 0 and, for sms, no
                                            // ExtendedAttributes; voicemail paths use the plain
                                            // builder here.
                                            if (MBFile.Path.ToLower().Contains("sms"))
                                            {
                                                fileByte = CreateMessageManifestFileBytes(MBFile, newhashBytes, false, false);
                                            }
                                            else
                                            {
                                                fileByte = CreateNoteManifestFileBytes(MBFile, false);
                                            }
                                        }
                                    }

                                    mySqlitecommand.Parameters.AddWithValue("@fileID", MBFile.key);
                                    mySqlitecommand.Parameters.AddWithValue("@domain", MBFile.Domain);
                                    mySqlitecommand.Parameters.AddWithValue("@relativePath", MBFile.Path);
                                    if (ftype == 0x4000)
                                    {
                                        mySqlitecommand.Parameters.AddWithValue("@flags", 2);
                                    }
                                    else if (ftype == 0x8000)
                                    {
                                        mySqlitecommand.Parameters.AddWithValue("@flags", 1);
                                    }
                                    else
                                    {
                                        mySqlitecommand.Parameters.AddWithValue("@flags", existingFlags);
                                    }
                                    mySqlitecommand.Parameters.AddWithValue("@file", fileByte);
                                    mySqlitecommand.ExecuteNonQuery();
                                }
                                catch (Exception ex)
                                {
                                    LogMessager.WriteInfo(string.Format("Message:{0},Stack:{1}", ex.Message, ex.StackTrace));
                                }
                            }
                        }
                    }
                    sourceConnection.Close();
                }

            }
        }

        public void InsertAndroidManifestDB(string manifestPath, List<MBFileRecord> updateFile)
        {
            // Same replace-by-fileID flow as InsertManifestDB with two differences:
            // MBFile.fileByte is never reused, so every blob is rebuilt, and there is no voicemail
            // branch, so non-sms paths always use the plain builder (ProtectionClass 3 when the
            // payload exists, 0 otherwise).
            string mdPath = Path.Combine(manifestPath, "Manifest.db");
            if (File.Exists(mdPath))
            {
                using (SQLiteConnection sourceConnection = new SQLiteConnection("Data Source=" + mdPath + ";Version=3;"))//直接传入连接字符串
                {
                    sourceConnection.Open();//打开数据库连接
                    using (SQLiteCommand mySqlitecommand = new SQLiteCommand(sourceConnection))//创建对象
                    {
                        foreach (MBFileRecord MBFile in updateFile)
                        {
                            mySqlitecommand.CommandText = "select Count(*) from files where fileID=@fileID";
                            mySqlitecommand.Parameters.AddWithValue("@fileID", MBFile.key);
                            bool isIn = false;
                            object existingFlags = DBNull.Value;
                            object objCount = Convert.IsDBNull(mySqlitecommand.ExecuteScalar()) ? null : mySqlitecommand.ExecuteScalar();

                            if (objCount == null)
                            {
                                isIn = true;
                            }
                            else
                            {

                                if (Convert.ToInt32(objCount) == 0)
                                {
                                    isIn = true;
                                }
                                else if (Convert.ToInt32(objCount) == 1)//已经存在数据记录则先删除数据在插入
                                {
                                    mySqlitecommand.CommandText = "select flags from files where fileID=@fileID";
                                    existingFlags = mySqlitecommand.ExecuteScalar() ?? DBNull.Value;
                                    mySqlitecommand.CommandText = "delete from files where fileID=@fileID";
                                    mySqlitecommand.Parameters.AddWithValue("@fileID", MBFile.key);
                                    if (mySqlitecommand.ExecuteNonQuery() == 1)
                                    {
                                        isIn = true;
                                    }
                                }
                            }
                            if (isIn)
                            {
                                try
                                {
                                    string sqlStr = "insert into files(fileID,domain,relativePath,flags,file) values(@fileID,@domain,@relativePath,@flags,@file)";
                                    mySqlitecommand.CommandText = sqlStr;
                                    // flags are chosen from these bits as in InsertManifestDB,
                                    // falling back to the deleted row's flags.
                                    int ftype = MBFile.Mode & 0xF000;//Folder:16384 File:32768
                                    var fhead = Path.Combine(manifestPath, MBFile.key.Substring(0, 2));
                                    var fSourcePath = Path.Combine(fhead, MBFile.key);
                                    byte[] fileByte = null;

                                    byte[] newhashBytes = null;
                                    if (File.Exists(fSourcePath))
                                    {
                                        if (MBFile.Path.ToLower().Contains("sms"))
                                        {
                                            newhashBytes = UpdateMessageManifestDBFile(fhead, MBFile.key);
                                            if (MBFile.Path.ToLower().EndsWith(".jpg"))
                                            {
                                                fileByte = CreateMessageManifestFileBytes(MBFile, newhashBytes, true, true);
                                            }
                                            else
                                            {
                                                fileByte = CreateMessageManifestFileBytes(MBFile, newhashBytes, false, true);
                                            }

                                        }
                                        else
                                        {
                                            fileByte = CreateNoteManifestFileBytes(MBFile, true);
                                        }
                                    }
                                    else
                                    {
                                        // An sms record whose payload file is absent also goes to
                                        // the plain builder here.
                                        fileByte = CreateNoteManifestFileBytes(MBFile, false);
                                    }

                                    mySqlitecommand.Parameters.AddWithValue("@fileID", MBFile.key);
                                    mySqlitecommand.Parameters.AddWithValue("@domain", MBFile.Domain);
                                    mySqlitecommand.Parameters.AddWithValue("@relativePath", MBFile.Path);
                                    if (ftype == 0x4000)
                                    {
                                        mySqlitecommand.Parameters.AddWithValue("@flags", 2);
                                    }
                                    else if (ftype == 0x8000)
                                    {
                                        mySqlitecommand.Parameters.AddWithValue("@flags", 1);
                                    }
                                    else
                                    {
                                        mySqlitecommand.Parameters.AddWithValue("@flags", existingFlags);
                                    }
                                    mySqlitecommand.Parameters.AddWithValue("@file", fileByte);
                                    mySqlitecommand.ExecuteNonQuery();
                                }
                                catch (Exception ex)
                                {
                                    LogMessager.WriteInfo(string.Format("Message:{0},Stack:{1}", ex.Message, ex.StackTrace));
                                }
                            }
                        }
                    }
                    sourceConnection.Close();
                }

            }
        }



        /// <summary>
        /// 根据xml版本mbdx文件生成二进制 mbdx 文件
        /// </summary>
        /// <param name="mbfile">文件记录</param>
        public void CreateAndroidMBFileObject(MBFileRecord mbfile)
        {
            // Packs the attributes already set on mbfile into the same 30-byte record and spaced
            // hex string that GetIOSTenMBDBValue produces, without reading any plist. As there,
            // only the first four bytes of inode's conversion are written.
            List<byte> newXmlDataBytes = new List<byte>();
            byte[] permissionValBytesInt = new byte[2];
            permissionValBytesInt = ReverseBytes(BitConverter.GetBytes(mbfile.Mode), 0, permissionValBytesInt.Length);
            newXmlDataBytes.AddRange(permissionValBytesInt);
            byte[] unknown4Bytes = new byte[4];
            unknown4Bytes = BitConverter.GetBytes(0);
            newXmlDataBytes.AddRange(unknown4Bytes);
            byte[] inodeValBytesInt = new byte[4];
            inodeValBytesInt = ReverseBytes(BitConverter.GetBytes(mbfile.inode), 0, inodeValBytesInt.Length);
            newXmlDataBytes.AddRange(inodeValBytesInt);
            byte[] userValBytesInt = new byte[4];
            userValBytesInt = ReverseBytes(BitConverter.GetBytes(mbfile.UserId), 0, userValBytesInt.Length);
            newXmlDataBytes.AddRange(userValBytesInt);
            byte[] groupValBytesInt = new byte[4];
            groupValBytesInt = ReverseBytes(BitConverter.GetBytes(mbfile.GroupId), 0, groupValBytesInt.Length);
            newXmlDataBytes.AddRange(groupValBytesInt);
            byte[] aTimeValBytesInt = new byte[4];
            aTimeValBytesInt = ReverseBytes(BitConverter.GetBytes(mbfile.aTimeSpan), 0, aTimeValBytesInt.Length);
            newXmlDataBytes.AddRange(aTimeValBytesInt);
            byte[] bTimeValBytesInt = new byte[4];
            bTimeValBytesInt = ReverseBytes(BitConverter.GetBytes(mbfile.bTimeSpan), 0, bTimeValBytesInt.Length);
            newXmlDataBytes.AddRange(bTimeValBytesInt);
            byte[] flagValBytesInt = new byte[4];
            flagValBytesInt = ReverseBytes(BitConverter.GetBytes(mbfile.cTimeSpan), 0, flagValBytesInt.Length);
            newXmlDataBytes.AddRange(flagValBytesInt);
            mbfile.dbyte = newXmlDataBytes.ToArray();
            mbfile.data = toHex(mbfile.dbyte, 2, 4, 4, 4, 4, 4, 4, 4, 8, 1, 1);
        }

        /// <summary>
        /// 根据iOS系统mbdx信息,创建MBDX二级制文件
        /// </summary>
        /// <param name="source">文件记录</param>
        /// <param name="isFile">是否为文件</param>
        private byte[] CreateNoteManifestFileBytes(MBFileRecord source, bool isFile = true)
        {
            // Builds the keyed-archiver plist for an MBFile with no extra data and returns it as
            // binary bytes. $objects holds, by index, 0 $null, 1 the attribute dictionary, 2 the
            // relative path and 3 the MBFile class description; CF$UID values point at these
            // indexes, so $class is 3, RelativePath 2 and $top.root 1. Adding an object earlier in
            // the list shifts the indexes, and these references would have to change with it.
            object xrecord = new object();
            byte[] fileBytes = new byte[0];
            Dictionary<string, object> pdic = new Dictionary<string, object>();
            pdic.Add("$archiver", "NSKeyedArchiver");
            List<object> objs = new List<object>();
            objs.Add("$null");
            Dictionary<string, object> objDic = new Dictionary<string, object>();
            Dictionary<string, object> uids = new Dictionary<string, object>();
            uids.Add("CF$UID", 3);
            objDic.Add("$class", uids);

            objDic.Add("Birth", source.aTimeSpan);
            objDic.Add("GroupID", source.GroupId);

            objDic.Add("InodeNumber", source.inode);
            objDic.Add("LastModified", source.bTimeSpan);
            objDic.Add("LastStatusChange", source.cTimeSpan);

            objDic.Add("Mode", source.Mode);
            // isFile changes only ProtectionClass: 3 when the payload file exists, 0 otherwise.
            if (isFile)
                objDic.Add("ProtectionClass", 3);
            else
                objDic.Add("ProtectionClass", 0);
            Dictionary<string, object> uids1 = new Dictionary<string, object>();
            uids1.Add("CF$UID", 2);
            objDic.Add("RelativePath", uids1);
            objDic.Add("Size", source.FileLength);
            objDic.Add("UserID", source.UserId);
            objs.Add(objDic);
            objs.Add(source.Path);
            Dictionary<string, object> objClssDic = new Dictionary<string, object>();
            List<object> clasStr = new List<object>();
            clasStr.Add("MBFile");
            clasStr.Add("NSObject");
            objClssDic.Add("$classes", clasStr);
            objClssDic.Add("$classname", "MBFile");
            objs.Add(objClssDic);
            pdic.Add("$objects", objs);

            Dictionary<string, object> tops = new Dictionary<string, object>();
            Dictionary<string, object> uishow = new Dictionary<string, object>();
            uishow.Add("CF$UID", 1);
            tops.Add("root", uishow);
            pdic.Add("$top", tops);
            pdic.Add("$version", 100000);

            return WriteBinaryManifestPlist(pdic);
        }

        private byte[] CreateMessageManifestFileBytes(MBFileRecord source, byte[] targethashStr, bool isCreateHash = true, bool isFile = true)
        {
            object xrecord = new object();
            byte[] fileBytes = new byte[0];
            Dictionary<string, object> pdic = new Dictionary<string, object>();
            pdic.Add("$archiver", "NSKeyedArchiver");
            List<object> objs = new List<object>();
            objs.Add("$null");
            Dictionary<string, object> objDic = new Dictionary<string, object>();
            Dictionary<string, object> uids = new Dictionary<string, object>();
            if (isCreateHash)
                uids.Add("CF$UID", 5);
            else
                uids.Add("CF$UID", 3);
            objDic.Add("$class", uids);
            objDic.Add("Birth", source.aTimeSpan);
            if (isCreateHash)
            {
                Dictionary<string, object> uids3 = new Dictionary<string, object>();
                uids3.Add("CF$UID", 3);
                objDic.Add("ExtendedAttributes", uids3);
            }
            objDic.Add("GroupID", source.GroupId);
            objDic.Add("InodeNumber", source.inode);
            objDic.Add("LastModified", source.bTimeSpan);
            objDic.Add("LastStatusChange", source.cTimeSpan);
            objDic.Add("Mode", source.Mode);
            if (isFile)
                objDic.Add("ProtectionClass", 3);
            else
                objDic.Add("ProtectionClass", 0);
            Dictionary<string, object> uids1 = new Dictionary<string, object>();
            uids1.Add("CF$UID", 2);
            objDic.Add("RelativePath", uids1);
            objDic.Add("Size", source.FileLength);
            objDic.Add("UserID", source.UserId);
            objs.Add(objDic);
            objs.Add(source.Path);
            if (isCreateHash)
            {
                Dictionary<string, object> hashDic = new Dictionary<string, object>();
                Dictionary<string, object> uids2 = new Dictionary<string, object>();
                uids2.Add("CF$UID", 4);
                hashDic.Add("$class", uids2);
                // NS.data receives the array as given; InsertManifestDB passes the full payload
                // contents here for .jpg sms paths.
                hashDic.Add("NS.data", targethashStr);
                Dictionary<string, object> clasDic = new Dictionary<string, object>();
                List<object> clasColStr = new List<object>();
                clasColStr.Add("NSMutableData");
                clasColStr.Add("NSData");
                clasColStr.Add("NSObject");
                clasDic.Add("$classes", clasColStr);
                clasDic.Add("$classname", "NSMutableData");
                objs.Add(hashDic);
                objs.Add(clasDic);
            }
            Dictionary<string, object> objClssDic = new Dictionary<string, object>();
            List<object> clasStr = new List<object>();
            clasStr.Add("MBFile");
            clasStr.Add("NSObject");
            objClssDic.Add("$classes", clasStr);
            objClssDic.Add("$classname", "MBFile");
            objs.Add(objClssDic);
            pdic.Add("$objects", objs);

            Dictionary<string, object> tops = new Dictionary<string, object>();
            Dictionary<string, object> uishow = new Dictionary<string, object>();
            uishow.Add("CF$UID", 1);
            tops.Add("root", uishow);
            pdic.Add("$top", tops);
            pdic.Add("$version", 100000);

            return WriteBinaryManifestPlist(pdic);
        }

        private byte[] CreateVoiceMailManifestFileBytes(MBFileRecord source, byte[] targethashStr, bool isFile = true)
        {
            object xrecord = new object();
            byte[] fileBytes = new byte[0];
            Dictionary<string, object> pdic = new Dictionary<string, object>();
            pdic.Add("$archiver", "NSKeyedArchiver");
            List<object> objs = new List<object>();
            objs.Add("$null");
            Dictionary<string, object> objDic = new Dictionary<string, object>();
            Dictionary<string, object> uids = new Dictionary<string, object>();
            uids.Add("CF$UID", 5);
            objDic.Add("$class", uids);

            objDic.Add("Birth", source.aTimeSpan);
            if (isFile)
            {
                Dictionary<string, object> uids3 = new Dictionary<string, object>();
                uids3.Add("CF$UID", 3);
                objDic.Add("Digest", uids3);
            }
            objDic.Add("GroupID", source.GroupId);
            objDic.Add("InodeNumber", source.inode);
            objDic.Add("LastModified", source.bTimeSpan);
            objDic.Add("LastStatusChange", source.cTimeSpan);
            objDic.Add("Mode", source.Mode);
            if (isFile)
                objDic.Add("ProtectionClass", 4);
            else
                objDic.Add("ProtectionClass", 0);
            Dictionary<string, object> uids1 = new Dictionary<string, object>();
            uids1.Add("CF$UID", 2);
            objDic.Add("RelativePath", uids1);
            objDic.Add("Size", source.FileLength);
            objDic.Add("UserID", source.UserId);
            objs.Add(objDic);
            objs.Add(source.Path);
            if (isFile)
            {
                Dictionary<string, object> hashDic = new Dictionary<string, object>();
                Dictionary<string, object> uids2 = new Dictionary<string, object>();
                uids2.Add("CF$UID", 4);
                hashDic.Add("$class", uids2);
                hashDic.Add("NS.data", targethashStr);
                Dictionary<string, object> clasDic = new Dictionary<string, object>();
                List<object> clasColStr = new List<object>();
                clasColStr.Add("NSMutableData");
                clasColStr.Add("NSData");
                clasColStr.Add("NSObject");
                clasDic.Add("$classes", clasColStr);
                clasDic.Add("$classname", "NSMutableData");
                objs.Add(hashDic);
                objs.Add(clasDic);
            }
            Dictionary<string, object> objClssDic = new Dictionary<string, object>();
            List<object> clasStr = new List<object>();
            clasStr.Add("MBFile");
            clasStr.Add("NSObject");
            objClssDic.Add("$classes", clasStr);
            objClssDic.Add("$classname", "MBFile");
            objs.Add(objClssDic);
            pdic.Add("$objects", objs);

            Dictionary<string, object> tops = new Dictionary<string, object>();
            Dictionary<string, object> uishow = new Dictionary<string, object>();
            uishow.Add("CF$UID", 1);
            tops.Add("root", uishow);
            pdic.Add("$top", tops);
            pdic.Add("$version", 100000);

            return WriteBinaryManifestPlist(pdic);
        }

        public string CreateManifestFileKey(string fileNameKeyStr)
        {
            // Returns the SHA-1 of the UTF-8 bytes of fileNameKeyStr as 40 uppercase hex
            // characters, the form used as fileID, whose first two characters name the payload
            // subfolder. Any exception, including one from a null input, is logged and gives an
            // empty string.
            string hashString = "";

            try
            {
                SHA1 sha1 = new SHA1CryptoServiceProvider();
                byte[] result = Encoding.UTF8.GetBytes(fileNameKeyStr);
                string sha1String = "";
                byte[] hash = sha1.ComputeHash(result);
                for (int i = 0; i < hash.Length; i++)
                {
                    // x2 gives two lowercase digits per byte, so 10 becomes 0a; the whole string
                    // is uppercased afterwards.
                    sha1String += hash[i].ToString("x2");//将Byte转换成16进制String类型
                }
                hashString = sha1String.ToUpper();
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Create manifest filename key exception:" + ex.Message);
            }
            return hashString;
        }

        public void UpdateManifestDBFile(string targetBackupPath, string dbKey, out long sizeLength, out byte[] hashStr)
        {
            // Outputs the payload file's length and the 20-byte SHA-1 digest of its contents. If
            // the file is missing, sizeLength stays 0 and hashStr empty; if reading throws,
            // sizeLength is already set while hashStr stays empty, since the error is swallowed.
            sizeLength = 0;
            hashStr = new byte[] { };
            var fSourcePath = Path.Combine(targetBackupPath, dbKey);
            if (File.Exists(fSourcePath) && File.Exists(fSourcePath))
            {
                FileInfo fi = new FileInfo(fSourcePath);
                long fileLength = fi.Length;
                sizeLength = fileLength;
                try
                {
                    SHA1 sha1 = new SHA1CryptoServiceProvider();
                    FileStream fr = new FileStream(fSourcePath, FileMode.Open, FileAccess.ReadWrite);
                    // The whole file is loaded with a single Read sized by the FileInfo length.
                    Byte[] buffer = new Byte[fileLength];
                    var bin = new BinaryReader(fr);
                    bin.Read(buffer, 0, (int)fileLength);
                    bin.Close();
                    fr.Close();
                    byte[] hashBytes = sha1.ComputeHash(buffer);
                    hashStr = hashBytes;
                }
                catch (Exception)
                {
                }
            }
        }


        public byte[] UpdateMessageManifestDBFile(string targetBackupPath, string dbKey)
        {
            // Returns the payload file's full contents, not a digest;
            // CreateMessageManifestFileBytes stores them as NS.data. Returns an empty array when
            // the file is missing or reading throws.
            byte[] hashStr = new byte[] { };
            var fSourcePath = Path.Combine(targetBackupPath, dbKey);
            if (File.Exists(fSourcePath))
            {
                FileInfo fi = new FileInfo(fSourcePath);
                long fileLength = fi.Length;
                try
                {
                    SHA1 sha1 = new SHA1CryptoServiceProvider();
                    FileStream fr = new FileStream(fSourcePath, FileMode.Open, FileAccess.ReadWrite);
                    Byte[] buffer = new Byte[fileLength];
                    var bin = new BinaryReader(fr);
                    bin.Read(buffer, 0, (int)fileLength);
                    bin.Close();
                    fr.Close();
                    hashStr = buffer;
                }
                catch (Exception)
                {
                }
            }
            return hashStr;
        }

        private byte[] WriteBinaryManifestPlist(object manifest)
        {
            // Serializes a plist object graph to XML with PListReadWrite.writeXml, then to binary
            // through FormatPlistFromXMLData. Returns null when serialization throws, which is
            // logged as an error, or when it produces no bytes.
            byte[] newXMLDataByte = null;
            try
            {
                string xmlStr = Utilities.Plist.PListReadWrite.writeXml(manifest);
                byte[] objectBytes = Encoding.UTF8.GetBytes(xmlStr);

                if (objectBytes != null && objectBytes.Length > 0)
                {
                    newXMLDataByte = FormatPlistFromXMLData(objectBytes);
                }
            }
            catch (Exception ex)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
            return newXMLDataByte;
        }

        #endregion

        #region Delete Backup Data Content
        /// <summary>
        /// 删除备份数据库源数据
        /// </summary>
        /// <param name="manifestPath">Manifest文件地址</param>
        /// <param name="deleteMBList">需要删除的文件记录</param>
        public void DeleteManifestDB(string manifestPath, List<MBFileRecord> deleteMBList)
        {
            // For each record, deletes the row with its fileID from Manifest.db, then its payload
            // file at manifestPath\<first two key characters>\<key>. A failed file deletion is
            // logged and the loop continues, but a failing SQL delete propagates and stops the
            // remaining records. A key shorter than two characters throws inside the try after its
            // row is already gone.
            string mdPath = Path.Combine(manifestPath, "Manifest.db");
            if (File.Exists(mdPath))
            {
                using (SQLiteConnection sourceConnection = new SQLiteConnection("Data Source=" + mdPath + ";Version=3;"))//直接传入连接字符串
                {
                    sourceConnection.Open();//打开数据库连接
                    using (SQLiteCommand mySqlitecommand = new SQLiteCommand(sourceConnection))//创建对象
                    {
                        foreach (var fileItem in deleteMBList)
                        {
                            mySqlitecommand.CommandText = "delete from files where fileID=@fileID";
                            mySqlitecommand.Parameters.AddWithValue("@fileID", fileItem.key);
                            mySqlitecommand.ExecuteNonQuery();
                            try
                            {
                                var filehash = Path.Combine(Path.Combine(manifestPath, fileItem.key.Substring(0, 2)), fileItem.key);
                                if (File.Exists(filehash))
                                    File.Delete(filehash);
                            }
                            catch (Exception ex)
                            {
                                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                            }
                        }
                    }
                    sourceConnection.Close();
                }

            }
        }
        #endregion Delete Backup Data Content

        /// <summary>
        /// 清理创建的临时文件夹
        /// </summary>
        public async Task DeleteTempFolder()
        {
            // The path list is taken from OnGetTempFilePath on the caller's thread; the deletions
            // then run on a thread-pool task that this method awaits. Each entry is tried both as
            // a directory and as a file, so one list may mix both, and missing paths are skipped.
            List<string> paths = OnGetTempFilePath();
            await Task.Run(new Action(() =>
            {
                foreach (string path in paths)
                {
                    DeleteDirectory(path);
                    DeleteFile(path);
                }
            }));
        }

        private void DeleteDirectory(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return;
            }
            if (!Directory.Exists(path))
            {
                return;
            }

            // Files are deleted one by one through DeleteFile before the recursive
            // Directory.Delete; every failure is swallowed, so a locked file can leave the
            // directory in place without any error.
            string[] fileNames = Directory.GetFiles(path, "*", SearchOption.AllDirectories);
            foreach (string fileName in fileNames)
            {
                DeleteFile(fileName);
            }
            try
            {
                Directory.Delete(path, true);
            }
            catch (Exception)
            {

            }

        }

        private void DeleteFile(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return;
            }
            if (!File.Exists(path))
            {
                return;
            }
            try
            {
                // Errors are swallowed and nothing is returned, so callers cannot tell whether the
                // file was removed.
                File.Delete(path);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// 获得需要清理的临时文件目录
        /// </summary>
        public virtual List<string> OnGetTempFilePath()
        {
            // Override point for derived classes; the base list is empty, so DeleteTempFolder
            // deletes nothing unless this is overridden.
            return new List<string>();
        }

        protected String tableName = "";


        /// <summary>
        /// Starts unsignaled and is shared by CheckSuspendThread, which waits on it, and
        /// ResetThread, which sets it; being public, it can also be signaled from outside.
        /// </summary>
        public AutoResetEvent autoReset = new AutoResetEvent(false);
    }
}
