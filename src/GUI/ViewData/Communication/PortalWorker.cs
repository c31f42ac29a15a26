/*
 * Runs one portal synchronization on a BackgroundWorker while a small window shows its progress.
 * RunAsync builds the progress window and starts the worker, passing the request parameters as the
 * worker argument. Worker_DoWork runs on the worker thread and does the main work: it reads or
 * creates the ini file in the storage folder named in the registry, checks that the portal
 * answers, authenticates, asks the portal for an ini update, writes the result back, copies
 * changed client data into the activation record and may write a signature file. Progress and
 * status text go through ReportProgress to Worker_ProgressChanged, which updates the shared
 * progress view data. Worker_RunWorkerCompleted closes that view data and turns any exception
 * thrown in DoWork into a message, a response action or an application shutdown.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Web.Services.Protocols;
using System.Windows;
using TachiFox.Builders.INI;
using TachiFox.GUI.View;
using TachiFox.GUI.View.UserControls;
using TachiFox.GUI.ViewData.UserControlData;
using TachiFox.Models.Communication;
using TachiFoxLib.Models;
using TachiFoxLib.Models.Communication;
using TachiFoxLib.Models.INI;
using TachiFoxLib.Properties;
using WPFControls;

namespace TachiFox.GUI.ViewData.Communication
{

    /// <summary>
    /// View data behind the portal connection window; one instance can run one synchronization at a
    /// time, and later runs reuse its fields.
    /// </summary>
    public class PortalWorker : BaseViewData
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Created once in the constructor and reused for every run; its IsBusy flag is what stops
        /// a second run from starting while one is in progress.
        /// </summary>
        private BackgroundWorker _worker;

        /// <summary>
        /// The completion handler sets both progress fields to null, so RunAsync recreates them at
        /// the start of each run.
        /// </summary>
        private ProgressBar _progressBar;
        private ProgressBarViewData _progressBarViewData;

        /// <summary>
        /// The availability check and authentication in DoWork use whatever instance this holds at
        /// that moment: the default one, a fresh default when no ini exists, or the URL-based
        /// portal left here by the previous run.
        /// </summary>
        private Portal _portal = new Portal();
        /// <summary>
        /// Set by RunAsync before the worker starts and read in the completion handler: an
        /// automatic start gets a modal window, no success message, and a no-connection error that
        /// is only logged.
        /// </summary>
        private bool _isAutoStart;


        public PortalWorker() : base()
        {
            if (_worker == null)
            {
                // WorkerReportsProgress must be true because DoWork calls ReportProgress; without
                // it, BackgroundWorker throws InvalidOperationException on the first report.
                _worker = new BackgroundWorker() { WorkerReportsProgress = true };
                _worker.DoWork += Worker_DoWork;
                _worker.RunWorkerCompleted += Worker_RunWorkerCompleted;
                _worker.ProgressChanged += Worker_ProgressChanged;
            }

            _progressBarViewData = new ProgressBarViewData();
        }

        /// <summary>
        /// Wraps a single request id in a RequestParameter and passes it on to the list overload.
        /// </summary>
        public void RunAsync(bool isAutoStart, string requestParam)
        {
            RunAsync(isAutoStart, new RequestParameter() { Id = requestParam });
        }

        public void RunAsync(bool isAutoStart, RequestParameter requestParam)
        {
            RunAsync(isAutoStart, new List<RequestParameter>() { requestParam });
        }

        /// <summary>
        /// Starts a run only when the worker is idle; otherwise it shows a "still running" message
        /// and changes nothing.
        /// </summary>
        public void RunAsync(bool isAutoStart, List<RequestParameter> requestParams)
        {
            if (_worker.IsBusy == false)
            {
                _isAutoStart = isAutoStart;

                StandardWindow standardWindow = new StandardWindow() { Title = string.Format(Properties.Resources.Window_Title_Program, Properties.Resources.Portal_Connect) };

                if (_progressBar == null)
                {
                    _progressBar = new ProgressBar();
                }

                if (_progressBarViewData == null)
                {
                    _progressBarViewData = new ProgressBarViewData();
                }

                _progressBarViewData.Width = 230;
                _progressBarViewData.Height = 15;
                _progressBarViewData.ProgressVisibility = Visibility.Visible;
                _progressBarViewData.CurrentProgress = 0;
                // A RequestClose raised by the view data closes this window; the completion
                // handler relies on this when it closes the view data.
                _progressBarViewData.RequestClose += standardWindow.Close;
                _progressBar.DataContext = _progressBarViewData;

                // The grid is cleared first so that the progress bar is its only child.
                standardWindow.MainGrid.Children.Clear();
                standardWindow.MainGrid.Children.Add(_progressBar);
                standardWindow.MainGrid.VerticalAlignment = VerticalAlignment.Center;

                standardWindow.Height = 100;
                standardWindow.Width = 250;
                standardWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;

                logger.Trace("{0} connection to the portal.", isAutoStart == true ? "Automatic" : "Manual initiated");

                // The worker is started before the window is shown. With ShowDialog, the nested
                // message loop still delivers the progress and completion events on the UI thread,
                // and the call returns once the completion handler has closed the window.
                _worker.RunWorkerAsync(requestParams);

                if (isAutoStart == true)
                {
                    standardWindow.ShowDialog();
                }
                else
                {
                    standardWindow.Show();
                }
            }
            else
            {
                // A second call during a run only shows this information box; the running
                // synchronization is left as it is.
                WPFMessageBox.Show(string.Format(Properties.Resources.Window_Title_Program, Properties.Resources.Portal_Connect), Properties.Resources.MsgProcessIsStillRunning, WPFMessageBoxButtons.Ok, WPFMessageBoxImage.Information);
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread. Any exception thrown here ends the run and arrives in
        /// Worker_RunWorkerCompleted as e.Error, and e.Result is set to true only when the end is
        /// reached. If sender is not a BackgroundWorker, nothing runs and Result stays null, which
        /// the completion handler reports as a failure.
        /// </summary>
        private void Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;

            if (worker != null)
            {
                bool sendIniToPortal = false;
                bool execRequestParam = false;
                // This is the list passed to RunWorkerAsync; when it is null or empty, the request
                // id defaults to RP_9950 further down.
                List<RequestParameter> requestParams = e.Argument as List<RequestParameter>;

                #region Update ini from portal
                if (requestParams != null && requestParams.Count > 0)
                {
                    execRequestParam = true;
                }

                string path;
                path = TachiFoxLib.Models.Paths.InstallationPath("SOFTWARE\\Solmenia\\TachiFox\\Pro");
                // The ini file and the signature file are both built from the UserStoragePath
                // value under HKLM.
                path = TachiFoxLib.RegistryProvider.GetValueFromHKLMSubKeyEntry("SOFTWARE\\Solmenia\\TachiFox\\Pro", "UserStoragePath");
                string inifilePath = path + "\\" + Ini.FileName;
                string iniSignaturePath = path + "\\" + IniSignature.FileName;

                // Progress advances through 5, 15, 20, 40, 45, 70, 80 and 100; the short sleeps
                // keep each status text on screen long enough to be read.
                worker.ReportProgress(5, Properties.Resources.Portal_Connect_Init);

                Thread.Sleep(250);


                // The activation record is loaded once. Its client data goes into the ini sent to
                // the portal, and it is later updated from the ini the portal returns.
                Activation activation = Activation.Load();

                #region Read ini
                Ini ini;

                // With no ini file, a new one is built for one user, with an expiry one month from
                // now and a licence expiry twelve months from now, both formatted with
                // Base.ShortDatePattern, and with the default portal's URL without extension.
                if (File.Exists(inifilePath) == false)
                {
                    int nbrUsers = 1;
                    DateTime eDate = DateTime.Now.AddMonths(1);
                    string expirationDate = eDate.ToString(Base.ShortDatePattern);
                    eDate = DateTime.Now.AddMonths(12);
                    string licenseExpirationDate = eDate.ToString(Base.ShortDatePattern);

                    _portal = new Portal();

                    ini = IniBuilder.BuildIni(inifilePath, nbrUsers, expirationDate, licenseExpirationDate, _portal.WebServiceUrlWithoutExtension);
                }
                else
                {
                    // An existing ini is patched only in the sections it contains; the client
                    // section is overwritten with the activation data so the portal receives the
                    // local values.
                    ini = Ini.ReadFromFile(inifilePath);

                    if (ini != null)
                    {
                        if (ini.Installation != null)
                        {
                            // The installation version is overwritten with this fixed string on
                            // every run before the ini is sent.
                            ini.Installation.InstVersion = "2.5.0";
                        }

                        if (ini.Client != null)
                        {
                            ini.Client.PostCode = activation.PostalCode;
                            ini.Client.Country = activation.Country;
                            ini.Client.Commune = activation.City;
                            ini.Client.Language = activation.Language;
                            ini.Client.Newsletter = Convert.ToInt16(activation.IsNewsLetter);
                            ini.Client.Email = activation.Email;
                        }
                    }
                }

                // An unreachable portal is not a refused login (which replaces the ini below): the
                // run ends as the connection check further down ends it.
                if (_portal.IsAvailable == false)
                {
                    throw new Exception(Properties.Resources.MsgPortalNoConnectionAvailable);
                }

                // A refused login replaces the ini file on disk, but the in-memory ini read above
                // stays in use for the rest of the run; only its client fields are refreshed from
                // the activation object loaded earlier.
                if (_portal.AuthenticateClient(ini.Installation.InstNumber, ini.Client.Email) == false)
                {
                    try
                    {
                        // Show message FIRST
                        Microsoft.VisualBasic.Interaction.MsgBox(
                            Properties.Resources.LoginError,
                            Microsoft.VisualBasic.MsgBoxStyle.Information,
                            null);

                        // Delete ini.
                        File.Delete(inifilePath);

                        // Create new ini.
                        IniBuilder.WriteDefaultIni(inifilePath, 1, 12, _portal.WebServiceUrlWithoutExtension);

                        // Wait until new ini is created.
                        Thread.Sleep(1000);

                        // The activation window opens only if the new default ini exists after the
                        // one-second wait.
                        if (File.Exists(inifilePath))
                        {
                            // Show activation window.
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                Prolog.ShowActivationWindow(true);
                            }));
                        }


                        ini.Client.PostCode = activation.PostalCode;
                        ini.Client.Country = activation.Country;
                        ini.Client.Commune = activation.City;
                        ini.Client.Language = activation.Language;
                        ini.Client.Newsletter = Convert.ToInt16(activation.IsNewsLetter);
                        ini.Client.Email = activation.Email;

                    }
                    catch (Exception exc)
                    {
                        // The exception is written to the console and rethrown unchanged, so the
                        // completion handler still reports it.
                        Console.WriteLine(exc);
                        throw;
                    }
                }

                // Any URL in the ini other than the fixed portal address is replaced by that
                // address and logged as an error; the web service extension is then appended.
                string portalUrl = ini.Portal.URL;

                if (portalUrl != "https://tachifox-portal.example/TachiFoxPortal")
                {
                    portalUrl = "https://tachifox-portal.example/TachiFoxPortal";
                    logger.Log(LogLevel.Error, "INI-Pfad ohne HTTPS");
                }

                portalUrl += Portal.WebServiceExtension;
                #endregion

                #region Language (ResourceManager loading)
                // The UI culture is set here because the resource strings read on this thread
                // should come out in French when the language setting is French.
                if (Common.Settings.Language == (int)Common.ProgramLanguage.FR)
                {
                    // Only this worker thread's UI culture changes; for any other language setting
                    // the thread keeps its default culture.
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo("fr");
                }
                #endregion

                // From here on the portal targets the resolved URL, and this instance stays in the
                // field for the next run.
                _portal = new Portal(portalUrl);

                worker.ReportProgress(15, Properties.Resources.Portal_Connect_InitFinish);
                Thread.Sleep(250);

                worker.ReportProgress(20, Properties.Resources.Portal_Connect_CheckConnection);

                // The exception text matches the resource message that the completion handler
                // compares against to stay silent on automatic starts.
                if (_portal.IsAvailable == false)
                {
                    throw new Exception(Properties.Resources.MsgPortalNoConnectionAvailable);
                }

                worker.ReportProgress(40, Properties.Resources.Portal_Connect_CheckConnectionFinish);

                Thread.Sleep(500);

                worker.ReportProgress(45, Properties.Resources.Portal_Connect_ReadData);

                // The request parameters go to the portal as received, which may be null when the
                // caller passed none.
                List<ResponseParameter> responseParams = _portal.GetIniResponse(requestParams);

                if (responseParams != null && responseParams.Count > 0)
                {
                    // Only the first response is inspected. Any action other than the two ini
                    // actions ends the run with ResponseParameterFoundException, after the bar is
                    // first filled to 100, and the completion handler hands the responses to
                    // ResponseController.
                    if (responseParams[0].Action != "updateIni" && responseParams[0].Action != "updateIniSign")
                    {
                        worker.ReportProgress(100);
                        Thread.Sleep(500);
                        throw new ResponseParameterFoundException(responseParams);
                    }

                    // updateIniSign asks for a new signature even if UpdateIni returns nothing
                    // below; the current ini is then signed.
                    if (responseParams[0].Action == "updateIniSign")
                    {
                        sendIniToPortal = true;
                    }
                }

                // Only the first caller-supplied Id is used; other entries in the list only reach
                // GetIniResponse.
                string requestParam = RequestParameterValues.RP_9950;

                if (execRequestParam == true)
                {
                    requestParam = requestParams[0].Id;
                }

                logger.Trace("Starting to update Ini");
                // A null result leaves the local ini file untouched, and only a portal request for
                // updateIniSign can still lead to a signature.
                Ini updatedIni = _portal.UpdateIni(ini, requestParam);

                if (updatedIni != null)
                {
                    // FilePath is set to the local path before writing, so the portal's ini
                    // overwrites the file that was read.
                    updatedIni.FilePath = inifilePath;
                    updatedIni.WriteToFile();

                    //Update user data.
                    if (updatedIni.Client != null)
                    {
                        // Each non-empty client field is compared after trimming and copied in on
                        // a difference; the activation is saved once if any field changed. For
                        // example, a portal email " name@host " against a stored "name@host"
                        // counts as unchanged.
                        bool isChangedActivation = false;

                        if (string.IsNullOrEmpty(updatedIni.Client.FirstName) == false && activation.FirstName != updatedIni.Client.FirstName.Trim())
                        {
                            activation.FirstName = updatedIni.Client.FirstName.Trim();
                            isChangedActivation = true;
                        }

                        if (string.IsNullOrEmpty(updatedIni.Client.LastName) == false && activation.LastName != updatedIni.Client.LastName.Trim())
                        {
                            activation.LastName = updatedIni.Client.LastName.Trim();
                            isChangedActivation = true;
                        }

                        // The email is also written to EmailConfirm so that the two activation
                        // fields stay equal.
                        if (string.IsNullOrEmpty(updatedIni.Client.Email) == false && activation.Email != updatedIni.Client.Email.Trim())
                        {
                            activation.Email = updatedIni.Client.Email.Trim();
                            activation.EmailConfirm = updatedIni.Client.Email.Trim();
                            isChangedActivation = true;
                        }

                        if (string.IsNullOrEmpty(updatedIni.Client.Commune) == false && activation.City != updatedIni.Client.Commune.Trim())
                        {
                            activation.City = updatedIni.Client.Commune;
                            isChangedActivation = true;
                        }

                        if (string.IsNullOrEmpty(updatedIni.Client.Country) == false && activation.Country != updatedIni.Client.Country.Trim())
                        {
                            activation.Country = updatedIni.Client.Country;
                            isChangedActivation = true;
                        }

                        if (string.IsNullOrEmpty(updatedIni.Client.PostCode) == false && activation.PostalCode != updatedIni.Client.PostCode.Trim())
                        {
                            activation.PostalCode = updatedIni.Client.PostCode.Trim();
                            isChangedActivation = true;
                        }

                        if (string.IsNullOrEmpty(updatedIni.Client.CompanyName) == false && activation.CompanyName != updatedIni.Client.CompanyName.Trim())
                        {
                            activation.CompanyName = updatedIni.Client.CompanyName.Trim();
                            isChangedActivation = true;
                        }

                        // The newsletter flag is compared as Int16; Convert.ToBoolean turns any
                        // nonzero value into true, so a portal value of 1 against a false local
                        // flag sets it to true and triggers a save.
                        if (updatedIni.Client.Newsletter != Convert.ToInt16(activation.IsNewsLetter))
                        {
                            activation.IsNewsLetter = Convert.ToBoolean(updatedIni.Client.Newsletter);
                            isChangedActivation = true;
                        }

                        if (isChangedActivation == true)
                        {
                            activation.Save();
                        }

                    }

                    logger.Trace("Updating Ini successful");
                    sendIniToPortal = true;
                }

                #region Update ini signature
                IniSignature iniSignature = null;

                // A signature is created either after a successful update or when the portal asked
                // for updateIniSign; in the second case, with no update, the current in-memory ini
                // is signed.
                if (sendIniToPortal == true)
                {
                    if (updatedIni != null)
                    {
                        logger.Trace("Updating Ini Signature. Process started - Updated-Ini");
                    }
                    else
                    {
                        updatedIni = ini;
                        logger.Trace("Updating Ini Signature. Process started - Current-Ini");
                    }

                    iniSignature = _portal.CreateSignature("TachiFoxPro", updatedIni, requestParam);
                }
                #endregion

                worker.ReportProgress(70, Properties.Resources.Portal_Connect_Update_Data_Validate);

                Thread.Sleep(250);

                worker.ReportProgress(80, Properties.Resources.Portal_Connect_Update_Data);

                Thread.Sleep(250);

                // When CreateSignature returns null, neither the registry nor the file is written.
                // Otherwise Creator is set to 2 before the signature is saved under the Signature
                // subkey and written beside the ini.
                if (sendIniToPortal == true && iniSignature != null)
                {
                    iniSignature.Info.Creator = 2;
                    iniSignature.SaveToRegistry("SOFTWARE\\Solmenia\\TachiFox\\Pro\\Signature", "1727AD3F7AC910FB47D6BD82A0F7091CEB47628BD8FA7746BCDE084BA7F638AB172D6A83B40CB4F18C8845DF7EBA730824B74DD437F", "Creator");
                    iniSignature.FilePath = iniSignaturePath;
                    iniSignature.WriteToFile();
                    logger.Trace("Updating Ini Signature successful.");
                }

                #endregion

                worker.ReportProgress(100);
                Thread.Sleep(500);

                // Reaching this line is the only way Result becomes true; every failure above
                // leaves the method through an exception.
                e.Result = true;
            }
        }

        /// <summary>
        /// Runs on the UI thread after DoWork ends. It closes the progress window, then handles the
        /// first matching case among: error on automatic start, SOAP error, portal response, other
        /// error, success or failure. The finally block shuts the application down when
        /// isClosingProgram was set.
        /// </summary>
        private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            bool isSuccessful = false;
            bool isClosingProgram = false;

            try
            {
                // Closing the view data raises the close of the progress window; setting it to
                // null keeps the finally block from closing it a second time.
                if (_progressBarViewData != null)
                {
                    _progressBarViewData.Close();
                    _progressBarViewData = null;
                }

                if (_progressBar != null)
                {
                    _progressBar = null;
                }

                if (e.Error != null)
                {
                    #region Error
                    // The comparison ignores case and surrounding spaces and matches the message
                    // thrown by either availability check in DoWork; on an automatic start the
                    // error is only logged.
                    if (_isAutoStart == true && e.Error.Message.ToLower().Trim() == Properties.Resources.MsgPortalNoConnectionAvailable.ToLower().Trim())
                    {
                        logger.Warn("Error on connecting to the portal. Automatic start.");
                        logger.Error(e.Error);
                        return;
                    }

                    // The check uses the exact type, so a subclass of SoapException falls through
                    // to the generic message below.
                    if (e.Error.GetType() == typeof(SoapException))
                    {

                        SoapException soapException = e.Error as SoapException;
                        string responseError = soapException.Detail.InnerText;
                        // The SOAP detail text is used as a resource key with "_Msg" appended; a
                        // detail of "X" looks up "X_Msg". When no text is found, the raw SOAP
                        // message is shown and the application shuts down after the box closes.
                        string responseErrorDescription = ResponseParameterValues.ResourceManager.GetString(responseError + "_Msg");

                        if (string.IsNullOrEmpty(responseErrorDescription))
                        {
                            responseErrorDescription = soapException.Message;
                            isClosingProgram = true;
                        }

                        string support = Properties.Resources.Support_Text_Part2 + " " + Properties.Resources.Dorteza_Email_Support;

                        WPFMessageBox.Show(string.Format(Properties.Resources.Window_Title_Program, Properties.Resources.Portal_Connect),
                            responseErrorDescription + Environment.NewLine + Environment.NewLine + support,
                            "SoapException - " + soapException.Detail.InnerText,
                            WPFMessageBoxButtons.Ok, WPFMessageBoxImage.Warning);

                        logger.Warn("Error - Portal: {0}", responseError);
                        logger.Error(soapException);
                        return;
                    }

                    // When the response handler returns false, the application shuts down. An
                    // empty response list falls through to the generic error message.
                    if (e.Error.GetType() == typeof(ResponseParameterFoundException))
                    {
                        ResponseParameterFoundException foundException = e.Error as ResponseParameterFoundException;
                        if (foundException != null)
                        {
                            List<ResponseParameter> responseParams = foundException.ResponseParameters;

                            if (responseParams != null && responseParams.Count > 0)
                            {
                                if (ResponseController.ExecuteResponseForIni(responseParams) == false)
                                {
                                    isClosingProgram = true;
                                }
                                return;
                            }
                        }

                    }

                    // The generic path shows the exception message, with the inner exception's
                    // message as the detail text when one exists.
                    string innerMessage = null;

                    if (e.Error.InnerException != null)
                    {
                        innerMessage = e.Error.InnerException.Message;
                    }

                    WPFMessageBox.Show(string.Format(Properties.Resources.Window_Title_Program, Properties.Resources.Portal_Connect), e.Error.Message, innerMessage, WPFMessageBoxButtons.Ok, WPFMessageBoxImage.Warning);
                    logger.Warn("Error connecting to the portal. Manual Start.");
                    logger.Error(e.Error);
                    return;

                    #endregion
                }

                // Convert.ToBoolean returns false for a null Result, so a DoWork that ended
                // without setting it shows the failure message.
                isSuccessful = Convert.ToBoolean(e.Result);

                if (isSuccessful == true)
                {
                    #region Success
                    // Automatic starts finish silently; only a manual start confirms success.
                    if (_isAutoStart == false)
                    {
                        WPFMessageBox.Show(string.Format(Properties.Resources.Window_Title_Program, Properties.Resources.Portal_Connect),
                            Properties.Resources.Process_Sucessful, WPFMessageBoxButtons.Ok, WPFMessageBoxImage.Asterisk);
                    }
                    #endregion
                }
                else
                {
                    #region Failed
                    WPFMessageBox.Show(string.Format(Properties.Resources.Window_Title_Program, Properties.Resources.Portal_Connect),
                        Properties.Resources.Process_Error, WPFMessageBoxButtons.Ok, WPFMessageBoxImage.Warning);
                    #endregion
                }
            }
            catch (Exception exc)
            {
                // A failure inside this handler is logged and shown with the full exception text.
                logger.Error(exc);
                WPFMessageBox.Show(string.Format(Properties.Resources.Window_Title_Program, Properties.Resources.Portal_Connect), exc.Message, exc.ToString(), WPFMessageBoxButtons.Ok, WPFMessageBoxImage.Warning);
            }
            finally
            {
                // This repeats the cleanup for the case where the try block threw before reaching
                // it.
                if (_progressBarViewData != null)
                {
                    _progressBarViewData.Close();
                    _progressBarViewData = null;
                }

                if (_progressBar != null)
                {
                    _progressBar = null;
                }

                if (isClosingProgram == true)
                {
                    Application.Current.Shutdown();
                }
            }
        }

        /// <summary>
        /// Events that arrive after completion has cleared the view data are ignored. A report
        /// without a user state, such as ReportProgress(100), keeps the previous status text.
        /// </summary>
        private void Worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (_progressBarViewData != null)
            {
                _progressBarViewData.CurrentProgress = e.ProgressPercentage;
                if (e.UserState != null)
                {
                    _progressBarViewData.StatusText = e.UserState as string;
                }
            }
        }
    }
}
