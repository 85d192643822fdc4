namespace GarsaTec.Interfaces.Views
{
    /// <summary>
    /// The connect to server window
    /// </summary>
    public interface IConnectToServer
    {
        /// <summary>
        /// Show the connecttoserver window
        /// </summary>
        void ShowWindow();

        /// <summary>
        /// Hide the connecttoserver window
        /// </summary>
        void HideWindow();

        /// <summary>
        /// Close the connecttoserver window
        /// </summary>
        void CloseWindow();
    }
}
