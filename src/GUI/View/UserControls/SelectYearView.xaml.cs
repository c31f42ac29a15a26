/*
 * Code-behind for a view whose vhCalendar is switched, on load, to a year display that allows only
 * selection, with its footer hidden and its week column shown.
 */
using System.Windows;
using System.Windows.Controls;
using vhCalendar;
namespace TachiFox.GUI.View.UserControls
{
    /// <summary>
    /// Logique d'interaction pour SelectYearView.xaml
    /// </summary>
    public partial class SelectYearView : UserControl
    {
        public SelectYearView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Unlike the month and week views, this handler sets no size, so the calendar keeps the
        /// size it already had.
        /// </summary>
        private void Cal_Loaded(object sender, RoutedEventArgs e)
        {
            ((vhCalendar.Calendar)sender).DisplayMode = DisplayType.Year;
            ((vhCalendar.Calendar)sender).IsSelectOnly = true;
            ((vhCalendar.Calendar)sender).FooterVisibility = Visibility.Collapsed;
            ((vhCalendar.Calendar)sender).WeekColumnVisibility = Visibility.Visible;
        }
    }
}
