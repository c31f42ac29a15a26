/*
 * Code-behind for the holiday calendar day view; it loads its layout and sets up the start date
 * picker once it loads.
 */
using System.Windows;
using System.Windows.Controls;

namespace TachiFox.GUI.View.UserControls.Holiday
{
    /// <summary>
    /// Interaction logic for HolidayCalendarDayView.xaml
    /// </summary>
    public partial class HolidayCalendarDayView : UserControl
    {
        public HolidayCalendarDayView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The picker takes this control's Language and shows its footer.
        /// </summary>
        private void Dpk_Start_Loaded(object sender, RoutedEventArgs e)
        {
            ((vhDatePicker.DatePicker)sender).FooterVisibility = System.Windows.Visibility.Visible;
            ((vhDatePicker.DatePicker)sender).Language = this.Language;

            // The Calendar may be null at load, so the week-number column is only switched on when
            // it already exists.
            if (((vhDatePicker.DatePicker)sender).Calendar != null)
            {
                ((vhDatePicker.DatePicker)sender).Calendar.WeekColumnVisibility = System.Windows.Visibility.Visible;
            }
        }
    }
}
