/*
 * Holds the settings for one conversion job: the source path, the probed details as a MediaFile,
 * and the video bitrate and size kept as strings; each property reads or writes its backing field
 * with no checks.
 */
using System;
using System.Xml.XPath;
using System.Security.Cryptography;

namespace GarviVo.Converter.MediaEntity
{
    public class ConverDescrible
    {
        /// <summary>
        /// Stays null until a caller assigns the probed MediaFile.
        /// </summary>
        private MediaFile _mediaFileInfo = null;
        private string _filePath = "";
        private string _vedeoBitrate = "";
        private string _vedeoSize = "";

        public string FilePath
        {
            set { _filePath = value; }
            get { return _filePath; }
        }
        public MediaFile MediaFileInfo
        {
            set { _mediaFileInfo = value; }
            get { return _mediaFileInfo; }
        }
        public string VedeoBitrate
        {
            set { _vedeoBitrate = value; }
            get { return _vedeoBitrate; }
        }
        public string VedeoSize
        {
            set { _vedeoSize = value; }
            get { return _vedeoSize; }
        }
    }
}
