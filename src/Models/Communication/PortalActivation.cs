/*
 * Activates an installation through the portal in a fixed order. It checks that the portal can be
 * reached, authenticates the installation number and e-mail, builds a licence INI from the
 * activation data and sends it with RP_0900. It then writes the returned INI and, when the portal
 * gives one, its signature into the user storage folder. Activate returns a message for the user
 * on every path and sets isActivated to true only on the last one.
 */
using System;
using System.Web.Services.Protocols;
using NLog;
using TachiFox.Builders.INI;
using TachiFoxLib;
using TachiFoxLib.Models;
using TachiFoxLib.Models.Activate;
using TachiFoxLib.Models.INI;
using TachiFoxLib.Models.INI.IniModel;
using TachiFoxLib.Properties;
using Resources = TachiFox.Properties.Resources;

namespace TachiFox.Models.Communication
{
    /// <summary>
    /// Activation through the portal: it authenticates the installation number and e-mail, then
    /// returns the licence INI for the customer data, which is written with the portal's signature
    /// (as PortalWorker does). Nothing else activates.
    /// </summary>
    public class PortalActivation : IActivationPortal
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Each early return leaves isActivated false and writes no file.
        /// </summary>
        public string Activate(Activation activation, out bool isActivated)
        {
            isActivated = false;
            Portal portal = new Portal();
            if (!portal.IsAvailable)
            {
                return Resources.MsgPortalNoConnectionAvailable;
            }

            if (!portal.AuthenticateClient(activation.Installation, activation.Email))
            {
                return Resources.LoginError;
            }

            string path = RegistryProvider.GetValueFromHKLMSubKeyEntry(AppConstants.RegistrySubKey, AppConstants.RegistryUserStorageKey);
            string iniFilePath = path + "\\" + Ini.FileName;
            // The next-communication date is now plus NextCommMonthInterval months and the expiry
            // date is now plus ExpireDateMonthInterval months, both written in
            // Base.ShortDatePattern.
            Ini ini = IniBuilder.BuildIni(iniFilePath, 1, DateTime.Now.AddMonths(Portal.NextCommMonthInterval).ToString(Base.ShortDatePattern),
                DateTime.Now.AddMonths(Portal.ExpireDateMonthInterval).ToString(Base.ShortDatePattern), portal.WebServiceUrlWithoutExtension);
            ini.Installation.InstNumber = activation.Installation;
            ini.Client = Ini_Client.CreateClient("Client", activation.LastName, activation.FirstName, activation.City,
                activation.PostalCode, activation.Country, activation.Language, activation.Email,
                Convert.ToInt16(activation.IsNewsLetter), activation.CompanyName);

            Ini activatedIni;
            try
            {
                activatedIni = portal.UpdateIni(ini, RequestParameterValues.RP_0900);
            }
            catch (SoapException ex)
            {
                logger.Warn(ex, "The portal refused the activation.");
                // The SOAP detail holds a response code, and the resource code + "_Msg" gives its
                // message. With no detail the lookup is "_Msg", and when no resource matches, the
                // exception's own message is returned.
                string code = ex.Detail?.InnerText;
                return ResponseParameterValues.ResourceManager.GetString(code + "_Msg") ?? ex.Message;
            }

            // No reply, no status or Authorized 0 counts as a refusal, and nothing is written.
            if (activatedIni?.Status == null || activatedIni.Status.Authorized == 0)
            {
                return Resources.MsgValidationActivationInvalid;
            }

            activatedIni.FilePath = iniFilePath;
            // The INI is written before the signature is created from it; at start the program
            // checks this file against the signature file written below.
            activatedIni.WriteToFile();
            IniSignature signature = portal.CreateSignature("TachiFoxPro", activatedIni, RequestParameterValues.RP_0900);
            if (signature != null)
            {
                signature.Info.Creator = 2;
                // The signature file goes next to the INI, under the name the start looks for.
                signature.FilePath = path + "\\" + IniSignature.FileName;
                signature.WriteToFile();
            }

            isActivated = true;
            return Resources.MsgValidationActivationValid;
        }
    }
}
