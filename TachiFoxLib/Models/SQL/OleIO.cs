/*
 * Compacts the Access file behind the shared database: only for a valid OLE DB database, it takes
 * the file path from the connection string, has the JRO engine (late-bound COM) write a compacted
 * copy beside it, then swaps that copy in; any failure is logged, not thrown.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using NLog;
using TachiFoxLib.Models;

namespace TachiFoxLib.Models.SQL
{
    /// <summary>
    /// Maintenance of the Access database file.
    /// </summary>
    public static class OleIO
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Compacts the Access file through JRO (COM); other providers need nothing.
        /// </summary>
        public static void CompactAccessDB()
        {
            OleDatabase database = BaseModelData.Database;
            if (!database.IsValid || !database.IsOleDb)
            {
                return;
            }

            try
            {
                // Takes the path up to the next semicolon after Data Source=.
                string file = Regex.Match(database.ConnectionString, @"Data Source=([^;]+)", RegexOptions.IgnoreCase).Groups[1].Value;
                string compacted = file + ".compact";
                if (File.Exists(compacted))
                {
                    File.Delete(compacted);
                }

                Type engineType = Type.GetTypeFromProgID("JRO.JetEngine", true);
                object engine = Activator.CreateInstance(engineType);
                // The target is the source connection string with the path swapped for the
                // .compact path.
                engineType.InvokeMember("CompactDatabase", BindingFlags.InvokeMethod, null, engine,
                    new object[] { database.ConnectionString, database.ConnectionString.Replace(file, compacted) });

                // Reached only once compaction returned, so a failure above leaves the original
                // untouched.
                File.Delete(file);
                File.Move(compacted, file);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }
    }
}
