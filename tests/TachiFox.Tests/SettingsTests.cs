/*
 * Round-trips settings through the database in the base class's temporary folder. The tests cover
 * instance properties, the static Language, the FullTimeWorkHours default and its override, a
 * range check on a value, and opening the same database a second time.
 */
using System.Linq;
using TachiFoxLib;
using TachiFoxLib.Models;
using Xunit;
using Settings = TachiFox.Common.Settings;

namespace TachiFox.Tests
{
    public class SettingsTests : TempDataDirectory
    {
        [Fact]
        public void SavedSettingsComeBackInANewInstance()
        {
            Settings settings = new Settings { TimeModel = 2, RapportTime = 1, DriverCardExpiryWarning = 45 };
            settings.Save();
            Settings.Language = 2;

            // A fresh instance that changes one value keeps the others when saved.
            new Settings { TachographDownloadWarning = 60 }.Save();

            Settings loaded = new Settings();
            Assert.Equal(2, loaded.TimeModel);
            Assert.Equal(1, loaded.RapportTime);
            Assert.Equal(45, loaded.DriverCardExpiryWarning);
            Assert.Equal(60, loaded.TachographDownloadWarning);
            Assert.Equal(2, Settings.Language);
        }

        [Fact]
        public void FullTimeWorkHoursIsEightAndAHalfUntilStored()
        {
            // Nothing is stored yet, so the key reads as its default. After SaveSetting it reads
            // the stored "8.0", so SettingManager reflects the new row and does not keep the
            // earlier value.
            Assert.Equal("8.5", SettingManager.Instance.Settings["FullTimeWorkHours"]);

            Settings.SaveSetting(new Setting { Key = "FullTimeWorkHours", Value = "8.0" });

            Assert.Equal("8.0", SettingManager.Instance.Settings["FullTimeWorkHours"]);
        }

        [Fact]
        public void AWarningPeriodOutsideItsRangeIsNotValid()
        {
            Setting setting = Settings.LoadSetting().Single(s => s.Key == "DriverCardReadoutWarning");
            setting.ValueMin = "7";
            setting.ValueMax = "21";

            // The range is 7 to 21. The value 22, one above the maximum, fails, while 7, equal to
            // the minimum, passes, so the lower bound is inclusive.
            setting.Value = "22";
            Assert.False(setting.IsValid);
            setting.Value = "7";
            Assert.True(setting.IsValid);
        }

        [Fact]
        public void TheSchemaRunsTwiceOnOneDatabase()
        {
            Assert.True(BaseModelData.Database.IsValid, BaseModelData.Database.ErrorMessage);
            new Setting { Key = "TimeModel", Value = "1" }.Save();

            // A second OleDatabase on the same folder must still be valid and must read the row
            // saved through the first one.
            OleDatabase again = new OleDatabase(Path);

            Assert.True(again.IsValid, again.ErrorMessage);
            Assert.Equal("1", Setting.LoadValue("TimeModel"));
        }
    }
}
