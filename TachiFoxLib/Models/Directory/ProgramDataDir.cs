namespace TachiFoxLib.Models.Directory
{
    /// <summary>
    /// The data folder itself (&lt;UserStoragePath&gt;Data\).
    /// </summary>
    public class ProgramDataDir : BaseDirectory
    {
        public ProgramDataDir(string path)
            : base(path)
        {
        }
    }
}
