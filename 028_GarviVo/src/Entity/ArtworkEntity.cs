/*
 * Holds an artwork's format type and file path as plain settable strings; both start as empty
 * strings rather than null, and the class has no other logic.
 */
namespace GarviVo.Entity
{
    public class ArtworkEntity
    {
        //图片类型
        public string FormatType
        {
            get { return this._formatType; }
            set { this._formatType = value; }
        }

        //文件地址
        public string FilePath
        {
            get { return this._filePath; }
            set { this._filePath = value; }
        }
        //图片类型
        private string _formatType = "";

        //文件地址
        private string _filePath = "";

        public ArtworkEntity()
        {
            
        }
    }
}
