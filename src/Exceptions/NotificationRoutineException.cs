using System;

namespace GarsaTec.Exceptions
{
    /// <summary>
    /// Raised when checking the web pages for new content fails
    /// </summary>
    public class NotificationRoutineException : LoggedException
    {
        public NotificationRoutineException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
