using System.Windows.Controls;


namespace TachiFox.GUI.View.UserControls
{ 
    /// <summary>
    /// Logique d'interaction pour CardDataView.xaml
    /// </summary>
    public partial class CardDataView : UserControl
    {
        public CardDataView()
        {
            // Loads CardDataView.xaml; this control declares no handlers.
            InitializeComponent();
        }
    }
}
