namespace TachiFox.Common
{
    public static class Globals
    {
        /// <summary>
        /// The list states of a driver or vehicle row: Root is the active (licence-counted) state,
        /// Discard the inactive one that carries an end date.
        /// </summary>
        public enum VinState
        {
            Root = 0,
            Discard = 1
        }
    }
}
