namespace TachiFoxLib
{
    /// <summary>
    /// Names the program and its installer share.
    /// </summary>
    public static class AppConstants
    {
        /// <summary>
        /// The program's key under HKLM.
        /// </summary>
        public const string RegistrySubKey = "SOFTWARE\\Solmenia\\TachiFox\\Pro";

        /// <summary>
        /// The value holding the folder the user chose for the data.
        /// </summary>
        public const string RegistryUserStorageKey = "UserStoragePath";

        /// <summary>
        /// The value holding the folder where the installation put the initial data.
        /// </summary>
        public const string RegistryDefaultUserStorageKey = "DefaultUserStoragePath";

        /// <summary>
        /// The id of the holiday calendar "none" that the program creates (the first one stored).
        /// </summary>
        public const long DEFAULT_HOLIDAY_ID = 1;
    }
}
