/*
 * Declares a file export service: Export puts the given file models into a folder and returns a
 * bool, ProgressValueEvent reports progress, and SkipThread skips work.
 */
using Project.Events;
using Service.Export.Model;
using System.Collections.Generic;

namespace Service.Export.Interface
{
    public interface IFileExportService
    {
        event TransferProgressEvent.TransferProgressValueHandle ProgressValueEvent;

        void SkipThread();

        /// <summary>
        /// 文件传输
        /// </summary>
        /// <param name="fileDatas">文件数据</param>
        /// <param name="saveDir">保存目录</param>
        bool Export(List<EFileModel> fileDatas, string saveDir);
    }
}
