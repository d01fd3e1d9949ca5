/*
 * Runs the remote control screen: two per-side volume sliders, a slide pad that moves both sides
 * at once, a mute button, a noise control button and a label with the active memory name. User
 * input on these views goes to the remote control manager taken from ConnectionState, and the
 * manager's events come back to set visibility, enablement, volume and mute state. The manager is
 * hooked in OnCreateView and OnResume and unhooked in OnPause, Dispose and OnDestroy. Coachmarks
 * are shown in two steps: a request opens the What's New dialog, and the coachmarks are created
 * when the dialog finishes and the center and mute views have been measured. Pending and dialog
 * flags are carried across recreation in the saved state bundle.
 */
using System;
using Android.Views;
using Android.Widget;
using evlaLio.CoreService.Android;
using evlaLio.Logic;
using evlaLio.Common;
using AndroidApp.Views;
using System.Threading.Tasks;
using Android.Graphics;
using Coachmarks.Core;
using Android.Support.V7.App;
using Coachmarks.Android;
using Android.Support.V4.App;
using Coachmarks.Core.Abstract;
using AndroidApp.Adapters;
using System.Collections.Generic;
using Android.OS;
using Coachmarks.Core.UI;
using AndroidApp.Activities;
using Android.App;
using Coachmarks.Google;

namespace AndroidApp.Fragments
{
	/// <summary>
	/// Implements the What's New dialog listener so the dialog can call OnFinishWhatsNewDialog,
	/// which is what actually creates the coachmarks. The IMainPage page callbacks are empty.
	/// </summary>
	public class RemoteControlFragment : BaseFragment, WhatsNewFragment.WhatsNewDialogListener, MainPagerAdapter.IMainPage
	{
        /// <summary>
        /// Bundle keys for the saved state. On restore, the coachmarks key is read into
        /// _pendingShowCoachmarks rather than _isShowingCoachmarks, so coachmarks that were visible
        /// at save time are requested again after recreation instead of being assumed still on
        /// screen.
        /// </summary>
        private const string CoachmarksVisibleState = "CoachmarksShowing";
        private const string WhatsNewVisibleState = "WhatsNewShowing";
  
        private IRemoteScreen _parent;
        private View _center;
		private CustomVolumeSlider _rightVolumeSlider;
		private CustomVolumeSlider _leftVolumeSlider;
		private SlidePad _slidePad;
		private ImageButton _muteButton;
		private ImageButton _noiseControlButton;
		/// <summary>
		/// Passed to Setup for both sliders.
		/// </summary>
		public const int Scale = 255;
        private TextView _activeMemoryText;
        private IRemoteControlView _manager;     
        private ScrollView _scrollview;
        
