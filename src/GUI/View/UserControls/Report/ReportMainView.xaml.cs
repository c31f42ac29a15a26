using System.Windows.Controls;

namespace TachiFox.GUI.View.UserControls.Report
{
    /// <summary>
    /// Interaction logic for ReportMainView.xaml
    /// </summary>
    public partial class ReportMainView : UserControl
    {
        /// <summary>
        /// Builds the view from its XAML and does no further setup.
        /// </summary>
        public ReportMainView()
        {
            InitializeComponent();
        }
    }
}
