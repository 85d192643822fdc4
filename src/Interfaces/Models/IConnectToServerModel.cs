/*
 * Declares the connection model contract: listing host names, connecting with or without a user
 * name and password under a chosen authentication type, and events for connecting and for
 * completion.
 */
using GarsaTec.Models;
using System.Collections.Generic;

namespace GarsaTec.Interfaces.Models
{
    public delegate void ConnectionCompleteEventHandler(HostInformation hostInformation);
    public delegate void ConnectEventHandler();

    public interface IConnectToServerModel
    {
        event ConnectEventHandler OnConnecting;
        event ConnectionCompleteEventHandler OnConnectionComplete;

        List<string> PullHostNames();

        bool Connect(string userName, string password, string hostName, AuthenticationType authType);

        bool Connect(string hostName, AuthenticationType authType);
    }
}
