/*
 * Code-behind for a report view with start and end date pickers. When each picker loads, it shows
 * its footer and week-number column. If the view was built with a date, that date is preselected
 * in both pickers.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace TachiFox.GUI.View.UserControls.Report
{
    /// <summary>
    /// Interaction logic for ReportMovementView.xaml
    /// </summary>
    public partial class ReportMovementView : UserControl
    {
        private DateTime _selectedDate;

        public ReportMovementView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The parameterless constructor leaves _selectedDate at its default, which the Loaded
        /// handlers treat as no preselection.
        /// </summary>
        public ReportMovementView(DateTime selectedDate)
        {
            _selectedDate = selectedDate;
            InitializeComponent();
        }

        private void Dpk_Start_Loaded(object sender, RoutedEventArgs e)
        {
            ((vhDatePicker.DatePicker)sender).FooterVisibility = System.Windows.Visibility.Visible;
            ((vhDatePicker.DatePicker)sender).WeekColumnVisibility = System.Windows.Visibility.Visible;
            // default(DateTime) means no date was given, so the picker keeps its own selection.
            if (_selectedDate != default(DateTime)) ((vhDatePicker.DatePicker)sender).SelectedDate = _selectedDate;
        }

        /// <summary>
        /// This is the same setup as the start picker, so both pickers begin on the same date.
        /// </summary>
        private void Dpk_End_Loaded(object sender, RoutedEventArgs e)
        {
            ((vhDatePicker.DatePicker)sender).FooterVisibility = System.Windows.Visibility.Visible;
            ((vhDatePicker.DatePicker)sender).WeekColumnVisibility = System.Windows.Visibility.Visible;
            if (_selectedDate != default(DateTime)) ((vhDatePicker.DatePicker)sender).SelectedDate = _selectedDate;
        }
    }
}
