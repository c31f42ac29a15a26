namespace TachiFox.GUI.ViewData
{
    using System.Windows.Input;

    using WPFControls;

    /// <summary>
    /// Defines the <see cref="BaseManageViewData" />
    /// </summary>
    internal abstract class BaseManageViewData : WorkspaceViewData
    {
        /// <summary>
        /// Defines the _saveCommand
        /// </summary>
        private RelayCommand _saveCommand;
        /// <summary>
        /// Defines the _cancelCommand
        /// </summary>
        private RelayCommand _cancelCommand;
        /// <summary>
        /// Defines the _userControlDataContext
        /// </summary>
        protected object _userControlDataContext = null;

        /// <summary>
        /// Gets the CancelCommand
        /// </summary>
        public virtual ICommand CancelCommand
        {
            get
            {
                if (this._cancelCommand == null)
                {
                    this._cancelCommand = new RelayCommand((param) => this.Cancel());
                }

                return this._cancelCommand;
            }
        }

        /// <summary>
        /// Gets the SaveCommand
        /// </summary>
        public virtual ICommand SaveCommand
        {
            get
            {
                if (this._saveCommand == null)
                {
                    // Stays disabled unless a subclass overrides CanSave, which returns false
                    // here.
                    this._saveCommand = new RelayCommand(
                        (param) => this.Save(), (param) => this.CanSave);
                }

                return this._saveCommand;
            }
        }

        /// <summary>
        /// Gets a value indicating whether CanSave
        /// </summary>
        public virtual bool CanSave
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Gets or sets the Title
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets the TextTop
        /// </summary>
        public string TextTop { get; set; }

        /// <summary>
        /// Gets or sets the UserControlDataContext
        /// </summary>
        public virtual object UserControlDataContext
        {
            get
            {
                return this._userControlDataContext;
            }

            set
            {
                // Raises no change notification, so bound views do not see a value set after
                // binding.
                this._userControlDataContext = value;
            }
        }

        /// <summary>
        /// Gets or sets the TextBottom
        /// </summary>
        public string TextBottom { get; set; }

        /// <summary>
        /// Gets or sets the DialogResult
        /// </summary>
        public virtual WPFMessageBoxResult DialogResult { get; set; }

        /// <summary>
        /// The Save
        /// </summary>
        public virtual void Save()
        {
            // Subclasses that expose SaveCommand with an enabled CanSave must override this; the
            // base throws when run.
            throw new System.NotImplementedException("Save hasn't been implemented");
        }

        /// <summary>
        /// The Cancel
        /// </summary>
        public virtual void Cancel()
        {
            // CancelCommand is always enabled, so subclasses must override this or the first
            // cancel throws.
            throw new System.NotImplementedException("Cancel hasn't been implemented");
        }
    }
}
