using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Core.AndroidSupport.Model;
using Core.AndroidSupport.Utility;
using Newtonsoft.Json;

namespace Core.AndroidSupport.Communicate.Document
{
    /// <summary>
    /// The phone's document files (documents, books, archives, package files): deleting them by
    /// path through the helper app's file service; the app answers "0000" for done.
    /// </summary>
    public class HttpDocument : BaseHttpCommunicate
    {
        public HttpDocument(string requestIP)
            : base(requestIP)
        {
        }

        /// <summary>
        /// Deletes the files (a List&lt;HttpDocumentModel&gt;, by filePath); the phone's answer.
        /// </summary>
        public override string Delete(object deleteObject)
        {
            var paths = (deleteObject as List<HttpDocumentModel>)?.Select(p => p.filePath).Where(p => !string.IsNullOrEmpty(p)).ToList();
            if (paths == null || paths.Count == 0)
            {
                return "";
            }
            try
            {
                string url = string.Format(AdHttpRequestURLManager.getInstance().requestFilesDeleteURL, _requestIP);
                return RequestHttpData(url, 60000, RequsetType.POST.ToString(), JsonConvert.SerializeObject(paths), true).Trim();
            }
            catch (Exception ex)
            {
                Trace.TraceWarning("delete documents failed: " + ex.Message);
                return "";
            }
        }
    }
}
