/*
 * Holds one voice mail record with no logic of its own: the sender and callback number, timing
 * values, status text, and the name, path and size of its file.
 */
using System;

namespace GarviVo.Parsers.Information.Model
{
    public class VoiceMail
    {
        /// <summary>
        /// Numeric fields start at 0 and are stored exactly as given, with no unit conversion here.
        /// </summary>
        private double _date;
        private double _duration;
        private double _expiration;
        private double _trashedDate;

        /// <summary>
        /// String fields start as empty strings, so a record whose reader never sets them returns
        /// "" rather than null.
        /// </summary>
        private string _sender = "";
        private string _callbackNum = "";
        private string _token = "";
        private string _flags = "";
        private string _remoteUid = "";
        private string _fileName = "";
        private string _filePath = "";
        private long _fileSize;

        public string Sender
        {
            get { return _sender; }
            set { _sender = value; }
        }

        public double Date
        {
            get { return _date; }
            set { _date = value; }
        }

        public double Duration
        {
            get { return _duration; }
            set { _duration = value; }
        }

        public double Expiration
        {
            get { return _expiration; }
            set { _expiration = value; }
        }

        public double TrashedDate
        {
            get { return _trashedDate; }
            set { _trashedDate = value; }
        }

        public string CallbackNum
        {
            get { return _callbackNum; }
            set { _callbackNum = value; }
        }

        public string Token
        {
            get { return _token; }
            set { _token = value; }
        }

        public string Flags
        {
            get { return _flags; }
            set { _flags = value; }
        }

        public string RemoteUid
        {
            get { return _remoteUid; }
            set { _remoteUid = value; }
        }

        public long FileSize
        {
            get { return _fileSize; }
            set { _fileSize = value; }
        }

        public string FileName
        {
            get { return _fileName; }
            set { _fileName = value; }
        }

        public string FilePath
        {
            get { return _filePath; }
            set { _filePath = value; }
        }

    }
}
