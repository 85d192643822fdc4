using GarsaTec.Exceptions;
using GarsaTec.Helper;
using GarsaTec.Interfaces.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using TracerX;

namespace GarsaTec.Models
{
    /// <summary>
    /// Keeps no query results between calls; the only field is the logger, and each method opens,
    /// uses and closes its own SqlConnection within the call.
    /// </summary>
    public class DashboardModel : IDashboardModel
    {
        /// <summary>
        /// Resolved once in the constructor and used only by CalculateTotalMemoryConsumption, whose
        /// catch block writes to the log instead of building an exception object.
        /// </summary>
        private Logger _log;

        public DashboardModel()
        {
            // The container must have something registered for the Logger type before this model
            // is created; the explicit cast throws InvalidCastException if the resolved instance
            // is some other type.
            _log = (Logger)MelretroAppContainer.ResolveInstance(typeof(Logger));
        }

        /// <summary>
        /// Returns one Database per row of the server's database schema, each carrying its name,
        /// state text and memory-optimized flag; an empty collection comes back when the first
        /// connection cannot be opened.
        /// </summary>
        public ObservableCollection<Database> PopulateDatabases(ConnectionInfo hostInfo)
        {
            ObservableCollection<Database> databaseList = new ObservableCollection<Database>();
            // ServerName is used exactly as given here, while the Calculate methods keep only the
            // text before the first space.
            string serverName = hostInfo.ServerName;
            try
            {
                SqlConnectionStringBuilder connection = new SqlConnectionStringBuilder();
                connection.DataSource = serverName;

                // SQL credentials are added only when a user name is present; with an empty or
                // null name the builder carries no UserID or Password at all.
                if (!string.IsNullOrEmpty(hostInfo.UserName))
                {
                    connection.UserID = hostInfo.UserName;
                    connection.Password = hostInfo.Password.ConvertToUnsecureString();
                }

                // When IntegratedSecurity is true, SqlClient connects with the Windows identity
                // and does not use the UserID and Password set above, even if both were filled in.
                if (hostInfo.AuthType == AuthenticationType.Windows)
                    connection.IntegratedSecurity = true;
                else
                    connection.IntegratedSecurity = false;

                //set pooling to false
                connection.Pooling = false;
                // The builder itself, not just this string, is handed to GetDatabaseState and
                // GetTableStatus below, and GetTableStatus changes its InitialCatalog on every
                // call.
                string connectionString = connection.ToString();
                using (SqlConnection dbConnection = new SqlConnection(connectionString))
                {
                    // List all the databases.
                    dbConnection.Open();
                    // GetSchema("Databases") returns a DataTable with a database_name column; the
                    // connection is closed right after because the helpers below open connections
                    // of their own.
                    DataTable databases = dbConnection.GetSchema("Databases");
                    dbConnection.Close();

                    #region Get Database State using T-SQL

                    // Called once, before the loop, so it runs while the builder still has no
                    // InitialCatalog; sys.databases is server-wide, so the target catalog does not
                    // change which rows come back.
                    List<string> dbState = GetDatabaseState(connection);

                    #endregion Get Database State using T-SQL

                    #region Database list

                    // Each database costs one extra connection here, opened by GetTableStatus, and
                    // with pooling off each one is a fresh physical login.
                    foreach (DataRow database in databases.Rows)
                    {
                        Database dbInfo = new Database();
                        dbInfo.Name = database["database_name"].ToString();
                        // GetDatabaseState returns entries of the form "name*state"; the trailing
                        // '*' in the prefix keeps a database named "Sales" from matching an entry
                        // for "Sales2". If no entry matches, stateValue is null and the database is
                        // listed without a state.
                        var stateValue = dbState.FirstOrDefault(x => x.StartsWith(dbInfo.Name + "*"));
                        // Sets the shared builder's InitialCatalog to this database before
                        // querying it, so after the loop the builder points at the last database
                        // listed; a column-missing error raised here leaves the loop and reaches
                        // the catch below.
                        dbInfo.IsOptimized = GetTableStatus(dbInfo.Name, connection);
                        // Index 1 is the text after the first '*': "Sales*ONLINE" gives "ONLINE".
                        // A name that itself contains '*', such as "a*b" with entry "a*b*ONLINE",
                        // would give "b". With no matching entry, the null-conditional leaves
                        // StateDescription null.
                        dbInfo.StateDescription = stateValue?.Split('*')[1];
                        databaseList.Add(dbInfo);
                    }
                    #endregion Database list
                }
            }
            catch (Exception err)
            {
                // The missing is_memory_optimized column error is rethrown with its original stack
                // trace so the caller can treat a server whose sys.tables lacks that column
                // separately from other failures.
                if (err.Message.Contains("Invalid column name 'is_memory_optimized'."))
                {
                    throw;
                }
                // The two branches differ only in whether the message names the user; either way
                // control continues to the return below with the databases added before the
                // failure.
                if (!string.IsNullOrEmpty(hostInfo.UserName))
                {
                    new DatabaseException(string.Format("Failed to Populate Database List for HostName:{0} Username:{1} AuthenticationType:{2}", hostInfo.ServerName, hostInfo.UserName, hostInfo.AuthType), err);
                }
                else
                {
                    new DatabaseException(string.Format("Failed to Populate Database List for HostName:{0} AuthenticationType:{1}", hostInfo.ServerName, hostInfo.AuthType), err);
                }
            }
            // On partial failure this holds every database processed before the exception, in
            // schema order.
            return databaseList;
        }

