namespace GarsaTec.Interfaces.Views
{
    /// <summary>
    /// The MoreFreeTools view interface
    /// </summary>
    public interface IMoreFreeToolsView : INotifyReloadPage
    {
        /// <summary>
        /// Gets and sets the values to makevisible of the control 
        /// </summary>
        bool MakeVisible { get; set; }
    }
}
