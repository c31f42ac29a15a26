/*
 * Hosts a view model of type T as the data context of a user control, chosen through a combo box
 * whose item Tags hold integer IDs. Each constructor takes the first item's ID, or -1 when there
 * are no items, and builds T with the report time from Settings; a later SelectedItem change
 * builds a fresh T for the new ID. The constructor of T that gets called depends on whether a
 * param and a context type were supplied, and T's parameterless constructor is the fallback when
 * that constructor doesn't exist. The RequestClose of each built instance is forwarded to this
 * workspace's own close request.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls;
using TachiFox.Common;
using static TachiFoxLib.Models.Base;

namespace TachiFox.GUI.ViewData.UserControlData
{
    internal class WorkspaceTemplateViewData<T> : WorkspaceTemplateViewData where T : BaseViewData, new()
    {
        #region data

        private readonly ComboBoxItem[] _items;
        private ComboBoxItem _selectedItem;

        private readonly Settings _settings;
        private readonly object _param;

        private object _userControlDataContext;
        private readonly BaseViewData.DataContextType _ctxType = BaseViewData.DataContextType.None;
        #endregion

        #region ctor

        public WorkspaceTemplateViewData(ComboBoxItem[] items)
        {
            _settings = new Settings();
            var selectedID = -1;
            if (items != null && items.Length != 0)
            {
                _selectedItem = items[0];
                _items = items;
                // Tag must convert to an integer; any other value throws here and the
                // constructor fails.
                selectedID = Convert.ToInt32(items[0].Tag);
            }

            SetDataContext(selectedID, (ReportTime)_settings.RapportTime);

            IsDropDownVisbile = true;

            PropertyChanged += WorkspaceTemplateViewData_PropertyChanged;
        }

        public WorkspaceTemplateViewData(ComboBoxItem[] items, object param)
        {
            _settings = new Settings();
            _param = param;
            var selectedID = -1;
            if (items != null && items.Length != 0)
            {
                _selectedItem = items[0];
                _items = items;
                selectedID = Convert.ToInt32(items[0].Tag);
            }
            SetDataContext(selectedID, (ReportTime)_settings.RapportTime, param);

            IsDropDownVisbile = true;

            PropertyChanged += WorkspaceTemplateViewData_PropertyChanged;
        }

        public WorkspaceTemplateViewData(ComboBoxItem[] items, object param, BaseViewData.DataContextType ctxType)
        {
            var selectedID = -1;
            _settings = new Settings();
            _param = param;
            _ctxType = ctxType;
            if (items != null && items.Length != 0)
            {
                _selectedItem = items[0];
                _items = items;
                selectedID = Convert.ToInt32(items[0].Tag);
            }
            SetDataContext(selectedID, (ReportTime)_settings.RapportTime, param, ctxType);

            IsDropDownVisbile = true;

            PropertyChanged += WorkspaceTemplateViewData_PropertyChanged;
        }

        #endregion

        #region Properties

        public string TextTop { get; set; }

        public bool IsDropDownVisbile { get; set; }

        public object UserControlDataContext
        {
            get { return _userControlDataContext; }
            set
            {
                if (_userControlDataContext == value) return;
                _userControlDataContext = value;
                OnPropertyChanged("UserControlDataContext");
            }
        }

        public ComboBoxItem SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                // A null value is ignored, so clearing the combo box keeps the last item and its
                // data context.
                if (_selectedItem == value || value == null) return;
                _selectedItem = value;
                OnPropertyChanged("SelectedItem");
            }
        }

        public ComboBoxItem[] ComboBoxItems
        {
            get { return _items; }
        }

        #endregion

        #region methods

        private void WorkspaceTemplateViewData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "SelectedItem") return;

            var item = SelectedItem;
            // The three checks mirror the constructor used, so each reload calls T with the same
            // argument pattern. With a context type but a null param, none of them matches and the
            // change loads nothing.
            if (item != null && _param == null && _ctxType == BaseViewData.DataContextType.None)
            {
                SetDataContext(Convert.ToInt32(item.Tag), (ReportTime)_settings.RapportTime);
            }

            if (item != null && _param != null && _ctxType == BaseViewData.DataContextType.None)
            {
                SetDataContext(Convert.ToInt32(item.Tag), (ReportTime)_settings.RapportTime, _param);
            }

            if (item != null && _param != null && _ctxType != BaseViewData.DataContextType.None)
            {
                SetDataContext(Convert.ToInt32(item.Tag), (ReportTime)_settings.RapportTime, _param, _ctxType);
            }
        }

        private void CurrentInstance_RequestClose()
        {
            OnRequestClose();
        }

        private void SetDataContext(int id, ReportTime reportTime)
        {
            SetDataContext(id, reportTime, null);
        }

        private void SetDataContext(int id, ReportTime reportTime, object data)
        {
            SetDataContext(id, reportTime, data, BaseViewData.DataContextType.None);
        }

        private void SetDataContext(int id, ReportTime reportTime, object data, BaseViewData.DataContextType ctxType)
        {
            var currentInstance = default(T);
            try
            {
                // Only positive IDs and the -1 of an empty item list create an instance. An ID of
                // 0 or another negative ID leaves currentInstance null, so the current data
                // context stays in place.
                if (id > 0 || id == -1)
                {
                    if (data == null && ctxType == BaseViewData.DataContextType.None)
                    {
                        currentInstance = (T)Activator.CreateInstance(typeof(T), new object[] { id, reportTime });
                    }
                    else if (data != null && ctxType == BaseViewData.DataContextType.None)
                    {
                        currentInstance = (T)Activator.CreateInstance(typeof(T), new object[] { id, reportTime, data });
                    }
                    else if (data != null && ctxType != BaseViewData.DataContextType.None)
                    {
                        // T receives the ID, data and context type here, without the report time.
                        currentInstance = (T)Activator.CreateInstance(typeof(T), new object[] { id, data, ctxType });
                    }
                    
                }
            }
            catch (MissingMethodException)
            {
                // Activator.CreateInstance throws MissingMethodException when T has no constructor
                // matching the arguments. The fallback builds T with no arguments, so the ID and
                // report time are lost.
                currentInstance = (T)Activator.CreateInstance(typeof(T));
            }
            catch (Exception)
            {
                throw;
            }

            // Null when no branch above matched, for example data null with a context type set.
            if (currentInstance == null) return;
            currentInstance.RequestClose += CurrentInstance_RequestClose;
            UserControlDataContext = currentInstance;
        }

        #endregion
    }

    /// <summary>
    /// Non-generic base of every WorkspaceTemplateViewData&lt;T&gt;; it adds only an empty
    /// constructor to WorkspaceViewData.
    /// </summary>
    internal class WorkspaceTemplateViewData : WorkspaceViewData
    {
        #region ctor

        public WorkspaceTemplateViewData()
        {
        }
        #endregion
    }
}
