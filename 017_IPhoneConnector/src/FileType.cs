namespace IPhoneConnector
{
    /// <summary>
    /// Whether a device item is a file or a folder (IPhoneFileInfo.Type). FOLDER is the same
    /// value as Folder, for the callers that name it so.
    /// </summary>
    public enum FileType
    {
        File,
        Folder,
        FOLDER = Folder
    }
}
