/*
 * Reports an invalid value; it takes only a message id, so MsgParas is an empty array.
 */
namespace GarviVo.Exceptions
{
    public class InvalidValueException : BaseSymeVexLibException
    {
        public InvalidValueException(string msgId)
            : base(msgId)
        {
            this.Category = "Invalid Value Specified";
        }
    }
}
