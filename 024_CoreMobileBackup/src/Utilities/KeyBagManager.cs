/*
 * Caches one Keybag per registered backup key, so a manifest's key bag is parsed once and then
 * reused for later password checks. GetKeyBag first fills in a missing ManifestPlistData on the
 * MobileBackupMode through BackupManager.GetManifestPlistData. It returns the cached key bag when
 * the key is already known. Otherwise it builds a Keybag from the plist data on a worker thread
 * and stores it.
 */
using GarviVo.Parsers.Backup.Decryption;
using Core.MobileBackup.Model;
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace Core.MobileBackup.Utilities
{
    internal class KeyBagManager
    {
        #region 常量

        #endregion

        #region 变量

        private static KeyBagManager _instance = null;

        /// <summary>
        /// Keyed by MobileBackupMode.Key, the same value BackupManager hands out. Nothing here
        /// removes an entry, so a key keeps its first key bag even if a backup is later registered
        /// again under that key.
        /// </summary>
        private ConcurrentDictionary<int, Keybag> keyBags = null;

        #endregion

        #region 构造函数

        private KeyBagManager()
        {
            this.keyBags = new ConcurrentDictionary<int, Keybag>();
        }

        #endregion

        #region 属性

        public static KeyBagManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lockInit)
                    {
                        if (_instance == null)
                        {
                            _instance = new KeyBagManager();
                        }
                    }
                }

                return _instance;
            }
        }

        #endregion

        #region 方法

        /// <summary>
        /// 获取钥匙包
        /// </summary>
        /// <param name="backupMode"></param>
        /// <returns></returns>
        public async Task<Keybag> GetKeyBag(MobileBackupMode backupMode)
        {
            if (backupMode==null)
            {
                return null;
            }

            if (backupMode.ManifestPlistData == null)
            {
                backupMode.ManifestPlistData = BackupManager.GetManifestPlistData(backupMode.BackupPath);
            }
            // Without manifest data no key bag can be built, so null is returned and nothing is
            // cached.
            if (backupMode.ManifestPlistData == null)
            {
                Log.WriteWarning("read manifest data of <" + backupMode.BackupPath + "> is null");
                return null;
            }

            Keybag keyBag;
            if (this.keyBags.TryGetValue(backupMode.Key, out keyBag))
            {
                return keyBag;
            }
            // Two callers that miss the cache at the same time can each build a key bag; TryAdd
            // keeps whichever is stored first, and the other is returned to its caller without
            // being cached.
            keyBag = await Task.Run(() => 
            {
                return new Keybag(backupMode.ManifestPlistData);
            });
            this.keyBags.TryAdd(backupMode.Key, keyBag);

            return keyBag;
        }

        #endregion

        #region 静态方法

        #endregion

        #region 内部类

        #endregion

        #region 匿名处理

        private static object _lockInit = new object();

        #endregion
    }
}
