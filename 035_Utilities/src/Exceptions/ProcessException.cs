using System;

namespace Utilities.Exceptions
{
    /// <summary>
    /// A program could not be started or run; the message names the program and why.
    /// </summary>
    public class ProcessException : Exception
    {
        public ProcessException(string message, Exception innerException = null) : base(message, innerException)
        {
        }
    }
}
