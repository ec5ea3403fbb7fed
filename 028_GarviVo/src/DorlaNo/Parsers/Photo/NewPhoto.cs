/*
 * Holds the data for one photo or video record as a mutable object whose properties are filled in
 * one by one by the code that reads it. Nearly every property is a plain pass-through to its
 * backing field. Only FileName and KindSubtype do extra work, and each one changes another
 * property (IsVideo and AlbumType). So the order in which these are set, relative to those other
 * properties, decides the final values. Nothing else links related fields, such as the name,
 * extension and date variants.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;

namespace DorlaNo.Parsers.Photo
{
    public class NewPhoto
    {
        private bool _isSelected = false;
        private int _key;
        private int _albumKey;
        private AlbumTypeEnum _albumType;
        private string _albumTitle;
        /// <summary>
        /// CreateTime, CreateDateTime and CreateDate are stored separately, and none is derived
        /// from another in this class, so a caller that sets one must also set any of the others it
        /// needs.
        /// </summary>
        private string _createTime = "";
        /// <summary>
        /// Defaults to the moment the object is constructed, so an unset value looks like a real
        /// time rather than an empty marker.
        /// </summary>
        private DateTime _createDateTime = DateTime.Now;
        private string _directory;
        private decimal _createDate;
        private double _playTime;
        /// <summary>
        /// Some string fields start as empty strings (extension, the no-extension names,
        /// CreateTime, ThumFilePath), while others such as file name, directory and paths start as
        /// null, so callers reading them must allow for both.
        /// </summary>
        private string _fileExtension = "";
        private string _fileName;
        private string _fileNameNoExtension = "";
        private bool _fileExist = false;
        private string _orFileNameNoExtension = "";
        private string _reFileNameNoExtension = "";
        private PhotoTypeEnum _photoType;
        private bool _isVideo = false;
        private bool _isICloudPhoto = false;
        private int _kindSubtype;
        private Guid _uuid;
        private byte[] _imageBytes;
        private string _thumbnailImageDirectory;//实际缩略图所在硬盘目录
        private string _cloudImageDirectory;//iCloud缩略图数据所在硬盘目录
        private string _filePath;
        private long _originalWidth;
        private long _originalHeigth;
        private long _fileSize;
        private int _cloudLocalState;
        /// <summary>
        /// Null until assigned, unlike the album's photo list, so it must be null-checked before
        /// use.
        /// </summary>
        private List<string> _cloudLocalPaths;
        private string _thumFilePath="";

        /// <summary>
        /// 是否已选择
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set { _isSelected = value; }
        }
        /// <summary>
        /// 照片主键
        /// </summary>
        public int Key
        {
            get { return _key; }
            set { _key = value; }
        }
        /// <summary>
        /// 相册主键
        /// </summary>
        public int AlbumKey
        {
            get { return _albumKey; }
            set { _albumKey = value; }
        }
        /// <summary>
        /// ZGENERICASSET表中ZAVALANCHEUUID字段
        /// </summary>
        public string ZAVALANCHEUUID { get; set; }
        /// <summary>
        /// 照片所在相册分类
        /// </summary>
        public AlbumTypeEnum AlbumType
        {
            get { return _albumType; }
            set { _albumType = value; }
        }
        /// <summary>
        /// 照片所在相册名称
        /// </summary>
        public string AlbumTitle
        {
            get { return _albumTitle; }
            set { _albumTitle = value; }
        }
        /// <summary>
        /// 照片拍摄时间
        /// </summary>
        public string CreateTime
        {
            get { return _createTime; }
            set { _createTime = value; }
        }
        /// <summary>
        /// 照片拍摄时间(格式化)
        /// </summary>
        public DateTime CreateDateTime
        {
            get { return _createDateTime; }
            set { _createDateTime = value; }
        }
        /// <summary>
        /// 文件所在目录
        /// </summary>
        public string Directory
        {
            get { return _directory; }
            set { _directory = value; }
        }
        /// <summary>
        /// 必需要有此原始值
        /// </summary>
        public decimal CreateDate
        {
            get { return _createDate; }
            set { _createDate = value; }
        }
        /// <summary>
        /// 播放时长
        /// </summary>
        public double PlayTime
        {
            get { return _playTime; }
            set { _playTime = value; }
        }
        /// <summary>
        /// 照片文件名(包含后缀)
        /// </summary>
        public string FileName
        {
            get { return _fileName; }
            set
            {
                _fileName = value;
                // The name is lowercased before the check, so "IMG_1.MOV" and "img_1.mov" both
                // match while "clip.mp4" does not; a null or empty name leaves IsVideo untouched.
                if (!string.IsNullOrEmpty(_fileName) && _fileName.ToLower().EndsWith(".mov"))
                {
                    // IsVideo is only ever set to true here and never cleared, so replacing a .mov
                    // name with a photo name keeps the item marked as a video unless IsVideo is
                    // reset explicitly.
                    IsVideo = true;
                }
            }
        }
        /// <summary>
        /// 原始文件名
        /// </summary>
        public string OriginalFileName { get; set; }
        /// <summary>
        /// 文件扩展名
        /// </summary>
        public string FileExtension
        {
            // Not derived from FileName: setting FileName updates neither the extension nor the
            // no-extension name.
            get { return _fileExtension; }
            set { _fileExtension = value; }
        }
        /// <summary>
        /// 文件 是否存在
        /// </summary>
        public bool FileExist
        {
            get { return _fileExist; }
            set { _fileExist = value; }
        }
        /// <summary>
        /// 不带后缀的文件名
        /// </summary>
        public string FileNameNoExtension
        {
            get { return _fileNameNoExtension; }
            set { _fileNameNoExtension = value; }
        }
        /// <summary>
        /// 不带后缀的文件名(原始图)
        /// </summary>
        public string OrFileNameNoExtension
        {
            get { return _orFileNameNoExtension; }
            set { _orFileNameNoExtension = value; }
        }
        /// <summary>
        /// 不带后缀的文件名(编辑图)
        /// </summary>
        public string ReFileNameNoExtension
        {
            get { return _reFileNameNoExtension; }
            set { _reFileNameNoExtension = value; }
        }
        /// <summary>
        /// 文件格式/类型
        /// </summary>
        public PhotoTypeEnum PhotoType
        {
            get { return _photoType; }
            set { _photoType = value; }
        }
        /// <summary>
        /// 是否是视频
        /// </summary>
        public bool IsVideo
        {
            // The public setter lets callers mark non-.mov items as video, or clear the flag that
            // FileName may have set.
            get { return _isVideo; }
            set { _isVideo = value; }
        }
        /// <summary>
        /// 是否是iCloud上的照片,如果是其他类型的windows上没有缩略图可以读取
        /// </summary>
        public bool IsICloudPhoto
        {
            get { return _isICloudPhoto; }
            set { _isICloudPhoto = value; }
        }
        /// <summary>
        /// 照片子类型，1：截图
        /// </summary>
        public int KindSubtype
        {
            get { return _kindSubtype; }
            set
            {
                _kindSubtype = value;
                // Only subtype 1 changes AlbumType; any other value leaves it as it was.
                if (_kindSubtype == 1)
                {//如果是截图，归类到其他类型
                    // This overwrites AlbumType, and any later assignment to AlbumType replaces
                    // Other again, so screenshots end up in Other only if KindSubtype is set after
                    // AlbumType.
                    AlbumType = AlbumTypeEnum.Other;
                }
            }
        }
        /// <summary>
        /// 表ZGENERICASSET中的ZUUID
        /// </summary>
        public Guid Uuid
        {
            get { return _uuid; }
            set { _uuid = value; }
        }
        /// <summary>
        /// 照片blob数据(缩略图)
        /// </summary>
        public byte[] ImageBytes
        {
            get { return _imageBytes; }
            set { _imageBytes = value; }
        }
        /// <summary>
        /// 实际缩略图所在硬盘目录
        /// </summary>
        public string ThumbnailImageDirectory
        {
            get { return _thumbnailImageDirectory; }
            set { _thumbnailImageDirectory = value; }
        }
        /// <summary>
        /// iCloud缩略图数据所在硬盘目录
        /// </summary>
        public string CloudImageDirectory
        {
            get { return _cloudImageDirectory; }
            set { _cloudImageDirectory = value; }
        }
        /// <summary>
        /// 照片源文件|缩略图所在服务器路径
        /// </summary>
        public string FilePath
        {
            get { return _filePath; }
            set { _filePath = value; }
        }
        /// <summary>
        /// 原始图像素宽
        /// </summary>
        public long OriginalWidth
        {
            get { return _originalWidth; }
            set { _originalWidth = value; }
        }
        /// <summary>
        /// 原始图像素高
        /// </summary>
        public long OriginalHeigth
        {
            // The property name is spelled OriginalHeigth, and callers must use it as written.
            get { return _originalHeigth; }
            set { _originalHeigth = value; }
        }
        /// <summary>
        /// 文件大小
        /// </summary>
        public long FileSize
        {
            get { return _fileSize; }
            set { _fileSize = value; }
        }
        /// <summary>
        /// 云端文件本地状态
        /// </summary>
        public int CloudLocalState
        {
            get { return _cloudLocalState; }
            set { _cloudLocalState = value; }
        }
        /// <summary>
        /// 图片相对或绝对目录
        /// </summary>
        public List<string> CloudLocalPaths
        {
            get { return _cloudLocalPaths; }
            set { _cloudLocalPaths = value; }
        }
        /// <summary>
        /// 文件全名 用于拉'图片包'里的文件用
        /// </summary>
        public string ThumFilePath
        {
            get { return _thumFilePath; }
            set { _thumFilePath = value; }
        }
        /// <summary>
        /// 修改图|录像列表 用于拉'图片包'里的文件用
        /// </summary>
        private List<string> _adjustmentsList = null;

        /// <summary>
        /// Like CloudLocalPaths, this starts as null rather than an empty list, so callers must
        /// check it before iterating or adding.
        /// </summary>
        public List<string> AdjustmentsList
        {
            get { return _adjustmentsList; }
            set { _adjustmentsList = value; }
        }
    }
}
