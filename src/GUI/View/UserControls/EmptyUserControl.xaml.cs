/*
 * User control code-behind that does nothing beyond building the content defined in its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace TachiFox.GUI.View.UserControls
{
    /// <summary>
    /// Interaktionslogik für EmptyUserControl.xaml
    /// </summary>
    public partial class EmptyUserControl : UserControl
    {
        public EmptyUserControl()
        {
            InitializeComponent();
        }
    }
}
