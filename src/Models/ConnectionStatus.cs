using System;

namespace GarsaTec.Models
{
    /// <summary>
    /// Enum to  display the status of the server 
    /// </summary>
    public enum ConnectionStatus
    {
        /// <summary>
        /// Values follow the connection steps: Connectiong is 0, Connected 1, Failed 2.
        /// </summary>
        Connectiong,
        Connected,
        Failed
    }
}
