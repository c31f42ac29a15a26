using System.Windows.Controls;

namespace TachiFox.GUI.View.UserControls
{
    /// <summary>
    /// Logique d'interaction pour VehicleListView.xaml
    /// </summary>
    public partial class VehicleListView : UserControl
    {
        public VehicleListView()
        {
            // Loads VehicleListView.xaml; this view has no code-behind logic beyond that.
            InitializeComponent();
        }
    }
}
