namespace GarviVo.Converter.MediaInfo
{
    /// <summary>
    /// Stands in for the native MediaInfo library wrapper (MediaInfo.dll), which is not shipped:
    /// the library reports no version, so callers take it as not loaded and read no tags.
    /// </summary>
    public class MediaTypeDll
    {
        public MediaTypes MediaKind
        {
            get { return MediaTypes.General; }
        }

        public string Option(string option)
        {
            return Option(option, "");
        }

        public string Option(string option, string value)
        {
            return "";
        }

        public int Open(string fileName)
        {
            return 0;
        }

        public string Get(StreamKind streamKind, int streamNumber, string parameter)
        {
            return "";
        }

        public void Close()
        {
        }
    }
}
