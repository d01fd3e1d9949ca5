/*
 * Turns hearing-aid dispenser, Bluetooth and memory-loading events into UI-facing events for a
 * remote control screen: sliders, mute button, slidepad, battery, noise control, memory name and
 * connection state. Init detaches all handlers and then attaches them to the current dispenser,
 * Bluetooth object and Progress; UpdateDispenser swaps sources and runs Init again, and Dispose
 * detaches them. When an aid is discovered, memory loading is posted to the Android Handler with
 * the shared Progress, and each progress report comes back through HandleMemoryProgressChanged to
 * refresh the memory list and name. Per-side volume fields and each aid's ReturnLevel together
 * remember the volume that unmuting restores.
 */
using System;
using evlaLio.Audiology;
using evlaLio.Bluetooth;
using evlaLio.Common;
using evlaLio.Data;
using evlaLio.Logic;
using Android.OS;
using System.Diagnostics;

namespace evlaLio.Logic
{
    public class RemoteControlViewLogic : IRemoteControlView, IDisposable, IRemoteMemoriesManager, IRemoteVolumeManager, IRemoteStateManager, IRemoteConnectionManager, IRemoteCoachmarksManager
    {
        /// <summary>
        /// Int32.MinValue means no volume has been captured for this side since construction or the
        /// last disconnect of that side; UpdateVolumeSliderVolume replaces it with the first
        /// positive volume it sees, and HandleAidDisconnected resets it.
        /// </summary>
        private int _lastLeftVolumeValue = Int32.MinValue;
        private int _lastRightVolumeValue = Int32.MinValue;
        public Progress<MemoryProgress> Progress
        {
            get { return _progress; }
        }
        /// <summary>
        /// Progress&lt;T&gt; invokes ProgressChanged on the SynchronizationContext current when
        /// this object was constructed, or on the thread pool if there was none, so memory progress
        /// handling does not run on the Handler thread that loads memories.
        /// </summary>
        private Progress<MemoryProgress> _progress = new Progress<MemoryProgress>();
        private IFittingDispenser _aidDispenser;
        private IDisplaySide _displaySide;
        private IBluetooth _bluetooth;
        private Action _updateWidget;
        /// <summary>
        /// Set the first time UpdateConnectionState sees an active side and not cleared anywhere in
        /// this class, so after one connection the connected state stays shown even when every aid
        /// disconnects.
        /// </summary>
        private bool _hasAidsConnectedInThisSession;
        /// <summary>
        /// GetAllMemories calls are posted to this Handler so memory reads run on its looper rather
        /// than in the event handler that triggered them.
        /// </summary>
        private Handler _communicationHandler;


        /// <summary>
        /// Init dereferences aidDispenser and bluetooth right away, so both must be non-null here;
        /// updateWidget may be null because UpdateWidget checks it.
        /// </summary>
        public RemoteControlViewLogic(IFittingDispenser aidDispenser,  IDisplaySide displaySide, IBluetooth bluetooth, Handler communcationHandler, Action updateWidget)
        {
            _aidDispenser = aidDispenser;
            _displaySide = displaySide;
            _bluetooth = bluetooth;
            _updateWidget = updateWidget;
            _communicationHandler = communcationHandler;
            Init();
        }

        /// <summary>
        /// Unhook runs before the fields change so the handlers are detached from the old dispenser
        /// and Bluetooth objects; the display side, Handler, widget callback and stored volume
        /// fields are kept.
        /// </summary>
        public void UpdateDispenser(IFittingDispenser aidDispenser, IBluetooth bluetooth)
        {
            this.Unhook();
            _bluetooth = bluetooth;
            _aidDispenser = aidDispenser;
            Init();
        }

        /// <summary>
        /// Only detaches event handlers; the dispenser, Bluetooth object and Handler are not
        /// disposed here.
        /// </summary>
        public void Dispose()
        {
            Unhook();
        }

