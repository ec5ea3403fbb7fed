using System.Collections.Generic;

namespace Service.Export.Model
{
    /// <summary>
    /// 导出单文件模型
    /// </summary>
    public class EFileModel : EModelBase
    {
        /// <summary>
        /// DownloadUrls is get-only, so callers add alternate addresses to this list rather than
        /// replacing it; it starts empty, never null.
        /// </summary>
        public EFileModel()
        {
            DownloadUrls = new List<string>();
        }

        /// <summary>
        /// 导出的文件名
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// 需要下载的文件地址
        /// 仅仅在需要从外网下载文件的时候有效
        /// </summary>
        public string DownloadUrl { get; set; }
        /// <summary>
        /// 附件已经解析出来的文件
        /// </summary>
        public string PhonePath { get; set; }

        /// <summary>
        /// 保存路径
        /// </summary>
        public string SavePath { get; set; }

        /// <summary>
        /// 设备文件路径
        /// 当有多个备用地址时使用
        /// </summary>
        public List<string> DownloadUrls { get; }
    }
}