        /// <summary>
        /// Returns true when sys.tables in dbName has at least one row with is_memory_optimized =
        /// 1, false when it has none or when the query fails for any other reason.
        /// </summary>
        public bool GetTableStatus(string dbName, SqlConnectionStringBuilder connection)
        {
            bool IsTableOptimized = false;
            try
            {
                // Writes into the caller's builder rather than a copy, which is why
                // PopulateDatabases' builder ends up aimed at the last database it checked.
                connection.InitialCatalog = dbName;

                string connectionString = connection.ToString();

                using (SqlConnection conn = new SqlConnection(connectionString))
                {
                    // Only the existence of a matching row matters to the result; the selected
                    // columns are read per row but do not affect the returned value.
                    using (SqlCommand cmd = new SqlCommand("SELECT Name, durability_desc, durability FROM sys.tables WHERE is_memory_optimized = 1", conn))
                    {
                        conn.Open();
                        try
                        {
                            using (SqlDataReader reader = cmd.ExecuteReader())
                            {
                                // HasRows guards the loop, and a single row is enough to flip the
                                // flag to true; further rows only set it again.
                                if (reader.HasRows)
                                {
                                    while (reader.Read())
                                    {
                                        var name = reader.GetString(reader.GetOrdinal("Name"));
                                        var durability_desc = reader.GetString(reader.GetOrdinal("durability_desc"));
                                        var durability = reader.GetOrdinal("durability");

                                        IsTableOptimized = true;
                                    }
                                }
                                reader.Close();
                            }
                        }
                        catch (Exception err)
                        {
                            // The column error is rethrown as a DatabaseException built from the
                            // original message, so it reaches the outer catch, which rethrows it
                            // again when the message still carries that text.
                            if (err.Message.Contains("Invalid column name 'is_memory_optimized'."))
                            {
                                throw new DatabaseException(err.Message);
                            }
                            // Any other query error is caught here and the method returns false,
                            // with the finally block below still closing the connection.
                            new DatabaseException(string.Format("Failed to Check Optimized status for Table in listed Database."), err);
                        }
                        finally
                        {
                            // Runs whether the reader succeeded or threw, so the connection is
                            // closed before the outer catch sees any rethrown error.
                            conn.Close();
                        }
                    }
                }
            }
            catch (Exception err)
            {
                // Failures from building the connection or from Open land here, since Open sits
                // outside the inner try; they also end with a false result unless the message
                // names the missing column.
                if (err.Message.Contains("Invalid column name 'is_memory_optimized'."))
                {
                    throw;
                }
                IsTableOptimized = false;
                new DatabaseException(string.Format("Failed to Check Optimized status for Table in listed Database."), err);
            }
            return IsTableOptimized;
        }

        /// <summary>
        /// Returns one "name*state" string per database row from sys.databases, the format
        /// PopulateDatabases splits on '*'. On failure it returns the entries read before the
        /// error, which may be none.
        /// </summary>
        public List<string> GetDatabaseState(SqlConnectionStringBuilder connection)
        {
            List<string> dbState = new List<string>();
            try
            {
                string connectionString = connection.ToString();

                using (SqlConnection conn = new SqlConnection(connectionString))
                {
                    String sql = string.Format("SELECT name, state_desc FROM sys.databases");
                    using (SqlCommand command = new SqlCommand(sql, conn))
                    {
                        conn.Open();
                        using (IDataReader reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // Reader values are turned into text with ToString, so a row for
                                // master in the ONLINE state becomes "master*ONLINE".
                                dbState.Add(string.Format("{0}*{1}", reader[0].ToString(), reader[1].ToString()));
                            }
                        }
                        conn.Close();
                    }
                }
            }
            catch (Exception err)
            {
                // After this catch the method still returns the list, so a failed query leaves
                // every database in PopulateDatabases without a state.
                new DatabaseException(err.Message, err);
            }
            return dbState;
        }

