/*
 * Binds an activation form to an Activation model. Each bound property reads and writes the model
 * directly and raises PropertyChanged only when the value really changes, and the class listens to
 * its own PropertyChanged to remember that the user edited something. Validation is delegated to
 * the model through IDataErrorInfo, and every validation query also asks WPF to re-evaluate
 * command state, so SaveCommand follows the model's IsValid. Save shows the model's activation
 * result, persists it when the activation is valid and closes the window. Cancel closes directly
 * or after a confirmation, depending on whether anything was edited.
 */
namespace TachiFox.GUI.ViewData
{
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Windows;
    using System.Windows.Input;

    using NLog;

    using TachiFox.Common;
    using TachiFox.Properties;

    using TachiFoxLib.Models;
    using TachiFoxLib.Models.INI;
    using TachiFoxLib.Properties;
    using Resources = TachiFox.Properties.Resources;

    using WPFControls;

    /// <summary>
    /// Defines the <see cref="ActivationViewData" />.
    /// </summary>
    public class ActivationViewData : BaseViewData, IDataErrorInfo
    {
        /// <summary>
        /// Defines the _activation.
        /// </summary>
        private readonly Activation _activation;

        /// <summary>
        /// Defines the _Logger.
        /// </summary>
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Defines the _isChanged.
        /// </summary>
        private bool _isChanged;

        /// <summary>
        /// Defines the _saveCommand.
        /// </summary>
        private RelayCommand _saveCommand;

        /// <summary>
        /// Defines the _cancelCommand.
        /// </summary>
        private RelayCommand _cancelCommand;

        /// <summary>
        /// Chooses between the new-activation and edit texts for Title and HeaderInfo and changes
        /// how Save reports its outcome; only the two-argument constructor sets it, so the
        /// one-argument constructor yields false.
        /// </summary>
        private readonly bool _isEditMode;

        /// <summary>
        /// Defines the _languageIndex.
        /// </summary>
        private int _languageIndex = 0;

        /// <summary>
        /// Initializes a new instance of the <see cref="ActivationViewData"/> class.
        /// </summary>
        /// <param name="activation">The activation<see cref="Activation"/>.</param>
        public ActivationViewData(Activation activation)
        {
            // A null model is rejected up front because every property getter dereferences
            // _activation without further checks.
            if (activation == null)
            {
                logger.Warn("Activation is null");
                throw new ArgumentNullException("Konstruktor1.ActivationViewData: Der Übergabeparameter activation ist NULL");
            }

            this._activation = activation;
            // Subscribing to its own event is how edits get tracked: any OnPropertyChanged call
            // from a setter sets _isChanged, which Cancel later reads.
            this.PropertyChanged += this.ActivationViewData_PropertyChanged;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ActivationViewData"/> class.
        /// </summary>
        /// <param name="activation">The activation<see cref="Activation"/>.</param>
        /// <param name="isEditMode">The isEditMode<see cref="bool"/>.</param>
        public ActivationViewData(Activation activation, bool isEditMode)
        {
            if (activation == null)
            {
                logger.Warn("Activation is null");
                throw new ArgumentNullException("Konstruktor2.ActivationViewData: Der Übergabeparameter activation ist NULL");
            }

            this._activation = activation;
            this._isEditMode = isEditMode;
            // Same subscription as in the one-argument constructor; without it Cancel would close
            // without asking even after edits.
            this.PropertyChanged += this.ActivationViewData_PropertyChanged;
        }

        public bool IsEditMode
        {
            get => _isEditMode;
        }

        /// <summary>
        /// Gets the CancelCommand.
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                if (this._cancelCommand == null)
                {
                    // The command is created on first access and cached, so the view binds to one
                    // instance; it has no CanExecute, so Cancel is always available.
                    this._cancelCommand = new RelayCommand((param) => this.Cancel());
                }

                return this._cancelCommand;
            }
        }

        /// <summary>
        /// Gets the SaveCommand.
        /// </summary>
        public ICommand SaveCommand
        {
            get
            {
                if (this._saveCommand == null)
                {
                    // CanExecute reads CanSave, and the button state is refreshed when the
                    // validation indexer calls CommandManager.InvalidateRequerySuggested.
                    this._saveCommand = new RelayCommand((param) => this.Save(), (param) => this.CanSave);
                }

                return this._saveCommand;
            }
        }

        /// <summary>
        /// Gets a value indicating whether CanSave.
        /// </summary>
        public bool CanSave
        {
            get
            {
                // Validity comes entirely from the model, so the view data adds no rules of its
                // own.
                return this._activation.IsValid;
            }
        }

