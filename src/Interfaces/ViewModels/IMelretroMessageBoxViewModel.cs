using System.Windows.Input;

namespace GarsaTec.Interfaces.ViewModels
{
    /// <summary>
    /// The Melretro MessageBox view model interface
    /// </summary>
    public interface IMelretroMessageBoxViewModel
    {
        /// <summary>
        /// Gets and sets the the message to show
        /// </summary>
        string Message { get; set; }

        /// <summary>
        /// Gets and sets the the path of the icon message
        /// </summary>
        string IconPath { get; set; }

        /// <summary>
        /// Gets the close command
        /// </summary>
        ICommand CloseCommand { get; }
    }
}
