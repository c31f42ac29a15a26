/*
 * Code-behind for a vehicle editing view with two vhDatePicker pickers; each picker's Loaded
 * handler makes its footer and week column visible.
 */
using System.Windows;
using System.Windows.Controls;
using vhDatePicker;

namespace TachiFox.GUI.View.UserControls
{
    /// <summary>
    /// Logique d'interaction pour VehicleEditView.xaml
    /// </summary>
    public partial class VehicleEditView : UserControl
    {
        public VehicleEditView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Throws InvalidCastException if the sender is not a vhDatePicker.DatePicker; both values
        /// are set again each time Loaded fires.
        /// </summary>
        private void Dpk_Start_Loaded(object sender, RoutedEventArgs e)
        {
            ((vhDatePicker.DatePicker)sender).FooterVisibility = Visibility.Visible;
            ((vhDatePicker.DatePicker)sender).WeekColumnVisibility = Visibility.Visible;
        }

        /// <summary>
        /// Applies the same settings as the start picker, so the two pickers match.
        /// </summary>
        private void Dpk_End_Loaded(object sender, RoutedEventArgs e)
        {
            ((vhDatePicker.DatePicker)sender).FooterVisibility = Visibility.Visible;
            ((vhDatePicker.DatePicker)sender).WeekColumnVisibility = Visibility.Visible;
        }

    }
}
