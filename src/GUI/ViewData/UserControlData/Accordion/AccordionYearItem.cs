#region Using Directives

using System.Collections.ObjectModel;
using TachiFoxLib.Models;

#endregion

namespace TachiFox.GUI.ViewData.UserControlData.Accordion
{
    /// <summary>
    ///     Accordion
    ///     AccordionYearItem.cs
    /// </summary>
    public class AccordionYearItem : AccordionBaseItem
    {
        #region Fields

        /// <summary>
        /// May hold the view data's shared month collection, which is cleared when another year is
        /// selected.
        /// </summary>
        private ObservableCollection<AccordionMonthItem> _months;
        private AccordionMonthItem _selectedMonth;

        #endregion

        #region Properties

        #region Public Properties

        /// <summary>
        ///     Gets or sets the activities.
        /// </summary>
        /// <value>
        ///     The activities.
        /// </value>
        public ActivityCollection Activities { get; set; }


        /// <summary>
        ///     Gets or sets the months.
        /// </summary>
        /// <value>
        ///     The months.
        /// </value>
        public ObservableCollection<AccordionMonthItem> Months
        {
            get { return _months; }
            set
            {
                if (_months == value) return;
                _months = value;
                OnPropertyChanged("Months");
            }
        }

        /// <summary>
        ///     Gets or sets the selected month.
        /// </summary>
        /// <value>
        ///     The selected month.
        /// </value>
        public AccordionMonthItem SelectedMonth
        {
            get { return _selectedMonth; }
            set
            {
                // Null is ignored, and the same month re-selected raises nothing, so its days are
                // not reloaded.
                if (_selectedMonth == value || value == null) return;
                _selectedMonth = value;
                OnPropertyChanged("SelectedMonth");
            }
        }

        #endregion

        #endregion Properties

        #region Constructors and destructor

        /// <summary>
        ///     Initializes a new instance of the <see cref="AccordionYearItem" /> class.
        /// </summary>
        public AccordionYearItem()
        {
        }

        #endregion
    }
}
