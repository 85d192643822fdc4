/*
 * Exception raised when reading databases fails. Building one logs its message; the one-argument
 * form logs it with no inner exception.
 */
using System;

namespace GarsaTec.Exceptions
{
    /// <summary>
    /// Raised when reading databases fails
    /// </summary>
    public class DatabaseException : LoggedException
    {
        public DatabaseException(string message) : base(message, null)
        {
        }

        public DatabaseException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
