using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq.Expressions;
using System.Management;
using System.Text;
using Core.MobileBackup.Extention;
using Core.MobileBackup.Model;
using SqlSugar;

namespace Core.MobileBackup.Properties {

    using System;

    [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Core.MobileBackup.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
    }
}
namespace Core.MobileBackup.Model {
    
    
    /// <summary>
    /// Manigest文件中的列数据
    /// </summary>
    public class ManigestClumnDataOfFile {
        
        public ColumnDataType DataType { get; set; }

        public bool IsFile { get; set; }

        public int FileLength { get; set; }

        public int ClassCfuid { get; set; }

        public int InoderNumber { get; set; }

        public int Mode { get; set; }

        public int ProtectionClass { get; set; }

        public int UserID { get; set; }

        public string RelativePath { get; set; }
        
        public bool IsCreateHash { get; set; }

        public byte[] HashData { get; set; }
    }
    
    public class MBFileRecord {
        public string key;
        public string Domain;
        public byte DomainByte0, DomainByte1;
        public byte[] DomainBytes;
        public string Path;
        public byte PathByte0, PathByte1;
        public byte[] PathBytes;
        public byte[] LinkBytes;
        public byte LinkByte0 = (byte)0xFF, LinkByte1 = (byte)0xFF;
        public string LinkTarget;
        public string DataHash;
        public bool IsHashASCII;
        public byte AlwaysByte0 = (byte)0xFF, AlwaysByte1 = (byte)0xFF;
        public byte[] AlwaysBytes;
        public byte[] dbyte;
        public string data;
        public ushort Mode;
        public ulong inode;
        public uint UserId;
        public uint GroupId;
        public int aTimeSpan;
        public int bTimeSpan;
        public int cTimeSpan;
        public byte[] lengbyte;
        public long FileLength;
        public byte[] flagbyte;
        public byte flag;
        public byte[] propertybyte;
        public byte PropertyCount;
        public byte ProtectionClass;
        public MBFileRecord.Property[] Properties;
        public byte[] fileByte;
        public byte[] Encryption_Key;

        public int type() => this.Mode & 61440;

        public bool is_symbolic_link() => this.type() == 40960;

        public bool is_regular_file() => this.type() == 32768;

        public bool is_directory() => this.type() == 16384;

        public struct Property {
            public byte NameByte0, NameByte1;
            public byte[] NameBytes;
            public string Name;
            public byte ValueByte0, ValueByte1;
            public byte[] ValueBytes;
            public string Value;
            public bool IsPropertyASCII;
        }
    }

    internal class MobileBackupMode {
        private const string oldDBName = "Manifest.mbdb";
        private const string newDBName = "Manifest.db";

        public string BackupPath { get; private set; }

        public string DBPath { get; private set; }

        public string DBMD5 { get; internal set; }

        public bool IsNewDB { get; private set; }

        public bool IsHasDB { get; private set; }
        
        /// <summary>
        /// 是否是新的备份描述数据
        /// </summary>
        public bool IsUseNewDescription { get; internal set; }
        
        public int Key { get; internal set; }
        
        internal Dictionary<string, object>? ManifestPlistData { get; set; }

        public MobileBackupMode(string backupPath) : base() {
            this.BackupPath = backupPath;
            this.DBPath = System.IO.Path.Combine(backupPath, oldDBName);
            if (System.IO.File.Exists(this.DBPath)) {
                this.IsHasDB = true;
                this.IsNewDB = false;
            }

            if (System.IO.File.Exists(System.IO.Path.Combine(backupPath, newDBName))) {
                this.DBPath = System.IO.Path.Combine(backupPath, newDBName);
                // 优先取新格式的Manifest数据
                this.IsHasDB = true;
                this.IsNewDB = true;
            }
        }
    }
}
namespace Core.MobileBackup.Model.DB {
    /// <summary>
    /// Manifest.db数据库的Files数据表模型
    /// </summary>
    [SqlSugar.SugarTable("Files")]
    public class ManifestFileItem {
        public string? fileID { get; set; }

        public string? domain { get; set; }

        public string? relativePath { get; set; }

        public int? flags { get; set; }

