using System.Windows;
using System.Windows.Controls;

namespace TachiFox.GUI.View.UserControls.Card {
	/// <summary>
	/// Interaction logic for ManageCompanyCardWindow.xaml
	/// </summary>
	public partial class ManageCompanyCardWindow : UserControl {
		/// <summary>
		/// Code-behind only loads the markup and holds no further logic.
		/// </summary>
		public ManageCompanyCardWindow() {
			this.InitializeComponent();
		}
	}
}
