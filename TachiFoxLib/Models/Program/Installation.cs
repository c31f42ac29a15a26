using System.Reflection;

namespace TachiFoxLib.Models.Program
{
    /// <summary>
    /// The installed program version, as the INI file records it.
    /// </summary>
    public class Installation
    {
        public string VersionCode { get; set; }

        /// <summary>
        /// The installation now running: the version of the program's assembly.
        /// </summary>
        public static Installation LoadLastEntry()
        {
            Assembly program = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
            return new Installation { VersionCode = program.GetName().Version.ToString() };
        }
    }
}
