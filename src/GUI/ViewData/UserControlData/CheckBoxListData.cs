using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using TachiFox.GUI.ViewData.List;
using TachiFox.Common;
using System;

namespace TachiFox.GUI.ViewData.UserControlData
{
    /// <summary>
    /// Checkable list that tracks selected, inactive (Discard) and root items by watching item
    /// changes.
    /// </summary>
    class CheckBoxListData<T> : BaseViewData
    {
        /// <summary>
        /// Eventhandler for calling outside to passing list property notifications.
        /// Useful for ToggleButton as local user interaction only, if true active button
        /// </summary>
        public event PropertyChangedEventHandler ListPropertyChanged;
        private ObservableCollection<T> _listSelectedItems = new ObservableCollection<T>();
        private List<T> _listInaktiveItems = new List<T>();
        private List<T> _listRootItems = new List<T>();
        private ObservableCollection<T> _listItems;

        public CheckBoxListData(List<T> listItems)
        {
            if (listItems == null) throw new ArgumentNullException("Parameter 'listItems' is null");

            // Always null in a constructor; the subscription must be made before the items are
            // added so each Add is tracked.
            if (this._listItems == null)
            {
                this._listItems = new ObservableCollection<T>();
                this._listItems.CollectionChanged += this.OnCheckBoxListItemsChanged;
            }

            foreach (T data in listItems)
            {
                this._listItems.Add(data);
            }
        }

        /// <summary>
        /// Ctor: Fills list with list items. Assigns eventhandler.
        /// </summary>
        /// <param name="listItems"> Items for CBX list.</param>
        /// <param name="handler"> Event for button active or not.</param>
        public CheckBoxListData(List<T> listItems, PropertyChangedEventHandler handler)
        {
            if (listItems == null) throw new ArgumentNullException("Parameter 'listItems' is null");

            this.ListPropertyChanged += handler;
            if (this._listItems == null)
            {
                this._listItems = new ObservableCollection<T>();

                this._listItems.CollectionChanged += this.OnCheckBoxListItemsChanged;
            }

            foreach (T data in listItems)
            {
                this._listItems.Add(data);
            }

            this._listSelectedItems = new ObservableCollection<T>();
        }

        #region Properties

        /// <summary>
        /// All displayed items in list.
        /// </summary>
        public ObservableCollection<T> Items
        {
            get { return this._listItems; }
        }

        /// <summary>
        /// All selected items from Ok button.
        /// </summary>
        public ObservableCollection<T> SelectedItems
        {
            get { return this._listSelectedItems; }
        }

        /// <summary>
        /// Generally Visibility of to date column.
        /// </summary>
        private bool _isColToDataVisible = false;
        public bool IsColToDataVisible
        {
            get { return this._isColToDataVisible; }
            set
            {

                this._isColToDataVisible = value;
                OnPropertyChanged("IsColToDataVisible");
            }
        }

        private bool _isColCheckBoxVisible = true;

        /// <summary>
        /// Visibility of CheckBox column.
        /// </summary>
        public bool IsColCheckBoxVisible
        {
            get { return _isColCheckBoxVisible; }
            set { _isColCheckBoxVisible = value; }
        }

        /// <summary>
        /// Visibility of List-CheckBox read only state
        /// </summary>
        private bool _isReadOnlyPartial;
        public bool IsReadOnlyPartial
        {
            get { return _isReadOnlyPartial; }
            set { _isReadOnlyPartial = value; }
        }

        private bool _showlastActivity = true;

        public bool IsColLastActivityVisible
        {
            get { return this._showlastActivity; }
            set
            {
                if (this._showlastActivity == value) return;
                this._showlastActivity = value;
                OnPropertyChanged("IsColLastActivityVisible");
            }
        }

        /// <summary>
        /// Gets the count of root items (item's current state of vehicles, drivers are free)
        /// </summary>
        public int NbrOfRootItems
        {
            get
            {
                return this._listRootItems.Count;
            }
        }

        #endregion Properties

        #region Event Handler

