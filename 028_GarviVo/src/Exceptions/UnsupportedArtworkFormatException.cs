/*
 * Reports an artwork format that is not supported, with a caller-given message id and format
 * parameters.
 */
namespace GarviVo.Exceptions
{
    public class UnsupportedArtworkFormatException : BaseSymeVexLibException
    {
        public UnsupportedArtworkFormatException(string msgId,params string[] msgParas)
            : base(msgId, msgParas)
        {
            this.Category = "Unsupported Artwork format.";
        }
    }
}
