/*
 * Describes one media file on disk: the constructor takes a path and refuses to create the object
 * unless the path is non-empty and File.Exists finds it. Every other property, from duration and
 * bitrates to codec names, frame size, frame rate and aspect-ratio strings, starts at its default
 * and is filled in only by callers through the public setters. InfoGathered starts false and
 * nothing in this class sets it to true.
 */
using System;
using System.IO;

namespace GarviVo.Converter.MediaEntity
{
    /// <summary>
    /// 媒体文件
    /// </summary>
    public class MediaFile
    {
        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="path"></param>
        public MediaFile(string path)
        {
            // The path has to be stored before Initialize runs, because Initialize validates
            // through the Path property; reversing the two calls would always throw the "not set
            // or empty" exception.
            _path = path;

            Initialize();
        }
        #endregion

        #region Initialize
        /// <summary>
        /// Initialize
        /// </summary>
        private void Initialize()
        {
            // The field already defaults to false, so every new object reports InfoGathered as
            // false until a caller sets it.
            _infoGathered = false;

            // Both null and "" fail here; a path made only of spaces passes this check and is left
            // to File.Exists.
            if (string.IsNullOrEmpty(Path))
            {
                // Both failures throw plain System.Exception, so callers can tell them apart only
                // by message, not by type.
                throw new Exception("Media file Path not set or empty.");
            }

            // File.Exists also returns false for a directory, a malformed path or a file the
            // process cannot access, and all of these surface as this same message. The check runs
            // once: the file can disappear later without this object noticing.
            if (!File.Exists(Path))
            {
                throw new Exception("The Media file " + Path + " does not exist.");
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// String fields start as "" rather than null, so reading RawInfo, RawAudioFormat, SAR, DAR
        /// and the others before they are filled yields an empty string; numbers start at 0,
        /// Duration at TimeSpan.Zero and the enums at their zero value.
        /// </summary>
        private MediaTypeEnum _mediaType;
        private string _path;
        private TimeSpan _duration;
        private double _bitRate;
        private double _videoBitRate;
        private string _videoRatation = "";
        private double _audioBitRate;
        private string _rawAudioFormat = "";
        private MediaFormatEnum _audioFormat;
        private string _rawVideoFormat = "";
        private MediaFormatEnum _videoFormat;
        private int _height;
        private int _width;
        private double _frameRate;
        private long _totalFrames;
        private string _rawInfo = "";
        private long _samplingRate;
        private string _sar = "";
        private string _dar = "";
        private bool _infoGathered;
        private double _convertStart;
        private double _convertLength;
        private string _imagePath = "";
        private long _fileLength;
        private string _videoResolution = "";
        private int _gifQualityType;

        /// <summary>
        /// MediaType
        /// </summary>
        public MediaTypeEnum MediaType
        {
            get { return _mediaType; }
            set { _mediaType = value; }
        }

        /// <summary>
        /// Path
        /// </summary>
        public String Path
        {
            get { return _path; }
            // Assigning Path does not run Initialize again, so a new value is checked neither for
            // emptiness nor for existence, and it may even be null.
            set { _path = value; }
        }

        /// <summary>
        /// Duration
        /// </summary>
        public TimeSpan Duration
        {
            get { return _duration; }
            set { _duration = value; }
        }

        /// <summary>
        /// BitRate
        /// </summary>
        public double BitRate
        {
            get { return _bitRate; }
            set { _bitRate = value; }
        }

        /// <summary>
        /// VideoBitRate
        /// </summary>
        public double VideoBitRate
        {
            get { return _videoBitRate; }
            set { _videoBitRate = value; }
        }
        /// <summary>
        /// VideoRatation
        /// </summary>
        public String VideoRatation
        {
            get { return _videoRatation; }
            set { _videoRatation = value; }
        }
        /// <summary>
        /// AudioBitRate
        /// </summary>
        public double AudioBitRate
        {
            get { return _audioBitRate; }
            set { _audioBitRate = value; }
        }

        /// <summary>
        /// RawAudioFormat
        /// </summary>
        public String RawAudioFormat
        {
            get { return _rawAudioFormat; }
            set { _rawAudioFormat = value; }
        }

        /// <summary>
        /// AudioFormat
        /// </summary>
        public MediaFormatEnum AudioFormat
        {
            get { return _audioFormat; }
            set { _audioFormat = value; }
        }

        /// <summary>
        /// RawVideoFormat
        /// </summary>
        public String RawVideoFormat
        {
            get { return _rawVideoFormat; }
            set { _rawVideoFormat = value; }
        }

        /// <summary>
        /// VideoFormat
        /// </summary>
        public MediaFormatEnum VideoFormat
        {
            get { return _videoFormat; }
            set { _videoFormat = value; }
        }

        /// <summary>
        /// Height
        /// </summary>
        public int Height
        {
            get { return _height; }
            set { _height = value; }
        }

        /// <summary>
        /// Width
        /// </summary>
        public int Width
        {
            get { return _width; }
            set { _width = value; }
        }

        /// <summary>
        /// FrameRate
        /// </summary>
        public double FrameRate
        {
            get { return _frameRate; }
            set { _frameRate = value; }
        }

        /// <summary>
        /// TotalFrames
        /// </summary>
        public long TotalFrames
        {
            get { return _totalFrames; }
            set { _totalFrames = value; }
        }

        /// <summary>
        /// RawInfo
        /// </summary>
        public String RawInfo
        {
            get { return _rawInfo; }
            set { _rawInfo = value; }
        }

        /// <summary>
        /// SamplingRate
        /// </summary>
        public long SamplingRate
        {
            get { return _samplingRate; }
            set { _samplingRate = value; }
        }

        /// <summary>
        /// SAR
        /// </summary>
        public string SAR
        {
            get { return _sar; }
            set { _sar = value; }
        }

        /// <summary>
        /// DAR
        /// </summary>
        public string DAR
        {
            get { return _dar; }
            set { _dar = value; }
        }

        /// <summary>
        /// InfoGathered
        /// </summary>
        public bool InfoGathered
        {
            // Only this public setter changes the flag after construction, so its meaning depends
            // entirely on the code that assigns it.
            get { return _infoGathered; }
            set { _infoGathered = value; }
        }

        /// <summary>
        /// ConvertStart
        /// </summary>
        public double ConvertStart
        {
            get { return _convertStart; }
            set { _convertStart = value; }
        }

        /// <summary>
        /// ConvertLength
        /// </summary>
        public double ConvertLength
        {
            get { return _convertLength; }
            set { _convertLength = value; }
        }

        /// <summary>
        /// ImagePath
        /// </summary>
        public string ImagePath
        {
            get { return _imagePath; }
            set { _imagePath = value; }
        }

        /// <summary>
        /// FileLength
        /// </summary>
        public long FileLength
        {
            get { return _fileLength; }
            set { _fileLength = value; }
        }

        /// <summary>
        /// VideoResolution
        /// </summary>
        public string VideoResolution
        {
            get { return _videoResolution; }
            set { _videoResolution = value; }
        }

        /// <summary>
        /// GifQualityType
        /// </summary>
        public int GifQualityType
        {
            get { return _gifQualityType; }
            set { _gifQualityType = value; }
        }
        #endregion
    }
}
