namespace Core.AndroidSupport.Model
{
    /// <summary>
    /// Where a contact that failed to import came from.
    /// </summary>
    public enum EnumContactType
    {
        AndroidContact
    }
}
