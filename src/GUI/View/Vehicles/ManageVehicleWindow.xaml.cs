/*
 * Window code-behind that builds its XAML-defined content and then sets its icon from the
 * TF2Pro_64x64 resource, converted with ToBitmapSource.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using TachiFox.Properties;
using TachiFoxLib;

namespace TachiFox.GUI.View.Vehicles
{
    public partial class ManageVehicleWindow : Window
    {
        public ManageVehicleWindow()
        {
            InitializeComponent();
            this.Icon = Properties.Resources.TF2Pro_64x64.ToBitmapSource();
        }
    }
}
