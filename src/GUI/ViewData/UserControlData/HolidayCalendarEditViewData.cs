/*
 * Backs the edit view for one holiday calendar scheme. Assigning the scheme as
 * UserControlDataContext does three things: it works out whether deletion is allowed, it works out
 * whether the country is Switzerland, and it subscribes to the scheme's property changes. Each
 * later change marks the view as changed, which saving requires. Save turns the edited scheme into
 * a HolidayScheme → HolidayCountry → HolidayRegion → HolidayComunity tree and either inserts it or
 * updates it after confirmation. After an update it resyncs the holiday days of every user on the
 * scheme. Delete asks for confirmation, removes the scheme by ID and closes the view.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

using WPFControls;

using TachiFoxLib;
using TachiFoxLib.Models;
using TachiFoxLib.Models.Content.HolidayModel;
using TachiFoxLib.Models.Content.SpecialDayModel;
using TachiFox.GUI.ViewData.UserControlData.Holiday;
using Resx = TachiFox.Properties.Resx.TFPro;
using HolidayCalendarScheme = TachiFox.GUI.ViewData.UserControlData.Holiday.HolidayCalendarBaseViewData.HolidayCalendarScheme;

namespace TachiFox.GUI.ViewData.UserControlData
{
	internal class HolidayCalendarEditViewData: BaseManageViewData
	{
		#region Privates

		/// <summary>
		/// Set to true by any property change on the edited scheme and never reset here, so an
		/// untouched form cannot be saved.
		/// </summary>
		private bool HasChanged { get; set; }

		#endregion Privates

		#region Properties

		/// <summary>
		/// Copied onto the HolidayScheme built in SaveScheme.
		/// </summary>
		public Base.Language ProgramLanguage { get; set; } = Base.Language.German;

		public override object UserControlDataContext
		{
			get
			{
				return this._userControlDataContext;
			}
			set
			{
				if(this._userControlDataContext != value)
				{
					// The value must be a non-null HolidayCalendarScheme with a SelectedCountry,
					// because both lines dereference it after an `as` cast.
					User user = User.GetUserByHolidaySchemeId((value as HolidayCalendarScheme).ID);
					// Deletion is allowed only when no valid user refers to this scheme; this is
					// evaluated once, when the context is assigned.
					this.IsNotUsed= (user == null || !user.IsValid);
					// Country ID 1 is the one SaveScheme maps to "CH"; any higher ID sets IsNotCH.
					this.IsNotCH = (value as HolidayCalendarScheme).SelectedCountry.ID > 1;

					// The subscription happens only when a different object is assigned; the
					// handler forwards to OnSchemeItemPropertyChanged.
					this._userControlDataContext = value;
					(value as HolidayCalendarScheme).PropertyChanged += HolidayCalendarEditViewData_PropertyChanged;
				}
			}
		}

		#endregion Properties

		#region Methodes

		private void HolidayCalendarEditViewData_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			this.OnSchemeItemPropertyChanged(sender, e);
		}

		internal static HolidayCalendarEditViewData Create(string displayName, object userControlDataContext)
		{
			// The object initializer runs the UserControlDataContext setter, so the user lookup
			// and the subscription happen during Create.
			return new HolidayCalendarEditViewData { DisplayName = displayName, UserControlDataContext = userControlDataContext };
		}

		private RelayCommand _deleteCommand;
		public ICommand DeleteCommand
		{
			get
			{
				if(_deleteCommand == null)
				{
					// CanExecute depends only on IsNotUsed, which is fixed when the context is
					// set.
					_deleteCommand = new RelayCommand(
						(param) => this.DeleteItem(),
						(param) => this.CanDelete()
					);
				}

				return _deleteCommand;
			}
		}

		public bool CanDelete()
		{
			return this.IsNotUsed;
		}

		private bool _isNotUsed;
		public bool IsNotUsed
		{
			get
			{
				return this._isNotUsed;
			}
			set
			{
				if(this._isNotUsed != value)
				{
					this._isNotUsed = value;
				}
			}
		}

		private bool _isDeletable;
		public bool IsDeletable
		{
			get
			{
				return this._isDeletable;
			}
			set
			{
				if(this._isDeletable != value)
				{
					this._isDeletable = value;
				}
			}
		}

		private bool _isNotCH;
		public bool IsNotCH
		{
			get
			{
				return this._isNotCH;
			}
			set
			{
				this._isNotCH = value;
				// Raises the notification on every assignment, even when the value is unchanged.
				base.OnPropertyChanged("IsNotCH");
			}
		}

		private void DeleteItem()
		{
			WPFMessageBoxResult result = WPFMessageBox.Show(String.Format(Properties.Resources.Window_Title_Program, Properties.Resources.Delete), Resx.TFProUIStrings.HolidayCalendarMenuDeleteSchemeQuestion, WPFMessageBoxButtons.YesNo, WPFMessageBoxImage.Question);
			// Only Yes deletes and closes; No leaves the view open with nothing changed.
			if(result == WPFMessageBoxResult.Yes)
			{
				this.DeleteScheme();
				this.OnRequestClose();
			}
		}

		public override void Cancel()
		{
			this.OnRequestClose();
		}

		public override bool CanSave
		{
			get
			{
				return this.CanSaveHolidayScheme();
			}
		}

		private bool CanSaveHolidayScheme()
		{
			// The checks run in order: changed flag, City, Region, Description, years. Only an
			// exact empty string fails a text check.
			if(!this.HasChanged) return false;

			HolidayCalendarScheme item = (HolidayCalendarScheme)this.UserControlDataContext;

			//CHECK: City is not available
			if(item.City == string.Empty) return false;

			//CHECK: Region is not available
			if(item.Region == string.Empty) return false;

			//CHECK: Description is not available
			if(item.Description == string.Empty) return false;

			//CHECK: No year selected
			if(item.SelectedYears.IsNullOrEmpty()) return false;

			return true;
		}

		public override void Save()
		{
			//ok, Saving
			int nResult = this.SaveScheme();
			// A negative result shows a warning and keeps the view open. Zero, for example when
			// the user declines the update question, does nothing. Only a positive result closes
			// the view.
			if(nResult < 0)
			{
				String sMessage = Resx.TFProUIStrings.HolidayCalendarSaveSchemeNotPossible;
				// This one specific negative code selects the index-already-exists message instead
				// of the generic save failure.
				if(nResult == unchecked((int)0x80004005))
				{
					sMessage = Resx.TFProUIStrings.MsgValidationIndexAlreadyExist;
				}

				WPFMessageBox.Show(String.Format(Properties.Resources.Window_Title_Program, Properties.Resources.Portal_Connect_Update_Data_Validate), sMessage, WPFMessageBoxButtons.OK, WPFMessageBoxImage.Warning);
			}
			else if(nResult > 0)
			{
				this.OnRequestClose();
			}
		}

		/// <summary>
		/// Returns the result of Save for a new scheme, or of Update for an existing one. Returns 0
		/// when the user declines the update.
		/// </summary>
		private int SaveScheme()
		{
			HolidayCalendarScheme editHolidayScheme = (HolidayCalendarScheme)this.UserControlDataContext;

			//HOLIDAY-SCHEME
			HolidayScheme scheme = new HolidayScheme
			{
				ID = editHolidayScheme.ID,
				Version = editHolidayScheme.Version,
				CreateDate = editHolidayScheme.CreateDate,
				ChangeDate = editHolidayScheme.ChangeDate,
				Change = editHolidayScheme.Change,
				//
				Comment = editHolidayScheme.Comment,
				SourcePath = editHolidayScheme.Source
			};
			scheme.ProgramLanguage = this.ProgramLanguage;

			//HOLIDAY-COUNTRY
			HolidayCountry country = new HolidayCountry
			{
				ID_Scheme = editHolidayScheme.ID,
				Code = editHolidayScheme.SelectedCountry.ID.ToString(),
				NameDE = editHolidayScheme.SelectedCountry != null ? editHolidayScheme.SelectedCountry.Title : editHolidayScheme.SelectedCountry.ID.ToString()
			};
			// Code starts as the numeric country ID. IDs 1, 2 and 3 become "CH", "DE" and "FR";
			// any other ID keeps its number, so ID 7 gives "7".
			if(!String.IsNullOrEmpty(country.NameDE))
			{
				switch(editHolidayScheme.SelectedCountry.ID)
				{
					case 1: //CH
						country.Code = "CH";
						break;
					case 2: // DE
						country.Code = "DE";
						break;
					case 3: // FR
						country.Code = "FR";
						break;
				}
			}

			//HOLIDAY-REGION
			HolidayRegion region = new HolidayRegion
			{
				ID_Scheme = editHolidayScheme.ID,
				NameDE = editHolidayScheme.SelectedCountry.ID != 1 ? editHolidayScheme.Region : editHolidayScheme.SelectedRegion.Title,
			};
			// For Switzerland (ID 1) the region name comes from SelectedRegion.Title; otherwise it
			// comes from the free-text Region. Short names are only upper-cased: "Bern" gives
			// "BERN".
			region.Code = region.NameDE;
			if(!String.IsNullOrEmpty(region.NameDE))
			{
				region.Code = region.Code.ToUpper();
				if(region.NameDE.Length > 5)
				{
					// "Bayern" gives "BAYER".
					region.Code = region.Code.Substring(0, 5);
				}
			}

			//HOLIDAY-COMMUNITY
			HolidayComunity comunity = new HolidayComunity
			{
				ID_Scheme = editHolidayScheme.ID,
				Description = editHolidayScheme.Description,
				NameDE = editHolidayScheme.City,
			};
			// The community code is the upper-cased city name with no truncation, so "Zürich"
			// gives "ZÜRICH".
			comunity.Code = comunity.NameDE;
			if(!String.IsNullOrEmpty(comunity.NameDE))
			{
				comunity.Code = comunity.Code.ToUpper();
			}
			if(editHolidayScheme.SelectedYears != null && editHolidayScheme.SelectedYears.Any())
			{
				// When no year is selected, comunity.Years is not assigned here.
				comunity.Years = new System.Collections.ObjectModel.ObservableCollection<HolidayYear>();
				//
				foreach(HolidayYear year in editHolidayScheme.Years)
				{
					comunity.Years.Add(year);
				}
			}

			// Each parent list is created when it is null before its single child is added, giving
			// one path from scheme down to community.
			if(region.HolidayComunities == null)
			{
				region.HolidayComunities = new List<HolidayComunity>();
			}
			region.HolidayComunities.Add(comunity);

			if(country.HolidayRegions == null)
			{
				country.HolidayRegions = new List<HolidayRegion>();
			}
			country.HolidayRegions.Add(region);

			if(scheme.HolidayCountries == null)
			{
				scheme.HolidayCountries = new List<HolidayCountry>();
			}
			scheme.HolidayCountries.Add(country);

			//Now ok, Save or update...
			int nResult = 0;
			// An ID of zero or below marks a scheme that was never stored, so it is inserted
			// without any confirmation.
			if(editHolidayScheme.ID <= 0)
			{
				nResult = scheme.Save();
			}
			else
			{
				//Question, if user want update scheme
				WPFMessageBoxResult wpfMessageBoxResult = WPFMessageBoxResult.Yes;
				// The user is asked only when the year difference is positive; with a difference
				// of 0 the preset Yes lets the update go ahead silently.
				int diff = editHolidayScheme.CountDiffSelectedAndOrginYears();
				if(diff > 0)
				{
					wpfMessageBoxResult = WPFMessageBox.Show(String.Format(Properties.Resources.Window_Title_Program, Properties.Resx.TFPro.TFProUIStrings.HolidayCalendarMenuUpdateScheme),
						 String.Format(Properties.Resx.TFPro.TFProUIStrings.HolidayCalendarMenuDeleteSchemeQuestionYear, editHolidayScheme.Description, diff) + Environment.NewLine + Environment.NewLine + Properties.Resx.TFPro.TFProUIStrings.HolidayCalendarDaySaveQuestion + Environment.NewLine,
						 WPFMessageBoxButtons.YesNo,
						 WPFMessageBoxImage.Question);
				}

				if(wpfMessageBoxResult == WPFMessageBoxResult.Yes)
				{
					//update Holiday scheme
					nResult = scheme.Update(editHolidayScheme.ID);

					// update day´s
					if(nResult > 0)
					{
						// After a successful update, the scheme's holiday days are reloaded and
						// pushed to every user assigned to it.
						HolidayDayCollection collection = HolidayDay.LoadCollectionBySchemeId(editHolidayScheme.ID);
						if(collection != null)
						{
							//now must all the active personal (with this calendar) sync with the new changes
							double fullTimeWorkHours = 8.5; //default
							String fullTimeWorkHoursSetting = TachiFoxLib.SettingManager.Instance.Settings["FullTimeWorkHours"];
							if (!String.IsNullOrEmpty(fullTimeWorkHoursSetting))
							{
								// Parsed with the invariant culture, so the stored value uses a
								// dot, as in "8.5". An empty setting keeps the 8.5 default.
								fullTimeWorkHours = Double.Parse(fullTimeWorkHoursSetting, System.Globalization.CultureInfo.InvariantCulture);
							}

							List<User> users = User.GetUsersByHolidaySchemeId(editHolidayScheme.ID);
							if(users != null)
							{
								foreach(User user in users)
								{
									TachiFoxLib.Models.Content.SpecialDayModel.SpecialDay.SyncHolidayDaysByUserId(user.ID, collection, fullTimeWorkHours);
								}
							}
						}

						//Acceppt the new years
						editHolidayScheme.SelectedYearsOrgin = editHolidayScheme.SelectedYears;

						// The assignment above makes the saved years the new baseline for the next
						// CountDiffSelectedAndOrginYears comparison.
						return nResult; // Done
					}
				}
			}

			// Reached when the user declines the update or Update returns a non-positive result.
			return nResult;
		}

		private void DeleteScheme()
		{
			HolidayCalendarScheme scheme = this.UserControlDataContext as HolidayCalendarScheme;
			if(scheme != null)
			{
				// DeleteItem closes the view after this call, whatever the deletion does.
				HolidaySchemeFlat.Delete(scheme.ID);
			}
		}

		private void OnSchemeItemPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			HolidayCalendarScheme item = sender as HolidayCalendarScheme;
			if(item != null)
			{
				// Every property change marks the view as changed, including properties not listed
				// below.
				this.HasChanged = true;
				if(e.PropertyName == "SelectedCountry")
				{
					// The country is read from the context rather than from sender; the two are
					// the same object when the subscription comes from the context setter.
					this.IsNotCH = (this.UserControlDataContext as HolidayCalendarScheme).SelectedCountry.ID > 1;

					//Set the default kantont, when select Switzerland
					if(item.SelectedCountry.ID == 1 && item.RegionID < 0)
					{
						// When Switzerland is chosen and no region is set (RegionID below 0), the
						// first region is assigned as the default.
						item.RegionID = 1;
					}

					CanSaveHolidayScheme();
				}
				else if(e.PropertyName == "SelectedRegion")
				{
					CanSaveHolidayScheme();
				}
				else if(e.PropertyName == "Description")
				{
					CanSaveHolidayScheme();
				}
				else if(e.PropertyName == "SelectedYears")
				{
					CanSaveHolidayScheme();
				}
				else if(e.PropertyName == "City")
				{
					CanSaveHolidayScheme();
				}
			}
		}

		#endregion Methodes
	}
}
