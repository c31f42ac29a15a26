/*
 * Hosts a date-selection dialog whose body is a view model of type T, chosen through a combo box
 * and rebuilt whenever the selection changes. Every constructor goes through Init, which selects
 * the first combo item, builds the first T from that item's Tag and the report-time setting, and
 * only then starts listening to its own SelectedItem changes. When the hosted T reports a
 * SelectedDate change, ShowCommand becomes enabled. Show and Cancel set DialogResult and close
 * through OnRequestClose, passing CloseEventParam, which the non-generic base class holds.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using TachiFox.Common;
using TachiFoxLib.Models;

using ViewDataList = TachiFox.GUI.ViewData.List;

using Res = TachiFox.Properties.Resources;
using static TachiFoxLib.Models.Base;
using WPFControls;

namespace TachiFox.GUI.ViewData.UserControlData
{
    /// <summary>
    /// T must offer constructors taking (int, ReportTime, DataContextType), optionally followed by
    /// a bool or a data object, because CreateInstance builds it through Activator with those
    /// argument lists.
    /// </summary>
    class DateSelectionViewData<T>: DateSelectionViewData where T: SelectBaseViewData, new()
    {
        private ComboBoxItem _selectedItem;
        private Settings _settings;
        /// <summary>
        /// Passed unchanged to every T this dialog creates; when it is null and the combo box is
        /// shown, T is built without it.
        /// </summary>
        private object _data;

        private RelayCommand _showCommand;
        private RelayCommand _cancelCommand;
        /// <summary>
        /// Read by CanShow, and by Cancel to decide whether to ask before closing.
        /// </summary>
        private bool _isDateSelected = false;
        private bool _isCbxIncludeInactivesChecked;

        /// <summary>
        /// The T currently shown. CreateInstance reads its InfoTextTop and Title before replacing
        /// it, and Show asks it whether the chosen date has activities.
        /// </summary>
        private T _instance;

        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        private SelectBaseViewData _userControlDataContext;
        /// <summary>
        /// Overwritten by Init and kept, so later rebuilds on a new combo selection use the same
        /// context type.
        /// </summary>
        private BaseViewData.DataContextType DataCtxType =  BaseViewData.DataContextType.Drivers;
 

        #region Constructor

        /// <summary>
        /// The constructors differ only in what they pass to Init; the defaults are no data, combo
        /// box shown and no title.
        /// </summary>
        public DateSelectionViewData(ComboBoxItem[] items, BaseViewData.DataContextType ctxType): base()
        {
            this.Init(items, ctxType, null, true, null);
        }

        public DateSelectionViewData(ComboBoxItem[] items, BaseViewData.DataContextType ctxType, bool isShowComboBox): base()
        {
            this.Init(items, ctxType, null, isShowComboBox, null);
        }

        public DateSelectionViewData(ComboBoxItem[] items, BaseViewData.DataContextType ctxType, bool isShowComboBox, string title ) : base()
        {
            this.Init(items, ctxType, null, isShowComboBox, title);
        }

        public DateSelectionViewData(ComboBoxItem[] items, BaseViewData.DataContextType ctxType, object data): base()
        {
            this.Init(items, ctxType, data, true, null);
        }

        public DateSelectionViewData(ComboBoxItem[] items, BaseViewData.DataContextType ctxType, object data, bool isShowComboBox) :
            base()
        {
            this.Init(items, ctxType, data, isShowComboBox, null);
        }

        #endregion Constructor

        #region Properties

        public string Title { get; set; }
        public string TextTop { get; set; }

        /// <summary>
        /// Returns the type of class currently showed in the framefiller within this class.
        /// </summary>
        public SelectBaseViewData UserControlDataContext
        {
            get { return this._userControlDataContext; }
            set
            {
                if (this._userControlDataContext == value) return;
                this._userControlDataContext = value;
                this.OnPropertyChanged("UserControlDataContext");
            }
        }

        /// <summary>
        /// Current selected item of the list.
        /// </summary>
        public ComboBoxItem SelectedItem
        {
            get { return this._selectedItem; }
            set
            {
                // A null value is ignored, so the selection cannot be cleared; an unchanged value
                // raises nothing and so does not rebuild T.
                if (this._selectedItem == value || value == null) return;
                this._selectedItem = value;
                this.OnPropertyChanged("SelectedItem");
            }
        }

        public bool IsCbxIncludeInactivesChecked
        {
            get { return this._isCbxIncludeInactivesChecked; }
            set
            {
                if (this._isCbxIncludeInactivesChecked == value) return;
                this._isCbxIncludeInactivesChecked = value;
                this.OnPropertyChanged("IsCbxIncludeInactivesChecked");
            }
        }

        /// <summary>
        /// Gets all items of the combobox list.
        /// </summary>
        public ComboBoxItem[] ComboBoxItems { get; private set; }
        public bool IsComboBoxVisible { get; set; }
        public bool IsCbxIncludeInactivesVisible { get; set; }
        public string CbxIncludeInactivesText { get; set; }

        /// <summary>
        /// UI Tells this class that the user canceled and wants to exit.
        /// </summary>
        public ICommand CancelCommand
        {
            // Created on first access and reused afterwards.
            get { return this._cancelCommand ?? (this._cancelCommand = new RelayCommand(param => this.Cancel())); }
        }

        /// <summary>
        /// UI tells this class that the user wants to continue with further actions. 
        /// </summary>
        public ICommand ShowCommand
        {
            get
            {
                // The can-execute check reads CanShow, so the command allows Show only after the
                // hosted T has reported a SelectedDate.
                return this._showCommand ??
                       (this._showCommand = new RelayCommand(param => this.Show(), param => this.CanShow));
            }
        }
        /// <summary>
        /// Dialog Forms button handler
        /// </summary>
        public bool CanShow
        {
            get { return _isDateSelected; }
        }
        public WPFMessageBoxResult DialogResult { get; set; }

        #endregion Properties

        /// <summary>
        /// Initialize properties.
        /// </summary>
        /// <param name="items">Items for the combobox.</param>
        /// <param name="ctxType">Context type for creating subclasses instance on it's type.</param>
        /// <param name="data">Optional, store object data for the order report generation for instance.</param>
        private void Init(ComboBoxItem[] items, BaseViewData.DataContextType ctxType, object data, bool isComboBoxVisible, string title)
        {
            var id = -1;
            this._settings = new Settings();
            this.DataCtxType = ctxType;
            this._data = data;
            this.IsComboBoxVisible = isComboBoxVisible;
            // The include-inactives checkbox is offered exactly when the combo box is hidden, so
            // the two never appear together.
            this.IsCbxIncludeInactivesVisible = !isComboBoxVisible;
            this.Title = title;

            // With no items, ComboBoxItems stays null, nothing is selected and T is built with id
            // -1.
            if (items != null && items.Length > 0)
            {
                // Assigned to the field rather than the property, so no SelectedItem notification
                // fires and T is not built a second time.
                this._selectedItem = items[0];
                this.ComboBoxItems = items;

                // The Tag carries the id passed to T. Convert.ToInt32 turns a null Tag into 0 and
                // throws for values it cannot convert.
                id = Convert.ToInt32(items[0].Tag);
            }
            // The stored report-time setting is cast to ReportTime, and rebuilds after a combo
            // change read it the same way.
            this.SetDataContext(this.CreateInstance(id, (ReportTime)this._settings.RapportTime, ctxType, this._data));
            // Subscribed after the first T exists, so the handler only reacts to later combo
            // changes.
            this.PropertyChanged += this.DateSelectionViewData_PropertyChanged;

        }


        /// <summary>
        /// Show dialog for preparing partial pdfreport.
        /// </summary>
        public void Show()
        {
            this.DialogResult = WPFMessageBoxResult.Yes;
            
            // Without activities on the chosen date, T asks the user, and that answer decides the
            // result; any answer other than Yes keeps the dialog open.
            if(!_instance.HasSelectedDateActivities)
            {
                this.DialogResult = _instance.ShowNoActivitiesMsg();
            }

            if (this.DialogResult == WPFMessageBoxResult.Yes)
            {
                base.OnRequestClose(this.CloseEventParam);
            }
        }

        /// <summary>
        /// Cancel and back to main screen.
        /// </summary>
        public void Cancel()
        {
            // Once a date has been chosen, the user must confirm. Answering No returns early,
            // keeping the dialog open and leaving DialogResult as it was.
            if (_isDateSelected == true)
            {
                var result = WPFMessageBox.Show(this.Title, Res.MsgCancel, WPFMessageBoxButtons.YesNo, WPFMessageBoxImage.Question);

                if (result != WPFMessageBoxResult.Yes)
                    return;

                logger.Info("Cancellation of Month Selection {0}. Process terminated by user.", this.Title);
                this.DialogResult = WPFMessageBoxResult.No;
                base.OnRequestClose(this.CloseEventParam);
            }
            else
            {
                // No date chosen yet, so the dialog closes at once with No.
                this.DialogResult = WPFMessageBoxResult.No;
                base.OnRequestClose(this.CloseEventParam);
            }
        }

        private void SetDataContext(T content)
        {
            this.UserControlDataContext = content;
        }

        private T CreateInstance(int id, ReportTime reportTime, BaseViewData.DataContextType ctxType, object data)
        {
            string tmpTopText = null;
            string tmpTitle = this.Title;

            // The outgoing T's top text and title are carried over to the new one below. With no
            // previous T, the dialog's own Title is used instead.
            if (this._instance != null)
            {
                tmpTopText = this._instance.InfoTextTop;
                tmpTitle = this._instance.Title;

                this._instance = null;
            }

            // There are three constructor shapes: a hidden combo box appends true, a null data
            // object is left out, and otherwise data is appended as the fourth argument. Example:
            // with the combo box shown, data null and id 3, this calls T(3, reportTime, ctxType).
            if(!this.IsComboBoxVisible)
            {
                this._instance = (T)Activator.CreateInstance(typeof(T), id, reportTime, ctxType, true);
            }
            else if (data == null)
            {
                this._instance = (T)Activator.CreateInstance(typeof(T), id, reportTime, ctxType);
            }
            else
            {
                //Create instance with some data
                this._instance = (T)Activator.CreateInstance(typeof(T), id, reportTime, ctxType, data);
            }
            
            // Each new T is watched so that its SelectedDate change can enable Show.
            this._instance.PropertyChanged += Instance_PropertyChanged;

            // Empty strings are not copied, so in that case the new T keeps its own values.
            if( !string.IsNullOrEmpty(tmpTopText))
            {
                this._instance.InfoTextTop = tmpTopText;
                
            }

            if(!string.IsNullOrEmpty(tmpTitle))
            {
                this._instance.Title = tmpTitle;
            }

            return this._instance;
        }

        #region Event Handler

        private void DateSelectionViewData_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "SelectedItem")
                return;

            var currItem = this.SelectedItem;
            if (currItem != null)
            {
                // The new instance needs its own date chosen before Show.
                _isDateSelected = false;
                // The new item's Tag becomes the id of the rebuilt T, while the data object and
                // context type stay those given to Init.
                this.SetDataContext(this.CreateInstance(Convert.ToInt32(currItem.Tag), (ReportTime)this._settings.RapportTime, 
                    this.DataCtxType, this._data));           
            }
        }

        private void Instance_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Any notification from a T makes that sender the current instance before the property
            // name is checked.
            this._instance = (T)sender;

            if (e.PropertyName != "SelectedDate")
                return;

            // The flag is cleared again when the hosted instance is replaced.
            _isDateSelected = true;
        }

        #endregion
    }

    class DateSelectionViewData : WorkspaceViewData
    {

        /// <summary>
        /// Passed to OnRequestClose by Show and Cancel in the generic subclass.
        /// </summary>
        public string CloseEventParam { get; set; }

        public DateSelectionViewData()
        {
            
        }

    }


}
