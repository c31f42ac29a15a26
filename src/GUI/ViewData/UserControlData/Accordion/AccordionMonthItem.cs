#region Using Directives

using TachiFoxLib.Models;
using System.Collections.ObjectModel;

#endregion

namespace TachiFox.GUI.ViewData.UserControlData.Accordion

{
	/// <summary>
	/// Accordion
	/// AccordionMonthItem.cs
	/// </summary>
	public class AccordionMonthItem : AccordionBaseItem

	{
        #region Fields

        private ObservableCollection<AccordionDayItem> _days;

        private AccordionDayItem _selectedDay;

        #endregion

        #region Properties

        #region Public Properties

        /// <summary>
        ///     Gets or sets the name of the month.
        /// </summary>
        /// <value>
        ///     The name of the month.
        /// </value>
        public string NameOfMonth { get; set; }

        /// <summary>
        ///     Gets or sets the days.
        /// </summary>
        /// <value>
        ///     The days.
        /// </value>
        public ObservableCollection<AccordionDayItem> Days
        {
            get { return _days; }
            set
            {
                // Assigning the same shared collection again raises no notification even if its
                // contents changed; the collection itself reports those changes.
                if (_days == value) return;
                _days = value;
                OnPropertyChanged("Days");
            }
        }

        /// <summary>
        ///     Gets or sets the selected day.
        /// </summary>
        /// <value>
        ///     The selected day.
        /// </value>
        public AccordionDayItem SelectedDay
        {
            get { return _selectedDay; }
            set
            {
                // Null is ignored, so clearing the selection in the UI leaves the previous day
                // selected.
                if (_selectedDay == value || value == null) return;
                _selectedDay = value;
                OnPropertyChanged("SelectedDay");
            }
        }

        #endregion Public Properties

        #endregion

        #region Constructors and destructor

        /// <summary>
        ///     Initializes a new instance of the <see cref="AccordionMonthItem" /> class.
        /// </summary>
        public AccordionMonthItem()
        {
        }

        #endregion
	}
}