        public byte[]? file { get; set; }
    }
}
namespace Core.MobileBackup.Manifest {
    public abstract class ManifestBase : IDisposable {
        public const string DBNewName = "Manifest.db";
        public const string DBOldName = "Manifest.mbdb";

        private const long GB = 1024L * 1024L * 1024L;
        private const long MB = 1024L * 1024L;
        private const long KB = 1024L;

        internal Func<bool, byte[], byte[]>? FormatPlistCallBack = null;

        private DateTime AppleBaseDateTime = new DateTime(1970, 1, 1, 0, 0, 0);

        public ManifestBase(string dbPath) {
            this.DBPath = dbPath;
            SqlSugarClient db = new SqlSugarClient(new ConnectionConfig() {
                ConnectionString = @"Data Source='" + dbPath + "'",
                DbType = SqlSugar.DbType.Sqlite,
                IsAutoCloseConnection = false
            });

            this.DB = db;
        }

        internal SqlSugarClient DB { get; private set; }

        public string DBPath { get; private set; }

        public abstract List<MBFileRecord> Read(Expression<Func<Model.DB.ManifestFileItem, bool>>? expression);

        public abstract bool Write(MBFileRecord record);

        public abstract List<MBFileRecord> Write(List<MBFileRecord> records);

        public abstract bool Update(MBFileRecord record);

        public abstract bool Update(List<MBFileRecord> records);

        public void Dispose() {
            this.DB.Close();
            this.DB.Dispose();
        }

        /// <summary>
        /// 给定的备份路径是否有可用的备份数据库
        /// </summary>
        /// <param name="backupPath"> 备份的地址 </param>
        /// <param name="dbPath"> 返回实际的数据库地址 </param>
        /// <returns></returns>
        public static bool? IsNewManifestDB(string backupPath, out string dbPath) {
            dbPath = System.IO.Path.Combine(backupPath, DBNewName);
            if (File.Exists(dbPath)) {
                return true;
            }

            dbPath = System.IO.Path.Combine(backupPath, DBOldName);
            if (File.Exists(dbPath)) {
                return false;
            }

            return null;
        }

        /// <summary>
        /// 根据内存确定多少条数据作为一页来读取
        /// </summary>
        /// <returns></returns>
        protected int GetCountPerPage() {
            int perPageCount = 5000;
            try {
                // 向管理对象查询当前系统可用的内存大小
                const string query = "Win32_PerfFormattedData_PerfOS_Memory";
                ManagementClass moc = new ManagementClass(query);
                ManagementObjectCollection moj = moc.GetInstances();
                long availableBytes = 0;
                foreach (var mo in moj) {
                    availableBytes += long.Parse(mo.Properties["AvailableBytes"].Value.ToString());
                }
                Log.WriteInfomation($"free memory: {(availableBytes / (double)GB)} GB");
                if (availableBytes > 600 * MB) availableBytes -= (600 * MB);
                perPageCount = (int)(availableBytes / MB) * (Environment.Is64BitOperatingSystem ? 10 : 3);
            } catch {
                perPageCount = Environment.Is64BitOperatingSystem ? 5000 : 2000;
            }

            return perPageCount;
        }

