namespace SqliteDAO.Interface
{
    /// <summary>
    /// The kind of data a backup database holds.
    /// </summary>
    public enum DBTypeEnum
    {
        Photo,
        CallHistory,
        Message
    }
}
