#region Using Directives

using System;
using System.Windows.Media.Imaging;
using TachiFoxLib;
using Settings = TachiFox.Properties.Settings;

#endregion

namespace TachiFox.GUI.ViewData.UserControlData.Accordion
{
    /// <summary>
    ///     Accordion
    ///     AccordionDayItem.cs
    /// </summary>
    public class AccordionDayItem : AccordionBaseItem
    {
        #region Fields

        private object _detailViewData;

        private BitmapImage _imgWork;
        private BitmapImage _imgDrive;
        private BitmapImage _imgStandBy;
        private BitmapImage _imgRest;

        #endregion

        #region Properties

        #region Public Properties

        /// <summary>
        ///     Gets or sets the day.
        /// </summary>
        /// <value>
        ///     The day.
        /// </value>
        public DateTime Day { get; set; }

        /// <summary>
        ///     Gets or sets the day of week.
        /// </summary>
        /// <value>
        ///     The day of week.
        /// </value>
        public string DayOfWeek { get; set; }

        /// <summary>
        ///     Gets or sets the duration drive.
        /// </summary>
        /// <value>
        ///     The duration drive.
        /// </value>
        public string DurationDrive { get; set; }

        /// <summary>
        ///     Gets or sets the duration work.
        /// </summary>
        /// <value>
        ///     The duration work.
        /// </value>
        public string DurationWork { get; set; }

        /// <summary>
        ///     Gets or sets the duration stand by.
        /// </summary>
        /// <value>
        ///     The duration stand by.
        /// </value>
        public string DurationStandBy { get; set; }

        /// <summary>
        ///     Gets or sets the duration rest.
        /// </summary>
        /// <value>
        ///     The duration rest.
        /// </value>
        public string DurationRest { get; set; }

        /// <summary>
        /// Gets or sets the detail view data.
        /// </summary>
        /// <value>The detail view data.</value>
        public object DetailViewData
        {
            get { return _detailViewData; }
            set
            {
                // Null is ignored, so once set the detail view can be replaced but never cleared
                // through this property.
                if (_detailViewData == value || value == null) return;
                _detailViewData = value;
                OnPropertyChanged("DetailViewData");
            }
        }

        #endregion Public Properties

        /// <summary>
        /// Gets the image work.
        /// </summary>
        /// <value>The image work.</value>
        public BitmapImage ImageWork
        {
            get
            {
                // Each icon is converted from its resource once per day item on first access and
                // then reused by that item.
                return _imgWork ?? (_imgWork = Properties.Resources.Arbeit.ToBitmapImage());
            }
        }

        /// <summary>
        /// Gets the image drive.
        /// </summary>
        /// <value>The image drive.</value>
        public BitmapImage ImageDrive
        {
            get
            {
                return _imgDrive ?? (_imgDrive = Properties.Resources.Lenken.ToBitmapImage());
            }
        }

        /// <summary>
        /// Gets the image stand by.
        /// </summary>
        /// <value>The image stand by.</value>
        public BitmapImage ImageStandBy
        {
            get
            {
                return _imgStandBy ?? (_imgStandBy = Properties.Resources.Bereitschaft.ToBitmapImage());
            }
        }

        /// <summary>
        /// Gets the image rest.
        /// </summary>
        /// <value>The image rest.</value>
        public BitmapImage ImageRest
        {
            get
            {
                return _imgRest ?? (_imgRest = Properties.Resources.Ruhe.ToBitmapImage());
            }
        }

        #endregion

        #region Constructors and destructor

        /// <summary>
        ///     Initializes a new instance of the <see cref="AccordionDayItem" /> class.
        /// </summary>
        public AccordionDayItem()
        {
        }

        #endregion
    }
}
