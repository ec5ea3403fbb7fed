namespace Project.DB.WhatsApp.Model
{
    /// <summary>
    /// Marks of a message. The same mark is named A01/HasAttachment1 and A02/HasAttachment2 in
    /// different files.
    /// </summary>
    [System.Flags]
    public enum Flags
    {
        None = 0,
        A01 = 1,
        HasAttachment1 = A01,
        A02 = 2,
        HasAttachment2 = A02,
    }
}
