/*
 * Builds the item collections for the main menu's language, time model, time type and download key
 * configuration menus. Each public property calls a factory on every read, so a binding always
 * gets new item objects. Their selection flags are mirrored from the current settings, and
 * language is read through a static member while the time settings come from a fresh Settings
 * instance. The key configuration menu is built from the *.cng files found in the download key
 * configuration folder.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using TachiFox.Common;
using TachiFox.Properties;
using TachiFoxLib;
using TachiFoxLib.Models;
using Settings = TachiFox.Common.Settings;

namespace TachiFox.GUI.ViewData.Menu {
    /// <summary>
    /// Represents the MainMenu items</summary>
    public class MainMenuViewData : BaseViewData {
        #region Properties

        /// <summary>
        /// No caching: every get returns a new collection. An IsSelected change made on a
        /// previously returned item does not survive the next read of the property.
        /// </summary>
        public ObservableCollection<LanguageModelMenuItem> LanguageModelItems {
            get {
                return CreateLanguageModelMenuItems();
            }
        }

        public ObservableCollection<TimeModelMenuItem> TimeMenuMenuItems {
            get {
                return CreateTimeMenuMenuItems();
            }
        }

        public ObservableCollection<TimeTypeMenuItem> TimeTypeMenuItems {
            get {
                return CreateTimeTypeMenuItems();
            }
        }

        public ObservableCollection<DLKeyConfigMenuItem> DLKeyConfigMenuItems {
            get {
                return CreateDLKeyConfigMenuItems();
            }
        }

        #endregion

        #region Methods
        /// <summary>
        /// Returns null rather than an empty collection when the folder is missing or holds no
        /// *.cng files, so a bound menu receives null in those cases.
        /// </summary>
        private static ObservableCollection<DLKeyConfigMenuItem> CreateDLKeyConfigMenuItems() {
            try {
                // Create Key config Menu
                string userStoragePath = RegistryProvider.GetValueFromHKLMSubKeyEntry("SOFTWARE\\Solmenia\\TachiFox\\Pro", "UserStoragePath");
                // The default paths for the program are used unless the registry supplies a
                // non-empty user storage path, which then overrides them.
                Paths paths = new Paths(Resources.ProgramNameInternal);
                if (!string.IsNullOrEmpty(userStoragePath)) {
                    paths.UserStoragePath = userStoragePath;
                }

                string pathDownloadKeyConfig = paths.DownloadKeyConfigFilesPath;
                // An empty path and a path that does not exist on disk lead to the same null
                // result.
                if(string.IsNullOrEmpty(pathDownloadKeyConfig) || !System.IO.Directory.Exists(pathDownloadKeyConfig)) {
                    return null;
                }

                // Create key config menu
                string[] keyFilePaths = System.IO.Directory.GetFiles(pathDownloadKeyConfig, "*.cng", System.IO.SearchOption.TopDirectoryOnly);
                // Only files in the top folder with the .cng extension count; none found means
                // null.
                if(keyFilePaths == null || keyFilePaths.Length == 0) {
                    return null;
                }

                // Order by the numeric prefix of the file name, as the key's configuration is chosen
                keyFilePaths = TachiFoxLib.Models.TachoDrive.TachoDrive.OrderConfigFiles(keyFilePaths).Select(p => System.IO.Path.GetFileNameWithoutExtension(p)).ToArray();

                // Reused for each file name in turn; it ends up holding the header of the last
                // item.
                ObservableCollection<DLKeyConfigMenuItem> items = new ObservableCollection<DLKeyConfigMenuItem>();
                string displayHeader = string.Empty;
                for (int i = 0; i < keyFilePaths.Length; i++) {
                    // The header is the file name without extension, cut after the first
                    // underscore. For example, a name "03_Fleet" gives "Fleet". A name without an
                    // underscore gives IndexOf = -1, so Remove(0, 0) keeps the whole name.
                    displayHeader = keyFilePaths[i].Remove(0, keyFilePaths[i].IndexOf('_') + 1);
                    // The command parameter is the item's position in the ordered list, not the
                    // file name. The order produced by OrderConfigFiles therefore defines which
                    // number maps to which file.
                    items.Add(new DLKeyConfigMenuItem(displayHeader, i.ToString()));
                }
                if (items !=null && items.Count > 0) {
                    // The first key configuration is always marked selected, whatever the stored
                    // settings hold.
                    items[0].IsSelected = true;
                }

                return items;
            } catch (System.Exception) {
                // Rethrows unchanged with its original stack trace, so callers of the property see
                // the original exception.
                throw;
            }
        }

        /// <summary>
        /// Create TimeType menu items</summary>
        private static ObservableCollection<TimeTypeMenuItem> CreateTimeTypeMenuItems() {
            // A new Settings object is created on each call, so the selection reflects whatever
            // RapportTime holds at the moment of the read.
            Settings settings = new Settings();

            // The command parameter is the enum's integer value as text, which matches the integer
            // stored in settings and compared in the switch.
            TimeTypeMenuItem itemUtc = new TimeTypeMenuItem(Resources.TimeType_UTC, ((int)TimeType.UTC).ToString());
            TimeTypeMenuItem itemLocal = new TimeTypeMenuItem(Resources.TimeType_Local, ((int)TimeType.Local).ToString());

            // A stored value that is neither UTC nor Local leaves both items unselected.
            switch (settings.RapportTime) {
                case (int)TimeType.UTC:
                    itemUtc.IsSelected = true;
                    break;
                case (int)TimeType.Local:
                    itemLocal.IsSelected = true;
                    break;
            }

            // UTC is listed first, then Local, regardless of which one is selected.
            return new ObservableCollection<TimeTypeMenuItem> {
                itemUtc,
                itemLocal
            };
        }

        /// <summary>
        /// Create TimeModel menu items</summary>
        private static ObservableCollection<TimeModelMenuItem> CreateTimeMenuMenuItems() {
            Settings settings = new Settings();

            // Each item carries its time model's integer value as the command parameter, the same
            // number that settings.TimeModel is compared against below.
            TimeModelMenuItem item2011 = new TimeModelMenuItem(Resources.TimeModel_Type_ARV2011, ((int)TimeModel.ARV2011).ToString());
            TimeModelMenuItem item2006 = new TimeModelMenuItem(Resources.TimeModel_Type_EU2006, ((int)TimeModel.EU2006).ToString());
            TimeModelMenuItem item1995 = new TimeModelMenuItem(Resources.TimeModel_Type_ARV1995, ((int)TimeModel.ARV1995).ToString());

            // At most one of the three items is selected, and none when the stored time model
            // matches no case.
            switch (settings.TimeModel) {
                case (int)TimeModel.ARV2011:
                    item2011.IsSelected = true;
                    break;
                case (int)TimeModel.EU2006:
                    item2006.IsSelected = true;
                    break;
                case (int)TimeModel.ARV1995:
                    item1995.IsSelected = true;
                    break;
            }

            // Display order is fixed as ARV2011, EU2006, ARV1995.
            return new ObservableCollection<TimeModelMenuItem> {
                item2011,
                item2006,
                item1995
            };
        }

        /// <summary>
        /// Create Language menu items</summary>
        private static ObservableCollection<LanguageModelMenuItem> CreateLanguageModelMenuItems() {
            // The header is the enum member name itself (for example "DE"), not a localized
            // resource string.
            LanguageModelMenuItem itemDE = new LanguageModelMenuItem(ProgramLanguage.DE.ToString(),
                                                                             ((int) ProgramLanguage.DE).ToString());
            LanguageModelMenuItem itemFR = new LanguageModelMenuItem(ProgramLanguage.FR.ToString(),
                                                                             ((int) ProgramLanguage.FR).ToString());

            // Uses the static Settings.Language rather than an instance; any other stored language
            // value leaves both items unselected.
            if (Settings.Language == (int)ProgramLanguage.DE) {
                itemDE.IsSelected = true;
            } else if (Settings.Language == (int)ProgramLanguage.FR) {
                itemFR.IsSelected = true;
            }

            return new ObservableCollection<LanguageModelMenuItem> {
                itemDE,
                itemFR
            };
        }
        #endregion

    }
}
