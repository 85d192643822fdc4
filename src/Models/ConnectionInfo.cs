using System.Security;

namespace GarsaTec.Models
{
    /// <summary>
    /// Poco Class to represent the login of a connected server. Password stays null when the
    /// login was made without one.
    /// </summary>
    public class ConnectionInfo
    {
        public string ServerName { get; set; }
        public string UserName { get; set; }
        public SecureString Password { get; set; }
        public AuthenticationType AuthType { get; set; }
    }
}
