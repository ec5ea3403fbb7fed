/*
 * Tracks free-use quotas per LimitType and persists them in an encrypted binary plist named
 * setting.tl in the app config folder. The private constructor runs once through the
 * double-checked Instance getter; it sets the limit to 50 and loads the file, rebuilding Export
 * and Import defaults when the file is missing or lacks one valid entry per LimitType value.
 * GetFreeCount reads the shared _limit map, while SetUsedCount and IsFirstUse change it and
 * rewrite the whole file through SaveConfig, which writes a cache copy first and then copies it
 * over the file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Diagnostics;

using Utilities.AppTool;
using Utilities.Plist;
using Utilities.EncryptAndDecrypt;
using Utilities.FileOperation;

namespace Service.DllResSvrLibrary
{
    /// <summary>
    /// 限制服务
    /// </summary>
    public class TimeLimitService
    {
        #region Fields

        static object _lockInit = new object();
        string _configName = "setting.tl";
        string _configFullPath;

        /// <summary>
        /// Local midnight of the creation day in UTC ticks, saved as LT1; it is set only when
        /// defaults are created.
        /// </summary>
        private long _lastOpenDateTicks;
        /// <summary>
        /// One TimeLimitMode per limit type, keyed by the enum; every public method returns early
        /// when a type is absent.
        /// </summary>
        private Dictionary<LimitType, TimeLimitMode> _limit;

        /// <summary>
        /// Serializes file writes; SetUsedCount and SaveConfig take it on the same thread, which
        /// Monitor allows because it is reentrant.
        /// </summary>
        private object _lockLimit = new object();

        private static TimeLimitService _instance;

        #endregion

        #region Properties

        /// <summary>
        /// 默认限制次数
        /// </summary>
        public int DefaultLimitCount { get; private set; }

        #endregion
        private TimeLimitService()
        {
            DefaultLimitCount = 50;

            _limit = new Dictionary<LimitType, TimeLimitMode>();

            InitConfig();
        }

        public static TimeLimitService Instance
        {
            get
            {
                // Checked again inside the lock so two first callers cannot both construct the
                // service.
                if (_instance == null)
                {
                    lock (_lockInit)
                    {
                        if (_instance == null)
                        {
                            _instance = new TimeLimitService();
                        }
                    }
                }
                return _instance;
            }
        }
        /// <summary>
        /// 初始化
        /// </summary>
        void InitConfig()
        {
            _configFullPath = Path.Combine(ApplicationTool.GetAppConfigSaveFolderPath(), _configName);
            // A missing file creates and saves defaults at once, so the file exists after the
            // first run.
            if (!File.Exists(_configFullPath))
            {
                CreateDefaultConfig();
                return;
            }

            ReadConfig();
        }

        /// <summary>
        /// 创建默认文件
        /// </summary>
        void CreateDefaultConfig()
        {
            // Example: in UTC+8, local midnight converts to 16:00 UTC on the previous day.
            _lastOpenDateTicks = DateTime.Now.Date.ToUniversalTime().Ticks;

            // New entries start with zero counts and IsFirstUse true, which is the TimeLimitMode
            // default.
            var temp1 = new TimeLimitMode { LastTimeTicks = DateTime.Now.ToUniversalTime().Ticks, UsedCount = 0, UsedTotalCount = 0 };
            // Entries that ReadConfig already parsed are kept, so a rebuild adds only the missing
            // types and does not reset counts.
            if (!_limit.ContainsKey(LimitType.Export))
            {
                _limit.Add(LimitType.Export, temp1);
            }

            var temp2 = new TimeLimitMode { LastTimeTicks = DateTime.Now.ToUniversalTime().Ticks, UsedCount = 0, UsedTotalCount = 0 };
            if (!_limit.ContainsKey(LimitType.Import))
            {
                _limit.Add(LimitType.Import, temp2);
            }

            // Defaults are written right away, so a partial file is replaced with a complete one.
            SaveConfig();
        }

        /// <summary>
        /// 读取限制文件
        /// </summary>
        void ReadConfig()
        {
            // Starts true, so a file that cannot be read, has no LT2 or has an empty LT2 leads to
            // a rebuild.
            bool isRestroy = true;

            var obj = PListReadWrite.readPlist(_configFullPath) as Dictionary<string, object>;
            if (obj != null)
            {
                if (obj.ContainsKey("LT2"))
                {
                    var datalist = obj["LT2"] as List<object>;

                    if (datalist != null && datalist.Count != 0)
                    {
                        foreach (var item in datalist)
                        {
                            var data = item as Dictionary<string, object>;

                            // An entry needs all five keys; a partial entry is skipped silently.
                            if (data != null && data.ContainsKey("LTM1") && data.ContainsKey("LTM2") && data.ContainsKey("LTM3")
                                && data.ContainsKey("LTM4") && data.ContainsKey("LTM5"))
                            {
                                int type; long ticksTime; int usedCount; int usedTotalCount; bool isFirstUse;
                                // Each value is decrypted and parsed in turn, and the && chain
                                // stops at the first failure. A type already loaded is rejected
                                // before its other fields are parsed, so the first entry for a
                                // type wins.
                                if (Int32.TryParse(Decrypt(data["LTM1"]), out type) && !_limit.ContainsKey((LimitType)type)
                                    && Int64.TryParse(Decrypt(data["LTM2"]), out ticksTime) && Int32.TryParse(Decrypt(data["LTM3"]), out usedCount)
                                    && Int32.TryParse(Decrypt(data["LTM4"]), out usedTotalCount) && Boolean.TryParse(Decrypt(data["LTM5"]), out isFirstUse))
                                {
                                    TimeLimitMode limit = new TimeLimitMode()
                                    {
                                        LastTimeTicks = ticksTime,
                                        UsedCount = usedCount,
                                        UsedTotalCount = usedTotalCount,
                                        IsFirstUse = isFirstUse
                                    };

                                    _limit.Add((LimitType)type, limit);
                                }
                            }
                        }

                        // Rebuild unless exactly one entry per enum value loaded, e.g. a file
                        // holding only Export gives a count of 1, so Import is added and the file
                        // saved.
                        isRestroy = _limit.Count != Enum.GetValues(typeof(LimitType)).Length;
                    }
                }
            }

            if (isRestroy)
            {
                CreateDefaultConfig();
            }
        }

        /// <summary>
        /// 获取剩余值
        /// </summary>
        /// <param name="limitType"></param>
        /// <returns></returns>
        public int GetFreeCount(LimitType limitType)
        {
            if (!_limit.ContainsKey(limitType))
            {
                Trace.TraceWarning(string.Format("limit type <{0}> is not support while get free count", limitType));
                return 0;
            }

            TimeLimitMode limitMode = _limit[limitType];
            // The larger of the two counters is used, e.g. UsedCount 12 and UsedTotalCount 30 give
            // 50-30=20; a total of 60 gives 0, never a negative.
            return Math.Max(0, DefaultLimitCount - Math.Max(limitMode.UsedCount, limitMode.UsedTotalCount));
        }

        /// <summary>
        /// 设置当次已经使用的值
        /// </summary>
        public void SetUsedCount(LimitType limitType, int usedCount, bool isSave = true)
        {
            if (!_limit.ContainsKey(limitType))
            {
                Trace.TraceWarning(string.Format("limit type <{0}> is not support while set used count", limitType));
                return;
            }

            // Negative input is clamped to zero, so counts are never lowered through this method.
            if (usedCount < 0)
            {
                usedCount = 0;
            }

            TimeLimitMode limitMode = _limit[limitType];
            limitMode.LastTimeTicks = DateTime.Now.ToUniversalTime().Ticks;
            // Example: UsedCount 48 plus 5 gives min(50, 53)=50. If the sum overflows and wraps
            // negative, Max keeps the old value.
            limitMode.UsedCount = Math.Min(DefaultLimitCount, Math.Max(limitMode.UsedCount, limitMode.UsedCount + usedCount));
            // The total has no cap, so it can exceed DefaultLimitCount and still drive
            // GetFreeCount to 0.
            limitMode.UsedTotalCount += usedCount;

            // With isSave false the change stays in memory until a later call saves.
            if (isSave)
            {
                lock (_lockLimit)
                {
                    SaveConfig();
                }
            }
        }

        /// <summary>
        /// 判断是否第一次使用
        /// </summary>
        /// <param name="limitType"></param>
        /// <returns></returns>
        public bool IsFirstUse(LimitType limitType)
        {
            if (!_limit.ContainsKey(limitType))
            {
                Trace.TraceWarning(string.Format("limit type <{0}> is not available", limitType));
                return true;
            }

            bool flag = _limit[limitType].IsFirstUse;
            // Reports true once per type, then stores false and saves, so later calls and later
            // runs return false.
            if (flag)
            {
                _limit[limitType].IsFirstUse = false;
                SaveConfig();
            }
            return flag;
        }

        /// <summary>
        /// 保存文件
        /// </summary>
        void SaveConfig()
        {
            lock (_lockLimit)
            {
                Dictionary<string, object> data = new Dictionary<string, object>();
                // Every value is stored as encrypted text, including the enum key and the bool.
                data.Add("LT1", Encrypt(_lastOpenDateTicks));

                var lList = new List<object>();
                foreach (KeyValuePair<LimitType, TimeLimitMode> pair in _limit)
                {
                    Dictionary<string, object> subData = new Dictionary<string, object>();
                    subData.Add("LTM1", Encrypt((int)pair.Key));
                    subData.Add("LTM2", Encrypt(pair.Value.LastTimeTicks));
                    subData.Add("LTM3", Encrypt(pair.Value.UsedCount));
                    subData.Add("LTM4", Encrypt(pair.Value.UsedTotalCount));
                    subData.Add("LTM5", Encrypt(pair.Value.IsFirstUse));

                    lList.Add(subData);
                }
                data.Add("LT2", lList);

                try
                {
                    // Writes to a side file first and copies it over the file only after the write
                    // succeeds; a throw while writing leaves the existing file as it was.
                    string cachePath = _configFullPath + "-cache";

                    FileTool.DeleteFile(cachePath);

                    PListReadWrite.writeBinary(data, cachePath);
                    FileTool.CopyFile(cachePath, _configFullPath);

                    FileTool.DeleteFile(cachePath);
                }
                catch (Exception ex)
                {
                    // Save failures are only traced; the in-memory counts still hold the new
                    // values.
                    Trace.TraceWarning("save limit config exception: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Values go through ToString before encryption, so ints, longs and bools come back as text
        /// that ReadConfig parses with TryParse.
        /// </summary>
        string Encrypt(object value)
        {
            return AESManage.AESEncrypt(value.ToString(), false);
        }

        string Decrypt(object value)
        {
            return AESManage.AESDecrypt(value.ToString(), false);
        }
    }

    /// <summary>
    /// Counters for one limit type; the getters clamp a stored negative value to 0, so a negative
    /// read from the file reads as 0.
    /// </summary>
    public class TimeLimitMode
    {
        private int usedTotalCount;
        public int UsedTotalCount
        {
            get { return Math.Max(0, usedTotalCount); }
            set { usedTotalCount = value; }
        }

        private int usedCount;
        public int UsedCount
        {
            get { return Math.Max(0, usedCount); }
            set { usedCount = value; }
        }

        public long LastTimeTicks { get; set; }
        /// <summary>
        /// Starts true, so freshly created entries count as not yet used until IsFirstUse is
        /// called.
        /// </summary>
        public bool IsFirstUse { get; set; } = true;
    }
}