        // states
        private bool _muted;
        private bool _noiseControlOn;
        private bool _showingWhatsNewDialog;
        /// <summary>
        /// True when coachmarks are wanted but not yet created: the fragment was hidden, the What's
        /// New dialog was open, or the center and mute views had zero width. OnHiddenChanged and
        /// RefreshCoachmarks act on this flag later.
        /// </summary>
        private bool _pendingShowCoachmarks;
        /// <summary>
        /// Set as soon as a toggle starts, before the coachmarks are actually created.
        /// ToggleCoachmarks relies on this so that a second toggle dismisses.
        /// </summary>
        private bool _isShowingCoachmarks;
        private ICoachmarksFactory _factory;

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
			Bundle savedInstanceState)
		{ 			
			// attachToRoot is false because the fragment manager adds the returned view to the
			// container itself.
			View view = inflater.Inflate(Resource.Layout.RemoteControlSimple, container, false);
			_rightVolumeSlider = view.FindViewById<CustomVolumeSlider>(Resource.Id.rightVolumeSlider);
            _leftVolumeSlider = view.FindViewById<CustomVolumeSlider>(Resource.Id.leftVolumeSlider);
			_rightVolumeSlider.Setup(Scale, Resource.Color.OrangeAlt);
			_leftVolumeSlider.Setup(Scale, Resource.Color.Orange);
			// Sliders and slide pad start hidden and become visible only through the manager's
			// state change events.
			_leftVolumeSlider.SetVisibility(false);
			_rightVolumeSlider.SetVisibility(false);
            _center = view.FindViewById<View>(Resource.Id.center);
            _activeMemoryText = view.FindViewById<TextView>(Resource.Id.memoryName);

			_slidePad = view.FindViewById<SlidePad>(Resource.Id.stereoPad);
			_slidePad.DoubleTapped += HandleDoubleTapped;
			_slidePad.SetVisibility(false);

            _muteButton = view.FindViewById<ImageButton>(Resource.Id.mute_button);
			// Mute starts Gone and noise control starts removed. HandleMuteButtonStateChanged and
			// HandleNoiseControlChanged show them.
			_muteButton.Visibility = ViewStates.Gone;
            _noiseControlButton = view.FindViewById<ImageButton>(Resource.Id.noise_control_button);
		    _noiseControlButton.SetInvisibleRemove();
			_slidePad.Dragged += HandleDragged;
			_slidePad.TouchDown += HandleTouchDown;
			_leftVolumeSlider.ProgressChanged += HandleLeftProgressChanged;
			_rightVolumeSlider.ProgressChanged += HandleRightProgressChanged;
			_scrollview = view.FindViewById<ScrollView>(Resource.Id.scrollView);

            _muteButton.Click += HandleMuteClicked;
            _noiseControlButton.Click += HandleNoiseControlClicked;
            _activeMemoryText.Click += HandleMemoryNameClicked;
          
          
            // InitManager unhooks before subscribing, so the later call from OnResume does not add
            // a second set of handlers.
            _manager = ConnectionState.Instance.RemoteControlManager; 
            InitManager();

            // Connecting to pending devices runs on the thread pool so that creating the view does
            // not wait for it.
            Task.Run(()=>
			{
				ConnectionState.Instance.ConnectToPendingDevices();          
			});

			_factory = new AndroidCoachmarkFactory(Activity);
			_factory.Dismissed += HandleDismissed;
            _fragmentRoot = view;
            SetMemoryNameFromDispenser();
            // The bundle is null on first creation. Both flags then keep their false defaults.
            if (savedInstanceState != null)
            {
                _pendingShowCoachmarks = savedInstanceState.GetBoolean(CoachmarksVisibleState, false);
                _showingWhatsNewDialog = savedInstanceState.GetBoolean(WhatsNewVisibleState, false);
            }

            // Both layout handlers detach themselves on their first call. This gives
            // RefreshCoachmarks one chance to show deferred coachmarks once the views have sizes.
            _muteButton.LayoutChange += HandleMuteButtonLayoutChanged;
            _center.LayoutChange += HandleCenterLayoutChanged;
			return view;
		}

		public override void OnDetach()
		{
            base.OnDetach();
			// Clearing the parent makes the memory name handler return early and makes the
			// coachmark code skip, since both check _parent for null.
			_parent = null;
		}

		public void HandleAllAidsMemoryChange(object sender, EventArgs e)
		{
			SetMemoryNameFromDispenser();
		}

		/// <summary>
		/// Handler for the manager's SetActiveMemoryName event. It is ignored while detached or
		/// while the parent is writing a memory. An empty name falls back to reading the aids
		/// directly. Differing memories per side show the mix-and-match string instead of a name.
		/// </summary>
		public void SetMemoryNameFromDispenser(object sender, ActiveMemoryNameEventArgs e)
		{
			if (_parent == null || _parent.MemoryWriteInProgress)
			{
				return;
			}

            if (ConnectionState.Instance.AidDispenser != null && ConnectionState.Instance.AidDispenser.ActiveSide != FittingSide.Unknown)
            {
                if (e.Name == string.Empty)
				{
					SetMemoryNameFromDispenser();
				}
                else if (ConnectionState.Instance.AidDispenser.IsTheCurrentMemoryDifferentPerSide())
				{
					_activeMemoryText.Text = Resources.GetString(Resource.String.MemoryMixAndMatch);
				}
				else if (_activeMemoryText != null && IsAdded)
				{
					_activeMemoryText.Text = e.Name;
				}
			} 
			else
			{
				if (_activeMemoryText != null && IsAdded)
				{
                    _activeMemoryText.Text = Resources.GetString(Resource.String.RemoteControlMemoryNone);
				}
			}
		}

		public void SetMemoryNameFromDispenser()
		{
            if (ConnectionState.Instance.AidDispenser != null && ConnectionState.Instance.AidDispenser.ActiveSide != FittingSide.Unknown)
            {
                // Uses the left aid if it exists, otherwise the right one. With both aids present,
                // the left aid's memory name is shown.
                FittingSide fittingSide = ConnectionState.Instance.AidDispenser.LeftAid != null ? FittingSide.Left : FittingSide.Right;
					
				if (_activeMemoryText != null && IsAdded && ConnectionState.Instance.AidDispenser.GetAid(fittingSide) != null)
				{
					_activeMemoryText.Text = ConnectionState.Instance.AidDispenser.GetAid(fittingSide).ActiveMemory.Name;
				} 

				// If the aid has an empty memory name, or no aid text was set, the label falls
				// back to the "none" string.
				if (_activeMemoryText.Text == string.Empty)
				{
                    _activeMemoryText.Text = Resources.GetString(Resource.String.RemoteControlMemoryNone);
				}
			}
			else
			{
				if (_activeMemoryText != null && IsAdded)
				{
                    _activeMemoryText.Text = Resources.GetString(Resource.String.RemoteControlMemoryNone);
				}
			}
		}

