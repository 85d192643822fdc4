using GarsaTec.Models;

namespace GarsaTec.Interfaces.Views
{
    /// <summary>
    /// The Melretro MessageBox view interface
    /// </summary>
    public interface IMelretroMessageBox
    {
        /// <summary>
        /// Show the message box window
        /// </summary>
        /// <param name="message">Message to display</param>
        /// <param name="icon">Icon to display</param>
        void ShowWindow(string message, MelretroMessageBoxIcon icon);

        /// <summary>
        /// Hide the message box window
        /// </summary>
        void HideWindow();

        /// <summary>
        /// Wrap up and close the message box window
        /// </summary>
        void CloseWindow();
    }
}
