using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Core.AndroidSupport.Communicate;
using Core.AndroidSupport.Communicate.Restore;
using Core.AndroidSupport.Utility;
using Newtonsoft.Json;

namespace Service.Android.Device
{
    /// <summary>
    /// The phone's storage as its helper app shows it: the files of a folder (an IMBDevice message
    /// with files), deleting, renaming, new folders, uploads into a folder and the media scan.
    /// Paths are the phone's (/storage/emulated/0/...); the app answers "0000" for done.
    /// </summary>
    public class HttpFiles : BaseHttpCommunicate
    {
        public HttpFiles(string requestIP)
            : base(requestIP)
        {
        }

        /// <summary>
        /// The files and folders in the folder at path.
        /// </summary>
        public IMBDevice Query(string path)
        {
            try
            {
                string url = string.Format(AdHttpRequestURLManager.getInstance().requestFilesListURL, _requestIP);
                return IMBDevice.Parser.ParseFrom(RequestHttpByteData(url, 60000, RequsetType.POST.ToString(), JsonConvert.SerializeObject(new { path })));
            }
            catch (Exception ex)
            {
                Trace.TraceWarning("query files of <" + path + "> failed: " + ex.Message);
                return new IMBDevice();
            }
        }

        /// <summary>
        /// Deletes the files or folders (a List&lt;string&gt; of paths); the phone's answer.
        /// </summary>
        public override string Delete(object deleteObject)
        {
            var paths = deleteObject as List<string>;
            if (paths == null || paths.Count == 0)
            {
                return "";
            }
            return Send(AdHttpRequestURLManager.getInstance().requestFilesDeleteURL, paths);
        }

        public string RenameFileOrFolder(string path, string newPath)
        {
            return Send(AdHttpRequestURLManager.getInstance().requestFilesRenameURL, new { path, newPath });
        }

        /// <summary>
        /// Makes the folder name in parentPath; the new folder, or null when the phone did not.
        /// </summary>
        public IMBFiles CreateFolder(string parentPath, string name)
        {
            string path = parentPath.TrimEnd('/') + "/" + name;
            if (Send(AdHttpRequestURLManager.getInstance().requestFilesCreateFolderURL, new { path }) != "0000")
            {
                return null;
            }
            return new IMBFiles { FName = name, FPath = path, FParentName = parentPath, FFormat = 0 };
        }

        /// <summary>
        /// Uploads the local file (a path, or a List&lt;string&gt; of them) into the phone's folder
        /// importDirPath; "0000" when every file arrived.
        /// </summary>
        public override string ImportDocument(object importObject, string importDirPath)
        {
            var files = importObject is string file ? new List<string> { file } : (importObject as List<string> ?? new List<string>());
            var restore = new HttpRestore(_requestIP, true);
            int success = files.Count(p => restore.UploadFile("", p, importDirPath.TrimEnd('/') + "/" + Path.GetFileName(p)));
            TransferSuccessCount += success;
            return files.Count > 0 && success == files.Count ? "0000" : "";
        }

        /// <summary>
        /// Asks the phone to scan the folder, so that the media files in it show in its galleries.
        /// </summary>
        public bool RefreshMedia(string path)
        {
            return Send(AdHttpRequestURLManager.getInstance().requestMediaScanURL, new { path }) == "0000";
        }

        private string Send(string urlFormat, object data)
        {
            try
            {
                return RequestHttpData(string.Format(urlFormat, _requestIP), 60000, RequsetType.POST.ToString(), JsonConvert.SerializeObject(data), true).Trim();
            }
            catch (Exception ex)
            {
                Trace.TraceWarning("request <" + urlFormat + "> failed: " + ex.Message);
                return "";
            }
        }
    }
}
