using System;
using System.Diagnostics;

namespace Utilities.TWeb
{
    /// <summary>
    /// Opens web pages in the user's browser.
    /// </summary>
    public static class WebTool
    {
        /// <summary>
        /// Opens url in the default browser; false (and traced) when it is empty or can't be
        /// opened.
        /// </summary>
        public static bool OpenWebPage(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
            {
                return false;
            }
            try
            {
                Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
                return true;
            }
            catch (Exception ex)
            {
                Trace.TraceError("open web page {0} failed: {1}", url, ex.Message);
                return false;
            }
        }
    }
}
