using System.Threading;

namespace Module.FeedBack.Models
{
    /// <summary>
    /// One upload: the file to send (none for a feedback without attachment) and the token that
    /// cancels it.
    /// </summary>
    public class FBUploadModel
    {
        public FBUploadModel(string filePath, CancellationTokenSource cancellation)
        {
            FilePath = filePath;
            Cancellation = cancellation;
        }

        public string FilePath { get; }

        public CancellationTokenSource Cancellation { get; }
    }
}
