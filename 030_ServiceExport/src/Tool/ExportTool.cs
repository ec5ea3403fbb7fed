/*
 * Provides a single shared ExportTool, created on first access under a lock, and resolves export
 * folders. GetExportPath combines the configured default path with an optional folder name. It
 * returns "-100" when the disk has less free space than requested; otherwise it passes the path
 * through DirectoryTool.GetAvailablePath and returns that.
 */
using Utilities.Config;
using Utilities.Extensions;
using Utilities.Disk;
using Utilities.FileOperation;

namespace Service.Export.Tool
{
    /// <summary>
    /// 导出的公用类
    /// </summary>
    public class ExportTool
    {
        public static ExportTool Instance
        {
            get
            {
                lock (_lockInit)
                {
                    if (_exportTool == null)
                    {
                        _exportTool = new ExportTool();
                    }
                    return _exportTool;
                }
            }
        }


        /// <summary>
        /// 获取导出路径+数据类型
        /// </summary>
        /// <param name="folderName"> 导出的路径+数据类型文件夹名</param>
        /// <param name="needSize"> 磁盘空间容量(默认-1) </param>
        public string GetExportPath(string folderName = "", long needSize = -1)
        {
            //获取用户选择的默认路径
            var exportPath = ConfigTool.Instance.GetValueOfSecondNode<string>(CRootKey.Export, CSecondNodeKey.ExportDefaultPath);
            //在路径后加文件夹名
            if (!string.IsNullOrEmpty(folderName))
            {
                exportPath = exportPath.Combine(folderName);
            }
            // The disk check runs only for a positive needSize, so the default of -1 skips it.
            if (needSize > 0)
            {
                var availableSpace = DiskTool.GetHardDiskFreeSpace(exportPath);//获取磁盘可用空间
                if (needSize > availableSpace)
                {
                    return "-100";
                }
            }
            //文件夹名加编号
            exportPath = Utilities.FileOperation.DirectoryTool.GetAvailablePath(exportPath, true);

            return exportPath;
        }

        public ExportTool()
        {
        }
        private static ExportTool _exportTool;

        private static object _lockInit = new object();
    }
}
