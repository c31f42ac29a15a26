/*
 * Code-behind for the main window: it sets the icon from resources and opens a menu when the PDF
 * button is clicked.
 */
using System.Windows;
using System.Windows.Controls;
using TachiFox.GUI.View.UserControls;
using TachiFoxLib;
using TachiFox.GUI.View;
using NLog;
using TachiFox.Properties;

namespace TachiFox.GUI.View {
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window {

        #region Constructors

        public MainWindow() {
            InitializeComponent();
            Icon = TachiFox.Properties.Resources.TF2Pro_64x64.ToBitmapSource();
        }

        private void btnCreatePDF_Click(object sender, RoutedEventArgs e) {
            // The placement target is set before the menu opens, so the menu is positioned
            // relative to this window.
            LeftClickMenu.PlacementTarget = this;
            LeftClickMenu.IsOpen = true;
        }

        #endregion
    }
}
