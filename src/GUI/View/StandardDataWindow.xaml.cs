/*
 * Code-behind for a general data window whose three constructors differ only in the size and
 * resize mode they apply. Each constructor also sets the icon from resources.
 */
using System.Windows;
using System.Windows.Controls;
using TachiFoxLib;
using System.Windows.Threading;
using System.Runtime.CompilerServices;
using TachiFox.Properties;

namespace TachiFox.GUI.View {
    /// <summary>
    /// Interaction logic for StandardDataWindow.xaml
    /// </summary>
    public partial class StandardDataWindow : Window {

        #region Constructors

        /// <summary>
        /// Default: fixed at 440 by 650 with resizing disabled.
        /// </summary>
        public StandardDataWindow() {
            InitializeComponent();
            Icon = TachiFox.Properties.Resources.TF2Pro_64x64.ToBitmapSource();
            this.Height = 440;
            this.Width = 650;
            ResizeMode = ResizeMode.NoResize;
        }

        /// <summary>
        /// Keeps the default 440 by 650 size but lets the caller choose the resize mode.
        /// </summary>
        public StandardDataWindow(ResizeMode resizeMode) {
            InitializeComponent();
            ResizeMode = resizeMode;
            this.Height = 440;
            this.Width = 650;
            Icon = TachiFox.Properties.Resources.TF2Pro_64x64.ToBitmapSource();
        }

        /// <summary>
        /// Size and resize mode both come from the caller, and they are set after
        /// InitializeComponent, so they override any values given in the XAML.
        /// </summary>
        public StandardDataWindow(ResizeMode resizeMode, double height, double width) {
            InitializeComponent();
            ResizeMode = resizeMode;
            this.Height = height;
            this.Width = width;
            Icon = TachiFox.Properties.Resources.TF2Pro_64x64.ToBitmapSource();
        }

        #endregion
    }
}
