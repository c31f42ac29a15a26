namespace TachiFoxLib.Models.Directory
{
    /// <summary>
    /// The card archive (Data\CardArchiv\): the files kept from every card reading; also used for any folder searched by date.
    /// </summary>
    public class CardArchiv : BaseDirectory
    {
        public CardArchiv(string path)
            : base(path)
        {
        }
    }
}
