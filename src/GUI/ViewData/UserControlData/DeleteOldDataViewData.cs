/*
 * Shows a Yes/No confirmation dialog about deleting old data and, on Yes, starts an asynchronous
 * deletion through a CardDataWorker. The cutoff date is today without the time of day, moved back
 * five years and then to the first of that month. It is shown in the bottom question text and
 * passed to the worker. Store and Cancel each set the dialog result and then close the dialog.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using TachiFox.GUI.ViewData.SmartCard;
using static TachiFoxLib.Models.Base;
using TachiFoxLib.Models.Directory;
using WPFControls;

namespace TachiFox.GUI.ViewData.UserControlData {
    internal sealed class DeleteOldDataViewData : BaseCardDataViewData {
        # region Felder

        RelayCommand _yesCommand;

        /// <summary>
        /// Holds the window title; it runs the deletion that Store starts.
        /// </summary>
        CardDataWorker _cardDataWorker = null;

        /// <summary>
        /// Directories the deletion works on; the parameterless constructor leaves this empty and
        /// _currentID at 0.
        /// </summary>
        List<BaseDirectory> _dirs = null;
        int _currentID;

        # endregion

        # region Konstruktoren

        /// <summary>
        /// Parameterless form: fixes the context to Drivers and uses an empty directory list.
        /// </summary>
        public DeleteOldDataViewData() {
            _cardDataWorker = new CardDataWorker();
            _cardDataWorker.WindowTitle = String.Format(Properties.Resources.Window_Title_Program, Properties.Resources.DeleteOldData);
            InfoTextTop = Properties.Resources.DeleteOldData_Text_Info;
            ListItems = new List<TachiFox.GUI.ViewData.List.ListItem>();
            InfoTextBottom = String.Format(Properties.Resources.DeleteOldData_Text_Quest, GetDeleteDateString());
            VisibilityYesBtn = Visibility.Visible;
            VisibilityNoBtn = Visibility.Visible;
            VisibilityOkBtn = Visibility.Collapsed;
            SetImageSource(WPFMessageBoxImage.Question);
            ContextType = DataContextType.Drivers;
            _dirs = new List<BaseDirectory>();
        }

        /// <summary>
        /// Caller-supplied form: carries the ID, directories and context into Store. Here the OK
        /// button is Hidden, which keeps its layout space, rather than Collapsed.
        /// </summary>
        public DeleteOldDataViewData(int id, List<BaseDirectory> dirs, DataContextType ctxType) {
            _currentID = id;
            _cardDataWorker = new CardDataWorker();
            _cardDataWorker.WindowTitle = String.Format(Properties.Resources.Window_Title_Program, Properties.Resources.DeleteOldData);
            InfoTextTop = Properties.Resources.DeleteOldData_Text_Info;
            ListItems = new List<TachiFox.GUI.ViewData.List.ListItem>();
            // GetDeleteDate runs inside the constructor, so the date shown is fixed when the
            // dialog opens. Store recomputes it when Yes is pressed.
            InfoTextBottom = String.Format(Properties.Resources.DeleteOldData_Text_Quest, GetDeleteDateString());
            VisibilityYesBtn = Visibility.Visible;
            VisibilityNoBtn = Visibility.Visible;
            VisibilityOkBtn = Visibility.Hidden;
            SetImageSource(WPFMessageBoxImage.Question);

            ContextType = ctxType;
            _dirs = dirs;
        }

        #endregion

        #region Eigenschaften - Public

        public DataContextType ContextType { get; private set; }

        #endregion

        #region Methoden - Public

        // Legt das Datum fest von dem Ab (einschließlich) die Dateien gelöscht werden
        public DateTime GetDeleteDate()
        {
            // Rounds to whole days, goes back five years, then to day 1. For example, a 17th
            // becomes the 17th five years earlier, and AddDays(-16) moves it to the 1st. A 29th of
            // February becomes the 28th under AddYears, then the 1st.
            DateTime datum = DateTime.Now;
            // immer tagesgenau = Zeit entfernen
            datum = new DateTime(datum.Year, datum.Month, datum.Day);
            // 5 Jahre zurückgehen
            datum = datum.AddYears(-5);
            //Tag immer auf 01
            int intDay = datum.Day;
            // A date already on day 1 needs no shift.
            if (intDay > 1)
            {
                datum = datum.AddDays(-intDay + 1);
            }

            return datum;
        }

        public String GetDeleteDateString() {
            // Formats with ShortDatePattern from the statically imported Base.
            return GetDeleteDate().ToString(ShortDatePattern);
        }

        #endregion

        #region Methoden - Privat

        protected override void Store()
        {
            // Set before closing so the caller reads Yes after the dialog ends.
            DialogResult = WPFMessageBoxResult.Yes;
            var filter = DownloadKeyArchiv.FileFilter;
            // Adds a driver card data pattern to the filter list taken from DownloadKeyArchiv
            // before passing it to the worker.
            filter.Add("*DriverCardData*.???");
            // Started without waiting, so the dialog closes while the deletion is still running.
            _cardDataWorker.RunDeleteOldDataAsync(_currentID, GetDeleteDate(), _dirs, filter);
            Close();
        }
        
        protected override void Cancel()
        {
            // Sets No so the caller can tell a refusal from a confirmation.
            DialogResult = WPFMessageBoxResult.No;
            Close();
        }

        #endregion
    }
}
