namespace Utilities.AppTool
{
    /// <summary>
    /// The kind of transfer a result is recorded for.
    /// </summary>
    public enum TransmissionType
    {
        iOSContact,
        iOSCallLog,
        Calendar,
        Export,
        EXPORT,
        Request,
        Category,
        Files,
        PhoneToPhone,
        DeviceToDevice,
        CategoryExport,
        Import,
        WhatsAppAttachmentToDevice,
        PhoneToComputer,
        WhatsAppToDevice,
        File
    }
}
