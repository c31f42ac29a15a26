namespace TachiFoxLib.Models.TachoDrive.InternalData.DataTypes
{
    /// <summary>
    /// The 16-character number of a tachograph card: the driver identification (14 characters),
    /// then the replacement and the renewal index.
    /// </summary>
    public class CardNumber
    {
        private const int DriverIdentificationLength = 14;

        public CardNumber(string number)
        {
            Number = number ?? string.Empty;
        }

        public string Number { get; }

        /// <summary>
        /// The part that names the driver, the same on every replacement or renewal of the card.
        /// </summary>
        public string GetOwnerDriverIdentification()
        {
            return Number.Length > DriverIdentificationLength ? Number.Substring(0, DriverIdentificationLength) : Number;
        }
    }
}
