/*
 * User control with start and end vhDatePicker pickers; each one shows its footer and week column
 * when loaded, and the rest comes from XAML.
 */
using System.Windows;
using System.Windows.Controls;
using vhDatePicker;
using DatePicker = vhDatePicker.DatePicker;

namespace TachiFox.GUI.View.UserControls
{
    /// <summary>
    /// Interaktionslogik für SpecialDayEditView.xaml
    /// </summary>
    public partial class SpecialDayEditView : UserControl
    {
        public SpecialDayEditView()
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
