/*
 * Holds one backup file-list entry: the raw MBFileRecord, values that ManifestTool copies from it,
 * and file details that ManifestTool.GetBackUpFileInfo fills in.
 */
using Core.MobileBackup.Model;

namespace GarviVo.Parsers.Backup.Decryption
{
    public class ManifestDataModel
    {
        string _filekey = "";//Files的Key

        /// <summary>
        /// Last '/'-separated segment of the path; stays empty when the content file is missing.
        /// </summary>
        string _fileName = "";

        string _filePath = "";
        string _fileBackUpPath = "";//备份路径

        /// <summary>
        /// True only when the content file exists directly under the backup folder, named by its
        /// key.
        /// </summary>
        bool _isFileExist = false;

        long _fileSize = 0;

        string _data = "";

        /// <summary>
        /// Unlike the other strings, this starts as null rather than empty until a caller assigns a
        /// domain.
        /// </summary>
        string _fileDomain ;

        /// <summary>
        /// Set by ManifestTool to a creation time formatted yyyy-MM-dd HH:mm:ss.
        /// </summary>
        string _editTime = "";

        string _decryptionPath = "";

        MBFileRecord _mbFileRecord;
        bool _isFile = false;//备份中的文件并不一定为文件，可能为目录

        string _displayFilePath = "";
        string _displayFileName = "";
        public ManifestDataModel(){}
        /// <summary>
        /// Only stores the record; ManifestTool copies key, path, domain and data into the other
        /// properties itself.
        /// </summary>
        public ManifestDataModel(MBFileRecord record) { this.MbFileRecord = record; }

        public string Filekey { get { return _filekey; } set { _filekey = value; } }
        public string FileName { get { return _fileName; } set { _fileName = value; } }
        public string FilePath { get { return _filePath; } set { _filePath = value; } }
        public string FileBackUpPath { get { return _fileBackUpPath; } set { _fileBackUpPath = value; } }
        public bool IsFileExist { get { return _isFileExist; } set { _isFileExist = value; } }
        public long FileSize { get { return _fileSize; } set { _fileSize = value; } }
        public string Data { get { return _data; } set { _data = value; } }
        public string FileDomain { get { return _fileDomain; } set { _fileDomain = value; } }
        public string EditTime { get { return _editTime; } set { _editTime = value; } }
        public string DecryptionPath { get { return _decryptionPath; } set { _decryptionPath = value; } }

        public MBFileRecord MbFileRecord { get { return _mbFileRecord; } set { _mbFileRecord = value; } }
        public bool IsFile { get { return _isFile; } set { _isFile = value; } }

        public string DisplayFilePath { get { return _displayFilePath; } set { _displayFilePath = value; } }
        public string DisplayFileName { get { return _displayFileName; } set { _displayFileName = value; } }
    }
}
