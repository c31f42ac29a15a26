/*
 * Runs an ordered list of response actions that check the INI signature, show activation, write a
 * default INI, contact the portal or shut the application down. The actions share three locals.
 * doProceed, once false, makes the later signature, activation, INI-building and communication
 * actions log and skip. currentResult holds the outcome of the latest signature check.
 * resultRequestParameter holds the code the next doCommunicate sends to the portal. After the
 * loop, a false doProceed returns false, and a false currentResult shows a warning and returns
 * false; otherwise the method returns true.
 */
using System;
using System.Collections.Generic;
using NLog;
using TachiFoxLib.Models.Communication;
using TachiFoxLib.Models.INI;
using TachiFoxLib.Properties;
using TachiFox.Models.Communication;
using System.Windows.Input;
using System.Windows;
using TachiFoxLib.Models;
using TachiFoxLib;

namespace TachiFox.GUI.ViewData.Communication
{
    /// <summary>
    /// ResponseController
    /// </summary>
    public class ResponseController
    {
        /// <summary>
        /// logger
        /// </summary>
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Key of the ini signature stored in the registry.
        /// </summary>
        private const string RegistrySignatureKey = "REGISTRY_SIGNATURE_KEY_PLACEHOLDER";

        /// <summary>
        /// ExecuteResponse for INI.
        /// </summary>
        /// <param name="respParams">List of <see cref="TachiFoxLib.Models.Communication.ResponseParameter"/></param>
        /// <returns>True, if succeeded.</returns>
        public static bool ExecuteResponseForIni(List<ResponseParameter> respParams)
        {
            // currentResult starts true, so a list with no signature check passes. doProceed
            // starts true, so the first guarded action runs.
            bool currentResult = true;
            bool doProceed = true;
            // Stays empty until an action assigns a code, so a doCommunicate placed first sends an
            // empty Id.
            string resultRequestParameter = string.Empty;

            string userStoragePath = TachiFoxLib.Models.Paths.InstallationPath("SOFTWARE\\Solmenia\\TachiFox\\Pro");
            userStoragePath = RegistryProvider.GetValueFromHKLMSubKeyEntry("SOFTWARE\\Solmenia\\TachiFox\\Pro", "UserStoragePath");

            // The INI and signature file names are appended to the storage path read from HKLM.
            string iniFilePath = userStoragePath + @"\" + TachiFoxLib.Models.INI.Ini.FileName;
            string iniSignFilePath = userStoragePath + @"\" + TachiFoxLib.Models.INI.IniSignature.FileName;

            Ini ini = new Ini(iniFilePath);
            IniSignature iniSign = new IniSignature(iniSignFilePath);
            IniSignature iniSignReg = IniSignature.ReadFromRegistry("SOFTWARE\\Solmenia\\TachiFox\\Pro\\Signature", 
                RegistrySignatureKey);

            // A default portal exists before the loop, so buildDefaultIni can use its URL even
            // when no INI has been read. doCommunicate replaces it.
            TachiFox.Models.Communication.Portal portal = new TachiFox.Models.Communication.Portal();

            // 1. Iterate through each response action
            foreach (ResponseParameter respParam in respParams)
            {
                // Entries with a null or empty action are skipped.
                if (string.IsNullOrEmpty(respParam.Action))
                {
                    continue;
                }

                logger.Trace("Executing '{0}'", respParam.Action);

                // Names are matched after trimming and are case-sensitive. An unknown name falls
                // to default and is ignored.
                switch (respParam.Action.Trim())
                {
                    case "validateIniSign":
                        if (!doProceed)
                        {
                            logger.Trace("Process 'validateIniSign' aborted due to previous action not succeeding.");
                            break;
                        }

                        // For example, a missing signature file makes this false. That sets
                        // RP_2040 here, and later leads to the warning dialog and a false return.
                        currentResult = IsIniSignatureValid(ini.FilePath, iniSign.FilePath);

                        if (!currentResult)
                        {
                            resultRequestParameter = TachiFoxLib.Properties.RequestParameterValues.RP_2040;
                        }
                        else
                        {
                            resultRequestParameter = TachiFoxLib.Properties.RequestParameterValues.RP_2010;
                        }

                        break;

                    case "validateIniSignReg":
                        if (!doProceed)
                        {
                            logger.Trace("Process 'validateIniSignReg' aborted, due to previous action not succeeding.");
                            break;
                        }

                        // The registry signature is read again at this point instead of reusing
                        // the value read before the loop.
                        iniSignReg = IniSignature.ReadFromRegistry("SOFTWARE\\Solmenia\\TachiFox\\Pro\\Signature", RegistrySignatureKey);

                        // 1.2 TachiFox.exe checks / core validates current ini with ini_sig from reg. key

                        IniSignature buildedSignReg = TachiFox.Builders.INI.IniBuilder.BuildIniSignature(
                            "TachiFoxPro", ini.FilePath);
                        // The signature rebuilt from the current INI is compared with the registry
                        // one. The result replaces any earlier check's outcome, so the last check
                        // wins.
                        currentResult = ini.IsValid(buildedSignReg, iniSignReg);


                        if (!currentResult)
                        {
                            resultRequestParameter = TachiFoxLib.Properties.RequestParameterValues.RP_2045;
                        }
                        else
                        {
                            resultRequestParameter = TachiFoxLib.Properties.RequestParameterValues.RP_2015;
                        }

                        break;

                    case "showActivationWindow":
                        // The code is set even when the step is skipped, so a later doCommunicate
                        // sends it either way.
                        resultRequestParameter = TachiFoxLib.Properties.RequestParameterValues.RP_0900;

                        if (!doProceed)
                        {
                            logger.Trace("Process 'showActivationWindow' aborted, due to previous action not succeeding.");
                            break;
                        }                        

                        // A false answer from the activation window stops every later guarded
                        // action.
                        doProceed = Prolog.ShowActivationWindow(true);
                        break;

                    case "buildDefaultIni":
                        // Start wait cursor
                        Mouse.OverrideCursor = Cursors.Wait;

                        resultRequestParameter = TachiFoxLib.Properties.RequestParameterValues.RP_1010;

                        if (!doProceed)
                        {
                            // The wait cursor set above is cleared on the skip path too.
                            Mouse.OverrideCursor = null;
                            logger.Trace("Process 'buildDefaultIni' aborted, due to previous action not succeeding.");
                            break;
                        }

                        // finally clears the wait cursor even if writing throws. Such an exception
                        // then leaves this method.
                        try
                        {
                            // The default INI is written with 1, 12 and the portal URL without
                            // extension. A false return stops the later guarded actions.
                            doProceed = TachiFox.Builders.INI.IniBuilder.WriteDefaultIni(
                                iniFilePath, 1, 12, portal.WebServiceUrlWithoutExtension);
                        }
                        finally
                        {
                            // End wait cursor
                            Mouse.OverrideCursor = null;
                        }

                        logger.Trace("Action buildDefaultIni ended successfully");
                        break;

                    case "doCommunicate":
                        if (!doProceed)
                        {
                            logger.Trace("Process 'doCommunicate' aborted, due to previous action not succeeding.");
                            break;
                        }

                        // Get tachifox portal
                        if (ini.IsExist)
                        {
                            // has ini to many portal instances
                            portal = new TachiFox.Models.Communication.Portal(Ini.ReadFromFile(ini.FilePath).Portal.URL);
                        }
                        else
                        {
                            portal = new TachiFox.Models.Communication.Portal();
                        }

                        if (portal.IsAvailable)
                        {
                            logger.Trace("Portal is available. RequestParam: {0}, starting PortalWorker", resultRequestParameter);
                            PortalWorker worker = new PortalWorker();
                            // RunAsync is called without waiting for a result, so the loop goes on
                            // while the request runs. The Id is the code left by the latest
                            // earlier action.
                            worker.RunAsync(true, new TachiFoxLib.Models.Communication.RequestParameter() { Id = resultRequestParameter });

                            logger.Trace("'doCommunicate' ended successfully");
                        }
                        else
                        {
                            logger.Warn("Portal not available.");
                        }
                        break;

                    case "doShutdown":
                        // This action ignores doProceed, and the call does not end the loop, so
                        // any remaining actions still run.
                        Application.Current.Shutdown();
                        break;

                    default:
                        continue;
                }
            }

            // 1.5 Check if every ini building went well
            if (!doProceed)
            {
                // A stopped chain returns false without showing the signature warning.
                return false;
            }

            if(!currentResult)
            {
                // Reached only when every guarded step proceeded but the latest signature check
                // failed. The user sees a warning and the method reports false.
                string text = string.Format(Properties.Resources.MsgIniFileSignatureInvalid, Properties.Resources.ProgramName);
                WPFControls.WPFMessageBox.Show(
                    String.Format(TachiFox.Properties.Resources.Window_Title_Program, TachiFox.Properties.Resources.Ini_Title_CheckIni),
                        text, WPFControls.WPFMessageBoxButtons.OK, WPFControls.WPFMessageBoxImage.Warning);

                logger.Warn("Ini has been modified: {0}", iniFilePath);
                return false;
            }

            return true;
        }

        /// <summary>
        /// True when the signature file exists and holds the signature built over the INI file.
        /// </summary>
        public static bool IsIniSignatureValid(string iniFilePath, string iniSignFilePath)
        {
            // 1.1 TachiFox.exe builds the Signature / core building this.ini signature - builds db check up value
            // 1.2 TachiFox.exe reads core from ini file
            // 1.3 TachiFox.exe checks / core validates current Ini / core fetches Ini signature and checks it with this current signature
            return System.IO.File.Exists(iniSignFilePath) && new Ini(iniFilePath).IsValid(
                TachiFox.Builders.INI.IniBuilder.BuildIniSignature("TachiFoxPro", iniFilePath), IniSignature.ReadFromFile(iniSignFilePath));
        }
    }
}
