/*
 * Code-behind for VehicleCeckBoxList. When its start and end date pickers load, each is set to
 * show its footer and its column of week numbers.
 */
using System.Windows;
using System.Windows.Controls;

namespace TachiFox.GUI.View.UserControls.Vehicle
{
    /// <summary>
    /// Interaction logic for VehicleCeckBoxList.xaml
    /// </summary>
    public partial class VehicleCeckBoxList : UserControl
    {
        public VehicleCeckBoxList()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The settings are applied on Loaded. The start and end handlers are identical, one for
        /// each picker.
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
