/*
 * Holds a card holder's surname and first names as two Name objects. Every constructor and setter
 * replaces a null with an empty name, so the getters never return null and VuCardIWData.Save can
 * read .name without checks.
 */
namespace TachiFoxLib.Models.TachoDrive.InternalData.DataTypes
{
    /// <summary>
    /// The surname and first names of a card holder.
    /// </summary>
    public class HolderName
    {
        private Name _holderSurname = new Name();
        private Name _holderFirstNames = new Name();

        public HolderName()
        {
        }

        public HolderName(string surname, string firstNames)
        {
            // A null part becomes an empty text, e.g. a database row whose HolderSurname is not a
            // string.
            _holderSurname = new Name { name = surname ?? string.Empty };
            _holderFirstNames = new Name { name = firstNames ?? string.Empty };
        }

        public Name getHolderSurname()
        {
            return _holderSurname;
        }

        public void setHolderSurname(Name holderSurname)
        {
            _holderSurname = holderSurname ?? new Name();
        }

        public Name getHolderFirstNames()
        {
            return _holderFirstNames;
        }

        public void setHolderFirstNames(Name holderFirstNames)
        {
            _holderFirstNames = holderFirstNames ?? new Name();
        }
    }
}
