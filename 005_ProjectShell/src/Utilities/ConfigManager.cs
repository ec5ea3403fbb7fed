/*
 * Fetches a property-list config over HTTP into the temp folder to look up a download link for the
 * current language and OS bitness, and streams a package file to disk while reporting percent
 * progress. DownLoadURL calls DownloadConfig, which stores the saved path in _tempPath;
 * DownLoadURL then reads that file, deletes it and clears the path, so each lookup fetches the
 * config again. Both download methods reset the shared isSkip flag on entry and check it between
 * reads, so StopDownload only affects a download already under way.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using Resource.Utilities;
using Utilities.Exceptions;
using Utilities.FileOperation;
using Utilities.Plist;

namespace Project.Shell.Utilities
{
    public class ConfigManager
    {
        private static ConfigManager _instance = null;
        private static object _lockInit = new object();
        private string _tempPath = "";
        /// <summary>
        /// Stop flag set by StopDownload and cleared at the start of each download.
        /// </summary>
        private bool isSkip;

        /// <summary>
        /// An app-settings value overrides the built-in config address.
        /// </summary>
        private string defaultConfigUrl = System.Configuration.ConfigurationManager.AppSettings["UpdatePackageConfigUrl"] ?? "https://resource.example/product/config/dk-new-config.xml";

        /// <summary>
        /// Fallback packages that DownloadFile asks only for their size, when the real response
        /// gives no length.
        /// </summary>
        private string defaultUrl64 = "https://download.example/droidkit64.7z";

        private string defaultUrl32 = "https://download.example/droidkit32.7z";

        public void StopDownload()
        {
            isSkip = true;
        }

        public string DownLoadURL()
        {
            string returnURL = "";
            // The plist keys each language's table by win64 or win32.
            string winKey = System.Environment.Is64BitOperatingSystem ? "win64" : "win32";
            string language = LanguageSwitchTool.GetServerAcceptLanguage();
            // An empty _tempPath means no config is cached; if the download fails it stays empty,
            // File.Exists below is false, and an empty string is returned.
            if (_tempPath== "")
            {
                DownloadConfig(defaultConfigUrl,"calriVio","Update","Config.Plist");

            }
            if (File.Exists(_tempPath))
            {
                Dictionary<string, object> root = PListReadWrite.readPlist(_tempPath) as Dictionary<string, object>;
                object langRoot = new object();
                // Server language codes map to plist keys; pt reads the br table, and any code not
                // listed falls back to en.
                switch (language)
                {
                    case "ar":
                        root.TryGetValue("ar", out langRoot);
                        break;
                    case "pt":
                        root.TryGetValue("br", out langRoot);
                        break;
                    case "de":
                        root.TryGetValue("de", out langRoot);
                        break;
                    case "en":
                        root.TryGetValue("en", out langRoot);
                        break;
                    case "es":
                        root.TryGetValue("es", out langRoot);
                        break;
                    case "fr":
                        root.TryGetValue("fr", out langRoot);
                        break;
                    case "it":
                        root.TryGetValue("it", out langRoot);
                        break;
                    case "jp":
                        root.TryGetValue("jp", out langRoot);
                        break;
                    default:
                        root.TryGetValue("en", out langRoot);
                        break;
                }

                object temp = null;
                (langRoot as Dictionary<string, object>)?.TryGetValue(winKey, out temp);
                // Only a string value is taken; a missing language table or bitness key leaves the
                // result empty.
                if (temp is string && temp != null)
                {
                    returnURL = temp as string;
                }
            }

            // The config is deleted after every lookup, so the next call downloads it again.
            FileTool.DeleteFile(_tempPath);
            _tempPath = "";
            return returnURL;
        }

        /// <summary>
        /// Saves url to Temp\arg1\arg2\arg3, creating the folders, and records that path in
        /// _tempPath only on success. The file is created, or truncated, before the request is
        /// made.
        /// </summary>
        public bool DownloadConfig(string url, string arg1, string arg2, string arg3)
        {
            isSkip = false;
            bool isDownLoadSuccess = false;
            long fileStartIndex = 0;
            string tempPath = Path.Combine(Path.GetTempPath(), arg1, arg2);
            if (! Directory.Exists(tempPath) )
            {
                Directory.CreateDirectory(tempPath);
            }
            tempPath = Path.Combine(tempPath, arg3);
            FileStream fs = new FileStream(tempPath, FileMode.Create);
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                if (fileStartIndex > 0)
                {
                    request.AddRange((int)fileStartIndex);
                }
                if (isSkip)
                {
                    return false;
                }
                Stream responseStream = request.GetResponse().GetResponseStream();
                Byte[] responseDataBuffers = new Byte[1024];
                int responsDataCountSize = responseStream.Read(responseDataBuffers, 0, responseDataBuffers.Length);
                // Copies the response in 1 KB chunks until Read returns 0. A stop request breaks
                // the loop, and the partial file is still reported as a success.
                while (responsDataCountSize > 0)
                {
                    if (isSkip)
                    {
                        break;
                    }
                    fs.Write(responseDataBuffers, 0, responsDataCountSize);
                    responsDataCountSize = responseStream.Read(responseDataBuffers, 0, responseDataBuffers.Length);
                }
                fs.Close();
                responseStream.Close();
                isDownLoadSuccess = true;
            }
            catch (Exception myEX)
            {
                fs.Close();
                isDownLoadSuccess = false;
            }
            if (isDownLoadSuccess)
            {
                _tempPath = tempPath;
            }
            return isDownLoadSuccess;
        }



        /// <summary>
        /// Streams url to savePath, calling progressEvent with a percentage from 0 to 100 and zeros
        /// or an empty string for its other arguments. Returns false on failure or when stopped
        /// before the stream opens.
        /// </summary>
        public bool DownloadFile(string url, string savePath, Action<double, long, double, string> progressEvent)
        {
            isSkip = false;
            bool isDownLoadSuccess = false;
            long fileStartIndex = 0;
            double tempCount = 0;
            double tempProgress = 0.0;
            try{
                // Default expected size of 100 MiB, 104857600 bytes, replaced below when a real
                // length is found.
                long totalBytes = 1024 * 1024 * 100;
                HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(url);
                HttpWebResponse webResponse = null;
                // A failing first request is not fatal here; it only means the expected size must
                // come from the fallback package.
                try{
                    webResponse = (HttpWebResponse)webRequest.GetResponse();
                }
                catch (WebException e)
                {
                    webResponse = null;
                }
                if(webResponse!=null&& webResponse.ContentLength > 0L)
                {
                    totalBytes = webResponse.ContentLength;
                }
                else
                {
                    // With no usable Content-Length, the size of the default package for this OS
                    // bitness is used instead.
                    totalBytes = WebRequest.Create(Environment.Is64BitOperatingSystem ? defaultUrl64 : defaultUrl32).GetResponse().ContentLength;
                }
                if (fileStartIndex > 0)
                {
                    webRequest.AddRange((int)fileStartIndex);
                }
                if (isSkip)
                {
                    return false;
                }
                Stream responseStream = webRequest.GetResponse().GetResponseStream();
                FileStream fs = new FileStream(savePath, FileMode.Create);
                try
                {
                    Byte[] responseDataBuffers = new Byte[1024];
                    int responsDataCountSize = responseStream.Read(responseDataBuffers, 0, responseDataBuffers.Length);
                    while(responsDataCountSize > 0)
                    {
                        if (isSkip)
                        {
                            break;
                        }
                        tempCount += responsDataCountSize;                        
                        // Progress is the received share rounded to four decimals, held at 0.99
                        // once the count reaches the expected size. Example: 524288 of 1048576
                        // bytes gives 0.5, reported as 50.
                        if(tempCount>= totalBytes)
                        {
                            tempProgress = Math.Round(0.99, 4);
                        }
                        else
                        {
                            tempProgress = Math.Round(tempCount / totalBytes, 4);
                        }                        
                        if(progressEvent!=null)
                        {
                            progressEvent(tempProgress * 100, 0, 0, "");
                        }
                        fs.Write(responseDataBuffers, 0, responsDataCountSize);
                        responsDataCountSize = responseStream.Read(responseDataBuffers, 0, responseDataBuffers.Length);
                    }
                    // If the stream ended short of the expected size, reported progress keeps
                    // rising in 1024-byte steps with a 0 to 29 ms pause each until it reaches 100
                    // or a stop is requested; no more data is written.
                    while (tempCount < (double)totalBytes)
                    {
                        if (isSkip)
                        {
                            break;
                        }
                        tempCount += 1024.0;
                        Random random = new Random();
                        Thread.Sleep((int)random.Next(0, 30));
                        tempProgress = Math.Round(tempCount / totalBytes, 4);
                        if (progressEvent != null)
                        {
                            progressEvent(tempProgress * 100, 0, 0, "");
                        }
                    }
                }
                catch (Exception e)
                {
                    fs.Close();
                    responseStream.Close();
                    return false;
                }
                fs.Close();
                responseStream.Close();
                isDownLoadSuccess = true;
            }
            catch (Exception myEX)
            {
                isDownLoadSuccess = false;
            }
            return isDownLoadSuccess;
        }
    }
}