        /// <summary>
        /// 创建文件的Manifest.db数据的Files表的file列的值
        /// </summary>
        /// <param name="file"> 文件的列数据 </param>
        /// <returns></returns>
        public byte[] CreateColumnDataOfDirectory(ManigestClumnDataOfFile file) {
            var info = new Dictionary<string, object> {
                { "$version", 100000 }
            };
            var objs = new List<object> {
                "$null"
            };

            var obj1 = new Dictionary<string, object> {
                { "LastModified", GetDateTimeTotalSecondsFrom1970() },
                { "Flags", 0 },
                { "GroupID", 501 },
            };

            int classUid = 0;
            if (file.DataType == ColumnDataType.SMS) {
                classUid = file.IsCreateHash ? 5 : 3;
                // 如果要创建文件hash才添加属性
                if (file.IsCreateHash) {
                    obj1.Add("ExtendedAttributes", new Dictionary<string, object> { { "CF$UID", 3 } });
                }
            } else if (file.DataType == ColumnDataType.Note) {
                classUid = 3;
            } else if (file.DataType == ColumnDataType.VoiceMail) {
                classUid = 5;
            }

            obj1.Add("$class", new Dictionary<string, object> { { "CF$UID", classUid } });
            obj1.Add("LastStatusChange", GetDateTimeTotalSecondsFrom1970());
            var relativePathValue = new Dictionary<string, dynamic> { { "CF$UID", 2 } };
            if (file.DataType == ColumnDataType.SMS || file.DataType == ColumnDataType.Note) {
                obj1.Add("RelativePath", new Dictionary<string, dynamic> { { "CF$UID", 2 } });
            } else {
                obj1.Add("RelativePath", relativePathValue);
            }
            obj1.Add("Birth", GetDateTimeTotalSecondsFrom1970());
            obj1.Add("Size", file.FileLength);
            obj1.Add("InodeNumber", file.InoderNumber);
            obj1.Add("Mode", file.Mode);
            obj1.Add("UserID", file.UserID);
            if (file.IsFile) {
                obj1.Add("Digest", new Dictionary<string, dynamic> { { "CF$UID", 3 } });
            }
            if (file.DataType == ColumnDataType.SMS) {
                obj1.Add("ProtectionClass", file.IsFile ? 3 : 0);
            } else if (file.DataType == ColumnDataType.Note) {
                obj1.Add("ProtectionClass", file.IsCreateHash ? 3 : 0);
            } else if (file.DataType == ColumnDataType.VoiceMail) {
                obj1.Add("ProtectionClass", file.IsCreateHash ? 4 : 0);
            }

            objs.Add(obj1);
            objs.Add(file.RelativePath);
            if (file.IsCreateHash) {
                var list = new Dictionary<string, object> {
                    { "$classname", "NSMutableData" },
                    { "$classes", new List<object> { "NSMutableData", "NSData", "NSObject" } }
                };
                objs.Add(list);

                var hash = new Dictionary<string, dynamic> {
                    { "$class", new Dictionary<string, dynamic> { { "CF$UID", 4 } } },
                    { "NS.data",  file.HashData}
                };
                objs.Add(hash);
            }

            var dir = new Dictionary<string, object> {
                { "$classname", "MBFile" },
                { "$classes", new List<string> { "MBFile", "NSObject" } }
            };
            objs.Add(dir);

            info.Add("$objects", objs);

            info.Add("$archiver", "NSKeyedArchiver");

            info.Add("$top", new Dictionary<string, object> {
                { "root", new Dictionary<string, dynamic> { { "CF$UID", 1 } } }
            });
            try {
                byte[] data = System.Text.Encoding.UTF8.GetBytes(global::Utilities.Plist.PListReadWrite.writeXml(info));

                return FormatPlistCallBack?.Invoke(true, data)!;
            } catch (Exception e) {
                return default!;
            }
        }

        private int GetDateTimeTotalSecondsFrom1970() {
            return (int)(DateTime.Now.ToUniversalTime() - (DateTime)this.AppleBaseDateTime).TotalSeconds;
        }
    }

    internal class ManifestDB : ManifestBase {
        public ManifestDB(string dbPath) : base(dbPath) {
        }

        public override List<MBFileRecord> Read(Expression<Func<Model.DB.ManifestFileItem, bool>>? expression) {
            Stopwatch watch = new Stopwatch();
            watch.Start();
            List<MBFileRecord> records = new List<MBFileRecord>();
            List<Model.DB.ManifestFileItem>? list = null;
            int totalCount = 0;
            int totalPage = 0;
            int pageIndex = 1;
            int pageSize = this.GetCountPerPage();
            var is64OS = true;
            do {
                var query = this.DB.Queryable<Model.DB.ManifestFileItem>();
                if (expression != null) {
                    query.Where(expression);
                }
                query.Where(p => p.domain != null);
                // 默认是使用分页的查询的
                // 查询并获取总数
                if (!is64OS) {
                    list = query.ToList();
                } else {
                    list = query.ToPageList(pageIndex++, pageSize, ref totalCount, ref totalPage);
                }
                list?.ForEach((p) => {
                    records.Add(ToMBFileRecord(p));
                });
                GC.Collect();
            } while (pageIndex <= totalPage);

            list?.Clear();

            watch.Stop();
            Log.WriteInfomation($"time consuming to read manifest: {watch.Elapsed.TotalSeconds} second(s)");

            return records;
        }

