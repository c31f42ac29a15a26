/*
 * Converts GDI icons and bitmaps into frozen WPF images, builds collections, tests for null or
 * empty, formats durations as total hours and minutes, maps activity statuses to chart colours and
 * lists an element's direct children. The Icon-to-BitmapImage path goes through Icon.ToBitmap and
 * then the Bitmap overload, which PNG-encodes into a memory stream. The methods share no state and
 * need no call order.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using static TachiFoxLib.Models.Base;

namespace TachiFoxLib
{
    /// <summary>
    /// Extension methods used throughout the program.
    /// </summary>
    public static class CustomExtensions
    {
        /// <summary>
        /// The icon as a WPF image (e.g. for Window.Icon).
        /// </summary>
        public static BitmapSource ToBitmapSource(this Icon icon)
        {
            if (icon == null)
            {
                return null;
            }

            // Int32Rect.Empty takes the whole icon. Freezing makes the image read-only, so threads
            // other than the creating one can use it.
            BitmapSource source = Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            source.Freeze();
            return source;
        }

        /// <summary>
        /// The icon as a WPF BitmapImage.
        /// </summary>
        public static BitmapImage ToBitmapImage(this Icon icon)
        {
            if (icon == null)
            {
                return null;
            }

            // The temporary Bitmap can be disposed on return because the BitmapImage has already
            // read all of its pixels.
            using (Bitmap bitmap = icon.ToBitmap())
            {
                return bitmap.ToBitmapImage();
            }
        }

        /// <summary>
        /// The bitmap as a WPF BitmapImage (PNG-encoded, so transparency is kept).
        /// </summary>
        public static BitmapImage ToBitmapImage(this Bitmap bitmap)
        {
            if (bitmap == null)
            {
                return null;
            }

            using (MemoryStream stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Png);
                // Rewind so the decoder starts at the beginning of the PNG just written.
                stream.Position = 0;

                BitmapImage image = new BitmapImage();
                image.BeginInit();
                // OnLoad reads the whole stream during EndInit, so the image stays usable after
                // the using block disposes the stream.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
                image.Freeze();
                return image;
            }
        }

        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> source)
        {
            // A null source gives an empty collection instead of an exception.
            return source == null ? new ObservableCollection<T>() : new ObservableCollection<T>(source);
        }

        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }

        public static bool IsNullOrEmpty<T>(this IEnumerable<T> source)
        {
            // Any() stops at the first element, so a long sequence is not fully enumerated.
            return source == null || !source.Any();
        }

        /// <summary>
        /// The folder the assembly was loaded from.
        /// </summary>
        public static string GetDirectoryPath(this Assembly assembly)
        {
            return Path.GetDirectoryName(assembly.Location);
        }

        /// <summary>
        /// The hours and minutes as "HH:mm", with hours past 24 (e.g. "24:00", "37:15").
        /// </summary>
        public static string ToString24TimeFormat(this TimeSpan time)
        {
            // Example: 1 day 13 h 15 min gives TotalHours 37.25, cut to 37, so the result is
            // "37:15". Minus 1 h 30 min gives "-01:30". Seconds are dropped, so 0:59:59 shows as
            // "00:59".
            string sign = time < TimeSpan.Zero ? "-" : string.Empty;
            TimeSpan duration = time.Duration();
            return sign + ((int)duration.TotalHours).ToString("00") + ":" + duration.Minutes.ToString("00");
        }

        /// <summary>
        /// The colour of an activity in the charts.
        /// </summary>
        public static System.Windows.Media.Color ToColor(this ActivityStatus status)
        {
            // Any status not listed here, such as All, gets LightGray.
            switch (status)
            {
                case ActivityStatus.Drive:
                    return Colors.Red;
                case ActivityStatus.Work:
                    return Colors.Orange;
                case ActivityStatus.StandBy:
                    return Colors.RoyalBlue;
                case ActivityStatus.Rest:
                    return Colors.Green;
                case ActivityStatus.Approved:
                    return Colors.MediumPurple;
                case ActivityStatus.PeriodWithUnknownStatus:
                    return Colors.Gray;
                case ActivityStatus.AvailableWithActivity:
                    return Colors.Turquoise;
                case ActivityStatus.AvailableWithoutActivity:
                    return Colors.Gold;
                default:
                    return Colors.LightGray;
            }
        }

        /// <summary>
        /// The direct children of an element: its logical children for framework and content
        /// elements, else its visual children.
        /// </summary>
        public static IEnumerable<DependencyObject> GetChildObjects(this DependencyObject parent)
        {
            if (parent == null)
            {
                yield break;
            }

            // Framework and content elements use the logical tree. Other dependency objects, such
            // as plain Visuals, use the visual tree.
            if (parent is ContentElement || parent is FrameworkElement)
            {
                foreach (object child in LogicalTreeHelper.GetChildren(parent))
                {
                    DependencyObject dependencyObject = child as DependencyObject;
                    // Logical children can be plain objects such as strings. They have no
                    // DependencyObject form and are skipped.
                    if (dependencyObject != null)
                    {
                        yield return dependencyObject;
                    }
                }
            }
            else
            {
                // The method is a lazy iterator, so the count is read only when enumeration
                // starts.
                int count = VisualTreeHelper.GetChildrenCount(parent);
                for (int i = 0; i < count; i++)
                {
                    yield return VisualTreeHelper.GetChild(parent, i);
                }
            }
        }
    }
}
