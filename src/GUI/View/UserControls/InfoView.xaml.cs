using System.Windows.Controls;

namespace TachiFox.GUI.View.UserControls
{
    /// <summary>
    /// Logique d'interaction pour InfoView.xaml
    /// </summary>
    public partial class InfoView : UserControl
    {
        public InfoView()
        {
            // Loads InfoView.xaml; this view has no logic beyond that.
            InitializeComponent();
        }
    }
}
