using GarsaTec.Models;

namespace GarsaTec.Interfaces.Views
{  
    /// <summary>
    /// Dashboard view interface
    /// </summary>
    public interface IDashboardView 
    {
        /// <summary>
        /// Update the UI with database memory optimization values
        /// </summary>
        /// <param name="databaseMemoryOptimized">Database memory optimization</param>
        void UpdateDatabaseMemoryOptimization(DatabaseMemoryOptimized databaseMemoryOptimized);

        /// <summary>
        /// Update the UI with server memory usage values
        /// </summary>
        /// <param name="serverMemoryUsage">Server memory usage</param>
         void UpdateServerMemoryUsage(ServerMemoryUsage serverMemoryUsage);

        /// <summary>
        /// Gets and sets the values to makevisible of the control 
        /// </summary>
        bool MakeVisible { get; set; }

        /// <summary>
        /// Reset the view for new connection
        /// </summary>
        void ResetAll();
    }
}
