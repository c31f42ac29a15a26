using System.Windows.Controls;

namespace TachiFox.GUI.View.UserControls
{
    /// <summary>
    /// Logique d'interaction pour UserStorageView.xaml
    /// </summary>
    public partial class UserStorage : UserControl
    {
        /// <summary>
        /// The class is UserStorage, not UserStorageView; the XAML x:Class must match.
        /// </summary>
        public UserStorage()
        {
            InitializeComponent();
        }
    }
}
