namespace GarsaTec.Models
{
    /// <summary>
    /// Chosen per message in IMelretroMessageBox.ShowWindow; values run 0 to 2.
    /// </summary>
    public enum MelretroMessageBoxIcon
    {
        Info,
        Warning,
        Error
    }
}