		/// <summary>
		/// Restores the memory label to full opacity.
		/// </summary>
		public void StopShowingActiveNameChange(object sender, EventArgs e)
		{
            if (_activeMemoryText != null)
			{
				_activeMemoryText.SetAlpha(1.0f);
			}
		}

        public override void OnSaveInstanceState(Bundle outState)
        {
            
            base.OnSaveInstanceState(outState);
            // The live _isShowingCoachmarks value is saved under the coachmarks key. The restore
            // path reads it back as pending.
            outState.PutBoolean(CoachmarksVisibleState, _isShowingCoachmarks);
            outState.PutBoolean(WhatsNewVisibleState, _showingWhatsNewDialog);
        }

        private void HandleDismissed(object sender, EventArgs e)
		{
			_isShowingCoachmarks = false;
		}

		/// <summary>
		/// The mute state is recomputed from both sliders before the new level for this side is
		/// sent to the manager. Moving a slider up from zero therefore unselects mute.
		/// </summary>
		void HandleRightProgressChanged(object sender, CustomEventArgs.SlideProgressChangedEventArgs e)
		{
			RunOnUiSafe(() =>
		    {        
		        Logger.Debug("trying to Adjusting right volume slider to: " + _rightVolumeSlider.Progress);
		        UpdateMuteButtonAfterChange();
		        _manager.SetDeviceVolume(Side.Right, GetSoundLevelScaled(e.Value), true);
		    });                     
		}


		void HandleLeftProgressChanged(object sender, CustomEventArgs.SlideProgressChangedEventArgs e)
		{           
			RunOnUiSafe(() =>
		    {       
				Logger.Debug("trying to Adjusting left volume slider to: " + _leftVolumeSlider.Progress);		        
		        UpdateMuteButtonAfterChange();
                _manager.SetDeviceVolume(Side.Left, GetSoundLevelScaled(e.Value), true);
		    });        
		}

		private void HandleTouchDown(object sender, EventArgs e)
		{         
            // Called on touch down, before any drag events, so the manager stores its return level
            // before the slide pad changes volumes.
            _manager.StoreReturnLevel(); 
		}

        private void HandleDoubleTapped(object sender, EventArgs e)
        {
			// Double tap resets each side to its power-on gain fraction of Constants.MaxVolume,
			// truncated by the int cast. For example, a gain of 0.5 gives half of MaxVolume,
			// rounded down.
			int leftVolume = (int)(_leftVolumeSlider.PowerOnGain * Constants.MaxVolume);
			int rightVolume = (int)(_rightVolumeSlider.PowerOnGain * Constants.MaxVolume);

			SlidpadChanged(leftVolume, rightVolume, true);
        }

		private void HandleDragged(object sender, CustomEventArgs.SlideProgressFloatChangedEventArgs e)
		{
			// A drag sends the same truncated float to both sides. SlidpadChanged treats it as an
			// adjustment rather than an absolute level.
			SlidpadChanged((int)e.Value, (int)e.Value);
        }

		/// <summary>
		/// With forceToVolume, each slider's progress is set absolutely without animation.
		/// Otherwise AdjustProgress is used. Either way, the sliders' resulting Progress values are
		/// what go to the manager, not the raw input.
		/// </summary>
		private void SlidpadChanged(int leftVolume, int rightVolume, bool forceToVolume = false)
		{
		    RunOnUiSafe(() =>
			{       
				Logger.Debug("trying to Adjusting slidepad to: " + _leftVolumeSlider.Progress);	

				if (forceToVolume)
				{
					_leftVolumeSlider.SetProgress(leftVolume, false);
					_rightVolumeSlider.SetProgress(rightVolume, false);
				}
				else
				{
					_leftVolumeSlider.AdjustProgress(leftVolume);
					_rightVolumeSlider.AdjustProgress(rightVolume);
				}

				UpdateMuteButtonAfterChange();
                _manager.SetDeviceVolume(Side.Left, GetSoundLevelScaled(_leftVolumeSlider.Progress), true);
                _manager.SetDeviceVolume(Side.Right, GetSoundLevelScaled(_rightVolumeSlider.Progress), true);
            });   
        }

