/*
 * Raised when a playlist's sort order value is not recognized; the id and parameters pass straight
 * to the base.
 */
namespace GarviVo.Exceptions
{
    public class UnknownSortOrderException : BaseSymeVexLibException
    {
        public UnknownSortOrderException(string msgId, params string[] msgParas)
            : base(msgId,msgParas)
        {
            this.Category = "The playlist's Sort Order value is not supported";
        }
    }
}
