namespace Core.AndroidSupport.Model
{
    /// <summary>
    /// Android runtime permissions the helper app is asked for; the name is what is sent.
    /// </summary>
    public enum HttpPermissionEnum
    {
        READ_EXTERNAL_STORAGE,
        WRITE_EXTERNAL_STORAGE,
        CAMERA,
        READ_CALENDAR,
        WRITE_CALENDAR,
        READ_CALL_LOG,
        WRITE_CALL_LOG,
        READ_CONTACTS,
        WRITE_CONTACTS,
        READ_SMS
    }
}
