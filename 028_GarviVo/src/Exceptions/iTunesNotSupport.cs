/*
 * Reports an unsupported version; the id and parameters go to the base, and the category is fixed.
 */
namespace GarviVo.Exceptions
{
    public class iTunesNotSupport : BaseSymeVexLibException
    {
        public iTunesNotSupport(string msgID, params string[] msgParas)
            : base(msgID, msgParas)
        {
            this.Category = "Not support itunes version";
        }
    }
}
