namespace Core.AndroidSupport.Model
{
    /// <summary>
    /// The phone's answer whether the helper app is the default messaging app.
    /// </summary>
    public class HttpDefaultSMSAppTrack
    {
        public bool isDefaultSMSApp { get; set; }
    }
}