        private MBFileRecord ToMBFileRecord(Model.DB.ManifestFileItem item) {
            var record = new MBFileRecord {
                key = item.fileID!,
                Domain = item.domain,
                DomainBytes = System.Text.Encoding.UTF8.GetBytes(item.domain!),
                Path = item.relativePath,
                PathBytes = System.Text.Encoding.UTF8.GetBytes(item.relativePath!),
            };
            record.DomainByte1 = (byte)record.DomainBytes.Length;
            record.PathByte1 = (byte)record.PathBytes.Length;
            GetOtherValue(FormatPlistCallBack?.Invoke(false, item.file!)!, record);
            return record;
        }

        private void GetOtherValue(byte[] data, MBFileRecord record) {
            if (data is null) {
                return;
            }

            var root = global::Utilities.Plist.PListReadWrite.readPlist(data) as Dictionary<string, object>;
            if (!root!.DETryGetValue("$objects", out List<object> objects)) {
                return;
            }
            // 取出其中Size、Birth、LastModified、GroupID、UserID、InodeNumber、Mode、ProtectionClass
            foreach (var item in objects) {
                if (!(item is Dictionary<string, object> kv)) {
                    continue;
                }
                if (kv.DETryGetValue("Size", out long fileLength)) {
                    record.FileLength = fileLength;
                }
                if (kv.DETryGetValue("Birth", out int aTimeSpan)) {
                    record.aTimeSpan = aTimeSpan;
                }
                if (kv.DETryGetValue("LastModified", out int bTimeSpan)) {
                    record.bTimeSpan = bTimeSpan;
                }
                if (kv.DETryGetValue("GroupID", out uint groupID)) {
                    record.GroupId = Math.Max(0, groupID);
                }
                if (kv.DETryGetValue("UserID", out uint userID)) {
                    record.UserId = Math.Max(0, userID);
                }
                if (kv.DETryGetValue("InodeNumber", out ulong inode)) {
                    record.inode = inode;
                }
                if (kv.DETryGetValue("LastStatusChange", out int cTimeSpan)) {
                    record.cTimeSpan = cTimeSpan;
                }
                if (kv.DETryGetValue("Mode", out ushort mode)) {
                    record.Mode = mode;
                }
                if (kv.DETryGetValue("ProtectionClass", out byte flag)) {
                    record.flag = Convert.ToByte(Convert.ToInt32(kv["ProtectionClass"]));
                }
            }
        }

        ///<inheritdoc/>
        public override bool Update(MBFileRecord record) {
            throw new NotSupportedException();
        }

        ///<inheritdoc/>
        public override bool Update(List<MBFileRecord> records) {
            throw new NotSupportedException();
        }

        ///<inheritdoc/>
        public override bool Write(MBFileRecord record) {
            throw new NotSupportedException();
        }

        ///<inheritdoc/>
        public override List<MBFileRecord> Write(List<MBFileRecord> records) {
            throw new NotSupportedException();
        }
    }

    internal class ManifestMBDB : ManifestBase {
        /// <summary>
        /// The first six bytes of a Manifest.mbdb ("mbdb", 5, 0) as BitConverter.ToString gives them.
        /// </summary>
        private const string _mbdbHead = "6D-62-64-62-05-00";

        public ManifestMBDB(string dbPath) : base(dbPath) {
        }

