using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using NLog;

namespace TachiFoxLib.Models.Directory
{
    /// <summary>
    /// A data folder and the files in it. The files carry their date in their names:
    /// M_/C_/S_yyyyMMdd_HHmm_....DDD (download key), yyyyMMdd... in card data files,
    /// yyyy-MM-dd_TachiFox-ProTrace.txt (trace); a name without a date counts with its last write
    /// time. Date ranges are compared by day, both ends included.
    /// </summary>
    public abstract class BaseDirectory
    {
        private const int UniversalNameInfoLevel = 1;
        private const int NoError = 0;
        private const int ErrorMoreData = 234;

        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        private static readonly Regex CompactDate = new Regex(@"(?<!\d)(\d{8})(?:_?\d{4}(?:\d{2})?)?(?!\d)");
        private static readonly Regex IsoDate = new Regex(@"(?<!\d)(\d{4}-\d{2}-\d{2})(?!\d)");

        private string _path;

        protected BaseDirectory(string path)
        {
            Path = path;
            FilesStartsWith = string.Empty;
        }

        /// <summary>
        /// The folder, ending with a backslash.
        /// </summary>
        public string Path
        {
            get { return _path; }
            set
            {
                _path = value;
                if (!string.IsNullOrEmpty(_path) && !_path.EndsWith("\\") && !_path.EndsWith("/"))
                {
                    _path += "\\";
                }
            }
        }

        /// <summary>
        /// Prefix of the names whose date follows right after it (e.g. "M_"); empty: the date is
        /// looked for anywhere in the name.
        /// </summary>
        public string FilesStartsWith { get; set; }

        /// <summary>
        /// The folder is set and exists.
        /// </summary>
        public bool IsValid
        {
            get { return !string.IsNullOrEmpty(Path) && System.IO.Directory.Exists(Path); }
        }

        /// <summary>
        /// Why the folder is not valid; empty when it is.
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                if (IsValid)
                {
                    return string.Empty;
                }

