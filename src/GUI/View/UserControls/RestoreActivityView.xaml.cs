/*
 * Code-behind for a view with two vhDatePicker pickers; when each picker loads, its handler shows
 * the picker's footer and week column.
 */
using System.Windows;
using System.Windows.Controls;
using vhDatePicker;
namespace TachiFox.GUI.View.UserControls
{
    /// <summary>
    /// Logique d'interaction pour RestoreActivityView.xaml
    /// </summary>
    public partial class RestoreActivityView : UserControl
    {
        public RestoreActivityView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The sender is cast to vhDatePicker.DatePicker, so a sender of any other type throws
        /// InvalidCastException; the settings are reapplied each time Loaded fires.
        /// </summary>
        private void Dpk_Start_Loaded(object sender, RoutedEventArgs e)
        {
            ((vhDatePicker.DatePicker)sender).FooterVisibility = Visibility.Visible;
            ((vhDatePicker.DatePicker)sender).WeekColumnVisibility = Visibility.Visible;
        }

        private void Dpk_End_Loaded(object sender, RoutedEventArgs e)
        {
            ((vhDatePicker.DatePicker)sender).FooterVisibility = Visibility.Visible;
            ((vhDatePicker.DatePicker)sender).WeekColumnVisibility = Visibility.Visible;
        }
    }
}
