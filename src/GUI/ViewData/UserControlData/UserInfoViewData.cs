/*
 * Handles drivers coming from driver card data. ProcessUser checks a read user against the stored
 * records and takes one of three paths: it adds a new user after a licence dialog, refreshes the
 * record of a known card, or asks before moving a driver to a new card. It returns false whenever
 * the user should not be imported. ImportDriverDDD uses ProcessUser as the gate before storing any
 * card data. Both methods are static and share only the class logger; the instance properties just
 * hold display text and list items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TachiFoxLib.Models;
using NLog;
using System.Windows.Input;
using System.Windows;
using TachiFox.GUI.ViewData.List;
using TachiFox.GUI.ViewData.Drivers;
using TachiFox.Common;
using System.Globalization;
using System.Diagnostics;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using DataFileReader;
using TachiFoxLib;
using TachiFoxLib.Models.INI;
using TachiFoxLib.Models.Export.Tachodrive;
using TachiFoxLib.Models.SmartCard;
using TachiFoxLib.Models.Content.HolidayModel;
using TachiFoxLib.Models.Content.SpecialDayModel;

namespace TachiFox.GUI.ViewData.UserControlData
{
    /// <summary>
    /// Decides whether a driver read from a card is added, refreshed or rejected; only the static
    /// ProcessUser and ImportDriverDDD carry logic.
    /// </summary>
    public class UserInfoViewData : WorkspaceViewData
    {
        //Konstructor
        public UserInfoViewData()
		{            
        }

        //Properties

        public string InfoTextTop { get; set; }
        public string InfoTextBottom { get; set; }

        public List<ListItem> ListItems { get; set; }

        //Methoden
        public static bool ProcessUser(User user)
        {
            string folder = Paths.InstallationPath(AppConstants.RegistrySubKey) + "\\" + Ini.FileName;
            folder = RegistryProvider.GetValueFromHKLMSubKeyEntry(AppConstants.RegistrySubKey, AppConstants.RegistryUserStorageKey);
            // The ini path is the user storage folder read from HKLM with the ini file name
            // appended.
            string iniPath = folder + "\\" + Ini.FileName;

            Settings settings = new Settings();
            string title = String.Format(Properties.Resources.Window_Title_Program,
                Properties.Resx.TFPro.TFProUIStrings.LicenceInfo);

            Ini ini = Ini.ReadFromFile(iniPath);

            // load holidayDays;
            HolidaySchemeFlatCollection holidayDays = HolidaySchemeFlat.LoadScheme(-1, -1, false, false);
            // Every holiday scheme becomes an id/name pair offered as a choice in each dialog row;
            // if no schemes load, the list stays empty.
            List<Status> holidayCalenders = new List<Status>();
            if (holidayDays != null)
            {
                holidayCalenders.AddRange(holidayDays.GetSchemeKeyPairs().Select(schemeKeyPairs => new Status { ID = (int)schemeKeyPairs.Key, Name = schemeKeyPairs.Value }));
            }


            if (user.IsNewUser)
            {
                logger.Info("New user: {0}", user.CompleteName);

                int userCount = User.NumberOfStoredUser;
                // Licence limit is MaxUser times DriverFactor. For example, 10 × 2 = 20, so with
                // 20 drivers already stored the new one is refused.
                int maxUser = ini.Installation.MaxUser * ini.Installation.DriverFactor;

                if (userCount >= maxUser)
                {
                    ShowMaxUserInfo(userCount, maxUser);
                    return false;
                }
                else
                {
                    // The new driver's row is editable and starts on the default holiday calendar.
                    // Stored valid drivers are added read-only, so the dialog shows the whole
                    // licence use.
                    List<CbxDriverListItem> currentAndNewUser = new List<CbxDriverListItem> {
                        new CbxDriverListItem()
                        {
                            CardNumber = user.CardNumber,
                            FirstName = user.FirstName,
                            LastName = user.LastName,
                            HolidayCalenders = holidayCalenders,
                            HolidayCalenderID = (int)AppConstants.DEFAULT_HOLIDAY_ID
                        }
                    };

                    if (userCount > 0)
                    {
                        List<User> users = User.LoadCollection().AsEnumerable().ToList();

                        // show the valid users not editable
                        currentAndNewUser.AddRange(users.Where(currUser => currUser != null && currUser.IsValid).Select(currUser => new CbxDriverListItem
                        {
                            CardNumber = currUser.CardNumber,
                            FirstName = currUser.FirstName,
                            LastName = currUser.LastName,
                            IsEnabled = false,
                            IsReadOnly = true,
                            IsDatePickerFromDateEnabled = false,
                            IsDatePickerToDateEnabled = false,
                            SelectedStartDate = currUser.BeginDate,
                            StateID = currUser.StateID,
                            HolidayCalenderID = (int)currUser.HolidaySchemeID,
                            HolidayCalenders = holidayCalenders 
                        }));
                    }

                    // sort by state ID, then last name
                    currentAndNewUser = currentAndNewUser.OrderBy(i => i.StateID).ThenBy(i => i.LastName).ToList();

                    List<CbxDriverListItem> ret = UserViewDialogs.ShowLicenceInfo(title, currentAndNewUser, maxUser, userCount);
                    // A null or empty result from the dialog means the driver is not imported.
                    if (null == ret || false == (ret.Count > 0))
                    {
                        logger.Info("Not importing user {0}", user.CompleteName);
                        return false;
                    }
                    else
                    {
                        // Only the first returned row is read; its dates, state and holiday scheme
                        // are written to the user before Save.
                        CbxDriverListItem data = ret[0];
                        user.BeginDate = data.SelectedStartDate;
                        user.EndDate = data.SelectedEndDate;
                        user.StateID = data.StateID;
                        user.HolidaySchemeID = data.HolidayCalenderID;

                        user.Save();

                        // After saving, the user's special days are synced from the chosen
                        // scheme's holidays. The hours default to 8.5 and are replaced by the
                        // FullTimeWorkHours setting, which is parsed with invariant culture so
                        // "7.5" reads as 7.5 on any system; a malformed setting throws.
                        HolidayDayCollection schemeHolidayDays = HolidayDay.LoadCollectionBySchemeId(user.HolidaySchemeID);
                        if (schemeHolidayDays != null)
                        {
                            double fullTimeWorkHours = 8.5;
                            string fullTimeWorkHoursSetting = SettingManager.Instance.Settings["FullTimeWorkHours"];
                            if (false == String.IsNullOrEmpty(fullTimeWorkHoursSetting))
                            {
                                fullTimeWorkHours = double.Parse(fullTimeWorkHoursSetting, CultureInfo.InvariantCulture);
                            }

                            TachiFoxLib.Models.Content.SpecialDayModel.SpecialDay.SyncHolidayDaysByUserId(user.ID, schemeHolidayDays, fullTimeWorkHours);
                        }
                    }
                }
            }
            else if (user.CardNumberExist)
            {
                logger.Trace("Cardnumber {0} already existent", user.CardNumber);

                // A known card number keeps the begin and end dates, state and holiday scheme of
                // the stored record with the same ID, and then the user is updated.
                User oldUserData = User.LoadUserById(user.ID);
                user.BeginDate = oldUserData.BeginDate;
                user.EndDate = oldUserData.EndDate;
                user.StateID = oldUserData.StateID;
                user.HolidaySchemeID = oldUserData.HolidaySchemeID;

                user.Update();

                logger.Trace("User updated");
            }
            else if (user.HasNewCard)
            {
                logger.Info("New card: {0}", user.CardNumber);

                // A record is created for the stored card number before the question is asked. If
                // the answer is Yes, the user's settings are copied from the record with this new
                // record's ID.
                User userNewCard = User.CreateUser(User.GetStoredCardNumber(user), user.LastName, user.FirstName, user.DateOfBirth,
                                                    user.Language, user.BeginDate, user.EndDate, user.StateID);

                // Declining the new card returns false, so the caller imports nothing.
                if (BaseViewData.ShowNewCardInfo(user, userNewCard) == WPFControls.WPFMessageBoxResult.Yes)
                {
                    User oldUserData = User.LoadUserById(userNewCard.ID);

                    user.BeginDate = oldUserData.BeginDate;
                    user.EndDate = oldUserData.EndDate;
                    user.StateID = oldUserData.StateID;
                    user.HolidaySchemeID = oldUserData.HolidaySchemeID;

                    user.Update();
                    logger.Trace("New Card updated ({0})", user.CardNumber);
                }
                else
                {
                    logger.Trace("Do not use new card {0}", user.CardNumber);
                    return false;
                }
            }

            // Reached for accepted new users, known cards, accepted new cards, and users matching
            // none of the three flags.
            return true;

        }

        /// <summary>
        /// Converts one driver card file to XML through a shared driverdata.xml in the archive
        /// folder, reads it back, puts its driver through ProcessUser as a card read does and stores
        /// the card data; a refused driver stores nothing. Errors are logged and not rethrown, so
        /// a batch carries on with the next file.
        /// </summary>
        public static void ImportDriverDDD(string FinalFileName, string paths)
        {
            try
            {
                DataFile df = DriverCardDataFile.Create();

                const string xmlFileName = "driverdata.xml";
                // paths is joined to the file name without a separator, so it must end with one:
                // "Archive\\" gives "Archive\\driverdata.xml".
                Directory.CreateDirectory(paths);

                if (!File.Exists(paths + xmlFileName))
                {
                    FileStream stream = File.Create(paths + xmlFileName);
                    stream.Close();
                }
                // Each import writes the same driverdata.xml, so the XML read back is that of the
                // last file processed into this folder.
                using (XmlWriter writer = XmlWriter.Create(paths + xmlFileName))
                {
                    df.Process(FinalFileName, writer);
                }

                //deserialize
                string xmlpath = Convert.ToString(paths) + xmlFileName;

                DriverData driverData = new DriverData();
                XmlSerializer deserializer = new XmlSerializer(typeof(DriverData));
                using(StreamReader reader = new StreamReader(xmlpath))
                {
                    // The XML must match the DriverData layout; a mismatch throws and is logged by
                    // the catch below.
                    driverData = (DriverData)deserializer.Deserialize(reader);
                }

                DriverCardDataType data = DriverCardDataType.ConvertFrom(driverData);
                // An invalid driver is rejected before ProcessUser runs, so no dialog appears for
                // it.
                if (!data.driverInfo.IsValid || !ProcessUser(data.driverInfo))
                {
                    logger.Info("Not importing {0}", FinalFileName);
                    return;
                }

                Card card = new Card();
                // The save result only goes to debug output; callers get no return value.
                Base.SaveResult result = card.SaveCardData(data);
                Debug.Print(result.ToString());
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Shared by both static methods.
        /// </summary>
        private static Logger logger = LogManager.GetCurrentClassLogger();
    }
}
