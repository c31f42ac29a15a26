/*
 * Backs a WPF view that lists one user's activities for a single day, lets the user add, delete
 * and retype entries, and writes the changes back through the Activity model. ReloadDBList fills
 * Activities from the database, PrepareList sorts them and gives each entry a Delta up to the next
 * one, and drive entries then become time locks. Edits to an entry raise property changes that
 * reach Validate and RefreshList, which set each entry's SaveStatus; the can-execute checks of the
 * commands read those statuses. Removed entries wait in ActivitiesToDelete until Save deletes
 * them, after Save has updated or inserted the changed entries and before it reloads the day.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Security;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using TachiFox.Properties;
using TachiFoxLib;
using TachiFoxLib.Models;
using static TachiFoxLib.Models.Base;
using WPFControls;
using CE = TachiFoxLib.CustomExtensions;

namespace TachiFox.GUI.ViewData.UserControlData
{
	internal class EventDetailViewData : WorkspaceViewData
	{
		private ObservableCollection<ActivityHelper> _activities;
		private ActivityOverview _aoverview;
		private RelayCommand _saveActivityCommand;
		private RelayCommand _deleteActivityCommand;
		private RelayCommand _createActivityCommand;
		private RelayCommand _cancelCommand;
		private RelayCommand _resetCommand;
		/// <summary>
		/// Entries removed from the list are held here until Save; only those with a database
		/// record and the HasDeleted state are deleted there.
		/// </summary>
		private List<ActivityHelper> _activitiesToDelete = new List<ActivityHelper>();
		private DateTime _selectedDate;
		private ActivityHelper _selectedActivity;
		private BitmapImage _imageWork;
		private BitmapImage _imageDrive;
		private BitmapImage _imageStandby;
		private BitmapImage _imageRelax;
		/// <summary>
		/// Drive intervals built by ReloadDBList and read by TimeInterferesWithDriveTime; edits do
		/// not rebuild them, only a reload does.
		/// </summary>
		private List<TimeLock> LockList = new List<TimeLock>();

		private List<ActivityHelper> ActivitiesToDelete
		{
			get
			{
				return _activitiesToDelete;
			}
		}

		/// <summary>
		/// A null or empty title becomes an empty display name, and the day is loaded at once, so
		/// the list and the selection are ready before the view binds.
		/// </summary>
		public EventDetailViewData(ActivityOverview ao, string title)
		{
			if (String.IsNullOrEmpty(title))
				title = String.Empty;

			Activities = new ObservableCollection<TachiFox.GUI.ViewData.ActivityHelper>();
			DisplayName = title;
			_aoverview = ao;
			_selectedDate = ao.Date;
			ReloadDBList();
		}

		/// <summary>
		/// Factory with the arguments in the opposite order to the constructor.
		/// </summary>
		public static EventDetailViewData Create(string title, ActivityOverview context)
		{
			return new EventDetailViewData(context, title);
		}

		#region Methods

		#region Public Methods

		/// <summary>
		/// Raises a change only when a different object is assigned, so setting the same entry
		/// again is silent.
		/// </summary>
		public ActivityHelper SelectedActivity
		{
			get
			{
				return _selectedActivity;
			}
			set
			{
				if (this._selectedActivity != value)
				{
					this._selectedActivity = value;
					OnPropertyChanged("SelectedActivity");
				}
			}
		}

		#endregion

		#endregion

		#region Properties

		#region Public Properties

		/// <summary>
		/// Joins first and last name with a comma, e.g. "Anna, Berg".
		/// </summary>
		public string NameString
		{
			get
			{
				return _aoverview.CurrentUser.FirstName + ", " + _aoverview.CurrentUser.LastName;
			}
		}

		public DateTime SelectedDate
		{
			get
			{
				return _selectedDate;
			}
		}

		/// <summary>
		/// Converted once on first read and cached; the three image properties below do the same.
		/// </summary>
		public BitmapImage ImageWork
		{
			get
			{
				if (_imageWork == null)
				{
					_imageWork = Properties.Resources.Arbeit.ToBitmapImage();
				}
				return _imageWork;
			}
		}

		public BitmapImage ImageDrive
		{
			get
			{
				if (_imageDrive == null)
				{
					_imageDrive = Properties.Resources.Lenken.ToBitmapImage();
				}
				return _imageDrive;
			}
		}

		public BitmapImage ImageStandby
		{
			get
			{
				if (_imageStandby == null)
				{
					_imageStandby = Properties.Resources.Bereitschaft.ToBitmapImage();
				}
				return _imageStandby;
			}
		}

		public BitmapImage ImageRelax
		{
			get
			{
				if (_imageRelax == null)
				{
					_imageRelax = Properties.Resources.Ruhe.ToBitmapImage();

				}
				return _imageRelax;
			}
		}

		/// <summary>
		/// Unlike the cached images, this and ImagePlusSymbol convert a new bitmap on every read.
		/// </summary>
		public BitmapImage ImageDeleteSymbol
		{
			get
			{
				return TachiFox.Properties.Resx.TFPro.TFProUIStrings.DeleteSymbol.ToBitmapImage();
			}
		}

		public BitmapImage ImagePlusSymbol
		{
			get
			{
				return Properties.Resources.plus.ToBitmapImage();
			}
		}


		/// <summary>
		/// Each collection assigned here gets the item-hook handler, which is how entries added
		/// later start reporting their property changes.
		/// </summary>
		public ObservableCollection<ActivityHelper> Activities
		{
			get
			{
				return this._activities;
			}
			set
			{
				if (_activities != value)
				{
					_activities = value;
					_activities.CollectionChanged += this.OnActivityCollectionChanged;
					OnPropertyChanged("Activities");
				}
			}
		}

		#endregion

		#endregion

		/// <summary>
		/// ObservableCollection.Clear raises a reset event whose OldItems is null, so clearing
		/// detaches no item handlers; only Remove-style changes do.
		/// </summary>
		private void OnActivityCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			if (e.NewItems != null && e.NewItems.Count != 0)
				foreach (ActivityHelper activity in e.NewItems)
					activity.PropertyChanged += this.OnActivityPropertyChanged;

			if (e.OldItems != null && e.OldItems.Count != 0)
				foreach (ActivityHelper activity in e.OldItems)
					activity.PropertyChanged -= this.OnActivityPropertyChanged;
		}

		private void OnActivityPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			var changedActivity = sender as ActivityHelper;
			if (changedActivity == null)
				return;

			// RefreshList restores the selection by position and the time change may have moved
			// the entry, so the same object is selected again afterwards.
			if (e.PropertyName == "Zeit")
			{
				ActivityHelper temp = SelectedActivity;
				RefreshList();
				this.SelectedActivity = temp;
			}

			if (e.PropertyName == "Comment" || e.PropertyName == "TatArt")
			{
				Validate();
			}

		}

		#region Commands

		public ICommand SaveCommand
		{
			get
			{
				if (this._saveActivityCommand == null)
				{
					this._saveActivityCommand = new RelayCommand(param => Save(), param => this.CanSave());
				}
				return this._saveActivityCommand;
			}
		}

		public ICommand DeleteActivityCommand
		{
			get
			{
				if (_deleteActivityCommand == null)
				{
					_deleteActivityCommand = new RelayCommand(param => DeleteActivity(), param => CanDeleteActivity());
				}
				return _deleteActivityCommand;
			}
		}

		public ICommand CreateActivityCommand
		{
			get
			{
				if (_createActivityCommand == null)
				{
					_createActivityCommand = new RelayCommand(param => CreateActivity(), param => CanCreateActivity());
				}
				return _createActivityCommand;
			}
		}

		/// <summary>
		/// Has no can-execute check, so closing is always offered.
		/// </summary>
		public ICommand CancelCommand
		{
			get
			{
				if (_cancelCommand == null)
				{
					_cancelCommand = new RelayCommand(param => Cancel());
				}
				return _cancelCommand;
			}
		}

		public ICommand ResetCommand
		{
			get
			{
				if (_resetCommand == null)
				{
					_resetCommand = new RelayCommand(param => Reset(), param => CanReset());
				}
				return _resetCommand;
			}
		}

		#endregion

		#region Methods

		#region Private Methods

		/// <summary>
		/// Copies the helper's edited values onto the model for changed entries only; Datum takes
		/// the same value as Zeit.
		/// </summary>
		private void Save()
		{
			foreach (var actH in Activities)
			{
				if (!actH.HasChanged)
					continue;

				var workingModel = actH.CurrentActivity;
				workingModel.Comment = actH.Comment;
				workingModel.Zeit = actH.Zeit;
				workingModel.Datum = actH.Zeit;
				workingModel.TatArt = actH.TatArt;
				workingModel.TatArtID = actH.TatArtID;
				workingModel.LastModified = DateTime.Now;

				// Records in these two states stay in them: the state only records whether the
				// type still matches the original, and the row is updated, never inserted.
				if (workingModel.CopyState == RecordState.IsSafed || workingModel.CopyState == RecordState.NeedSave)
				{
					if (workingModel.TatArt == workingModel.TatArtOrgin)
					{
						workingModel.CopyState = RecordState.IsSafed;
					}
					else
					{
						workingModel.CopyState = RecordState.NeedSave;
					}
					workingModel.Update();
					continue;
				}
				
				// A zero RecID means the row does not exist yet, so it is inserted with the report
				// time format and the current local UTC offset.
				if (workingModel.RecID == 0) //do new
				{
					workingModel.TimeFormat = _aoverview.ReportTime;
					workingModel.TimeZoneOffset = System.TimeZoneInfo.Local.GetUtcOffset(System.DateTime.UtcNow);
					workingModel.SaveNewActivity();
				}
				else
				{
					workingModel.Update();
				}
			}
			foreach (var actH in ActivitiesToDelete)
			{
				if (actH.CurrentActivity.RecID == 0)
					continue;

				if (actH.CurrentActivity.CopyState == RecordState.HasDeleted)
				{
					actH.CurrentActivity.Delete();
				}
			}
			ActivitiesToDelete.Clear();
			ReloadDBList();
		}

		/// <summary>
		/// True when deletions are pending or any entry is changed or new, and then only if no
		/// entry has SaveStatus 2.
		/// </summary>
		private bool CanSave()
		{
			bool canSave = false;
			if (ActivitiesToDelete.Count <= 0)
			{
				foreach (var actH in Activities)
				{
					if (actH.HasChanged || actH.IsNew)
						canSave = true;
				}
			}
			else
				canSave = true;

			return canSave && Validation();
		}

		/// <summary>
		/// Asks only when something could be saved; choosing Save saves and then closes, Cancel
		/// keeps the view open, and any other answer closes without saving.
		/// </summary>
		private void Cancel()
		{
			if (CanSave())
			{
				WPFMessageBoxResult result = WPFMessageBox.Show(Properties.Resources.Activities, Properties.Resources.UnsavedChanges, "", WPFMessageBoxButtons.SaveNotsave, WPFMessageBoxImage.Warning);
				if (result == WPFMessageBoxResult.Save)
					Save();
				if (result == WPFMessageBoxResult.Cancel)
					return;
			}
			OnRequestClose();
		}

		/// <summary>
		/// Selection moves to the previous entry before removal, e.g. deleting the third entry
		/// selects the second; the first entry is never deletable, see CanDeleteActivity.
		/// </summary>
		private void DeleteActivity()
		{
			var actToDelete = SelectedActivity;
			var indexToDelete = Activities.IndexOf(SelectedActivity);

			if (Activities.Count < 1)
				return;

			if (0 < indexToDelete && indexToDelete < Activities.Count)
				SelectedActivity = Activities[indexToDelete - 1];
			else
				SelectedActivity = Activities[0];

			ActivitiesToDelete.Add(actToDelete);
			Activities.Remove(actToDelete);
			RefreshList();
		}

		/// <summary>
		/// Only entries in the HasDeleted state, the state CreateActivity gives new entries, can be
		/// removed, and never the first entry of the day.
		/// </summary>
		private bool CanDeleteActivity()
		{
			if (SelectedActivity == null)
				return false;

			return (SelectedActivity.CurrentActivity.CopyState == RecordState.HasDeleted 
				   	&& Activities.IndexOf(SelectedActivity) != 0);
		}

		/// <summary>
		/// CanCreateActivity guarantees at least two minutes to the next entry, so the new time
		/// falls strictly before it: selected 08:00, next 08:05, new entry 08:01.
		/// </summary>
		private void CreateActivity()
		{
			var newAct = new Activity
			{
				Zeit = SelectedActivity.Zeit.AddMinutes(1),
				CopyState = RecordState.HasDeleted,
				TatArt = SelectedActivity.CurrentActivity.TatArt,
				TatArtID = SelectedActivity.CurrentActivity.TatArtID,
				ImportID = SelectedActivity.CurrentActivity.ImportID,
				FK_UserID = SelectedActivity.CurrentActivity.FK_UserID,
			};

			var newactH = new ActivityHelper(newAct);
			newactH.IsNew = true;
			Activities.Add(newactH);
			RefreshList();
			SelectedActivity = newactH;
		}

		/// <summary>
		/// Reverts the day to the imported data straight in the database, after a confirmation and
		/// under a wait cursor.
		/// </summary>
		private void Reset()
		{
			try
			{
				if (WPFMessageBox.Show(Properties.Resources.Activities, Properties.Resources.SureToReset, "", WPFMessageBoxButtons.YesNo, WPFMessageBoxImage.Warning) == WPFMessageBoxResult.No)
					return;

				Mouse.OverrideCursor = Cursors.Wait;
				ReloadDBList();
				int needReset = 0;
				foreach (var actH in Activities)
				{
					Activity act = actH.CurrentActivity;
					// Added entries are deleted outright instead of restored.
					if (act.CopyState == RecordState.HasDeleted)
					{
						act.Delete();
						continue;
					}
					if (act.TatArt != act.TatArtOrgin)
					{
						act.TatArt = act.TatArtOrgin;
						act.TatArtID = (int)act.TatArtOrgin;
						act.LastModified = DateTime.Now;
						act.CopyState = RecordState.IsSafed;
						act.Update();
						needReset++;
					}
				}

				// With nothing retyped the view closes; otherwise the day is reloaded to show the
				// restored types.
				if (needReset <= 0)
				{
					OnRequestClose();
				}
				else
					ReloadDBList();

			}
			catch (Exception)
			{

			}
			finally
			{
				// Runs even when an exception stops the loop, so the wait cursor is always
				// cleared.
				Mouse.OverrideCursor = null;
			}
		}

		/// <summary>
		/// Mirrors the two cases Reset acts on: an added entry or a changed type.
		/// </summary>
		private bool CanReset()
		{
			foreach (ActivityHelper actH in Activities)
			{
				if (actH.CurrentActivity.CopyState == RecordState.HasDeleted)
					return true;

				if (actH.CurrentActivity.TatArt != actH.CurrentActivity.TatArtOrgin)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Loads the day of the overview for the current user, including inactive and non-imported
		/// entries, grouped by parent date.
		/// </summary>
		private void ReloadDBList()
		{
			Activities.Clear();
				ActivityCollection activities = Activity.LoadActivities(_aoverview.CurrentUser.ID,
				                                                        _aoverview.ReportTime, _aoverview.Date,
				                                                        _aoverview.Date,
				                                                        activeOnly: false,
																		groupByParentDate: true,
				                                                        importedOnly: false);
			// In UTC mode a day whose first entry is not at midnight gets an unsaveable filler at
			// midnight with that entry's type, e.g. first entry 02:00 adds 00:00; it is appended,
			// and PrepareList sorts it to the front.
			if (_aoverview.ReportTime == ReportTime.Utc)
			{
				var firstact = activities.FirstOrDefault();
				if (firstact != null)
				{
					if (firstact.Zeit != firstact.Zeit.Date)
					{
						activities.Add(new Activity
						               	{
						               		Zeit = firstact.Zeit.Date,
						               		TatArt = firstact.TatArt,
						               		TatArtID = firstact.TatArtID,
						               		CopyState = RecordState.UnSaveable,
						               		Comment = Properties.Resources.LocalTimeOffset
						               	});
					}
				}
			}
			foreach (var act in activities)
			{
				act.FK_UserID = _aoverview.CurrentUser.ID;
				Activities.Add(new TachiFox.GUI.ViewData.ActivityHelper(act));
			}

			// Replaces the collection through the setter, so the new one is hooked and its entries
			// carry deltas.
			this.Activities = PrepareList(this.Activities);
			// Entries with TatArtID 3 become locked ranges from their start to start plus Delta.
			// Validate flags any entry of another type that starts inside one of these ranges.
			// PrepareList must run first so that Delta is set. The ranges of an earlier load go.
			LockList.Clear();
			foreach(var actH in Activities.Where(act => act.TatArtID == (int)ActivityStatus.Drive))
			{
				var lockRange = new TimeLock();
				lockRange.FromTime = actH.Zeit;
				lockRange.ToTime = actH.Zeit.Add(actH.Delta);
				LockList.Add(lockRange);
			}

			// Nothing is selected when no activities are loaded for the day.
			SelectedActivity = Activities.FirstOrDefault();
		}

		/// <summary>
		/// Same check as Validation: any entry with SaveStatus 2 counts as an error.
		/// </summary>
		private bool HasNoErrors()
		{
			foreach(var actH in Activities)
			{
				if (actH.SaveStatus >= 2)
					return false;
			}
			return true;
		}

		/// <summary>
		/// Re-sorting and delta recalculation are skipped while any entry is invalid, so the list
		/// keeps its order until the errors are gone.
		/// </summary>
		private void RefreshList()
		{
			Validate();
			if (HasNoErrors())
			{
				int index = 0;
				// The index is taken before sorting, so the entry now at the old position is
				// selected, not necessarily the same one; index 0 or not found selects the first.
				index = Activities.IndexOf(SelectedActivity);
				Activities = PrepareList(Activities);
				if (0 < index && index <= Activities.Count)
					SelectedActivity = Activities[index];
				else
					SelectedActivity = Activities[0];
			}
		}

		//Check the Save Status
		// 0 == Saved
		// 1 == Needs Save
		// 2 == Invalid
		private void Validate()
		{
			
			// Later checks overwrite the message of earlier ones, so an entry failing all three
			// shows the drive-time message.
			foreach (var actH in Activities)
			{
				// Normalizes the state first: a saved-type record whose type equals the original
				// is marked saved again.
				if (actH.CurrentActivity.TatArt == actH.CurrentActivity.TatArtOrgin && (actH.CurrentActivity.CopyState == RecordState.IsSafed || actH.CurrentActivity.CopyState == RecordState.NeedSave))
				{
					actH.CurrentActivity.CopyState = RecordState.IsSafed;
				}
				//Clear
				actH.SaveMessage = "";
				actH.SaveStatus = 0;

				// Save Status 1 -- Unsaved Data
				if (actH.HasChanged)
				{
					actH.SaveStatus = 1;


				}

				// Save Status 2 -- Invalid Data

				//  Invalid - Activity CanInsert

				if (!CanInsert(actH))
				{
					actH.SaveStatus = 2;
					actH.SaveMessage = Properties.Resources.EntryAlreadyExists;
				}

				//  Invalid - Time format not valid 
				if (!actH.IsValid)
				{
					actH.SaveStatus = 2;
					actH.SaveMessage = Properties.Resources.InvalidTimeFormat;
				}

				//   Invalid - Time interferes with drive time
				if (TimeInterferesWithDriveTime(actH.Zeit) && actH.TatArtID != (int)ActivityStatus.Drive)
				{
					// Drive entries are exempt, since their own start is the lock's start and
					// other drive entries may follow.
					actH.SaveStatus = 2;
					actH.SaveMessage = Properties.Resources.InterfereWithDriveTime;
				}

			}
		}

		/// <summary>
		/// True if the time lies inside any drive interval.
		/// </summary>
		private bool TimeInterferesWithDriveTime(DateTime timeToCheck)
		{
			foreach (TimeLock timeLock in LockList)
			{
				if (InRange(timeLock.FromTime, timeLock.ToTime, timeToCheck))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Used by CanSave; it reads the statuses Validate last set and computes nothing itself.
		/// </summary>
		private bool Validation()
		{
			foreach( var actH in Activities)
			{
				if (actH.SaveStatus >= 2)
					return false;
			}
			return true;
		}

		/// <summary>
		/// Compares against all other entries; a shared time is rejected only when this entry is in
		/// the HasDeleted state, e.g. an added 08:00 next to a loaded 08:00 fails, two loaded 08:00
		/// entries pass.
		/// </summary>
		private bool CanInsert(ActivityHelper actH)
		{
			List<ActivityHelper> obsColl = new List<ActivityHelper>();
			foreach (var other in Activities)
			{
				if(actH != other)
					obsColl.Add(other);
			}

			for(int i = 0; i < obsColl.Count; i++)
			{
			    // Exact equality of DateTime values, including seconds and ticks.
			    if (obsColl[i].Zeit != actH.Zeit) continue;
			    if (actH.CurrentActivity.CopyState == RecordState.HasDeleted)
			    {
			        return false;
			    }
			}

			return true;
		}

		/// <summary>
		/// Needs a selection, at least two minutes until the next entry and an entry that is not
		/// drive time.
		/// </summary>
		private bool CanCreateActivity()
		{
			if (SelectedActivity == null)
				return false;
			if (SelectedActivity.Delta < TimeSpan.FromMinutes(2))
				return false;

			return SelectedActivity.IsNotDriveTime;
		}

		/// <summary>
		/// Both bounds are exclusive: with a drive lock from 10:00 to 10:30, 10:15 is inside, while
		/// 10:00 and 10:30 are not.
		/// </summary>
		private bool InRange(DateTime startTime, DateTime endTime, DateTime checkTime)
		{
			return startTime < checkTime && checkTime < endTime;
		}

		#region static Methods

		/// <summary>
		/// Returns a new sorted collection; each Delta is the gap to the next entry, e.g. 06:00,
		/// 09:30 and 22:00 give 3:30, 12:30 and 2:00. An empty list returns early, before Last
		/// would throw.
		/// </summary>
		private static ObservableCollection<ActivityHelper> PrepareList(ObservableCollection<ActivityHelper> activityList)
		{
			var tempList = new ObservableCollection<ActivityHelper>();

			if (activityList.Count < 1)
				return tempList;

			foreach (var activity in activityList) // Bugfix for mix datetime in list
			{
				tempList.Add(activity);
			}
			tempList = tempList.OrderBy(activity => activity.Zeit).ToObservableCollection<ActivityHelper>();

			for (int i = 0; i < tempList.Count - 1; i++)
			{
				tempList[i].Delta = tempList[i + 1].Zeit.Subtract(tempList[i].Zeit);
			}
			// The last entry runs until the next midnight of its own date.
			tempList.Last().Delta = tempList.Last().Zeit.Date.AddDays(1).Subtract(tempList.Last().Zeit);

			return tempList;
		}
		#endregion

		#endregion
		#endregion

		/// <summary>
		/// One locked interval, taken from a drive entry's start and its Delta.
		/// </summary>
		private struct TimeLock
		{
			public DateTime FromTime;
			public DateTime ToTime;
		}
	}
}
