namespace Core.MobileBackup.Model
{
    /// <summary>
    /// The kind of backup file a Manifest.db Files row is made for; it decides the class index and
    /// protection class that ManifestBase.CreateColumnDataOfDirectory writes.
    /// </summary>
    public enum ColumnDataType
    {
        SMS,
        Note,
        VoiceMail
    }
}
