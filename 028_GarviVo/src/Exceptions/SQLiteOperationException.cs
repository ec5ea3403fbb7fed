/*
 * Reports a failed SQLite operation; both overloads set the same category, and a call with a bare
 * message id binds to the first one.
 */
namespace GarviVo.Exceptions
{
    public class SQLiteOperationException : BaseSymeVexLibException
    {
        public SQLiteOperationException(string msgId)
            : base(msgId)
        {
            this.Category = "SQLite operation failed";
        }

        public SQLiteOperationException(string msgId, params string[] msgParas)
            : base(msgId, msgParas)
        {
            this.Category = "SQLite operation failed";
        }
    }
}
