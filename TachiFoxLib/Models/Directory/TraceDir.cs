namespace TachiFoxLib.Models.Directory
{
    /// <summary>
    /// The trace files (Data\Trace\, yyyy-MM-dd_TachiFox-ProTrace.txt).
    /// </summary>
    public class TraceDir : BaseDirectory
    {
        public TraceDir(string path)
            : base(path)
        {
        }
    }
}
