/*
 * User control code-behind that only builds its XAML-defined content and adds no logic of its own.
 */
using System.Windows.Controls;

namespace TachiFox.GUI.View.UserControls
{
    /// <summary>
    /// Interaktionslogik für DateSelectionView.xaml
    /// </summary>
    public partial class DateSelectionView : UserControl
    {
        public DateSelectionView()
        {
            InitializeComponent();
        }
    }
}
