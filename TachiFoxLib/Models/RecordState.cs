namespace TachiFoxLib.Models
{
    /// <summary>
    /// The edit state of a stored activity (Activity.CopyState). Int constants, because the
    /// callers compare CopyState with these and with plain numbers.
    /// </summary>
    public static class RecordState
    {
        /// <summary>
        /// A placeholder shown in a list, never stored.
        /// </summary>
        public const int UnSaveable = -1;

        /// <summary>
        /// Imported and unchanged, or changed back to its original type.
        /// </summary>
        public const int IsSafed = 0;

        /// <summary>
        /// Imported, with its type changed.
        /// </summary>
        public const int NeedSave = 1;

        /// <summary>
        /// Entered by hand; may be deleted.
        /// </summary>
        public const int HasDeleted = 2;
    }
}