        public override List<MBFileRecord> Read(Expression<Func<Model.DB.ManifestFileItem, bool>>? expression) {
            List<MBFileRecord> result = new List<MBFileRecord>();
            FileStream fileStream = new FileStream(this.DBPath, FileMode.Open, FileAccess.Read, FileShare.Read);
            byte[] flag = new byte[6];
            fileStream.Read(flag, 0, 6);
            string str_flag = BitConverter.ToString(flag);
            if (!str_flag.Equals(_mbdbHead, StringComparison.OrdinalIgnoreCase)) {
                Log.WriteWarning($"file <{this.DBPath}> is damaged");
                fileStream.Close();
                fileStream.Dispose();
                return result;
            }
            try {
                byte[] fileBuffer = new byte[30];
                System.Security.Cryptography.SHA1CryptoServiceProvider bResult = new System.Security.Cryptography.SHA1CryptoServiceProvider();
                int num = 0;
                while (fileStream.Position < fileStream.Length) {
                    MBFileRecord fileItem = new MBFileRecord();
                    fileItem.Domain = this.ReadS(fileStream, ref fileItem.DomainByte0, ref fileItem.DomainByte1, ref fileItem.DomainBytes);
                    fileItem.Path = this.ReadS(fileStream, ref fileItem.PathByte0, ref fileItem.PathByte1, ref fileItem.PathBytes);
                    fileItem.LinkTarget = this.ReadS(fileStream, ref fileItem.LinkByte0, ref fileItem.LinkByte1, ref fileItem.LinkBytes);
                    fileItem.DataHash = this.ReadD(fileStream, ref fileItem.AlwaysByte0, ref fileItem.AlwaysByte1, ref fileItem.AlwaysBytes, ref fileItem.IsHashASCII);
                    string AlwaysBytesValue = this.ReadD(fileStream, ref fileItem.AlwaysByte0, ref fileItem.AlwaysByte1, ref fileItem.AlwaysBytes, ref fileItem.IsHashASCII);
                    fileItem.Encryption_Key = AlwaysBytesValue == null ? null : fileItem.AlwaysBytes;
                    fileStream.Read(fileBuffer, 0, fileBuffer.Length);
                    fileItem.Mode = Utilities.BigEndianBitConverter.ToUInt16(fileBuffer, 0);
                    fileItem.inode = Utilities.BigEndianBitConverter.ToUInt32(fileBuffer, 6);
                    fileItem.UserId = Utilities.BigEndianBitConverter.ToUInt32(fileBuffer, 10);
                    fileItem.GroupId = Utilities.BigEndianBitConverter.ToUInt32(fileBuffer, 14);
                    fileItem.dbyte = fileBuffer;
                    byte[] int64Buffer = new byte[8];
                    fileStream.Read(int64Buffer, 0, int64Buffer.Length);
                    if (BitConverter.IsLittleEndian) {
                        byte[] bufferByte = Utilities.BigEndianBitConverter.ReverseBytes(int64Buffer, 0, 8);
                        fileItem.FileLength = BitConverter.ToInt64(bufferByte, 0);
                    } else {
                        fileItem.FileLength = BitConverter.ToInt64(int64Buffer, 0);
                    }
                    fileItem.flagbyte = new byte[1];
                    fileStream.Read(fileItem.flagbyte, 0, fileItem.flagbyte.Length);
                    fileItem.flag = fileItem.flagbyte[0];
                    fileItem.ProtectionClass = fileItem.flag;

                    fileItem.propertybyte = new byte[1];
                    fileStream.Read(fileItem.propertybyte, 0, fileItem.propertybyte.Length);
                    fileItem.PropertyCount = fileItem.propertybyte[0];
                    fileItem.Properties = new MBFileRecord.Property[(int)fileItem.PropertyCount];
                    for (int j = 0; j < fileItem.PropertyCount; j++) {
                        fileItem.Properties[j].Name = this.ReadS(fileStream, ref fileItem.Properties[j].NameByte0
                            , ref fileItem.Properties[j].NameByte1, ref fileItem.Properties[j].NameBytes);
                        string PropertiesValue = this.ReadD(fileStream, ref fileItem.Properties[j].ValueByte0, ref fileItem.Properties[j].ValueByte1
                            , ref fileItem.Properties[j].ValueBytes, ref fileItem.Properties[j].IsPropertyASCII);

                    }
                    System.Text.StringBuilder Hash = new System.Text.StringBuilder();
                    byte[] idHash = bResult.ComputeHash(System.Text.Encoding.UTF8.GetBytes(fileItem.Domain + "-" + fileItem.Path));
                    for (int i = 0; i < idHash.Length; i++) {
                        Hash.Append(idHash[i].ToString("x2"));
                    }
                    fileItem.key = Hash.ToString();

                    if (expression != null) {
                        Model.DB.ManifestFileItem file = new Model.DB.ManifestFileItem() {
                            domain = fileItem.Domain,
                            fileID = fileItem.key,
                            relativePath = fileItem.Path,
                            flags = fileItem.Mode
                        };
                        if (expression.Compile().Invoke(file)) {
                            result.Add(fileItem);
                        }
                    } else {
                        result.Add(fileItem);
                    }

                    num++;
                }
            } catch (Exception e) {
                Log.WriteWarning($"read <{this.DBPath}> exception: {e.Message}");
            }
            fileStream.Close();
            fileStream.Dispose();

            return result;
        }

