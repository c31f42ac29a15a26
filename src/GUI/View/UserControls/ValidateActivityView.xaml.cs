/*
 * Code-behind for a view with start and end vhDatePicker pickers; on load, each picker shows its
 * footer and week column and takes this view's Language, so its dates are formatted in the view's
 * culture.
 */
using System.Windows;
using System.Windows.Controls;
using vhDatePicker;
namespace TachiFox.GUI.View.UserControls
{
    /// <summary>
    /// Logique d'interaction pour ValidateActivityView.xaml
    /// </summary>
    public partial class ValidateActivityView : UserControl
    {
        public ValidateActivityView()
        {
            InitializeComponent();
        }

        private void Dpk_Start_Loaded(object sender, RoutedEventArgs e)
        {
            // The sender is cast once and reused; a sender of any other type throws
            // InvalidCastException.
            vhDatePicker.DatePicker dpk = (vhDatePicker.DatePicker)sender;
            dpk.FooterVisibility = Visibility.Visible;
            // The week column is set on the picker's Calendar here, while the end picker sets it
            // on the picker itself.
            dpk.Calendar.WeekColumnVisibility = Visibility.Visible;
            dpk.Language = this.Language;
        }

        private void Dpk_End_Loaded(object sender, RoutedEventArgs e)
        {
            vhDatePicker.DatePicker dpk = (vhDatePicker.DatePicker)sender;
            dpk.FooterVisibility = Visibility.Visible;
            dpk.WeekColumnVisibility = Visibility.Visible;
            dpk.Language = this.Language;
        }
    }
}
