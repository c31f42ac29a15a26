// Stand-in for the outside vhDatePicker assembly (no registry serves it): a DatePicker built on
// WPF's own System.Windows.Controls.DatePicker whose drop-down is a vhCalendar.Calendar, so the
// callers can set FooterVisibility, WeekColumnVisibility and Calendar.WeekColumnVisibility.

using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using vhCalendar;

namespace vhDatePicker
{
    public class DatePicker : System.Windows.Controls.DatePicker
    {
        public static readonly DependencyProperty HighlightedDatesProperty = DependencyProperty.Register(
            nameof(HighlightedDates), typeof(ObservableCollection<DateRangeHelper>), typeof(DatePicker),
            new PropertyMetadata(null, (d, e) => ((DatePicker)d)._calendar.HighlightedDates = (ObservableCollection<DateRangeHelper>)e.NewValue));

        private readonly vhCalendar.Calendar _calendar = new vhCalendar.Calendar();
        private Popup _popup;
        private bool _pressedOnDays;

        public DatePicker()
        {
            _calendar.SelectionMode = CalendarSelectionMode.SingleDate;
            Follow(LanguageProperty, LanguageProperty);
            Follow(vhCalendar.Calendar.FirstDayOfWeekProperty, FirstDayOfWeekProperty);
            Follow(vhCalendar.Calendar.IsTodayHighlightedProperty, IsTodayHighlightedProperty);
            Follow(vhCalendar.Calendar.DisplayDateStartProperty, DisplayDateStartProperty);
            Follow(vhCalendar.Calendar.DisplayDateEndProperty, DisplayDateEndProperty);

            // A click on a day, Enter, or the footer's "today" takes the date and closes the drop-down.
            _calendar.AddHandler(PreviewMouseDownEvent, new MouseButtonEventHandler((s, e) => _pressedOnDays = _calendar.DisplayMode == DisplayType.Day), true);
            _calendar.AddHandler(MouseUpEvent, new MouseButtonEventHandler(OnCalendarMouseUp), true);
            _calendar.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(OnCalendarClick));
            _calendar.PreviewKeyDown += OnCalendarKeyDown;
        }

        /// <summary>The calendar shown in the drop-down.</summary>
        public vhCalendar.Calendar Calendar
        {
            get { return _calendar; }
        }

        /// <summary>The "today" button under the drop-down's calendar.</summary>
        public Visibility FooterVisibility
        {
            get { return _calendar.FooterVisibility; }
            set { _calendar.FooterVisibility = value; }
        }

        /// <summary>The week-number column of the drop-down's calendar.</summary>
        public Visibility WeekColumnVisibility
        {
            get { return _calendar.WeekColumnVisibility; }
            set { _calendar.WeekColumnVisibility = value; }
        }

        /// <summary>Days shown bold in the drop-down's calendar.</summary>
        public ObservableCollection<DateRangeHelper> HighlightedDates
        {
            get { return (ObservableCollection<DateRangeHelper>)GetValue(HighlightedDatesProperty); }
            set { SetValue(HighlightedDatesProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            if (_popup != null && _popup.Child == _calendar)
                _popup.Child = null;
            base.OnApplyTemplate();
            _popup = GetTemplateChild("PART_Popup") as Popup;
            if (_popup != null)
                _popup.Child = _calendar;
        }

        protected override void OnCalendarOpened(RoutedEventArgs e)
        {
            // The picker's BlackoutDates belong to WPF's own (hidden) calendar: copy them over.
            _calendar.SelectedDate = null;
            _calendar.BlackoutDates.Clear();
            foreach (CalendarDateRange range in BlackoutDates)
                _calendar.BlackoutDates.Add(new CalendarDateRange(range.Start, range.End));
            _calendar.DisplayMode = DisplayType.Day;
            _calendar.SelectedDate = SelectedDate;
            _calendar.DisplayDate = SelectedDate ?? DisplayDate;
            base.OnCalendarOpened(e);
            Dispatcher.BeginInvoke(new Action(() => _calendar.MoveFocus(new TraversalRequest(FocusNavigationDirection.First))), DispatcherPriority.Input);
        }

        private void Follow(DependencyProperty calendarProperty, DependencyProperty pickerProperty)
        {
            _calendar.SetBinding(calendarProperty, new Binding { Source = this, Path = new PropertyPath(pickerProperty) });
        }

        private void OnCalendarMouseUp(object sender, MouseButtonEventArgs e)
        {
            // The calendar holds the mouse while a day is pressed; let go of it, or the next click
            // elsewhere is lost.
            if (Mouse.Captured is CalendarItem)
                Mouse.Capture(null);
            // Only a press that began on the day grid: a click on a month also ends over a day.
            if (e.ChangedButton != MouseButton.Left || !_pressedOnDays || _calendar.DisplayMode != DisplayType.Day)
                return;
            for (DependencyObject hit = _calendar.InputHitTest(e.GetPosition(_calendar)) as DependencyObject;
                 hit != null && hit != _calendar;
                 hit = hit is Visual ? VisualTreeHelper.GetParent(hit) : LogicalTreeHelper.GetParent(hit))
            {
                if (hit is CalendarDayButton)
                {
                    Commit();
                    return;
                }
            }
        }

        private void OnCalendarClick(object sender, RoutedEventArgs e)
        {
            // Buttons inside the CalendarItem page or zoom the grid; the one outside it is the footer.
            for (DependencyObject d = e.OriginalSource as DependencyObject; d != null && d != _calendar; d = VisualTreeHelper.GetParent(d))
            {
                if (d is CalendarItem)
                    return;
            }
            Commit();
        }

        private void OnCalendarKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter && _calendar.DisplayMode == DisplayType.Day)
            {
                Commit();
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                IsDropDownOpen = false;
                e.Handled = true;
            }
        }

        private void Commit()
        {
            SelectedDate = _calendar.SelectedDate;
            IsDropDownOpen = false;
        }
    }
}
