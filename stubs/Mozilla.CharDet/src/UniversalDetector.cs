// Stands in for Mozilla.CharDet's UniversalDetector: the members Service.Export calls, handing the
// detection on to the served Ude.NetStandard (Ude.CharsetDetector).
namespace Mozilla.CharDet
{
    public class UniversalDetector
    {
        private readonly Ude.CharsetDetector _detector = new Ude.CharsetDetector();

        /// <summary>
        /// The charset found once DataEnd has run; null when nothing was recognised.
        /// </summary>
        public string DetectedCharsetName { get; private set; }

        public void HandleData(byte[] buffer)
        {
            _detector.Feed(buffer, 0, buffer.Length);
        }

        public void DataEnd()
        {
            _detector.DataEnd();
            DetectedCharsetName = _detector.Charset;
        }
    }
}
