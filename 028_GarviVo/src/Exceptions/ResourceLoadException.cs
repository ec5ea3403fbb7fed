/*
 * Reports a resource load failure; its category text is identical to the one used by
 * iTunesNotSupport.
 */
namespace GarviVo.Exceptions
{
    public class ResourceLoadException : BaseSymeVexLibException
    {
        public ResourceLoadException(string msgID, params string[] msgParas)
            : base(msgID, msgParas)
        {
            this.Category = "Not support itunes version";
        }

    }
}
