namespace calriVio.Service.WhatsApp.Restore
{
    /// <summary>
    /// The steps of a WhatsApp restore to an Android phone over USB, as its progress reports them.
    /// </summary>
    public enum WhatsAppRestoreStep
    {
        CheckWhatsAppVersion,
        CopyDatabaseToTarget,
        CopyAttachmentToTmpFolder,
        PackToTar,
        PackAttachmentToTar,
        TarToAndroidBackup,
        RemovePackageList,
        RestoreAndroidBackup,
        PushAttachmentToAndroid,
        UnTarWhatsAppTar,
        UnTarWhatsAppAttachmentFormSdcard,
    }
}