                return string.Format(Properties.Resources.MsgDirectoryNotExist, Path);
            }
        }

        /// <summary>
        /// All files in the folder (none when it does not exist).
        /// </summary>
        public List<FileInfo> Files
        {
            get
            {
                try
                {
                    if (!IsValid)
                    {
                        return new List<FileInfo>();
                    }

                    return new DirectoryInfo(Path).GetFiles().OrderBy(file => file.Name).ToList();
                }
                catch (Exception ex)
                {
                    logger.Error(ex, "Files of {0} could not be listed.", Path);
                    return new List<FileInfo>();
                }
            }
        }

        /// <summary>
        /// The search patterns of the card data files that can be restored from the card archive.
        /// </summary>
        public static List<string> CardDataFileFilter
        {
            get { return new List<string> { "*DriverCardData*.*" }; }
        }

        /// <summary>
        /// Creates the folder if it is missing.
        /// </summary>
        public void Create()
        {
            if (!System.IO.Directory.Exists(Path))
            {
                System.IO.Directory.CreateDirectory(Path);
            }
        }

        /// <summary>
        /// Removes the folder with everything in it.
        /// </summary>
        public void Delete()
        {
            if (System.IO.Directory.Exists(Path))
            {
                System.IO.Directory.Delete(Path, true);
            }
        }

        /// <summary>
        /// Deletes one file (also a read-only one); a failure is logged.
        /// </summary>
        public void DeleteOldFile(string fullName)
        {
            try
            {
                FileInfo file = new FileInfo(fullName);
                if (!file.Exists)
                {
                    return;
                }

                if (file.IsReadOnly)
                {
                    file.IsReadOnly = false;
                }

                file.Delete();
                logger.Trace("File {0} deleted.", fullName);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "File {0} could not be deleted.", fullName);
            }
        }

        /// <summary>
        /// Full paths of the files matching any filter, dated from start to end.
        /// </summary>
        public List<string> GetFilesWithPattern(DateTime start, DateTime end, List<string> filters)
        {
            return GetFilesWithPattern(start, end, filters, null);
        }

        /// <summary>
        /// Full paths of the files matching any filter, dated from start to end; startsWith is the
        /// prefix after which names carry their date.
        /// </summary>
        public List<string> GetFilesWithPattern(DateTime start, DateTime end, List<string> filters, string startsWith)
        {
            return GetFileInfosWithPattern(start, end, filters, startsWith).Select(file => file.FullName).ToList();
        }

        /// <summary>
        /// Full paths of the files dated from start to end, for filters given as
        /// prefix (e.g. "M_") to search pattern (e.g. "M*.DDD").
        /// </summary>
        public List<string> GetFilesWithPattern(DateTime start, DateTime end, Dictionary<string, string> filters)
        {
            List<FileInfo> result = new List<FileInfo>();
            if (filters == null)
            {
                return new List<string>();
            }

            foreach (KeyValuePair<string, string> filter in filters)
            {
                AddDistinct(result, FindFiles(start, end, filter.Value, filter.Key));
            }

            return result.Select(file => file.FullName).ToList();
        }

        /// <summary>
        /// The files matching the filter dated on or before the given day.
        /// </summary>
        public List<FileInfo> GetFileInfosWithPattern(DateTime date, string filter)
        {
            return GetFileInfosWithPattern(date, filter, null);
        }

        /// <summary>
        /// The files matching the filter dated on or before the given day; startsWith is the prefix
        /// after which names carry their date.
        /// </summary>
        public List<FileInfo> GetFileInfosWithPattern(DateTime date, string filter, string startsWith)
        {
            return FindFiles(DateTime.MinValue, date, filter, startsWith);
        }

        /// <summary>
        /// The files matching any filter, dated from start to end.
        /// </summary>
        public List<FileInfo> GetFileInfosWithPattern(DateTime start, DateTime end, List<string> filters, string startsWith)
        {
            List<FileInfo> result = new List<FileInfo>();
            if (filters == null)
            {
                return result;
            }

            foreach (string filter in filters)
            {
                AddDistinct(result, FindFiles(start, end, filter, startsWith));
            }

            return result;
        }

        /// <summary>
        /// The UNC form (\\server\share\...) of a path on a mapped network drive; other paths are
        /// returned as they are.
        /// </summary>
        public static string GetUniversalName(string path)
        {
            if (string.IsNullOrEmpty(path) || path.StartsWith("\\\\"))
            {
                return path;
            }

            IntPtr buffer = IntPtr.Zero;
            try
            {
                int size = 1024;
                buffer = Marshal.AllocCoTaskMem(size);
                int result = WNetGetUniversalName(path, UniversalNameInfoLevel, buffer, ref size);
                if (result == ErrorMoreData)
                {
                    Marshal.FreeCoTaskMem(buffer);
                    buffer = Marshal.AllocCoTaskMem(size);
                    result = WNetGetUniversalName(path, UniversalNameInfoLevel, buffer, ref size);
                }

                if (result != NoError)
                {
                    logger.Trace("No universal name for {0} (error {1}).", path, result);
                    return path;
                }

                // UNIVERSAL_NAME_INFO holds a pointer to the name, which lies in the same buffer.
                string universalName = Marshal.PtrToStringUni(Marshal.ReadIntPtr(buffer));
                return string.IsNullOrEmpty(universalName) ? path : universalName;
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Universal name of {0} could not be read.", path);
                return path;
            }
            finally
            {
                if (buffer != IntPtr.Zero)
                {
                    Marshal.FreeCoTaskMem(buffer);
                }
            }
        }

        /// <summary>
        /// True when the current user can create a file in the folder (tried with a temporary file).
        /// </summary>
        public static bool IsWriteAccess(string path)
        {
            if (string.IsNullOrEmpty(path) || !System.IO.Directory.Exists(path))
            {
                return false;
            }

            string testFile = System.IO.Path.Combine(path, "~" + Guid.NewGuid().ToString("N") + ".tmp");
            try
            {
                using (new FileStream(testFile, FileMode.CreateNew, FileAccess.Write, FileShare.None, 1, FileOptions.DeleteOnClose))
                {
                }

                return true;
            }
            catch (Exception ex)
            {
                logger.Warn(ex, "No write access to {0}.", path);
                return false;
            }
        }

        private List<FileInfo> FindFiles(DateTime start, DateTime end, string filter, string startsWith)
        {
            List<FileInfo> result = new List<FileInfo>();
            if (string.IsNullOrEmpty(filter) || !IsValid)
            {
                return result;
            }

            try
            {
                foreach (FileInfo file in new DirectoryInfo(Path).GetFiles(filter, SearchOption.TopDirectoryOnly).OrderBy(f => f.Name))
                {
                    DateTime fileDate = GetFileDate(file, startsWith).Date;
                    if (fileDate >= start.Date && fileDate <= end.Date)
                    {
                        result.Add(file);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Files {0} in {1} could not be listed.", filter, Path);
            }

            return result;
        }

        private static void AddDistinct(List<FileInfo> result, IEnumerable<FileInfo> files)
        {
            foreach (FileInfo file in files)
            {
                if (!result.Any(f => string.Equals(f.FullName, file.FullName, StringComparison.OrdinalIgnoreCase)))
                {
                    result.Add(file);
                }
            }
        }

        /// <summary>
        /// The date in the name (right after startsWith, else the first yyyyMMdd or yyyy-MM-dd),
        /// else the last write time.
        /// </summary>
        private static DateTime GetFileDate(FileInfo file, string startsWith)
        {
            string name = file.Name;
            DateTime date;

            if (!string.IsNullOrEmpty(startsWith)
                && name.StartsWith(startsWith, StringComparison.OrdinalIgnoreCase)
                && name.Length >= startsWith.Length + 8
                && TryParseDate(name.Substring(startsWith.Length, 8), "yyyyMMdd", out date))
            {
                return date;
            }

            foreach (Match match in CompactDate.Matches(name))
            {
                if (TryParseDate(match.Groups[1].Value, "yyyyMMdd", out date))
                {
                    return date;
                }
            }

            foreach (Match match in IsoDate.Matches(name))
            {
                if (TryParseDate(match.Groups[1].Value, "yyyy-MM-dd", out date))
                {
                    return date;
                }
            }

            return file.LastWriteTime;
        }

        private static bool TryParseDate(string text, string format, out DateTime date)
        {
            return DateTime.TryParseExact(text, format, CultureInfo.InvariantCulture, DateTimeStyles.None, out date);
        }

        [DllImport("mpr.dll", CharSet = CharSet.Unicode, EntryPoint = "WNetGetUniversalNameW")]
        private static extern int WNetGetUniversalName(string lpLocalPath, int dwInfoLevel, IntPtr lpBuffer, ref int lpBufferSize);
    }
}
