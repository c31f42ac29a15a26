namespace TachiFoxLib.Models
{
    /// <summary>
    /// Base of the stored models: change notification and the program's database.
    /// </summary>
    public class BaseModelData : Base
    {
        private static OleDatabase _database;

        /// <summary>
        /// The database of the current data folder; a new one when the folder has changed
        /// (the user storage path can be moved while the program runs).
        /// </summary>
        public static OleDatabase Database
        {
            get
            {
                string dataDirectory = OleDatabase.GetDataDirectory();
                if (_database == null || _database.DataDirectory != dataDirectory)
                {
                    _database = new OleDatabase(dataDirectory);
                }

                return _database;
            }
        }
    }
}
