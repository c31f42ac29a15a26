/*
 * User control code-behind that only builds its XAML-defined content; none of the imported
 * namespaces is used here.
 */
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;
using TachiFox.Properties;
using TachiFoxLib;

namespace TachiFox.GUI.View.UserControls
{
    /// <summary>
    /// Interaktionslogik für HomeView.xaml
    /// </summary>
    public partial class HomeView : UserControl
    {
        public HomeView()
        {
            InitializeComponent();
        }
    }
}
