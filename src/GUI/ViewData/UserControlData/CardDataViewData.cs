/*
 * Holds the data for a card-data dialog. Create fills the texts, list items and button
 * visibilities inherited from BaseCardDataViewData and then picks the dialog image through
 * SetImageSource. Cancel backs the No command and closes the dialog only after the user confirms a
 * Yes/No question.
 */
namespace TachiFox.GUI.ViewData.UserControlData {
    using System.Collections.Generic;
    using System.Windows;

    using GUI.View;
    using GUI.View.UserControls;
    using GUI.ViewData.List;

    using WPFControls;

    public class CardDataViewData : BaseCardDataViewData {
        #region Static Methods

        public static CardDataViewData Create(string infoTextTop, List<ListItem> items, string infoTextBottom, Visibility visibilityYesBtn, Visibility visibilityNoBtn, Visibility visibilityOkBtn, WPFMessageBoxImage image) {
            var viewData = new CardDataViewData {
                InfoTextTop = infoTextTop,
                ListItems = items,
                InfoTextBottom = infoTextBottom,
                VisibilityYesBtn = visibilityYesBtn,
                VisibilityNoBtn = visibilityNoBtn,
                VisibilityOkBtn = visibilityOkBtn
            };

            // The enum is mapped to a pack URI in the base class, and any value not listed there
            // gets the default image.
            viewData.SetImageSource(image);

            return viewData;
        }
        #endregion

        protected override void Cancel() {
            WPFMessageBoxResult response = WPFMessageBox.Show(string.Format(Properties.Resources.Window_Title_Program, Properties.Resources.Card_Title_ReadCardData),
                Properties.Resources.MsgCancel,
                WPFMessageBoxButtons.YesNo,
                WPFMessageBoxImage.Question);

            // Any answer other than Yes returns early, so the dialog stays open and DialogResult
            // is left unchanged.
            if (response != WPFMessageBoxResult.Yes) {
                return;
            }

            logger.Info("Cancellation of 'Fahrerdaten einlesen'. Process terminated by user.");

            // No tells callers reading DialogResult that the read was aborted, while the inherited
            // Store sets Yes.
            DialogResult = WPFMessageBoxResult.No;

            Close();
        }

        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
    }
}
