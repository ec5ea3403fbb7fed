/*
 * Reports that the database cannot be opened, passing the caller's id and parameters straight
 * through.
 */
namespace GarviVo.Exceptions
{
    public class ITunesLockException : BaseSymeVexLibException
    {
        public ITunesLockException(string msgId, params string[] msgParas) 
            : base(msgId,msgParas)
        {
            this.Category = "zenteVan cannot be opened";
        }
    }
}
