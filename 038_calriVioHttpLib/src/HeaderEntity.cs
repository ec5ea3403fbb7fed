namespace calriVio.HttpLib
{
    /// <summary>
    /// An HTTP header to send with a request.
    /// </summary>
    public class HeaderEntity
    {
        public HeaderEntity(string key, string value)
        {
            Key = key;
            Value = value;
        }

        public string Key { get; }

        public string Value { get; }
    }
}
