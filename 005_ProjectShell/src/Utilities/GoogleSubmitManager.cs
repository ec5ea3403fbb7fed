/*
 * Sets the tracking source and URL source at startup, reading saved settings first and letting a
 * track.txt file beside the executable override them. The first line must start with t: and the
 * second with v:; when either value differs from the saved one, both are taken and saved back to
 * the settings if both are non-empty. Afterwards empty values fall back to defaults and the URL
 * source is handed to URLManager, so AnalysisStartupArguments must run before code that reads
 * these fields.
 */
using System;
using System.IO;
using System.Diagnostics;
using Project.Shell.Properties;
using Module.Base.Utilities;

namespace Project.Shell.Utilities
{
    public static class GoogleSubmitManager
    {
        public static string trackSource;

        public static string urlArgument = "calrivio";

        /// <summary>
        /// True only when both values are non-empty.
        /// </summary>
        public static bool IsCustomTrack
        {
            get
            {
                if (!string.IsNullOrEmpty(trackSource) && !string.IsNullOrEmpty(urlArgument))
                {
                    return true;
                }
                return false;
            }
        }

        public static void AnalysisStartupArguments()
        {
            try
            {
                trackSource = Settings.Default.TrackSource;
                urlArgument = Settings.Default.TrackUrlSourcce;

                string appPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "track.txt");
                if (File.Exists(appPath))
                {
                    using (StreamReader sr = new StreamReader(appPath))
                    {
                        string line = sr.ReadLine();
                        if (!String.IsNullOrEmpty(line))
                        {
                            line = line.Replace("\r", "").Replace("\n", "");
                            if(line.StartsWith("t:"))
                            {
                                // Replace removes every t: in the line, not just the prefix; for
                                // example t:abc gives abc.
                                string ts_new = line.Replace("t:", "");
                                line = sr.ReadLine();
                                if (!String.IsNullOrEmpty(line))
                                {
                                    line = line.Replace("\r", "").Replace("\n", "");
                                    if (line.StartsWith("v:"))
                                    {
                                        string us_new = line.Replace("v:", "");
                                        // Values are taken even when they are not saved, so they
                                        // still apply to this run.
                                        if (ts_new != trackSource || us_new != urlArgument)
                                        {
                                            trackSource = ts_new;
                                            urlArgument = us_new;
                                            if(CheckTrackSource())
                                            {
                                                Settings.Default.TrackSource = trackSource;
                                                Settings.Default.TrackUrlSourcce = urlArgument;
                                                Settings.Default.Save();
                                            }
                                        }
                                    }
                                }
                            }

                        }
                    }
                }
                Trace.TraceInformation(trackSource + "-----" + urlArgument);
            }
            catch (Exception e)
            {
                Trace.TraceInformation("Read Track Config Failed, Message: " + e.Message);
            }
            if (string.IsNullOrEmpty(urlArgument))
            {
                urlArgument = "calrivio";
            }
            if (string.IsNullOrEmpty(trackSource))
            {
                trackSource = "Official";
            }
            // URLManager receives the final value, after the defaults are filled in.
            URLManager.Instance.URL_Source = urlArgument;
        }

        private static bool CheckTrackSource()
        {
            bool res = false;
            if (!string.IsNullOrEmpty(trackSource) && !string.IsNullOrEmpty(urlArgument))
            {
                res = true;
            }
            return res;
        }
    }
}
