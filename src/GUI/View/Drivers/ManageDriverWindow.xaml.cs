/*
 * Window code-behind that builds its XAML-defined content and then sets its title bar icon from
 * the TF2Pro_64x64 resource, converted with ToBitmapSource.
 */
using System.Windows;
using System.Windows.Interop;
using TachiFox.Properties;
using TachiFoxLib;

namespace TachiFox.GUI.View.Drivers
{
    public partial class ManageDriverWindow : Window
    {
        public ManageDriverWindow()
        {
            InitializeComponent();
            this.Icon = Properties.Resources.TF2Pro_64x64.ToBitmapSource();
        }        
    }
}
