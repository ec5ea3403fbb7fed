namespace Core.AndroidSupport.Model
{
    /// <summary>
    /// The phone's answer to making the helper app the default messaging app.
    /// </summary>
    public class HttpSetDefaultSMSAppTrack
    {
        public bool setDefaultSMSApp { get; set; }
    }
}
