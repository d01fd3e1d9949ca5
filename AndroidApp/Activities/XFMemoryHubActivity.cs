/*
 * Lets the user view, rename, delete and open further settings for one memory, which it loads by
 * index from the memory provider of the connected dispenser. OnCreate resolves the memory,
 * restores any unsaved name and save state, wires up the name box and back button, and shows the
 * choice list fragment. Text typed into the name box is kept in _potentialMemoryName. That name is
 * checked by SaveMemoryName and DuplicateName before the public GoTo methods launch another
 * activity, or before the back button starts a save. Saving and deleting run on background tasks
 * and always end by returning to MainActivity through Close. _startState is passed to every
 * launched activity and is advanced from NewCustom once the user navigates onward.
 */
namespace AndroidApp.Activities
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading;
	using System.Threading.Tasks;
	using Android.App;
	using Android.Content;
	using Android.Content.PM;
	using Android.OS;
	using Android.Support.V4.App;
	using Android.Text;
	using Android.Views;
	using Android.Widget;
	using AndroidApp.Fragments;
	using AndroidApp.Helpers;
	using evlaLio.Common;
	using evlaLio.Data;
	using evlaLio.Logic;

	[Activity(ParentActivity = typeof(MainActivity))]
	public class XFMemoryHubActivity : BaseActivity, IMemoryOptionParent, IDialogInterfaceOnDismissListener
	{
		/// <summary>
		/// Both extras are read and written as longs; the start state is a MemoryHubStartState cast
		/// to long and is forwarded unchanged to the activities this one launches.
		/// </summary>
		public const string EXTRA_STARTSTATE = "com.zenrovio.xf.android.memoryactivity.startstate";
		public const string EXTRA_MEMORYINDEX = "com.zenrovio.xf.android.memoryactivity.memoryindex";

		/// <summary>
		/// The trailing space is part of the bundle key, so saving and restoring must both use this
		/// constant.
		/// </summary>
		private const string PotentialMemoryNameTag = "PotentialMemoryNameTag ";
		private const string MemorySaveInProgressTag = "SaveInProgressTag";
		private const string ChoicesFragmentTag = "ChoicesFragmentTag";

		/// <summary>
		/// Start tab taken from the launching intent, or -1 when the extra is absent.
		/// </summary>
		private int _remoteTab;
		private EditText _nameEdit;
		private ImageButton _clearNameButton;
		private Button _backButton;
		/// <summary>
		/// Read by SetButtonStates to set the back button's alpha and enabled state.
		/// </summary>
		private bool _backButtonVisible = true;
		/// <summary>
		/// True for NewCustom, EditNewCustom and EditCustom. A save then makes the memory active on
		/// the peripherals, and the back button always takes the full save path.
		/// </summary>
		private bool _isNewlyCreatedCustom;
		/// <summary>
		/// Gate for NameEditOnTextChanged: on only while the name box has focus, and switched off
		/// around text set from code so that text is not mistaken for a user edit.
		/// </summary>
		private bool _isListeningForEdittextChanges;
		private IFittingDispenser _bluetoothManager;
		/// <summary>
		/// Unsaved name typed by the user; null until an edit is recorded or a value is restored
		/// from the bundle. It is copied into _memory.Name only when non-empty, by SaveMemoryName
		/// or PerformSaveTaskChaining.
		/// </summary>
		private string _potentialMemoryName;
		private IGeoMemory _memory;
        /// <summary>
        /// Advanced from NewCustom to EditNewCustom (location, automatic) or EditCustom (sound
        /// space) before launching the next activity.
        /// </summary>
        private MemoryHubStartState _startState;
		private bool _isDeleting;
		/// <summary>
		/// Stored in the saved instance state so a recreated activity shows the saving indicator
		/// again.
		/// </summary>
		private bool _memorySaveInProgress;
        private string choicesFragmentTag;
        private MemoryHubChoiceListFragment _choicefrag;
		public bool HadLocationOnStart { get; set; }

        private bool _isShowingCoachmarks = false;
	    private Coachmarks.Core.Abstract.ICoachmarksFactory _factory;

		protected override void OnCreate(Bundle bundle)
		{
		    Logger.AnalyticsScreenEvent("MemoryHubScreen");

            _showCustomActionBar = ActionBarVisibility.NoActionBar;
            base.OnCreate(bundle);
            // Without a dispenser or memory provider there is no memory to show, so the activity
            // returns to the main screen before the layout is inflated; the returns stop later
            // lines from dereferencing null.
            _bluetoothManager = ConnectionState.Instance.AidDispenser;
            if (_bluetoothManager == null)
            {
                ReturnToRemoteScreen(true);
                return;
            }

            var memoryProvider = _bluetoothManager.GetMemoryProvider();
            if (memoryProvider == null)
            {
                ReturnToRemoteScreen(true);
                return;
            }

		    SetContentView(Resource.Layout.memory_hub);
            // Defaults to -1 when the extra is missing; the value is narrowed to int for
            // GetMemory.
            long memoryIndex = Intent.GetLongExtra(EXTRA_MEMORYINDEX, -1);

            _memory = memoryProvider.GetMemory((int) memoryIndex);

            // Restored before the UI is set up so the pending name and saving state survive
            // recreation.
            if (bundle != null)
            {
                _potentialMemoryName = bundle.GetString(PotentialMemoryNameTag);
                _memorySaveInProgress = bundle.GetBoolean(MemorySaveInProgressTag);
            }

            if (_memorySaveInProgress)
            {
                DisableControlDuringDatabaseOperation();
            }

            // A missing extra becomes 0, which is the enum member with value 0.
            _startState = (MemoryHubStartState) Intent.GetLongExtra(EXTRA_STARTSTATE, 0);
            _isNewlyCreatedCustom = _startState == MemoryHubStartState.NewCustom || _startState == MemoryHubStartState.EditNewCustom || _startState == MemoryHubStartState.EditCustom;

            // Must be found before SetUpNameEditBox, which hides it for memories that are not user
            // created.
            _clearNameButton = FindViewById<ImageButton>(Resource.Id.clear_name_button);
            SetUpNameEditBox(_startState);
            // The cleared text is recorded as the pending name only if the box already had focus,
            // because focus is requested after the text is emptied.
            _clearNameButton.Click += (sender, e) =>
            {
                _nameEdit.Text = "";
                _nameEdit.RequestFocus();
            };

            _backButton = FindViewById<Button>(Resource.Id.back_button);
            _backButton.Click += (sender, e) =>
            {
                BackButtonPressed();
            };

		    // Together with the else branch below, the back button ends up disabled only for a
		    // NewCustom start with no restored name.
		    _backButtonVisible = _startState != MemoryHubStartState.NewCustom;

            //handle saved instance state before showing the map view
            if (bundle != null)
            {
                // Reusing the restored fragment stops NavigateTo_MemoryChoiceListFragment from
                // creating a second instance.
                choicesFragmentTag = bundle.GetString(ChoicesFragmentTag);
                if (!string.IsNullOrEmpty(choicesFragmentTag))
                {
                    _choicefrag = (MemoryHubChoiceListFragment)SupportFragmentManager.FindFragmentByTag(choicesFragmentTag);

                }
            }

            NavigateTo_MemoryChoiceListFragment();
            _remoteTab = Intent.GetIntExtra("com.zenrovio.xf.android.mainactivity.starttab", -1);

            // A brand new custom memory with no name yet gets focus and the keyboard so the user
            // names it first.
            if ((_startState == MemoryHubStartState.NewCustom) && string.IsNullOrEmpty(_potentialMemoryName))
            {
                _nameEdit.RequestFocus();
                Window.SetSoftInputMode(SoftInput.StateVisible | SoftInput.AdjustPan);
            }
            else
            {
                Window.SetSoftInputMode(SoftInput.StateUnchanged | SoftInput.AdjustPan);
                _backButtonVisible = true;
            }

            SetButtonStates();
		}

		/// <summary>
		/// Saves the pending name, the save flag and the fragment tag so OnCreate can restore all
		/// three.
		/// </summary>
		protected override void OnSaveInstanceState(Bundle outState)
		{
            outState.PutString(PotentialMemoryNameTag, _potentialMemoryName);
            outState.PutBoolean(MemorySaveInProgressTag, _memorySaveInProgress);
            if (_choicefrag != null)
            {
               outState.PutString(ChoicesFragmentTag, _choicefrag.Tag);
            }

			base.OnSaveInstanceState(outState);
		}

        /// <summary>
        /// Continues the location flow only for the location request code with the first permission
        /// granted; any other result does nothing.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            if (requestCode == PermissionsHelper.RequestLocationId && grantResults != null && grantResults.Length > 0 && grantResults[0] == Permission.Granted)
            {
                StartLocationActivity();
            }
        }

        /// <summary>
        /// The name must validate first. If location permission is not yet granted, the location
        /// screen opens only later, from OnRequestPermissionsResult.
        /// </summary>
        public void GoToLocationActivity()
        {
            if (!SaveMemoryName())
            {
                return;
            }

            if (_startState == MemoryHubStartState.NewCustom)
            {
                _startState = MemoryHubStartState.EditNewCustom;
            }

            var isLocationPermitted = PermissionsHelper.GetLocationPermission(this);
            if (isLocationPermitted)
            {
                StartLocationActivity();
            }
        }

        private void StartLocationActivity()
        {
            var intent = new Intent(this, typeof (LocationActivity));
            intent.PutExtra(EXTRA_STARTSTATE, (long) _startState);
            intent.PutExtra(EXTRA_MEMORYINDEX, (long) _memory.MemoryIndex);
            StartActivity(intent);
        }

		/// <summary>
		/// An analytics event is logged only for user-created memories. The name is validated first
		/// and the start state advanced exactly as in GoToLocationActivity.
		/// </summary>
		public void GoToAutomaticMemoryActivity()
		{
            if (!SaveMemoryName())
			{
                return;
			}

            if (_memory.IsUserCreated)
            {
                Logger.AnalyticsEvent("ModifyAutomaticMemoriesWithCustomMemory");
            }

            if (_startState == MemoryHubStartState.NewCustom)
			{
                _startState = MemoryHubStartState.EditNewCustom;
			}

			var intent = new Intent(this, typeof(AutomaticMemoryActivity));
            intent.PutExtra(EXTRA_STARTSTATE, (long)_startState);
			intent.PutExtra(EXTRA_MEMORYINDEX, (long)_memory.MemoryIndex);
			StartActivity(intent);
		}

        /// <summary>
        /// CantSoundPoint is invoked on every path that does not open the screen. The memory is
        /// written as active on all peripherals before the allowed and connection checks run, so it
        /// can become active even when the screen is then refused. Demo mode skips the dispenser
        /// check.
        /// </summary>
        public async void GoToSoundSpaceActivity(Action CantSoundPoint)
        {
            if (!SaveMemoryName())
            {
                CantSoundPoint();
                return;
            }

            var currentMemory = _bluetoothManager.GetMemoryProvider().ActiveMemory;
            if (_memory.MemoryIndex != currentMemory.MemoryIndex)
            {
                await _bluetoothManager.WriteActiveMemoryToAllPeripherals(_memory.MemoryIndex, true);
            }

            if (!CustomMemoryHelper.SoundSpaceIsAllowedForMemory(this))
            {
                CantSoundPoint();
                return;
            }

            if (!PersistentApplicationDefaults.GetBoolForKey(Constants.DemoModeKey) && !ConnectionState.Instance.AidDispenser.CanSoundpoint())
            {
                CantSoundPoint();
                return;
            }

            // Sound space advances NewCustom to EditCustom, not EditNewCustom as the other
            // navigation methods do.
            if (_startState == MemoryHubStartState.NewCustom)
            {
                _startState = MemoryHubStartState.EditCustom;
            }

            var intent = new Intent(this, typeof(SoundSpaceActivity));
            intent.PutExtra(EXTRA_STARTSTATE, (long)_startState);
            intent.PutExtra(EXTRA_MEMORYINDEX, (long)_memory.MemoryIndex);
            StartActivity(intent);
        }

        /// <summary>
        /// The delete button stays disabled until OnDismiss re-enables it when a dialog reporting
        /// to this activity is dismissed.
        /// </summary>
        public void HandleDeletePressed()
        {
            _choicefrag.SetDeleteButtonEnabledState(false);

            if (_bluetoothManager.CanSoundpoint() == false)
            {
                ShowCannotSoundpointAlert();
                return;
            }

            ConfirmCustomMemoryDelete();
        }

		/// <summary>
		/// Compares lowercased names, and an unchanged name never counts as a duplicate. Example:
		/// memory "Home" with typed "HOME" gives false; typed "Work" while a custom memory "work"
		/// exists gives true. A null typed name is compared as "". A null provider gives false.
		/// </summary>
		private bool DuplicateName()
		{
            string memoryNameToCheckForDuplicate = string.IsNullOrEmpty(_potentialMemoryName) ? "" : _potentialMemoryName.ToLower();

            if (memoryNameToCheckForDuplicate == _memory.Name.ToLower())
            {
                return false;
            }

            var memoryProvider = _bluetoothManager.GetMemoryProvider();

            if (memoryProvider != null)
            {
                if (memoryProvider.ProfessionalMemories.Union(memoryProvider.CustomMemories).Any(mem => mem.Name.ToLower() == memoryNameToCheckForDuplicate))
                {
                    return true;
                }
            }

            return false;
		}

		/// <summary>
		/// Saves a name entered by the user, unless... The memory is professional.
        ///
        /// Final result is probably invalid when _potentialMemoryName is null or empty,
        /// because these cases were edge cases, and this function is being used to abstract away
        /// common code from 3 different activities.
		/// </summary>
        /// <returns>false when an alert is shown to the user stating that memory cannot be saved. this needs to stop program flow.</returns>
		private bool SaveMemoryName()
		{
		    // Professional memories cannot be renamed, so navigation goes ahead with no check.
		    if (_startState == MemoryHubStartState.EditProfessional)
			{
		        return true;
			}

            if ((_startState == MemoryHubStartState.NewCustom) && string.IsNullOrEmpty(_potentialMemoryName))
            {
                AndroidUtils.ShowPromptWithOneOption(this, StringProvider.GetString("no_memoryname_title"), StringProvider.GetString("no_memoryname_message"), StringProvider.GetString("ok"), null, false);
                return false;
            }

			if (DuplicateName())
			{
				AndroidUtils.ShowPromptWithOneOption(this, StringProvider.GetString("duplicate_memory_name_title"), StringProvider.GetString("duplicate_memory_name_message"), StringProvider.GetString("Ok"), null, false);
                return false;
			}

            if (!string.IsNullOrEmpty(_potentialMemoryName))
            {
                _memory.Name = _potentialMemoryName;
            }
            _memory.HasAutoGeneratedName = false;
            return true;
		}

		/// <summary>
		/// The text set from _memory.Name here is not recorded as an edit, because listening only
		/// starts once the box gains focus.
		/// </summary>
		private void SetUpNameEditBox(MemoryHubStartState startState)
		{
			_nameEdit = FindViewById<EditText>(Resource.Id.map_name_box);

            _nameEdit.TextChanged += NameEditOnTextChanged;

            _nameEdit.FocusChange += (sender, e) =>
            {
                _isListeningForEdittextChanges = e.HasFocus;
            };

		    // Input is limited to Constants.MaxMemoryNameLength characters.
		    _nameEdit.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(Constants.MaxMemoryNameLength) });

            if (startState != MemoryHubStartState.NewCustom)
            {
                _nameEdit.Text = _memory.Name;
            }

			if (!_memory.IsUserCreated)
			{
				_nameEdit.Enabled = false;
				_clearNameButton.Visibility = ViewStates.Gone;
			}
		}

        private void ShowCannotSoundpointAlert()
        {
            AndroidUtils.ShowPromptWithOneOption(this, StringProvider.GetString("cannot_soundpoint_title"), StringProvider.GetString("cannot_soundpoint_message"), StringProvider.GetString("Ok"), null, true);
		}

		private void ConfirmCustomMemoryDelete()
		{
			AndroidUtils.ShowPromptWithTwoOptions(
				this, 
				StringProvider.GetString("permanently_delete_memory"),
				string.IsNullOrEmpty(_potentialMemoryName) ? (_memory.HasAutoGeneratedName ? StringProvider.GetString("unnamed_memory") : _memory.Name) : _potentialMemoryName,
				Resources.GetString(Resource.String.Delete),
				Resources.GetString(Resource.String.Cancel),
                () =>
                {
                    StartSavingChanges(true);
                },
				null,
                true,
                this);
            // Runs as soon as the prompt is shown, before and regardless of the user's choice.
            CustomMemoryHelper.SoundspaceSessionFinishedWithCustom(_memory.MemoryIndex);
		}

        /// <summary>
        /// Marks the save as in progress, shows the saving indicator, then hands off to
        /// PersistChanges, which picks the delete or save path from _isDeleting.
        /// </summary>
        private void StartSavingChanges(bool isDeleting)
        {
            _memorySaveInProgress = true;
            Logger.Debug("xFMap: Removing Geofence: " + isDeleting);
            _isDeleting = isDeleting;
            DisableControlDuringDatabaseOperation();
            PersistChanges();
        }

	    /// <summary>
	    /// The delete continuation has no options, so the activity closes whether the delete task
	    /// succeeded or failed.
	    /// </summary>
	    private void PersistChanges()
        {
            Logger.Debug("xFMap: Unregister Succeeded moving on if needed");
            if (_isDeleting)
            {
                Logger.AnalyticsEvent("CustomMemoryDeleted");
                Task.Run(async () =>
                {
                    RemoveAutomaticMemory(_memory);
                    await DeleteMemory(_memory);
                }).ContinueWith((result) =>
                {
                    Close(true);
                    _isDeleting = false;
                });

                return;
            }

            PerformSaveTaskChaining();
        }

        /// <summary>
        /// If the DaysSince automatic memory points at this memory's index, every automatic memory
        /// of that type is removed.
        /// </summary>
        private void RemoveAutomaticMemory(IGeoMemory memory)
        {
            var autoMemory = AutostreamMemoryAccess.GetAutostreamMemory(AutomaticMemoryType.DaysSince);
            if (autoMemory != null && autoMemory.MemoryIndex == memory.MemoryIndex)
            {
                AutostreamMemoryAccess.DeleteAllMemoryWithType(AutomaticMemoryType.DaysSince);
            }
        }

	    /// <summary>
	    /// The timeout token cancels both the wait and the dispenser call. Any exception,
	    /// cancellation included, is logged and swallowed, so callers always see a completed task.
	    /// </summary>
	    public async Task DeleteMemory(IGeoMemory memory)
	    {
	        try
	        {
	            using (var cts = new CancellationTokenSource(Constants.TimeMilliseconds))
	            {
	                Logger.Debug("about to start delete task in MemoryEditor.DeleteMemory");

	                await Task.Run(() => _bluetoothManager.DeleteCustomMemory(memory, cts.Token), cts.Token);

	                Logger.Debug("finished delete task in MemoryEditor.DeleteMemory");
	            }
	        }
	        catch (Exception e)
	        {
	            Logger.Error("exception in MemoryEditor.DeleteMemory " + e.Message + e.StackTrace);
	        }
	    }
	

	/// <summary>
	/// The first task saves the memory. If it runs to completion, the UI-context continuation
	/// activates a new custom memory (falling back to index 0 if that fails) or refreshes an edited
	/// custom one, then closes. If it faults or is cancelled (after 15000 ms), the
	/// OnlyOnRanToCompletion continuation is cancelled. That triggers the last continuation, which
	/// writes index 0 and closes on the UI thread.
	/// </summary>
	private void PerformSaveTaskChaining()
	{
			// All this task chaining is a little odd; it was done so that an event notifying the user that something finished was only fired once
			// at the end, rather than once for each (optional) task along the way.

			CancellationTokenSource cancellationTokenSource = new CancellationTokenSource(15000);

            // Applies the pending name before the save task reads _memory; the same rule as
            // SaveMemoryName.
            if (!string.IsNullOrEmpty(_potentialMemoryName))
            {
                _memory.Name = _potentialMemoryName;
            }

            _memory.HasAutoGeneratedName = false;

			Task
				.Factory
				.StartNew(() => {
					Logger.Debug("MemoriesAdvanced, in first task block");
					SaveMemory(_memory);
				}, 
					cancellationTokenSource.Token,
					TaskCreationOptions.None, 
					TaskScheduler.Default
				).ContinueWith(async t => {
					Logger.Debug("MemoriesAdvanced, in first ContinueWith block");

					if (_isNewlyCreatedCustom)
					{
						Logger.Debug("await SetNewMemoryToActive");
						var result = await SetNewMemoryToActive(_memory, cancellationTokenSource.Token);
						Logger.Debug("resume from await SetNewMemoryToActive");
						if (!result)
						{
							Logger.Debug("result is false, write down memory index 0");
							// Falls back to making memory 0 active; the write is not awaited.
							_bluetoothManager.WriteActiveMemoryToAllPeripherals(0, true);
						}
					}
					else if (_memory.IsUserCreated)
					{
						Logger.Debug("in MemoriesAdvanced.PerformSaveTaskChaining(), editing existing custom, resetting the IsInUse property to true");
						var memoryProvider = _bluetoothManager.GetMemoryProvider();
						if (memoryProvider != null)
						{
							memoryProvider.RefreshActiveCustomMemoryIfNeeded();
						}
					}

					Logger.Debug("about to finish first continuewith");
					cancellationTokenSource.Dispose();
					Close(true);
				}, 
					cancellationTokenSource.Token,
					TaskContinuationOptions.OnlyOnRanToCompletion,
					TaskScheduler.FromCurrentSynchronizationContext()
				).ContinueWith(t => {
				_bluetoothManager.WriteActiveMemoryToAllPeripherals(0, true);
				cancellationTokenSource.Dispose();
				RunOnUiThread(() => Close(true));
				}, 
					CancellationToken.None, 
					TaskContinuationOptions.NotOnRanToCompletion, 
					TaskScheduler.Default
				);
		}

		/// <summary>
		/// Writes through the memory store of the current provider.
		/// </summary>
		public void SaveMemory(IGeoMemory memory)
		{
			Logger.Debug("Saving memory: " + memory.MemoryIndex + " Name: " + memory.Name);
			_bluetoothManager.GetMemoryProvider().GetMemoryStore().SaveMemory(memory);
		}

		/// <summary>
		/// Shows the saving indicator; nothing in this activity hides it before Close finishes the
		/// activity.
		/// </summary>
		private void DisableControlDuringDatabaseOperation()
	    {
			StartShowingActivityIndicator(Resources.GetString(Resource.String.saving));
		}

	    /// <summary>
	    /// Runs through RunOnUiThread so callers on any thread can update the button.
	    /// </summary>
	    private void SetButtonStates()
	    {
	        RunOnUiThread(() =>
	        {
            _backButton.SetAlpha(_backButtonVisible ? 1f : AndroidUtils.GrayedButtonAlpha);
            _backButton.Enabled = _backButtonVisible;
	        });
	    }

	    private void ShowNoMemoryProviderAlert()
	    {
            AndroidUtils.ShowPromptWithOneOption(this, StringProvider.GetString("memory_provider_null_map_title"), StringProvider.GetString("memory_provider_null_map_message"), GetString(Resource.String.Ok), null, false);
	    }

	    /// <summary>
	    /// Stock memories simply close. An existing custom memory closes without saving when no
	    /// name was typed or the name differs only in case, e.g. "Home" versus "home". Otherwise
	    /// the connection, provider and duplicate checks must all pass before the save. A newly
	    /// created custom memory always takes the save path.
	    /// </summary>
	    private void BackButtonPressed()
	    {
            if (_memory.IsUserCreated == false)
            {
                Close(true);
                return;
            }

            if (!_isNewlyCreatedCustom)
            {
                if (_potentialMemoryName == null || String.Equals(_memory.Name, _potentialMemoryName, StringComparison.CurrentCultureIgnoreCase))
                {
                    Close(true);
                    return;
                }
            }

            // Both checks test the same condition; a newly created memory gets the sound point
            // alert, the others the all-aids alert.
            if (_isNewlyCreatedCustom && !_bluetoothManager.CanSoundpoint())
            {
                ShowCannotSoundpointAlert();
                return;
            }

            if (!_bluetoothManager.CanSoundpoint())
            {
                ShowAllAidsMustBeConnectedAlert();
                return;
            }

            if (_bluetoothManager.GetMemoryProvider() == null)
            {
                ShowNoMemoryProviderAlert();
                return;  
            }

            if (DuplicateName())
            {
                AndroidUtils.ShowPromptWithOneOption(this, StringProvider.GetString("duplicate_memory_name_title"), StringProvider.GetString("duplicate_memory_name_message"), StringProvider.GetString("Ok"), null, false);
                return;
            }

            StartSavingChanges(false);
	    }

        private void ShowAllAidsMustBeConnectedAlert()
        {
            AndroidUtils.ShowPromptWithOneOption(this, Resources.GetString(Resource.String.NotConnectedToAidsToSoundpointTitle), Resources.GetString(Resource.String.NotConnectedToAidsToSoundpointMessage), Resources.GetString(Resource.String.Ok), null, false);
        }

		/// <summary>
		/// Only edits made while the box has focus are recorded; any such edit enables the back
		/// button.
		/// </summary>
		private void NameEditOnTextChanged(object sender, TextChangedEventArgs textChangedEventArgs)
		{
			if (!_isListeningForEdittextChanges)
			{
				return;
			}

            _potentialMemoryName = _nameEdit.Text;
            _backButtonVisible = true;
            SetButtonStates();
		}

		public string GetTitleForAnnotation()
		{
			var result = _memory.HasAutoGeneratedName ? _potentialMemoryName : (string.IsNullOrEmpty(_potentialMemoryName) ? _memory.Name : _potentialMemoryName);

			if (string.IsNullOrEmpty(result))
			{
				result = StringProvider.GetString("unnamed_memory");
			}

            return result;
		}

        public void SetStart()
        {
            LoadModelIntoUI();

            if (_isNewlyCreatedCustom)
            {
                SetButtonStates();
            }
        }

        public void LoadModelIntoUI()
        {
	        RunOnUiThread(() =>
	        {
		        if ((_potentialMemoryName != null) && (_potentialMemoryName != StringProvider.GetString("unnamed_memory")))
		        {
			        _nameEdit.Text = _potentialMemoryName;
		        }

		        if (!_memory.IsUserCreated)
		        {
			        SetButtonStates();
			        _nameEdit.Enabled = false;
		        }
		        else
		        {
			        _nameEdit.Enabled = true;
		        }

		        if (!_memory.HasAutoGeneratedName)
		        {
			        _isListeningForEdittextChanges = false;
			        _nameEdit.Text = string.IsNullOrEmpty(_potentialMemoryName) ? _memory.Name : _potentialMemoryName;
			        _isListeningForEdittextChanges = true;
		        }
		        SetButtonStates();
	        });
        }

		/// <summary>
		/// True when the stored name was set by the user or a name has been typed.
		/// </summary>
		public bool HasUserName()
		{
			return (!_memory.HasAutoGeneratedName) || ((!string.IsNullOrEmpty(_potentialMemoryName)));
		}

        private async Task<bool> SetNewMemoryToActive(IGeoMemory memory, CancellationToken token)
        {
            return await _bluetoothManager.WriteActiveMemoryToAllPeripherals(memory.MemoryIndex, true, token);
        }

	    /// <summary>
	    /// Reuses the restored fragment when there is one. CommitAllowingStateLoss avoids the
	    /// exception a plain commit throws after state has been saved.
	    /// </summary>
	    public void NavigateTo_MemoryChoiceListFragment()
	    {
	        Android.Support.V4.App.FragmentTransaction ft = SupportFragmentManager.BeginTransaction();

            if (_choicefrag == null)
            {
                _choicefrag = MemoryHubChoiceListFragment.NewInstance(_startState);
            }

            ft.Replace(Resource.Id.fragment_placeholder, _choicefrag);
            ft.AddToBackStack(null);
            ft.CommitAllowingStateLoss();
        }

	    public void Close(bool forceRemoteTab)
	    {
            ReturnToRemoteScreen(forceRemoteTab);
		}

        /// <summary>
        /// ClearTop brings the existing MainActivity forward rather than stacking a new one, and
        /// Finish removes this activity.
        /// </summary>
        private void ReturnToRemoteScreen(bool forceRemoteTab)
        {
            Logger.Debug("Returning to remote screen.");
            Intent intent = new Intent(this, typeof(MainActivity));
            intent.SetFlags(ActivityFlags.ClearTop);
            StartActivity(intent);
            Finish();
        }

	    /// <summary>
	    /// Back with at most one entry on the back stack goes to the main screen; otherwise the
	    /// default key handling applies.
	    /// </summary>
	    public override bool OnKeyDown(Keycode keyCode, KeyEvent e)
	    {
	        if (keyCode == Keycode.Back && FragmentManager.BackStackEntryCount <= 1)
	        {
	            ReturnToRemoteScreen(false);
	            return true;
	        }
	        return base.OnKeyDown(keyCode, e);
	    }

	    /// <summary>
	    /// Each call flips between showing and dismissing the coachmark overlay.
	    /// </summary>
	    public void ToggleCoachmarks()
        {
            if (_isShowingCoachmarks)
            {
                this._factory.Dismiss();
            }
            else
            {
                CreateCoachmarks();
            }

            _isShowingCoachmarks = !_isShowingCoachmarks;
        }

        /// <summary>
        /// Builds one scene with a label above the name box (offset 150) and an arrow below it
        /// (offset 25). The frame uses the root view's current size, so it is empty if the layout
        /// has not been measured.
        /// </summary>
        private void CreateCoachmarks()
        {
            var rootView = this.FindViewById<LinearLayout>(Resource.Id.map_hub_root);

            var factory = _factory;
            var sequence = new Coachmarks.Core.Sequence
            {
                Scences = new List<Coachmarks.Core.Scene>
                {
                    new Coachmarks.Core.Scene
                    {
                        Elements = new List<Coachmarks.Core.Abstract.IElement>
                        {
                            new Coachmarks.Core.UI.Label
                            (
                                StringProvider.GetString("CM_Map_Name"),
                                new Coachmarks.Core.ElementPosition
                                {
                                    RelativeParent = Coachmarks.Android.Extensions.GetViewRectangle(_nameEdit),
                                    RelativeLocation = Coachmarks.Core.RelativeLocation.Top,
                                    TopOffset = 150
                                },
                                CoachmarksHelpers.GetTextOptions(),
                                CoachmarksHelpers.GetBackgroundOptions()
                            ),
                            new Coachmarks.Core.UI.Graphic
                            (
                                new Coachmarks.Core.ElementPosition
                                {
                                    RelativeParent = Coachmarks.Android.Extensions.GetViewRectangle(_nameEdit),
                                    RelativeLocation = Coachmarks.Core.RelativeLocation.Bottom,
                                    TopOffset = 25
                                },
                                Resource.Drawable.CoachmarksDownArrowRed.ToString(), 0
                            )
                        }
                    }
                }
            };

            sequence.Frame = new Coachmarks.Core.Rectangle(0, 0, rootView.Width, rootView.Height);

            factory.Create(sequence, CoachmarksHelpers.GetPagingOptions());

        }

        /// <summary>
        /// Returns every memory from the current provider.
        /// </summary>
        public List<IGeoMemory> GenerateMemoryList()
        {
            return _bluetoothManager.GetMemoryProvider().GetAllMemories();
        }

        /// <summary>
        /// Re-enables the delete button that HandleDeletePressed disabled.
        /// </summary>
        public void OnDismiss(IDialogInterface dialog)
        {
            if (_choicefrag != null)
            {
                _choicefrag.SetDeleteButtonEnabledState(true);
            }
		}

        public IGeoMemory Memory
        {
            get { return _memory; }
        }
	}
}
