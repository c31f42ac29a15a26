/*
 * Defines three dialog view data types. NewCardDataViewData behaves like the other card-data
 * dialogs and cancels only after a confirmed Yes/No question. ImportResultViewData inherits that
 * behaviour from CardDataViewData and adds a factory with its own name, which is used to report
 * results. InfoViewData stands apart on BaseViewData: it carries three text blocks, two captioned
 * links with URLs, an item list and two images, and it exposes an Ok command that closes the
 * dialog and a link command that opens the left or right URL, chosen by the string passed as the
 * command parameter.
 */
namespace TachiFox.GUI.ViewData.UserControlData {
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Input;

    using GUI.View;
    using GUI.View.UserControls;
    using GUI.ViewData.List;

    using TachiFoxLib;

    using WPFControls;

    public class NewCardDataViewData : BaseCardDataViewData {
        #region Static Methods

        public static NewCardDataViewData Create(string infoTextTop, List<ListItem> items, string infoTextBottom, Visibility visibilityYesBtn, Visibility visibilityNoBtn, Visibility visibilityOkBtn, WPFMessageBoxImage image) {
            var viewData = new NewCardDataViewData {
                InfoTextTop = infoTextTop,
                ListItems = items,
                InfoTextBottom = infoTextBottom,
                VisibilityYesBtn = visibilityYesBtn,
                VisibilityNoBtn = visibilityNoBtn,
                VisibilityOkBtn = visibilityOkBtn
            };

            // Called after the initializer. The base class maps the enum to a pack URI, and values
            // it does not list use the default image.
            viewData.SetImageSource(image);
            
            return viewData;
        }
        #endregion

        protected override void Cancel() {
            WPFMessageBoxResult response = WPFMessageBox.Show(string.Format(Properties.Resources.Window_Title_Program, Properties.Resources.Card_Title_ReadCardData),
                Properties.Resources.MsgCancel,
                WPFMessageBoxButtons.YesNo,
                WPFMessageBoxImage.Question);

            // Declining the question returns early, so the dialog stays open and DialogResult is
            // not touched.
            if (response != WPFMessageBoxResult.Yes) {
                return;
            }

            logger.Info("Cancellation of 'Fahrerdaten einlesen'. Process terminated by user.");

            // No marks the read as aborted for callers, while the inherited Store sets Yes
            // instead.
            DialogResult = WPFMessageBoxResult.No;

            Close();
        }

        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
    }
    public class ImportResultViewData : CardDataViewData {
        #region Static Methods

        /// <summary>
        /// Takes the same arguments as CardDataViewData.Create. SupportViewData calls it with null
        /// items and null bottom text, only the Ok button visible and the Checkmark image, to
        /// report how many support files were copied.
        /// </summary>
        public static ImportResultViewData CreateImportResultInfo(string infoTextTop, List<ListItem> items, string infoTextBottom, Visibility visibilityYesBtn, Visibility visibilityNoBtn, Visibility visibilityOkBtn, WPFMessageBoxImage image) {
            var viewData = new ImportResultViewData {
                InfoTextTop = infoTextTop,
                ListItems = items,
                InfoTextBottom = infoTextBottom,
                VisibilityYesBtn = visibilityYesBtn,
                VisibilityNoBtn = visibilityNoBtn,
                VisibilityOkBtn = visibilityOkBtn
            };

            viewData.SetImageSource(image);
            return viewData;
        }
        #endregion
    }

    public class InfoViewData : BaseViewData
    {
        private RelayCommand _okCommand;
        private RelayCommand _linkCommand;

        /// <summary>
        /// This overload never assigns VisibilityImages, so it keeps the enum default, which for
        /// Visibility is Visible.
        /// </summary>
        public static InfoViewData Create(string infoText, 
            string infoTextMiddle, 
            string infoTextBottom, 
            string linkLeftCaption, 
            string linkRightCaption, 
            Uri linkLeftUrl, 
            Uri linkRightUrl, 
            List<ListItem> items, 
            Visibility visibilityOkBtn){
            var viewData = new InfoViewData();

            viewData.InfoText = infoText;
            viewData.InfoTextMiddle = infoTextMiddle;
            viewData.InfoTextBottom = infoTextBottom;
            viewData.LinkLeftCaption = linkLeftCaption;
            viewData.LinkRightCaption = linkRightCaption;
            viewData.LinkLeftUrl = linkLeftUrl;
            viewData.LinkRightUrl = linkRightUrl;
            viewData.ListItems = items;
            viewData.VisibilityOkBtn = visibilityOkBtn;

            return viewData;
        }

