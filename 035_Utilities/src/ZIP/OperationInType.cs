namespace Utilities.ZIP
{
    /// <summary>
    /// What the target of a pack operation is.
    /// </summary>
    public enum OperationInType
    {
        Folder
    }
}
