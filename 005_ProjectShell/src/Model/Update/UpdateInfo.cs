/*
 * Carries the result of an update check back to callers, together with the per-language release
 * log entries read from the server config.
 */
using System;
using System.Collections.Generic;
using Project.Shell.Utilities.UpdateConfig;

namespace Project.Shell.Model.Update
{
    public class UpdateInfo
    {
        public UpdateStatueEnum UpdateState { get; set; }
        /// <summary>
        /// Set by AutoUpdate.QuerySoftwareUpate to the opposite of its skip decision.
        /// </summary>
        public bool IsHasUpdate { get; set; }

        public bool IsMustUpdate { get; set; }
        public string Notes { get; set; }

        /// <summary>
        ///     DroidKit适配
        /// </summary>
        public Version AppVersion { get; set; }
        public string ReleaseTime { get; set; }
        public string ProductName { get; set; }
        public string MinTime { get; set; }
        /// <summary>
        /// Set true when the local release value is below the server's minimum, and then the update
        /// is never skipped.
        /// </summary>
        public bool MustUpdate { get; set; }
        /// <summary>
        /// Filled from the text list of the update config, one entry per language.
        /// </summary>
        public List<ReleaseLog> ReleaseLogList { get; set; }
        public bool IsTimeLimit { get; set; }
        public int LimitDays { get; set; }
        public int LimitItems { get; set; }
        public string ZipMD5 { get; set; }
    }

    public class ReleaseLog
    {
        public List<string> Details { get; set; }
        public string Language { get; set; }
        public string Url { get; set; }
    }
}