        /// <summary>
        /// Gets the Title.
        /// </summary>
        public string Title
        {
            get
            {
                // Computed on each read from the program title format; in edit mode the
                // Init_Title_Edit text is placed into Window_Title_Program instead of Init_Title.
                // This string also titles the message boxes shown by Save and Cancel.
                string title = string.Format(
                    Resources.Window_Title_Program,
                    Resources.Init_Title);
                if (this._isEditMode)
                {
                    title = string.Format(
                        Resources.Window_Title_Program,
                        Resources.Init_Title_Edit);
                }

                return title;
            }
        }

        /// <summary>
        /// Gets the WelcomeTitle.
        /// </summary>
        public string WelcomeTitle
        {
            get
            {
                return string.Format(
                        Resources.Init_Text_Welcome,
                        Resources.ProgramName);
            }
        }

        /// <summary>
        /// Gets the HeaderInfo.
        /// </summary>
        public string HeaderInfo
        {
            get
            {
                string headerInfo = string.Format(
                    Resources.Init_Text_Info_Header,
                    Resources.ProgramName);
                // Edit mode swaps to a separate header resource with the same program-name
                // argument.
                if (this._isEditMode)
                {
                    headerInfo = string.Format(
                        Resources.Init_Text_Info_Header_Edit,
                        Resources.ProgramName);
                }

                return headerInfo;
            }
        }

        /// <summary>
        /// Gets or sets the SerialNumber.
        /// </summary>
        public string SerialNumber
        {
            get
            {
                return this._activation.SerialNumber;
            }

            set
            {
                // Setters return early on an unchanged value, so re-entering the same text neither
                // notifies bindings nor marks the form as changed; the other string and bool
                // setters follow the same pattern.
                if (value == this._activation.SerialNumber)
                {
                    return;
                }

                this._activation.SerialNumber = value;
                this.OnPropertyChanged("SerialNumber");
            }
        }

        /// <summary>
        /// Gets or sets the City.
        /// </summary>
        public string City
        {
            get
            {
                return this._activation.City;
            }

            set
            {
                if (value == this._activation.City)
                {
                    return;
                }

                this._activation.City = value;
                this.OnPropertyChanged("City");
            }
        }

        /// <summary>
        /// Gets or sets the Country.
        /// </summary>
        public string Country
        {
            get
            {
                // Reading the property fills an empty model value with the first entry of
                // CountryList; the value is written straight into the model without
                // OnPropertyChanged, so this default alone does not set _isChanged.
                if (string.IsNullOrEmpty(this._activation.Country) && this.CountryList != null
                    && this.CountryList.Length > 0)
                {
                    this._activation.Country = this.CountryList.GetValue(0) as string;
                }

                return this._activation.Country;
            }

            set
            {
                if (value == this._activation.Country)
                {
                    return;
                }

                this._activation.Country = value;
                this.OnPropertyChanged("Country");
            }
        }

        /// <summary>
        /// Gets the CountryList.
        /// </summary>
        public string[] CountryList
        {
            get
            {
                // The list is split from a semicolon-separated resource on every read, so "A;B;C"
                // gives three entries; the result is not cached.
                return Resources.CountryList.Split(';');
            }
        }

        /// <summary>
        /// Gets or sets the Installation.
        /// </summary>
        public string Installation
        {
            get
            {
                return this._activation.Installation;
            }

            set
            {
                if (value == this._activation.Installation)
                {
                    return;
                }

                this._activation.Installation = value;
                this.OnPropertyChanged("Installation");
            }
        }

        /// <summary>
        /// Gets or sets the Parameter.
        /// </summary>
        public string Parameter
        {
            get
            {
                return this._activation.Parameter;
            }

            set
            {
                if (value == this._activation.Parameter)
                {
                    return;
                }

                this._activation.Parameter = value;
                this.OnPropertyChanged("Parameter");
            }
        }

        /// <summary>
        /// Gets or sets the PostalCode.
        /// </summary>
        public string PostalCode
        {
            get
            {
                return this._activation.PostalCode;
            }

            set
            {
                if (value == this._activation.PostalCode)
                {
                    return;
                }

                this._activation.PostalCode = value;
                this.OnPropertyChanged("PostalCode");
            }
        }

        /// <summary>
        /// Gets or sets the User.
        /// </summary>
        public string User
        {
            get
            {
                return this._activation.User;
            }

            set
            {
                if (value == this._activation.User)
                {
                    return;
                }

                this._activation.User = value;
                this.OnPropertyChanged("User");
            }
        }