        /// <summary>
        /// Empty override; this fragment does no extra work when the base reports layout ready.
        /// </summary>
        protected override void LayoutReady() { }

        #region IRemote implementation    

		/// <summary>
		/// Subscribes every manager event this screen reacts to. Unhooking first makes the method
		/// safe to call more than once.
		/// </summary>
		private void InitManager()
		{
			UnhookManager();
			_manager.MuteButtonStateChanged		 += HandleMuteButtonStateChanged;
			_manager.SlidepadStateChanged	     += HandleSlidepadStateChanged;    
			_manager.VolumeChanged               += HandleVolumeChanged;
			_manager.VolumeSliderStateChanged    += HandleVolumeSliderStateChanged;
			_manager.CheckCoachmarks		     += HandleCheckCoachmarks;
			_manager.DisableControls			 += HandleDisableControls;
            _manager.NoiseControlEnablementChanged += HandleNoiseControlEnablementChanged;
		    _manager.NoiseControlChanged += HandleNoiseControlChanged;
		    _manager.SetActiveMemoryName += SetMemoryNameFromDispenser;
		    _manager.StopShowingActiveNameChange += StopShowingActiveNameChange;
		    _manager.AllAidsMemoryChanged += HandleAllAidsMemoryChange;
		}

		/// <summary>
		/// Must remove exactly the handlers InitManager adds, otherwise the shared manager keeps
		/// references to a paused or destroyed fragment. The null check allows repeated calls.
		/// </summary>
		private void UnhookManager()
		{
			if (_manager != null)
			{
                _manager.MuteButtonStateChanged -= HandleMuteButtonStateChanged;
                _manager.SlidepadStateChanged -= HandleSlidepadStateChanged;
                _manager.VolumeChanged -= HandleVolumeChanged;
                _manager.VolumeSliderStateChanged -= HandleVolumeSliderStateChanged;
                _manager.CheckCoachmarks -= HandleCheckCoachmarks;
                _manager.DisableControls -= HandleDisableControls;
                _manager.NoiseControlEnablementChanged -= HandleNoiseControlEnablementChanged;
			    _manager.NoiseControlChanged -= HandleNoiseControlChanged;
			    _manager.SetActiveMemoryName -= SetMemoryNameFromDispenser;
                _manager.StopShowingActiveNameChange -= StopShowingActiveNameChange;
                _manager.AllAidsMemoryChanged -= HandleAllAidsMemoryChange;
			}
		}

		/// <summary>
		/// Each nullable field is applied only when it has a value, so one event can change
		/// visibility, enablement or power-on gain independently. Side chooses the slider: anything
		/// other than Left goes to the right slider. Content descriptions are refreshed on both
		/// sliders every time.
		/// </summary>
		private void HandleVolumeSliderStateChanged(object sender, VolumeSliderStateChangedEventArgs e)
		{  
		    RunOnUiSafe(() =>
			{
				if (e.IsVisible.HasValue)
				{
					if (e.Side == Side.Left)
					{
						_leftVolumeSlider.SetVisibility(e.IsVisible.Value);
					}
					else
					{			
						_rightVolumeSlider.SetVisibility(e.IsVisible.Value);
					}
				} 

				if (e.IsEnabled.HasValue)
				{    					
					if (e.Side == Side.Left)
					{ 							
						_leftVolumeSlider.Enabled = e.IsEnabled.Value;
					} 
					else
					{				
						_rightVolumeSlider.Enabled = e.IsEnabled.Value;
					}
				}

				if (e.PowerOnGainValue.HasValue)
				{   					
					if (e.Side == Side.Left)
					{
						_leftVolumeSlider.SetPowerOnGainPercentage(e.PowerOnGainValue.Value, e.Side);
					}
					else
					{      							
						_rightVolumeSlider.SetPowerOnGainPercentage(e.PowerOnGainValue.Value, e.Side);
					}
				}

				_leftVolumeSlider.SetContentDescription (e.Side);
				_rightVolumeSlider.SetContentDescription (e.Side);
			});
		}


		/// <summary>
		/// Levels pushed by the manager are applied to the slider for that side, animated only if
		/// the event asks for it.
		/// </summary>
		private void HandleVolumeChanged(object sender, SideVolumeChangedEventArgs e)
		{     
		    RunOnUiSafe(() =>
			{   				
				if (e.Side == Side.Left)
				{   
					_leftVolumeSlider.SetProgress(e.Volume, e.Animate);				
				} 
				else
				{	   
					_rightVolumeSlider.SetProgress(e.Volume, e.Animate);				
				}			
			});
		}
			

