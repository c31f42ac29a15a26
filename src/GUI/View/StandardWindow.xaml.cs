/*
 * Window that sets its icon from an embedded resource and, once loaded, clears the WS_SYSMENU
 * style bit on its native window, which removes the title bar's system menu and its close,
 * minimize and maximize buttons.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using TachiFox.Properties;
using TachiFoxLib;

namespace TachiFox.GUI.View
{
    public partial class StandardWindow : Window
    {
        public StandardWindow()
        {
            InitializeComponent();
            // The style change waits for Loaded because the native window handle does not exist
            // yet while the constructor runs.
            this.Loaded += StandardWindow_Loaded;
            this.Icon = Properties.Resources.TF2Pro_64x64.ToBitmapSource();
        }

        //Disables the close button
        const int GWL_STYLE = -16;
        const int WS_SYSMENU = 0x80000;
        [System.Runtime.InteropServices.DllImport("user32.dll", SetLastError = true)]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);


        private void StandardWindow_Loaded(object sender, RoutedEventArgs e)
        {
            IntPtr hwnd = new WindowInteropHelper(this).Handle;
            // Reads the current style, clears only bit 0x80000 with AND NOT, and writes the result
            // back, so every other style bit stays as it was.
            SetWindowLong(hwnd, GWL_STYLE, GetWindowLong(hwnd, GWL_STYLE) & ~WS_SYSMENU);
        }
    }
}
