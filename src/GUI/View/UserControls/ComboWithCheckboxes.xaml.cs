/*
 * User control that wraps an inner combo box, CheckableCombo, and exposes ItemsSource, Text,
 * DefaultText and SelectedItems as dependency properties. Assigning ItemsSource through the CLR
 * property passes the collection to the inner combo and refreshes the display text. Check box
 * clicks arrive through CheckBoxClickedCommand, which recomputes Text and then replaces
 * SelectedItems with a new HolidayYearList that holds only the active entries of the list passed
 * as the command parameter.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TachiFoxLib;
using TachiFoxLib.Models.Content.HolidayModel;

namespace TachiFox.GUI.View.UserControls
{
    /// <summary>
    /// Interaktionslogik für ComboWithCheckboxes.xaml
    /// </summary>
    public partial class ComboWithCheckboxes : UserControl
    {
        /// <summary>
        /// Backing field for CheckBoxClickedCommand, created on first access.
        /// </summary>
        private RelayCommand _clickCommand;

        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource",
            typeof(object),
            typeof(ComboWithCheckboxes),
            new UIPropertyMetadata(null));

        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(ComboWithCheckboxes), new UIPropertyMetadata(string.Empty));

        public static readonly DependencyProperty DefaultTextProperty = DependencyProperty.Register("DefaultText", typeof(string), typeof(ComboWithCheckboxes), new UIPropertyMetadata(string.Empty));

        public object ItemsSource
        {
            set
            {
                // The cast requires an IEnumerable or null; any other value throws
                // InvalidCastException before the dependency property is set.
                CheckableCombo.ItemsSource = (IEnumerable)value;
                SetValue(ItemsSourceProperty, value);
                SetText();
            }
            get { return GetValue(ItemsSourceProperty); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public string DefaultText
        {
            set { SetValue(DefaultTextProperty, value); }
            get { return (string)GetValue(DefaultTextProperty); }
        }

        public static readonly DependencyProperty SelectedItemsProperty = DependencyProperty.Register(
            "SelectedItems",
            typeof(object),
            typeof(ComboWithCheckboxes),
            new UIPropertyMetadata(null));

        public object SelectedItems
        {
            set { SetValue(SelectedItemsProperty, value); }
            get { return GetValue(SelectedItemsProperty); }
        }

        public ComboWithCheckboxes()
        {
            InitializeComponent();
        }

        public ICommand CheckBoxClickedCommand
        {
            get
            {
                // Creating the command once and reusing it means every binding that reads the
                // property gets the same instance.
                if (_clickCommand == null)
                {
                    _clickCommand = new RelayCommand(param => this.CheckBoxClicked(param));
                }
                return _clickCommand;
            }
        }

        private void CheckBoxClicked(object param)
        {
            SetText();
            SetSelectedItems(param);            
        }

        private void SetText()
        {
            // Text is the collection's ToString result, or DefaultText when ItemsSource is null.
            Text = ItemsSource != null ? ItemsSource.ToString() : DefaultText;

            // Also falls back to DefaultText when ToString returns null or an empty string, so
            // Text is empty only when DefaultText is empty as well.
            if (string.IsNullOrEmpty(Text))
            {
                Text = DefaultText;
            }
        }

        private void SetSelectedItems(object param)
        {
            // The cast throws for a parameter that is not a HolidayYearList; a null parameter
            // passes and leaves SelectedItems unchanged.
            HolidayYearList selectedHolidays = (HolidayYearList)param;

            // An empty list also leaves SelectedItems as it was, so unchecking down to nothing
            // keeps the last selection.
            if (selectedHolidays != null && selectedHolidays.Count() > 0)
            {
                var holidayYears=selectedHolidays.Where(v => v.IsActive);
                    HolidayYearList holidayList = null;
                // Copies the active entries, in order, into a fresh list. For example, entries
                // with IsActive set to true, false and true give a list of two. If none are
                // active, SelectedItems becomes an empty list.
                if (holidayYears != null)
                {
                    holidayList = new HolidayYearList();
                    for (int i = 0; i < holidayYears.Count(); i++)
                    {
                        holidayList.Add(holidayYears.ElementAt(i));
                    }
                }
                SelectedItems = holidayList;
            }
        }
    }    
}
