using System.Windows.Controls;

namespace TachiFox.GUI.View.UserControls
{
    /// <summary>
    /// Logique d'interaction pour ProgressBar.xaml
    /// </summary>
    public partial class ProgressBar : UserControl
    {
        /// <summary>
        /// Shares its name with the WPF ProgressBar; inside this namespace the unqualified name
        /// means this control.
        /// </summary>
        public ProgressBar()
        {
            InitializeComponent();
        }
    }
}
