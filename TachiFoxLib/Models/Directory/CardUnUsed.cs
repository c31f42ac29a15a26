namespace TachiFoxLib.Models.Directory
{
    /// <summary>
    /// The card files that were read but not stored (Data\CardUnUsed\).
    /// </summary>
    public class CardUnUsed : BaseDirectory
    {
        public CardUnUsed(string path)
            : base(path)
        {
        }
    }
}
