namespace TachiFoxLib.Models.Directory
{
    /// <summary>
    /// The folder the support files are copied to (Data\ToSupport\).
    /// </summary>
    public class ToSupport : BaseDirectory
    {
        public ToSupport(string path)
            : base(path)
        {
        }
    }
}