        /// <summary>
        /// Gets or sets the Email.
        /// </summary>
        public string Email
        {
            get
            {
                return this._activation.Email;
            }

            set
            {
                if (value == this._activation.Email)
                {
                    return;
                }

                this._activation.Email = value;
                this.OnPropertyChanged("Email");
            }
        }

        /// <summary>
        /// Gets or sets the EmailConfirm.
        /// </summary>
        public string EmailConfirm
        {
            get
            {
                return this._activation.EmailConfirm;
            }

            set
            {
                if (value == this._activation.EmailConfirm)
                {
                    return;
                }

                this._activation.EmailConfirm = value;
                this.OnPropertyChanged("EmailConfirm");
            }
        }

        /// <summary>
        /// Gets or sets the FirstName.
        /// </summary>
        public string FirstName
        {
            get
            {
                return this._activation.FirstName;
            }

            set
            {
                if (value == this._activation.FirstName)
                {
                    return;
                }

                this._activation.FirstName = value;
                this.OnPropertyChanged("FirstName");
            }
        }

        /// <summary>
        /// Gets or sets the LastName.
        /// </summary>
        public string LastName
        {
            get
            {
                return this._activation.LastName;
            }

            set
            {
                if (value == this._activation.LastName)
                {
                    return;
                }

                this._activation.LastName = value;
                this.OnPropertyChanged("LastName");
            }
        }

        /// <summary>
        /// Gets or sets the CompanyName.
        /// </summary>
        public string CompanyName
        {
            get
            {
                return this._activation.CompanyName;
            }

            set
            {
                if (value == this._activation.CompanyName)
                {
                    return;
                }

                this._activation.CompanyName = value;
                this.OnPropertyChanged("CompanyName");
            }
        }

        /// <summary>
        /// Gets or sets the Language.
        /// </summary>
        public string Language
        {
            get
            {
                if (string.IsNullOrEmpty(this._activation.Language) && this.LanguageList != null
                    && this.LanguageList.Length > 0)
                {
                    // Same defaulting as Country: an empty model language becomes the first entry
                    // of LanguageList when the getter is read, without raising a change
                    // notification.
                    this._activation.Language = this.LanguageList.GetValue(0) as string;
                }

                return this._activation.Language;
            }

            set
            {
                if (value == this._activation.Language)
                {
                    return;
                }

                this._activation.Language = value;
                this.OnPropertyChanged("Language");
            }
        }

        /// <summary>
        /// Gets or sets the LanguageIndex.
        /// </summary>
        public int LanguageIndex
        {
            get
            {
                return this._languageIndex;
            }

            set
            {
                if (value == this._languageIndex)
                {
                    return;
                }

                this._languageIndex = value;
                // The stored setting is one-based while the index is zero-based, so selecting
                // index 0 stores 1; FileCopyWorker compares this setting with ProgramLanguage.FR
                // to pick its worker thread's culture.
                TachiFox.Common.Settings.Language = value + 1;
                this.OnPropertyChanged("LanguageIndex");
            }
        }

