/*
 * Wraps a failed database hash generation; the caller supplies the message id and parameters, and
 * the category is fixed.
 */
namespace GarviVo.Exceptions
{
    public class HashGenerationException : BaseSymeVexLibException
    {
        public HashGenerationException(string msgID, params string[] msgParas)
            : base(msgID,msgParas)
        {
            this.Category = "zenteVan database hash generation failed";
        }
    }
}
