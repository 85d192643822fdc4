// Stand-in for SQL Server: runs the statements with SQLite. The data script ATTACHes one SQLite
// schema per database; master also holds the server-wide catalog (databases, sysdatabases,
// dm_os_sys_memory) and the logins.
using System.Globalization;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    public class SqlResult
    {
        public List<string> Columns;
        public List<ColumnType> Types;
        public List<object[]> Rows;
        public List<KeyValuePair<int, string>> Errors = new List<KeyValuePair<int, string>>();

        public static SqlResult Failure(int number, string message)
        {
            SqlResult result = new SqlResult();
            result.Errors.Add(new KeyValuePair<int, string>(number, message));
            return result;
        }
    }

    public class SqlEngine
    {
        private readonly object _syncRoot = new object();
        private readonly SqliteConnection _connection;
        private Dictionary<long, string> _objectNames = new Dictionary<long, string>();

        public SqlEngine(string script)
        {
            _connection = new SqliteConnection("Data Source=:memory:");
            _connection.Open();
            // OBJECT_NAME here knows only the ids in the current database's tables table and gives
            // null for any other id, whereas SQL Server names every object in the current
            // database, views and procedures included.
            _connection.CreateFunction("OBJECT_NAME", (long? objectId) =>
                objectId.HasValue && _objectNames.ContainsKey(objectId.Value) ? _objectNames[objectId.Value] : null);
            using (SqliteCommand command = new SqliteCommand(script, _connection))
            {
                command.ExecuteNonQuery();
            }
        }

        public bool CheckLogin(string user, string password)
        {
            return Scalar("SELECT COUNT(*) FROM master.logins WHERE name = @name COLLATE NOCASE AND password = @password",
                new Dictionary<string, object> { { "@name", user }, { "@password", password } }) is long count && count > 0;
        }

        /// <summary>
        /// The state_desc of the database, or null when there is no such database.
        /// </summary>
        public string DatabaseState(string database)
        {
            return Scalar("SELECT state_desc FROM master.databases WHERE name = @name COLLATE NOCASE",
                new Dictionary<string, object> { { "@name", database } }) as string;
        }

        /// <summary>
        /// Runs one statement in the given database. A SQLite error comes back as the SQL Server
        /// error that says the same.
        /// </summary>
        public SqlResult Execute(string database, string sql, Dictionary<string, object> parameters)
        {
            Console.WriteLine("[{0}] {1}", database, Regex.Replace(sql, @"\s+", " "));
            // Statements from every session run one at a time on one shared in-memory SQLite
            // connection, so sessions share one transaction state, unlike SQL Server's separate
            // sessions.
            lock (_syncRoot)
            {
                try
                {
                    _objectNames = ObjectNames(database);
                    sql = Rewrite(database, RunConditional(database, sql));
                    using (SqliteCommand command = new SqliteCommand(sql, _connection))
                    {
                        foreach (KeyValuePair<string, object> parameter in parameters)
                        {
                            command.Parameters.AddWithValue(parameter.Key, parameter.Value ?? DBNull.Value);
                        }
                        using (SqliteDataReader reader = command.ExecuteReader())
                        {
                            return Read(reader);
                        }
                    }
                }
                catch (SqliteException exception)
                {
                    return Translate(exception.Message, sql);
                }
            }
        }

        public static string ToText(object value)
        {
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        #region Dialect

        /// <summary>
        /// IF OBJECT_ID('name') IS NULL EXEC sp_executesql N'a' ELSE EXEC sp_executesql N'b':
        /// the branch that applies is run as the statement.
        /// </summary>
        private string RunConditional(string database, string sql)
        {
            // Only this exact IF OBJECT_ID form is evaluated here; any other T-SQL control flow
            // reaches SQLite unchanged, where SQL Server would run it.
            Match match = Regex.Match(sql,
                @"^\s*IF\s+OBJECT_ID\s*\(\s*N?'([^']*)'\s*\)\s+IS\s+NULL\s+EXEC\s+sp_executesql\s+N'((?:[^']|'')*)'.*?\s+ELSE\s+EXEC\s+sp_executesql\s+N'((?:[^']|'')*)'",
                RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (!match.Success)
            {
                return sql;
            }
            string[] name = match.Groups[1].Value.Split('.');
            string schema = name.Length > 1 && name[0].Length > 0 ? name[0] : database;
            bool exists = TableExists(schema, name[name.Length - 1]);
            return match.Groups[exists ? 3 : 2].Value.Replace("''", "'");
        }

        /// <summary>
        /// master..name and sys.name become SQLite schema names; a sys. name that the database does
        /// not hold is read from master, as the server-wide catalog is. decimal(p,s) becomes REAL.
        /// </summary>
        private string Rewrite(string database, string sql)
        {
            // Values of such columns are kept as binary floating point, not as SQL Server's exact
            // decimals.
            sql = Regex.Replace(sql, @"\bdecimal\s*\(\s*\d+\s*,\s*\d+\s*\)", "REAL", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\b(\w+)\.\.(\w+)", "\"$1\".$2");
            return Regex.Replace(sql, @"\bsys\.(\w+)", m =>
                string.Format("\"{0}\".{1}", TableExists(database, m.Groups[1].Value) ? database : "master", m.Groups[1].Value),
                RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Like SQL Server, every column name that can't be bound is reported, each as error 207:
        /// SQLite names one at a time, so each is set to NULL and the statement prepared again.
        /// </summary>
        private SqlResult Translate(string message, string sql)
        {
            SqlResult result = new SqlResult();
            Match column;
            while (message != null && (column = Regex.Match(message, @"no such column: ([\w.]+)")).Success)
            {
                result.Errors.Add(new KeyValuePair<int, string>(207, string.Format("Invalid column name '{0}'.", column.Groups[1].Value.Split('.').Last())));
                sql = Regex.Replace(sql, @"(?<![\w.])" + Regex.Escape(column.Groups[1].Value) + @"\b", "NULL");
                message = PrepareError(sql);
            }
            Match table = message == null ? Match.Empty : Regex.Match(message, @"no such table: ([\w.""]+)");
            if (table.Success)
            {
                result.Errors.Add(new KeyValuePair<int, string>(208, string.Format("Invalid object name '{0}'.", table.Groups[1].Value.Replace("\"", string.Empty))));
            }
            else if (message != null)
            {
                // Any other SQLite error goes out as number 50000 with SQLite's own text, not with
                // the number and message SQL Server would raise.
                result.Errors.Add(new KeyValuePair<int, string>(50000, message));
            }
            return result;
        }

        private string PrepareError(string sql)
        {
            try
            {
                using (SqliteCommand command = new SqliteCommand(sql, _connection))
                {
                    command.Prepare();
                }
                return null;
            }
            catch (SqliteException exception)
            {
                return exception.Message;
            }
        }

        #endregion Dialect

        #region Private Methods

        private bool TableExists(string schema, string table)
        {
            try
            {
                return Scalar(string.Format("SELECT COUNT(*) FROM \"{0}\".sqlite_master WHERE name = @name COLLATE NOCASE", schema.Replace("\"", string.Empty)),
                    new Dictionary<string, object> { { "@name", table } }) is long count && count > 0;
            }
            catch (SqliteException)
            {
                return false;
            }
        }

        private Dictionary<long, string> ObjectNames(string database)
        {
            Dictionary<long, string> names = new Dictionary<long, string>();
            using (SqliteCommand command = new SqliteCommand(string.Format("SELECT object_id, name FROM \"{0}\".tables", database), _connection))
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    names[reader.GetInt64(0)] = reader.GetString(1);
                }
            }
            return names;
        }

        private object Scalar(string sql, Dictionary<string, object> parameters)
        {
            lock (_syncRoot)
            {
                using (SqliteCommand command = new SqliteCommand(sql, _connection))
                {
                    foreach (KeyValuePair<string, object> parameter in parameters)
                    {
                        command.Parameters.AddWithValue(parameter.Key, parameter.Value ?? DBNull.Value);
                    }
                    return command.ExecuteScalar();
                }
            }
        }

        /// <summary>
        /// Reads every row; each column is typed from its values: bigint when all are integers,
        /// float when all are numbers, else nvarchar. SQL NULL stays null.
        /// </summary>
        private static SqlResult Read(SqliteDataReader reader)
        {
            if (reader.FieldCount == 0)
            {
                return new SqlResult();
            }
            SqlResult result = new SqlResult { Columns = new List<string>(), Types = new List<ColumnType>(), Rows = new List<object[]>() };
            for (int i = 0; i < reader.FieldCount; i++)
            {
                result.Columns.Add(reader.GetName(i));
            }
            while (reader.Read())
            {
                object[] row = new object[reader.FieldCount];
                for (int i = 0; i < row.Length; i++)
                {
                    row[i] = reader.IsDBNull(i) ? null : reader.GetValue(i);
                }
                result.Rows.Add(row);
            }
            for (int i = 0; i < result.Columns.Count; i++)
            {
                List<object> values = result.Rows.Select(r => r[i]).Where(v => v != null).ToList();
                // Types come from the values, not from the declared columns: a column with no
                // non-null value, including every column of an empty result, goes out as nvarchar,
                // whereas SQL Server reports the declared type.
                result.Types.Add(values.Count > 0 && values.All(v => v is long) ? ColumnType.BigInt
                    : values.Count > 0 && values.All(v => v is long || v is double) ? ColumnType.Float
                    : ColumnType.NVarChar);
            }
            return result;
        }

        #endregion Private Methods
    }
}
