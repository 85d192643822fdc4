namespace GarsaTec.Interfaces.Views
{
    /// <summary>
    /// The LevelUp view interface
    /// </summary>
    public interface ILevelUpView: INotifyReloadPage
    {
        /// <summary>
        /// Gets and sets the values to makevisible of the control 
        /// </summary>
        bool MakeVisible { get; set; }
    }
}
