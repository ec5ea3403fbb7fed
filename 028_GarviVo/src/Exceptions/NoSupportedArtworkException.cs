/*
 * Raised when album art could not be added; it takes only a message id, with no format parameters.
 */
namespace GarviVo.Exceptions
{
    public class NoSupportedArtworkException : BaseSymeVexLibException
    {
        public NoSupportedArtworkException(string msgId)
            : base(msgId)
        {
            this.Category = "Album art could not be added";
        }
    }
}