        public event EventHandler ShowConnectingState;
        public event EventHandler ShowConnectedState;
        public event EventHandler<BatteryLevelChangedEventArgs> BatteryLevelChanged;
        public event EventHandler<ConnectionStateChangedEventArgs> SideConnectionStatusChanged;
        public event EventHandler<BoolCharacteristicEventArgs> NoiseControlChanged;
        public event EventHandler<MuteStateChangedEventArgs> MuteButtonStateChanged;
        public event EventHandler<VolumeSliderStateChangedEventArgs> VolumeSliderStateChanged;
        public event EventHandler<SlidepadStateChangedEventArgs> SlidepadStateChanged;
        public event EventHandler<BoolCharacteristicEventArgs> NoiseControlEnablementChanged;
        public event EventHandler DisableControls;
        public event EventHandler<SideVolumeChangedEventArgs> VolumeChanged;
        public event EventHandler<ActiveMemoryNameEventArgs> SetActiveMemoryName;
        public event EventHandler StopShowingActiveNameChange;
        public event EventHandler AllAidsMemoryChanged;
        public event EventHandler<EventArgs> MemoriesListChanged;
        public event EventHandler CheckCoachmarks;

        public event EventHandler DrawerOpenerClicked;
        public void OpenDrawer()
        {
            DrawerOpenerClicked.SafeInvoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Full refresh in a fixed order: visibility events first, then enablement and values.
        /// UpdateVisibility sends mute events with null per-side flags and UpdateMuteButtonState
        /// sends them with a null visibility, so the two calls carry different parts of the mute
        /// button state.
        /// </summary>
        public void Update()
        {
            UpdateVisibility();
            UpdateConnectionState();
            UpdateVolumeControlState();
            UpdateMuteButtonState();
            UpdateVolumeSliderVolume();
            UpdateBatteryLevel();
            UpdateWidget();
            MemoriesListChanged.SafeInvoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Copies each present aid's current volume into its ReturnLevel and into the matching
        /// last-volume field, even when that volume is 0; a missing aid leaves its side unchanged.
        /// Example: left volume 7 sets LeftAid.ReturnLevel and _lastLeftVolumeValue to 7.
        /// </summary>
        public void StoreReturnLevel()
        {
            if (_aidDispenser != null)
            {
                if (_aidDispenser.LeftAid != null)
                {
                    _lastLeftVolumeValue = _aidDispenser.LeftAid.ReturnLevel = _aidDispenser.LeftAid.Volume;
                }

                if (_aidDispenser.RightAid != null)
                {
                    _lastRightVolumeValue = _aidDispenser.RightAid.ReturnLevel = _aidDispenser.RightAid.Volume;
                }
            }
        }
        
        /// <summary>
        /// A positive volume becomes the aid's ReturnLevel; zero or below restores ReturnLevel to
        /// the last captured volume, so a later unmute returns there. Example: last left 7, slider
        /// moved to 0: ReturnLevel becomes 7 and 0 is written. Every side other than Left goes down
        /// the right-hand branch.
        /// </summary>
        public void SetDeviceVolume(Side side, int volume, bool useThrotting = false)
        {
            if (side == Side.Left)
            {
                if (_aidDispenser.GetAid(FittingSide.Left) == null)
                {
                    Logger.Debug("leftAid is null, not setting volume");
                    return;
                }
                if (volume > 0)
                {
                    _aidDispenser.LeftAid.ReturnLevel = volume;
                }
                else
                {
                    _aidDispenser.LeftAid.ReturnLevel = _lastLeftVolumeValue;
                }
                _aidDispenser.WriteDeviceVolume(volume, side, useThrotting);
            }
            else
            {
                if (_aidDispenser.GetAid(FittingSide.Right) == null)
                {
                    Logger.Debug("rightAid is null, not setting volume");
                    return;
                }
                if (volume > 0)
                {
                    _aidDispenser.RightAid.ReturnLevel = volume;
                }
                else
                {
                    _aidDispenser.RightAid.ReturnLevel = _lastRightVolumeValue;
                }
                _aidDispenser.WriteDeviceVolume(volume, side, useThrotting);
            }
        }

        public void SetNoiseControlState(bool isOn)
        {
            _aidDispenser.SetNoiseControl(isOn);
        }

        /// <summary>
        /// Muting saves each present aid's current volume into ReturnLevel and then reports and
        /// writes 0 for both sides; unmuting reads ReturnLevel back for each present side. Example:
        /// left 5 and right 3, mute: ReturnLevel 5 and 3, writes 0 and 0; unmute: writes 5 and 3.
        /// The last-volume fields are not touched here.
        /// </summary>
        public void SetMuteState(bool isMuted)
        {
            var leftVol = 0;
            var rightVol = 0;

            if (isMuted)
            {
                if (_aidDispenser.LeftAid != null)
                {
                    _aidDispenser.LeftAid.ReturnLevel = _aidDispenser.LeftAid.Volume;
                }
                
                if (_aidDispenser.RightAid != null)
                {
                    _aidDispenser.RightAid.ReturnLevel = _aidDispenser.RightAid.Volume;
                }
                
                // VolumeChanged is raised for both sides even when an aid is missing, in which
                // case that side reports 0.
                VolumeChanged.SafeInvoke(this, new SideVolumeChangedEventArgs(Side.Left, leftVol, true));
                VolumeChanged.SafeInvoke(this, new SideVolumeChangedEventArgs(Side.Right, rightVol, true));
                
            }
            else
            {
                // Not current muted, Unmuting
                if (_aidDispenser.RightAid != null)
                {
                    rightVol = _aidDispenser.RightAid.ReturnLevel;
                }
                
                if (_aidDispenser.LeftAid != null)
                {
                    leftVol = _aidDispenser.LeftAid.ReturnLevel;
                }
                
                VolumeChanged.SafeInvoke(this, new SideVolumeChangedEventArgs(Side.Left, leftVol, true));
                VolumeChanged.SafeInvoke(this, new SideVolumeChangedEventArgs(Side.Right, rightVol, true));
            }

            // The UI events have already been raised before anything is written; only present aids
            // get a write.
            if (_aidDispenser.LeftAid != null)
            {
                _aidDispenser.WriteDeviceVolume(leftVol, Side.Left, false);
            }
            
            if (_aidDispenser.RightAid != null)
            {
                _aidDispenser.WriteDeviceVolume(rightVol, Side.Right, false);
            }

        }

        /// <summary>
        /// Unhook first, so running Init again does not attach a second copy of any handler;
        /// removing a handler that was never attached is a no-op for C# events.
        /// </summary>
        private void Init()
        {
            Unhook();
            Logger.Debug("Initizling remoteviewcontrollogic");
            _aidDispenser.ActiveMemoryChanged += HandleActiveMemoryChanged;
            _aidDispenser.AllAidsMemoryChanged += HandleAllAidsMemoryChanged;
            _aidDispenser.AidDisconnected += HandleAidDisconnected;
            _aidDispenser.NewAidDiscovered += HandleNewAidDiscovered;
            _aidDispenser.MemoriesReadyEvent += HandleMemoriesReadyEvent;
            _aidDispenser.VolumeUpdated += HandleVolumeUpdated;
            _aidDispenser.NoiseControlEnablementToggled += HandleNoiseControlEnablementUpdated;
            _aidDispenser.NoiseControlUpdated += HandleNoiseControlUpdated;
            _bluetooth.ActiveMemoryWriteFailed += HandleActiveMemoryWriteFailed;
            _bluetooth.FirmwareVersionErrorOccurred += HandleFirmwareVersionErrorOccurred;
            _aidDispenser.VolumeUpdatedForWearables += HandleVolumeUpdatedForWearables;
            Progress.ProgressChanged += HandleMemoryProgressChanged;
        }
        
        /// <summary>
        /// Wearable volume changes only refresh the widget; no slider or mute events are raised.
        /// </summary>
        void HandleVolumeUpdatedForWearables (object sender, SideEventArgs e)
        {
            UpdateWidget();
       }

        /// <summary>
        /// Any firmware version error from Bluetooth disables all controls through a single event.
        /// </summary>
        private void HandleFirmwareVersionErrorOccurred(object sender, FirmwareVersionEventArgs e)
        {
            DisableControls.SafeInvoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The state is read back from the aid for e.Side.ToFS() rather than from the event; if
        /// that side has no aid, nothing is raised.
        /// </summary>
        private void HandleNoiseControlUpdated(object sender, SideEventArgs e)
        {
            var aid = _aidDispenser.GetAid(e.Side.ToFS());
            if (aid == null)
            {
                return;
            }

            NoiseControlChanged.SafeInvoke(this, new BoolCharacteristicEventArgs(e.Side, aid.NoiseControl == FeatureState.On));
        }

        /// <summary>
        /// A failed active-memory write ends any memory-name change being shown, the same event a
        /// successful name update ends with.
        /// </summary>
        private void HandleActiveMemoryWriteFailed(object sender, ErrorMessageEventArgs e)
        {
            StopShowingActiveNameChange.SafeInvoke(this, System.EventArgs.Empty);
        }

        private void HandleNoiseControlEnablementUpdated(object sender, BoolCharacteristicEventArgs e)
        {
            NoiseControlEnablementChanged.SafeInvoke(this, e);
        }

        /// <summary>
        /// The null checks let this run before the dispenser or Bluetooth object is set; Progress
        /// is detached last and stays the same instance across dispenser swaps.
        /// </summary>
        private void Unhook()
        {
            Logger.Debug("UNHOOKING remoteviewcontrollogic");
            if (_aidDispenser != null)
            {
                _aidDispenser.ActiveMemoryChanged -= HandleActiveMemoryChanged;
                _aidDispenser.AllAidsMemoryChanged -= HandleAllAidsMemoryChanged;
                _aidDispenser.AidDisconnected -= HandleAidDisconnected;
                _aidDispenser.NewAidDiscovered -= HandleNewAidDiscovered;
                _aidDispenser.MemoriesReadyEvent -= HandleMemoriesReadyEvent;
                _aidDispenser.VolumeUpdated -= HandleVolumeUpdated;
                _aidDispenser.NoiseControlEnablementToggled -= HandleNoiseControlEnablementUpdated;
                _aidDispenser.NoiseControlUpdated -= HandleNoiseControlUpdated;
                _aidDispenser.VolumeUpdatedForWearables -= HandleVolumeUpdatedForWearables;
            }

            if (_bluetooth != null)
            {
                _bluetooth.ActiveMemoryWriteFailed -= HandleActiveMemoryWriteFailed;
                _bluetooth.FirmwareVersionErrorOccurred -= HandleFirmwareVersionErrorOccurred;
            }
            if (Progress == null)
            {
                return;
            }

            Progress.ProgressChanged -= HandleMemoryProgressChanged;
        }

        /// <summary>
        /// Runs for every progress report from GetAllMemories: the dispenser stores the loaded
        /// memory, the list and active name are refreshed, and then the counts are compared. While
        /// both sides are fully loaded with different counts, each report posts the notification
        /// again.
        /// </summary>
        private void HandleMemoryProgressChanged(object sender, MemoryProgress e)
        {			
			Logger.Debug("HandleMemoryProgressChanged for side: " + e.Side.ToString());			
			
            _aidDispenser.UpdateMemoryWithProgress(e);		

            MemoriesListChanged.SafeInvoke(this, null);
            
            SetNameInMemoryShade(e.Side);
            if (IsUnequalNumberOfMemoriesPerSide())
            {
                NotificationProvider.PostInternalNotification(Constants.DifferentNumberOfMemoriesPerSideEvent);
            }
        }

        /// <summary>
        /// Only a binaural fitting can mismatch, and only after both sides report all professional
        /// memories loaded, so a side that is still loading never triggers it. Example: left 4 and
        /// right 3 professional memories returns true.
        /// </summary>
        private bool IsUnequalNumberOfMemoriesPerSide()
        {
            if (_aidDispenser.ActiveSide != FittingSide.Binaural)
            {
                return false;
            }
            if (!_aidDispenser.RightAid.AreAllProfessionalMemoriesLoaded || !_aidDispenser.LeftAid.AreAllProfessionalMemoriesLoaded)
            {
                return false;
            }
            return _aidDispenser.GetAid(FittingSide.Left).ProfessionalMemories.Count != _aidDispenser.GetAid(FittingSide.Right).ProfessionalMemories.Count;
        }

        /// <summary>
        /// The list event is raised here, so HandleMemoryChange is called with false to avoid
        /// raising it twice; the left aid's side is used when present, otherwise the right's.
        /// </summary>
        private void HandleMemoriesReadyEvent(object sender, EventArgs e)
        {			
            MemoriesListChanged.SafeInvoke(this, null);
			if(_aidDispenser.ActiveSide != FittingSide.Unknown)
			{
            	HandleMemoryChange((_aidDispenser.LeftAid ?? _aidDispenser.RightAid).Side, false);
			}		
        }

        /// <summary>
        /// Ignored when no side is active. The display side becomes Binaural when the discovered
        /// aid names an OtherID, otherwise that aid's own side. The controls are then refreshed,
        /// with the mute button forced visible and only the discovered side's slider value sent,
        /// and noise control enabled for that side before memory loading starts.
        /// </summary>
        async void HandleNewAidDiscovered(object sender, SideEventArgs e)
        {
            if (_aidDispenser.ActiveSide == FittingSide.Unknown)
            {
                Logger.Debug("Both sides are disconnected. Ignoring AidDiscovered");
                return;
			}						
			Logger.Debug("HandleNewAidDiscovered in RemoteViewLogic for side: " + e.Side.ToString());
			
			if (IsBinaural(e.Side))
			{
                _displaySide.DisplaySide = FittingSide.Binaural;
			}
			else
			{
				_displaySide.DisplaySide = e.Side == Side.Left ? FittingSide.Left : FittingSide.Right;			
			}
			
            UpdateVisibility();
			UpdateConnectionState();
            UpdateVolumeControlState();
            UpdateMuteButtonState(true);
            UpdateVolumeSliderVolume(e.Side);
            UpdateBatteryLevel();
            NoiseControlEnablementChanged.SafeInvoke(this, new BoolCharacteristicEventArgs(e.Side, true));

            UpdateWidget();

            // The posted lambda awaits GetAllMemories with the shared _progress, so each loaded
            // memory arrives through HandleMemoryProgressChanged rather than as a return value.
            _communicationHandler.Post(async () => await _aidDispenser.GetAllMemories(e.Side, _progress));
        }

        /// <summary>
        /// When no side remains active, the memory name is cleared and the slidepad and noise
        /// control are disabled. The disconnected side's last volume goes back to Int32.MinValue so
        /// that the first positive volume after reconnecting is captured again, and that side's
        /// slider is disabled.
        /// </summary>
        private void HandleAidDisconnected(object sender, SideEventArgs e)
        {            
			UpdateMuteButtonState();            
			if (_aidDispenser.ActiveSide == FittingSide.Unknown)
			{
                SetActiveMemoryName.SafeInvoke(this, new ActiveMemoryNameEventArgs {Name = string.Empty});
                SlidepadStateChanged.SafeInvoke(this, new SlidepadStateChangedEventArgs {IsEnabled = false});
                MemoriesListChanged.SafeInvoke(this, null);
                NoiseControlEnablementChanged.SafeInvoke(this, new BoolCharacteristicEventArgs(e.Side, false));
            }
            
            if (e.Side == Side.Right)
            {
                _lastRightVolumeValue = Int32.MinValue;
            }
            else if (e.Side == Side.Left)
            {
                _lastLeftVolumeValue = Int32.MinValue;
            }

            VolumeSliderStateChanged.SafeInvoke(this, new VolumeSliderStateChangedEventArgs {IsEnabled = false, Side = e.Side});

            StopShowingActiveNameChange.SafeInvoke(this, System.EventArgs.Empty);
            UpdateWidget();
        }

        private void HandleActiveMemoryChanged(object sender, SideEventArgs e)
        {           
            HandleMemoryChange(e.Side, true);
        }

        private void HandleAllAidsMemoryChanged(object sender, EventArgs e)
        {
			Logger.Debug("RemoteControlLogicView HandleAllAidsMemoryChanged");
            AllAidsMemoryChanged.SafeInvoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// fireListChanged is false only from the memories-ready path, which has already raised
        /// MemoriesListChanged itself.
        /// </summary>
        private void HandleMemoryChange(Side s, bool fireListChanged)
        {
            if (fireListChanged)
            {
                MemoriesListChanged.SafeInvoke(this, System.EventArgs.Empty);
            }

            SetNameInMemoryShade(s);
            UpdateWidget();
        }

        /// <summary>
        /// Nothing is raised when no aid is active. In a binaural fitting the name comes from the
        /// given side and may be the loading placeholder; with one aid it is that aid's
        /// ActiveMemory name. StopShowingActiveNameChange always follows the new name.
        /// </summary>
        private void SetNameInMemoryShade(Side side)
        {
            if (_aidDispenser.ActiveSide == FittingSide.Unknown)
            {			
                return;
            }


            string name = "";
            
            if (_aidDispenser.ActiveSide == FittingSide.Binaural)
            {
                name = GetCurrentMemoryNameFromAidWithAllMemoriesLoaded(side);
            }
            else
            {				
                name = _aidDispenser.GetAid(_aidDispenser.ActiveSide).ActiveMemory.Name;
            }

            SetActiveMemoryName.SafeInvoke(this, new ActiveMemoryNameEventArgs {Name = name});
            StopShowingActiveNameChange.SafeInvoke(this, System.EventArgs.Empty);
        }

        /// <summary>
        /// A custom memory's name takes precedence over the professional one; until the aid exists
        /// and has all professional memories loaded, the loading placeholder's name is returned.
        /// </summary>
        private string GetCurrentMemoryNameFromAidWithAllMemoriesLoaded(Side side)
        {            
            var aid = _aidDispenser.GetAid(side.ToFS());
			if (aid != null && aid.AreAllProfessionalMemoriesLoaded)
			{
				return aid.ActiveCustomMemory != null ? aid.ActiveCustomMemory.Name : aid.ActiveProfessionalMemory.Name;
			}
			
			return MemoryDatabaseMediator.LoadingMemoryObject.Instance.Name;
        }

        /// <summary>
        /// Binaural shows both sliders and the slidepad; Left or Right shows only that slider; any
        /// other display side shows nothing and hides the mute button. Noise control state goes out
        /// only when it is supported or demo mode is on, and only once, from the left aid if
        /// present, otherwise the right.
        /// </summary>
        private void UpdateVisibility()
        {
            var isLeftShown = false;
            var isRightShown = false;
            var isSlidepadShown = false;
            if (_displaySide.DisplaySide == FittingSide.Binaural)
            {
                isLeftShown = true;
                isRightShown = true;
                isSlidepadShown = true;
            }
            else if (_displaySide.DisplaySide == FittingSide.Left)
            {
                isLeftShown = true;
                isRightShown = false;
            }
            else if (_displaySide.DisplaySide == FittingSide.Right)
            {
                isLeftShown = false;
                isRightShown = true;
            }

            var shouldMuteBeShown = isLeftShown || isRightShown;

            VolumeSliderStateChanged.SafeInvoke(this, new VolumeSliderStateChangedEventArgs {Side = Side.Left, IsVisible = isLeftShown});
            VolumeSliderStateChanged.SafeInvoke(this, new VolumeSliderStateChangedEventArgs {Side = Side.Right, IsVisible = isRightShown});
            MuteButtonStateChanged.SafeInvoke(this, new MuteStateChangedEventArgs(null, null, shouldMuteBeShown));
            SlidepadStateChanged.SafeInvoke(this, new SlidepadStateChangedEventArgs {IsVisible = isSlidepadShown});

            if (AudioConfigInfo.SupportsNoiseControl || PersistentApplicationDefaults.GetBoolForKey(Constants.DemoModeKey))
            {
                if (_aidDispenser.LeftAid != null)
                {
                    NoiseControlChanged.SafeInvoke(this, new BoolCharacteristicEventArgs(Side.Left, _aidDispenser.LeftAid.NoiseControl == FeatureState.On));
                }
                else if (_aidDispenser.RightAid != null)
                {
                    NoiseControlChanged.SafeInvoke(this, new BoolCharacteristicEventArgs(Side.Right, _aidDispenser.RightAid.NoiseControl == FeatureState.On));
                }
            }
        }

        /// <summary>
        /// e?.Side passes null when the event args are null, and a null side makes
        /// UpdateVolumeSliderVolume report both sides.
        /// </summary>
        private void HandleVolumeUpdated(object sender, SideEventArgs e)
        {
            UpdateVolumeControlState();
            UpdateVolumeSliderVolume(e?.Side);
            UpdateMuteButtonState();
            UpdateWidget();
        }

        /// <summary>
        /// Each slider is enabled when the active side includes it, and gets a power-on gain
        /// percentage only then, otherwise null. The slidepad is visible only in a binaural display
        /// and enabled when either side is active.
        /// </summary>
        private void UpdateVolumeControlState()
        {
            var shouldShowLeftMute = _aidDispenser.ActiveSide.IsSideIncluded(FittingSide.Left);
            var shouldShowRightMute = _aidDispenser.ActiveSide.IsSideIncluded(FittingSide.Right);

            var powerOnGain1 =
                shouldShowLeftMute ? _aidDispenser.GetPowerOnGainPercentage(FittingSide.Left) : (double?) null;
            var powerOnGain2 =
                shouldShowRightMute ? _aidDispenser.GetPowerOnGainPercentage(FittingSide.Right) : (double?) null;
           
            VolumeSliderStateChanged.SafeInvoke(this, new VolumeSliderStateChangedEventArgs {Side = Side.Left, IsEnabled = shouldShowLeftMute, PowerOnGainValue = powerOnGain1});
            VolumeSliderStateChanged.SafeInvoke(this, new VolumeSliderStateChangedEventArgs {Side = Side.Right, IsEnabled = shouldShowRightMute, PowerOnGainValue = powerOnGain2});
            SlidepadStateChanged.SafeInvoke(this, new SlidepadStateChangedEventArgs {IsVisible = _displaySide.DisplaySide == FittingSide.Binaural, IsEnabled = shouldShowLeftMute || shouldShowRightMute});
        }

        /// <summary>
        /// Checked in order: any active aid or an earlier connection this session shows connected
        /// and checks coachmarks; demo mode, or a known display side, shows connected without
        /// coachmarks; otherwise connecting is shown.
        /// </summary>
        private void UpdateConnectionState()
        {
            if (_aidDispenser.ActiveSide != FittingSide.Unknown || _hasAidsConnectedInThisSession)
            {
                ShowConnectedState.SafeInvoke(this, null);
                _hasAidsConnectedInThisSession = true;
                CheckCoachmarks.SafeInvoke(this, EventArgs.Empty);
            }
            else if (PersistentApplicationDefaults.GetBoolForKey(Constants.DemoModeKey))
            {
                ShowConnectedState.SafeInvoke(this, null);
            }
            else if (_displaySide.DisplaySide != Common.FittingSide.Unknown)
            {
                ShowConnectedState.SafeInvoke(this, null);
            }
            else
            {
                ShowConnectingState.SafeInvoke(this, null);
            }
        }

        /// <summary>
        /// Both flags start true and become false when no side is active. The loop clears only the
        /// left flag, and does so as soon as any active aid reports a volume above zero. Example:
        /// binaural with left 0 and right 4: left false, right true. makeVisible sends true as the
        /// third argument instead of null.
        /// </summary>
        private void UpdateMuteButtonState(bool makeVisible = false)
        {
            var shouldShowLeftMute = true;
            var shouldShowRightMute = true;
			
			if(_aidDispenser == null || _aidDispenser.ActiveSide == FittingSide.Unknown)
			{
				shouldShowLeftMute = false;
				shouldShowRightMute = false;
			}
			
			foreach (var aid in _aidDispenser.ActiveSide.Enumerate())
			{
                if (_aidDispenser.GetAid(aid).Volume > 0)
                {
                    shouldShowLeftMute = false;
                    break;
                }
            }

            if (makeVisible)
            {
                var shouldBeShown = true;
                MuteButtonStateChanged.SafeInvoke(this, new MuteStateChangedEventArgs(shouldShowLeftMute, shouldShowRightMute, shouldBeShown));
            }
            else
            {
                MuteButtonStateChanged.SafeInvoke(this, new MuteStateChangedEventArgs(shouldShowLeftMute, shouldShowRightMute, null));
            }        
        }

        /// <summary>
        /// A missing aid reports 0. The first positive volume after the field holds Int32.MinValue
        /// is captured into both the field and ReturnLevel; later changes do not recapture it.
        /// Example: right reconnects at 6, so both become 6, and a later 2 leaves them at 6.
        /// </summary>
        private void UpdateVolumeSliderVolume(Side? side = null)
        {
            var leftVolumeValue = 0;
            var rightVolumeValue = 0;
            if (_aidDispenser.RightAid != null)
            {
                rightVolumeValue = _aidDispenser.RightAid.Volume;
                if (_lastRightVolumeValue == Int32.MinValue && _aidDispenser.RightAid.Volume > 0)
                {
                    _lastRightVolumeValue = _aidDispenser.RightAid.ReturnLevel = _aidDispenser.RightAid.Volume;
                }
            }


            if (_aidDispenser.LeftAid != null)
            {
                leftVolumeValue = _aidDispenser.LeftAid.Volume;
                if (_lastLeftVolumeValue == Int32.MinValue && _aidDispenser.LeftAid.Volume > 0)
                {
                    _lastLeftVolumeValue = _aidDispenser.LeftAid.ReturnLevel = _aidDispenser.LeftAid.Volume;
                }
            }
            

            // A null side raises VolumeChanged for both sides; a given side raises it only for
            // that side.
            if (side == null || side == Side.Left)
            {
                VolumeChanged.SafeInvoke(this, new SideVolumeChangedEventArgs(Side.Left, leftVolumeValue));
            }

            if (side == null || side == Side.Right)
            {
                VolumeChanged.SafeInvoke(this, new SideVolumeChangedEventArgs(Side.Right, rightVolumeValue));
            }
        }

        /// <summary>
        /// Raises battery events only for sides included in the active side, reading LeftAid or
        /// RightAid through SafeGetBatteryLevel.
        /// </summary>
        public void UpdateBatteryLevel()
        {
            if (_aidDispenser.ActiveSide.IsSideIncluded(FittingSide.Left))
            {
                BatteryLevelChanged.SafeInvoke(this, new BatteryLevelChangedEventArgs(Side.Left, _aidDispenser.LeftAid.SafeGetBatteryLevel()));
            }

            if (_aidDispenser.ActiveSide.IsSideIncluded(FittingSide.Right))
            {
                BatteryLevelChanged.SafeInvoke(this, new BatteryLevelChangedEventArgs( Side.Right, _aidDispenser.RightAid.SafeGetBatteryLevel()));
            }
        }

        /// <summary>
        /// True when the aid on this side has a non-empty OtherID; false when there is no dispenser
        /// or no aid on that side.
        /// </summary>
        private bool IsBinaural(Side side)
        {
            if (_aidDispenser == null || _aidDispenser.GetAid(side.ToFS()) == null)
            {
                return false;
            }
            return !string.IsNullOrEmpty(_aidDispenser.GetAid(side.ToFS()).OtherID);
        }

        /// <summary>
        /// The widget callback is optional; a null callback makes every refresh path skip the
        /// widget.
        /// </summary>
        private void UpdateWidget()
        {
            if (_updateWidget == null)
            {
                return;
            }
            _updateWidget();
        }

    }
}