        #region Analyze Memory Optimization
        /// <summary>
        /// Calculates the total Memory allocated by all Memory Optimized objects of the database
        /// </summary>
        /// <param name="hostInfo">Current Host Information</param>
        /// <param name="dbInstance">database instance for which calculation has to be made</param>
        /// <returns>Total allocated memory as formatted string</returns>
        public string CalculateTotalMemoryConsumption(ConnectionInfo hostInfo, Database dbInstance)
        {
            string tableMemoryAllocatedSizeQuery = string.Empty;
            string serverName = hostInfo.ServerName;
            string totalMemAllocated = string.Empty;
            try
            {
                // IsOptimized comes from GetTableStatus during PopulateDatabases; a Database built
                // any other way keeps the default false and this method returns the empty string
                // untouched.
                if (dbInstance.IsOptimized == true)
                {
                    SqlConnectionStringBuilder connection = new SqlConnectionStringBuilder();

                    // Keeps only the text before the first space of ServerName, so "HOST01 extra"
                    // becomes "HOST01"; a name with no space passes through whole.
                    serverName = serverName.Split(' ')[0];
                    connection.DataSource = serverName;
                    connection.InitialCatalog = dbInstance.Name;

                    if (!string.IsNullOrEmpty(hostInfo.UserName))
                    {
                        connection.UserID = hostInfo.UserName;
                        connection.Password = hostInfo.Password.ConvertToUnsecureString();
                    }

                    if (hostInfo.AuthType == AuthenticationType.Windows)
                        connection.IntegratedSecurity = true;
                    else
                        connection.IntegratedSecurity = false;

                    //set pooling to false
                    connection.Pooling = false;
                    string connectionString = connection.ToString();

                    using (SqlConnection dbConnection = new SqlConnection(connectionString))
                    {
                        // Adds index and table allocation for every row, then divides once by 1024
                        // to turn KB into MB: 1536 KB for indexes plus 512 KB for tables gives
                        // 2048 / 1024 = 2.00.
                        tableMemoryAllocatedSizeQuery = @"SELECT SUM(CAST(memory_allocated_for_indexes_kb as decimal(10,2)) + 
                                        CAST(memory_allocated_for_table_kb as decimal(10,2))) / 1024 AS AllocatedAllObjectsMB 
                                        FROM sys.dm_db_xtp_table_memory_stats";

                        using (SqlCommand commandMemoryAllocated = new SqlCommand(tableMemoryAllocatedSizeQuery, dbConnection))
                        {
                            dbConnection.Open();
                            using (SqlDataReader reader = commandMemoryAllocated.ExecuteReader())
                            {
                                if (reader.HasRows)
                                {
                                    // The aggregate without GROUP BY yields a single row, so this
                                    // loop body runs once.
                                    while (reader.Read())
                                    {
                                        var memAllocatedMB = reader.GetSqlValue(0).ToDouble();
                                        // The number is first rendered in "n" format, giving
                                        // "1,234.50" for 1234.5 under an en-US culture.
                                        totalMemAllocated = string.Format("{0:n}", memAllocatedMB);
                                        // The argument here is already a string, which ignores the
                                        // "0.00" pattern, so this step only appends " MB", giving
                                        // "1,234.50 MB".
                                        totalMemAllocated = string.Format("{0:0.00} MB", totalMemAllocated);
                                    }
                                }
                                reader.Close();
                            }
                            dbConnection.Close();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs the message and stack trace and lets the method return whatever text was
                // set before the failure, usually the empty string.
                _log.Error(string.Format("Failed to get Total Memory Allocated for all Memory Optimized Objects. {0}", ex.Message), ex.StackTrace);
            }
            return totalMemAllocated;
        }

        /// <summary>
        /// Calculates the Memeory consumption by the each Memory Optimized table
        /// </summary>
        /// <param name="hostInfo">Current Host Information</param>
        /// <param name="dbInstance">database instance for which calculation has to be made</param>
        /// <returns>ObservableCollection of Type Table</returns>
        public ObservableCollection<Table> CalculateTableMemoryConsumption(ConnectionInfo hostInfo, Database dbInstance)
        {
            ObservableCollection<Table> result = new ObservableCollection<Table>();
            // Starts as a blank Table so the append at the end always has something to add; when
            // no "System Tables" row is read, the list ends with this blank entry.
            Table systemTable = new Table();
            string serverName = hostInfo.ServerName;

            try
            {
                if (dbInstance.IsOptimized == true)
                {
                    SqlConnectionStringBuilder connection = new SqlConnectionStringBuilder();
                    serverName = serverName.Split(' ')[0];
                    connection.DataSource = serverName;
                    connection.InitialCatalog = dbInstance.Name;

                    if (!string.IsNullOrEmpty(hostInfo.UserName))
                    {
                        connection.UserID = hostInfo.UserName;
                        connection.Password = hostInfo.Password.ConvertToUnsecureString();
                    }

                    if (hostInfo.AuthType == AuthenticationType.Windows)
                        connection.IntegratedSecurity = true;
                    else
                        connection.IntegratedSecurity = false;

                    //set pooling to false
                    connection.Pooling = false;
                    string connectionString = connection.ToString();

                    using (SqlConnection dbConnection = new SqlConnection(connectionString))
                    {
                        // OBJECT_NAME is NULL for objects without a name in this database, and
                        // GROUP BY puts all such rows into one group labelled 'System Tables';
                        // each SUM is cast to decimal and divided by 1024 to give MB.
                        string tableInformationQuery = @"SELECT IIF(OBJECT_NAME(object_id) IS NULL, 'System Tables', OBJECT_NAME(object_id)) as Name,
                                        SUM(CAST(memory_allocated_for_table_kb as decimal(10,2))) / 1024 as TableAllocatedMB,
                                        SUM(CAST(memory_used_by_table_kb as decimal(10,2))) /1024 as TableUsedMB, 
                                        SUM(CAST(memory_allocated_for_indexes_kb as decimal(10,2))) /1024 as IndexesAllocatedMB, 
                                        SUM(CAST(memory_used_by_indexes_kb as decimal(10,2))) / 1024 as IndexesUsedMB
                                        from sys.dm_db_xtp_table_memory_stats
                                        GROUP BY OBJECT_NAME(object_id)
                                        ORDER BY OBJECT_NAME(object_id)";

                        using (SqlCommand command = new SqlCommand(tableInformationQuery, dbConnection))
                        {
                            dbConnection.Open();
                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader.HasRows)
                                {
                                    while (reader.Read())
                                    {
                                        Table instance = new Table();
                                        var tableName = reader.GetSqlValue(0);
                                        instance.Name = string.Format("{0}", tableName);
                                        var tableAllocated = reader.GetSqlValue(1).ToDouble();
                                        instance.TableAllocated = string.Format("{0:0.00}", tableAllocated).ToDouble();
                                        var tableUsed = reader.GetSqlValue(2).ToDouble();
                                        instance.TableUsed = string.Format("{0:0.00}", tableUsed).ToDouble();
                                        var indexAllocated = reader.GetSqlValue(3).ToDouble();
                                        instance.IndexAllocated = string.Format("{0:0.00}", indexAllocated).ToDouble();
                                        var indexUsed = reader.GetSqlValue(4).ToDouble();
                                        instance.IndexUsed = string.Format("{0:0.00}", indexUsed).ToDouble();
                                        // Named tables go into the sorted list; the 'System
                                        // Tables' row is held aside so it can be placed last
                                        // regardless of where ORDER BY put it.
                                        if (!tableName.ToString().Equals("System Tables"))
                                        {
                                            result.Add(instance);
                                        }
                                        else
                                        {
                                            systemTable = instance;
                                        }
                                    }
                                }
                                reader.Close();
                            }
                            dbConnection.Close();
                        }
                    }
                    // The SQL ORDER BY already sorts by object name, but sorting again after the
                    // split makes the order independent of the server's collation and of the NULL
                    // group's position.
                    List<Table> asList = result.OrderBy(m => m.Name).ToList();
                    asList.Add(systemTable);
                    // Replaces the collection reference, so the caller receives a new
                    // ObservableCollection rather than the one created at the start of the method.
                    result = new ObservableCollection<Table>(asList);
                }
            }
            catch (Exception err)
            {
                // The null-or-empty test is the reverse of the other methods, so here the branch
                // without a Username placeholder is taken when no user name is set; the extra
                // argument is not referenced by its format string.
                if (string.IsNullOrEmpty(hostInfo.UserName))
                {
                    new TableException(string.Format("Failed to get Table Memory Consumption for Database:{0} Hostname:{1}", dbInstance.Name, hostInfo.ServerName, hostInfo.UserName), err);
                }
                else
                {
                    new TableException(string.Format("Failed to get Table Memory Consumption for Database:{0} Hostname:{1} Username:{2}", dbInstance.Name, hostInfo.ServerName, hostInfo.UserName), err);
                }
            }
            return result;
        }

