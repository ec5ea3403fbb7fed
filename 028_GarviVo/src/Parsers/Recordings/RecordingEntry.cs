namespace GarviVo.Parsers.Recordings
{
    /// <summary>
    /// Provides information about an audio recording file copied from an iOS device.
    /// </summary>
    public class RecordingEntry : BaseDatabaseElement
    {
        /// <summary>
        /// 主键
        /// </summary>
        private int _z_PK;

        /// <summary>
        /// 录音信息对应的pid
        /// </summary>
        private long _pid;

        /// <summary>
        /// 录音名称
        /// </summary>
        private string _Name;

        /// <summary>
        /// 录音時長
        /// </summary>
        private string _Time;

        /// <summary>
        /// 录音时长
        /// </summary>
        private double _timelength;

        /// <summary>
        /// 录音时间
        /// </summary>
        private double _Recorded;

        /// <summary>
        /// 录音文件路徑
        /// </summary>
        private string _Path;

        /// <summary>
        ///录音文件大小
        /// </summary>
        private string _Size;


        /// <summary>
        ///录音文件大小
        /// </summary>
        private long _sizelength;

        /// <summary>
        /// Key value for the recording. Nothing in RecordingFile sets or reads it.
        /// </summary>
        private string _recordingkey;

        /// <summary>
        /// Only the first entry returned by GetRecordingFile gets this set, to the local database
        /// copy the list was read from.
        /// </summary>
        private string _exportPath;


        /// <summary>
        /// 主键
        /// </summary>
        public int Z_PK
        {
            get { return _z_PK; }
            set { _z_PK = value; }
        }

        /// <summary>
        /// 录音信息对应的pid
        /// </summary>
        public long Pid
        {
            get { return _pid; }
            set { _pid = value; }
        }
        /// <summary>
        /// 录音长度
        /// </summary>
        public double Timelength
        {
            get { return _timelength; }
            set { _timelength = value; }
        }


        /// <summary>
        /// 录音大小
        /// </summary>
        public long Sizelength
        {
            get { return _sizelength; }
            set { _sizelength = value; }
        }

        /// <summary>
        /// 从数据库读取的文件记录地址
        /// </summary>
        public string ExportPath
        {
            get { return _exportPath; }
            set { _exportPath = value; }
        }

        /// <summary>
        /// Key值
        /// </summary>
        public string Recordingkey
        {
            get { return _recordingkey; }
            set { _recordingkey = value; }
        }

        /// <summary>
        ///录音文件大小
        /// </summary>
        public string Size
        {
            // Display size text. ReadRecording never fills it; the byte count is kept in
            // Sizelength.
            get { return _Size; }
            set { _Size = value; }
        }
        /// <summary>
        /// 录音文件路徑
        /// </summary>
        public string Path
        {
            // After ReadRecording this is the drive-letter path built by FormatPath, or empty when
            // ZPATH is null or has no slash.
            get { return _Path; }
            set { _Path = value; }
        }
        /// <summary>
        /// 录音时间
        /// </summary>
        public double Recorded
        {
            // Raw ZDATE value, or 0 when null. GetDate treats it as a timestamp counted from 2001
            // and returns an empty string for 0.
            get { return _Recorded; }
            set { _Recorded = value; }
        }
        /// <summary>
        /// 录音時長
        /// </summary>
        public string Time
        {
            // Display duration text. ReadRecording never fills it; the numeric duration is kept in
            // Timelength.
            get { return _Time; }
            set { _Time = value; }
        }
        /// <summary>
        /// 录音名称
        /// </summary>
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
    }
}
