/*
 * Code-behind for a view whose vhCalendar is switched, on load, to a month display that allows
 * only selection, at a fixed size.
 */
using System.Windows;
using System.Windows.Controls;
using vhCalendar;
namespace TachiFox.GUI.View.UserControls
{
    /// <summary>
    /// Logique d'interaction pour SelectMonthView.xaml
    /// </summary>
    public partial class SelectMonthView : UserControl
    {
        public SelectMonthView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The fixed 170 by 240 size is in device-independent units and replaces any size the
        /// calendar had before loading.
        /// </summary>
        private void Cal_Loaded(object sender, RoutedEventArgs e)
        {
            ((vhCalendar.Calendar)sender).DisplayMode = DisplayType.Month;
            ((vhCalendar.Calendar)sender).IsSelectOnly = true;
            ((vhCalendar.Calendar)sender).Height = 170;
            ((vhCalendar.Calendar)sender).Width = 240;
        }
    }
}
