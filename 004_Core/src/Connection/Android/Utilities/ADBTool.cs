/*
 * Holds adb command templates for stopping an app on one device, one that also clears its data
 * through pm clear and one that only force-stops it, plus a lazily created single instance.
 */
namespace Core.Connection.Android.Utilities
{
    /// <summary>
    /// Both templates take the device serial for adb -s as {0} and the package name as {1}.
    /// </summary>
    internal class ADBTool
    {
        #region Const
        /// <summary>
        /// 清除数据方式强制关闭app
        /// </summary>
        internal const string CMD_KillApp_Clear = "adb.exe -s {0} shell pm clear {1}";

        /// <summary>
        /// 不清除数据方式强制关闭app
        /// </summary>
        internal const string CMD_KillApp_WithOutClear = "adb.exe -s {0} shell am force-stop {1}";

        #endregion // Const

        #region Field
        private static object _lockInit = new object();
        #endregion // Field

        #region Constructor

        private static ADBTool _instance;
        private ADBTool()
        {

        }

        public static ADBTool Instance
        {
            get
            {
                // Same double-checked locking as the other singletons; the instance holds no state
                // of its own.
                if (null == _instance)
                {
                    lock (_lockInit)
                    {
                        if (null == _instance)
                        {
                            _instance = new ADBTool();
                        }
                    }
                }

                return _instance;
            }
        }
        #endregion // Constructor
    }
}
