namespace Project.DB.WhatsApp.Model
{
    /// <summary>
    /// Marks of a message: its attachments and what kind of line it is shown as. The same mark is
    /// named A01/HasAttachment1 and A02/HasAttachment2 in different files.
    /// </summary>
    [System.Flags]
    public enum Flags
    {
        None = 0,
        A01 = 1,
        HasAttachment1 = A01,
        A02 = 2,
        HasAttachment2 = A02,
        SystemMessage = 4,
        CallInfoMessage = 8,
        NewGroupMemberMessage = 16,
        TextMessageFrom = 32,
        TextMessageTo = 64,
    }
}
