/*
 * Code-behind for UserCeckBoxList. When its start and end date pickers load, each is set to show
 * its footer and week-number column.
 */
using System.Windows;
using System.Windows.Controls;

namespace TachiFox.GUI.View.UserControls.User
{
    /// <summary>
    /// Interaction logic for UserCeckBoxList.xaml
    /// </summary>
    public partial class UserCeckBoxList : UserControl
    {
        public UserCeckBoxList()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The picker's settings are applied on Loaded. Both handlers apply identical settings, one
        /// for each picker.
        /// </summary>
        private void Dpk_Start_Loaded(object sender, RoutedEventArgs e)
        {
            ((vhDatePicker.DatePicker)sender).FooterVisibility = System.Windows.Visibility.Visible;
            ((vhDatePicker.DatePicker)sender).WeekColumnVisibility = System.Windows.Visibility.Visible;
        }

        private void Dpk_End_Loaded(object sender, RoutedEventArgs e)
        {
            ((vhDatePicker.DatePicker)sender).FooterVisibility = System.Windows.Visibility.Visible;
            ((vhDatePicker.DatePicker)sender).WeekColumnVisibility = System.Windows.Visibility.Visible;
        }
    }
}
