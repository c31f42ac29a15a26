/*
 * User control code-behind that only builds its XAML-defined content, with no added logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace TachiFox.GUI.View.UserControls
{
    /// <summary>
    /// Interaktionslogik für EventDetailView.xaml
    /// </summary>
    public partial class EventDetailView : UserControl
    {
        public EventDetailView()
        {
            InitializeComponent();
        }
    }
}