		private void HandleSlidepadStateChanged(object sender, SlidepadStateChangedEventArgs e)
		{      
		    RunOnUiSafe(() =>
			{  	                
			    if (e.IsEnabled.HasValue)
			    {
			        _slidePad.Enabled = e.IsEnabled.Value;
			    }

			    if (e.IsVisible.HasValue)
			    {
					_slidePad.SetVisibility(e.IsVisible.Value);
			    }                
			});
		}


		/// <summary>
		/// Copies whichever fields are present into the button and _muted, then calls SetMuteState
		/// so the selection matches.
		/// </summary>
		private void HandleMuteButtonStateChanged(object sender, MuteStateChangedEventArgs e)
		{      
		    RunOnUiSafe(() =>
			{                 
				if (e.IsMuted.HasValue) 
				{
					_muted = e.IsMuted.Value;
				} 

				if (e.MuteButtonEnabled.HasValue)
				{      		
					_muteButton.Enabled = e.MuteButtonEnabled.Value;
				}

				if (e.MuteButtonVisible.HasValue)
				{			
					if (e.MuteButtonVisible.Value)
					{
                        _muteButton.SetVisible();
					}
					else
					{
                        _muteButton.SetInvisibleStay();
					}
				}			

				SetMuteState();			
			});
		}


		/// <summary>
		/// Returns when not added, since Resources needs an attached fragment. If the user default
		/// hides noise control, the button is removed and the incoming value is not recorded.
		/// </summary>
		private void HandleNoiseControlChanged(object sender, BoolCharacteristicEventArgs e)
		{
		    if (!IsAdded)
		    {
		        return;
		    }
		    
            if (!PersistentApplicationDefaults.GetBoolForKey(Resources.GetString(Resource.String.ShowNoiseControlDefaultKey)))
            {
                _noiseControlButton.SetInvisibleRemove();
                return;
            }

            if (_noiseControlButton.Visibility == ViewStates.Gone)
            {
                _noiseControlButton.SetVisible();
            }
			// The selected look is set before _noiseControlOn is updated; the next click toggles
			// from this value.
			SetNoiseControlState(e.Value);
			_noiseControlOn = e.Value;
		}

		/// <summary>
		/// Only enablement changes here; visibility and selection are handled by
		/// HandleNoiseControlChanged.
		/// </summary>
		private void HandleNoiseControlEnablementChanged(object sender, BoolCharacteristicEventArgs e)
		{
			RunOnUiSafe(() =>
		    {            
		        _noiseControlButton.Enabled = e.Value;
		    });  
		}

		#endregion
        #region UI controls

		public override void OnAttach(Activity activity)
		{
			base.OnAttach(activity);
            _parent = activity as IRemoteScreen;
		}

		public override void OnResume()
		{
			base.OnResume();
            // Update is called after hooking, so the fresh state it reports reaches these
            // handlers. Update does not report the memory name, which may have changed while
            // paused, so that is read again too.
            InitManager();
			_manager.Update();
			SetMemoryNameFromDispenser();
		}

		public override void OnPause()
		{
			base.OnPause();
			// Unhooking while paused keeps manager events from touching views that are not in
			// front. OnResume hooks again and asks for a fresh Update.
			UnhookManager();
		}

		/// <summary>
		/// Order matters: the flag flips, the sliders are zeroed when muting, the manager is told,
		/// and then the button selection follows _muted.
		/// </summary>
		private void HandleMuteClicked(object sender, EventArgs e)
		{ 
			_muted = !_muted;
			UpdateSlidersOnMutePressed();
			_manager.SetMuteState(_muted);
			SetMuteState();
		}

		private void HandleNoiseControlClicked(object sender, EventArgs e)
		{
			_noiseControlOn = !_noiseControlOn;

			// The analytics dictionary uses "True" or "False" as the key and "toggled" as the
			// value.
			Logger.AnalyticsEvent("ShowNoiseControlToggledEvent", new Dictionary<string, string> { { _noiseControlOn ? "True" : "False", "toggled" } });

			SetNoiseControlState(_noiseControlOn);
			_manager.SetNoiseControlState(_noiseControlOn);
		}

		private void HandleMemoryNameClicked(object sender, EventArgs e)
		{
			_manager.OpenDrawer ();
		}

