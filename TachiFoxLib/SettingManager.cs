using System.Collections.Generic;
using TachiFoxLib.Models;

namespace TachiFoxLib
{
    /// <summary>
    /// Read access to the stored settings by key.
    /// </summary>
    public class SettingManager
    {
        public static SettingManager Instance { get; } = new SettingManager();

        private SettingManager()
        {
        }

        /// <summary>
        /// The settings as stored now (defaults where a key has no row).
        /// </summary>
        public Dictionary<string, string> Settings
        {
            get
            {
                Dictionary<string, string> settings = new Dictionary<string, string>();
                foreach (Setting setting in Setting.LoadAll())
                {
                    settings[setting.Key] = setting.Value;
                }

                return settings;
            }
        }
    }
}
