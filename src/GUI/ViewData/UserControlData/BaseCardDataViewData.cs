using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using TachiFox.GUI.View;
using TachiFox.GUI.View.UserControls;
using TachiFox.GUI.ViewData.List;
using TachiFox.Properties;
using WPFControls;

namespace TachiFox.GUI.ViewData.UserControlData {
    /// <summary>
    ///     Daten-Klasse für die Anzeige der eingelesenen Fahrerdaten.
    /// </summary>
    public abstract class BaseCardDataViewData : BaseViewData {
        #region Fields

        private RelayCommand _noCommand;

        private RelayCommand _okCommand;

        private RelayCommand _yesCommand;

        #endregion

        #region Public Properties

        /// <summary>
        ///     Ruft die Datenanbindung des Yes-Befehls ab.
        /// </summary>
        public ICommand YesCommand {
            get {
                if (_yesCommand == null) {
                    // Yes calls Store, which records the answer before closing so the caller can
                    // read DialogResult afterwards.
                    _yesCommand = new RelayCommand(param => Store());
                }

                return _yesCommand;
            }
        }

        /// <summary>
        ///     Ruft die Datenanbindung des No-Befehls ab.
        /// </summary>
        public ICommand NoCommand {
            get {
                if (_noCommand == null) {
                    // No goes to the subclass's Cancel, which may ask for confirmation or close
                    // directly.
                    _noCommand = new RelayCommand(param => Cancel());
                }

                return _noCommand;
            }
        }

        /// <summary>
        ///     Ruft die Datenanbindung des Ok-Befehls ab.
        /// </summary>
        public ICommand OkCommand {
            get {
                if (_okCommand == null) {
                    // OK closes without setting DialogResult, so it keeps its previous value.
                    _okCommand = new RelayCommand(param => Quit());
                }

                return _okCommand;
            }
        }

        /// <summary>
        ///     Ruft den obersten Infotext ab, oder legt diesen fest.
        /// </summary>
        public string InfoTextTop {
            // Plain auto-properties raise no change notification; they must be set before the view
            // binds, as the Create factories do.
            get;
            set;
        }

        /// <summary>
        ///     Ruft den untersten Infotext ab, oder legt diesen fest.
        /// </summary>
        public string InfoTextBottom {
            get;
            set;
        }

        /// <summary>
        ///     Sichtbarkeit des "ja" Buttons.
        /// </summary>
        public Visibility VisibilityYesBtn {
            get;
            set;
        }

        /// <summary>
        ///     Sichtbarkeit des "nein" Buttons.
        /// </summary>
        public Visibility VisibilityNoBtn {
            get;
            set;
        }

        /// <summary>
        ///     Sichtbarkeit des "ok" Buttons.
        /// </summary>
        public Visibility VisibilityOkBtn {
            get;
            set;
        }

        /// <summary>
        ///     Ruft die zu verwendende Bild-Quelle für die Sicherheitsabfrage ab oder legt diese fest
        /// </summary>
        public ImageSource MessageImageSource {
            get;
            set;
        }

        /// <summary>
        ///     Ruft die Antwort des Nutzers oder "WPFMessageBoxResult.None" ab wenn keine Entscheidung getroffen wurde.
        /// </summary>
        public WPFMessageBoxResult DialogResult {
            get;
            set;
        }

        public List<ListItem> ListItems {
            get;
            set;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Each subclass sets DialogResult as it sees fit before closing, or leaves the dialog
        /// open.
        /// </summary>
        protected abstract void Cancel();

        protected virtual void Store() {
            DialogResult = WPFMessageBoxResult.Yes;
            Close();
        }

        /// <summary>
        ///     Beendet das aktuelle Fenster.
        /// </summary>
        protected void Quit() {
            Close();
        }

        /// <summary>
        ///     Setzt die zu verwendende Bild-Quelle für die Sicherheitsabfrage.
        /// </summary>
        /// <param name="image">Ein Wert, das die zu verwendende Bild-Quelle identifiziert</param>
        protected void SetImageSource(WPFMessageBoxImage image) {
            // Any image value without its own case falls back to the default picture.
            string imgSrcAbsRelPath = "pack://application:,,,/WPFControls;component/Images/Default.png";

            switch (image) {
                case WPFMessageBoxImage.Alert:
                    imgSrcAbsRelPath = "pack://application:,,,/WPFControls;component/Images/Alert.png";
                    break;
                case WPFMessageBoxImage.Error:
                    imgSrcAbsRelPath = "pack://application:,,,/WPFControls;component/Images/Error.png";
                    break;
                case WPFMessageBoxImage.Info:
                    imgSrcAbsRelPath = "pack://application:,,,/WPFControls;component/Images/Info.png";
                    break;
                case WPFMessageBoxImage.Checkmark:
                    imgSrcAbsRelPath = "pack://application:,,,/WPFControls;component/Images/OK.png";
                    break;
                case WPFMessageBoxImage.Question:
                    imgSrcAbsRelPath = "pack://application:,,,/WPFControls;component/Images/Help.png";
                    break;
                default:
                    imgSrcAbsRelPath = "pack://application:,,,/WPFControls;component/Images/Default.png";
                    break;
            }

            // Pack URIs load the images embedded in the WPFControls assembly; a missing resource
            // fails when the bitmap is created.
            MessageImageSource = new BitmapImage(new Uri(imgSrcAbsRelPath, UriKind.RelativeOrAbsolute));
        }
        #endregion
    }
}
