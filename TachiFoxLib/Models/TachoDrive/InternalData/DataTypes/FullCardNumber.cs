namespace TachiFoxLib.Models.TachoDrive.InternalData.DataTypes
{
    /// <summary>
    /// A card number as a vehicle unit records it.
    /// </summary>
    public class FullCardNumber
    {
        public FullCardNumber(string cardNumber)
        {
            this.cardNumber = new CardNumber(cardNumber);
        }

        public CardNumber cardNumber { get; }
    }
}
