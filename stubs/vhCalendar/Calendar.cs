// Stand-in for the outside vhCalendar assembly (no registry serves it): a Calendar built on WPF's
// own System.Windows.Controls.Calendar, with the members the callers set: DisplayMode (DisplayType),
// IsSelectOnly, FooterVisibility, WeekColumnVisibility and HighlightedDates.

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;

namespace vhCalendar
{
    /// <summary>What the calendar grid shows, named by the unit the user picks in it.</summary>
    public enum DisplayType
    {
        /// <summary>The days of one month.</summary>
        Day,
        /// <summary>The months of one year.</summary>
        Month,
        /// <summary>The years of one decade.</summary>
        Year
    }

    public class Calendar : System.Windows.Controls.Calendar
    {
        public static readonly DependencyProperty FooterVisibilityProperty = DependencyProperty.Register(
            nameof(FooterVisibility), typeof(Visibility), typeof(Calendar),
            new PropertyMetadata(Visibility.Collapsed, (d, e) => ((Calendar)d).UpdateFooter()));

        public static readonly DependencyProperty WeekColumnVisibilityProperty = DependencyProperty.Register(
            nameof(WeekColumnVisibility), typeof(Visibility), typeof(Calendar),
            new PropertyMetadata(Visibility.Collapsed, (d, e) => ((Calendar)d).UpdateWeekColumn()));

        public static readonly DependencyProperty IsSelectOnlyProperty = DependencyProperty.Register(
            nameof(IsSelectOnly), typeof(bool), typeof(Calendar), new PropertyMetadata(false));

        public static readonly DependencyProperty HighlightedDatesProperty = DependencyProperty.Register(
            nameof(HighlightedDates), typeof(ObservableCollection<DateRangeHelper>), typeof(Calendar),
            new PropertyMetadata(null, OnHighlightedDatesChanged));

        // Bumped on every change of the highlighted set, so the day buttons' bindings re-evaluate.
        private static readonly DependencyProperty HighlightVersionProperty = DependencyProperty.Register(
            "HighlightVersion", typeof(int), typeof(Calendar), new PropertyMetadata(0));

        private DisplayType _pickType = DisplayType.Day;
        private Button _footer;
        private Grid _monthView;
        private List<TextBlock> _weekCells;

        public Calendar()
        {
            CalendarDayButtonStyle = HighlightStyle(typeof(CalendarDayButton), "day");
            CalendarButtonStyle = HighlightStyle(typeof(CalendarButton), null);
            Loaded += (s, e) =>
            {
                UpdateFooter();
                UpdateWeekColumn();
            };
        }

        /// <summary>
        /// The grid shown: Day (days of a month), Month (months of a year) or Year (years of a
        /// decade). Setting it also sets the unit IsSelectOnly picks.
        /// </summary>
        public new DisplayType DisplayMode
        {
            get { return ToDisplayType(base.DisplayMode); }
            set
            {
                _pickType = value;
                base.DisplayMode = ToCalendarMode(value);
            }
        }

        /// <summary>
        /// When true, clicking a month (in Month display) or a year (in Year display) selects its
        /// first day instead of opening the finer grid.
        /// </summary>
        public bool IsSelectOnly
        {
            get { return (bool)GetValue(IsSelectOnlyProperty); }
            set { SetValue(IsSelectOnlyProperty, value); }
        }

        /// <summary>A "today" button under the grid that goes to and selects today.</summary>
        public Visibility FooterVisibility
        {
            get { return (Visibility)GetValue(FooterVisibilityProperty); }
            set { SetValue(FooterVisibilityProperty, value); }
        }

        /// <summary>A column of week numbers left of the days.</summary>
        public Visibility WeekColumnVisibility
        {
            get { return (Visibility)GetValue(WeekColumnVisibilityProperty); }
            set { SetValue(WeekColumnVisibilityProperty, value); }
        }

