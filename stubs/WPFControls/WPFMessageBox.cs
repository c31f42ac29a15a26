// Stand-in for the outside WPFControls assembly (no registry serves it): WPFMessageBox, a modal
// message box built in code that returns the button the user pressed.

using System;
using System.Globalization;
using System.IO.Packaging;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace WPFControls
{
    public static class WPFMessageBox
    {
        public static WPFMessageBoxResult Show(string title, string text, WPFMessageBoxButtons buttons)
        {
            return Show(title, text, null, buttons, WPFMessageBoxImage.None);
        }

        public static WPFMessageBoxResult Show(string title, string text, WPFMessageBoxButtons buttons, WPFMessageBoxImage image)
        {
            return Show(title, text, null, buttons, image);
        }

        /// <summary>
        /// Shows the box modally over the active window and waits for an answer. Non-empty details
        /// go into a collapsed "Details" section.
        /// </summary>
        public static WPFMessageBoxResult Show(string title, string text, string details, WPFMessageBoxButtons buttons, WPFMessageBoxImage image)
        {
            // A window belongs to the thread that made it: calls from a worker thread go to the UI
            // thread, and a thread with no application gets a thread of its own.
            Application app = Application.Current;
            if (app != null && !app.Dispatcher.CheckAccess())
                return app.Dispatcher.Invoke(() => Show(title, text, details, buttons, image));
            if (app == null && Thread.CurrentThread.GetApartmentState() != ApartmentState.STA)
            {
                WPFMessageBoxResult answer = WPFMessageBoxResult.None;
                var thread = new Thread(() => answer = Show(title, text, details, buttons, image));
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
                thread.Join();
                return answer;
            }

            var box = new MessageBoxWindow(title, text, details, buttons, image);
            Window owner = app?.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive && w.IsVisible);
            if (owner == null && app?.MainWindow != null && app.MainWindow.IsVisible)
                owner = app.MainWindow;
            if (owner != null)
            {
                box.Owner = owner;
                box.ShowInTaskbar = false;
                box.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            box.ShowDialog();
            return box.Result;
        }

        /// <summary>Pack URI of the picture for an image value, or null for None.</summary>
        internal static Uri ImageUri(WPFMessageBoxImage image)
        {
            string name;
            switch (image)
            {
                case WPFMessageBoxImage.None: return null;
                case WPFMessageBoxImage.Information:
                case WPFMessageBoxImage.Asterisk: name = "Info"; break;
                case WPFMessageBoxImage.Warning:
                case WPFMessageBoxImage.Exclamation:
                case WPFMessageBoxImage.Alert: name = "Alert"; break;
                case WPFMessageBoxImage.Error: name = "Error"; break;
                case WPFMessageBoxImage.Question: name = "Help"; break;
                case WPFMessageBoxImage.Checkmark:
                case WPFMessageBoxImage.OK: name = "OK"; break;
                default: name = "Default"; break;
            }
            // Reading the scheme registers "pack:" even when no Application exists yet.
            return new Uri(PackUriHelper.UriSchemePack + "://application:,,,/WPFControls;component/Images/" + name + ".png");
        }
    }

    /// <summary>The window behind WPFMessageBox.Show.</summary>
    internal sealed class MessageBoxWindow : Window
    {
        public WPFMessageBoxResult Result { get; private set; }

        public MessageBoxWindow(string title, string text, string details, WPFMessageBoxButtons buttons, WPFMessageBoxImage image)
        {
            Title = title ?? string.Empty;
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            MinWidth = 300;

            // Closing with the window's X: Cancel where the box offers Cancel, otherwise no choice.
            Result = buttons == WPFMessageBoxButtons.OKCancel || buttons == WPFMessageBoxButtons.SaveNotsave
                ? WPFMessageBoxResult.Cancel
                : WPFMessageBoxResult.None;

            var body = new Grid { Margin = new Thickness(16) };
            body.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            body.ColumnDefinitions.Add(new ColumnDefinition());
            body.RowDefinitions.Add(new RowDefinition());
            body.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            Uri imageUri = WPFMessageBox.ImageUri(image);
            if (imageUri != null)
            {
                var picture = new Image
                {
                    Source = new BitmapImage(imageUri),
                    Width = 32,
                    Height = 32,
                    Margin = new Thickness(0, 0, 12, 0),
                    VerticalAlignment = VerticalAlignment.Top
                };
                body.Children.Add(picture);
            }

            var message = new TextBlock
            {
                Text = text ?? string.Empty,
                TextWrapping = TextWrapping.Wrap,
                MaxWidth = 480,
                VerticalAlignment = VerticalAlignment.Center
            };
            Grid.SetColumn(message, 1);
            body.Children.Add(message);

            if (!string.IsNullOrEmpty(details))
            {
                var detailBox = new TextBox
                {
                    Text = details,
                    IsReadOnly = true,
                    FontFamily = new FontFamily("Consolas, Courier New"),
                    MaxWidth = 480,
                    MaxHeight = 200,
                    HorizontalScrollBarVisibility = ScrollBarVisibility.Auto,
                    VerticalScrollBarVisibility = ScrollBarVisibility.Auto
                };
                var expander = new Expander
                {
                    Header = Label("Details", "Détails", "Details"),
                    Content = detailBox,
                    Margin = new Thickness(0, 12, 0, 0)
                };
                Grid.SetRow(expander, 1);
                Grid.SetColumn(expander, 1);
                body.Children.Add(expander);
            }

            var buttonRow = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Right,
                Margin = new Thickness(16, 0, 16, 16)
            };
            switch (buttons)
            {
                case WPFMessageBoxButtons.OK:
                    AddButton(buttonRow, "OK", WPFMessageBoxResult.OK, true, true);
                    break;
                case WPFMessageBoxButtons.OKCancel:
                    AddButton(buttonRow, "OK", WPFMessageBoxResult.OK, true, false);
                    AddButton(buttonRow, Label("Abbrechen", "Annuler", "Cancel"), WPFMessageBoxResult.Cancel, false, true);
                    break;
                case WPFMessageBoxButtons.YesNo:
                    AddButton(buttonRow, Label("Ja", "Oui", "Yes"), WPFMessageBoxResult.Yes, true, false);
                    AddButton(buttonRow, Label("Nein", "Non", "No"), WPFMessageBoxResult.No, false, false);
                    break;
                case WPFMessageBoxButtons.SaveNotsave:
                    AddButton(buttonRow, Label("Speichern", "Enregistrer", "Save"), WPFMessageBoxResult.Save, true, false);
                    AddButton(buttonRow, Label("Nicht speichern", "Ne pas enregistrer", "Don't save"), WPFMessageBoxResult.No, false, false);
                    AddButton(buttonRow, Label("Abbrechen", "Annuler", "Cancel"), WPFMessageBoxResult.Cancel, false, true);
                    break;
            }

            var root = new DockPanel();
            DockPanel.SetDock(buttonRow, Dock.Bottom);
            root.Children.Add(buttonRow);
            root.Children.Add(body);
            Content = root;
        }

        private void AddButton(Panel row, string caption, WPFMessageBoxResult result, bool isDefault, bool isCancel)
        {
            var button = new Button
            {
                Content = caption,
                MinWidth = 80,
                Padding = new Thickness(8, 2, 8, 2),
                Margin = new Thickness(8, 0, 0, 0),
                IsDefault = isDefault,
                IsCancel = isCancel
            };
            button.Click += (s, e) =>
            {
                Result = result;
                Close();
            };
            if (isDefault)
                Loaded += (s, e) => button.Focus();
            row.Children.Add(button);
        }

        /// <summary>Picks the caption for the UI language: German by default, French or English.</summary>
        private static string Label(string german, string french, string english)
        {
            switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
            {
                case "fr": return french;
                case "en": return english;
                default: return german;
            }
        }
    }
}
