using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;

namespace TachiFox.GUI
{
    public class GUIHelper
    {
        /// <summary>
        /// Builds the grid with the number of columns and rows definition passed in argument
        /// </summary>
        /// <param name="nbrOfColDef">Number of column definition</param>
        /// <returns>A grid build with the parameters passed in argument</returns>
        public static Grid BuildGrid(int nbrOfColDef)
        {
            return BuildGrid(nbrOfColDef, 0);
        }

        /// <summary>
        /// Builds the grid with the number of columns and rows definition passed in argument
        /// </summary>
        /// <param name="nbrOfColDef">Number of column definition</param>
        /// <param name="nbrOfRowDef">Number of row definition</param>
        /// <returns>A grid build with the parameters passed in argument</returns>
        public static Grid BuildGrid(int nbrOfColDef, int nbrOfRowDef)
        {
            // With 1* width every column gets an equal share, so 3 columns each take a third.
            return BuildGrid(nbrOfColDef, nbrOfRowDef, new GridLength(1, GridUnitType.Star));
        }

        /// <summary>
        /// Builds the grid with the number of columns and rows definition passed in argument
        /// </summary>
        /// <param name="nbrOfColDef">Number of column definition</param>
        /// <param name="nbrOfRowDef">Number of row definition</param>
        /// <param name="width">Width of each column definition</param>
        /// <returns>A grid build with the parameters passed in argument</returns>
        public static Grid BuildGrid(int nbrOfColDef, int nbrOfRowDef, GridLength width)
        {
            Grid grid = new Grid();

            // NaN means automatic size, so the grid takes its size from its container and content.
            grid.Width = double.NaN;
            grid.Height = double.NaN;

            // height of each row definition
            GridLength gridHeight = new GridLength(1, GridUnitType.Star);

            ColumnDefinition columnDef = null;
            for (int i = 0; i < nbrOfColDef; i++)
            {
                columnDef = new ColumnDefinition();
                columnDef.Width = width;
                grid.ColumnDefinitions.Add(columnDef);
            }

            RowDefinition rowDef = null;
            // Rows always get 1* height whatever the width argument is. A count of zero or less
            // adds no definitions, so the grid behaves as one row or column.
            for (int j = 0; j < nbrOfRowDef; j++)
            {
                rowDef = new RowDefinition();
                rowDef.Height = gridHeight;
                grid.RowDefinitions.Add(rowDef);
            }

            return grid;
        }

        /// <summary>
        /// Finds dependency object and returns it
        /// </summary>
        /// <typeparam name="T">The type of the research element</typeparam>
        /// <param name="parent">The parent</param>
        /// <returns>The element of type T</returns>
        public static T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            T child = null;

            // This is a depth-first search in child order. Each child is tested before its own
            // children, and the parent itself is never tested. It returns null when nothing
            // matches.
            int numVisuals = VisualTreeHelper.GetChildrenCount(parent);

            for (int i = 0; i < numVisuals; i++)
            {
                DependencyObject v = VisualTreeHelper.GetChild(parent, i);

                // A null child ends the whole scan, and later siblings are skipped.
                if (v == null)
                    break;

                child = v as T;

                if (child != null) {
                    break;
                }

                child = FindVisualChild<T>(v);
                if (child != null)
                    break;
            }
            return child;
        }
    }
}
