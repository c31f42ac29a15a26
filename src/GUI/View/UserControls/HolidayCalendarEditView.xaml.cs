/*
 * User control code-behind that only builds its XAML-defined content; all further behavior lives
 * outside this class.
 */
using System.Windows;
using System.Windows.Controls;

namespace TachiFox.GUI.View.UserControls
{
    /// <summary>
    /// Interaktionslogik für HolidayCalendarEditView.xaml
    /// </summary>
    public partial class HolidayCalendarEditView : UserControl
    {
        public HolidayCalendarEditView()
        {
            InitializeComponent();
        }
    }
}
