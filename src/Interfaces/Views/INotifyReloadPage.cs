namespace GarsaTec.Interfaces.Views
{
    /// <summary>
    /// Reload page interface
    /// </summary>
    public interface INotifyReloadPage
    {
        /// <summary>
        /// Reload the given page 
        /// </summary>
        void ReloadPage();
    }
}