        /// <summary>
        /// Same as the first overload, but it also sets VisibilityImages, so callers can hide the
        /// two logo images.
        /// </summary>
        public static InfoViewData Create(string infoText,
            string infoTextMiddle,
            string infoTextBottom,
            string linkLeftCaption,
            string linkRightCaption,
            Uri linkLeftUrl,
            Uri linkRightUrl,
            List<ListItem> items,
            Visibility visibilityOkBtn,
            Visibility visibilityImages)
        {
            var viewData = new InfoViewData
            {
                InfoText = infoText, 
                InfoTextMiddle = infoTextMiddle, 
                InfoTextBottom = infoTextBottom, 
                LinkLeftCaption = linkLeftCaption, 
                LinkRightCaption = linkRightCaption, 
                LinkLeftUrl = linkLeftUrl,
                LinkRightUrl = linkRightUrl,
                ListItems = items, 
                VisibilityOkBtn = visibilityOkBtn, 
                VisibilityImages = visibilityImages
            };

            return viewData;
        }

        private void Quit()
        {
            Close();
        }
        /// <summary>
        /// Only the parameters "leftLink" and "rightLink" act. A null or any other string matches
        /// no case and does nothing, and a null URL on the chosen side is also skipped.
        /// </summary>
        private void OpenNavigateUrl(string cmdParam)
        {
            switch (cmdParam)
            {
                case "leftLink":
                    if (LinkLeftUrl != null)
                    {
                        // Uri.AbsoluteUri throws for a relative Uri, so both link URLs must be
                        // absolute.
                        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(LinkLeftUrl.AbsoluteUri));
                    }
                    break;
                case "rightLink":
                    if (LinkRightUrl != null)
                    {
                        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(LinkRightUrl.AbsoluteUri));
                    }
                    break;
            }
        }

        #region Public Properties

        /// <summary>
        ///     Ruft die Datenanbindung des Ok-Befehls ab.
        /// </summary>
        public ICommand OkCommand
        {
            get
            {
                if (_okCommand == null)
                {
                    _okCommand = new RelayCommand(param => Quit());
                }

                return _okCommand;
            }
        }

        public ICommand LinkCommand
        {
            get
            {
                if (_linkCommand == null)
                {
                    // The parameter is converted with as, so a parameter that is not a string
                    // arrives as null and no link is opened.
                    _linkCommand = new RelayCommand(param => OpenNavigateUrl(param as string));
                }

                return _linkCommand;
            }
        }

        public string InfoText
        {
            get;
            set;
        }

        public string InfoTextMiddle
        {
            get;
            set;
        }

        public string InfoTextBottom
        {
            get;
            set;
        }

        public string LinkLeftCaption
        {
            get;
            set;
        }

        public string LinkRightCaption
        {
            get;
            set;
        }

        public Uri LinkLeftUrl
        {
            get;
            set;
        }

        public Uri LinkRightUrl
        {
            get;
            set;
        }

        public Visibility VisibilityOkBtn
        {
            get;
            set;
        }

        public Visibility VisibilityImages
        {
            get;
            set;
        }

        public List<ListItem> ListItems
        {
            get;
            set;
        }

        /// <summary>
        /// Like the home icons, each read converts the resource into a new BitmapImage and caches
        /// nothing.
        /// </summary>
        public System.Windows.Media.Imaging.BitmapImage ImageLeftSource {
            get {
                return Properties.Resources.DortezaWimpel.ToBitmapImage();
            }
        }

        public System.Windows.Media.Imaging.BitmapImage ImageRightSource{
            get {
                return Properties.Resources.SolmeniaLogo.ToBitmapImage();
            }
        }
        #endregion
    }
}
