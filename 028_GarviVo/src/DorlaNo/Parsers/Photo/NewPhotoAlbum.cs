/*
 * Describes one album or folder and owns the list of NewPhoto items that belong to it. Every
 * property is a plain pass-through to its field, with no checks or derived values. The three count
 * properties are stored separately and are not recalculated from PhotoList, so whoever fills the
 * album must keep them in line with the list.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;

namespace DorlaNo.Parsers.Photo
{
    public class NewPhotoAlbum
    {
        /// <summary>
        /// Key and AlbumType are not copied into the NewPhoto items. Each photo carries its own
        /// AlbumKey and AlbumType, and a screenshot subtype can change a photo's AlbumType to Other
        /// independently of this album.
        /// </summary>
        private int _key;
        private string _title;
        private AlbumTypeEnum _albumType;
        private CustomerTypeEnum _customerType;
        private bool _isDeviceAlbum;
        private int _albumKind;
        /// <summary>
        /// Starts as an empty string, like the two burst fields, so an album without a share owner
        /// reads as "" rather than null.
        /// </summary>
        private string _iCloudShareOwner = "";
        /// <summary>
        /// The counts are independent of PhotoList; for an album with 3 photos and 2 videos, the
        /// caller must set PhotoCount to 3, VideoCount to 2 and TotalCount to 5 itself.
        /// </summary>
        private int _totalCount;
        private int _photoCount;
        private int _videoCount;
        private Guid _uuid;
        /// <summary>
        /// Created empty along with the album so photos can be added straight away; the setter
        /// still accepts null, which would make later Add calls throw.
        /// </summary>
        private List<NewPhoto> _photoList = new List<NewPhoto>();
        private string _photoBurstsID = "";
        private string _photoBurstsPath = "";


        /// <summary>
        /// 主键
        /// </summary>
        public int Key
        {
            get { return _key; }
            set { _key = value; }
        }
        /// <summary>
        /// 相册类型枚举
        /// </summary>
        public AlbumTypeEnum AlbumType
        {
            get { return _albumType; }
            set { _albumType = value; }
        }
        /// <summary>
        /// 相册数据类型
        /// </summary>
        public CustomerTypeEnum CustomerType
        {
            get { return _customerType; }
            set { _customerType = value; }
        }
        /// <summary>
        /// 是否是自带相册
        /// </summary>
        public bool IsDeviceAlbum
        {
            get { return _isDeviceAlbum; }
            set { _isDeviceAlbum = value; }
        }
        /// <summary>
        /// 相册名
        /// </summary>
        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }
        /// <summary>
        /// 相册/文件夹 区分
        /// </summary>
        public int AlbumKind
        {
            get { return _albumKind; }
            set { _albumKind = value; }
        }
        /// <summary>
        /// ZOWNERFIRSTNAME
        /// </summary>
        public string iCloudShareOwner
        {
            get { return _iCloudShareOwner; }
            set { _iCloudShareOwner = value; }
        }
        /// <summary>
        /// 照片总量，照片+视频
        /// </summary>
        public int TotalCount
        {
            get { return _totalCount; }
            set { _totalCount = value; }
        }
        /// <summary>
        /// 照片数量（不包含视频）
        /// </summary>
        public int PhotoCount
        {
            get { return _photoCount; }
            set { _photoCount = value; }
        }
        /// <summary>
        /// 视频数量
        /// </summary>
        public int VideoCount
        {
            get { return _videoCount; }
            set { _videoCount = value; }
        }
        /// <summary>
        /// 相册唯一标识
        /// </summary>
        public Guid Uuid
        {
            get { return _uuid; }
            set { _uuid = value; }
        }
        /// <summary>
        /// 相片list
        /// </summary>
        public List<NewPhoto> PhotoList
        {
            get { return _photoList; }
            set { _photoList = value; }
        }
        /// <summary>
        /// ZUUID片包ID 用于拉'图片包'里的文件用
        /// </summary>
        public string PhotoBurstsID
        {
            get { return _photoBurstsID; }
            set { _photoBurstsID = value; }
        }
        /// <summary>
        /// ZDIRECTORY图片包目录 用于拉'图片包'里的文件用
        /// </summary>
        public string PhotoBurstsPath
        {
            get { return _photoBurstsPath; }
            set { _photoBurstsPath = value; }
        }
    }
}
