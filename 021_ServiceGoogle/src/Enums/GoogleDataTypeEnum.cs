namespace Service.Google.Enums
{
    /// <summary>
    /// The kinds of Google account data GetGoogleData reads.
    /// </summary>
    public enum GoogleDataTypeEnum
    {
        none,
        Message,
        Call,
        WiFi,
        Contacts,
        Calender,
        Phone,
        PhoneVedio,
        Album
    }
}
