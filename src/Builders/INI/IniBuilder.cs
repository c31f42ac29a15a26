/*
 * Assembles the program's ini data from stored activation and installation records, writes it to a
 * file, optionally copies it into the registry, and signs it. BuildIni gathers the sections,
 * WriteIni stores them, and the BuildIniSignature overloads compute a signature over the ini's
 * serialized bytes. WriteDefaultIni runs these in a fixed order, because the ini file must be on
 * disk before the signature step reads it back.
 */
using System;
using System.IO;

using NLog;

using TachiFox.Common;

using TachiFoxLib.Models;
using TachiFoxLib.Models.INI;
using TachiFoxLib.Models.INI.IniModel;
using TachiFoxLib.Models.INI.IniSignatureModel;
using TachiFoxLib.Models.Program;
using TachiFoxLib.OS;

namespace TachiFox.Builders.INI
{
	public class IniBuilder
	{
		private static Logger logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// The same key is passed to both registry saves, the one for the ini data and the one for
		/// its signature.
		/// </summary>
		private const string RegistryKeyCryptography = "REGISTRY_CRYPTOGRAPHY_KEY_PLACEHOLDER";

		/// <summary>
		/// Schreibt die 'ini' Datei
		/// </summary>
		public static bool WriteIni(string iniFile, int portalCommState, string portalNextCommDate,
			string expireDate, Boolean saveToRegistry, string webServiceUrlWithoutExtension)
		{
			// Returns true on success; any failure is logged and rethrown, so callers never get
			// false from this method.
			try
			{
				var ini = BuildIni(iniFile, portalCommState, portalNextCommDate, expireDate, webServiceUrlWithoutExtension);

				logger.Trace("Ini-File is being created...");
				ini.WriteToFile();
				logger.Trace("Ini-File created.");

				// The registry copy is written from the same Ini object, after the file, so both
				// come from the same section data.
				if (saveToRegistry)
				{
					logger.Trace("Ini-Data is being written to the Registry.");
					ini.SaveToRegistry("SOFTWARE\\Solmenia\\TachiFox\\Pro", RegistryKeyCryptography);
					logger.Trace("Ini-Data has been written to the Registry.");
				}

				return true;
			}
			catch (Exception ex)
			{
				logger.Error(ex);
				throw;
			}
		}

		/// <summary>
		/// Loads the current activation and the last installation entry and turns them into five
		/// sections: installation, status, creation date and time, client details, and portal URL.
		/// Booleans go in as 16-bit numbers, so true becomes 1 and false becomes 0.
		/// </summary>
		public static Ini BuildIni(string iniFile, int commState, string nextCommDate, string expireDate,
			string webServiceUrlWithoutExtension)
		{
			var activation = Activation.Load();
			var installation = Installation.LoadLastEntry();

			var iniInstallation = Ini_Installation.CreateInstallation(
				"Installation", 1, activation.Installation,
				TachiFox.Common.Common.PROG_Name, installation.VersionCode, 1, 1,
				nextCommDate, expireDate, SystemChecker.MacAdress, SystemChecker.MachineName,
				Environment.OSVersion.VersionString,
				System.Globalization.CultureInfo.CurrentCulture.Name, TachiFox.Common.Common.PROG_Name,
				"2.5.0", 10, 2);

			var iniStatus = Ini_Status.CreateStatus("Status", commState, Convert.ToInt16(true));

			var dateTimeNow = DateTime.Now;
			var iniIniFile = Ini_IniFile.CreateIniFile("IniFile", dateTimeNow.ToString(Base.ShortDatePattern),
				dateTimeNow.ToString("HH:mm:ss"), TachiFox.Common.Common.PROG_Name);

			var iniClient = Ini_Client.CreateClient("Client", activation.LastName, activation.FirstName,
				activation.City, activation.PostalCode, activation.Country, activation.Language, activation.Email,
				Convert.ToInt16(activation.IsNewsLetter), activation.CompanyName);

			var iniPortal = Ini_Portal.CreatePortal("Portal", webServiceUrlWithoutExtension);

			return Ini.CreateIni(iniFile, "TachiFox", "Version", "1.0",
				iniInstallation, iniStatus, iniIniFile, iniClient, iniPortal);
		}

		public static IniSignature BuildIniSignature(string ident, string iniFile)
		{
			return BuildIniSignature(ident, iniFile, null);
		}

		/// <summary>
		/// Reads the ini back from disk and serializes it again, so the signature covers the bytes
		/// produced by WriteToFileBytes and not the raw file contents.
		/// </summary>
		public static IniSignature BuildIniSignature(string ident, string iniFile, string iniSignatureFile)
		{
			var ini = Ini.ReadFromFile(iniFile);

			return BuildIniSignature(ident, iniFile, iniSignatureFile, ini.WriteToFileBytes());
		}

		public static IniSignature BuildIniSignature(string ident, string iniFile, string iniSignatureFile, byte[] iniFileBytes)
		{
			var iniReader = new IniReader();
			// The key is built from the ident together with the string "1", and that same string
			// is also passed into the signature info below.
			var iniKey = iniReader.BuildKey(ident, 1.ToString());

			var signInfo = IniSign_Info.CreateInfo(TachiFox.Common.Common.PROG_Name, iniSignatureFile,
				Convert.ToString(File.GetLastWriteTime(iniFile)), Convert.ToString(DateTime.Now), 1.ToString(),
				IniSignature.CreateSignatureCode(iniFileBytes, iniKey), IniSignature.CreatorOfSignature.Client);

			return IniSignature.CreateIniSignature(iniSignatureFile, "1.0", signInfo);
		}

		public static bool WriteDefaultIni(string iniFile, int nextCommMonthInterval, int expireDateMonthInterval,
			string webServiceUrlWithoutExtension)
		{
			logger.Trace("Ini-File and corresponding Signature are being generated: {0}", iniFile);

			try
			{
				// Both dates are counted from the current time. With intervals of 1 and 12, the
				// next communication falls one month ahead and the expiry twelve months ahead,
				// each formatted with the short date pattern.
				var dateTime = DateTime.Now;
				dateTime = dateTime.AddMonths(nextCommMonthInterval);
				var nextCommDate = dateTime.ToString(Base.ShortDatePattern);

				dateTime = DateTime.Now;
				dateTime = dateTime.AddMonths(expireDateMonthInterval);
				var expireDate = dateTime.ToString(Base.ShortDatePattern);

				var commState = 1;

				logger.Info("Ini-Data is being written. NextCommDate: {0}; ExpireDate: {1}; Default Ini is being written.", nextCommDate, expireDate);
				WriteIni(iniFile, commState, nextCommDate, expireDate, true, webServiceUrlWithoutExtension);

				logger.Trace("Default Registry Entries are being written...");
				// This must follow WriteIni, because the signature is computed from the ini file
				// it just wrote.
				var iniSignature = BuildIniSignature("TachiFoxPro", iniFile);
				iniSignature.SaveToRegistry("SOFTWARE\\Solmenia\\TachiFox\\Pro\\Signature", RegistryKeyCryptography);

				logger.Trace("Default Ini and Registry entries written.");

				return true;
			}
			catch (Exception ex)
			{
				// Any failure ends here and is reported as false instead of propagating, including
				// the exception rethrown by WriteIni.
				logger.Warn("Default Ini and Registry-Entries were NOT written");
				logger.Error(ex);
				return false;
			}
		}
	}
}
