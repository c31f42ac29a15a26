/*
 * User control whose start and end vhDatePicker pickers each turn on their footer and week column
 * when they load. Everything else comes from the XAML.
 */
using System.Windows;
using System.Windows.Controls;
using vhDatePicker;
using DatePicker = vhDatePicker.DatePicker;

namespace TachiFox.GUI.View.UserControls
{
    /// <summary>
    /// Interaktionslogik für EditUserView.xaml
    /// </summary>
    public partial class EditUserView : UserControl
    {
        public EditUserView()
        {
            InitializeComponent();
        }

        private void Dpk_Start_Loaded(object sender, RoutedEventArgs e)
        {
            // The cast assumes the handler is attached only to vhDatePicker.DatePicker instances;
            // any other sender throws InvalidCastException.
            DatePicker dpk = (DatePicker)sender;
            dpk.FooterVisibility = Visibility.Visible;
            dpk.WeekColumnVisibility = Visibility.Visible;
        }

        private void Dpk_End_Loaded(object sender, RoutedEventArgs e)
        {
            DatePicker dpk = (DatePicker)sender;
            dpk.FooterVisibility = Visibility.Visible;
            dpk.WeekColumnVisibility = Visibility.Visible;
        }
    }
}
