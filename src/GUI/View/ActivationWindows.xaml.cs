/*
 * Code-behind for the activation window: it sets the window icon and the email info image from
 * resources, and its command-binding handler reports the bound command as never executable.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TachiFoxLib;
using TachiFox.Properties;

namespace TachiFox.GUI.View
{
    /// <summary>
    /// Interaction logic for ActivationWindows.xaml
    /// </summary>
    public partial class ActivationWindows : Window
    {
        #region Constructors

        public ActivationWindows() {

            InitializeComponent();
            Icon = TachiFox.Properties.Resources.TF2Pro_64x64.ToBitmapSource();
            imgEmailInfo.Source = TachiFox.Properties.Resources.Info.ToBitmapImage();
        }

        #endregion

        private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e) {
            //Set the CanExecute property to false
            e.CanExecute = false;
            // Marking the query handled stops it from routing further, so no other binding higher
            // in the tree can enable the command.
            e.Handled = true;
        }
    }
}
