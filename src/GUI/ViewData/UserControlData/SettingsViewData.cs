/*
 * Builds the settings page list from the stored settings. Only five warning keys are kept, each
 * with a fixed allowed range. Each setting is saved on its own through SaveEntryCommand. Settings
 * added to SettingList get a property-changed handler attached through the collection's change
 * event. SaveSpecialDay stores a special day, splitting a multi-day full-day entry into one record
 * per day under a shared series index.
 */
using System;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Threading;

using WPFControls;

using TachiFox.Common;
using TachiFoxLib;
using TachiFoxLib.Models;
using TachiFoxLib.Models.Content.SpecialDayModel;
using TachiFoxLib.Models.Content.HolidayModel;
using Resx = TachiFox.Properties.Resx.TFPro;

namespace TachiFox.GUI.ViewData.UserControlData
{
	internal class SettingsViewData: WorkspaceViewData
	{
		#region Constructors

		public SettingsViewData()
		{
			this.SetContent();
		}

		#endregion // Constructors

		#region Methodes

		private RelayCommand _loadedEvent;

		private void SetContent()
		{
			try
			{
				// The wait cursor is reset in the finally block, including on the early return
				// when LoadSetting yields null.
				System.Windows.Input.Mouse.OverrideCursor = Cursors.Wait;

				List<Setting> settings = Settings.LoadSetting();
				if(settings == null) 
				{
					return;
				}

				foreach (Setting item in settings)
				{
					Boolean isContained = false;
					// Expiry warnings get 30 to 365, readout warnings 7 to 21, and the tachograph
					// download warning 20 to 93. Settings with any other key are dropped from the
					// list.
					switch(item.Key)
					{
						case "DriverCardExpiryWarning":
							isContained = true;
							item.ValueMin = "30";
							item.ValueMax = "365";
							break;
						case "DriverCardReadoutWarning":
							isContained = true;
							item.ValueMin = "7";
							item.ValueMax = "21";
							break;
						case "CompanyCardExpiryWarning":
							isContained = true;
							item.ValueMin = "30";
							item.ValueMax = "365";
							break;
						case "CompanyCardReadoutWarning":
							isContained = true;
							item.ValueMin = "7";
							item.ValueMax = "21";
							break;
						case "TachographDownloadWarning":
							isContained = true;
							item.ValueMin = "20";
							item.ValueMax = "93";
							break;
					}

					if(isContained)
					{
						// Adding to the list raises CollectionChanged, which attaches
						// OnSettingPropertyChanged to the item.
						this.SettingList.Add(item);
					}
				}
			}
			finally
			{
				System.Windows.Input.Mouse.OverrideCursor = null;
			}
		}

		private void Save(Setting setting)
		{
			Settings.SaveSetting(setting);
		}

