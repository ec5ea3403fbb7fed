namespace Core.AndroidSupport.Model.RequestModel
{
    /// <summary>
    /// Asks for count records from position start.
    /// </summary>
    public class HttpPageRequestTrack
    {
        public int start { get; set; }

        public int count { get; set; }
    }
}
