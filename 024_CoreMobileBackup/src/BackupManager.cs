/*
 * Registers backup folders under an integer key and answers questions about them. GetBackupKey
 * must be called first. It takes an MD5 digest of the backup database, derives the key from that
 * digest, stores a Model.MobileBackupMode in dicKeyList and attaches the parsed Manifest.plist to
 * it. IsBackupEncrypted and VerifyPassword look that record up by key. VerifyPassword passes the
 * record to KeyBagManager, which caches a Keybag under the same key and calls GetManifestPlistData
 * itself when a record still lacks plist data.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace Core.MobileBackup
{
    /// <summary>
    /// Process-wide singleton reached through Instance; the constructor is private, so every caller
    /// shares one dicKeyList.
    /// </summary>
    public class BackupManager
    {
        #region 常量

        /// <summary>
        /// Manifest。plist 描述文件名称
        /// </summary>
        private const string manifestPlistName = "Manifest.plist";

        /// <summary>
        /// 备份 短信 加密文件名称
        /// </summary>
        /// <remarks>发件箱、收件箱、苹果推送短信等</remarks>
        public const string FN_Message = "3d0d7e5fb2ce288813306e4d4636395e047a3d28";

        /// <summary>
        /// 备份 Safari 书签和历史记录加密的文件名称
        /// </summary>
        public const string FN_SafariHistory = "1d6740792a2b845f4c1e6220c43906d7f0afe8ab";

        /// <summary>
        /// 备份 Safari 书签和历史记录加密的文件名称
        /// </summary>
        /// <remarks>iOS 7.0</remarks>
        public const string FN_SafariHistory7 = "ed50eadf14505ef0b433e0c4a380526ad6656d3a";

        /// <summary>
        /// 备份 Safari 浏览记录加密的文件名称
        /// </summary>
        /// <remarks>iOS 8.0、8.1、8.2、8.3、8.4、9.0、9.1、9.2、9.3、10.0</remarks>
        public const string FN_SafariHistory8 = "e74113c185fd8297e140cfcf9c99436c5cc06b57";

        /// <summary>
        /// 备份 备忘录 加密的文件名称
        /// </summary>
        public const string FN_Note = "ca3bc056d4da0bbf88b5fb3be254f3b7147e639c";

        /// <summary>
        /// 备份 备忘录 加密的文件名称
        /// </summary>
        /// <remarks>iOS 9 Beta</remarks>
        public const string FN_Note9 = "4f98687d8ab0d6d1a371110e6b7300f6e465bef2";

        /// <summary>
        /// 备份 通话记录 加密的文件名称
        /// </summary>
        public const string FN_Callhistory = "2b2b0084a1bc3a5ac8c27afdf14afb42c61a19ca";

        /// <summary>
        /// 备份 通话记录 加密的文件名称
        /// </summary>
        /// <remarks>iOS8</remarks>
        public const string FN_Callhistory8 = "5a4935c78a5255723f707230a451d79c540d2741";

        /// <summary>
        /// 备份 联系人(通讯录) 加密的文件名称
        /// </summary>
        public const string FN_Contact = "31bb7ba8914766d4ba40d6dfb6113c8b614be442";

        /// <summary>
        /// 备份 联系人(头像) 加密的文件名称
        /// </summary>
        public const string FN_ContactHead = "cd6702cea29fe89cf280a76794405adb17f9a0ee";

        /// <summary>
        /// 备份书签加密文件名称
        /// </summary>
        /// <remarks>所有 iOS 版本都支持</remarks>
        public const string FN_Bookmark = "d1f062e2da26192a6625d968274bfda8d07821e4";

        /// <summary>
        /// 备份 日历 加密的文件名称
        /// </summary>
        public const string FN_Calendar = "2041457d5fe04d39d0ab481178355df6781e6858";

        /// <summary>
        /// 备份 voicemail(语音信箱) 加密的文件名称
        /// </summary>
        public const string FN_VoiceMail = "992df473bbb9e132f4b3b6e4d33f72171e97bc7a";

        /// <summary>
        /// 备份 图片 加密的文件名称
        /// </summary>
        /// <remarks>iOS 4 以下版本</remarks>
        public const string FN_Photo = "bedec6d42efe57123676bfa31e98ab68b713195f";

        /// <summary>
        /// 备份 图片 加密的文件名称
        /// </summary>
        /// <remarks>iOS 5</remarks>
        public const string FN_Photo5 = "12b144c0bd44f2b3dffd9186d3f9c05b917cee25";

        /// <summary>
        /// 备份 语音备忘 加密的文件名称
        /// </summary>
        public const string FN_VoiceMemo = "303e04f2a5b473c5ca2127d65365db4c3e055c05";

        /// <summary>
        /// 备份 语音备忘 加密的文件名称
        /// </summary>
        /// <remarks>iOS 12 beta 1没有加密文件</remarks>
        public const string FN_VoiceMemo12 = "d772584b01fa324f5e88f2775869130f56a46e02";

        /// <summary>
        /// 备份 WHATSAPP 加密的文件名称
        /// </summary>
        public const string FN_Whatsapp = "7c7fba66680ef796b916b067077cc246adacf01d";

        /// <summary>
        /// 备份 WHATSAPP 加密的文件名称
        /// </summary>
        /// <remarks>聊天备份排序数据</remarks>
        public const string FN_WhatsappOrder = "1b6b187a1b60b9ae8b720c79e2c67f472bab09c0";

        /// <summary>
        /// 备份 LINE 加密的文件名称
        /// </summary>
        public const string FN_Line = "179e739eea0b294bd3aef1d806245e8a8a2e2bf3";

        /// <summary>
        /// 备份 LINE 加密的文件名称
        /// </summary>
        /// <remarks>聊天备份排序数据</remarks>
        public const string FN_LineOrder = "cc4b5419ad710c59306b578978a704106bc82ce5";

        /// <summary>
        /// 备份 LINE 加密的文件名称
        /// </summary>
        /// <remarks>聊天记录临时文件数据</remarks>
        public const string FN_LineTemp = "6e14c5d25756aabb20e0f54e6484533093d27909";

        #endregion

        #region 变量

        /// <summary>
        /// Stays null until the first access to Instance, which creates it under _lockInit.
        /// </summary>
        private static BackupManager _instance = null;

        /// <summary>
        /// Registered backups keyed by the value GetBackupKey returns. A key holds at most one
        /// record, and registering the same database contents again replaces the earlier record.
        /// </summary>
        private ConcurrentDictionary<int, Model.MobileBackupMode> dicKeyList = null;

        #endregion

        #region 构造函数

        private BackupManager()
        {
            this.dicKeyList = new ConcurrentDictionary<int, Model.MobileBackupMode>();
        }

        #endregion

        #region 属性

        /// <summary>
        /// Double-checked locking: the outer null test skips the lock once the instance exists, and
        /// the inner test stops two threads that both passed the outer test from each creating an
        /// instance.
        /// </summary>
        public static BackupManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lockInit)
                    {
                        if (_instance == null)
                        {
                            _instance = new BackupManager();
                        }
                    }
                }

                return _instance;
            }
        }

        #endregion

        #region 方法

        /// <summary>
        /// 通过备份路径获取备份特征（KEY）
        /// </summary>
        /// <param name="backupPath">备份路径</param>
        /// <remarks>
        /// <para>br>备份路径是 UDID 名称作为子目录</para>
        /// <para>返回值：</para>
        /// <para>-10001：备份路径为 null</para>
        /// <para>-10002：备份路径在磁盘中不存在</para>
        /// <para>-10003：备份路径下没有备份数据库文件 </para>
        /// <para>-10004：备份数据库文件未能生成 MD5 </para>
        /// </remarks>
        public async Task<int> GetBackupKey(string backupPath)
        {
            // The two cheap path checks run on the caller's thread, so bad input returns its error
            // code without starting a task.
            if (string.IsNullOrEmpty(backupPath))
            {
                return -10001;
            }

            if (!Directory.Exists(backupPath))
            {
                return -10002;
            }

            return await Task.Run<int>(() =>
            {
                // Model.MobileBackupMode works out DBPath and IsHasDB from the folder; without a
                // database file nothing is registered.
                Model.MobileBackupMode mode = new Model.MobileBackupMode(backupPath);
                if (!mode.IsHasDB)
                {
                    return -10003;
                }

                // The digest is an uppercase hex string with two characters per byte, so a 16-byte
                // MD5 hash gives 32 characters.
                mode.DBMD5 = this.GetFileMD5(mode.DBPath);
                if (string.IsNullOrEmpty(mode.DBMD5))
                {
                    return -10004;
                }

                // The key comes from the digest, not the path, so within one run of the process
                // the same database contents give the same key wherever the folder sits.
                mode.Key = mode.DBMD5.GetHashCode();
                Model.MobileBackupMode oldData;
                // Any record already under this key is dropped so the new one, with the new path,
                // takes its place; a warning is logged only when the stored path's hash code
                // differs from the new path's.
                if (this.dicKeyList.TryRemove(mode.Key, out oldData))
                {
                    if (oldData.BackupPath.GetHashCode() != backupPath.GetHashCode())
                    {
                        Log.WriteWarning("backup record<" + mode.BackupPath + "> will be removing, new backup path: " + backupPath);
                    }
                }

                // The record can be looked up before its plist data is set below;
                // KeyBagManager.GetKeyBag loads the plist itself if it finds that field still
                // null.
                this.dicKeyList.TryAdd(mode.Key, mode);

                // This is null when Manifest.plist is missing or its root is not a dictionary, and
                // IsBackupEncrypted then reports null for this key.
                mode.ManifestPlistData = GetManifestPlistData(backupPath);

                return mode.Key;
            });
        }

        /// <summary>
        /// 是否加密备份
        /// </summary>
        /// <param name="backupKey"></param>
        /// <returns></returns>
        /// <remarks>
        /// 返回值：
        /// <para>true：已加密备份</para>
        /// <para>false：未加密备份</para>
        /// <para>null：获取加密信息失败</para>
        /// </remarks>
        public bool? IsBackupEncrypted(int backupKey)
        {
            // An unknown key gives a null mode, and the null-conditional access passes null on, so
            // the result is null rather than an exception.
            Model.MobileBackupMode mode = GetMobileBackupMode(backupKey);
            return IsBackupEncrypted(mode?.ManifestPlistData);
        }

        /// <summary>
        /// 是否加密备份
        /// </summary>
        /// <param name="backupPath">备份路径</param>
        /// <returns></returns>
        /// <remarks>
        /// 返回值：
        /// <para>true：已加密备份</para>
        /// <para>false：未加密备份</para>
        /// <para>null：获取加密信息失败</para>
        /// </remarks>
        public bool? IsBackupEncrypted(string backupPath)
        {
            Dictionary<string, object> dic = GetManifestPlistData(backupPath);
            return IsBackupEncrypted(dic);
        }

        /// <summary>
        /// 是否加密备份
        /// </summary>
        /// <param name="dic">ManifestPlistData</param>
        /// <returns></returns>
        /// <remarks>
        /// 返回值：
        /// <para>true：已加密备份</para>
        /// <para>false：未加密备份</para>
        /// <para>null：获取加密信息失败</para>
        /// </remarks>
        private bool? IsBackupEncrypted(Dictionary<string, object> dic)
        {
            // Null means the metadata could not be read; a readable manifest with no IsEncrypted
            // entry counts as unencrypted.
            if (dic == null)
            {
                return null;
            }
            if (!dic.ContainsKey("IsEncrypted"))
            {
                return false;
            }
            bool re;
            // The value is parsed from its string form, so a boxed true ("True") or the text
            // "true" both give true; null or any unparsable value falls through to false.
            if (bool.TryParse(dic["IsEncrypted"]?.ToString(), out re))
            {
                return re;
            }

            return false;
        }

        /// <summary>
        /// 验证备份文件密码
        /// </summary>
        /// <param name="backupKey"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        /// <remarks>
        /// 返回值：
        /// <para>true：操作成功</para>
        /// <para>false：操作失败</para>
        /// <para>null：备份路径不存在</para>
        /// </remarks>
        public async Task<bool?> VerifyPassword(int backupKey, string password, string serialNumber)
        {
            // A null from the encryption check (unknown key or unreadable manifest) is returned as
            // it is. An unencrypted backup needs no password, so any password, even an empty one,
            // verifies as true.
            bool? isEncrypted = IsBackupEncrypted(backupKey);
            if (!isEncrypted.HasValue)
            {
                return isEncrypted;
            }
            if (isEncrypted == false)
            {
                return true;
            }

            // The record is fetched again for the key bag lookup; if it is gone by now the result
            // is null.
            Model.MobileBackupMode model = GetMobileBackupMode(backupKey);
            if (model == null)
            {
                return null;
            }

            // An empty password returns false for an encrypted backup without touching the key
            // bag.
            if (string.IsNullOrEmpty(password))
            {
                return false;
            }

            // Task.Run keeps the manifest reread and the passcode check off the caller's thread.
            var b = await Task.Run<bool>(async () =>
            {
                // The manifest is read fresh so that IsUseNewDescription reflects whether a
                // BackupKeyBag entry exists before the key bag is requested.
                Dictionary<string, object> dicData = GetManifestPlistData(model.BackupPath);
                if (dicData != null)
                {
                    model.IsUseNewDescription = dicData.ContainsKey("BackupKeyBag");
                }
                // KeyBagManager returns the key bag already cached for this backup key if there is
                // one; a null key bag makes the result false.
                GarviVo.Parsers.Backup.Decryption.Keybag keyBag = await Utilities.KeyBagManager.Instance.GetKeyBag(model);

                return keyBag != null && keyBag.UnlockBackupKeybagWithPasscode(password);
            });

            return b;
        }

        /// <summary>
        /// Opens the file for reading with read sharing and an 8192-byte buffer, so other readers
        /// may keep it open while it is hashed.
        /// </summary>
        private string GetFileMD5(string fp)
        {
            byte[] bytes = null;
            using (FileStream stream = new FileStream(fp, FileMode.Open, FileAccess.Read, FileShare.Read, 8192))
            {
                using (MD5CryptoServiceProvider md5c = new MD5CryptoServiceProvider())
                {
                    try
                    {
                        md5c.ComputeHash(stream);
                        bytes = md5c.Hash;
                    }
                    catch (System.Exception exp)
                    {
                        Log.WriteWarning("get md5 of <" + fp + "> exception: " + exp.Message);
                    }
                }
            }

            // Each byte becomes two uppercase hex digits, so 0x0A gives "0A" and 0xFF gives "FF".
            StringBuilder sb = new StringBuilder();
            foreach (byte b in bytes)
            {
                sb.Append(string.Format("{0:X2}", b));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Returns null, not an exception, for a key that was never registered.
        /// </summary>
        private Model.MobileBackupMode GetMobileBackupMode(int key)
        {
            Model.MobileBackupMode mode;
            this.dicKeyList.TryGetValue(key, out mode);
            return mode;
        }

        /// <summary>
        /// 获取描述文件 data
        /// </summary>
        /// <param name="backupPath"></param>
        /// <returns></returns>
        internal static Dictionary<string, object> GetManifestPlistData(string backupPath)
        {
            // Each failed check returns null instead of throwing: empty path, missing folder or
            // missing Manifest.plist.
            if (string.IsNullOrEmpty(backupPath))
            {
                return null;
            }
            if (!Directory.Exists(backupPath))
            {
                return null;
            }
            if (!File.Exists(Path.Combine(backupPath, manifestPlistName)))
            {
                return null;
            }

            // The as cast yields null when the plist root is not a dictionary.
            return global::Utilities.Plist.PListReadWrite.readPlist(Path.Combine(backupPath, manifestPlistName)) as Dictionary<string, object>;
        }

        #endregion

        #region 静态方法

        #endregion

        #region 内部类

        #endregion

        #region 匿名处理

        /// <summary>
        /// Static lock object used only when Instance creates the singleton.
        /// </summary>
        private static object _lockInit = new object();

        #endregion
    }
}
