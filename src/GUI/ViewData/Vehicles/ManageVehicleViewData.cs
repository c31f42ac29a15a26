/*
 * View model for the vehicle-selection window: it tracks the checked vehicles and decides whether
 * saving is allowed. When the checkbox list raises ListPropertyChanged, its current selection is
 * copied into an observable collection, and each change to that collection recomputes _canSave
 * according to Mode. In Licence and Edit mode, the new selections plus the stored vehicles must
 * not exceed MaxVehicles. The list subscription is made lazily the first time CanSave is read, so
 * selection tracking starts only after something reads CanSave. Save and Cancel set DialogResult
 * and close through the base class.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using WPFControls;

namespace TachiFox.GUI.ViewData.Vehicles
{
    /// <summary>
    /// View Data on ManageVehicleWindow
    /// </summary>
    internal sealed class ManageVehicleViewData : BaseManageViewData
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Every assignment to SelectedItems clears this collection and adds the items back, so the
        /// handler sees one Reset followed by one Add per item.
        /// </summary>
        private ObservableCollection<List.CbxVehicleListItem> _selectedItems;
        /// <summary>
        /// Stays null until CanSave is first read with a checkbox-list context; after that it holds
        /// the subscribed list.
        /// </summary>
        private UserControlData.CheckBoxListData<List.CbxVehicleListItem> _data;
        private bool _canSave;
        private FunctionMode _mode = FunctionMode.Overview;

        /// <summary>
        /// The constructor is private, so instances come only from the Create overloads.
        /// </summary>
        private ManageVehicleViewData() : base() { }

        /// <summary>
        /// Reading this property has a side effect: the first read subscribes to the list's
        /// changes.
        /// </summary>
        public override bool CanSave
        {
            get
            {
                #region De-/Activated Commands

                #region Check-/Save-Button

                // For any other kind of context, _data stays null and the selection is never
                // tracked.
                if (this.UserControlDataContext is UserControlData.CheckBoxListData<List.CbxVehicleListItem>)
                {
                    if (_data == null)
                    {
                        _data = this.UserControlDataContext as UserControlData.CheckBoxListData<List.CbxVehicleListItem>;
                        _data.ListPropertyChanged += UcDataContext_ListPropertyChanged;
                    }
                }

                #endregion

                #endregion

                return _canSave;
            }
        }

        internal List<List.CbxVehicleListItem> SelectedItems
        {
            get
            {
                // Each read returns a new list copy, so a caller changing it does not affect this
                // state; the result is null only before the first assignment.
                return _selectedItems != null ? _selectedItems.ToList() : null;
            }
            // Assigning null drops the old collection and creates a new empty, subscribed one, so
            // afterwards the getter returns an empty list rather than null.
            set
            {
                if (value == null)
                {
                    this._selectedItems = null;
                }

                if (this._selectedItems == null)
                {
                    this._selectedItems = new ObservableCollection<List.CbxVehicleListItem>();
                    this._selectedItems.CollectionChanged += SelectedItems_CollectionChanged;
                }

                if (value == null)
                {
                    return;
                }

                // Clear raises a Reset event, which sets _canSave to false; each Add that follows
                // recomputes it with the growing count.
                this._selectedItems.Clear();
                foreach (List.CbxVehicleListItem item in value)
                {
                    this._selectedItems.Add(item);
                }
            }
        }

        public override WPFMessageBoxResult DialogResult { get; set; }

        /// <summary>
        /// StoredVehicles is the number already saved and MaxVehicles the licence limit; Edit mode
        /// overwrites StoredVehicles from the list on each check.
        /// </summary>
        public int StoredVehicles { get; set; }
        public int MaxVehicles { get; set; }
        internal FunctionMode Mode
        {
            get
            {
                return this._mode;
            }
            set
            {
                this._mode = value;
            }
        }

        /// <summary>
        /// Only Add events in Licence or Edit mode go through the limit check; other changes only
        /// set false on an empty selection, or true in Overview mode.
        /// </summary>
        private void SelectedItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            int checkedVehicles = this.SelectedItems.Count;

            if (e.Action == NotifyCollectionChangedAction.Add && e.NewStartingIndex >= 0 && (this.Mode == FunctionMode.Licence || this.Mode == FunctionMode.Edit))
            {
                if (checkedVehicles <= 0)
                {
                    return;
                }

                int checkedNewVehicles = 0;

                UserControlData.CheckBoxListData<List.CbxVehicleListItem> list = this.UserControlDataContext as UserControlData.CheckBoxListData<List.CbxVehicleListItem>;
                if (this.Mode == FunctionMode.Licence)
                {
                    #region Update MaxVehicles for Import
                    // Selektierte Fahrzeuge beziehen, existierende (gespeicherte) von Selektion ausschliessen, da sie schon gespeichert sind.
                    checkedNewVehicles = this.SelectedItems.Where((v) =>
                    {
                        // In Licence mode, a vehicle counts as new when its StateID is 0 and it is
                        // selected.
                        return v.StateID == 0 && v.IsSelected == true;
                    }).Count();
                    #endregion
                }
                else if (this.Mode == FunctionMode.Edit)
                {
                    #region Update MaxVehicles for Edition
                    // Selektierte Fahrzeuge beziehen, neu zugewiesene und existierende (gespeicherte) von Selektion ausschliessen.
                    // Wenn existierenden Fahrzeugen die bisherige Selektion entfernt wird, gilt sie als Neu, deshalb ist zusätzlich die ehemalige ID>0 zu prüfen.
                    checkedNewVehicles = this.SelectedItems.Where((v) =>
                    {
                        // In Edit mode, a vehicle also needs a nonzero StateOrginID to count as
                        // new.
                        return v.StateID == 0 && v.StateOrginID != 0 && v.IsSelected == true;
                    }).Count();
                    #endregion
                }

                if (this.Mode == FunctionMode.Edit)
                {
                    this.StoredVehicles = _data.NbrOfRootItems;
                }

                // For example, with MaxVehicles 5 and StoredVehicles 3, two new selections give 5
                // and allow saving, while a third gives 6, which disables saving and shows the
                // limit message.
                if (checkedNewVehicles + this.StoredVehicles <= this.MaxVehicles)
                {
                    _canSave = true;
                }
                else
                {
                    // Reading CanSave here also makes the list subscription if it is still
                    // missing; both branches show the same limit message, but only the first
                    // clears _canSave.
                    if (this.CanSave)
                    {
                        _canSave = false;
                        WPFMessageBox.Show(this.Title,
                                                string.Format(Properties.Resx.TFPro.TFProUIStrings.LicenceInfo_MaxVehicleSelected, this.MaxVehicles, this.MaxVehicles),
                                                WPFMessageBoxButtons.Ok, WPFMessageBoxImage.Error);
                    }
                    else
                    {
                        WPFMessageBox.Show(this.Title,
                                                string.Format(Properties.Resx.TFPro.TFProUIStrings.LicenceInfo_MaxVehicleSelected, this.MaxVehicles, this.MaxVehicles),
                                                WPFMessageBoxButtons.Ok, WPFMessageBoxImage.Error);
                    }
                }
            }
            else if (checkedVehicles <= 0)
            {
                _canSave = false;
            }
            else if (checkedVehicles > 0 && this.Mode == FunctionMode.Overview)
            {
                _canSave = true;
            }
        }

        private void UcDataContext_ListPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Both sides are newly built lists, or null on the left, so the reference comparison
            // is always true and every list property change copies the list's current selection
            // in.
            if (this.SelectedItems != _data.SelectedItems.ToList<List.CbxVehicleListItem>())
            {
                this.SelectedItems = _data.SelectedItems.ToList<List.CbxVehicleListItem>();
            }
        }

        /// <summary>
        /// This overload leaves Mode at Overview and both counts at 0, so only the Overview rule
        /// applies: saving is allowed whenever at least one vehicle is checked.
        /// </summary>
        internal static ManageVehicleViewData Create(string title, string topText, object userControlDataContext, string bottomText)
        {
            return new ManageVehicleViewData()
            {
                Title = title,
                TextTop = topText,
                UserControlDataContext = userControlDataContext,
                TextBottom = bottomText
            };
        }

        internal static ManageVehicleViewData Create(string title, string topText, object userControlDataContext, string bottomText, int storedVehicles, int maxVehicles, FunctionMode mode)
        {
            return new ManageVehicleViewData()
            {
                Title = title,
                TextTop = topText,
                UserControlDataContext = userControlDataContext,
                TextBottom = bottomText,
                StoredVehicles = storedVehicles,
                MaxVehicles = maxVehicles,
                Mode = mode
            };
        }

        public override void Save()
        {
            // Yes marks a confirmed selection for the caller, which reads SelectedItems after the
            // window closes.
            this.DialogResult = WPFMessageBoxResult.Yes;
            this.Close();
        }

        public override void Cancel()
        {
            // Confirmation is asked only when something is selected; answering No keeps the window
            // open with its selection.
            if (this.SelectedItems != null && this.SelectedItems.Count > 0)
            {
                WPFMessageBoxResult result = WPFMessageBox.Show(this.Title, Properties.Resources.MsgCancel, WPFMessageBoxButtons.YesNo, WPFMessageBoxImage.Question);
                if (result == WPFMessageBoxResult.Yes)
                {
                    logger.Info("Abbruch Verwaltung Fahrzeug durch Benutzer.");
                    this.DialogResult = WPFMessageBoxResult.No;
                    this.Close();
                }
            }
            else
            {
                this.DialogResult = WPFMessageBoxResult.No;
                this.Close();
            }
        }

        public enum FunctionMode : int
        {
            Licence = 0,
            Overview = 1,
            Edit = 2
        }
    }
}
