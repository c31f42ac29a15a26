namespace TachiFox.GUI.ViewData
{
    using System;
    using System.Windows.Input;

    /// <summary>
    /// Defines the <see cref="WorkspaceViewData" />.
    /// </summary>
    public class WorkspaceViewData : BaseViewData
    {
        /// <summary>
        /// Defines the CloseEventHandler.
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/>.</param>
        /// <param name="args">The args<see cref="CloseEventArgs"/>.</param>
        public delegate void CloseEventHandler(object sender, CloseEventArgs args);

        /// <summary>
        /// Defines the _closeCommand.
        /// </summary>
        private RelayCommand _closeCommand;

        /// <summary>
        /// Defines the RequestCloseEvent.
        /// </summary>
        public event CloseEventHandler RequestCloseEvent;

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkspaceViewData"/> class.
        /// </summary>
        public WorkspaceViewData()
        {
        }

        /// <summary>
        /// Gets or sets the DisplayName.
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// Gets the CloseCommand.
        /// </summary>
        public ICommand CloseCommand
        {
            get
            {
                if (this._closeCommand == null)
                {
                    // The command ignores its parameter and closes through the parameterless
                    // overload.
                    this._closeCommand = new RelayCommand((param) => this.OnRequestClose());
                }

                return this._closeCommand;
            }
        }

        /// <summary>
        /// The OnRequestClose.
        /// </summary>
        public void OnRequestClose()
        {
            CloseEventHandler closeRequested = this.RequestCloseEvent;
            // Handlers receive null args here, so they must check args before reading Param.
            closeRequested?.Invoke(this, null);
        }

        /// <summary>
        /// The OnRequestClose.
        /// </summary>
        /// <param name="param">The param<see cref="string"/>.</param>
        public void OnRequestClose(string param)
        {
            CloseEventHandler closeRequested = this.RequestCloseEvent;
            // The handler is copied first for the same reason as in the parameterless overload.
            if (closeRequested != null)
            {
                // Param may itself be null; CloseEventArgs stores it as given.
                closeRequested(this, new CloseEventArgs(param));
            }
        }
    }

    /// <summary>
    /// Defines the <see cref="CloseEventArgs" />.
    /// </summary>
    public class CloseEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CloseEventArgs"/> class.
        /// </summary>
        /// <param name="param">The param<see cref="string"/>.</param>
        public CloseEventArgs(string param)
        {
            this.Param = param;
        }

        /// <summary>
        /// Gets the Param.
        /// </summary>
        public string Param { get; private set; }
    }
}
