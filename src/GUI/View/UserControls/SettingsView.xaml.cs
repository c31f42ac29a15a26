/*
 * User control code-behind that only builds its XAML-defined content; the Windows Forms alias is
 * not used here.
 */
using System.Windows;
using System.Windows.Controls;
using WForm = System.Windows.Forms;
using TachiFox.Properties;

namespace TachiFox.GUI.View.UserControls
{
    /// <summary>
    /// Interaktionslogik für SettingsView.xaml
    /// </summary>
    public partial class SettingsView : UserControl
    {
        public SettingsView()
        {
            InitializeComponent();
        }
    }
}
