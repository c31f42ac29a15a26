using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using NLog;
using TachiFox.GUI.View;
using TachiFox.GUI.ViewData;
using TachiFox.GUI.ViewData.Communication;
using TachiFox.Models.Communication;
using TachiFox.Properties;
using TachiFoxLib;
using TachiFoxLib.Models;
using TachiFoxLib.Models.Activate;
using TachiFoxLib.Models.INI;
using WPFControls;

namespace TachiFox
{
    /// <summary>
    /// The start: authorisation and activation, the user storage path, then the main window.
    /// The dialogs before the main window are ordinary windows, so the application shuts down
    /// only when told to (ShutdownMode OnExplicitShutdown in App.xaml).
    /// </summary>
    public partial class App : Application
    {
        private const string RegistryKey = "SOFTWARE\\Solmenia\\TachiFox\\Pro";

        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        public App()
        {
            Startup += Application_Startup;
            DispatcherUnhandledException += Application_DispatcherUnhandledException;
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            logger.Info("{0} starts", TachiFox.Properties.Resources.ProgramName);

            if (TachiFox.Common.Settings.Language == (int)TachiFox.Common.ProgramLanguage.FR)
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("fr");
            }

            new InternetTimeWorker();

            // The INI files live in the user storage folder (as PortalWorker and ResponseController
            // read and write them), so the folder is chosen first.
            if (!BaseViewData.ShowSaveUserStoragePath())
            {
                Shutdown();
                return;
            }

            string userStoragePath = RegistryProvider.GetValueFromHKLMSubKeyEntry(RegistryKey, "UserStoragePath");
            Paths paths = new Paths(TachiFox.Properties.Resources.ProgramNameInternal);
            if (!string.IsNullOrEmpty(userStoragePath))
            {
                paths.UserStoragePath = userStoragePath;
            }

            LogManager.Configuration.Variables["TracePath"] = paths.TracePath;

            // The download key configurations ship beside the program; the storage folder takes them at its first use.
            if (!Directory.Exists(paths.DownloadKeyConfigFilesPath))
            {
                FileManager.DirectoryCopy(AppDomain.CurrentDomain.BaseDirectory + "Data\\DownloadKeyConfigFiles\\", paths.DownloadKeyConfigFilesPath, false);
            }

            string iniFilePath = userStoragePath + "\\" + Ini.FileName;
            string iniSignFilePath = userStoragePath + "\\" + IniSignature.FileName;

            // An INI file is checked against its signature, as the portal's validateIniSign does.
            if (File.Exists(iniFilePath) && !ResponseController.IsIniSignatureValid(iniFilePath, iniSignFilePath))
            {
                string text = File.Exists(iniSignFilePath) ? TachiFox.Properties.Resources.MsgIniFileSignatureInvalid : TachiFox.Properties.Resources.MsgIniFileSignatureNotExist;
                _ = WPFMessageBox.Show(
                    string.Format(TachiFox.Properties.Resources.Window_Title_Program, TachiFox.Properties.Resources.Ini_Title_CheckIni),
                    string.Format(text, TachiFox.Properties.Resources.ProgramName),
                    WPFMessageBoxButtons.OK,
                    WPFMessageBoxImage.Warning);
                logger.Warn("The INI file does not match its signature: {0}", iniFilePath);
                Shutdown();
                return;
            }

            if (!ActivationViewData.IsInstallationAuthorized(iniFilePath))
            {
                Shutdown();
                return;
            }

            // Activations are decided by the portal, which writes the INI file when it activates.
            Activation.Portal = new PortalActivation();
            if (!File.Exists(iniFilePath) && !Prolog.ShowActivationWindow(false))
            {
                logger.Info("The installation is not activated.");
                Shutdown();
                return;
            }

            MainViewData mainViewData = new MainViewData(iniFilePath, paths);
            MainWindow mainWindow = new MainWindow { DataContext = mainViewData };
            mainViewData.RequestClose += mainWindow.Close;
            mainWindow.Closed += (s, args) => Shutdown();

            MainWindow = mainWindow;
            mainWindow.Show();
        }

        private void Application_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            logger.Error(e.Exception);
            _ = WPFMessageBox.Show(
                TachiFox.Properties.Resources.ProgramName,
                e.Exception.Message,
                e.Exception.ToString(),
                WPFMessageBoxButtons.OK,
                WPFMessageBoxImage.Error);
            e.Handled = true;

            // An error before the main window leaves no window that could end the program.
            if (!(MainWindow is GUI.View.MainWindow))
            {
                Shutdown();
            }
        }
    }
}
