namespace Module.Extract.Enums
{
    /// <summary>
    /// The data types chosen from a Google backup (GoogleParameter.SelectTypeList); CallLog's value
    /// is also the permission check type the phone is asked for.
    /// </summary>
    public enum DataType
    {
        CallLog,
        WhatsApp
    }
}
