/*
 * Fetches a Java runtime archive into the application data folder on a background task and unpacks
 * it into a java subfolder, skipping the download when that folder already exists.
 */
using System.IO;
using System.Threading.Tasks;
using calriVio.HttpLib;
using Utilities.AppTool;
using Utilities.ZIP_7z;

namespace Project.Shell.Utilities
{
    public class JavaRuntimeDownload
    {
        public void Download()
        {
            Task.Run(() => {
                var path = Path.Combine(ApplicationTool.GetAPPDATAPath(), "jre.zip");
                if (new DirectoryInfo(Path.Combine(ApplicationTool.GetAPPDATAPath(), "java")).Exists)
                {
                    return;
                }
                string url = "https://download.example/jave-jre-win.zip";
                             // The download result alone decides whether unpacking runs; a failed
                             // download leads to nothing further here.
                             var result = new HttpReqNetClientExtend().DownLoadData(url, path, 3600000, "", "");
                if(result)
                {
                    Download_progressCompleted(true, true, path);
                }                
            });
        }

        /// <summary>
        /// Only the filepath and downloadSuccess arguments are read.
        /// </summary>
        private void Download_progressCompleted(bool checkedWebFileSuccess, bool downloadSuccess, string filepath)
        {
            if (string.IsNullOrEmpty(filepath))
                return;

            if (downloadSuccess)
            {
                ZIP_7z zip_7Z = new ZIP_7z();
                var unlzresult = zip_7Z.DeCompress(filepath, Path.Combine(ApplicationTool.GetAPPDATAPath(), "java"), 1);
                // A failed unpack deletes the archive; after a successful unpack the archive stays
                // in place.
                if (!unlzresult)
                {
                    new FileInfo(filepath).Delete();
                    return;
                }                
            }
            else
            {
                new FileInfo(filepath).Delete();
            }
        }
    }
}
