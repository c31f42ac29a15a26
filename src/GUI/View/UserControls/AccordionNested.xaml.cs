using System.Windows.Controls;



namespace TachiFox.GUI.View.UserControls
{
    /// <summary>
    /// Logique d'interaction pour AccordionNested.xaml
    /// </summary>
    public partial class AccordionNested : UserControl
    {
        public AccordionNested()
        {
            // Builds MainGrid and lboxYear; both fields are null before this call.
            InitializeComponent();
        }
    }
}
