using System;
using System.Configuration;
using System.IO;
using System.Text.RegularExpressions;
using NLog;
using TachiFoxLib.Models;

namespace TachiFox.Helpers.Database
{
    /// <summary>
    /// Replaces the program's database file by the one of an imported package.
    /// </summary>
    public static class DataBaseManager
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Copies the program's database file from fromDir into toDir, over the one there.
        /// False, and nothing replaced, when fromDir holds no file of the name the program's
        /// connection string gives (a package of another database).
        /// </summary>
        public static bool MoveDataBase(string fromDir, string toDir)
        {
            string fileName = DataBaseFileName();
            string source = Path.Combine(fromDir, fileName);
            if (string.IsNullOrEmpty(fileName) || !File.Exists(source))
            {
                logger.Warn("No database {0} in {1}.", fileName, fromDir);
                return false;
            }

            // Jet keeps pooled connections, and with them the file, open after they are closed.
            if (BaseModelData.Database.IsOleDb)
            {
                ReleaseOleDbPool();
            }

            Directory.CreateDirectory(toDir);
            File.Copy(source, Path.Combine(toDir, fileName), true);
            logger.Info("Database {0} replaced by {1}.", Path.Combine(toDir, fileName), source);
            return true;
        }

        /// <summary>
        /// The file name in the Data Source of the connection string "TachiFox".
        /// </summary>
        private static string DataBaseFileName()
        {
            ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings[OleDatabase.ConnectionName];
            if (settings == null)
            {
                return string.Empty;
            }

            string dataSource = Regex.Match(settings.ConnectionString, @"Data Source=([^;]+)", RegexOptions.IgnoreCase).Groups[1].Value;
            return Path.GetFileName(dataSource.Replace("|DataDirectory|", string.Empty).Replace('\\', '/'));
        }

        private static void ReleaseOleDbPool()
        {
            System.Data.OleDb.OleDbConnection.ReleaseObjectPool();
        }
    }
}
