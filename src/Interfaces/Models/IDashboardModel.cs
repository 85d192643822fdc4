using System.Collections.ObjectModel;
using GarsaTec.Models;

namespace GarsaTec.Interfaces.Models
{
    /// <summary>
    /// The model interface to support GarsaTec functionality
    /// </summary>
    public interface IDashboardModel
    {
        /// <summary>
        /// Populates the databases on server
        /// </summary>
        /// <param name="hostInfo">Host details</param>
        /// <returns>Database collection</returns>
        ObservableCollection<Database> PopulateDatabases(ConnectionInfo hostInfo);

        /// <summary>
        /// Calculates the total memory consumption for the database and all its tables
        /// </summary>
        /// <param name="hostInfo">Host details</param>
        /// <param name="dbInstance">Database instance</param>
        /// <returns>Total memory consumption</returns>
        string CalculateTotalMemoryConsumption(ConnectionInfo hostInfo, Database dbInstance);

        /// <summary>
        /// Calculates the the database tables memory consumption information
        /// </summary>
        /// <param name="hostInfo">Host details</param>
        /// <param name="dbInstance">Database instance</param>
        /// <returns>Collection of table memory consumption information</returns>
        ObservableCollection<Table> CalculateTableMemoryConsumption(ConnectionInfo hostInfo, Database dbInstance);

        /// <summary>
        /// Calculates the table hash index statistics for hash indexes in the tables
        /// </summary>
        /// <param name="hostInfo">Host details</param>
        /// <param name="dbInstance">Database instance</param>
        /// <param name="tableInstance">Table instance</param>
        /// <returns>Collection of table hash index satistics</returns>
        ObservableCollection<TableHashIndex> CalculateTableIndexHashStatistics(ConnectionInfo hostInfo, Database dbInstance, Table tableInstance);

        /// <summary>
        /// Calculates the table index statistics for indexes in the tables
        /// </summary>
        /// <param name="hostInfo">Host details</param>
        /// <param name="dbInstance">Database instance</param>
        /// <param name="tableInstance">Table instance</param>
        /// <returns>Collection of table index statistics</returns>
        ObservableCollection<TableIndex> CalculateTableIndexStatistics(ConnectionInfo hostInfo, Database dbInstance, Table tableInstance);

        /// <summary>
        /// Calculates the database memory optimization values for overview tab in UI
        /// </summary>
        /// <param name="hostInfo">Host details</param>
        /// <param name="dbInstance">Database instance</param>
        /// <returns>Memory consumption values</returns>
        DatabaseMemoryOptimized CalculateDatabaseMemoryOptimization(ConnectionInfo hostInfo, Database dbInstance);

        /// <summary>
        /// Calculates the server memory usage for overview tab in UI
        /// </summary>
        /// <param name="hostInfo">Host details</param>
        /// <param name="dbInstance">Database instance</param>
        /// <param name="databaseMemoryOptimized">In memory database optimization</param>
        /// <returns>Server memory usage details</returns>
        ServerMemoryUsage CalculateServerMemoryUsage(ConnectionInfo hostInfo, Database dbInstance, DatabaseMemoryOptimized databaseMemoryOptimized);
    }
}
