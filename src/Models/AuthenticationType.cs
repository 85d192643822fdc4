/*
 * Two authentication modes that Connect receives alongside the host name.
 */
namespace GarsaTec.Models
{
    public enum AuthenticationType
    {
        Windows,
        SQLServer
    }
}
