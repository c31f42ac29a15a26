using System.Windows.Controls;
namespace TachiFox.GUI.View.UserControls
{
    /// <summary>
    /// Logique d'interaction pour UserBackupView.xaml
    /// </summary>
    public partial class UserBackup : UserControl
    {
        /// <summary>
        /// The class is UserBackup, not UserBackupView; the XAML x:Class must match this name.
        /// </summary>
        public UserBackup()
        {
            InitializeComponent();
        }
    }
}
