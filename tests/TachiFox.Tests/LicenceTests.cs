/*
 * Exercises the licence INI and the activation. An INI written by IniBuilder into the temporary
 * folder is read back with Ini.ReadFromFile, and ResponseController checks it against a signature
 * file. Activation is validated on its own fields and against an unreachable portal. WriteIni is
 * not given the installation number or the email, so the first test saves an Activation before
 * writing and expects to find its values in the INI. The portal test runs in an application domain
 * of its own.
 */
using System;
using System.IO;
using TachiFox.Builders.INI;
using TachiFox.GUI.ViewData.Communication;
using TachiFox.Models.Communication;
using TachiFoxLib.Models;
using TachiFoxLib.Models.INI;
using Xunit;

namespace TachiFox.Tests
{
    public class LicenceTests : TempDataDirectory
    {
        /// <summary>
        /// Both dates are formatted with Base.ShortDatePattern, the same pattern the assertions
        /// use, so the string comparisons hold. The 3 given here is what reads back as
        /// Status.CommState.
        /// </summary>
        private string WriteIni(DateTime nextComm, DateTime expire)
        {
            string iniFile = System.IO.Path.Combine(Path, Ini.FileName);
            Assert.True(IniBuilder.WriteIni(iniFile, 3, nextComm.ToString(Base.ShortDatePattern), expire.ToString(Base.ShortDatePattern),
                                            false, "http://127.0.0.1:1/TachiFoxPortal"));
            return iniFile;
        }

        [Fact]
        public void AnIniWrittenByTheBuilderReadsBackWithItsLicenceAndDates()
        {
            // This must run before WriteIni, because the installation number and email checked
            // below come from this saved activation and not from the builder's arguments.
            Assert.True(new Activation { Installation = "1234-5678", Email = "a@b.ch", LastName = "Aebi" }.Save());
            DateTime nextComm = DateTime.Today.AddMonths(1);
            DateTime expire = DateTime.Today.AddMonths(12);

            Ini ini = Ini.ReadFromFile(WriteIni(nextComm, expire));

            // None of these four limits is passed to WriteIni, so they are values the builder
            // fills in on its own.
            Assert.Equal(new[] { 1, 1, 10, 2 }, new[] { ini.Installation.MaxUser, ini.Installation.MaxVehicle, ini.Installation.VehicleFactor, ini.Installation.DriverFactor });
            Assert.Equal(nextComm.ToString(Base.ShortDatePattern), ini.Installation.NextCommDate);
            Assert.Equal(expire.ToString(Base.ShortDatePattern), ini.Installation.ExpireDate);
            Assert.Equal("1234-5678", ini.Installation.InstNumber);
            Assert.Equal("a@b.ch", ini.Client.Email);
            Assert.Equal(3, ini.Status.CommState);
            Assert.Equal(1, ini.Status.Authorized);
            // The contact is one month ahead and the expiry twelve months ahead, so neither is due
            // yet.
            Assert.False(ini.Installation.IsNextCommNeeded);
            Assert.False(ini.Installation.IsExpired);

            // The next contact is due on its day; the licence expires after its last day.
            ini = Ini.ReadFromFile(WriteIni(DateTime.Today, DateTime.Today));
            Assert.True(ini.Installation.IsNextCommNeeded);
            Assert.False(ini.Installation.IsExpired);
            ini = Ini.ReadFromFile(WriteIni(DateTime.Today.AddDays(-1), DateTime.Today.AddDays(-1)));
            Assert.True(ini.Installation.IsExpired);
        }

        [Fact]
        public void TheStartsSignatureCheckFailsWithoutTheSignatureFileOrOnceALicenceNumberInTheFileIsChanged()
        {
            string iniFile = WriteIni(DateTime.Today.AddMonths(1), DateTime.Today.AddMonths(12));
            // The signature is built and given a path, but nothing is written there yet, so the
            // first check has no file to compare with.
            IniSignature signature = IniBuilder.BuildIniSignature("TachiFoxPro", iniFile);
            signature.FilePath = System.IO.Path.Combine(Path, IniSignature.FileName);
            Assert.False(ResponseController.IsIniSignatureValid(iniFile, signature.FilePath));

            signature.WriteToFile();
            Assert.True(ResponseController.IsIniSignatureValid(iniFile, signature.FilePath));

            // The read-back confirms that the edit reached the element, so the failing check below
            // comes from the changed content alone.
            File.WriteAllText(iniFile, File.ReadAllText(iniFile).Replace("<MaxUser>1</MaxUser>", "<MaxUser>5</MaxUser>"));
            Assert.Equal(5, Ini.ReadFromFile(iniFile).Installation.MaxUser);
            Assert.False(ResponseController.IsIniSignatureValid(iniFile, signature.FilePath));
        }

        [Fact]
        public void AnActivationIsNotValidWhenThePortalCannotBeReached()
        {
            // Mono's web-services client replaces the configuration of its application domain (the
            // other tests would lose their connection string), so the portal is asked in a domain of its own.
            AppDomain domain = AppDomain.CreateDomain("portal", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                // DoCallBack is given a static method, so no test instance has to cross into the
                // other domain. Unload in finally drops the domain even when an assertion fails
                // inside it.
                domain.DoCallBack(AskThePortal);
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        private static void AskThePortal()
        {
            // A closed port on this machine: the portal cannot be reached from here.
            TachiFox.Properties.Settings.Default["TachiFox_ch_tachifox_portal_TachiFoxPortal"] = "https://127.0.0.1:1/TachiFoxPortal.asmx";
            // This is set after the URL is changed, and the static belongs to this domain only.
            Activation.Portal = new PortalActivation();
            Activation activation = new Activation
            {
                Installation = "1234-5678", Email = "a@b.ch", EmailConfirm = "a@b.ch", LastName = "Aebi", PostalCode = "3000", City = "Bern"
            };
            // Every field passes, so the failed activation below can only come from the
            // unreachable portal.
            Assert.True(activation.IsValid);

            Assert.Equal(TachiFox.Properties.Resources.MsgPortalNoConnectionAvailable, activation.ActivationResult);
            Assert.False(activation.IsActivationValid);
            // The failed check leaves the portal on HTTPS.
            Assert.StartsWith("https:", new Portal().WebServiceUrl);
        }

        [Fact]
        public void AnActivationNeedsItsFieldsAndTheSameEmailTwice()
        {
            Activation activation = new Activation
            {
                Installation = "1234-5678", Email = "a@b.ch", EmailConfirm = "a@b.c", LastName = "Aebi", PostalCode = "3000", City = " "
            };
            Assert.False(activation.IsValid);
            // The indexer is keyed by property name and gives a non-null error for each faulty
            // field.
            Assert.NotNull(activation[nameof(Activation.City)]);
            Assert.NotNull(activation[nameof(Activation.EmailConfirm)]);

            activation.City = "Bern";
            activation.EmailConfirm = "a@b.ch";
            Assert.True(activation.IsValid);
            // Both are set to the same malformed text, so the confirmation matches and only the
            // address format of Email is left to fail.
            activation.Email = activation.EmailConfirm = "not-an-address";
            Assert.NotNull(activation[nameof(Activation.Email)]);
        }
    }
}
