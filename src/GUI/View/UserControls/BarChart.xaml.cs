/*
 * Draws a day's activities as a horizontal timeline. Assigning BarChartContent fires
 * OnBarChartContentChanged, which clears MainBarChartGrid and then rebuilds it. BuildBarChart puts
 * a 24-cell hour header in row 0 and a Canvas of bars in row 1. Each bar comes from
 * CreateBarChartItem, which sizes it by the item's duration and colours it by its activity state.
 * BuildFooter adds the checkbox panel, whose Checked and Unchecked handlers show or hide the bars
 * whose Tag matches the checkbox Tag. _timeDiff carries the first item's ReportTimeValue from the
 * content to the header labels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using TachiFox.GUI.ViewData.UserControlData;
using TachiFoxLib;
using static TachiFoxLib.Models.Base;

namespace TachiFox.GUI.View.UserControls
{
    /// <summary>
    /// Interaction logic for BarChart.xaml
    /// </summary>
    public partial class BarChart : UserControl
    {
        #region DependencyProperties

        /// <summary>
        /// The change callback is the only trigger for a redraw. Adding items to the same list, or
        /// assigning the same instance again, raises no property change, so the chart is not
        /// rebuilt.
        /// </summary>
        public static readonly DependencyProperty BarChartContentProperty = DependencyProperty.Register("BarChartContent",
            typeof(List<ActivityDetailItem>), typeof(BarChart),
            new FrameworkPropertyMetadata(OnBarChartContentChanged));

        #endregion

        #region Properties

        /// <summary>
        /// The Input for the Bar Chart
        /// </summary>
        public List<ActivityDetailItem> BarChartContent
        {
            get
            {
                return (List<ActivityDetailItem>)GetValue(BarChartContentProperty);
            }

            set
            {
                SetValue(BarChartContentProperty, value);
            }
        }
        /// <summary>
        /// Difference between the starting hour and 0 o clock
        /// </summary>
        private int _timeDiff = 0;

        #endregion

        /// <summary>
        /// InitializeComponent must run first because it creates MainBarChartGrid. The footer is
        /// built here so the checkboxes already show before any content has been assigned.
        /// </summary>
        public BarChart()
        {
            InitializeComponent();
            BuildFooter();
        }

        /// <summary>
        /// Entry Point for building the Bar Chart
        /// </summary>
        private void BuildBarChart()
        {
            TextBlock _tb = null;
            Border _border = null;
            double _borderThickness = 0;
            double widthPosition = 0;

            // Row 0 holds the hour cells and row 1 holds the bar strip. Height NaN lets the grid
            // size to its content.
            Grid _grid = GUIHelper.BuildGrid(24, 2); // new grid with 24 columns
            _grid.Background = new SolidColorBrush(Colors.WhiteSmoke);
            _grid.Height = Double.NaN;
            _grid.HorizontalAlignment = HorizontalAlignment.Stretch;
            _grid.VerticalAlignment = VerticalAlignment.Top;

            // starting point
            if (BarChartContent != null && BarChartContent.Count > 0) _timeDiff = BarChartContent[0].ReportTimeValue;

            // _timeDiff is only updated when there is content. Otherwise it keeps the value from
            // the previous build, or 0.
            for (int i = 0; i < _grid.ColumnDefinitions.Count; i++)
            {
                _border = new Border();
                _borderThickness = 0;

                // left border thickness for the first column
                if (i == 0)
                {
                    _borderThickness = 1;
                }

                // Each cell draws its own right, top and bottom edges, so only the first cell also
                // needs a left edge. This keeps adjacent cells from drawing a doubled line.
                _border.BorderThickness = new Thickness(_borderThickness, 1, 1, 1);
                _border.BorderBrush = new SolidColorBrush(Colors.Black);
                _border.Background = GetBarChartHeaderBrush();

                _tb = new TextBlock();
                _tb.Height = 22;
                // Hours wrap past midnight once. For example, with _timeDiff 6, column 20 gives
                // 26, which is shown as "2".
                _tb.Text = ((i + _timeDiff) < 24) ? (i + _timeDiff).ToString() : (i + _timeDiff - 24).ToString();
                _tb.Margin = new Thickness(0, 4, 0, 0);
                _tb.HorizontalAlignment = HorizontalAlignment.Center;

                _border.Child = _tb;
                _grid.Children.Add(_border);
                Grid.SetColumn(_border, i);
                Grid.SetRow(_border, 0);
            }

            // The bar strip spans all 24 header columns in row 1 and is only built when there is
            // content.
            if (BarChartContent != null && BarChartContent.Count > 0)
            {
                Grid _gridInner = GUIHelper.BuildGrid(1);
                _gridInner.Background = new SolidColorBrush(Colors.WhiteSmoke);
                _gridInner.Height = Double.NaN;
                _gridInner.VerticalAlignment = VerticalAlignment.Top;

                Canvas _canvas = new Canvas();
                _canvas.Height = Double.NaN;
                // Bars are hidden rather than removed, so this black background shows wherever a
                // bar is hidden.
                _canvas.Background = new SolidColorBrush(Colors.Black);

                for (int i = 0; i < BarChartContent.Count; i++)
                {
                    Rectangle _rect = CreateBarChartItem(BarChartContent[i]);

                    if (_rect != null)
                    {
                        _canvas.Children.Add(_rect);
                        // Bars are laid end to end, each starting where the previous one ended.
                        // Items that give no rectangle, such as a null item or a zero or empty
                        // duration, take no space.
                        Canvas.SetLeft(_rect, widthPosition);
                        Canvas.SetTop(_rect, 0);

                        widthPosition = widthPosition + _rect.Width;
                    }
                }

                _gridInner.Children.Add(_canvas);
                _gridInner.HorizontalAlignment = HorizontalAlignment.Left;
                _grid.Children.Add(_gridInner);
                Grid.SetColumnSpan(_gridInner, _grid.ColumnDefinitions.Count);
                Grid.SetRow(_gridInner, 1);

                // The whole grid is as wide as the bars together, so the 24 header columns share
                // that width. For example, items of 60 and 30 minutes give 25.98 + 12.99 = 38.97
                // pixels.
                _grid.Width = widthPosition;
            }

            Grid.SetRow(_grid, 0);
            MainBarChartGrid.Children.Add(_grid);
        }

        /// <summary>
        /// Build the Footer for selecting/deselecting single bar chart parts
        /// </summary>
        private void BuildFooter()
        {
            // The four checkboxes start checked, so each tooltip starts with the hide text.
            StackPanel _checkBoxPanel = new StackPanel();
            _checkBoxPanel.HorizontalAlignment = HorizontalAlignment.Right;
            _checkBoxPanel.VerticalAlignment = VerticalAlignment.Bottom;
            _checkBoxPanel.Margin = new Thickness(0, 0, 10, 5);

            Image _image = new Image();
            _image.Source = Properties.Resources.ImageDrive.ToBitmapImage();
            // Each tag must name an ActivityStatus value, ignoring case. Otherwise Enum.Parse
            // throws in CreateCheckBoxItem, and the constructor fails with it.
            Grid _checkBoxDrive = CreateCheckBoxItem("lenken", String.Format(Properties.Resources.InfoBarChartPartHide, Properties.Resources.CaptionDrive), _image, Properties.Resources.CaptionDrive);

            _image = new Image();
            _image.Source = Properties.Resources.ImageWork.ToBitmapImage();
            Grid _checkBoxWork = CreateCheckBoxItem("arbeit", String.Format(Properties.Resources.InfoBarChartPartHide, Properties.Resources.CaptionWork), _image, Properties.Resources.CaptionWork);

            _image = new Image();
            _image.Source = Properties.Resources.ImageStandBy.ToBitmapImage();
            Grid _checkBoxStandBy = CreateCheckBoxItem("bereitschaft", String.Format(Properties.Resources.InfoBarChartPartHide, Properties.Resources.CaptionStandBy), _image, Properties.Resources.CaptionStandBy);

            _image = new Image();
            _image.Source = Properties.Resources.ImageRest.ToBitmapImage();
            Grid _checkBoxRest = CreateCheckBoxItem("ruhe", String.Format(Properties.Resources.InfoBarChartPartHide, Properties.Resources.CaptionRest), _image, Properties.Resources.CaptionRest);

            // The panel order sets the order of the checkboxes on screen.
            _checkBoxPanel.Children.Add(_checkBoxDrive);
            _checkBoxPanel.Children.Add(_checkBoxWork);
            _checkBoxPanel.Children.Add(_checkBoxStandBy);
            _checkBoxPanel.Children.Add(_checkBoxRest);

            // The footer sits in row 1 of MainBarChartGrid, below the chart in row 0.
            Grid.SetRow(_checkBoxPanel, 1);
            MainBarChartGrid.Children.Add(_checkBoxPanel);
        }

        /// <summary>
        /// Create a single bar item for the Bar Chart
        /// </summary>
        public Rectangle CreateBarChartItem(ActivityDetailItem activityDetail)
        {
            Rectangle _rectangle = null;
            TimeSpan tsDuration;

            // A null result tells BuildBarChart to skip the item.
            if (activityDetail == null) return _rectangle;

            if (activityDetail.Duration != null && activityDetail.Duration.Length > 0)
            {
                try
                {
                    // The duration is read as a TimeSpan string. For example, "01:30" gives 90
                    // total minutes.
                    tsDuration = TimeSpan.Parse(activityDetail.Duration);
                }
                catch (OverflowException)
                {
                    // A value too large for TimeSpan is capped just under a full day.
                    tsDuration = new TimeSpan(23, 59, 59);
                }

                // A zero duration yields no bar.
                if (tsDuration != default(TimeSpan))
                {
                    // Each minute is 0.433 pixels wide, so an hour is 25.98 pixels and a full day
                    // of 1440 minutes is 623.52 pixels.
                    double _width = (tsDuration.TotalMinutes) * 0.433;
                    // Very short activities still get a visible 1-pixel bar. For example, 2
                    // minutes give 0.866, which is raised to 1.
                    if (_width < 1) _width = 1;

                    // ActivityState is parsed ignoring case, and an unknown name throws. The bar's
                    // Tag keeps the raw string, which the checkbox handlers compare in lower case.
                    ActivityStatus _actState = (ActivityStatus)Enum.Parse(typeof(ActivityStatus), activityDetail.ActivityState, true);
                    _rectangle = CreateBar(_width, 30, _actState.ToColor(), activityDetail.ActivityState);
                }
            }

            return _rectangle;
        }

        /// <summary>
        /// Create a Checkbox with tag and tooltip
        /// </summary>
        private Grid CreateCheckBoxItem(string checkBoxTag, string checkBoxToolTip)
        {
            return CreateCheckBoxItem(checkBoxTag, checkBoxToolTip, null, null);
        }

        /// <summary>
        /// Create a Checkbox with Image, tag and tooltip
        /// </summary>
        private Grid CreateCheckBoxItem(string checkBoxTag, string checkBoxToolTip, Image icon, string imageToolTip)
        {
            int columns = 1;
            int columnNumber = 0;

            // An icon adds a second column to the right of the checkbox.
            if (icon != null) columns = 2;

            Grid _grid = GUIHelper.BuildGrid(columns);
            _grid.Margin = new Thickness(0, 0, 0, 0);
            _grid.HorizontalAlignment = HorizontalAlignment.Left;
            _grid.VerticalAlignment = VerticalAlignment.Center;

            CheckBox chkBox = new CheckBox();
            chkBox.HorizontalAlignment = HorizontalAlignment.Left;
            chkBox.VerticalAlignment = VerticalAlignment.Center;
            chkBox.Margin = new Thickness(0, 0, 5, 2);
            // IsChecked is set before the handlers are attached, so building the footer raises no
            // Checked event. Freshly built bars are visible, matching the checked state.
            chkBox.IsChecked = true;
            chkBox.Checked += CheckBox_Checked;
            chkBox.Unchecked += CheckBox_Unchecked;

            if (checkBoxToolTip != null) chkBox.ToolTip = checkBoxToolTip;
            // The tag is stored as the lower-case name that ToString gives the ActivityStatus it
            // names, as the bars' tags are. A null or empty tag leaves Tag unset.
            if (checkBoxTag != null && checkBoxTag != String.Empty) chkBox.Tag = Enum.Parse(typeof(ActivityStatus), checkBoxTag, true).ToString().ToLower();

            _grid.Children.Add(chkBox);
            Grid.SetColumn(chkBox, columnNumber);
            columnNumber++;

            // The icon is only placed when one was passed in.
            if (columns == 2)
            {
                icon.Margin = new Thickness(0, 0, 2, 0);
                icon.Height = 20;
                icon.Width = 20;
                icon.ToolTip = imageToolTip;

                _grid.Children.Add(icon);
                Grid.SetColumn(icon, columnNumber);
                columnNumber++;
            }

            return _grid;
        }

        /// <summary>
        /// Create a single bar with specific dimensions and color
        /// </summary>
        public static Rectangle CreateBar(double width, double height, System.Windows.Media.Color color, string tag)
        {
            Rectangle _rect;

            _rect = new Rectangle();

            _rect.Width = width;
            _rect.Fill = new SolidColorBrush(color);
            _rect.Height = height;
            // An empty or null tag leaves Tag null.
            if (tag != null && tag != String.Empty) _rect.Tag = tag;

            return _rect;
        }

        /// <summary>
        /// Return the LinearGradientBrush BarChartHeaderBrush
        /// </summary>
        /// <returns>BarChartHeaderBrush</returns>
        public LinearGradientBrush GetBarChartHeaderBrush()
        {
            LinearGradientBrush _brush = null;

            // FindResource throws if the key cannot be found. If the resource is not a
            // LinearGradientBrush, null is returned and the header cells get no background.
            if (FindResource("BarChartHeaderBrush") is LinearGradientBrush)
            {
                _brush = FindResource("BarChartHeaderBrush") as LinearGradientBrush;
            }

            return _brush;
        }

        #region Eventhandler

        /// <summary>
        /// The Event for changing the Bar Chart input
        /// </summary>
        private static void OnBarChartContentChanged(DependencyObject sender, DependencyPropertyChangedEventArgs eventArgs)
        {
            BarChart _barChart;

            if (sender is BarChart)
            {
                _barChart = sender as BarChart;

                if (_barChart != null)
                {
                    // A null new value is ignored, so the previous chart stays on screen.
                    if (_barChart.BarChartContent != null && eventArgs.NewValue != null)
                    {
                        // Clearing also removes the footer panel, so the footer is rebuilt as
                        // well. This also resets every checkbox to checked, matching the new
                        // visible bars.
                        _barChart.MainBarChartGrid.Children.Clear();
                        _barChart.BuildBarChart();
                        _barChart.BuildFooter();
                    }
                }
            }
        }

        /// <summary>
        /// The Event for showing single parts from the Bar Chart
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox _checkBox;

            _checkBox = sender as CheckBox;

            if (_checkBox != null && _checkBox.Tag.ToString() != String.Empty)
            {
                // Before any content is shown there is no Canvas, and nothing happens.
                Canvas _canvas = GUIHelper.FindVisualChild<Canvas>(this);

                if (_canvas != null)
                {
                    IEnumerable<Rectangle> _rectangleList = _canvas.GetChildObjects().OfType<Rectangle>();

                    if (_rectangleList != null && _rectangleList.Count() > 0)
                    {
                        foreach (Rectangle _rectangle in _rectangleList)
                        {
                            // Both tags are lowered, since the bar's Tag is the raw ActivityState
                            // text and the checkbox Tag is the enum name in lower case.
                            if (_rectangle.Tag.ToString().ToLower() == _checkBox.Tag.ToString().ToLower())
                            {
                                _rectangle.Visibility = Visibility.Visible;
                                // The tooltip switches to the hide text, named after the bar's own
                                // tag.
                                _checkBox.ToolTip = String.Format(Properties.Resources.InfoBarChartPartHide, _rectangle.Tag.ToString());
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The Event for hiding single parts from the Bar Chart
        /// </summary>
        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            if (sender is CheckBox)
            {
                CheckBox _checkBox = sender as CheckBox;

                if (_checkBox != null && _checkBox.Tag.ToString() != String.Empty)
                {
                    Canvas _canvas = GUIHelper.FindVisualChild<Canvas>(this);

                    if (_canvas != null)
                    {
                        IEnumerable<Rectangle> _rectangleList = _canvas.GetChildObjects().OfType<Rectangle>();

                        if (_rectangleList != null && _rectangleList.Count() > 0)
                        {
                            foreach (Rectangle _rectangle in _rectangleList)
                            {
                                if (_rectangle.Tag.ToString().ToLower() == _checkBox.Tag.ToString().ToLower())
                                {
                                    // Hidden, unlike Collapsed, keeps each bar's space, so the
                                    // remaining bars stay at their positions on the timeline.
                                    _rectangle.Visibility = Visibility.Hidden;
                                    // The tooltip now offers to show this part again.
                                    _checkBox.ToolTip = String.Format(Properties.Resources.InfoBarChartPartShow, _rectangle.Tag.ToString());
                                }
                            }
                        }
                    }
                }
            }
        }

        #endregion
    }
}