        private string ReadS(FileStream fs, ref byte fb0, ref byte fb1, ref byte[] fbuf) {
            //长度高低位连接
            int b0 = fs.ReadByte();
            int b1 = fs.ReadByte();
            fb0 = (byte)b0;
            fb1 = (byte)b1;
            if (b0 == 0xFF && b1 == 0xFF) //判断结束符
            {
                return null;
            } else {
                int i = b0 * 256 + b1;
                byte[] s1 = new byte[i];
                fs.Read(s1, 0, i);
                fbuf = s1;
                return System.Text.Encoding.UTF8.GetString(s1, 0, i).Normalize(NormalizationForm.FormC);
            }
        }
        private string ReadD(FileStream fs, ref byte cb1, ref byte cb2, ref byte[] cbuf, ref bool isASCII) {
            isASCII = false;
            int b1 = fs.ReadByte();
            int b2 = fs.ReadByte();
            cb1 = (byte)b1;
            cb2 = (byte)b2;
            if ((b1 == 0xFF) && (b2 == 0xFF)) {
                return null;
            } else {
                int i = b1 * 256 + b2;
                byte[] s2 = new byte[i];
                fs.Read(s2, 0, i);
                cbuf = s2;

                int j = 0;
                for (; j < i; j++) {
                    if (s2[j] < 0x20 || s2[j] >= 0x80) { //如果不是ASCII码，则j<i
                        break;
                    }
                }
                if (j == i) {
                    isASCII = true;
                    return System.Text.Encoding.ASCII.GetString(s2, 0, i);
                } else {
                    StringBuilder sb = new StringBuilder(i * 2);
                    for (j = 0; j < i; j++) {
                        sb.Append(ToHex(s2[j] >> 4));
                        sb.Append(ToHex(s2[j] & 0xF));
                    }
                    return sb.ToString();
                }
            }
        }

        private static byte[] ReadDA(Stream fs) {
            int b1 = fs.ReadByte();
            int b2 = fs.ReadByte();
            if ((b1 == 0xFF) && (b2 == 0xFF)) {
                return null;
            } else {
                int i = b1 * 256 + b2;
                byte[] s2 = new byte[i];
                fs.Read(s2, 0, i);

                return s2;
            }
        }

        private char ToHex(int value) {
            value &= 0xF;
            if ((value >= 0) && (value <= 9)) {
                return (Char)('0' + value);
            } else {
                return (Char)('A' + (value - 10));
            }
        }

        ///<inheritdoc/>
        public override bool Update(MBFileRecord record) {
            throw new NotSupportedException();
        }

        ///<inheritdoc/>
        public override bool Update(List<MBFileRecord> records) {
            throw new NotSupportedException();
        }

        ///<inheritdoc/>
        public override bool Write(MBFileRecord record) {
            throw new NotSupportedException();
        }

        ///<inheritdoc/>
        public override List<MBFileRecord> Write(List<MBFileRecord> records) {
            throw new NotSupportedException();
        }
    }
}
namespace Core.MobileBackup.Extention {
    public static class DictionaryExtention {
        /// <summary>
        /// Tries to get a value for the given dicitonary cast to the specified type
        /// </summary>
        /// <typeparam name="TType"></typeparam>
        /// <param name="dic"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns>true if the value was able to be cast to the type specified</returns>
        public static bool DETryGetValue<TType>(this Dictionary<string, object> dic, string key, out TType value) {
            bool success = false;
            value = default!;
            if (!string.IsNullOrEmpty(key) && dic?.ContainsKey(key) == true) {
                if (dic[key] is TType) {
                    value = (TType)dic[key];
                    success = true;
                } else if (dic[key] is IConvertible && typeof(TType).IsPrimitive) {
                    // Numbers are read as one type (long) and asked for as int, uint, ushort, ...
                    try {
                        value = (TType)Convert.ChangeType(dic[key], typeof(TType));
                        success = true;
                    } catch (Exception) {
                    }
                }
            }
            return success;
        }
    }
}
