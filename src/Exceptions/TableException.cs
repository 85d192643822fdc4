using System;

namespace GarsaTec.Exceptions
{
    /// <summary>
    /// Raised when reading tables and their indexes fails
    /// </summary>
    public class TableException : LoggedException
    {
        public TableException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