        /// <summary>
        /// Observes items changing, adds or removes.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCheckBoxListItemsChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Add new item (only driver/vehicle..?have vincode'?..entity's)
            if (e.NewItems != null && e.NewItems.Count > 0)
            {
                foreach (T item in e.NewItems)
                {
                    var nItem = item as INotifyPropertyChanged;
                    if (nItem != null)
                    {
                        //View's item changing notifier e.g. DriverName, VinCode:Work and so on
                        nItem.PropertyChanged += this.OnCheckBoxListItemPropertyChanged;
                    }

                    // Only types deriving directly from CbxListItem are classified; deeper
                    // subclasses are skipped.
                    if ((item.GetType().BaseType == typeof(CbxListItem)))
                    {

                        var itemT = item as CbxListItem;

                        // Discard items loaded at start show the to-date column, set through the
                        // field without a change notice.
                        if (itemT.StateID == (int)Common.Globals.VinState.Discard)
                        {
                            this._isColToDataVisible = true;
                            itemT.IsDatePickerToDateEnabled = true;


                            if (!this._listInaktiveItems.Contains(item))
                            {
                                this._listInaktiveItems.Add(item);
                            }

                        }
                        else if (itemT.StateID == (int)Common.Globals.VinState.Root)
                        {
                            if (!this._listRootItems.Contains(item))
                            {
                                this._listRootItems.Add(item);
                            }
                        }
                    }


                }

            }

            //Remove item.
            if (e.OldItems != null && e.OldItems.Count > 0)
            {
                foreach (T item in e.OldItems)
                {
                    var nItem = item as INotifyPropertyChanged;
                    if (nItem != null)
                    {
                        nItem.PropertyChanged -= this.OnCheckBoxListItemPropertyChanged;
                    }
                }
            }
        }

        /// <summary>
        /// Observes property changing of inner selected row entity.
        /// </summary>
        /// <param name="sender">class instance (clone of origin)</param>
        /// <param name="e"></param>
        private void OnCheckBoxListItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            //Casting to known type
            var obj = (T)sender;

            if (obj == null)
                return;

            if (e.PropertyName == "IsSelected" && (obj.GetType().BaseType == typeof(CbxListItem)))
            {
                var item = ((obj as CbxListItem));

                // Check if the item is selected and add or remove
                if (item.IsSelected)
                {
                    if (!this._listSelectedItems.Contains(obj))
                    {
                        this._listSelectedItems.Add(obj);
                    }

                }
                else
                {
                    this._listSelectedItems.Remove(obj);
                }
            }


            if (e.PropertyName == "StateID" && (obj.GetType().BaseType == typeof(CbxListItem)))
            {
                var itemT = (obj as CbxListItem);

                if (itemT.StateID == (int)Common.Globals.VinState.Discard)
                {
                    // if active user interaction: 
                    this.IsColToDataVisible = true;
                    itemT.IsDatePickerToDateEnabled = true;
                    // A new Discard item starts with an end date equal to its start date.
                    itemT.SelectedEndDate = itemT.SelectedStartDate;

                    if (!this._listInaktiveItems.Contains(obj))
                    {
                        this._listInaktiveItems.Add(obj);
                    }

                }
                else
                {
                    if (this._listInaktiveItems.Contains(obj))
                    {
                        this._listInaktiveItems.Remove(obj);

                        // Only a real change from the stored original state resets both dates to
                        // now.
                        if (itemT.StateID != itemT.StateOrginID)
                        {
                            itemT.SelectedEndDate = DateTime.Now;
                            itemT.SelectedStartDate = itemT.SelectedEndDate;
                            itemT.IsDatePickerToDateEnabled = false;
                        }
                    }


                    // The column hides only once no inactive item remains.
                    if (!(this._listInaktiveItems.Count > 0))
                    {
                        itemT.IsDatePickerToDateEnabled = false;
                        this.IsColToDataVisible = false;
                    }


                }
            }

            //Pass Event to master view various of one or more inner items not resetted yet..

            this.OnListPropertyChanged(sender, e);



        }

        private void OnListPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            PropertyChangedEventHandler handler = this.ListPropertyChanged;
            if (handler != null) handler(sender, e);
        }
        #endregion Event Handler
    }
}
