/*
 * Decides whether a time-limited promotion should show on the main window, from the tracking
 * source, the culture, a stored first-shown date and the current time.
 */
using Resource.Utilities;
using Service.DllResSvrLibrary.Resister;
using System;
using Utilities.Config;

namespace Project.Shell.Utilities
{
    public class CustomUpdateHelper
    {
        private static CustomUpdateHelper editionHelper = null;
        private static object lockObject = new object();
        /// <summary>
        /// Lazy singleton created under a lock.
        /// </summary>
        public static CustomUpdateHelper Instance
        {
            get
            {
                lock (lockObject)
                {
                    if (editionHelper == null)
                    {
                        editionHelper = new CustomUpdateHelper();
                    }
                    return editionHelper;
                }
            }
        }

        /// <summary>
        /// The three UTC bounds split time into before start, a showing window, a later window and
        /// after end.
        /// </summary>
        private DateTime startTime = new DateTime(2021, 12, 22, 11, 0, 0, DateTimeKind.Utc);
        private DateTime expiredTime = new DateTime(2022, 1, 2, 23, 0, 0, DateTimeKind.Utc);
        private DateTime endTime = new DateTime(2022, 1, 5, 23, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Returns true between startTime and expiredTime, null between expiredTime and endTime,
        /// and false otherwise. Example: a time after startTime but before expiredTime gives true,
        /// unless the stored first-shown date is today or later.
        /// </summary>
        public bool? CheckShowBlackFri()
        {
            //限制插件版显示
            var info = LanguageSwitchTool.Instance.GetCurrentCultureName();
            // Both the marker de and the current culture name must appear in the tracking source.
            if (!GoogleSubmitManager.trackSource.Contains("de") || !GoogleSubmitManager.trackSource.Contains(info))
            {
                return false;
            }

            //主界面显示时间判断
            var time = RegisterTools.GetInstence().GetHttpWebDate(0);
            if (time == null)
            {
                time = DateTime.UtcNow;
            }
            var dt = time.Value;
            // The stored date is compared with today's local date.
            if (ConfigTool.Instance.GetValveOfRoot<DateTime>(CRootKey.FirstShowMainWindowBlackFriday) >= dt.ToLocalTime().Date)
            {
                return false;
            }

            bool res = false;
            if (dt < this.startTime)
            {
                res = false;
            }
            else if (dt < expiredTime)
            {
                return res = true;
            }
            else if (dt < endTime)
            {
                return null;
            }
            return res;
        }
    }
}