        /// <summary>
        /// Only muting moves the sliders, to zero with animation. Unmuting leaves them where they
        /// are.
        /// </summary>
        private void UpdateSlidersOnMutePressed()
        {
            if (_muted)
            {
                _leftVolumeSlider.SetProgress(0, true);
                _rightVolumeSlider.SetProgress(0, true);
            }
        }

		private void SetNoiseControlState(bool featureOn)
		{
            RunOnUiSafe(() =>
            {             
                if (featureOn)
                {                                              		
					_noiseControlButton.Selected = true;
                }
                else
				{                	
					_noiseControlButton.Selected = false;
				}           
            });        
		}

		/// <summary>
		/// The selection and the analytics event change only on a transition, so repeated calls
		/// with an unchanged state log nothing.
		/// </summary>
		private void SetMuteState()
		{
			RunOnUiSafe(() =>
			{           
				if (_muted && !_muteButton.Selected)
				{		
					_muteButton.Selected = true;
					Logger.AnalyticsEvent("HAMuteEvent", "True");
				}
				else if (_muteButton.Selected && !_muted)
				{				
					_muteButton.Selected = false;
					Logger.AnalyticsEvent("HAMuteEvent", "False");
				}      
			});
		}

		/// <summary>
		/// on slide change, unchecks the mute checkbox if any level is above zero
		/// </summary>
		private void UpdateMuteButtonAfterChange()
		{
			// Muted only when neither slider reports progress above zero. For example, left 0 and
			// right 12 leaves mute off, while both at 0 turns it on.
			bool mute = true; 

			if (_leftVolumeSlider != null && _leftVolumeSlider.Progress > 0)
			{
				mute = false;
			}

			if (_rightVolumeSlider != null && _rightVolumeSlider.Progress > 0)
			{
				mute = false;
			}                

			_muted = mute;

			SetMuteState();
		}
        #endregion

		#region Utilities

		/// <summary>
		/// Returns its input unchanged, so SetDeviceVolume receives the slider progress as it
		/// stands.
		/// </summary>
		private int GetSoundLevelScaled(int outOfMax)
		{    
			return outOfMax;
        }
		#endregion
        #region coachmarks

        /// <summary>
        /// Toggles only when coachmarks are showing, so this call can dismiss but never start them.
        /// </summary>
        public void DismissCoachmarks()
        {
            if (_isShowingCoachmarks)
            {
                ToggleCoachmarks();
            }
        }

        public bool HasPendingCoachmarks
        {
            get
            {
                return _pendingShowCoachmarks;
            }
        }

        public bool IsShowingCoachmarks
        {
            get
            {
                return _isShowingCoachmarks;
            }
        }

	    /// <summary>
	    /// Becoming visible shows the help icon. It also starts coachmarks that were deferred while
	    /// hidden, once, and clears the pending flag.
	    /// </summary>
	    public override void OnHiddenChanged(bool hidden)
        {
            base.OnHiddenChanged(hidden);
            if (!hidden)
            {
                _parent.SetHelpIconVisibility(true);
            }

            if (!hidden && _pendingShowCoachmarks && !_isShowingCoachmarks)            
            {
                ToggleCoachmarks();
                _pendingShowCoachmarks = false;
            }
        }

        /// <summary>
        /// The dialog flag is set before Show so that a state save in between records it. Setting
        /// this fragment as target lets the dialog reach it when finished.
        /// </summary>
        private void ShowWhatsNewDialog()
        {
            Logger.AnalyticsScreenEvent("WhatsNew_Screen");
            WhatsNewFragment editNameDialog = WhatsNewFragment.NewInstance();
            _showingWhatsNewDialog = true;
            editNameDialog.SetTargetFragment(this, 0);
            editNameDialog.Show(Activity.SupportFragmentManager, "fragment_edit_name");
        }

        /// <summary>
        /// Called when the What's New dialog ends. ShowCoachmarks creates the overlay, then both
        /// flags are cleared.
        /// </summary>
        public void OnFinishWhatsNewDialog()
        {
            ShowCoachmarks();
            _pendingShowCoachmarks = false;
            _showingWhatsNewDialog = false;
        }

