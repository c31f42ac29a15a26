using System.Collections.Generic;

namespace TachiFoxLib.Models.Directory
{
    /// <summary>
    /// The archive of the files read from the download key (Data\DownloadKeyArchiv\).
    /// </summary>
    public class DownloadKeyArchiv : BaseDirectory
    {
        public DownloadKeyArchiv(string path)
            : base(path)
        {
        }

        /// <summary>
        /// The search patterns of the download files (vehicle units M_, driver cards C_, S_);
        /// each call gives a new list that the caller may extend.
        /// </summary>
        public static List<string> FileFilter
        {
            get { return new List<string> { "M_*.DDD", "C_*.DDD", "S_*.DDD" }; }
        }
    }
}