        /// <summary>
        /// Calculates the Hash Index Usuage for each Memory Optimized Tables
        /// </summary>
        /// <param name="hostInfo">Current Host Information</param>
        /// <param name="dbInstance">Current Database Instance</param>
        /// <param name="tableInstance">Current Table Instance</param>
        /// <returns>ObservableCollection of Type TableHashIndex</returns>
        public ObservableCollection<TableHashIndex> CalculateTableIndexHashStatistics(ConnectionInfo hostInfo, Database dbInstance, Table tableInstance)
        {
            ObservableCollection<TableHashIndex> result = new ObservableCollection<TableHashIndex>();
            string serverName = hostInfo.ServerName;

            try
            {
                if (dbInstance.IsOptimized == true)
                {
                    SqlConnectionStringBuilder connection = new SqlConnectionStringBuilder();
                    serverName = serverName.Split(' ')[0];
                    connection.DataSource = serverName;
                    connection.InitialCatalog = dbInstance.Name;

                    if (!string.IsNullOrEmpty(hostInfo.UserName))
                    {
                        connection.UserID = hostInfo.UserName;
                        connection.Password = hostInfo.Password.ConvertToUnsecureString();
                    }

                    if (hostInfo.AuthType == AuthenticationType.Windows)
                        connection.IntegratedSecurity = true;
                    else
                        connection.IntegratedSecurity = false;

                    //set pooling to false
                    connection.Pooling = false;
                    string connectionString = connection.ToString();

                    using (SqlConnection dbConnection = new SqlConnection(connectionString))
                    {
                        // empty_bucket_percent is the empty share of buckets rounded down to a
                        // whole number: 300 empty of 1024 total gives 29.29, floored to 29.
                        string tableInformationQuery = @"SELECT 
                                        object_name(hs.object_id) AS 'object name', 
                                        i.name as 'index name', 
                                        hs.total_bucket_count,
                                        hs.empty_bucket_count,
                                        floor((cast(empty_bucket_count as float)/total_bucket_count) * 100) AS 'empty_bucket_percent',
                                        hs.avg_chain_length, 
                                        hs.max_chain_length
                                        FROM sys.dm_db_xtp_hash_index_stats AS hs 
                                        JOIN sys.indexes AS i 
                                        ON hs.object_id=i.object_id AND hs.index_id=i.index_id
                                        JOIN sys.hash_indexes as hi
                                        ON hs.object_id=hi.object_id AND hs.index_id=hi.index_id";
                        using (SqlCommand command = new SqlCommand(tableInformationQuery, dbConnection))
                        {
                            dbConnection.Open();
                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader.HasRows)
                                {
                                    while (reader.Read())
                                    {
                                        // string.Equals is an ordinal, case-sensitive comparison,
                                        // so tableInstance.Name must match OBJECT_NAME exactly;
                                        // the 'System Tables' entry has no matching object name
                                        // and yields no rows.
                                        if (reader.GetSqlValue(0).ToString().Equals(tableInstance.Name))
                                        {
                                            TableHashIndex instance = new TableHashIndex();
                                            var indexName = reader.GetSqlValue(1);
                                            instance.Index = string.Format("{0}", indexName);
                                            var totalBucketCount = reader.GetSqlValue(2);
                                            // Bucket counts and chain lengths are stored through
                                            // the ToInt helper, so any fractional part in the
                                            // average chain length depends on how that helper
                                            // converts it.
                                            instance.TotalBucketSize = totalBucketCount.ToInt();
                                            var emptyBucketCount = reader.GetSqlValue(3);
                                            var emptyBucketConvertedValue = emptyBucketCount.ToDecimal();
                                            instance.EmptyBucketSize = emptyBucketConvertedValue.ToInt();
                                            var emptyBucketPercentage = reader.GetSqlValue(4);
                                            instance.EmptyBucketPercent = emptyBucketPercentage.ToInt();
                                            var averageChainLength = reader.GetSqlValue(5);
                                            instance.AverageChainLength = averageChainLength.ToInt();
                                            var maximumChainLength = reader.GetSqlValue(6);
                                            instance.MaximumChainLength = maximumChainLength.ToInt();
                                            result.Add(instance);
                                        }
                                    }
                                }
                                reader.Close();
                            }
                            dbConnection.Close();
                        }
                    }
                }
            }
            catch (Exception err)
            {
                if (!string.IsNullOrEmpty(hostInfo.UserName))
                {
                    new TableException(string.Format("Failed to get Table Index Hash Statistics for Database:{0} Table:{1} Hostname:{2} Username:{3}",
                        dbInstance.Name, tableInstance.Name, hostInfo.ServerName, hostInfo.UserName), err);
                }
                else
                {
                    new TableException(string.Format("Failed to get Table Index Hash Statistics for Database:{0} Table:{1} Hostname:{2}",
                        dbInstance.Name, tableInstance.Name, hostInfo.ServerName), err);
                }
            }
            // Indexes keep the order the server returned them in, since the query has no ORDER BY.
            return result;
        }

        /// <summary>
        /// Calculates the Index Statistics for each Memory Optimized table
        /// </summary>
        /// <param name="hostInfo">Current Host Information</param>
        /// <param name="dbInstance">database instance for which calculation has to be made</param>
        /// <param name="tableInstance">Current Table Instance</param>
        /// <returns>ObservableCollection of Type TableIndex</returns>
        public ObservableCollection<TableIndex> CalculateTableIndexStatistics(ConnectionInfo hostInfo, Database dbInstance, Table tableInstance)
        {
            ObservableCollection<TableIndex> result = new ObservableCollection<TableIndex>();
            string serverName = hostInfo.ServerName;

            try
            {
                if (dbInstance.IsOptimized == true)
                {
                    SqlConnectionStringBuilder connection = new SqlConnectionStringBuilder();
                    serverName = serverName.Split(' ')[0];
                    connection.DataSource = serverName;
                    connection.InitialCatalog = dbInstance.Name;

                    if (!string.IsNullOrEmpty(hostInfo.UserName))
                    {
                        connection.UserID = hostInfo.UserName;
                        connection.Password = hostInfo.Password.ConvertToUnsecureString();
                    }

                    if (hostInfo.AuthType == AuthenticationType.Windows)
                        connection.IntegratedSecurity = true;
                    else
                        connection.IntegratedSecurity = false;

                    //set pooling to false
                    connection.Pooling = false;
                    string connectionString = connection.ToString();

                    using (SqlConnection dbConnection = new SqlConnection(connectionString))
                    {
                        // sys.dm_db_xtp_index_stats covers every memory-optimized index, hash and
                        // range alike, so this list can hold more entries than the hash statistics
                        // for the same table.
                        string tableInformationQuery = @"SELECT 
                                        object_name(ij.object_id) AS 'object name', 
                                        i.name as 'index name', 
                                        ij.scans_started,
                                        ij.scans_retries,
                                        ij.rows_returned,
                                        ij.rows_touched
                                        FROM sys.dm_db_xtp_index_stats AS ij 
                                        JOIN sys.indexes AS i 
                                        ON ij.object_id=i.object_id AND ij.index_id=i.index_id";
                        using (SqlCommand command = new SqlCommand(tableInformationQuery, dbConnection))
                        {
                            dbConnection.Open();
                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader.HasRows)
                                {
                                    while (reader.Read())
                                    {
                                        // Same exact, case-sensitive name match as in the hash
                                        // statistics; rows for other tables are read and
                                        // discarded.
                                        if (reader.GetSqlValue(0).ToString().Equals(tableInstance.Name))
                                        {
                                            TableIndex instance = new TableIndex();
                                            var indexName = reader.GetSqlValue(1);
                                            instance.Index = string.Format("{0}", indexName);
                                            var scansStarted = reader.GetSqlValue(2);
                                            instance.ScansStarted = scansStarted.ToInt();
                                            var scansRetries = reader.GetSqlValue(3);
                                            instance.ScansRetries = scansRetries.ToInt();
                                            var rowReturned = reader.GetSqlValue(4);
                                            instance.RowsReturned = rowReturned.ToInt();
                                            var rowTouched = reader.GetSqlValue(5);
                                            instance.RowsTouched = rowTouched.ToInt();
                                            result.Add(instance);
                                        }
                                    }
                                }
                                reader.Close();
                            }
                            dbConnection.Close();
                        }
                    }
                }
            }
            catch (Exception err)
            {
                if (!string.IsNullOrEmpty(hostInfo.UserName))
                {
                    new TableException(string.Format("Failed to get Table Index Statistics for Database:{0} Table:{1} Hostname:{2} Username:{3}",
                        dbInstance.Name, tableInstance.Name, hostInfo.ServerName, hostInfo.UserName), err);
                }
                else
                {
                    new TableException(string.Format("Failed to get Table Index Statistics for Database:{0} Table:{1} Hostname:{2}",
                        dbInstance.Name, tableInstance.Name, hostInfo.ServerName), err);
                }
            }
            // Empty when the database is not optimized, when no index belongs to the table, or
            // when the query failed before any row was added.
            return result;
        }

        /// <summary>
        /// Calculates the Memory Optimized Area by Database
        /// </summary>
        /// <param name="hostInfo">Current Host Information</param>
        /// <param name="dbInstance">Current Database Instance</param>
        /// <returns>DatabaseMemoryOptimized</returns>
        public DatabaseMemoryOptimized CalculateDatabaseMemoryOptimization(ConnectionInfo hostInfo, Database dbInstance)
        {
            DatabaseMemoryOptimized result = new DatabaseMemoryOptimized();
            string serverName = hostInfo.ServerName;
            // Running totals over all named tables; each pass adds one row's rounded figure and
            // rewrites the matching string from the new total.
            double tableAllocated = 0.00;
            double indexesAllocated = 0.00;

            try
            {
                if (dbInstance.IsOptimized == true)
                {
                    SqlConnectionStringBuilder connection = new SqlConnectionStringBuilder();
                    serverName = serverName.Split(' ')[0];
                    connection.DataSource = serverName;
                    connection.InitialCatalog = dbInstance.Name;

                    if (!string.IsNullOrEmpty(hostInfo.UserName))
                    {
                        connection.UserID = hostInfo.UserName;
                        connection.Password = hostInfo.Password.ConvertToUnsecureString();
                    }

                    if (hostInfo.AuthType == AuthenticationType.Windows)
                        connection.IntegratedSecurity = true;
                    else
                        connection.IntegratedSecurity = false;

                    //set pooling to false
                    connection.Pooling = false;
                    string connectionString = connection.ToString();

                    using (SqlConnection dbConnection = new SqlConnection(connectionString))
                    {
                        // Same grouped query as CalculateTableMemoryConsumption: one row per
                        // object name plus one 'System Tables' row, all in MB.
                        string tableInformationQuery = @"SELECT IIF(OBJECT_NAME(object_id) IS NULL, 'System Tables', OBJECT_NAME(object_id)) as Name,
                                        SUM(CAST(memory_allocated_for_table_kb as decimal(10,2))) / 1024 as TableAllocatedMB,
                                        SUM(CAST(memory_used_by_table_kb as decimal(10,2))) /1024 as TableUsedMB, 
                                        SUM(CAST(memory_allocated_for_indexes_kb as decimal(10,2))) /1024 as IndexesAllocatedMB, 
                                        SUM(CAST(memory_used_by_indexes_kb as decimal(10,2))) / 1024 as IndexesUsedMB
                                        from sys.dm_db_xtp_table_memory_stats
                                        GROUP BY OBJECT_NAME(object_id)
                                        ORDER BY OBJECT_NAME(object_id)";
                        using (SqlCommand command = new SqlCommand(tableInformationQuery, dbConnection))
                        {
                            dbConnection.Open();
                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader.HasRows)
                                {
                                    while (reader.Read())
                                    {
                                        var optimizationSpace = reader.GetSqlValue(0);
                                        // The lower-cased compare matches the 'System Tables'
                                        // label the query itself produces, so exactly that group
                                        // goes to the system figure.
                                        if (optimizationSpace.ToString().ToLower().Equals("system tables"))
                                        {
                                            // Ordinal 2 is TableUsedMB, the used rather than
                                            // allocated table memory of the unnamed objects.
                                            var optimizedSpace = reader.GetSqlValue(2).ToDouble();
                                            optimizedSpace = string.Format("{0:0.00}", optimizedSpace).ToDouble();
                                            result.OptimizedSystemObjectsSpace = string.Format("{0:n}", optimizedSpace);
                                        }
                                        else
                                        {
                                            // For named tables the sums use TableUsedMB (ordinal
                                            // 2) and IndexesUsedMB (ordinal 4): tables of 1.25 and
                                            // 3.50 MB give a total of 4.75, shown as "4.75".
                                            var tableAllocatedValue = reader.GetSqlValue(2).ToDouble();
                                            tableAllocated = tableAllocated + string.Format("{0:0.00}", tableAllocatedValue).ToDouble();
                                            result.OptimizedTableSpace = string.Format("{0:n}", tableAllocated);

                                            var indexAllocatedValue = reader.GetSqlValue(4).ToDouble();
                                            indexesAllocated = indexesAllocated + string.Format("{0:0.00}", indexAllocatedValue).ToDouble();
                                            // The string is rewritten on every row, so after the
                                            // loop it reflects the total over all named tables.
                                            result.OptimizedIndexSpace = string.Format("{0:n}", indexesAllocated);
                                        }
                                    }
                                }
                                reader.Close();
                            }
                            dbConnection.Close();
                        }
                    }
                }
            }
            catch (Exception err)
            {
                if (!string.IsNullOrEmpty(hostInfo.UserName))
                {
                    new TableException(string.Format("Failed to get Database Memory Optimization for Database:{0} Hostname:{1} Username:{2}", dbInstance.Name, hostInfo.ServerName, hostInfo.UserName), err);
                }
                else
                {
                    new TableException(string.Format("Failed to get Database Memory Optimization for Database:{0} Hostname:{1}", dbInstance.Name, hostInfo.ServerName), err);
                }
            }
            return result;
        }

        /// <summary>
        /// Calculates the server Memory Usage
        /// </summary>
        /// <param name="hostInfo">Current Host Information</param>
        /// <param name="dbInstance">Current Database Instance</param>
        /// <param name="databaseMemoryOptimized">Database Memory Optimisation Instance</param>
        public ServerMemoryUsage CalculateServerMemoryUsage(ConnectionInfo hostInfo, Database dbInstance, DatabaseMemoryOptimized databaseMemoryOptimized)
        {
            ServerMemoryUsage instance = new ServerMemoryUsage();
            string serverName = hostInfo.ServerName;

            try
            {
                if (dbInstance.IsOptimized == true)
                {
                    double memoryOptimizedObjects = Convert.ToDouble(databaseMemoryOptimized.OptimizedSystemObjectsSpace) + Convert.ToDouble(databaseMemoryOptimized.OptimizedTableSpace) + Convert.ToDouble(databaseMemoryOptimized.OptimizedIndexSpace);
                    instance.MemoryOptimizedObjects = string.Format("{0:n}", memoryOptimizedObjects);

                    SqlConnectionStringBuilder connection = new SqlConnectionStringBuilder();
                    serverName = serverName.Split(' ')[0];
                    connection.DataSource = serverName;
                    connection.InitialCatalog = dbInstance.Name;

                    if (!string.IsNullOrEmpty(hostInfo.UserName))
                    {
                        connection.UserID = hostInfo.UserName;
                        connection.Password = hostInfo.Password.ConvertToUnsecureString();
                    }

                    if (hostInfo.AuthType == AuthenticationType.Windows)
                        connection.IntegratedSecurity = true;
                    else
                        connection.IntegratedSecurity = false;

                    //set pooling to false
                    connection.Pooling = false;
                    string connectionString = connection.ToString();

                    using (SqlConnection dbConnection = new SqlConnection(connectionString))
                    {
                        // Both columns are bigint kilobytes divided by integer 1024, so the MB
                        // values are truncated: 16,777,216 KB of physical memory becomes 16384.
                        string serverMemoryInformationQuery = @"SELECT total_physical_memory_kb / 1024 AS [TotPhysicalMemoryInMB],
                                        available_physical_memory_kb / 1024 AS [AvailPhysicalMemoryInMB]
                                        FROM sys.dm_os_sys_memory";
                        using (SqlCommand command = new SqlCommand(serverMemoryInformationQuery, dbConnection))
                        {
                            dbConnection.Open();
                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                if (reader.HasRows)
                                {
                                    while (reader.Read())
                                    {
                                        var totalGB = reader.GetSqlValue(0);
                                        var availGB = reader.GetSqlValue(1);
                                        // Used memory is total minus available minus the
                                        // memory-optimized total: 16384 − 4096 − 6.85 = 12281.15.
                                        var used = (Convert.ToDouble(totalGB.ToString()) - Convert.ToDouble(availGB.ToString())) - memoryOptimizedObjects;
                                        used = Convert.ToDouble(string.Format("{0:0.00}", used));
                                        instance.ServerUsed = string.Format("{0:n}", used);
                                        // availGB is reassigned from the reader's SQL value to a
                                        // boxed double, and the next line formats that double for
                                        // display.
                                        availGB = Convert.ToDouble(string.Format("{0:0.00}", availGB));
                                        instance.MemoryAvailable = string.Format("{0:n}", availGB);
                                    }
                                }
                                reader.Close();
                            }
                            dbConnection.Close();
                        }
                    }
                }
            }
            catch (Exception err)
            {
                if (!string.IsNullOrEmpty(hostInfo.UserName))
                {
                    new TableException(string.Format("Failed to get Server Impact for Database:{0} Hostname:{1} Username:{2}", dbInstance.Name, hostInfo.ServerName, hostInfo.UserName), err);
                }
                else
                {
                    new TableException(string.Format("Failed to get Server Impact for Database:{0} Hostname:{1}", dbInstance.Name, hostInfo.ServerName), err);
                }
            }
            return instance;
        }
        #endregion Analyze Memory Optimization
    }

    #region Supporting Classes
    /// <summary>
    /// Class that contains information about the Databases in the Host.
    /// </summary>
    public class Database
    {
        /// <summary>
        /// Taken from the database_name column of the schema table in PopulateDatabases and
        /// compared by exact match with OBJECT_NAME-style text elsewhere.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Set by GetTableStatus; every Calculate method returns its empty result when this is
        /// false.
        /// </summary>
        public bool IsOptimized { get; set; }
        /// <summary>
        /// The state_desc text from sys.databases, or null when GetDatabaseState found no entry for
        /// the name.
        /// </summary>
        public string StateDescription { get; set; }
    }

    /// <summary>
    /// Class that contains memory optimized allocated space by objects
    /// </summary>
    public class DatabaseMemoryOptimized
    {
        /// <summary>
        /// Holds the "n"-formatted running total of used table memory in MB;
        /// CalculateServerMemoryUsage parses it back to a number.
        /// </summary>
        public string OptimizedTableSpace { get; set; }
        /// <summary>
        /// Holds the "n"-formatted running total of used index memory in MB for named tables.
        /// </summary>
        public string OptimizedIndexSpace { get; set; }
        /// <summary>
        /// Holds the "n"-formatted used table memory of the unnamed 'System Tables' group; null
        /// when that group had no row.
        /// </summary>
        public string OptimizedSystemObjectsSpace { get; set; }
    }

    /// <summary>
    /// Class that contains information about CurrentHost
    /// </summary>
    public class HostInformation
    {
        public string HostName { get; set; }
        public ConnectionStatus Status { get; set; }
        /// <summary>
        /// The same kind of collection that PopulateDatabases returns for the host.
        /// </summary>
        public ObservableCollection<Database> DatabaseList { get; set; }
        public ConnectionInfo ConnectionParameters { get; set; }
    }
    #endregion Supporting Classes
}
