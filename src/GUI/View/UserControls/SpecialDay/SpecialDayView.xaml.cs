/*
 * Code-behind for the special day view; it does nothing beyond loading its layout in the
 * constructor.
 */
using System.Windows;
using System.Windows.Controls;

namespace TachiFox.GUI.View.UserControls.SpecialDay
{
    /// <summary>
    /// Interaction logic for SpecialDayView.xaml
    /// </summary>
    public partial class SpecialDayView : UserControl
    {
        public SpecialDayView()
        {
            InitializeComponent();
        }
    }
}
