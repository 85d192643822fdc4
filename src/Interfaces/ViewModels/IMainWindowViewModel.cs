using System.Windows.Input;
using GarsaTec.Models;

namespace GarsaTec.Interfaces.ViewModels
{
    /// <summary>
    /// This interface would declare the properties for MainWindow
    /// </summary>
    public interface IMainWindowViewModel
    {
        /// <summary>
        /// Gets and sets the the flag that indicates if showing a notification at LevelUp Button
        /// </summary>
        bool LevelUpNotification { get; set; }

        /// <summary>
        /// Gets and sets the the flag that indicates if showing a notification at Resources Button
        /// </summary>
        bool ResourcesNotification { get; set; }

        /// <summary>
        /// Gets and sets the the flag that indicates if showing a notification at MoreFreeTools Button
        /// </summary>
        bool MoreFreeToolsNotification { get; set; }

        /// <summary>
        /// Gets the DashBoard command
        /// </summary>
        ICommand DashBoardCommand { get; }

        /// <summary>
        /// Gets the LevelUp command
        /// </summary>
        ICommand LevelUpCommand { get; }

        /// <summary>
        /// Gets the Resources command
        /// </summary>
        ICommand ResourcesCommand { get; }

        /// <summary>
        /// Gets the MoreFreeTools command
        /// </summary>
        ICommand MoreFreeToolsCommand { get; }

        /// <summary>
        /// Gets and sets the the image path of max button depending on the status of the window
        /// </summary>
        string MaxButtonImagePath{ get; set; }

        /// <summary>
        /// Gets the Minimize command
        /// </summary>
        ICommand MinimizeCommand { get; }

        /// <summary>
        /// Gets the Maximize command
        /// </summary>
        ICommand MaximizeCommand { get; }

        /// <summary>
        /// Gets the Exit command
        /// </summary>
        ICommand ExitCommand { get; }
    }
}