        /// <summary>Days shown bold; months and years that hold one of them are shown bold too.</summary>
        public ObservableCollection<DateRangeHelper> HighlightedDates
        {
            get { return (ObservableCollection<DateRangeHelper>)GetValue(HighlightedDatesProperty); }
            set { SetValue(HighlightedDatesProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The footer goes below the month grid, into the template's root panel.
            if (_footer == null)
            {
                _footer = new Button { Margin = new Thickness(2), HorizontalAlignment = HorizontalAlignment.Center };
                _footer.Click += (s, e) => GoToToday();
            }
            (_footer.Parent as Panel)?.Children.Remove(_footer);
            if (GetTemplateChild("PART_Root") is Panel root)
            {
                if (root is Grid grid)
                {
                    if (grid.RowDefinitions.Count == 0)
                        grid.RowDefinitions.Add(new RowDefinition());
                    grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    Grid.SetRow(_footer, grid.RowDefinitions.Count - 1);
                }
                root.Children.Add(_footer);
            }
            UpdateFooter();

            // The day grid is filled when the CalendarItem gets its template, so apply it now.
            _monthView = null;
            _weekCells = null;
            if (GetTemplateChild("PART_CalendarItem") is CalendarItem item)
            {
                item.ApplyTemplate();
                _monthView = item.Template?.FindName("PART_MonthView", item) as Grid;
            }
            UpdateWeekColumn();
        }

        protected override void OnDisplayModeChanged(CalendarModeChangedEventArgs e)
        {
            base.OnDisplayModeChanged(e);

            // A click on a month or year opens the finer grid; in select-only mode that click is a
            // pick instead: go back and select the first day of what was clicked.
            CalendarMode pickMode = ToCalendarMode(_pickType);
            if (IsSelectOnly && e.OldMode == pickMode && e.NewMode < pickMode)
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    DateTime picked = FirstDay(DisplayDate, pickMode);
                    SetCurrentValue(DisplayModeProperty, pickMode);
                    TrySelect(picked);
                    DisplayDate = picked;
                }));
            }
        }

        private void GoToToday()
        {
            DateTime today = DateTime.Today;
            DisplayDate = today;
            TrySelect(IsSelectOnly ? FirstDay(today, base.DisplayMode) : today);
        }

        private void TrySelect(DateTime date)
        {
            if (SelectionMode == CalendarSelectionMode.None
                || (DisplayDateStart.HasValue && date < DisplayDateStart.Value.Date)
                || (DisplayDateEnd.HasValue && date > DisplayDateEnd.Value)
                || BlackoutDates.Contains(date))
                return;
            SelectedDate = date;
        }

        private void UpdateFooter()
        {
            if (_footer == null)
                return;
            CultureInfo culture = Language.GetEquivalentCulture();
            string today;
            switch (culture.TwoLetterISOLanguageName)
            {
                case "de": today = "Heute"; break;
                case "fr": today = "Aujourd'hui"; break;
                default: today = "Today"; break;
            }
            _footer.Content = today + ": " + DateTime.Today.ToString("d", culture);
            _footer.Visibility = FooterVisibility;
        }

        /// <summary>
        /// Adds, once per template, a first column to the day grid with each row's week number,
        /// bound to the dates of that row's day buttons, then shows or hides it.
        /// </summary>
        private void UpdateWeekColumn()
        {
            if (_monthView == null)
                return;
            if (_weekCells == null)
            {
                if (WeekColumnVisibility != Visibility.Visible)
                    return;
                List<CalendarDayButton> days = _monthView.Children.OfType<CalendarDayButton>().ToList();
                if (days.Count == 0)
                    return;
                _weekCells = new List<TextBlock>();
                if (_monthView.ColumnDefinitions.Count == 0)
                    return;
                foreach (UIElement child in _monthView.Children)
                    Grid.SetColumn(child, Grid.GetColumn(child) + 1);
                _monthView.ColumnDefinitions.Insert(0, new ColumnDefinition { Width = GridLength.Auto });
                foreach (IGrouping<int, CalendarDayButton> row in days.GroupBy(Grid.GetRow))
                {
                    var week = new MultiBinding { Converter = WeekNumberConverter.Instance };
                    week.Bindings.Add(new Binding { Source = this, Path = new PropertyPath(FirstDayOfWeekProperty) });
                    foreach (CalendarDayButton day in row.OrderBy(Grid.GetColumn))
                        week.Bindings.Add(new Binding("DataContext") { Source = day });
                    var cell = new TextBlock
                    {
                        Foreground = Brushes.Gray,
                        Margin = new Thickness(0, 0, 4, 0),
                        HorizontalAlignment = HorizontalAlignment.Right,
                        VerticalAlignment = VerticalAlignment.Center
                    };
                    cell.SetBinding(TextBlock.TextProperty, week);
                    Grid.SetRow(cell, row.Key);
                    _monthView.Children.Add(cell);
                    _weekCells.Add(cell);
                }
            }
            foreach (TextBlock cell in _weekCells)
                cell.Visibility = WeekColumnVisibility;
        }

        private static void OnHighlightedDatesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var calendar = (Calendar)d;
            if (e.OldValue is INotifyCollectionChanged oldDates)
                oldDates.CollectionChanged -= calendar.OnHighlightsChanged;
            if (e.NewValue is INotifyCollectionChanged newDates)
                newDates.CollectionChanged += calendar.OnHighlightsChanged;
            calendar.OnHighlightsChanged(null, null);
        }

        private void OnHighlightsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            SetValue(HighlightVersionProperty, (int)GetValue(HighlightVersionProperty) + 1);
        }

        /// <summary>True when a highlighted range touches the day, month or year (by unit) of date.</summary>
        internal bool IsHighlighted(DateTime date, CalendarMode unit)
        {
            ObservableCollection<DateRangeHelper> dates = HighlightedDates;
            if (dates == null)
                return false;
            switch (unit)
            {
                case CalendarMode.Month:
                    return dates.Any(r => r != null && r.Start.Date <= date.Date && r.End.Date >= date.Date);
                case CalendarMode.Year:
                    int month = date.Year * 12 + date.Month;
                    return dates.Any(r => r != null && r.Start.Year * 12 + r.Start.Month <= month && r.End.Year * 12 + r.End.Month >= month);
                default:
                    return dates.Any(r => r != null && r.Start.Year <= date.Year && r.End.Year >= date.Year);
            }
        }

        /// <summary>Style for the day (or month/year) buttons: bold when highlighted.</summary>
        private static Style HighlightStyle(Type buttonType, string unit)
        {
            var owner = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(Calendar), 1);
            var bold = new MultiBinding { Converter = HighlightConverter.Instance, ConverterParameter = unit };
            bold.Bindings.Add(new Binding("DataContext") { RelativeSource = RelativeSource.Self });
            bold.Bindings.Add(new Binding { RelativeSource = owner });
            bold.Bindings.Add(new Binding { RelativeSource = owner, Path = new PropertyPath(DisplayModeProperty) });
            bold.Bindings.Add(new Binding { RelativeSource = owner, Path = new PropertyPath(HighlightVersionProperty) });
            var style = new Style(buttonType);
            style.Setters.Add(new Setter(FontWeightProperty, bold));
            return style;
        }

        private static DisplayType ToDisplayType(CalendarMode mode)
        {
            return mode == CalendarMode.Decade ? DisplayType.Year : mode == CalendarMode.Year ? DisplayType.Month : DisplayType.Day;
        }

        private static CalendarMode ToCalendarMode(DisplayType type)
        {
            return type == DisplayType.Year ? CalendarMode.Decade : type == DisplayType.Month ? CalendarMode.Year : CalendarMode.Month;
        }

        private static DateTime FirstDay(DateTime date, CalendarMode unit)
        {
            return unit == CalendarMode.Decade ? new DateTime(date.Year, 1, 1)
                : unit == CalendarMode.Year ? new DateTime(date.Year, date.Month, 1)
                : date.Date;
        }

        /// <summary>values: the date on the button, the Calendar, its mode, the highlight version.</summary>
        private sealed class HighlightConverter : IMultiValueConverter
        {
            public static readonly HighlightConverter Instance = new HighlightConverter();

            public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                if (values[0] is DateTime date && values[1] is Calendar calendar && values[2] is CalendarMode mode)
                {
                    CalendarMode unit = parameter != null ? CalendarMode.Month : mode;
                    if (calendar.IsHighlighted(date, unit))
                        return FontWeights.Bold;
                }
                return FontWeights.Normal;
            }

            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// values: the first day of the week, then the dates of one grid row. The row's week number
        /// is that of its last date, which numbers a week spanning New Year right under every
        /// CalendarWeekRule.
        /// </summary>
        private sealed class WeekNumberConverter : IMultiValueConverter
        {
            public static readonly WeekNumberConverter Instance = new WeekNumberConverter();

            public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                DateTime? last = values.Skip(1).OfType<DateTime>().Select(d => (DateTime?)d).LastOrDefault();
                if (last == null || !(values[0] is DayOfWeek firstDay))
                    return string.Empty;
                int week = culture.Calendar.GetWeekOfYear(last.Value, culture.DateTimeFormat.CalendarWeekRule, firstDay);
                return week.ToString(culture);
            }

            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }
    }
}
