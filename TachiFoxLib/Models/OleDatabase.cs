using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using NLog;

namespace TachiFoxLib.Models
{
    /// <summary>
    /// The program's database. Provider and connection string come from the connection string
    /// "TachiFox" of the program's configuration; |DataDirectory| in it stands for the database
    /// folder. The tables of the schema script are created when they are missing.
    /// </summary>
    public class OleDatabase
    {
        public const string ConnectionName = "TachiFox";
        private const string RegistryKey = "SOFTWARE\\Solmenia\\TachiFox\\Pro";

        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        private readonly DbProviderFactory _factory;
        private readonly string _connectionString;

        public OleDatabase(string dataDirectory)
        {
            DataDirectory = dataDirectory;
            try
            {
                // Before the user storage path is chosen there is no database folder.
                if (string.IsNullOrEmpty(dataDirectory))
                {
                    throw new DirectoryNotFoundException("The database folder is not set.");
                }

                ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings[ConnectionName];
                if (settings == null)
                {
                    throw new ConfigurationErrorsException("Connection string '" + ConnectionName + "' is missing.");
                }

                ProviderName = settings.ProviderName;
                _factory = DbProviderFactories.GetFactory(settings.ProviderName);
                _connectionString = settings.ConnectionString.Replace("|DataDirectory|", dataDirectory ?? string.Empty);

                if (IsOleDb)
                {
                    CreateAccessFile();
                }

                CreateTables();
                IsValid = true;
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                Error = ex;
                ErrorMessage = ex.Message;
            }
        }

        public string DataDirectory { get; }

        public string ProviderName { get; }

        public bool IsOleDb => ProviderName == "System.Data.OleDb";

        public string ConnectionString => _connectionString;

        public bool IsValid { get; }

        public Exception Error { get; }

        public string ErrorMessage { get; }

        /// <summary>
        /// The database folder: the application domain's DataDirectory where it is set, else the
        /// database folder of the user storage path in the registry.
        /// </summary>
        public static string GetDataDirectory()
        {
            string dataDirectory = AppDomain.CurrentDomain.GetData("DataDirectory") as string;
            if (!string.IsNullOrEmpty(dataDirectory))
            {
                return dataDirectory.EndsWith(Path.DirectorySeparatorChar.ToString()) ? dataDirectory : dataDirectory + Path.DirectorySeparatorChar;
            }

            return Paths.CreatePaths(RegistryProvider.GetValueFromHKLMSubKeyEntry(RegistryKey, "UserStoragePath")).DataBasePath;
        }

        public DbConnection Open()
        {
            DbConnection connection = _factory.CreateConnection();
            connection.ConnectionString = _connectionString;
            connection.Open();
            return connection;
        }

        /// <summary>
        /// Runs a statement; the values fill its @parameters in the order they appear.
        /// </summary>
        public int Execute(string sql, params object[] values)
        {
            using (DbConnection connection = Open())
            using (DbCommand command = CreateCommand(connection, sql, values))
            {
                return command.ExecuteNonQuery();
            }
        }

        public object Scalar(string sql, params object[] values)
        {
            using (DbConnection connection = Open())
            using (DbCommand command = CreateCommand(connection, sql, values))
            {
                object result = command.ExecuteScalar();
                return result == DBNull.Value ? null : result;
            }
        }

        public DataTable Query(string sql, params object[] values)
        {
            using (DbConnection connection = Open())
            using (DbCommand command = CreateCommand(connection, sql, values))
            using (DbDataReader reader = command.ExecuteReader())
            {
                DataTable table = new DataTable();
                table.Load(reader);
                return table;
            }
        }

        /// <summary>
        /// The next free id of a table: the code computes ids, both engines run this.
        /// </summary>
        public int NextId(string table, string idColumn)
        {
            object max = Scalar("SELECT MAX(" + idColumn + ") FROM " + table);
            return max == null ? 1 : Convert.ToInt32(max) + 1;
        }

        private static DbCommand CreateCommand(DbConnection connection, string sql, object[] values)
        {
            DbCommand command = connection.CreateCommand();
            command.CommandText = sql;
            MatchCollection names = Regex.Matches(sql, @"@\w+");
            for (int i = 0; i < values.Length; i++)
            {
                DbParameter parameter = command.CreateParameter();
                parameter.ParameterName = i < names.Count ? names[i].Value : "@p" + i;
                object value = values[i];
                if (value is bool flag)
                {
                    value = flag ? 1 : 0;
                }
                else if (value is DateTime date)
                {
                    // Jet refuses fractions of a second in a date parameter.
                    value = new DateTime(date.Year, date.Month, date.Day, date.Hour, date.Minute, date.Second);
                    parameter.DbType = DbType.DateTime;
                }
                else if (value is Enum)
                {
                    value = Convert.ToInt32(value);
                }

                parameter.Value = value ?? DBNull.Value;
                command.Parameters.Add(parameter);
            }

            return command;
        }

        /// <summary>
        /// A missing Access file is created through ADOX (COM, Windows only).
        /// </summary>
        private void CreateAccessFile()
        {
            Match dataSource = Regex.Match(_connectionString, @"Data Source=([^;]+)", RegexOptions.IgnoreCase);
            if (!dataSource.Success || File.Exists(dataSource.Groups[1].Value))
            {
                return;
            }

            System.IO.Directory.CreateDirectory(Path.GetDirectoryName(dataSource.Groups[1].Value));
            Type catalogType = Type.GetTypeFromProgID("ADOX.Catalog", true);
            object catalog = Activator.CreateInstance(catalogType);
            object connection = catalogType.InvokeMember("Create", BindingFlags.InvokeMethod, null, catalog, new object[] { _connectionString });
            connection.GetType().InvokeMember("Close", BindingFlags.InvokeMethod, null, connection, null);
        }

        /// <summary>
        /// Runs each CREATE TABLE of the schema script whose table is missing, and the INSERTs into
        /// the tables it has just created, so the script can run on every start.
        /// </summary>
        private void CreateTables()
        {
            string script;
            using (Stream stream = typeof(OleDatabase).Assembly.GetManifestResourceStream("TachiFoxLib.Models.SQL.Schema.sql"))
            using (StreamReader reader = new StreamReader(stream))
            {
                // Jet runs no comments: they are dropped line by line.
                script = Regex.Replace(reader.ReadToEnd(), @"^\s*--.*$", string.Empty, RegexOptions.Multiline);
            }

            using (DbConnection connection = Open())
            {
                List<string> created = new List<string>();
                foreach (string statement in script.Split(';'))
                {
                    // The rows a script inserts fill a table only when it is created.
                    Match table = Regex.Match(statement, @"CREATE\s+TABLE\s+(\w+)", RegexOptions.IgnoreCase);
                    Match insert = Regex.Match(statement, @"INSERT\s+INTO\s+(\w+)", RegexOptions.IgnoreCase);
                    if (insert.Success ? !created.Contains(insert.Groups[1].Value) : !table.Success || TableExists(connection, table.Groups[1].Value))
                    {
                        continue;
                    }

                    if (table.Success)
                    {
                        created.Add(table.Groups[1].Value);
                    }

                    using (DbCommand command = CreateCommand(connection, statement, new object[0]))
                    {
                        command.ExecuteNonQuery();
                    }
                }
            }
        }

        private static bool TableExists(DbConnection connection, string table)
        {
            try
            {
                using (DbCommand command = CreateCommand(connection, "SELECT COUNT(*) FROM " + table + " WHERE 1 = 0", new object[0]))
                {
                    command.ExecuteScalar();
                    return true;
                }
            }
            catch (DbException)
            {
                return false;
            }
        }
    }
}
