/*
 * Downloads a URL to a local file with HttpWebRequest, reporting progress through progressEvent
 * and copy errors through downloadErrorEvent. DownloadFile takes the expected total from the
 * response's ContentLength and copies the body in 64 KB reads. StopDownload, which can run on
 * another thread, sets the shared isSkip flag that both loops check, and deletes the file named in
 * the latest DownloadFile call. DownloadFile returns true only when the copy and the progress fill
 * finish with no stop and no exception.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;

namespace Core.Samsung.Service
{
    public class SamsungRomDownload
    {
        /// <summary>
        /// Cleared at the start of each DownloadFile and set by StopDownload; volatile so the
        /// downloading thread sees the change.
        /// </summary>
        private volatile bool isSkip = false;
        public event Action<long, long> progressEvent;
        public event Action<string> downloadErrorEvent;

        /// <summary>
        /// Target of the most recent DownloadFile call, kept so StopDownload can delete the partial
        /// file.
        /// </summary>
        private FileInfo file;
        /// <summary>
        /// 终止下载
        /// </summary>
        public void StopDownload()
        {
            isSkip = true;
            if (file != null && File.Exists(file.FullName))
            {
                // Deletion failures, for example while the stream still holds the file open, are
                // swallowed.
                try
                {
                    File.Delete(file.FullName);
                }
                catch
                {
                    // ignored
                }
            }
        }

        public bool DownloadFile(string url, string savePath)
        {
            isSkip = false;
            bool result = false;
            long lEndPos = 0;
            file = new FileInfo(savePath);

            try
            {
                // Fallback total of 100 MB for progress when the server reports no positive
                // ContentLength.
                long fileSize = 1024 * 1024 * 100;
                HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(url);
                HttpWebResponse response = null;
                try
                {
                    response = (HttpWebResponse)webRequest.GetResponse();
                }
                catch (WebException exc)
                {
                    System.Diagnostics.Trace.TraceError("HttpWebResponse error:" + exc.Message);
                    response = null;
                    return false;
                }

                if (response != null && response.ContentLength > 0)
                {
                    fileSize = response.ContentLength;
                }

                // A stop requested during the request returns before the output file is created or
                // truncated.
                if (isSkip)
                {
                    return false;
                }

                FileStream outStreamZ = new FileStream(savePath, FileMode.Create);
                Stream outStream = webRequest.GetResponse().GetResponseStream();

                try
                {
                    byte[] buffer = new byte[1 << 16]; //64kb
                    int count = outStream.Read(buffer, 0, buffer.Length);

                    while (count > 0)
                    {
                        if (isSkip)
                        {
                            break;
                        }
                        lEndPos += count;
                        // Keeps reported progress at 99% until the stream ends; with fileSize 1000
                        // and 1010 bytes read, 990 is reported.
                        if (lEndPos >= fileSize)
                        {
                            lEndPos = (long)(fileSize * 0.99);
                        }

                        progressEvent?.Invoke(lEndPos, fileSize);
                        outStreamZ.Write(buffer, 0, count);
                        count = outStream.Read(buffer, 0, buffer.Length);
                    }

                    // After the stream ends, progress rises in 8 KB steps with random pauses of up
                    // to 30 ms until it reaches fileSize, so the final reported value can exceed
                    // fileSize.
                    while (lEndPos < fileSize)
                    {
                        if (isSkip)
                        {
                            break;
                        }
                        lEndPos = lEndPos + 1024 * 8;

                        Thread.Sleep(new Random().Next(0, 30));
                        progressEvent?.Invoke(lEndPos, fileSize);
                    }
                }
                catch (Exception ex)
                {
                    outStreamZ.Close();
                    outStream.Close();
                    downloadErrorEvent?.Invoke(ex.Message);
                    System.Diagnostics.Trace.TraceError("Download SamRom error:" + ex.Message);
                    return false;
                }

                outStreamZ.Close();
                outStream.Close();

                // A stop during either loop breaks out of it, so the call returns false.
                result = !isSkip;
            }
            catch (Exception)
            {
                // Failures outside the copy, such as opening the output file, return false without
                // raising downloadErrorEvent.
                result = false;
            }
            return result;
        }
        
    }
}
