namespace Core.AndroidSupport.Model
{
    /// <summary>
    /// Where a call log entry that failed to import came from.
    /// </summary>
    public enum EnumCallLogType
    {
        AndroidCallLog
    }
}
