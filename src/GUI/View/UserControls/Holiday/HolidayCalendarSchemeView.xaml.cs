/*
 * Code-behind for the holiday calendar scheme view; it does nothing beyond loading its layout in
 * the constructor.
 */
using System.Windows;
using System.Windows.Controls;

namespace TachiFox.GUI.View.UserControls.Holiday
{
    /// <summary>
    /// Interaction logic for HolidayCalendarSchemeView.xaml
    /// </summary>
    public partial class HolidayCalendarSchemeView : UserControl
    {
        public HolidayCalendarSchemeView()
        {
            InitializeComponent();
        }
    }
}
