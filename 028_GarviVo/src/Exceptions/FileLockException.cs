/*
 * Signals a file that could not be locked, with message id Ex_FileLock.
 */
namespace GarviVo.Exceptions
{
    public class FileLockException : BaseSymeVexLibException
    {
        public FileLockException()
            : base("Ex_FileLock")
        {
            this.Category = "File could not be locked";
        }
    }
}
