using System.Collections.ObjectModel;
using System.Windows.Input;

namespace GarsaTec.Interfaces.ViewModels
{
    /// <summary>
    /// This interface declares the properties applicable to a ConnectToServer View.
    /// </summary>
    public interface IConnectToServerViewModel
    {
        /// <summary>
        /// Gets the the host name collection
        /// </summary>
        ObservableCollection<string> HostNames { get; }

        /// <summary>
        /// Gets the the host authentication types collection
        /// </summary>
        System.Collections.Generic.List<string> AuthenticationTypes { get; }

        /// <summary>
        /// Gets and sets the the selected authentication type
        /// </summary>
        string AuthenticationTypeSelected { get; set; }

        /// <summary>
        /// Gets and sets the the host name selected from the list of host names
        /// </summary>
        string HostNameSelected { get; set; }

        /// <summary>
        /// Gets and sets the the host name entered
        /// </summary>
        string EnteredHostName { get; set; }

        /// <summary>
        /// Gets and sets the the flag that indicates if remember username and password
        /// </summary>
        bool IsRemember { get; set; }

        /// <summary>
        /// Gets and sets the the username to login the host
        /// </summary>
        string UserName { get; set; }

        /// <summary>
        /// Gets and sets the the password to login the host
        /// </summary>
        string Password { get; set; }

        /// <summary>
        /// Gets and sets the the content which populate controls in View
        /// </summary>
        string InitialText { get; set; }

        /// <summary>
        /// Cancel command to support UI connect cancel button
        /// </summary>
        ICommand CancelCommand { get; }

        /// <summary>
        /// Connect command to support UI connect button
        /// </summary>
        ICommand ConnectCommand { get; }

        /// <summary>
        /// Method to support auto reconnect option
        /// </summary>
        void ReConnect();
    }
}
