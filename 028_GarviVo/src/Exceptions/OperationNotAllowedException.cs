/*
 * Reports a disallowed operation; a call with only a message id binds to the first overload, while
 * any further arguments go to the params overload.
 */
namespace GarviVo.Exceptions
{
    public class OperationNotAllowedException : BaseSymeVexLibException
    {
        public OperationNotAllowedException(string msgId)
            : base(msgId)
        {
            this.Category = "Operation not allowed";
        }

        public OperationNotAllowedException(string msgId,params string[] msgParas)
            : base(msgId,msgParas)
        {
            this.Category = "Operation not allowed";
        }
    }
}
