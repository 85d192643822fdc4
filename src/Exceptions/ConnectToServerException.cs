using System;

namespace GarsaTec.Exceptions
{
    /// <summary>
    /// Raised when connecting to a server fails
    /// </summary>
    public class ConnectToServerException : LoggedException
    {
        public ConnectToServerException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
