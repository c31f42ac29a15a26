/*
 * Code-behind that only builds the XAML-defined content through InitializeComponent, with no
 * handlers or state.
 */
using System.Windows.Controls;

namespace TachiFox.GUI.View.UserControls
{
    /// <summary>
    /// Logique d'interaction pour WorkspaceTemplateView.xaml
    /// </summary>
    public partial class WorkspaceTemplateView : UserControl
    {
        public WorkspaceTemplateView()
        {
            InitializeComponent();
        }
    }
}
