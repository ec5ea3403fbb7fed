using Google.Protobuf.WellKnownTypes;

namespace Service.Android.Model.Clean
{
    /// <summary>
    /// 定义结构体，表示文件路径和存放大小
    /// </summary>
    public class CacheModel
    {
        /// <summary>
        /// Per the FileType note, "1" marks a large file and "2" a junk file, stored as text.
        /// </summary>
        public string Path { get; set; }
        public long Size { get; set; }

        /// <summary>
        /// 用于记录是大文件1  还是垃圾文件2
        /// </summary>
        public string FileType { get; set; }
    }
}
