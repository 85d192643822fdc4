using GarsaTec.Models;
using System;
using System.Linq;

namespace GarsaTec.Interfaces.Models
{
    /// <summary>
    /// Delegate to be invoke to notify a new update is avalaible
    /// </summary>
    /// <param name="showNotification">use to set to ON or OFF the notification symbol depending on data being the same or not</param>
    /// <param name="isFirstRun">check if this is the first time the data is pulled from the server</param>
    /// <param name="notifyTo">notify to what tab the symbol should appear</param>
    public delegate void NotifyUpdate(bool showNotification, bool isFirstRun, MainTabs notifyTo);

    /// <summary>
    /// CheckServerDataStatus checks the page for the given key and raises OnUpdateReceived with the
    /// tab whose notification symbol should turn on or off.
    /// </summary>
    public interface INotificationRoutine
    {
        event NotifyUpdate OnUpdateReceived;
        void CheckServerDataStatus(DynamicServerPageKeysEnum key);
    }
}
