using System;
using GarsaTec.Helper;
using TracerX;

namespace GarsaTec.Exceptions
{
    /// <summary>
    /// Base of the project's exceptions. Each one logs its message and inner exception when it is
    /// built, so building one without throwing it is enough to log an error.
    /// </summary>
    public abstract class LoggedException : Exception
    {
        protected LoggedException(string message, Exception innerException) : base(message, innerException)
        {
            Logger log = MelretroAppContainer.ResolveInstance(typeof(Logger)) as Logger;
            if (log != null)
            {
                log.Error(message, innerException);
            }
        }
    }
}
