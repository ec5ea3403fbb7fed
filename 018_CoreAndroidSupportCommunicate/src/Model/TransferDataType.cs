namespace Core.AndroidSupport.Model
{
    /// <summary>
    /// The data kind of an item that failed to import.
    /// </summary>
    public enum TransferDataType
    {
        CALENDAR
    }
}
