/*
 * Code-behind for a view whose vhCalendar, once loaded, gets a fixed size, is shown at today's
 * date, and has its footer and week column visible.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using vhCalendar;
namespace TachiFox.GUI.View.UserControls
{
    /// <summary>
    /// Logique d'interaction pour SelectWeekView.xaml
    /// </summary>
    public partial class SelectWeekView : UserControl
    {
        public SelectWeekView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// DateTime.Now is read at each Loaded event, so the calendar opens on the date current at
        /// that moment, not on the date the view was built.
        /// </summary>
        private void Cal_Loaded(object sender, RoutedEventArgs e)
        {
            ((vhCalendar.Calendar)sender).Height = 170;
            ((vhCalendar.Calendar)sender).Width = 240;
            ((vhCalendar.Calendar)sender).DisplayDate = DateTime.Now;
            ((vhCalendar.Calendar)sender).FooterVisibility = Visibility.Visible;
            ((vhCalendar.Calendar)sender).WeekColumnVisibility = Visibility.Visible;
        }
    }
}