		private void SaveSpecialDay(TachiFoxLib.Models.Content.SpecialDayModel.SpecialDay day)
		{
			// Null or invalid days are ignored silently, with no message shown.
			if(day == null || !day.IsValid) return;

			int nResult = 0;

			if (day.IsFullDay && (day.StartDate.Date != day.EndDate.Date))
			{
				// Counts the days between the start and end dates; Monday to Wednesday gives 2, so
				// the loop writes three records for offsets 0, 1 and 2.
				int iMaxDays = day.EndDate.Date.Subtract(day.StartDate.Date).Days;
				if (0 < iMaxDays)
				{
					// All records of this entry share one new series index, one above the highest
					// existing series ID.
					long iSeriesIndex = TachiFoxLib.Models.Content.SpecialDayModel.SpecialDay.GetMaxSerieID() + 1;

					bool bDeleted = false;
					for (int iToAdding = 0; iToAdding <= iMaxDays; iToAdding++)
					{
						TachiFoxLib.Models.Content.SpecialDayModel.SpecialDay oAddSpecialDay = new TachiFoxLib.Models.Content.SpecialDayModel.SpecialDay
						{
							UserID = day.UserID,
							HolidayID = day.HolidayID,
							SpecialDayTypeID = day.SpecialDayTypeID,
							StartDate = day.StartDate.AddDays(iToAdding),
							StartTimeString = day.StartTimeString,
							EndTimeString = day.EndTimeString,
							DurationString = day.DurationString,
							IsFullDay = day.IsFullDay,
							SeriesIndex = iSeriesIndex,
							Comment = day.Comment,
							IsActive = day.IsActive
						};

						// For a new day, each record is inserted. After the last one, the day
						// takes the series index and the ID of that final record.
						if (day.ID <= 0 && day.SeriesIndex <= 0)
						{
							nResult = oAddSpecialDay.Save();
							if ((iToAdding == iMaxDays))
							{
								day.SeriesIndex = iSeriesIndex;
								day.ID = oAddSpecialDay.ID;
							}
						}
						else if (day.ID > 0)
						{
							// For an existing day, its old series, or its single record, is
							// removed before the first new record is saved. Later iterations skip
							// the removal.
							if (!bDeleted)
							{
								if (day.SeriesIndex > 0)
								{
									bDeleted = TachiFoxLib.Models.Content.SpecialDayModel.SpecialDay.DeleteBySerieId(day.SeriesIndex);
								}
								else
								{
									bDeleted = TachiFoxLib.Models.Content.SpecialDayModel.SpecialDay.Delete(day.ID);
								}
								bDeleted = true;
							}
							if (bDeleted)
							{
								nResult = oAddSpecialDay.Save();

								// After each save, the day points at the latest saved record and
								// the new series.
								day.SeriesIndex = iSeriesIndex;
								day.ID = oAddSpecialDay.ID;
							}
						}
					}
				}
			}
			else
			{
				if (day.ID <= 0)
				{
					nResult = day.Save();
				}
				else
				{
					if (day.SeriesIndex > 0)
					{
						// An existing single-day entry that belonged to a series replaces the
						// whole series with one standalone record.
						TachiFoxLib.Models.Content.SpecialDayModel.SpecialDay.DeleteBySerieId(day.SeriesIndex);
						day.SeriesIndex = 0;
						nResult = day.Save();
					}
					else
					{
						nResult = day.Update();
					}
				}
			}

			// Only the result of the last save or update decides which message is shown.
			if (nResult > 0)
			{
				WPFMessageBox.Show(String.Format(Properties.Resources.Window_Title_Program, Resx.TFProUIStrings.SpecialDayMenuCreateDay), Properties.Resources.Process_Sucessful, WPFMessageBoxButtons.OK, WPFMessageBoxImage.Information);
			}
			else
			{
				WPFMessageBox.Show(String.Format(Properties.Resources.Window_Title_Program, Resx.TFProUIStrings.SpecialDayMenuCreateDay), Properties.Resources.Process_Error + " " + Resx.TFProUIStrings.TryAgain, WPFMessageBoxButtons.OK, WPFMessageBoxImage.Warning);
			}
		}

		#endregion Methodes

		#region Properties

		public String InfoTextTop
		{
			get
			{
				return Resx.TFProUIStrings.SettingsTopText;
			}
		}

		public System.Windows.Media.Imaging.BitmapImage ImageSaveSymbol
		{
			get
			{
				return Resx.TFProUIStrings.SaveSymbol.ToBitmapImage();
			}
		}

		private ObservableCollection<Setting> _settings;
		public ObservableCollection<Setting> SettingList
		{
			get
			{
				// Created on first access with the handler already attached, so settings added
				// from the constructor are hooked.
				if(this._settings != null) return this._settings;

				this._settings = new ObservableCollection<Setting>();
				this._settings.CollectionChanged += OnSettings_CollectionChanged;
				return this._settings;
			}
		}

		private RelayCommand _saveEntryCommand;
		public ICommand SaveEntryCommand
		{
			get
			{
				// A parameter that is not a Setting arrives as null, so CanSave returns false and
				// Save is not run.
				return this._saveEntryCommand
					?? (this._saveEntryCommand = new RelayCommand(param => this.Save(param as Setting), param => this.CanSave(param as Setting)));
			}
		}

		public bool CanSave(Setting setting)
		{
			return (setting != null && setting.IsValid);
		}

		#endregion // Properties

		#region Private Methods

		/// <summary>
		/// Keeps the property-changed subscriptions matched to list membership: it attaches to
		/// added settings and detaches from removed ones.
		/// </summary>
		private static void OnSettings_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if(e.NewItems != null && e.NewItems.Count != 0)
			{
				foreach(Setting item in e.NewItems)
				{
					item.PropertyChanged += new PropertyChangedEventHandler(OnSettingPropertyChanged);
				}
			}

			if(e.OldItems != null && e.OldItems.Count != 0)
			{
				foreach(Setting item in e.OldItems)
				{
					item.PropertyChanged -= new PropertyChangedEventHandler(OnSettingPropertyChanged);
				}
			}
		}

		private static void OnSettingPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			Setting setting = (Setting)sender;
			if(setting != null)
			{
			}
		}

		#endregion // Private Methods
	}
}
