using System.Windows;
using System.Windows.Controls;

namespace TachiFox.GUI
{
    /// <summary>
    /// DataGrid columns are not part of the visual tree and get no DataContext of their own;
    /// creating one instance (its static constructor) makes every column take its grid's
    /// DataContext, so bindings in column definitions reach the view data.
    /// </summary>
    public class DataGridContextHelper
    {
        static DataGridContextHelper()
        {
            FrameworkElement.DataContextProperty.AddOwner(typeof(DataGridColumn));
            FrameworkElement.DataContextProperty.OverrideMetadata(
                typeof(DataGrid),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits, OnDataContextChanged));
        }

        private static void OnDataContextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is DataGrid grid)
            {
                foreach (DataGridColumn column in grid.Columns)
                {
                    column.SetValue(FrameworkElement.DataContextProperty, e.NewValue);
                }
            }
        }
    }
}
