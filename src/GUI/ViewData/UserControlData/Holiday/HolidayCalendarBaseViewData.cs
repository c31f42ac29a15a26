/*
 * Wraps a HolidaySchemeFlat record as a bindable, validating view model for one holiday calendar
 * scheme, nested inside an abstract workspace view data base. Most scalar properties read and
 * write straight through to the flat record, while Description, City, Region and the country and
 * region selections also raise change notifications. The country and region choice lists are built
 * lazily from semicolon-separated resource strings, with IDs numbered from 1. The year list stays
 * null until SetDefaultYears fills it once, so SelectedYears, Years lookups and the year strings
 * depend on that call coming first. Validation runs through the indexer and GetValidationError
 * over a fixed set of four property names, and IsValid holds only when all of them pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TachiFox.GUI.ViewData;
using TachiFoxLib.Models;
using TachiFoxLib.Models.Content;
using TachiFoxLib.Models.Content.HolidayModel;

namespace TachiFox.GUI.ViewData.UserControlData.Holiday
{
    /// <summary>
    /// Adds no members of its own beyond hosting the nested scheme type, and the protected
    /// constructor lets only derived classes create it.
    /// </summary>
    abstract class HolidayCalendarBaseViewData : WorkspaceViewData
    {
        protected HolidayCalendarBaseViewData()
        {
        }

        /// <summary>
        /// Bindable scheme whose data lives in _holidaySchemeFlat, with selection lists and year
        /// handling layered on top for the UI.
        /// </summary>
        internal class HolidayCalendarScheme : BaseModelData
        {
            /// <summary>
            /// Split once per instance, and each entry becomes one CountryList item in the same
            /// order.
            /// </summary>
            private string[] _countries = Properties.Resources.CountryList.Split(';');
            /// <summary>
            /// Region names come from a single resource string, so every scheme offers the same
            /// region list whatever country is selected.
            /// </summary>
            private string[] _regions = Properties.Resx.TFPro.TFProUIStrings.Regions_CH.Split(';');


            public HolidayCalendarScheme()
            {
                // Reading CountryList here builds the country list, and its first entry becomes
                // the initial selection. The backing field is set directly rather than through
                // SelectedCountry, because that setter writes to _holidaySchemeFlat, which is only
                // created on the next line.
                _selectedCountry = this.CountryList[0];

                 _holidaySchemeFlat = new HolidaySchemeFlat();
            }

            public HolidayCalendarScheme(bool doSetCurrentYear)
            {
                // Same initialization as the parameterless constructor, including the
                // field-before-record order.
                _selectedCountry = this.CountryList[0];

                _holidaySchemeFlat = new HolidaySchemeFlat(); ;
            }

            #region fields
            private SelectionItem<int, string> _selectedRegion;

            private SelectionItem<int, string> _selectedCountry;
        
            /// <summary>
            /// Stays null until SetDefaultYears runs, and is never replaced after that.
            /// </summary>
            private HolidayYearList _years;

            /// <summary>
            /// Filled lazily from the active entries of _years on the first read of SelectedYears,
            /// and then kept as a cache.
            /// </summary>
            private HolidayYearList _selectedYears;
            /// <summary>
            /// Baseline year selection that CountDiffSelectedAndOrginYears compares against
            /// SelectedYears.
            /// </summary>
            private HolidayYearList _selectedYearsOrgin;

            private List<SelectionItem<int, string>> _countryList = new List<SelectionItem<int, string>>();

            private List<SelectionItem<int, string>> _regionList = new List<SelectionItem<int, string>>();

            private string _selectedCountryString = string.Empty;

            private bool _isDescriptionExist = false;
            /// <summary>
            /// Starts at 1, the ID the first RegionList entry receives. It is stored separately
            /// from SelectedRegion and is not kept in step with it.
            /// </summary>
            private int _regionID = 1;
          

            #endregion fields

            #region properties

            /// <summary>
            /// Record that most properties below read and write directly, so it must exist before
            /// any of them is used.
            /// </summary>
            private HolidaySchemeFlat _holidaySchemeFlat;

            public long ID
            {
                get { return _holidaySchemeFlat.ID; }
                set { _holidaySchemeFlat.ID = value; }
            }

            public Guid? ID_GUID
            {
                get { return _holidaySchemeFlat.ID_GUID; }
                set { _holidaySchemeFlat.ID_GUID = value; }
            }

            public string Description
            {
                get { return _holidaySchemeFlat.Description; ; }

                set
                {
                    // Only a changed value is written, so re-binding the same text raises no
                    // notification.
                    if (_holidaySchemeFlat.Description != value)
                    {
                        _holidaySchemeFlat.Description = value;

                        OnPropertyChanged("Description");
                    }
                }
            }

            /// <summary>
            /// Set by callers to flag that the description is already taken, and read by
            /// ValidateDescription. Changing it raises no notification, so the error shows only
            /// when Description is validated again.
            /// </summary>
            public bool IsDescriptionExist
            {
                get { return _isDescriptionExist; }

                set
                {
                    if (_isDescriptionExist != value)
                    {
                        _isDescriptionExist = value;
                    }
                }
            }

            public SelectionItem<int, string> SelectedCountry
            {
                get
                {
                    return _selectedCountry;
                }

                set


                {
                    // Only a changed value updates the record and raises the notification.
                    if (_selectedCountry != value)
                    {
                        _selectedCountry = value;
                        // Clearing the selection leaves the previous CountryName in the record.
                        if (_selectedCountry != null)
                        {
                            _holidaySchemeFlat.CountryName = _selectedCountry.Title;
                        }
                        // Reading RegionList builds the region list if it is still empty. The
                        // returned value itself is not used.
                        var regions = RegionList;

                        OnPropertyChanged("SelectedCountry");
                    }
                }
            }

            public string SelectedCountryString
            {
                get
                {
                    // Expects a selected country, because a null selection makes the Title access
                    // throw.
                    return _selectedCountry.Title;
                }
            }

            public string Region
            {

                get { return _holidaySchemeFlat.RegionName; }
                set
                {
                    // Raises Region on every set, even for an unchanged value. SelectedRegion
                    // writes the same RegionName field without raising Region.
                    _holidaySchemeFlat.RegionName = value;
                    OnPropertyChanged("Region");
                }
            }

            public string City
            {
                // City is stored in the record's ComunityName field.
                get { return _holidaySchemeFlat.ComunityName; }

                set
                {
                    if (_holidaySchemeFlat.ComunityName != value)
                    {
                        _holidaySchemeFlat.ComunityName = value;
                        OnPropertyChanged("City");
                    }
                }
            }

            public List<SelectionItem<int, string>> RegionList
            {
                get
                {
                    // Built from _regions on first use, with IDs starting at 1. For example, three
                    // region names get IDs 1, 2 and 3.
                    if (_regionList == null || _regionList.Count == 0)
                    { 
                        SelectionItem<int, string> item;

                        for (int i = 0; i < _regions.Length; i++)
                        {
                            item = new SelectionItem<int, string>() { ID = i + 1, Title = _regions[i] };
                            _regionList.Add(item);
                        }
                    }

                    return _regionList;
                }
                set
                {
                    // An empty list assigned here is rebuilt from the resource on the next read,
                    // because the getter treats an empty list as not yet built.
                    if (_regionList == value)
                        return;

                    _regionList = value;
                    OnPropertyChanged("RegionList");
                }
            }

            public SelectionItem<int, string> SelectedRegion
            {
                get
                {
                    return _selectedRegion;
                }

                set
                {
                    if (_selectedRegion != value)
                    {
                        _selectedRegion = value;
                        // A cleared selection clears the region name.
                        _holidaySchemeFlat.RegionName  = _selectedRegion?.Title;
                        OnPropertyChanged("SelectedRegion");
                    }
                }
            }

            public int RegionID
            {
                get
                {
                    return _regionID;
                }

                set
                {

                    // Only stores the value and notifies. It does not change SelectedRegion or the
                    // record.
                    if (_regionID == value)
                        return;

                    _regionID = value;
                    OnPropertyChanged("RegionID");
                }
            }

            public List<SelectionItem<int, string>> CountryList
            {
                get
                {
                    // Built once from _countries with 1-based IDs. For example, a resource holding
                    // two names gives the items {1, first} and {2, second}. There is no setter, so
                    // the list keeps that content.
                    if (_countryList == null || _countryList.Count == 0)
                    {
                        SelectionItem<int, string> item;

                        for (int i = 0; i < _countries.Length; i++)
                        {
                            item = new SelectionItem<int, string>() { ID = i + 1, Title = _countries[i] };

                            // Whether Contains skips a repeated entry depends on how SelectionItem
                            // compares items.
                            if (!_countryList.Contains(item))
                            {
                                _countryList.Add(item);
                            }
                        }

                     

                    }

                    return _countryList;
                }
            }

            public string Version
            {

                get { return _holidaySchemeFlat.Version; }
                set { _holidaySchemeFlat.Version = value; }
            }

            public string CountryCode
            {

                get { return _holidaySchemeFlat.CountryCode; }
                set { _holidaySchemeFlat.CountryCode = value; }
            }

            public string RegionCode
            {

                get { return _holidaySchemeFlat.RegionCode; }
                set { _holidaySchemeFlat.RegionCode = value; }
            }

            public string ComunityCode
            {

                get { return _holidaySchemeFlat.ComunityCode; }
                set { _holidaySchemeFlat.ComunityCode = value; }
            }

            public string Source
            {

                get { return _holidaySchemeFlat.Source; }
                set { _holidaySchemeFlat.Source = value; }
            }

            public DateTime CreateDate
            {

                get { return _holidaySchemeFlat.CreateDate; }
                set { _holidaySchemeFlat.CreateDate = value; }
            }

            public DateTime ChangeDate
            {

                get { return _holidaySchemeFlat.ChangeDate; }
                set { _holidaySchemeFlat.ChangeDate = value; }
            }

            public string Change
            {

                get { return _holidaySchemeFlat.Change; }
                set { _holidaySchemeFlat.Change = value; }
            }

            public string Comment
            {

                get { return _holidaySchemeFlat.Comment; }
                set { _holidaySchemeFlat.Comment = value; }
            }

            #region Years

            public HolidayYearList Years
            {
                get
                {
                    // Null until SetDefaultYears has run.
                    return _years;
                }
            }

            public HolidayYearList SelectedYears
            {
                get
                {
                    // Requires SetDefaultYears to have filled _years first. Otherwise the Where
                    // call gets a null source and throws. The result is cached, so later IsActive
                    // changes on Years are not reflected. For example, if 2023 to 2025 were loaded
                    // in 2024, it holds only 2024.
                    if (_selectedYears == null)
                    {
                        _selectedYears = new HolidayYearList() ;
                        IEnumerable<HolidayYear> selectedYears = _years.Where(y => y.IsActive == true);
                        foreach (HolidayYear year in selectedYears)
                        {
                            _selectedYears.Add(year);
                        }
                    }
                    return _selectedYears;
                }
                set
                {
                    if (_selectedYears != value)
                    {
                        _selectedYears = value;
                        OnPropertyChanged("SelectedYears");
                    }
                }
            }

            public string SelectedYearsString
            {
                get
                {
                    var selectedYears = string.Empty;

                    // Reads the field, not the property, so SelectedYears must have been read or
                    // assigned before. The list is walked backwards. For example, [2023, 2024]
                    // builds "2024, 2023, ", and the two TrimEnd calls reduce that to "2024,
                    // 2023".
                    List<HolidayYear> distinctList = _selectedYears.Distinct().ToList();

                    for (int i = distinctList.Count - 1; i >= 0; i--)
                    {
                        selectedYears += distinctList[i].Year + ", ";
                    }
                    return selectedYears.ToString().TrimEnd().TrimEnd(',');
                }
            }

            public HolidayYearList SelectedYearsOrgin
            {
                get
                {
                    // An empty list is created only once _years exists, so this returns null until
                    // SetDefaultYears has run.
                    if (_selectedYearsOrgin == null)
                    {
                        if (_years != null)
                         _selectedYearsOrgin = new HolidayYearList();
                    }
                    return _selectedYearsOrgin;
                }
                set
                {
                    if (_selectedYearsOrgin != value)
                    {
                        _selectedYearsOrgin = value;
                    }
                }
            }




            #endregion Years

            #endregion properties

            #region methods

            /// <summary>
            /// Counts years present in the baseline but missing from the current selection, so
            /// newly added years are not counted. For example, a baseline of {2023, 2024} and a
            /// selection of {2024, 2025} returns 1. The result is 0 when either list is null.
            /// </summary>
            public int CountDiffSelectedAndOrginYears()
            {
                int count = 0;

                if (SelectedYears != null && SelectedYearsOrgin != null)
                {
                    foreach (var year in SelectedYearsOrgin)
                    {
                        if (!SelectedYears.Contains(year))
                        {
                            count++;
                        }
                    }
                }
                return count;
            }

            public SelectionItem<int, string> GetCountryItemByName(string name)
            {
                SelectionItem<int, string> item = null;

                if (!string.IsNullOrEmpty(name))
                {
                    // Both sides are trimmed and compared ignoring case under the current culture.
                    // A null or empty name returns null without searching.
                    item = CountryList.FirstOrDefault(c => String.Equals(c.Title.Trim(), name.Trim(), StringComparison.CurrentCultureIgnoreCase));
                }

                return item;
            }

            public SelectionItem<int, string> GetRegionItemByName(string name)
            {
                SelectionItem<int, string> result = null;

                if (!string.IsNullOrEmpty(name))
                {
                    // Matches on trimmed, lower-cased titles. A null or empty name, or no match,
                    // gives null.
                    result = RegionList.Where(r => r.Title.Trim().ToLower() == name.Trim().ToLower()).FirstOrDefault();
                }

                return result;
            }

            public HolidayYear GetYearItemByYear(int year)
            {
                // Compares the year numbers through their string forms. It returns null when the
                // year is not loaded, and it needs Years to be set.
                return Years.FirstOrDefault(y => y.Year.ToString() == year.ToString());
            }

            public void SetDefaultYears(List<HolidayYear> years, bool doSetCurrentYear = true)
            {
                // Only the first call with a non-null list has any effect. Later calls return
                // here, so Years and the SelectedYears cache keep their first content.
                if (years == null)
                    return;

                if (_years != null)
                    return;

                _years = new HolidayYearList();

                int currentYear = DateTime.Now.Year;

                HolidayYear year = null;

                foreach (HolidayYear tempYear in years)
                {
                    // Each entry passes through Clone, and the IsActive flags below are set on the
                    // returned objects.
                    year = tempYear.Clone() as HolidayYear;

                    // Every year starts inactive, and only the current calendar year is activated
                    // when doSetCurrentYear is true. For example, called in 2024 with 2023 to
                    // 2025, only 2024 ends up active.
                    year.IsActive = false;

                    if (doSetCurrentYear && year.Year == currentYear)
                    {
                        year.IsActive = true;
                    }

                    _years.Add(year);
                }
            }

            public bool IsValid
            {
                get
                {
                    // Checks the properties in ValidatedProperties order and stops at the first
                    // failure. Each check also overwrites ErrorMessage, so afterwards it holds the
                    // first failing message, or null when every check passed.
                    foreach (var property in ValidatedProperties)
                    {
                        if (GetValidationError(property) != null)
                            return false;
                    }
                    return true;
                }
            }

            public override string GetValidationError(string propertyName)
            {
                // Names outside ValidatedProperties return null without touching ErrorMessage.
                if (Array.IndexOf(ValidatedProperties, propertyName) < 0)
                    return null;

                string result = null;

                switch (propertyName)
                {
                    case "Description":
                        result = ValidateDescription(Description);
                        break;
                    case "Region":
                        // Region is required only when the selected country's ID is above 1, that
                        // is, for any country except the first list entry.
                        if(SelectedCountry != null && SelectedCountry.ID > 1)
                         result = ValidateString(Region);
                        break;
                    case "City":
                        result = ValidateString(City);
                        break;
                    case "SelectedYears":
                        // An empty or null selection reuses the missing-value message.
                        result = SelectedYears != null && SelectedYears.Any() ? null : Properties.Resx.TFPro.TFProUIStrings.MsgValidationStringIsMissing;
                        break;
                    default:
                        // Every name in ValidatedProperties has a case above, so the guard at the
                        // top keeps this branch from being reached.
                        System.Diagnostics.Debug.Fail("Unerwartete HolidayCalendarScheme-Eigenschaft soll validiert werden: " + propertyName);
                        break;
                }

                // Each validated call leaves its result, including null, in ErrorMessage.
                base.ErrorMessage = result;
                return result;
            }

            private string ValidateDescription(string value)
            {
                var errorMsg = ValidateString(value);

                // The duplicate check runs only once the text is present, so a missing value
                // reports the missing message instead.
                if (string.IsNullOrEmpty(errorMsg) && IsDescriptionExist)
                {
                    errorMsg = Properties.Resx.TFPro.TFProUIStrings.MsgValidationDescriptionAlreadyExist;
                }
                return errorMsg;
            }

            private string ValidateString(string value)
            {
                if (TachiFoxLib.Models.Base.IsStringMissing(value))
                    return Properties.Resx.TFPro.TFProUIStrings.MsgValidationStringIsMissing;

                return null;
            }

            public override string this[string propertyName]
            {
                // The property-name indexer used for binding validation delegates to
                // GetValidationError, so reading it also updates ErrorMessage.
                get { return GetValidationError(propertyName); }
            }

            /// <summary>
            /// The order here sets the order in which IsValid checks the properties, and so which
            /// error ErrorMessage ends up holding.
            /// </summary>
            static readonly string[] ValidatedProperties = new string[]       
        {           
            "Description",
            "City",
            "SelectedYears",
             "Region",
        };

            #endregion methods


        }
    }
}
