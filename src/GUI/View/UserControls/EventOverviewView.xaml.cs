/*
 * User control with start, end and neutral vhDatePicker pickers. Each picker's Loaded handler
 * shows the footer and week column and copies this view's Language onto the picker, so the picker
 * uses the same language as the surrounding view. Debug.WriteLine records that language only in
 * debug builds.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using vhDatePicker;
using DatePicker = vhDatePicker.DatePicker;

namespace TachiFox.GUI.View.UserControls
{
    /// <summary>
    /// Interaktionslogik für EventOverviewView.xaml
    /// </summary>
    public partial class EventOverviewView : UserControl
    {
        public EventOverviewView()
        {
            InitializeComponent();
        }

        private void Dpk_Start_Loaded(object sender, RoutedEventArgs e)
        {
            DatePicker dpk = (DatePicker)sender;
            dpk.FooterVisibility = Visibility.Visible;
            // Unlike the other two handlers, this one sets the week column on the picker's
            // Calendar object rather than on the picker itself.
            dpk.Calendar.WeekColumnVisibility = Visibility.Visible;
            Debug.WriteLine(Language);
            // The Language value is read when the picker loads, so a later change to this view's
            // Language is not passed on to the picker.
            dpk.Language = Language;
        }

        private void Dpk_End_Loaded(object sender, RoutedEventArgs e)
        {
            DatePicker dpk = (DatePicker)sender;
            dpk.FooterVisibility = Visibility.Visible;
            dpk.WeekColumnVisibility = Visibility.Visible;
            Debug.WriteLine(Language);
            dpk.Language = Language;
        }

        private void Dpk_Neutral_Loaded(object sender, RoutedEventArgs e)
        {
            DatePicker dpk = (DatePicker)sender;
            dpk.FooterVisibility = Visibility.Visible;
            dpk.WeekColumnVisibility = Visibility.Visible;
            Debug.WriteLine(Language);
            dpk.Language = Language;
        }
    }
}
