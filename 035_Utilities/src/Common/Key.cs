namespace Utilities.Common
{
    /// <summary>
    /// Values of the tracking labels the modules report (the name is the value).
    /// </summary>
    public static class Key
    {
        public const string Check = "Check";
        public const string Device = "Device";
        public const string Done = "Done";
        public const string EGB = "EGB";
        public const string EGS = "EGS";
        public const string EGW = "EGW";
        public const string ES = "ES";
        public const string Failure = "Failure";
        public const string Partial_Success = "Partial_Success";
        public const string PC = "PC";
        public const string Stop = "Stop";
        public const string Successfully = "Successfully";
        public const string Try = "Try";
    }
}
