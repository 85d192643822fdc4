using GarsaTec.Models;

namespace GarsaTec.Interfaces.Views
{
    /// <summary>
    /// MaximizeWindow toggles between Maximized and Normal and returns the max-button image path
    /// for the resulting state.
    /// </summary>
    public interface IMainWindowView
    {
        /// <summary>
        /// Shows the selected main tabs
        /// </summary>
        /// <param name="maintab">Selected Tab</param>
        void ShowTab(MainTabs maintab);

        /// <summary>
        /// Shows the window
        /// </summary>
        void ShowWindow();

        /// <summary>
        /// Closes the winodw
        /// </summary>
        void ExitWindow();

        /// <summary>
        /// Minimizes the window
        /// </summary>
        void MinimizeWindow();

        /// <summary>
        /// Maximizes the window
        /// </summary>
        /// <param name="isRestore">Boolean indicating whether restore and existing window</param>
        string MaximizeWindow(bool isRestore);
    }
}
