/*
 * Carries one file's name, path, byte length, and display strings for its size and last edit time;
 * every value is stored and returned unchanged, with no checks.
 */
namespace GarviVo.Entity
{
    public class FileInfoEntity
    {
        //文件名称
        public string FileName
        {
            get { return this._fileName; }
            set { this._fileName = value; }
        }

        //文件地址
        public string FilePath
        {
            get { return this._filePath; }
            set { this._filePath = value; }
        }

        //文件字节大小
        private long _byteLenth=new long();
         /// <summary>
         /// ByteLenth starts at zero, since new long() is 0, and it is kept apart from the FileSize
         /// string, so nothing here keeps the two in step.
         /// </summary>
         public long ByteLenth
        {
            get { return this._byteLenth; }
            set { this._byteLenth = value; }
        }

        //文件大小
         public string FileSize
         {
             get { return this._fileSize; }
             set { this._fileSize = value; }
         }

        //文件最后编辑时间
         public string LastEditedTime
         {
             get { return this._astEditedTime; }
             set { this._astEditedTime = value; }
         }
        //文件名称
        private string _fileName = "";

        //文件地址
        private string _filePath = "";

        //文件大小
        private string _fileSize = "";

        //文件最后编辑时间
        private string _astEditedTime = "";

        public FileInfoEntity()
        {
            
        }
    }
}
