/*
 * Menu entries for the main menu, each holding a display header, a command parameter string and a
 * selection flag that a view can bind to. A view binds to ClickCommand. When it runs, the argument
 * from the binding is wrapped in MenuItemEventArgs and sent to RequestClick subscribers. The four
 * concrete item classes differ only in their type, which lets the menu builder keep separate typed
 * collections. Each of their constructors sets Header and CommandParameter the same way.
 */
using System;
using System.Windows.Input;
using TachiFoxLib.Models;

namespace TachiFox.GUI.ViewData.Menu {
    /// <summary>
    /// Responsible for representing the menu item</summary>
    public abstract class BaseMenuItem : Base {
        #region Events

        /// <summary>
        /// Signature for RequestClick, so subscribers receive the clicked item as sender and its
        /// parameter in the args.
        /// </summary>
        public delegate void MenuItemEventHandler(object sender, MenuItemEventArgs args);
        public event MenuItemEventHandler RequestClick;

        public event EventHandler RequestSelectedItemChanged;

        #endregion

        #region Members

        #endregion

        #region Properties

        /// <summary>
        /// Plain auto-properties: setting them raises no change notification from this class.
        /// </summary>
        public string Header { get; set; }
        public string CommandParameter { get; set; }
        public bool IsSelected { get; set; }

        #endregion

        #region Commands

        /// <summary>
        /// Backing field for ClickCommand, created on first access and reused for every later read.
        /// </summary>
        private RelayCommand _clickCommand;
        public ICommand ClickCommand {
            get {
                // The value passed to OnRequestClick is the argument supplied by the command
                // binding, not the CommandParameter property. The `as string` cast turns any
                // non-string argument into null inside the event args.
                return _clickCommand ?? (_clickCommand = new RelayCommand(param => OnRequestClick(param as string)));
            }
        }

        #endregion

        #region Event methods

        /// <summary>
        /// The delegate is copied to a local before the null check, so a subscriber removed between
        /// the check and the call cannot cause a null invocation. The args object is built even
        /// when nobody is subscribed.
        /// </summary>
        private void OnRequestClick(string param) {
            MenuItemEventHandler handler = RequestClick;
            MenuItemEventArgs args = new MenuItemEventArgs(param);
            if (handler != null) {
                handler(this, args);
            }
        }

        private void OnSelectedIndexChanged() {
            EventHandler handler = RequestSelectedItemChanged;
            if (handler != null) {
                handler(this, EventArgs.Empty);
            }
        }

        #endregion
    }

    /// <summary>
    /// Immutable carrier for the clicked item's parameter: the value is set once in the constructor
    /// and the setter is private.
    /// </summary>
    public class MenuItemEventArgs : EventArgs {
        public string CommandParameter { get; private set; }

        public MenuItemEventArgs(string commandParameter) {
            CommandParameter = commandParameter;
        }
    }

    /// <summary>
    /// Responsible for representing the DownloadKeyModel menu item</summary>
    public class DLKeyConfigMenuItem : BaseMenuItem {
        #region Constructor

        /// <summary>
        /// Like the other three item types, this constructor only copies its two arguments;
        /// IsSelected keeps its default of false until the menu builder sets it.
        /// </summary>
        public DLKeyConfigMenuItem(string header, string cmdParameter) {
            Header = header;
            CommandParameter = cmdParameter;
        }
        #endregion
    }

    /// <summary>
    /// Responsible for representing the Language menu item</summary>
    public class LanguageModelMenuItem : BaseMenuItem {
        #region Constructor

        public LanguageModelMenuItem(string header, string cmdParameter) {
            Header = header;
            CommandParameter = cmdParameter;
        }
        #endregion
    }

    /// <summary>
    /// Responsible for representing the TimeModel menu item</summary>
    public class TimeModelMenuItem : BaseMenuItem {
        #region Constructor

        public TimeModelMenuItem(string header, string cmdParameter) {
            Header = header;
            CommandParameter = cmdParameter;
        }
        #endregion
    }

    /// <summary>
    /// Responsible for representing the TimeType menu item</summary>
    public class TimeTypeMenuItem : BaseMenuItem {
        #region Constructor

        public TimeTypeMenuItem(string header, string cmdParameter) {
            Header = header;
            CommandParameter = cmdParameter;
        }
        #endregion
    }
}
