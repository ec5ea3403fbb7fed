namespace Core.AndroidSupport.Model
{
    /// <summary>
    /// One text field of a phone record; dataid is the phone's row id (0 for a new one).
    /// </summary>
    public class HttpStringValues
    {
        public long dataid { get; set; }

        public string value { get; set; }

        public bool isdelete { get; set; }
    }
}
