namespace CalrivioConnector
{
    /// <summary>
    /// Stands in for the CalrivioConnector library's book entity: a book file on the device.
    /// </summary>
    public class IBookEntity
    {
        public string Name { get; set; } = "";

        /// <summary>
        /// The book's device path.
        /// </summary>
        public string FullPath { get; set; } = "";

        public long BookSize { get; set; }

        public string IBookType { get; set; } = "";
    }
}