        /// <summary>
        /// Acts only the first time in for this app version name. If the fragment is hidden or the
        /// dialog is open, the request is kept as pending for OnHiddenChanged or RefreshCoachmarks.
        /// </summary>
        private void HandleCheckCoachmarks(object sender, EventArgs e)
        {
            if (Context != null &&
                CoachmarksHelpers.IsFirstTimeIn(UIConstants.FirstTimeConnectedInRemoteControl,
                    Context.PackageManager.GetPackageInfo(Context.PackageName, 0).VersionName))
            {
                if (IsHidden || _showingWhatsNewDialog)
                {
                    _pendingShowCoachmarks = true;
                    return;
                }

                if (!_isShowingCoachmarks)
                {
                    ToggleCoachmarks();
                }
            }
        }

        /// <summary>
        /// Turning on does not create the coachmarks directly: it scrolls to the bottom and opens
        /// What's New, and the coachmarks follow from OnFinishWhatsNewDialog. Turning off dismisses
        /// the overlay and logs the screen event. The flag flips in both cases.
        /// </summary>
        public void ToggleCoachmarks()
        {
            if (_isShowingCoachmarks)
            {
                _factory.Dismiss();              
                Logger.AnalyticsScreenEvent("RemoteControlScreen");
            }
            else
            {
                _scrollview.FullScroll(FocusSearchDirection.Down);
                ShowWhatsNewDialog();
            }

            _isShowingCoachmarks = !_isShowingCoachmarks;
        }
     
        private void ShowCoachmarks()
        {
            // Without the factory, parent or anchor views there is nothing to draw against, so the
            // request is dropped rather than deferred.
            if (_factory == null || _parent == null || _center == null || _muteButton == null)
            {
                return;
            }
            
            // if not ready to show yet
            if (_center.Width == 0 || _muteButton.Width == 0)
            {
                _pendingShowCoachmarks = true;
                return;
            }

            // The sequence frame spans the whole fragment root, so scene positions are relative to
            // the root view.
            _factory.Create(new Sequence
            {
                Scences = GetScenes(),
                Frame = new Rectangle(0, 0, _fragmentRoot.Width, _fragmentRoot.Height)
            },
            CoachmarksHelpers.GetPagingOptions());
            
            _pendingShowCoachmarks = false;
            _isShowingCoachmarks = true;
        }

        /// <summary>
        /// Detaches after the first layout change, so the refresh runs at most once per handler.
        /// </summary>
        public void HandleMuteButtonLayoutChanged(object sender, EventArgs e)
        {
            _muteButton.LayoutChange -= HandleMuteButtonLayoutChanged;
            RefreshCoachmarks();

        }

        public void HandleCenterLayoutChanged(object sender, EventArgs e)
        {
            _center.LayoutChange -= HandleCenterLayoutChanged;
            RefreshCoachmarks();
        }

        /// <summary>
        /// Same steps as ShowCoachmarks but calls Refresh on the factory. It runs only while a
        /// request is pending and no What's New dialog is open.
        /// </summary>
        private void RefreshCoachmarks()
        {
            if (_pendingShowCoachmarks && !_showingWhatsNewDialog)
            {
                if (_factory == null || _parent == null || _center == null || _muteButton == null)
                {
                    return;
                }

                // if not ready to show yet
                if (_center.Width == 0 || _muteButton.Width == 0)
                {
                    _pendingShowCoachmarks = true;
                    return;
                }

                _factory.Refresh(new Sequence
                {
                    Scences = GetScenes(),
                    Frame = new Rectangle(0, 0, _fragmentRoot.Width, _fragmentRoot.Height)
                },
                CoachmarksHelpers.GetPagingOptions());

                _pendingShowCoachmarks = false;
                _isShowingCoachmarks = true;
            }
            
        }

