using System;
using System.Diagnostics;
using System.IO;
using System.Net;

namespace Core.Downloader.Business
{
    /// <summary>
    /// Downloads one URL to a file over HTTP, reporting progress as it goes; Stop ends a running
    /// download, which then returns false and leaves no partial file.
    /// </summary>
    public class Downloader
    {
        private volatile bool _stopped;

        public event EventHandler<DownloadingInfoEventArgs> DownloadingCallback;

        /// <summary>
        /// fileSize is the expected size, used for progress when the server names none.
        /// </summary>
        public bool Download(string url, string savePath, long fileSize = 0)
        {
            _stopped = false;
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(url);
                using (var response = (HttpWebResponse)request.GetResponse())
                using (var input = response.GetResponseStream())
                using (var output = new FileStream(savePath, FileMode.Create, FileAccess.Write))
                {
                    var total = response.ContentLength > 0 ? response.ContentLength : fileSize;
                    var buffer = new byte[81920];
                    long written = 0;
                    int read;
                    while (!_stopped && (read = input.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        output.Write(buffer, 0, read);
                        written += read;
                        DownloadingCallback?.Invoke(this, new DownloadingInfoEventArgs(written, total));
                    }
                }
                if (!_stopped)
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                Trace.TraceWarning($"download <{url}> failed: {e.Message}");
            }
            try
            {
                File.Delete(savePath);
            }
            catch (Exception)
            {
            }
            return false;
        }

        public void Stop()
        {
            _stopped = true;
        }
    }
}
