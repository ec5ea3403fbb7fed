namespace DB.AndroidDataBase.Model.InfomationModel
{
    /// <summary>
    /// The kind of a call in an Android call log (its "type" column).
    /// </summary>
    public enum CallingFlags
    {
        UNKNOWN = 0,
        INCOMING = 1,
        OUTGOING = 2,
        MISSED = 3,
        REJECTED = 5,
        BLOCKED = 6
    }
}
