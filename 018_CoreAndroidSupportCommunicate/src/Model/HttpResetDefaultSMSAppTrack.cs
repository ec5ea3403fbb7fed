namespace Core.AndroidSupport.Model
{
    /// <summary>
    /// The phone's answer to giving the default messaging app back to the system app.
    /// </summary>
    public class HttpResetDefaultSMSAppTrack
    {
        public bool resetDefaultSMSApp { get; set; }
    }
}
