namespace TachiFoxLib.Models.Directory
{
    /// <summary>
    /// The files of the card being read (Data\FromCard\).
    /// </summary>
    public class FromCard : BaseDirectory
    {
        public FromCard(string path)
            : base(path)
        {
        }
    }
}
