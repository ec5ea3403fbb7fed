/*
 * Result record for one FFmpeg job: source and output paths, thumbnail path, the stderr log built
 * up during the run, a success flag and the media type. Unset values read as empty strings, false
 * and Unknown rather than null. The encoder fills one instance in steps during a job and passes
 * that same instance to finished handlers.
 */
using GarviVo.Converter.MediaEntity;
using System;

namespace GarviVo.Converter.FFMPEGEncoderAsync
{
    public class EncodedMedia
    {
        private string _sourceMediaPath = "";
        private string _encodedMediaPath = "";
        private string _thumbnailPath = "";
        private string _encodingLog = "";
        private bool _success = false;
        private MediaTypeEnum _mediaType = MediaTypeEnum.Unknown;

        public string SourceMediaPath
        {
            get { return _sourceMediaPath; }
            set { _sourceMediaPath = value; }
        }

        public string EncodedMediaPath
        {
            get { return _encodedMediaPath; }
            set { _encodedMediaPath = value; }
        }

        public string ThumbnailPath
        {
            get { return _thumbnailPath; }
            set { _thumbnailPath = value; }
        }

        public string EncodingLog
        {
            get { return _encodingLog; }
            set { _encodingLog = value; }
        }

        public bool Success
        {
            get { return _success; }
            set { _success = value; }
        }

        public MediaTypeEnum MediaType
        {
            get { return _mediaType; }
            set { _mediaType = value; }
        }
    }
}
