namespace Utilities.FileOperation
{
    /// <summary>
    /// What happened to a watched file.
    /// </summary>
    public enum WatchChangeType
    {
        Changed,
        Created,
        Deleted,
        Renamed
    }
}
