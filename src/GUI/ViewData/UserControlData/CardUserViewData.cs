/*
 * Defines two dialog view data types on BaseCardDataViewData. Each is built by a static Create
 * that copies the texts, list items and button visibilities and then sets the image.
 * CardUserViewData asks a Yes/No question before cancelling and records No only when the user
 * confirms. ControlDateViewData closes at once on either button, recording Yes on Store and No on
 * Cancel, so callers can read DialogResult once the window has closed.
 */
namespace TachiFox.GUI.ViewData.UserControlData {
    using System.Collections.Generic;
    using System.Windows;

    using GUI.View;
    using GUI.View.UserControls;
    using GUI.ViewData.List;

    using WPFControls;

    public class CardUserViewData : BaseCardDataViewData {
        #region Static Methods

        public static CardUserViewData Create(string infoTextTop, List<ListItem> items, string infoTextBottom, Visibility visibilityYesBtn, Visibility visibilityNoBtn, Visibility visibilityOkBtn, WPFMessageBoxImage image) {
            var viewData = new CardUserViewData {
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

        protected override void Cancel() {
            WPFMessageBoxResult response = WPFMessageBox.Show(string.Format(Properties.Resources.Window_Title_Program, Properties.Resources.Card_Title_ReadCardData),
                Properties.Resources.MsgCancel,
                WPFMessageBoxButtons.YesNo,
                WPFMessageBoxImage.Question);

            // Only a confirmed Yes logs, sets DialogResult to No and closes the dialog; any other
            // answer leaves it open.
            if (response == WPFMessageBoxResult.Yes) {

                logger.Info("Cancellation of 'Fahrerdaten einlesen'. Process terminated by user.");

                DialogResult = WPFMessageBoxResult.No;

                Close();
            }
        }

        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
    }

    public class ControlDateViewData : BaseCardDataViewData {
        public static ControlDateViewData Create(string infoTextTop, List<ListItem> items, string infoTextBottom, Visibility visibilityYesBtn, Visibility visibilityNoBtn, Visibility visibilityOkBtn, WPFMessageBoxImage image) {
            var viewData = new ControlDateViewData();

            viewData.InfoTextTop = infoTextTop;
            viewData.ListItems = items;
            viewData.InfoTextBottom = infoTextBottom;
            viewData.VisibilityYesBtn = visibilityYesBtn;
            viewData.VisibilityNoBtn = visibilityNoBtn;
            viewData.VisibilityOkBtn = visibilityOkBtn;

            // Runs after the properties are assigned and sets MessageImageSource from the chosen
            // enum value.
            viewData.SetImageSource(image);

            return viewData;
        }

        /// <summary>
        /// Same effect as the base Store: DialogResult becomes Yes before Close is called.
        /// </summary>
        protected override void Store() {
            DialogResult = WPFMessageBoxResult.Yes;
            Close();
        }

        /// <summary>
        /// Unlike the other card dialogs, cancelling here needs no confirmation: DialogResult
        /// becomes No and the dialog closes immediately.
        /// </summary>
        protected override void Cancel() {
            DialogResult = WPFMessageBoxResult.No;
            Close();
        }
    }
}
