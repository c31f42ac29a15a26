/*
 * Exports raw .DDD files from card archives within a chosen date range into a ZIP that the user
 * saves. Changing either date keeps start ≤ end and rescans the archives through SetSupportFiles.
 * That scan fills SupportFiles, FoundItems, FoundItemsText and CancelText. The LoadedEvent command
 * runs the first scan. Save is enabled only when files were found. It zips them into a Temp
 * subfolder of the first archive and then copies the ZIP to a place picked in a SaveFileDialog.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;
using NLog;
using TachiFox.GUI.ViewData;
using TachiFox.Helpers;
using static TachiFoxLib.Models.Base;
using TachiFoxLib.Models.Directory;
using vhCalendar;
using WPFControls;

namespace TachiFox.GUI.ViewData.UserControlData
{
    public class RawFileExportViewData : BaseViewData
    {
        #region Felder

        private static Logger logger = LogManager.GetCurrentClassLogger();

        RelayCommand _saveCommand;
        RelayCommand _cancelCommand;
        RelayCommand _loadedEvent;
        List<BaseDirectory> _dirs;

        /// <summary>
        /// Static, so every instance shares it. Each constructor clears it and adds the same three
        /// prefix/pattern entries again, which avoids a duplicate-key exception on the second
        /// construction.
        /// </summary>
        static readonly Dictionary<string, string> _supportFileFilter = new Dictionary<string, string>();

        int _foundItems = 0;
        DateTime _selectedStartDate = DateTime.Now;
        DateTime _selectedEndDate = DateTime.Now;
        /// <summary>
        /// Initial text for zero found files, matching _foundItems = 0.
        /// </summary>
        string _foundItemsText = String.Format(Properties.Resources.Support_Data_FoundItems, 0);
        string _cancelText = Properties.Resources.Btn_Cancel;
        #endregion

        #region Konstruktoren

        /// <summary>
        /// Leaves _dirs null, so SetSupportFiles finds nothing and Save stays disabled.
        /// </summary>
        public RawFileExportViewData()
        {
            _supportFileFilter.Clear();
            _supportFileFilter.Add("M_", "M*.DDD");
            _supportFileFilter.Add("C_", "C*.DDD");
            _supportFileFilter.Add("S_", "S*.DDD");
        }

        public RawFileExportViewData(int userID, ReportTime reportTime, List<BaseDirectory> dirs)
        {
            if (dirs == null)
            {
                throw new ArgumentNullException("Parameter 'dirs' is null");
            }

            _supportFileFilter.Clear();
            _supportFileFilter.Add("M_", "M*.DDD");
            _supportFileFilter.Add("C_", "C*.DDD");
            _supportFileFilter.Add("S_", "S*.DDD");

            // Keeps only objects whose exact runtime type is CardArchiv. Subclasses of CardArchiv
            // are excluded by the GetType comparison.
            _dirs = dirs.Where(d => d.GetType() == typeof(CardArchiv)).ToList();
        }

        #endregion

        #region Eigenschaften - Public - Gerichtet

        /// <summary>
        /// The equality check stops the mutual clamping recursion. If start moves past end,
        /// ValidateSelectedStartDate sets end to the same value. The end setter then finds no
        /// conflict, notifies and rescans, and control returns here to notify and rescan again.
        /// </summary>
        public DateTime SelectedStartDate
        {
            get { return _selectedStartDate; }
            set
            {
                if (_selectedStartDate == value)
                {
                    return;
                }

                _selectedStartDate = value;
                ValidateSelectedStartDate();
                OnPropertyChanged("SelectedStartDate");
                SetSupportFiles();
            }
        }

        /// <summary>
        /// Mirrors SelectedStartDate: an end before the start pulls the start down to it, and the
        /// archives are rescanned.
        /// </summary>
        public DateTime SelectedEndDate
        {
            get { return _selectedEndDate; }
            set
            {
                if (_selectedEndDate == value)
                {
                    return;
                }

                _selectedEndDate = value;
                ValidateSelectedEndDate();
                OnPropertyChanged("SelectedEndDate");
                SetSupportFiles();
            }
        }
        
        public string InfoTextTop { get { return Properties.Resources.AuthorityExport_Data_Info; } }

        #endregion

        #region Eigenschaften - Public - Ungerichtet

        /// <summary>
        /// Null until the first scan and reset to null after every Save. SetSupportFiles recreates
        /// it when needed.
        /// </summary>
        List<string> SupportFiles { get; set; }

        public ObservableCollection<DateRangeHelper> HighlightedDates { get; private set; }

        public ICommand CancelCommand
        {
            get
            {
                if (_cancelCommand == null)
                {
                    _cancelCommand = new RelayCommand((param) => Cancel());
                }
                return _cancelCommand;
            }
        }

        public ICommand SaveCommand
        {
            get
            {
                if (_saveCommand == null)
                {
                    // CanSave is the can-execute check, so the Save button follows FoundItems when
                    // WPF requeries commands.
                    _saveCommand = new RelayCommand((param) => Save(), (param) => CanSave);
                }
                return _saveCommand;
            }
        }

        public ICommand LoadedEvent
        {
            get
            {
                if (_loadedEvent == null)
                {
                    // Runs the first scan when the view loads, so the found count reflects the
                    // initial dates.
                    _loadedEvent = new RelayCommand((param) => SetSupportFiles());
                }
                return _loadedEvent;
            }
        }

        /// <summary>
        /// Derived from FoundItems, which only SetSupportFiles sets.
        /// </summary>
        public bool CanSave { get { return FoundItems > 0; } }

        public int FoundItems
        {
            get { return _foundItems; }
            set
            {
                if (_foundItems == value)
                {
                    return;
                }

                _foundItems = value;
                OnPropertyChanged("FoundItems");
            }
        }

        public string FoundItemsText
        {
            get { return _foundItemsText; }
            set
            {
                if (_foundItemsText == value)
                {
                    return;
                }

                _foundItemsText = value;
                OnPropertyChanged("FoundItemsText");
            }
        }

        public string CancelText
        {
            get { return _cancelText; }
            set
            {
                if (_cancelText == value)
                {
                    return;
                }

                _cancelText = value;
                OnPropertyChanged("CancelText");
            }
        }

        #endregion

        #region Methoden

        public void Save()
        {
            // The ZIP is made in a "Temp\" folder of the first card archive, whose Path is set
            // back afterwards; Save requires at least one card archive.
            string archivePath = _dirs[0].Path;
            // The Path is changed temporarily so that Create and Delete act on the Temp subfolder.
            // The finally block restores it.
            _dirs[0].Path += "Temp\\";
            string fileName = _dirs[0].Path + "TempZip.zip";

            try
            {
                Mouse.OverrideCursor = Cursors.Wait;

                // The folder is created, deleted and created again, with short pauses between
                // steps, before the ZIP is written into it.
                _dirs[0].Create();

                System.Threading.Thread.Sleep(125);

                _dirs[0].Delete();

                System.Threading.Thread.Sleep(500);

                _dirs[0].Create();

                System.Threading.Thread.Sleep(125);

                // Zips every path found by the last scan into TempZip.zip inside the Temp folder.
                ZipManager.ZipFiles(SupportFiles.ToArray(), fileName);
            }
            finally
            {
                // Runs even if zipping throws. The cursor and archive Path are restored, the
                // exception still propagates, and the dialog stays open.
                Mouse.OverrideCursor = null;
                _dirs[0].Path = archivePath;
                SupportFiles = null;
            }

            // A ZIP that was not created ends with a warning, a log entry and closing, with no
            // save dialog.
            if (!File.Exists(fileName))
            {
                WPFMessageBox.Show(
                    Properties.Resources.Extra_AuthorityExport.Trim(new char[] { '.' }),
                    Properties.Resources.File_NotFound + ": " + fileName,
                    String.Empty,
                    WPFMessageBoxButtons.Ok,
                    WPFMessageBoxImage.Warning
                );

                logger.Warn("Export for the Authorities was started, but file {0} was not created", fileName);
                Close();
                return;
            }

            logger.Info("Export for the Authorities was started and created in {0}", fileName);

            // The default name is a yyyyMMdd_HHmm timestamp, the internal program name and
            // "_Export", offered on the Desktop.
            SaveFileDialog saveFileDialog = new SaveFileDialog() {
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop),
                FileName = DateTime.Now.ToString("yyyyMMdd_HHmm") + "_" + Properties.Resources.ProgramNameInternal + "_Export",
                Filter = "ZIP Files (.zip)|*.zip"
            };
            var result = saveFileDialog.ShowDialog();
            string savePath = "";
            // ShowDialog returns bool?, so only an explicit OK copies the ZIP. On cancel, savePath
            // stays empty and is logged that way.
            if (result == true)
            {
                savePath = saveFileDialog.FileName;
                // Overwrites an existing file at the chosen path.
                File.Copy(fileName, savePath, true);
                WPFMessageBox.Show(
                    Properties.Resources.Extra_AuthorityExport.Trim(new char[] { '.' }),
                    Properties.Resources.Export_SuccessfullyCompleted,
                    String.Empty,
                    WPFMessageBoxButtons.Ok,
                    WPFMessageBoxImage.Information
                );
            }

            logger.Info("Export for the Authorities was started. File saved to {0}", savePath);
            Close();
        }

        public void Cancel()
        {
            // Confirmation is asked only when files were found. Answering No keeps the dialog
            // open.
            if (FoundItems > 0)
            {
                WPFMessageBoxResult msgResult = WPFMessageBox.Show(
                    String.Format(Properties.Resources.Window_Title_Program, Properties.Resources.Extra_CreateSupportFiles),
                    Properties.Resources.MsgCancel,
                    WPFMessageBoxButtons.YesNo,
                    WPFMessageBoxImage.Question
                );

                if (msgResult != WPFMessageBoxResult.Yes)
                    return;

                logger.Info("Cancellation of creating support files. Process terminated by user.");
                Close();
            }
            else
            {
                Close();
            }
        }

        /// <summary>
        /// Rebuilds the found-file list from scratch on each call. The list is reused and cleared,
        /// then filled with each archive's matches for the date range and filter.
        /// </summary>
        private void SetSupportFiles()
        {
            if (SupportFiles == null) {
                SupportFiles = new List<string>();
            }
            SupportFiles.Clear();

            if (_dirs == null)
                return;

            // Matches from all archives are appended one after another, and duplicates across
            // archives are not removed.
            foreach (BaseDirectory dir in _dirs) {
                SupportFiles.AddRange(dir.GetFilesWithPattern(SelectedStartDate, SelectedEndDate, _supportFileFilter));
            }

            if (SupportFiles != null && SupportFiles.Count > 0)
            {
                FoundItems = SupportFiles.Count;
                FoundItemsText = String.Format(Properties.Resources.Support_Data_FoundItems, FoundItems)
                    + Environment.NewLine + Environment.NewLine
                    + Properties.Resources.AuthorityExport_Data_CreateQuest;
                // With files found, the bottom text becomes a question, so the cancel button reads
                // No instead of Cancel.
                CancelText = Properties.Resources.Btn_No;
            }
            else
            {
                FoundItems = 0;
                FoundItemsText = String.Format(Properties.Resources.Support_Data_FoundItems, 0);
                CancelText = Properties.Resources.Btn_Cancel;
            }
        }

        /// <summary>
        /// Pulls the end date up to the start. This re-enters the SelectedEndDate setter.
        /// </summary>
        private void ValidateSelectedStartDate()
        {
            if (SelectedStartDate > SelectedEndDate)
            {
                SelectedEndDate = SelectedStartDate;
            }
        }

        /// <summary>
        /// Pulls the start date down to the end. This re-enters the SelectedStartDate setter.
        /// </summary>
        private void ValidateSelectedEndDate()
        {
            if (SelectedEndDate < SelectedStartDate)
            {
                SelectedStartDate = SelectedEndDate;
            }
        }

        #endregion
    }
}