        /// <summary>
        /// Builds up to three scenes in order: the drawer move hint, the drag hint on the center
        /// view, and the mute hint. View rectangles are shifted by the scroll position and the
        /// parent's pager offset. For example, a center view at Y 600 with ScrollY 200 is placed at
        /// Y 400.
        /// </summary>
        private List<Scene> GetScenes()
        {
            List<Scene> scenes = new List<Scene>();
            Rectangle drawerInternalRectangle = _center.GetViewRectangle();
            drawerInternalRectangle.Y -= _scrollview.ScrollY;
            drawerInternalRectangle.X -= _parent.ViewPagerOffset;

            scenes.Add(new Scene()
            {
                Elements = new List<IElement>()
                {
                    new Label(Resources.GetString(Resource.String.coach_remote_move_label), new ElementPosition()
                    {
                        RelativeParent = _parent.GetDrawerRectangle(), 
                        RelativeLocation = RelativeLocation.LeftCenter
                    }, 
                        CoachmarksHelpers.GetTextOptions(), CoachmarksHelpers.GetBackgroundOptions()),

                    //Touch to pointer
                    new Graphic(new ElementPosition()
                    {
                        RelativeParent = _parent.GetDrawerRectangle(), 
                        RelativeLocation = RelativeLocation.RightCenter
                    }, Resource.Drawable.coach_point_animated.ToString(), 0)
                }
            });

            scenes.Add(new Scene()
            {
                Elements = new List<IElement>()
                {
                    new Label(Resources.GetString(Resource.String.coach_remote_drag_label), new ElementPosition()
                    {
                        RelativeParent = drawerInternalRectangle, 
                        RelativeLocation = RelativeLocation.TopCenter,
                        TopOffset = 40
                    }, 
                        CoachmarksHelpers.GetTextOptions(), CoachmarksHelpers.GetBackgroundOptions()),
                    
                    new Graphic(new ElementPosition()
                    {
                        RelativeParent = drawerInternalRectangle, 
                        RelativeLocation = RelativeLocation.BottomCenter
                    }, Resource.Drawable.coach_drag_animated.ToString(), 0)
                }
            });

            // Landscape puts the mute label to the middle left of the button, raised by 10.
            // Portrait puts it above the button, raised by 50, and lifts the pointer graphic by 50
            // as well.
            if (Resources.Configuration.Orientation == global::Android.Content.Res.Orientation.Landscape)
            {
                Rectangle muteButtonInternalRectangle = _muteButton.GetViewRectangle();
                muteButtonInternalRectangle.Y -= _scrollview.ScrollY;
                muteButtonInternalRectangle.X -= _parent.ViewPagerOffset;

                scenes.Add(new Scene()
                {
                    Elements = new List<IElement>()
                    {
                        new Label(Resources.GetString(Resource.String.coach_remote_mute_label), new ElementPosition()
                        {
                            RelativeParent = muteButtonInternalRectangle, 
                            RelativeLocation = RelativeLocation.MiddleLeft,
                            TopOffset = -10
                        }, 
                            CoachmarksHelpers.GetTextOptions(), CoachmarksHelpers.GetBackgroundOptions()),
                        
                        //touch to mute
                        new Graphic(new ElementPosition()
                        {
                            RelativeParent = muteButtonInternalRectangle, 
                            RelativeLocation= RelativeLocation.BottomCenter
                        }, Resource.Drawable.coach_point_animated.ToString(), 0)
                    }
                });
            }
            else
            {
                Rectangle muteButtonInternalRectangle = _muteButton.GetViewRectangle();
                muteButtonInternalRectangle.Y -= _scrollview.ScrollY;
                muteButtonInternalRectangle.X -= _parent.ViewPagerOffset;

                scenes.Add(new Scene()
                {
                    Elements = new List<IElement>()
                    {
                        new Label(Resources.GetString(Resource.String.coach_remote_mute_label), new ElementPosition()
                        {
                            RelativeParent = muteButtonInternalRectangle, 
                            RelativeLocation = RelativeLocation.TopCenter, 
                            TopOffset = -50
                        }, 
                            CoachmarksHelpers.GetTextOptions(), CoachmarksHelpers.GetBackgroundOptions()),
                        //touch to mute
                        new Graphic(new ElementPosition()
                        {
                            RelativeParent = muteButtonInternalRectangle, 
                            RelativeLocation= RelativeLocation.BottomCenter, 
                            TopOffset = -50
                        }, Resource.Drawable.coach_point_animated.ToString(), 0)
                    }
                });

            }

            return scenes;
        }

        /// <summary>
        /// Disabling the controls dismisses any coachmarks on screen, but does not start them.
        /// </summary>
        private void HandleDisableControls(object sender, EventArgs e)
        {
            DismissCoachmarks();      
        }

        #endregion

		/// <summary>
		/// Unhooking again here is harmless because UnhookManager only removes handlers.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			UnhookManager();
		}		

        /// <summary>
        /// The Dismissed handler is removed before the factory is disposed. Nulling the factory
        /// makes ShowCoachmarks and RefreshCoachmarks return early afterwards.
        /// </summary>
        public override void OnDestroy()
		{
			base.OnDestroy();
			UnhookManager();				        
			_factory.Dismissed -= HandleDismissed;
			_factory.HandleActivityDestroyed();
			_factory.Dispose();
			_factory = null;
		}

		#region IMainPage implementation
		/// <summary>
		/// Page selection callbacks are part of IMainPage and do nothing on this screen.
		/// </summary>
		public void OnPageSelected()
		{		
		}

		public void OnPageNotSelected()
		{			
		}
		#endregion

	}
}
