/*
 * Lets the user drag an orb across a touch field to steer a hearing aid's sound-point adjustment,
 * then saves the result into a memory. OnAttach takes the parent activity, OnCreateView wires the
 * views and restores saved state, and OnResume fetches the aid dispenser, soundpoint, memory
 * provider and the memory to edit. LayoutReady measures the field and shows a prompt, whose choice
 * leads to InitializeSoundSpace, which runs the soundpoint's Initialize on a background task
 * behind a progress dialog. Only after that task completes does _soundspaceStarted turn true,
 * which enables dragging and the Done button. Cancel, pause, aid disconnect, active-memory change
 * and the shutdown message all leave through ShutdownAndLeaveSoundPoint, which cancels the token
 * sources, stops background processing and writes the active professional memory back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidApp.Activities;
using AndroidApp.Views;
using evlaLio.Data;
using evlaLio.Common;
using evlaLio.Logic;
using evlaLio.Audiology;
using evlaLio.Bluetooth;
using Android.Text;
using Android.Content;
using Coachmarks.Android;
using Coachmarks.Core.Abstract;

namespace AndroidApp.Fragments
{
	/// <summary>
	/// The fragment is its own touch listener for the sound-space field, and every orb move goes
	/// through OnTouch.
	/// </summary>
	public class SoundspaceFragment : BaseFragment, View.IOnTouchListener
	{
		/// <summary>
		/// Bundle keys for the orb's relative position and the session flags, written in
		/// OnSaveInstanceState and read back in OnCreateView.
		/// </summary>
		const string OrbXRelativePosition = "com.zenrovio.trulink.android.SoundspaceFragment.OrbX";
		const string OrbYRelativePosition = "com.zenrovio.trulink.android.SoundspaceFragment.OrbY";
		const string OrbMoved = "com.zenrovio.trulink.android.SoundspaceFragment.OrbMoved";
		const string SoundSpaceStarted = "com.zenrovio.trulink.android.SoundspaceFragment.SoundSpaceStarted";
		const string ShowingCoachmarks = "com.zenrovio.trulink.android.SoundspaceFragment.ShowingCoachmarks";
		View _root;
		RelativeLayout _soundSpaceField;
		SoundspaceOrb _soundspaceOrb;
		ISoundspaceParent _parent;
		/// <summary>
		/// Recreated on each OnResume and cancelled in ShutdownAndLeaveSoundPoint; its token guards
		/// the prompt, the initialization task and both of its continuations.
		/// </summary>
		private CancellationTokenSource _soundpointInitializationTokenSource;
		/// <summary>
		/// Passed with every Interpolate call so a shutdown can cancel pending soundpoint writes.
		/// </summary>
		private CancellationTokenSource _soundpointWriteTokenSource;
		/// <summary>
		/// Set only by the success continuation of the initialization task; read through
		/// AllowInterpolation.
		/// </summary>
		bool _soundspaceStarted;
		/// <summary>
		/// True once the orb has been moved by touch or restored from a bundle; it decides whether
		/// Cancel asks for confirmation and whether InitializeSoundSpace restores the saved
		/// position.
		/// </summary>
		bool _moved;
		ImageButton _helpButton;
		Button _cancelButton;
		Button _doneButton;
		Coachmarks.Core.Abstract.ICoachmarksFactory _factory; 
		View _placeholderCenter;
		evlaLio.Common.Android.GenericMessageListener _soundPointShutdownListener;
		/// <summary>
		/// The active memory when _memoryIndex is -1, otherwise the memory with that index, or null
		/// when none has it.
		/// </summary>
		evlaLio.Data.IGeoMemory _memoryForEdit;
		int _memoryIndex;

		bool _updateCustom;
		float _savedRelativeX;
		float _savedRelativeY;
		bool _isCancelledSession = false;

		ISoundpoint _soundPoint;
		evlaLio.Common.FittingSide _side;
		IMemoryProvider _memoryProvider;
		SoundPointInterpolationManager _soundPointManager;
		IFittingDispenser _aids;
		bool _initialized;
		/// <summary>
		/// Touch bounds in view pixels; MaxX and MaxY come from SetAcceptableDimensions, while MinX
		/// and MinY keep their default of 0.
		/// </summary>
		float MinX;
		float MinY;
		float MaxX;
		float MaxY;
		bool _dimensionsSet;
		/// <summary>
		/// Orb position captured once after layout; it serves as both the offset and the scale for
		/// the stored sound-point coordinates.
		/// </summary>
		Android.Graphics.PointF _soundPointViewOrigin;
		Progress<SoundPointInitializationProgress> _loadingProgress;
		ProgressDialog _dialog;
		bool _isShowingCoachmarks;

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// _parent is set in OnAttach, which runs before this; an index of -1 makes OnResume
			// edit the active memory.
			_memoryIndex = _parent.MemoryIndex;

			_root = inflater.Inflate(Resource.Layout.fragment_soundspace_v2, container, false);

			_soundspaceOrb = _root.FindViewById<SoundspaceOrb>(Resource.Id.stupidEffingOrb);
			_soundSpaceField = _root.FindViewById<RelativeLayout>(Resource.Id.soundSpaceContainer);
			_soundSpaceField.SetOnTouchListener(this);
			_helpButton = _root.FindViewById<ImageButton>(Resource.Id.helpButton);
			_helpButton.SetVisible(); 
			
			_cancelButton = _root.FindViewById<Button>(Resource.Id.cancelButton);

			_doneButton = _root.FindViewById<Button>(Resource.Id.doneButton);

			_placeholderCenter = _root.FindViewById<View>(Resource.Id.placeholder);
			_placeholderCenter.Visibility = ViewStates.Invisible;

			_doneButton.Enabled = false;
			_isCancelledSession = false;

			// When the shutdown-soundpoint event arrives, the session is left and the user goes
			// home.
			_soundPointShutdownListener = new evlaLio.Common.Android.GenericMessageListener(evlaLio.Common.Constants.ShutdownSoundpointEvent);
			_soundPointShutdownListener.MessagedReceived += this.HandleMessagedReceived;

			_factory = new Coachmarks.Android.AndroidCoachmarkFactory(this.Activity);
			_factory.Dismissed += HandleDismissed;

			_helpButton.Click += HandleHelpClicked;
			_cancelButton.Click += HandleCancelClicked;
			_doneButton.Click += HandleSaveClicked;

			_soundspaceOrb.StartPulsating();
			_moved = false; 

			this._fragmentRoot = _root;
			_initialized = false;
			_updateCustom = false;
			// Restores the orb's relative position and flags after recreation; on a first creation
			// they keep their defaults.
			if (savedInstanceState != null)
			{
				_savedRelativeX = savedInstanceState.GetFloat(OrbXRelativePosition);
				_savedRelativeY = savedInstanceState.GetFloat(OrbYRelativePosition);
				_moved = savedInstanceState.GetBoolean(OrbMoved);
				_soundspaceStarted = savedInstanceState.GetBoolean(SoundSpaceStarted);
				_isShowingCoachmarks = savedInstanceState.GetBoolean(ShowingCoachmarks);
			}
			// Redraws coachmarks that were showing before recreation; they are refreshed again
			// once the placeholder has been laid out.
			if (_isShowingCoachmarks)
			{
				RefreshCoachmarks();
			}
			Logger.AnalyticsScreenEvent("SoundPointScreen"); 

			// Coachmark positions use the placeholder's on-screen rectangle, which is only known
			// after layout.
			_placeholderCenter.LayoutChange += HandleDoneButtonLayoutChanged;

			return _root;
		}

		public override void OnSaveInstanceState(Bundle outState)
		{
			base.OnSaveInstanceState(outState);

			// Stored as relative -1..1 values so the position survives a size change, e.g. orb X
			// 270 with MaxX 540 gives 2*0.5-1 = 0.
			outState.PutFloat(OrbXRelativePosition, RelativeX(_soundspaceOrb.GetX(), MaxX));
			outState.PutFloat(OrbYRelativePosition, RelativeY(_soundspaceOrb.GetY(), MaxY));
			outState.PutBoolean(OrbMoved, _moved);
			outState.PutBoolean(SoundSpaceStarted, _soundspaceStarted);
			outState.PutBoolean(ShowingCoachmarks, _isShowingCoachmarks);
		}

		public void HandleDoneButtonLayoutChanged (object sender, EventArgs e)
		{
			// Detaches itself so the refresh runs only on the first layout pass.
			_placeholderCenter.LayoutChange -= HandleDoneButtonLayoutChanged;

			if (_isShowingCoachmarks)
			{
				RefreshCoachmarks();
			}
		}

		void HandleSaveClicked(object sender, EventArgs e)
		{
			HandleSavePressed();
		}

		void HandleCancelClicked(object sender, EventArgs e)
		{
			// The progress dialog's Close button also routes here, so the dialog is dismissed
			// before any cancel prompt appears.
			StopProgress();
			HandleCancelPressed();
		}

		void HandleHelpClicked(object sender, EventArgs e)
		{
			ToggleCoachmarks();
			Logger.AnalyticsEvent("CoachmarksSoundSpaceEvent");
		}

		void HandleDismissed(object sender, EventArgs e)
		{
			_isShowingCoachmarks = false;
		}

		/// <summary>
		/// Any message on this listener leaves the session, whatever its text.
		/// </summary>
		void HandleMessagedReceived(object sender, evlaLio.Common.StringEventArgs e)
		{
			ShutdownAndLeaveSoundPoint(true);
		}

		protected override void LayoutReady ()
		{
			// Nothing is measured or prompted for a cancelled session; OnResume sends the parent
			// back instead.
			if (!_isCancelledSession) {
				this.SetAcceptableDimensions();
				ShowPromptBeforeSoundSpaceInit();
			}
		}

		public override void OnResume()
		{
			base.OnResume();
			if (_isCancelledSession) {
				_parent.CancelSoundspacing ();
			} else {
				ConnectionState.Instance.Bluetooth.ResetConnectionSpeed(ConnectionSpeed.Fast);
				_parent.SetHelpIconVisibility(true);
				_aids = ConnectionState.Instance.AidDispenser;
				_aids.SetNoiseControl(false);
				// The interpolation manager and the aid event handlers are set up once per
				// fragment instance, while the token sources, soundpoint, provider, side and
				// memory are fetched again on every resume.
				if (!_initialized)
				{
					_soundPointManager = new SoundPointInterpolationManager();
					_aids.AidDisconnected += this.HandleAidChangeBackOut;
					_aids.ActiveMemoryChanged += this.HandleAidChangeBackOut;
					_initialized = true;
				}
				// New sources are needed because ShutdownAndLeaveSoundPoint may have cancelled the
				// previous ones.
				_soundpointInitializationTokenSource = new CancellationTokenSource();
				_soundpointWriteTokenSource = new CancellationTokenSource();
				_soundPoint = _aids.GetSoundpoint();
				_memoryProvider = _aids.GetMemoryProvider();
				_side = _aids.ActiveSide;
				if (_memoryIndex == -1)
				{
					_memoryForEdit = _memoryProvider.ActiveMemory;
				}
				else
				{
					_memoryForEdit = _memoryProvider.GetAllMemories().FirstOrDefault(m => m.MemoryIndex == _memoryIndex);
				}
				_soundPointManager.StartBackgroundProcessing();
			}
		}

		void HandleAidChangeBackOut(object sender, SideEventArgs e)
		{
			// The source is null only after OnDestroyView, so late aid events are ignored then.
			if (_soundpointInitializationTokenSource != null)
			{
				if (_isShowingCoachmarks)
				{
					ToggleCoachmarks();
				}
				// Detached first so this handler runs at most once per subscription.
				_aids.AidDisconnected -= this.HandleAidChangeBackOut;
				_aids.ActiveMemoryChanged -= this.HandleAidChangeBackOut;

				ShutdownAndLeaveSoundPoint(true);
			}
		}

		void HandleActiveMemoryChangedAfterCanceling(object sender, SideEventArgs e)
		{
			// One-shot handler attached in ShutdownAndLeaveSoundPoint just before the professional
			// memory write; it detaches itself, then asks the parent to cancel.
			_aids.ActiveMemoryChanged -= this.HandleActiveMemoryChangedAfterCanceling;
			_parent.CancelSoundspacing();
		}

		public override void OnDestroy()
		{
			base.OnDestroy();

			// The coachmark factory lives as long as the fragment, not the view, so it is released
			// here rather than in OnDestroyView.
			_factory.HandleActivityDestroyed();
			_factory.Dismissed -= HandleDismissed;
			_factory.Dispose();
			_factory = null;
		}

		public override void OnDestroyView()
		{
			base.OnDestroyView();

			// _aids stays null if OnResume only took the cancelled-session branch.
			if (_aids != null)
			{
				_aids.AidDisconnected -= this.HandleAidChangeBackOut;
				_aids.ActiveMemoryChanged -= this.HandleAidChangeBackOut;
			}

			_doneButton.Click -= HandleSaveClicked;
			_cancelButton.Click -= HandleCancelClicked;
			_helpButton.Click -= HandleHelpClicked;

			// With the token sources nulled, HandleAidChangeBackOut ignores events and
			// ShutdownAndLeaveSoundPoint skips cancelling them.
			_soundPoint = null;
			_soundpointInitializationTokenSource = null;
			_soundpointWriteTokenSource = null;
			_soundPointManager = null;
			_soundspaceOrb.Dispose();
			_soundspaceOrb = null;
			_memoryProvider = null;

			_soundPointShutdownListener.MessagedReceived -= this.HandleMessagedReceived;
			_soundPointShutdownListener = null;
		}

		public override void OnAttach(Activity activity)
		{
			base.OnAttach(activity);
			// Null when the activity does not implement ISoundspaceParent.
			_parent = activity as ISoundspaceParent;
		}

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			// Cancels the dispenser's background initialization before this screen starts using
			// the soundpoint.
			ConnectionState.Instance.AidDispenser.CancelBackgroundInitialization(); 
		}

		public override void OnPause()
		{
			base.OnPause();

			// Paired with StartBackgroundProcessing in OnResume; the connection speed likewise
			// goes slow here and fast on resume.
			_soundPointManager.StopBackgroundProcessing();

			ConnectionState.Instance.Bluetooth.ResetConnectionSpeed(ConnectionSpeed.Slow);
	
			///if leaving application and the soundspace is not finished or initialized: revert soundpoint
			if (Build.VERSION.SdkInt >= BuildVersionCodes.N)
			{
				// The session is left only when the app itself is being left: not while coachmarks
				// show, not when the activity is finishing or rotating, and on N and later not in
				// multi-window mode, a check that exists only from API 24.
				if (!_isShowingCoachmarks && !Activity.IsFinishing && !Activity.IsChangingConfigurations && !Activity.IsInMultiWindowMode)
				{
					ShutdownAndLeaveSoundPoint(true);
				}
			}
			else
			{
				if (!_isShowingCoachmarks && !Activity.IsFinishing && !Activity.IsChangingConfigurations)
				{
					ShutdownAndLeaveSoundPoint(true);
				}
			}
		}
        
		private void SetAcceptableDimensions()
		{
			// Runs once; a height of 0 means layout is not measured yet, and a later LayoutReady
			// tries again.
			if (_dimensionsSet || _root.Height == 0)
			{
				return;
			}
            
			_soundPointViewOrigin = new Android.Graphics.PointF(_soundspaceOrb.GetX(), _soundspaceOrb.GetY());

			// Width comes from the root view and height from the field itself.
			MaxX = _root.Width;
			MaxY = _soundSpaceField.Height;

			_dimensionsSet = true;
		}

		public bool OnTouch(View v, MotionEvent e)
		{
            
			// Only Down and Move update the orb; returning true consumes every event so the field
			// keeps receiving the gesture.
			if (e.Action == MotionEventActions.Move || e.Action == MotionEventActions.Down)
			{
				UpdateSoundspacePosition(e.GetX(), e.GetY());
			}
            
			return true;
		}

		private void UpdateSoundspacePosition(float x, float y)
		{
			// Touches are ignored until initialization has completed, and outside the open range
			// (MinX,MaxX) by (MinY,MaxY).
			if (!AllowInterpolation || !IsInBounds(x, y))
			{
				return;
			}
			_moved = true;
			_soundspaceOrb.SetPosition(x, y);
			// The manager gets relative coordinates; the write token lets a shutdown cancel writes
			// it has queued.
			_soundPointManager.Interpolate(_soundPoint, RelativeX(x, MaxX), RelativeY(y, MaxY), _soundpointWriteTokenSource);
		}

		/// <summary>
		/// Maps 0..width to -1..1 from left to right, e.g. x 135 with width 540 gives 2*0.25-1 =
		/// -0.5.
		/// </summary>
		private float RelativeX(float xMapPosition, float width)
		{
			return 2f * (xMapPosition / width) - 1f;
		}

		/// <summary>
		/// Y is inverted so the top is 1 and the bottom -1, e.g. y 100 with height 400 gives 1-0.5
		/// = 0.5.
		/// </summary>
		private float RelativeY(float yMapPosition, float height)
		{
			return 1f - 2f * (yMapPosition / height);
		}

		/// <summary>
		/// Inverse of RelativeX, e.g. -0.5 with width 540 gives 540*0.5/2 = 135.
		/// </summary>
		private float AbsoluteX(float xRelative, float width)
		{
			return width * (1f + xRelative)/2f;
		}

		/// <summary>
		/// Inverse of RelativeY, e.g. 0.5 with height 400 gives 400*0.5/2 = 100.
		/// </summary>
		private float AbsoluteY(float yRelative, float height)
		{
			return height * (1f - yRelative) / 2f;
		}

		private bool IsInBounds(float x, float y)
		{
			return x > MinX && x < MaxX && y > MinY && y < MaxY;
		}
        
		private void StartProgress(string message)
		{
			// Any previous dialog is dismissed first so only one progress dialog exists at a time.
			RunOnUiSafe(() =>
			    {
					if (_dialog != null)
					{
						_dialog.Dismiss();
						_dialog.Dispose();
						_dialog = null;
					}

					// A new Progress<T> posts its reports to the synchronization context that is
					// current when it is created.
					_loadingProgress = new Progress<SoundPointInitializationProgress>();
					_loadingProgress.ProgressChanged += this.HandleProgressChanged;

				    _dialog = new ProgressDialog(Activity, Resource.Style.Base_Theme_AppCompat_Light_Dialog);
					_dialog.SetTitle(message);
				    _dialog.SetProgressStyle(ProgressDialogStyle.Horizontal);
				    _dialog.Progress = 0;
					_dialog.SetCanceledOnTouchOutside(false);
				    _dialog.Max = 100;
				    _dialog.SetProgressNumberFormat(null);
				    _dialog.SetProgressPercentFormat(null);
				    // Close routes to the same handler as the Cancel button and stays hidden until
				    // reading completes.
				    _dialog.SetButton((int)DialogButtonType.Positive, Resources.GetString(Resource.String.Close_button),
					   this.HandleCancelClicked);
					_dialog.Show();
				    _dialog.GetButton((int)DialogButtonType.Positive).SetInvisibleStay();
			    });
		}

		private void HandleProgressChanged(object sender, SoundPointInitializationProgress progressReport)
		{
			// PercentComplete is a fraction scaled to the dialog's Max of 100, e.g. 0.42 gives 42.
			_dialog.Progress = (int) (progressReport.PercentComplete*100f);
            
			// The Close button appears only once the read phase has finished.
			if (!progressReport.ReadComplete)
			{
				return;
			}
			
			_dialog.GetButton((int)DialogButtonType.Positive).SetVisible();
			_dialog.Show();
		}

		private void StopProgress()
		{
			RunOnUiSafe(() =>
			{
				if (_dialog != null)
				{
					// Fills the bar before dismissing and detaches the progress handler so later
					// reports are dropped.
					_dialog.Progress = _dialog.Max;
					_dialog.Dismiss();
					_loadingProgress.ProgressChanged -= this.HandleProgressChanged;
				}
			});
		}

		void ShowPromptBeforeSoundSpaceInit()
		{
			// No prompt is shown once the session has been shut down.
			if (_soundpointInitializationTokenSource.Token.IsCancellationRequested) { return; }
            
			// EditFavorite gets a two-option prompt; EditPersonal, PairingFlow and QuickStartFlow
			// get three options; any other start state initializes directly.
			if(_parent.StartState == ScenarioStartStates.EditFavorite)
			{
				// Stays false until an option is chosen, which holds back first-time coachmarks.
				_promptDismissed = false;
				AndroidUtils.ShowPromptWithTwoOptions(Activity,
					StringProvider.GetString("create_new_title"),
					String.Format(StringProvider.GetString("create_new_message"), _memoryForEdit.Name),
					Resources.GetString(Resource.String.Ok),
					Resources.GetString(Resource.String.Cancel),
					() => {_promptDismissed = true; InitializeSoundSpace(); },
					() => {_promptDismissed = true; ShutdownAndLeaveSoundPoint(true, false); },
					false, null
				);

			} else if (_parent.StartState == ScenarioStartStates.EditPersonal || 
			           _parent.StartState == ScenarioStartStates.PairingFlow || 
			           _parent.StartState == ScenarioStartStates.QuickStartFlow) {
				AndroidUtils.ShowPromptWithThreeOptions(Activity,
				                                        StringProvider.GetString ("create_new_title"),
				                                        String.Format (Resources.GetString (Resource.String.Edit_custom_changes_message), _memoryForEdit.Name),
				                                        Resources.GetString (Resource.String.Close_button),
				                                        Resources.GetString (Resource.String.SoundSpace_Create_new_button),
				                                        Resources.GetString (Resource.String.No),
				                                        () => {
					// Close leaves with needsToCancel false, so CancelSoundpoint is not called.
					ShutdownAndLeaveSoundPoint (true, false);
				},
				                                        () => {
					// Create new sets _updateCustom before starting; No starts without it.
					_updateCustom = true;
					InitializeSoundSpace ();
				},
				                                        () => {
					InitializeSoundSpace ();
				},
				                                        false);

			} 
			else
			{
				InitializeSoundSpace();
			}
		}
        
		private void InitializeSoundSpace()
		{

			// Created unstarted, and started only when the session has not begun; its token stops
			// it from running if cancelled before it starts.
			Task soundPointInitializationTask = new Task(() => {
			    _soundPoint.Initialize(_side, _memoryForEdit.ToSoundpointProvider(), _soundpointInitializationTokenSource.Token, _loadingProgress);
		    }, _soundpointInitializationTokenSource.Token);

			// UpdateSoundspacePosition moves the orb only when _soundspaceStarted is already true
			// and the point is in bounds.
			if (_moved)
			{
				var soundSpaceX = AbsoluteX(_savedRelativeX, MaxX);
				var soundSpaceY = AbsoluteY(_savedRelativeY, MaxY);
				UpdateSoundspacePosition(soundSpaceX, soundSpaceY);
			}
			else {
				// Inverse of the save formula in SaveSoundpointSettingsAsNewProgram, e.g. origin
				// (200,300) with stored (0.5,-0.2) gives (300,240).
				var newX = _soundPointViewOrigin.X;
				var newY = _soundPointViewOrigin.Y;
				newX = newX + (_soundPointViewOrigin.X * (float)_memoryForEdit.SoundPointXCoordinate);
				newY = newY + (_soundPointViewOrigin.Y * (float)_memoryForEdit.SoundPointYCoordinate);
				_soundspaceOrb.SetPosition(newX, newY);
			}
			// After a recreation the session is already started, so Done is enabled at once and
			// the task is never started.
			if (_soundspaceStarted)
			{
				_doneButton.Enabled = true;
			}
			else
			{
				StartProgress(Resources.GetString(Resource.String.Soundpoint_Progress_Title));
				soundPointInitializationTask.Start();
			}

			// Success path: runs on the current synchronization context only when the task ran to
			// completion, then re-checks cancellation before enabling Done.
			soundPointInitializationTask.ContinueWith(a => {
			    StopProgress();

			    RunOnUiSafe(() => {
				    if (_soundpointInitializationTokenSource.IsCancellationRequested) { return; }

				    _soundspaceStarted = true;
				    _doneButton.Enabled = true;
					ShowCoachMarksIfFirstTime();
			    });

		    }, _soundpointInitializationTokenSource.Token,
	            TaskContinuationOptions.OnlyOnRanToCompletion,
	            TaskScheduler.FromCurrentSynchronizationContext());
 
			// Fault path: logs, closes the dialog and leaves the session.
			soundPointInitializationTask.ContinueWith(a =>
			    {
				    Logger.Debug("Problem initializing SoundSpace");

				    StopProgress();

				    ShutdownAndLeaveSoundPoint(true);

			    }, _soundpointInitializationTokenSource.Token,
	            TaskContinuationOptions.OnlyOnFaulted,
	            TaskScheduler.FromCurrentSynchronizationContext());
		}

		void ShowCoachMarksIfFirstTime()
		{
			// Requires both a completed initialization and a prompt choice.
			if (!_soundspaceStarted || !_promptDismissed)
			{
				return;
			}
			
			// The first-time check is keyed by the app's version name, and coachmarks are only
			// toggled on when they are not already showing.
			if (CoachmarksHelpers.IsFirstTimeIn(UIConstants.FirstTimeInSoundpoint, Context.PackageManager.GetPackageInfo(Context.PackageName, 0).VersionName)
				&& !_isShowingCoachmarks)
			{
				ToggleCoachmarks();
			}

		}

		/// <summary>
		/// Commits the soundpoint, copies its results, coordinates and the aid's tinnitus and noise
		/// settings into memoryToEdit, saves it and returns its index; any exception is logged and
		/// rethrown.
		/// </summary>
		int SaveSoundpointSettingsAsNewProgram(IGeoMemory memoryToEdit)
		{
			int result;
			
			try
			{
				// Background interpolation stops before the commit so no further writes run during
				// it.
				_soundPointManager.StopBackgroundProcessing();

				ISoundpointResults soundPointResults = _soundPoint.CommitSoundpoint();
				var originX = _soundPointViewOrigin.X;
			    var originY = _soundPointViewOrigin.Y;
			    // Offset from the origin divided by the origin, e.g. orb X 300 with origin X 200
			    // gives 0.5.
			    var soundX = (_soundspaceOrb.GetX() - originX) / _soundPointViewOrigin.X;
			    var soundY = (_soundspaceOrb.GetY() - originY) / _soundPointViewOrigin.Y;
				
				// Index used to read the tinnitus and noise settings: the custom index when the
				// active memory is user-created, otherwise its own index.
				result = _memoryProvider.ActiveMemory.IsUserCreated ? Constants.CustomMemoryIndex : _memoryProvider.ActiveMemory.MemoryIndex;
				
				///save coordinates also in active memory of Binaural Geo Memory provider
				if (memoryToEdit is BinauralGeoMemory) {
					(memoryToEdit as BinauralGeoMemory).SetFootprint(soundPointResults.GetSerializedMemory(FittingSide.Left), soundPointResults.GetSerializedMemory(FittingSide.Right));
					
					(memoryToEdit as BinauralGeoMemory).SetParentIndex(soundPointResults.GetParentIndex(FittingSide.Left), soundPointResults.GetParentIndex(FittingSide.Right));

					(memoryToEdit as BinauralGeoMemory).SoundPointXCoordinate = soundX;
					(memoryToEdit as BinauralGeoMemory).SoundPointYCoordinate = soundY;
					// Binaural memories take the footprint, parent index and tinnitus speed per
					// side; other memories take only the active side's.
					int tinnitusSpeedLeft = _aids.GetTinnitusSelectedSpeed(FittingSide.Left, result);
		            int tinnitusSpeedRight = _aids.GetTinnitusSelectedSpeed(FittingSide.Right, result);
					(memoryToEdit as BinauralGeoMemory).SetTinnitusSpeed(tinnitusSpeedLeft, tinnitusSpeedRight);
				} else {
					memoryToEdit.Footprint = soundPointResults.GetSerializedMemory(ConnectionState.Instance.AidDispenser.ActiveSide);
					memoryToEdit.ParentIndex = soundPointResults.GetParentIndex(ConnectionState.Instance.AidDispenser.ActiveSide);

					memoryToEdit.SoundPointXCoordinate = soundX;
					memoryToEdit.SoundPointYCoordinate = soundY;
					
					memoryToEdit.TinnitusSpeed = _aids.GetTinnitusSelectedSpeed(_aids.ActiveSide, result);
				}
				memoryToEdit.WindNoiseLevel = ConnectionState.Instance.AidDispenser.GetNoiseManagementLevel(NoiseManagementType.WindNoise, result);
				memoryToEdit.SpeechAndNoiseLevel = ConnectionState.Instance.AidDispenser.GetNoiseManagementLevel(NoiseManagementType.SpeechInNoise, result);
				memoryToEdit.MachineNoiseLevel = ConnectionState.Instance.AidDispenser.GetNoiseManagementLevel(NoiseManagementType.MachineNoise, result);
				memoryToEdit.Directionality = ConnectionState.Instance.AidDispenser.GetNoiseManagementLevel(NoiseManagementType.Directionality, result);

				// Every custom memory's on-aid flag is cleared and this memory's too, before it is
				// saved.
				_memoryProvider.GetMemoryStore().SetAllCustomsToNotOnHearingAid();

				memoryToEdit.IsOnHearingAid = false;						
				
				_memoryProvider.GetMemoryStore().SaveMemory(memoryToEdit); 

				var eventName = "MemoryNameToSoundSpaceCoordinatedEvent";
				var eventProperties = new Dictionary<string, string>();
				// The key is the coordinate pair and the value is the memory's name.
				eventProperties.Add($"{memoryToEdit.SoundPointXCoordinate}, {memoryToEdit.SoundPointYCoordinate}", 
				                    memoryToEdit.Name);
				Logger.AnalyticsEvent(eventName, eventProperties);
				if (memoryToEdit is BinauralGeoMemory) {
					var paramsGeo = new Dictionary<string, string>() {
						{"spx", memoryToEdit.SoundPointXCoordinate.ToString()},
						{"spy", memoryToEdit.SoundPointYCoordinate.ToString()}
					};
					if (memoryToEdit.IsAutoLocationEnabled) {
						Logger.AnalyticsEvent ("SoundPointCustomGeoAutoMemorySaved", paramsGeo);
					} else {
						Logger.AnalyticsEvent ("SoundPointCustomGeoManualMemorySaved", paramsGeo);
					}
				} else {
					Logger.AnalyticsEvent ("SoundPointCustomNoGeoMemorySaved");
				}
			}
			catch (Exception ex)
			{
				Logger.Error("in SaveSoundpointSettingsAsNewProgram, exception is " + ex.Message);
				throw;
			}

			// Returns the saved memory's index, not result.
			return memoryToEdit.MemoryIndex;
		}
         
		private bool AllowInterpolation
		{
			// Dragging drives interpolation only after initialization has completed.
			get { return _soundspaceStarted; }
		}
        
		public void HandleCancelPressed()
		{
			// A moved orb asks for confirmation before leaving; otherwise the session ends at once
			// and is marked finished for this memory.
			if (_moved)
			{
				var unsavedChangesWarning = StringProvider.GetString("quit_soundpoint_with_favorite_message");
				AndroidUtils.ShowPromptWithTwoOptions(Activity,
				                                      StringProvider.GetString("quit_soundpoint_title"),
				                                      unsavedChangesWarning,
				                                      StringProvider.GetString("Ok"),
				                                      StringProvider.GetString("Cancel"),
				                                      ()=> { ShutdownAndLeaveSoundPoint(true); }, null, true, null);
			}
			else
			{
				ShutdownAndLeaveSoundPoint(true);
				CustomMemoryHelper.SoundspaceSessionFinishedWithCustom(_memoryForEdit.MemoryIndex);
			}
		}

		private void HandleSavePressed()
		{
			
			// The first session from this memory saves into the active custom memory on Yes;
			// otherwise No overwrites the active custom memory and Create new saves into a new
			// user memory, passing false to DoneSoundspacing.
			if (CustomMemoryHelper.FirstTimeSoundspacingFromMemory(_memoryForEdit.MemoryIndex))
			{
				AndroidUtils.ShowPromptWithTwoOptions(Activity,
													  StringProvider.GetString("save_soundpoint_settings_title"),
													  String.Format(Resources.GetString(Resource.String.save_soundpoint_edit_favorite_message), _memoryForEdit.Name),
													  Resources.GetString(Resource.String.Yes),
													  Resources.GetString(Resource.String.Close_button),
													  () => 
				                                      {
															int indexOfNewMemory = SaveSoundpointSettingsAsNewProgram(_memoryProvider.ActiveCustomMemory);
															_parent.DoneSoundspacing(indexOfNewMemory, true);
															CustomMemoryHelper.SoundspaceSessionFinishedWithCustom(_memoryForEdit.MemoryIndex);
				                                      },
													  null, true, null);
			}
			else 
			{
				AndroidUtils.ShowPromptWithThreeOptions(Activity,
					StringProvider.GetString("save_soundpoint_settings_title"),
					string.Format(Resources.GetString(Resource.String.Edit_custom_changes_message),
								  _memoryForEdit.Name),
					Resources.GetString(Resource.String.Close_button),
					Resources.GetString(Resource.String.No),
					Resources.GetString(Resource.String.SoundSpace_Create_new_button),
					null,
					() => 
		            {
						int indexOfNewMemory = SaveSoundpointSettingsAsNewProgram(_memoryProvider.ActiveCustomMemory);
						_parent.DoneSoundspacing(indexOfNewMemory, true);
		            },
					() => 
		            {
						int memoryIndexSaved = SaveSoundpointSettingsAsNewProgram(GeoMemoryUtilities.CreateNewUserMemory(this._memoryProvider.GetMemoryStore()));
						_parent.DoneSoundspacing(memoryIndexSaved, false);
		            },
					true);
			}
		}
        
		private void ShutdownAndLeaveSoundPoint(bool goHome, bool needsToCancel = true)
		{
			// The initialization token is cancelled only while initialization is unfinished; the
			// write token is always cancelled.
			if (!_soundspaceStarted && _soundpointInitializationTokenSource != null)
			{
				_soundpointInitializationTokenSource.Cancel();
			}
			if (_soundpointWriteTokenSource != null)
			{
				_soundpointWriteTokenSource.Cancel();
			}
			// Detached so that a later ActiveMemoryChanged reaches only the one-shot handler
			// attached below rather than this shutdown again.
			_aids.ActiveMemoryChanged -= this.HandleAidChangeBackOut;

			_soundPointManager.StopBackgroundProcessing();
			
			if (_isShowingCoachmarks)
			{
				ToggleCoachmarks();
			}
			// Callers pass false when the soundpoint should not be cancelled, as in the prompt's
			// Close and Cancel options.
			if (needsToCancel)
			{
				_soundPoint.CancelSoundpoint();
            }
			
			if (goHome)
			{
				// The one-shot handler is attached before the write; the write itself takes a
				// default token, so it cannot be cancelled.
				_aids.ActiveMemoryChanged += this.HandleActiveMemoryChangedAfterCanceling;
				_parent.CancelSoundspacing();
				_aids.WriteActiveMemoryToAllPeripherals(_memoryProvider.ActiveProfessionalMemory.MemoryIndex, false, default(CancellationToken));
				_parent.CancelSoundspacing();
			}
		}

		void RefreshCoachmarks()
		{
			// The factory is null after OnDestroy.
			if (_factory == null)
			{
				return;
			}

			// Redraws the sequence framed to the root view's current size.
			_factory.Refresh(
				new Coachmarks.Core.Sequence()
				{
					Scences = GetScenes(),
					Frame = new Coachmarks.Core.Rectangle(0, 0, _root.Width, _root.Height),
				},
				CoachmarksHelpers.GetPagingOptions(),
				null); 
		}

		/// <summary>
		/// Three scenes, each a label placed below the placeholder with a -40 offset, the third
		/// adding an arrow graphic above the Done button; the rectangles are read at call time, so
		/// layout must be complete.
		/// </summary>
		List<Coachmarks.Core.Scene> GetScenes()
		{
			List<Coachmarks.Core.Scene> scenes = new List<Coachmarks.Core.Scene>();
			
			scenes.Add(new Coachmarks.Core.Scene()
			{
				Elements = new List<Coachmarks.Core.Abstract.IElement>() { 
					new Coachmarks.Core.UI.Label(
						text: StringProvider.GetString("CM_SS_Page1"),
						position: new Coachmarks.Core.ElementPosition()
						{
							RelativeParent = _placeholderCenter.GetViewRectangle(),
							RelativeLocation = Coachmarks.Core.RelativeLocation.BottomOf,
							TopOffset = -40
						},
						textOptions: CoachmarksHelpers.GetTextOptions(),
						backgroundOptions: CoachmarksHelpers.GetBackgroundOptions()
					)
				}
			});
						
			scenes.Add(new Coachmarks.Core.Scene()
		    {
				Elements = new List<Coachmarks.Core.Abstract.IElement>() { 
					new Coachmarks.Core.UI.Label(
						text: StringProvider.GetString("CM_SS_Page2"),
						position: new Coachmarks.Core.ElementPosition()
						{
							RelativeParent = _placeholderCenter.GetViewRectangle(),
							RelativeLocation = Coachmarks.Core.RelativeLocation.BottomOf,
							TopOffset = -40
						},
						textOptions: CoachmarksHelpers.GetTextOptions(),
						backgroundOptions: CoachmarksHelpers.GetBackgroundOptions())
				}
		    });

			scenes.Add(new Coachmarks.Core.Scene()
		    {	
				Elements = new List<Coachmarks.Core.Abstract.IElement>() { 
					new Coachmarks.Core.UI.Label(
						text: StringProvider.GetString("CM_SS_Page3"),
						position: new Coachmarks.Core.ElementPosition()
						{
							RelativeParent = _placeholderCenter.GetViewRectangle(),
							RelativeLocation = Coachmarks.Core.RelativeLocation.BottomOf,
							TopOffset = -40
						},
						textOptions: CoachmarksHelpers.GetTextOptions(),
						backgroundOptions: CoachmarksHelpers.GetBackgroundOptions()),
					new Coachmarks.Core.UI.Graphic(
						position: new Coachmarks.Core.ElementPosition()
						{
							RelativeParent = _doneButton.GetViewRectangle(),
							RelativeLocation = Coachmarks.Core.RelativeLocation.TopOf,
							TopOffset = 5
						},
						filepath: Resource.Drawable.arrow_down.ToString(),
						rotation: 0)
				}
		    });
			return scenes;
		}
		
		/// <summary>
		/// The flag flips after acting; HandleDismissed also clears it when the user dismisses the
		/// coachmarks.
		/// </summary>
		void ToggleCoachmarks()
		{
			if (_isShowingCoachmarks)
			{
				_factory.Dismiss();
			}
			else
			{
				ShowCoachmarks();
			}
			_isShowingCoachmarks = !_isShowingCoachmarks;
		}

		void ShowCoachmarks()
		{
			// Builds a new sequence from the current scenes and the root view's frame.
			_factory.Create(
				new Coachmarks.Core.Sequence()
				{
					Scences = GetScenes(),
					Frame = new Coachmarks.Core.Rectangle(0, 0, _root.Width, _root.Height),
				},
				CoachmarksHelpers.GetPagingOptions(),
				null, 0); 
		}

		/// <summary>
		/// Starts true, so flows that never show the EditFavorite prompt still allow first-time
		/// coachmarks.
		/// </summary>
		bool _promptDismissed = true;
	}
}
