namespace GarsaTec.Interfaces.Views
{
    /// <summary>
    /// The Resources view interface
    /// </summary>
    public interface IResourcesView : INotifyReloadPage
    {
        /// <summary>
        /// Gets and sets the values to makevisible of the control 
        /// </summary>
        bool MakeVisible { get; set; }
    }
}