        /// <summary>
        /// Gets the LanguageList.
        /// </summary>
        public string[] LanguageList
        {
            get
            {
                // Split on every read like CountryList; LanguageIndex is kept in its own field and
                // is not derived from this list or from Language.
                return Resources.LanguageList.Split(';');
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether IsNewsLetter.
        /// </summary>
        public bool IsNewsLetter
        {
            get
            {
                return this._activation.IsNewsLetter;
            }

            set
            {
                if (value == this._activation.IsNewsLetter)
                {
                    return;
                }

                this._activation.IsNewsLetter = value;
                this.OnPropertyChanged("IsNewsLetter");
            }
        }

        /// <summary>
        /// The ActivationViewData_PropertyChanged.
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/>.</param>
        /// <param name="e">The e<see cref="PropertyChangedEventArgs"/>.</param>
        private void ActivationViewData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The flag is only ever set, never cleared, so after the first edit Cancel asks for
            // confirmation even if the user restores the original values.
            this._isChanged = true;
        }

        /// <summary>
        /// Gets the Error.
        /// </summary>
        public string Error => ((IDataErrorInfo)this._activation).Error;

        /// <summary>
        /// Gets the Item.
        /// </summary>
        string IDataErrorInfo.this[string propertyName]
        {
            get
            {
                string validation = null;

                // The model produces the message for the named property; by the IDataErrorInfo
                // convention a null or empty result means the property passes.
                validation = ((IDataErrorInfo)this._activation)[propertyName];
                // WPF queries this indexer whenever a bound value is validated, so calling
                // InvalidateRequerySuggested here makes SaveCommand re-run CanSave after each
                // edit; without it the Save button could keep a stale enabled state.
                CommandManager.InvalidateRequerySuggested();

                return validation;
            }
        }

        /// <summary>
        /// The Save.
        /// </summary>
        public void Save()
        {
            try
            {
                // ActivationResult is read once and reused for logging and display; when it is
                // null or empty Save returns without any message and the window stays open.
                string activationResult = this._activation.ActivationResult;
                if (string.IsNullOrEmpty(activationResult))
                {
                    logger.Trace("The activation result is null or empty");
                    return;
                }

                logger.Trace("Activation result: {0}", activationResult);
                if (!this.IsEditMode)
                {
                    // In new-activation mode the result text is shown before validity is checked,
                    // so the user sees it whether or not the activation succeeds.
                    _ = WPFMessageBox.Show(this.Title, activationResult, WPFMessageBoxButtons.Ok);
                }

                // only if activation is valid
                if (this._activation.IsActivationValid)
                {
                    // Only a valid activation is persisted; otherwise the method just logs and the
                    // window stays open so the user can correct the input.
                    logger.Trace("Activation ist Gültig");

                    // Save
                    if (this._activation.Save())
                    {
                        // On a successful save, edit mode gets an explicit confirmation because,
                        // unlike the new-activation path, it has not shown the result text above.
                        if (this.IsEditMode)
                        {
                            _ = WPFMessageBox.Show(
                                this.Title,
                                Resources.MsgActivationUpdateSaveOk,
                                WPFMessageBoxButtons.Ok,
                                WPFMessageBoxImage.Information);
                        }

                        // Both outcomes of the model's Save end the dialog; only an invalid
                        // activation or an empty result keeps it open.
                        this.Close();
                    }
                    else
                    {
                        // A failed save is reported as an error and the window is still closed, so
                        // the user does not retry from this dialog.
                        _ = WPFMessageBox.Show(this.Title, Resources.MsgActivationSaveFailed, WPFMessageBoxButtons.Ok, WPFMessageBoxImage.Error);
                        this.Close();
                    }
                }
                else
                {
                    logger.Trace("Activation ist nicht gültig");
                }
            }
            catch (Exception ex)
            {
                // Any exception from the model or the message boxes is shown with its full text as
                // details and logged, and the window is left open.
                _ = WPFMessageBox.Show(this.Title, ex.Message, ex.ToString(), WPFMessageBoxButtons.Ok, WPFMessageBoxImage.Error);
                logger.Error(ex);
            }
        }

        /// <summary>
        /// The Cancel.
        /// </summary>
        public void Cancel()
        {
            // Without edits the window closes at once; after edits the user must confirm with Ok.
            if (this._isChanged == false)
            {
                this.Close();
            }
            else
            {
                WPFMessageBoxResult result = WPFMessageBox.Show(this.Title, Resources.MsgCancel, WPFMessageBoxButtons.OkCancel, WPFMessageBoxImage.Question);

                // Any answer other than Ok keeps the dialog open, and nothing is logged in that
                // case.
                if (result != WPFMessageBoxResult.Ok)
                {
                    return;
                }

                logger.Info("User cancelled the activation.");
                this.Close();
            }
        }

        /// <summary>
        /// The IsInstallationAuthorized.
        /// </summary>
        /// <param name="iniFile">The iniFile<see cref="string"/>.</param>
        /// <returns>The <see cref="bool"/>.</returns>
        public static bool IsInstallationAuthorized(string iniFile)
        {
            // Returns false only when the file exists, parses to an Ini with a Status section, and
            // Status.Authorized is 0; a missing file, a null result or null Status, or any other
            // Authorized value all return true.
            if (File.Exists(iniFile))
            {
                Ini ini = Ini.ReadFromFile(iniFile);

                if (ini != null && 
                    ini.Status != null)
                {
                    if (ini.Status.Authorized == 0)
                    {
                        // The message combines the expired-subscription text, filled with the
                        // program name, and the support text after a blank line.
                        string giveSupport = $"{Resources.Support_Text_Part2} {Resources.Dorteza_Email_Support}";
                        string subscriptionHasExpired = string.Format(ResponseParameterValues.RS_1075_Msg, Resources.ProgramName);
                        _ = WPFMessageBox.Show(
                            string.Format(Resources.Window_Title_Program, Resources.Portal_Connect),
                            $"{subscriptionHasExpired}{Environment.NewLine}{Environment.NewLine}{giveSupport}",
                            string.Empty,
                            WPFMessageBoxButtons.Ok,
                            WPFMessageBoxImage.Error);

                        logger.Trace(subscriptionHasExpired);
                        return false;
                    }
                }
            }

            return true;
        }
    }
}
