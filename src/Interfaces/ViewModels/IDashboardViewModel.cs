using System.Windows.Input;
using GarsaTec.Models;

namespace GarsaTec.Interfaces.ViewModels
{
    /// <summary>
    /// Process information delegate
    /// </summary>
    public delegate void ProcessInformer();

    /// <summary>
    /// The Dashboard view interface 
    /// </summary>
    public interface IDashboardViewModel
    {
        /// <summary>
        /// Gets the connect to server command
        /// </summary>
        ICommand LaunchConnectToServerCommand { get; }

        /// <summary>
        /// Gets the refresh click command
        /// </summary>
        ICommand RefreshCommand { get; }

        /// <summary>
        /// Gets the request to navigate command
        /// </summary>
        ICommand RequestToNavigate { get; }

        /// <summary>
        /// Gets and sets the the server connection status
        /// </summary>
        string ServerConnectionStatus { get; set; }

        /// <summary>
        /// Event that notifies the begin of a process
        /// </summary>
        event ProcessInformer OnBeginProcess;

        /// <summary>
        /// Event that notifies the end of a process
        /// </summary>
        event ProcessInformer OnEndProcess;
   
        /// <summary>
        /// Gets and sets the the button content to connect
        /// </summary>
        string ConnectContent { get; set; }

        /// <summary>
        /// Gets and sets the the total memory optimized objects in server
        /// </summary>
        string TotalMemoryOptimizedObjects { get; set; }

        /// <summary>
        /// Gets and sets the the database memory optimized selected
        /// </summary>
        Database MemoryOptimizedDatabaseSelected { get; set; }

          /// <summary>
        /// Gets and sets the table selected
        /// </summary>
        Table TableSelected { get; set; }
                
    }
}
