/*
 * Keeps a per-side model of connected hearing aids in step with characteristic notifications, and
 * turns app requests into writes back to the aids. Handlers registered in the constructor fill in
 * each HearingAid as identity, firmware, volume, tinnitus, streaming and memory values arrive. An
 * aid counts as complete only once both its own ID and its partner's ID are read and the
 * replacement checks let it continue. Completeness flags decide which aids the public properties
 * expose. Disconnects cancel pending memory work, clear that side and mark it so that the next
 * discovery is treated as a reconnect. Derived classes supply active-memory mapping and
 * streaming-memory writes, and call the protected Raise/Synch helpers once memories are read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using evlaLio.Common;
using evlaLio.Bluetooth;
using evlaLio.Data;
using evlaLio.Audiology;
using System.Threading;
using Audiology.Communications;

namespace evlaLio.Logic
{
	/// <summary>
	/// Abstract; subclasses must implement UpdateModelObjectsWithActiveMemory and
	/// WriteActiveStreamingMemoryToAllPeripherals and may override the virtual memory-readiness
	/// hooks.
	/// </summary>
	public abstract class HearingAidDispenser : IBringTheGeoAidsToTheParty
	{
		#region Private Members
		/// <summary>
		/// Key looked up in the dictionary produced by VendorDataFieldDecoder to find the value
		/// TierHelper maps to a product tier.
		/// </summary>
		private const string ProductFamilyIdVendorDataKey = "Product Family ID";
		/// <summary>
		/// Static, so one lock guards the binaural wait state across every dispenser instance;
		/// taken both by OnActiveMemoryChanged and by the delayed callback it schedules.
		/// </summary>
		private static object _binauralWaitStateLock = new object();
		/// <summary>
		/// Per-side flag set once CheckHearingAidFullyDiscovered has seen both IDs, cleared on
		/// disconnect; ActiveAids views _aids through these flags, so a discovered but incomplete
		/// aid is not exposed by LeftAid or RightAid.
		/// </summary>
		private Pair<bool> _aidsComplete;
		/// <summary>
		/// Sides that disconnected and have not been rediscovered yet; HandleAidDiscovered uses
		/// membership to set IsReconnecting.
		/// </summary>
		private List<Side> _disconnectedSides = new List<Side>();
		/// <summary>
		/// Static lock serializing the completion flag update and the ShouldContinue check when
		/// both sides finish discovery at nearly the same time.
		/// </summary>
		private static object _locker = new object();

		private IBluetooth _blue = null;
		#endregion

		#region Protected Members
		/// <summary>
		/// Raw per-side aid models, set on discovery and nulled on disconnect; unlike ActiveAids
		/// this includes aids that are not yet complete.
		/// </summary>
		protected Pair<HearingAid> _aids;
		protected IAidCharacteristicSource _aidCharacteristicSource;
		/// <summary>
		/// One throttler per side, shared by tinnitus and volume writes for that side.
		/// </summary>
		private Pair<VolumeWriteThrottler> _volumeWriteThrottler;
		/// <summary>
		/// Cached IDs of aids that have user memory changes stored; refreshed by ShouldContinue and
		/// InReplacementScenario, and the internal replacement helpers read it as last refreshed.
		/// </summary>
		private IList<string> _aidIDsInDatabase = new List<string>();
		protected IAutostream _autostream = null;
		/// <summary>
		/// True between the first active-memory change of a binaural pair and the moment
		/// AllAidsMemoryChanged is raised for it.
		/// </summary>
		private bool _isInBinauralWaitState = false;
		private CancellationTokenSource _binauralWaitCancellationTokenSource = null;
		/// <summary>
		/// Per-side sources cancelled on that side's disconnect; the entries are assigned outside
		/// this class's shown methods.
		/// </summary>
		protected Pair<CancellationTokenSource> _cancellationTokenPair;
		protected CancellationTokenSource _writeMemoryCancellationTokenSource;
		#endregion

		#region HearingAidDispenser Events

		public event EventHandler<TypedEventArg<IGeoMemory>> UserNeedsPromptForGeoMemoryChange;

		/// <summary>
		/// any code that uses data from this code path, it should register for this event.
		/// </summary>
		public event EventHandler<SideEventArgs> VolumeUpdated;

		/// <summary>
		/// When a wearable volume change occurs, this event should be fired INSTEAD of VolumeUpdated
		/// This is a quick hack for wearables because wearables doesn't want to know about mute or return level.
		/// </summary>
		public event EventHandler<SideEventArgs> VolumeUpdatedForWearables;
		public event EventHandler<SideEventArgs> NoiseControlUpdated;
		public event EventHandler<BoolCharacteristicEventArgs> NoiseControlEnablementToggled;

		public event EventHandler<SideEventArgs> AidDisconnected;
		public event EventHandler<SideEventArgs> NewAidDiscovered;
		public event EventHandler<SideEventArgs> ActiveMemoryChanged;
		public event EventHandler<SideEventArgs> GetAllBluetoothMemoriesComplete;
		public event EventHandler<EventArgs> MemoriesReadyEvent;
		public event EventHandler<EventArgs> DifferentAidsConnected;
		public event EventHandler<EventArgs> NeedToReconnect;
		public event EventHandler<SideEventArgs> TinnitusLevelUpdated;
		public event EventHandler<SideEventArgs> PowerOnGainReceived;
		public event EventHandler<IntCharacteristicEventArgs> DefaultTinnituslevelReceived;
		public event EventHandler<IntListEventArgs> TinnitusMemoryEnableReceived;
		public event EventHandler<BoolCharacteristicEventArgs> UpdateTinnitusWithStreamingChanged;
		public event EventHandler<EventArgs> AllAidsMemoryChanged;
		public event EventHandler<SideEventArgs> TierChanged;

		/// <summary>
		/// Forwards subscriptions straight to the Bluetooth layer's event, so subscribers bypass
		/// HandleStreamingChanged and the model update it performs.
		/// </summary>
		public event EventHandler<IntCharacteristicEventArgs> StreamingChanged
		{
			add { _blue.StreamingChanged += value; }
			remove { _blue.StreamingChanged -= value; }
		}

		public event EventHandler<IntCharacteristicEventArgs> SignalStrengthChanged;
		public event EventHandler<IntCharacteristicEventArgs> BatteryLevelChanged;

		/// <summary>
		/// this lets the app know a different firmware is on the aids, usually after an in-app update
		/// </summary>
		public event EventHandler<EventArgs> FirmwareVersionErrorOccurred;

		/// <summary>
		/// This event occurs when the aid is reconnected after having a Halo or earlier platform FW, 
		/// and persent with Jackson code after FFU or migration
		/// </summary>
		public event EventHandler<EventArgs> FirmwareUpgradedFromHaloToJackson;

		/// <summary>
		/// Signals the copmletion of reading autostreaming state from peripheral.
		/// On receieving this following memory reads can start
		/// </summary>
		public event EventHandler<EventArgs> ReadAutostreamingFeatureStateComplete;

		#endregion

		#region Public Properties

		/// <summary>
		/// Left hearing aid device.
		/// </summary>
		/// <value>The left hearing aid.</value>
		public HearingAid LeftAid
		{
			// Null until the left aid is both discovered and marked complete.
			get { return ActiveAids[FittingSide.Left]; }
		}

		/// <summary>
		/// Right hearing aid device.
		/// </summary>
		/// <value>The right hearing aid.</value>
		public HearingAid RightAid
		{
			get { return ActiveAids[FittingSide.Right]; }
		}
		public HearingAid GetAid(FittingSide side)
		{
			return ActiveAids[side];
		}
		
		/// <summary>
		/// this is a sort of dodge to get back to the save path that used to say _aids.NonDefaultFittingSide for the _aids member.
		/// it is protected, though, so we don't muddy up the interface.
		/// </summary>
		/// <value>The two sided fitting member.</value>
		protected Pair<HearingAid> ActiveAids
		{
			// Any place that needs aids still mid-discovery must read _aids directly instead of
			// this view.
			get { return _aids.ViewFrom(_aidsComplete.NonDefaultFittingSide); }
		}

		/// <summary>
		/// Active side for the current connection
		/// </summary>
		/// <value>The active side.</value>
		public FittingSide ActiveSide
		{
			get { return ActiveAids.NonDefaultFittingSide; }
		}

		public bool IsInDemoMode
		{
			// Because && binds tighter than ||, the persisted demo flag alone is enough; otherwise
			// both sides must be active and either aid must carry its mock ID.
			get { return PersistentApplicationDefaults.GetBoolForKey(Constants.DemoModeKey) || ActiveSide == FittingSide.Both &&
		                                   (LeftAid != null && LeftAid.ID == Constants.MockLeftAid ||
		                                    RightAid != null && RightAid.ID == Constants.MockRightAid); }
		}

		/// <summary>
		/// The active side is no longer "None" and no single sides are in the active side.
		/// </summary>
		public bool AllAidsConnected
		{
			get
			{
				// A single connected aid that reports a partner ID counts as not all connected,
				// while a lone monaural aid counts as connected.
				if (ActiveSide == FittingSide.None || IsOneSideOfAPairMissing())
					return false;
				return true;
			}
		}

		public bool IsDifferentTier
		{
			get
			{
				// Unknown tiers on either side never count as a mismatch, so this stays false
				// until both tiers and all memories are read.
				return LeftAid != null && RightAid != null &&
				       AreMemoriesLoaded &&
					   LeftAid.ProductTier != Tier.Unknown && RightAid.ProductTier != Tier.Unknown &&
				       LeftAid.ProductTier != RightAid.ProductTier;
			}
		}

		/// <summary>
		/// BLE appears to take forty seconds or more to allow charaatistic writes,
		/// 
		/// this property tells us when an aid has had enough time to accept writes.
		/// </summary>
		public virtual bool CustomMemoriesReadyToWrite
		{
			get
			{
				return false;
			}
		}

		public virtual bool AreMemoriesLoaded
		{
			get
			{
				// Unlike AreMemoriesLoadedForConnectedAids, a lone member of a pair reports false
				// here so work waits for the partner.
				if (IsOneSideOfAPairMissing())
					return false;

				if (ActiveSide.IsSingleSide())
					return _aids[ActiveSide].AreAllProfessionalMemoriesLoaded;
				else
					return _aids.Both((a, s) => a != null && a.AreAllProfessionalMemoriesLoaded);
			}
		}

		public virtual bool AreMemoriesLoadedForConnectedAids
		{
			get
			{
				// No check for a missing partner, so a single connected side of a pair can report
				// true once its own memories are read.
				if (ActiveSide.IsSingleSide())
					return _aids[ActiveSide].AreAllProfessionalMemoriesLoaded;
				else
					return _aids.Both((a, s) => a != null && a.AreAllProfessionalMemoriesLoaded); // both true
			}
		}
		public IAidCharacteristicSource AidsSource
		{
			get { return _aidCharacteristicSource; }
		}

		public bool LocationsFull
		{
			get
			{
				// False with no aids connected; otherwise counts memories tied to either a
				// location or a beacon region against the maximum.
				if (GetMemoryProvider() == null)
					return false;

				return GetMemoryProvider().GetAllMemories().Where(m => m.Location != null || m.BeaconRegion != null).Count() >= Constants.MaxNumberOfLocationMemories;
			}
		}
		
		public IAutostream AutostreamHandler
		{
			get { return _autostream; }
		}

		public FeatureSupport HearingAidAutostreamingSupport
		{
			// Supported wins over NotSupported: left Supported and right NotSupported gives
			// Supported; demo mode only turns a fully unreported state into Supported.
			get
			{
				// if either side explicitly FeatureSupport.Supported, then we're good
				if (_aids.Either((ha, r) => ha != null && ha.SupportsAutostreaming == FeatureSupport.Supported))
					return FeatureSupport.Supported;

				// if either side explicitly FeatureSupport.NotSupported, then we report that
				if (_aids.Either((ha, r) => ha != null && ha.SupportsAutostreaming == FeatureSupport.NotSupported))
					return FeatureSupport.NotSupported;

				// in demo mode, null may exist, so we say that it works
				if (IsInDemoMode)
					return FeatureSupport.Supported;

				return FeatureSupport.Unknown;
			}
		}

		public AutostreamingState IsAutostreamingEnabled
		{
			get
			{
				if (ActiveSide == FittingSide.None)
					return AutostreamingState.Unknown;
				// Reports only the first active aid's state and does not compare the two sides.
				return ActiveAids.Enumerate().First().IsAutostreamingFeatureOn;
			}
		}

		public bool IsAutostreamingStateEditable
		{
			get
			{
				// Editable only with every expected aid connected and each of them having reported
				// a known autostreaming state.
				if (!AllAidsConnected)
					return false;
				else
					return ActiveAids.Both((aid, fs) => aid.IsAutostreamingFeatureOn != AutostreamingState.Unknown);
			}
		}

		public IEnumerable<HearingAid> AllAids
		{
			get
			{
				// Left then right, skipping whichever side is not exposed by ActiveAids.
				var aids = new List<HearingAid>(2);
				if (LeftAid != null)
					aids.Add(LeftAid);
				if (RightAid != null)
					aids.Add(RightAid);
				return aids;
			}
		}

		#endregion
		#region CTOR

		/// <summary>
		/// Subscribes to every source and Bluetooth event before the pair fields are initialized,
		/// so no notification may be delivered before construction finishes.
		/// </summary>
		public HearingAidDispenser(IAidCharacteristicSource source, IBluetooth blue)
		{
			_aidCharacteristicSource = source;
			_blue = blue;

			// subscribe to source events
			_aidCharacteristicSource.ActiveMemoryIndexChanged += HandleActiveMemoryIndexChanged;
			_aidCharacteristicSource.AidIDChanged += HandleAidIDChanged;
			_aidCharacteristicSource.OtherHAIdChanged += HandleOtherHAIdChanged;
            _aidCharacteristicSource.BatteryLevelChanged += HandleBatteryLevelChanged;
			_aidCharacteristicSource.SignalStrengthChanged += HandleSignalStrengthChanged;
			_aidCharacteristicSource.VolumeChanged += HandleVolumeChanged;
			_aidCharacteristicSource.TinnitusLevelChanged += HandleTinnitusLevelChanged;
			_aidCharacteristicSource.NoiseControlChanged += HandleNoiseControlChanged;

			_aidCharacteristicSource.AidDiscovered += HandleAidDiscovered;
			_aidCharacteristicSource.StreamingChanged += HandleStreamingChanged;
			_aidCharacteristicSource.ManufacturerChanged += HandleManufacturerChanged;
			_aidCharacteristicSource.VersionChanged += HandleVersionChanged;
			_aidCharacteristicSource.DefaultVolumeReceived += HandlePowerOnGainReceived;
			_aidCharacteristicSource.DefaultTinnitusLevelReceived += HandleDefaultTinnitusLevelReceived; 
			_aidCharacteristicSource.TinnitusMemoryEnabled += HandleTinnitusMemoriesEnabled;
			_aidCharacteristicSource.HaInfoChanged += HandleHaInfoChanged;
			_blue.AidDisconnected += HandleAidDisconnected;

			_aids = new Pair<HearingAid>(null, null);
			_aidsComplete = new Pair<bool>(false, false);
			_disconnectedSides = new List<Side>();
			_cancellationTokenPair = new Pair<CancellationTokenSource>();
			// Each side gets its own throttler so rapid writes to one side do not delay the other.
			_volumeWriteThrottler = new Pair<VolumeWriteThrottler>(new VolumeWriteThrottler(), new VolumeWriteThrottler());
		}

		#endregion
		#region IAidCharacteristicSource Event Handlers
		private void HandleVersionChanged(object sender, CharacteristicEventArgs<byte[]> e)
		{
			// The aid may be null if the version arrives after a disconnect; then the value is
			// dropped.
			var aid = _aids[e.Side.ToFS()];

			if(aid != null)
			{
				aid.FirmwareVersion = e.Value;

				bool isDemoMode = PersistentApplicationDefaults.GetBoolForKey(Constants.DemoModeKey);
				
				if (aid.FirmwareVersion != null && !isDemoMode) 
				{
					// Runs before PersistFirmwareVersionInfo so the comparison sees the version
					// stored from the previous connection rather than the one just received.
					CheckForFFUScenarios(aid);
					PersistFirmwareVersionInfo(aid);
				}
			}
		}

        private void HandleHaInfoChanged(object sender, HaInfoEventArgs e)
        {
            Logger.Debug($"in HearingAidDispenser.HandleHaInfoChanged for {e.Side} side");
            // Lite mode skips vendor data entirely and always reports the low tier.
            if (PersistentApplicationDefaults.GetBoolForKey(Constants.LiteModeKey))
            {
                Logger.Debug($"{e.Side} side setting low tier for LiteMode");
                _aids[e.Side.ToFS()].ProductTier = Tier.NONEVOLV_LOW;
                TierChanged.SafeInvoke(this, new SideEventArgs(e.Side));
                return;
            }

            var decoder = new VendorDataFieldDecoder();
            IDictionary<string, object> decodedVendorData = null;
            try
            {
                // A decode failure is logged and TierChanged is not raised, leaving the previous
                // tier in place.
                decodedVendorData = decoder.DecodeVendorData(e.Bytes);
            }
            catch (Exception ex)
            {
                Logger.Error("Error parsing vendor data: " + ex.Message + ex.StackTrace);
                return;
            }

            object productFamilyId;
            if (!decodedVendorData.TryGetValue(ProductFamilyIdVendorDataKey, out productFamilyId))
            {
                Logger.Error("Parsed vendor data did not contain product family ID. Vendor data: " + decodedVendorData);
                return;
            }
            
            // The family ID is passed as its string form, whatever type the decoder stored.
            var tier = TierHelper.FromProductFamilyId(productFamilyId.ToString());

            _aids[e.Side.ToFS()].ProductTier = tier;
            Logger.Debug($"{e.Side} side product tier is {tier}");
            TierChanged.SafeInvoke(this, new SideEventArgs(e.Side));

        }

		void CheckForFFUScenarios(HearingAid aid)
		{
			Logger.Debug("in HearingAidDispenser.CheckForFFUScenarios");

			IList<string> hearingAidIdsWithUserMemoryChanges = GeoMemoryUtilities.GetAllDistinctHearingAidIDsWithUserMemoryChanges();

			if (hearingAidIdsWithUserMemoryChanges != null)
			{

				// Only aids that already have stored user memory changes are checked for a
				// firmware transition.
				if (hearingAidIdsWithUserMemoryChanges.Contains(aid.ID))  //if aid was reconnected after FFU
				{
					var persistedFirmwareVersion = HearingAidDispenser.GetPersistedFirmwareVersion(aid);
					var connectedFirmwareVersion = aid.FirmwareVersionString();

					// Requires both versions to be known and different, with the persisted program
					// segment "0" and the connected one "1"; any other pair of segments raises
					// nothing.
					if(persistedFirmwareVersion != null && !connectedFirmwareVersion.Equals(persistedFirmwareVersion) && !persistedFirmwareVersion.Equals("Unknown") && !connectedFirmwareVersion.Equals("Unknown") 
						&& (HearingAidDispenser.GetProgramVersion(persistedFirmwareVersion) == "0" && HearingAidDispenser.GetProgramVersion(connectedFirmwareVersion) == "1")) // This is halo to jackson
					{
						Logger.Debug("Firmware upgraded from Halo to Jackson detected");

						FirmwareUpgradedFromHaloToJackson.SafeInvoke(this, null);
					}
				}
			}
		}

		static string GetProgramVersion(string firmwareVersion)
		{
			if (string.IsNullOrEmpty(firmwareVersion) || firmwareVersion.Equals("Unknown"))
				return null;
			// For "a.b.c.d" this returns "b"; strings with fewer than four dot-separated parts
			// return null, as do empty or "Unknown" input.
			var fwVersoionSubStrings = firmwareVersion.Split('.');
			if (fwVersoionSubStrings != null && fwVersoionSubStrings.Length >= 4)
				return fwVersoionSubStrings[1];
			else
				return null;
		}

		static void PersistFirmwareVersionInfo(IHearingAid aid)
		{
			Logger.Debug("in HearingAidDispenser.PersistFirmwareVersionInfo");

			//persist FW info 
			if (aid.FirmwareVersion.Length > 11)  //make sure that the aid sends complete FW info
			{
				if (!String.IsNullOrEmpty(aid.FirmwareVersionString()))
				{
					if (aid.Side == Side.Left)
					{
						PersistentApplicationDefaults.SetStringForKey(aid.FirmwareVersionString(), "LeftFirmwareVersion");
						PersistentApplicationDefaults.SetStringForKey(aid.FirmwareConfigString(), "LeftFirmwareConfig");
					}
					else
					{
						PersistentApplicationDefaults.SetStringForKey(aid.FirmwareVersionString(), "RightFirmwareVersion");
						PersistentApplicationDefaults.SetStringForKey(aid.FirmwareConfigString(), "RightFirmwareConfig");
					}
				}
			}
		}

		static string GetPersistedFirmwareVersion(IHearingAid aid)
		{
			Logger.Debug("in HearingAidDispenser.GetPersistedFirmwareVersion");

			// Any side other than Left reads the right-hand key.
			if (aid.Side == Side.Left)
				return PersistentApplicationDefaults.GetStringForKey("LeftFirmwareVersion");
			else
				return PersistentApplicationDefaults.GetStringForKey("RightFirmwareVersion");
		}

		void HandleAidDiscovered (object sender, SideEventArgs e)
		{
			// Always replaces the model with a fresh aid, so values read before a reconnect are
			// discarded and must be read again.
			_aids[e.Side.ToFS()] = new HearingAid () 
			{
				Side = e.Side,
			};

			// check to see if this aid is in our disconnected list, if so, its a reconnect scenario.
			if (_disconnectedSides.Exists(s => s == e.Side))
			{
				_aids[e.Side.ToFS()].IsReconnecting = true;
				_disconnectedSides.RemoveAll(s => s == e.Side);
			}
		}

		void HandleOtherHAIdChanged(object sender, StringCharacteristicEventArgs e)
		{
			// Assumes HandleAidDiscovered already created this side's model.
			if (_aids[e.Side.ToFS()].OtherID == e.Value)
				return;

			_aids[e.Side.ToFS()].OtherID = e.Value;	
			// Discovery completes on whichever of the two ID notifications arrives second, since
			// each handler calls this check.
			CheckHearingAidFullyDiscovered (e.Side);
		}

		void HandleAidIDChanged(object sender, StringCharacteristicEventArgs e)
		{
			if (_aids[e.Side.ToFS()].ID == e.Value)
				return;

			_aids[e.Side.ToFS()].ID = e.Value;
			// Saved per side; empty IDs are skipped by PersistSerialNumber.
			PersistSerialNumber (_aids [e.Side.ToFS()]);

			CheckHearingAidFullyDiscovered (e.Side);
		}

		void HandleAidDisconnected(object sender, SideEventArgs e)
		{
			Logger.Debug("in HearingAidDispenser.HandleAidDisconnected");

			var fittingSide = e.Side.ToFS();
			// Ignores repeated or unknown disconnects for a side that is already cleared.
			if (_aids[fittingSide] == null)
				return;

			//cancel any pending memory cancellation tokens
			if (_cancellationTokenPair[fittingSide] != null)
			{
				_cancellationTokenPair[fittingSide].Cancel();
			}

			if (_writeMemoryCancellationTokenSource != null)
			{
				_writeMemoryCancellationTokenSource.Cancel();
			}
			// Recorded before the model is cleared so the next discovery of this side is flagged
			// as reconnecting.
			_disconnectedSides.Add (e.Side);
			_aidsComplete[fittingSide] = false;
			_aids.SetValue (e.Side.ToFS(), null);
			// Raises VolumeUpdated with null arguments so listeners refresh every side instead of
			// one.
			OnVolumeChanged();

			// Automatic memory changes are cleared only when no aid remains exposed.
			if (ActiveSide == FittingSide.None)
			{
				AutomaticMemoryChangeProcessor.ClearAutomaticMemoryChanges();
			}
			Logger.Debug("in HearingAidDispenser.HandleAidDisconnected about to invoke AidDisconnected event");
			AidDisconnected.SafeInvoke(this, e);
			// Hook for subclasses, called last after listeners have been told of the disconnect.
			ClearSoundpointInitTasks();
        }

		protected virtual void ClearSoundpointInitTasks()
		{
		}

		void HandleStreamingChanged(object sender, IntCharacteristicEventArgs e)
		{
			Logger.Debug($"in HearingAidDispenser.HandleStreamingChanged with value {e.Value} for side {e.Side}");

			FeatureState stream = FeatureState.Off;

            // 0 and 2 map to Off, 1 and 3 to On; any other value leaves the default Off.
            if (e.Value == 0 || e.Value == 2)
                stream = FeatureState.Off;
            else if (e.Value == 1 || e.Value == 3)
                stream = FeatureState.On;

			var aid = _aids [e.Side.ToFS()];

			if (aid == null) 
				return;

			// The two enablement events carry the inverse of streaming: streaming On sends false,
			// Off sends true.
			if (aid.StreamingStatus != stream) 
			{
				NoiseControlEnablementToggled.SafeInvoke (this, new BoolCharacteristicEventArgs (e.Side, stream == FeatureState.On ? false : true));
				UpdateTinnitusWithStreamingChanged.SafeInvoke (this, new BoolCharacteristicEventArgs (e.Side, stream == FeatureState.On ? false : true));
				aid.StreamingStatus = stream;
			}

            // A value of 3 updates streaming state but does not switch autostream memories.
            if (e.Value != 3)
            {
                Logger.Debug($"in HearingAidDispenser.HandleStreamingChanged about to invoke SwitchAutostreammemories for side {e.Side}");
                SwitchAutoStreammemories(stream, e.Side.ToFS ());
            }
        }

		void HandleVolumeChanged (object sender, IntCharacteristicEventArgs e)
		{
			var ha = _aids [e.Side.ToFS ()];
			if(ha == null)
				return;

			// Mute notifications update the return level even when the volume itself has not
			// changed; a return level of 0 or below is ignored.
			if(e is MuteReceivedEventArgs)
			{
				var muteEventArgs = e as MuteReceivedEventArgs;

				if(muteEventArgs.ReturnLevel > 0)
					_aids[e.Side.ToFS()].ReturnLevel = muteEventArgs.ReturnLevel;
			}

			// Duplicate values raise no events.
			if (ha.Volume == e.Value)
				return;

			ha.Volume = e.Value;

			VolumeUpdated.SafeInvoke(this, new SideEventArgs(e.Side));
			VolumeUpdatedForWearables.SafeInvoke(this, new SideEventArgs(e.Side));
		}

		void HandlePowerOnGainReceived (object sender, IntCharacteristicEventArgs e)
		{
			var ha = _aids [e.Side.ToFS ()];
			if(ha == null)
				return;
			// Scales the raw default volume by the maximum control value into the aid's power-on
			// gain.
			ha.PowerOnGainPercent = e.Value / Constants.MaxVolumeControlValue;
			PowerOnGainReceived.SafeInvoke(this, new SideEventArgs(e.Side));
		}

		void HandleDefaultTinnitusLevelReceived (object sender, IntCharacteristicEventArgs e)
		{
			Logger.Debug($"in HearingAidDispenser.HandleDefaultTinnitusLevelReceived to {e.Value} for side {e.Side}");

			var ha = _aids [e.Side.ToFS ()];
			if(ha == null)
				return;
			ha.TinnitusDefaultLevel = e.Value;
            DefaultTinnituslevelReceived.SafeInvoke(this, e);
		}		

		void HandleTinnitusMemoriesEnabled (object sender, IntListEventArgs e)
		{
			Logger.Debug($"in HearingAidDispenser.HandleTinnitusMemoriesEnabled for side {e.Side}");

			var ha = _aids [e.Side.ToFS ()];
			if(ha == null)
				return;
			ha.TinnitusEnabledMemories = e.IntList;
			TinnitusMemoryEnableReceived.SafeInvoke(this, e);
		}

		void HandleTinnitusLevelChanged (object sender, TinnitusLevelEventArgs e)
		{
			var ha = _aids [e.Side.ToFS ()];
			if(ha == null)
				return;

			ha.TinnitusMuteState = e.MuteState;

			// When muted, the received value is kept as the return level and the displayed level
			// becomes 0.
			if (e.MuteState == (int)MuteState.Mute)
			{
				ha.TinnitusReturnLevel = e.Value;
				ha.TinnitusLevel = 0;
			}
			else
			{
				ha.TinnitusLevel = e.Value;
			}

			TinnitusLevelUpdated.SafeInvoke(this, new SideEventArgs(e.Side));
		}

		void HandleNoiseControlChanged (object sender, BoolCharacteristicEventArgs e)
		{
			try
			{
				var ha = _aids [e.Side.ToFS ()];
				if (ha == null)
					return;

				// Repeated notifications with an unchanged state are dropped before any logging or
				// event.
				if (ha.NoiseControl == (e.Value ? FeatureState.On : FeatureState.Off))
					return;

				Logger.Debug("in HearingAidDispenser.HandleNoiseControlChanged current NC state is " + ha.NoiseControl.ToString());
				Logger.Debug("in HearingAidDispenser.HandleNoiseControlChanged to " + e.Value.ToString() + " for " + e.Side.ToString());

				// Receiving any change marks the aid as supporting noise control, which
				// SetNoiseControl checks before writing.
				ha.SupportsNoiseControl = FeatureSupport.Supported;
				ha.NoiseControl = e.Value ? FeatureState.On : FeatureState.Off;

				NoiseControlUpdated.SafeInvoke(this, new SideEventArgs(e.Side));
			}
			catch (Exception ex)
			{
				Logger.Debug("in HearingAidDispenser.HandleNoiseControlChanged, exception is " + ex.Message + ", at " + ex.StackTrace);
			}
		}
		public void ShowNoiseControl(bool isVisible)
		{
			// The visibility preference is persisted first; hiding also writes noise control off
			// to the aids.
			PersistentApplicationDefaults.SetBoolForKey(isVisible, Constants.ShowNoiseControlKey);

			if (!isVisible) // just turn it off
				SetNoiseControl(false);

			// raise event so new controls can be announced
			if (LeftAid != null)
				NoiseControlUpdated.SafeInvoke(this, new SideEventArgs(Side.Left));
			if (RightAid != null)
				NoiseControlUpdated.SafeInvoke(this, new SideEventArgs(Side.Right));
		}

		void HandleSignalStrengthChanged (object sender, IntCharacteristicEventArgs e)
		{
			var ha = _aids [e.Side.ToFS ()];
			// Unchanged signal strength raises no event.
			if(ha == null || ha.SignalStrength == e.Value)
				return;

			ha.SignalStrength = e.Value;
			SignalStrengthChanged.SafeInvoke(this, e);
		}

	    void HandleBatteryLevelChanged (object sender, IntCharacteristicEventArgs e)
		{	
			var ha = _aids [e.Side.ToFS ()];
			if (ha == null) 
				return;

            var batteryLevel = e.Value;
            // Values outside 0 to 10 become 0: 12 is stored as 0, 7 stays 7. The event still
            // carries the raw value.
            batteryLevel = batteryLevel > 10 || batteryLevel < 0 ? 0 : batteryLevel;
            ha.BatteryLevel = batteryLevel;

			Logger.Debug("in HearingAidDispenser.HandleBatteryLevelChanged for " + e.Side.ToString());

            BatteryLevelChanged.SafeInvoke(this, e);
		}
		#endregion

		protected void OnVolumeChanged()
		{
			VolumeUpdated.SafeInvoke(this, null);
		}

		#region Hearing Aid Discovery related methods

		/// <summary>
		/// Expects the side's model to exist, which HandleAidDiscovered guarantees before ID
		/// notifications arrive.
		/// </summary>
		protected void CheckHearingAidFullyDiscovered(Side side)
		{
			Logger.Debug("In CheckHearingAidFullyDiscovered for side: "+side.ToString());

			HearingAid currentHA = _aids[side.ToFS()];

			// Check to make sure that the HA ids have been read.
			if (currentHA.ID != null && currentHA.OtherID != null)
			{
				if (currentHA.ID == currentHA.OtherID)
					Logger.Error("these hearing aids are in a VERY bad state, ha_id and other_ha_id are identical");

				// The duplicate-ID check only logs; discovery continues either way.
				if (ActiveSide != FittingSide.None &&
				    !ActiveSide.IsSingleSide() &&
				    _aids.Both((a,b) => a.ID != null) &&
				    _aids.Left.ID == _aids.Right.ID)
				{
					Logger.Error("these hearing aids are in a VERY bad state, the ha_ids on both sides are identical");
				}

				// Setting this side complete and checking the opposite side must happen together
				// so that two sides finishing at once cannot both miss each other.
				lock (_locker)
				{
					_aidsComplete[side.ToFS()] = true;
					// NewAidDiscovered is withheld when ShouldContinue decides a replacement flow
					// has taken over.
					if (ShouldContinue(side))
					{
						NewAidDiscovered.SafeInvoke(this, new SideEventArgs(side));
					}
				}
			}
		}

		protected virtual void HandleActiveMemoryIndexChanged(object sender, IntCharacteristicEventArgs e)
		{
			UpdateModelObjectsWithActiveMemory(e.Side, e.Value);
		}

		protected abstract void UpdateModelObjectsWithActiveMemory(Side side, int memoryIndex);

		protected void HandleManufacturerChanged(object sender, StringCharacteristicEventArgs e)
		{
			var ha = _aids [e.Side.ToFS ()];

			if (ha != null)
			{
				ha.Manufacturer = e.Value;

				bool isDemoMode = PersistentApplicationDefaults.GetBoolForKey(Constants.DemoModeKey);

				if (!isDemoMode)
				{
					PersistMfgInfo(ha);
				}
			}
		}

		static void PersistMfgInfo(IHearingAid aid)
		{
			Logger.Debug("in HearingAidDispenser.PersistMfgInfo");
			if (aid.Side == Side.Left)
				PersistentApplicationDefaults.SetStringForKey(aid.Manufacturer, "LeftMfgInfo");
			else
				PersistentApplicationDefaults.SetStringForKey(aid.Manufacturer, "RightMfgInfo");
		}

		public static string GetPersistedMfgInfo()
		{
			// Prefers the left value and falls back to the right when left is null or empty.
			var info = PersistentApplicationDefaults.GetStringForKey("LeftMfgInfo");

			if (string.IsNullOrEmpty(info))
				info = PersistentApplicationDefaults.GetStringForKey("RightMfgInfo");

			return info;
		}

		static void PersistSerialNumber(IHearingAid aid)
		{
			// Stores the ID under a per-side key; reads back through GetPersistedSerialNumber.
			Logger.Debug("in HearingAidDispenser.PersistMfgInfo");

			if (!string.IsNullOrEmpty(aid.ID))
			{
				if (aid.Side == Side.Left)
					PersistentApplicationDefaults.SetStringForKey(aid.ID, "LeftSerialNumber");
				else
					PersistentApplicationDefaults.SetStringForKey(aid.ID, "RightSerialNumber");
			}
		}

        public static string GetPersistedSerialNumber(Side side)
        { 
            string persistedSerialNumber;

            if (side == Side.Left)
            {
                persistedSerialNumber = PersistentApplicationDefaults.GetStringForKey("LeftSerialNumber");
            }
            else
            {
				persistedSerialNumber = PersistentApplicationDefaults.GetStringForKey("RightSerialNumber");
            }

            return persistedSerialNumber;
        }

		protected void RaiseFirmwareVersionError()
		{
			FirmwareVersionErrorOccurred.SafeInvoke(this, EventArgs.Empty);
		}

		public async Task GetAllMemories(Side side, Progress<MemoryProgress> progress)
		{

			// GetAllBluetoothMemoriesComplete fires only after the Bluetooth read finishes; an
			// exception from the read skips the event.
			await _blue.GetAllMemories(side, progress);

			GetAllBluetoothMemoriesComplete.SafeInvoke(this, new SideEventArgs(side));

		}

		public void UpdateMemoryWithProgress(MemoryProgress memoryProgress)
		{
			// update Professional memories
			var ha = _aids[memoryProgress.FittingSide];

			// Progress for a side with no model or no professional memory list is dropped without
			// marking anything loaded.
			if (ha == null)
				return;

            if (ha.ProfessionalMemories == null)
                return;

			foreach (var mem in memoryProgress.Memories)
			{
				Logger.Debug($"adding memory {mem.Name} / {mem.MemoryIndex} to {memoryProgress.FittingSide} aid");

				AddMemoryToHearingAid(ha, mem);
			}

			// notify about status
			ha.AreAllProfessionalMemoriesLoaded = true;

			// Posts an internal notification when both sides have loaded and their professional
			// memory counts differ.
			if (IsUnequalNumberOfMemoriesPerSide())
				NotificationProvider.PostInternalNotification(Constants.DifferentNumberOfMemoriesPerSideEvent);
		}

	    bool IsUnequalNumberOfMemoriesPerSide()
		{
			// Only meaningful for a binaural connection with both sides fully loaded.
			if (ActiveSide != FittingSide.Both)
				return false;

			if (!RightAid.AreAllProfessionalMemoriesLoaded || !LeftAid.AreAllProfessionalMemoriesLoaded)
				return false;

			return GetAid(FittingSide.Left).ProfessionalMemories.Count != GetAid(FittingSide.Right).ProfessionalMemories.Count;
		}

		public virtual Task<bool> WriteActiveMemoryToAllPeripherals(int memoryID, bool raiseChangeEvents = true, CancellationToken externalCancellationToken = default(CancellationToken))
		{
			// The external cancellation token is not used by this base implementation.
			return _aidCharacteristicSource.WriteActiveMemoryToAllPeripherals(memoryID, raiseChangeEvents);
		}

		/// <summary>
		/// A streaming memory is a user-created memory pushed into one aid's RAM, which takes the
		/// fitting behind the dispenser.
		/// </summary>
		public abstract Task<bool> WriteActiveStreamingMemoryToAllPeripherals(int memoryID, FittingSide side, bool raiseChangeEvents = true, CancellationToken externalCancellationToken = default(CancellationToken));

		public void WriteTinnitusLevel(int value, Side side, bool useThrottling = true)
		{
			if (useThrottling)
			{
				Logger.Debug("Calling throttler for side: " + side.ToString());
				// The lambda is handed to the side's throttler, which decides when it runs.
				_volumeWriteThrottler[side.ToFS()].AttemptVolumeWrite(() =>
				{
					SetTinnitusLevelOnAid(value, side);
				});
			}
			else
			{
				SetTinnitusLevelOnAid(value, side);
			}
		}

		void SetTinnitusLevelOnAid(int level, Side side)
		{
			var ha = GetAid(side.ToFS());

			if (ha == null)
			{
				return;
			}

			// Clamps to 0..255 and sets mute from the result: -5 becomes 0 muted, 300 becomes 255
			// unmuted.
			if (level <= 0)
			{
				level = 0;
				ha.TinnitusMuteState = (int)MuteState.Mute;
			}
			else
			{
				ha.TinnitusMuteState = (int)MuteState.Unmute;
			}

			if (level > 255)
			{
				level = 255;
			}

			ha.TinnitusLevel = level;

			try
			{
				// Sends mute state, level and stored return level together; write errors are
				// logged and not rethrown, so the model keeps the new level.
				_aidCharacteristicSource.WriteTinnitusLevel(ha.TinnitusMuteState, ha.TinnitusLevel, ha.TinnitusReturnLevel, side);
			}
			catch (Exception ex)
			{
				Logger.Error(string.Format("Exception in HearingAidDispenser.WriteTinnitusLevel. {0} {1} {2}",ex.Message,ex.Source,ex.StackTrace));
			}
		}

		public void WriteDeviceVolume(int value, Side side, bool useThrottling = true)
		{
			if (useThrottling)
			{
				Logger.Debug("Calling throttler for side: " + side.ToString());
				// The two-argument call binds to the private overload, since C# prefers the
				// candidate needing no default arguments, so this does not recurse.
				_volumeWriteThrottler[side.ToFS()].AttemptVolumeWrite(() =>
				{
					WriteDeviceVolume(value, side);
				});
			}
			else
			{
				WriteDeviceVolume(value, side);
			}

		}

		void WriteDeviceVolume(int value, Side side)
		{
			// Clamps between MinVolume and MaxVolume before updating the model and writing.
			if (value < Constants.MinVolume)
				value = Constants.MinVolume;
			if (value > Constants.MaxVolume)
				value = Constants.MaxVolume;


			var ha = GetAid(side.ToFS());

			if (ha != null)
			{
				ha.Volume = value;
			}

			try
			{
				_aidCharacteristicSource.WriteDeviceVolume(value, side, ha.ReturnLevel);
			}
			catch (Exception ex)
			{
				Logger.Error(string.Format("Exception in HearingAidDispenser.WriteDeviceVolume. {0} {1} {2}",ex.Message,ex.Source,ex.StackTrace));
			}

			// Only the wearables event is raised here; WriteDeviceVolumeWithUiUpdate adds
			// VolumeUpdated for the UI.
			VolumeUpdatedForWearables.SafeInvoke(this, new SideEventArgs(side));
		}

		public void WriteDeviceVolumeWithUiUpdate(int value, Side side)
		{
			WriteDeviceVolume(value, side);
			VolumeUpdated.SafeInvoke(this, new SideEventArgs(side));
		}
			
		// note: bilateral or single sided
		public void MuteAllConnectedPeripherals()
		{
			// One silent aid is enough to make the whole call an unmute of every connected aid.
			var shouldUnmute = false;
			foreach (var aid in ActiveAids.Enumerate())
			{
				if (aid.SafeGetVolume() == 0.0f)
					shouldUnmute = true;
			}

			PerformOnAllConnectedAids(aid =>
			{
				if (!shouldUnmute)
				{
					// On mute each aid's current volume is kept both as its return level and in
					// persisted storage for the later unmute.
					aid.ReturnLevel = (int)aid.SafeGetVolume();
					PersistentApplicationDefaults.SetFloatForKey(aid.SafeGetVolume(),
						aid.Side == Side.Left ? "LastLeftSharedVolume" : "LastRightSharedVolume");
					WriteDeviceVolumeWithUiUpdate(0, aid.Side);
				}
				else
				{
					// On unmute the persisted per-side volume is written back, rounded by
					// Convert.ToInt32.
					var volToSet = PersistentApplicationDefaults.GetFloatForKey(aid.Side == Side.Left ? "LastLeftSharedVolume" : "LastRightSharedVolume");
					WriteDeviceVolumeWithUiUpdate((Convert.ToInt32(volToSet)), aid.Side);
				}
			});
		}

		// note: bilateral or single sided
		public void SetVolumeToUseGainForAllConnectedPeripherals()
		{
			PerformOnAllConnectedAids(aid =>
			{
				// The persisted power-on gain is a fraction of MaxVolume: 0.5 writes half of
				// MaxVolume after rounding.
				var volume = PersistentApplicationDefaults.GetDoubleForKey(aid.Side == Side.Left ? "LeftPowerOnGain" : "RightPowerOnGain") * Constants.MaxVolume;

				WriteDeviceVolumeWithUiUpdate((Convert.ToInt32(volume)), aid.Side);
			});
		}

		// note: bilateral or single sided
		public void SetConnectedPeripheralsToDefaultSettings()
		{
			SetVolumeToUseGainForAllConnectedPeripherals();
			var theDefaultMemory = GeoMemoryUtilities.GetDefaultMemory();
			if (theDefaultMemory != null)
			{
				// A user-created default memory leaves the active memory unchanged; only the
				// volume is reset.
				if (!theDefaultMemory.IsUserCreated)
				{
					WriteActiveMemoryToAllPeripherals(theDefaultMemory.MemoryIndex);
				}
			}
			else
			{
				// Without any default memory the normal memory index is written instead.
				WriteActiveMemoryToAllPeripherals(Constants.NormalMemoryIndex);
			}
		}

		public void EnteredMemoryArea(int memoryIndex)
        {
			// Geofence entries are ignored until every connected aid has read its professional
			// memories.
			if (GetMemoryProvider() == null || !AreMemoriesLoadedForConnectedAids)
				return;

			WriteActiveMemoryToAllPeripherals(memoryIndex);
		}

		public virtual IMemoryProvider GetMemoryProvider()
		{
			if (ActiveSide == FittingSide.None)
				return null;

			// Uses a combined provider only when both sides have geo memories; otherwise falls
			// back to the left aid if included, else the right.
			if (ActiveSide.IsSideIncluded(FittingSide.Both) && LeftAid.GetGeoMemories() != null && RightAid.GetGeoMemories() != null)
				return new BinauralMemoryProvider(LeftAid.GetGeoMemories(), RightAid.GetGeoMemories());

			return (ActiveSide.IsSideIncluded(FittingSide.Left) ? LeftAid : RightAid).GetGeoMemories();
		}

		public void ReadStreamingStatus()
		{
			_aidCharacteristicSource.ReadStreamingStatus();
		}

		public bool AreHAStreaming()
		{
			return _aids.Either((ha, r) => ha != null && ha.StreamingStatus == FeatureState.On);
		}

		public bool SetNoiseControl(bool isOn)
		{
			// Writes only when at least one side has reported noise control support; the result is
			// always true.
			if (_aids.Either((aid,fs) => aid != null && aid.SupportsNoiseControl == FeatureSupport.Supported)) // if either side works, we can proceed with the check
				_aidCharacteristicSource.WriteNoiseControlToAllSides(isOn); // implicitly to just the sides that will work
			
			return true; 
		}

		public bool SupportsANCS()
		{	
			// Checks the left aid when present, otherwise the right.
			var ha = LeftAid != null ? LeftAid : RightAid;

			if(ha == null)
				return false;

			// Support depends only on the firmware platform ID being above the Tesla firmware
			// constant.
			if (ha.FirmwareConfigPlatformID() > Constants.TeslaFirmware) 
			{
				return true;
			} 
			else 
			{
				return false;
			}
		}

		public bool SupportsNoiseManagement()
		{
			var ha = LeftAid != null ? LeftAid : RightAid;

			if (ha == null)
				return false;

			return true;
		}

		void PerformOnAllConnectedAids(Action<HearingAid> actionToPerform)
		{
			// Copies the active aids into a list before acting on them.
			ActiveAids.Enumerate()
					  .ToList()
					  .ForEach(aid => actionToPerform(aid));
		}

		bool ShouldContinue (Side side)
		{
			bool shouldContinue;
		
			// Replacement checks run only for the first side to complete; once the partner is
			// complete, or in demo mode, discovery proceeds.
			if (_aidsComplete [side.ToFS().OppositeSide()] || PersistentApplicationDefaults.GetBoolForKey (Constants.DemoModeKey)) {
				// both are here, continue on, no replacement processing needed
				shouldContinue = true;
			} else {
				// Refreshes the cached ID list that the replacement helpers below depend on.
				_aidIDsInDatabase = GeoMemoryUtilities.GetAllDistinctHearingAidIDsWithUserMemoryChanges ();

				if (_aidIDsInDatabase.Count == 0) {
					// this is true as long there weren't any left and or right hearing aids in the memory database, continue on
					shouldContinue = true;
				} else {
					var connectedAid = GetAid (side.ToFS ());

					// A true result lets NewAidDiscovered fire; false leaves the replacement flow
					// to drive what happens next.
					shouldContinue = HearingAidReplacementExtensions.HandleReplacementScenarioIfNeeded (this, connectedAid);
				}
			}

			return shouldContinue;
		}


		internal void DisconnectFromBothSides ()
		{
			_blue.DisconnectFromAllPeripherals ();
		}

		internal void DisconnectFromBothSidesAndStartOver ()
		{
			Logger.Debug("in HearingAidDispenser.DisconnectFromBothSidesAndStartOver()");

			// cause HearingPermission abort progress
			AidDisconnected.SafeInvoke (this, new SideEventArgs (Side.Left));
			AidDisconnected.SafeInvoke (this, new SideEventArgs (Side.Right));
			_blue.DisconnectFromAllPeripherals ();

			// The Bluetooth layer is reset and restarted, so discovery begins again from scratch.
			_blue.PrepareToStartAgain ();

			_blue.Start ();
		}

		internal void InvokeDifferentAidsConnected ()
		{
			DifferentAidsConnected.SafeInvoke (this, EventArgs.Empty);
		}

		internal void InvokeNeedToReconnect ()
		{
			NeedToReconnect.SafeInvoke (this, EventArgs.Empty);
		}

		internal bool HaveAllHearingAidsBeenReplaced (HearingAid connectedAid)
		{
			// With stored IDs {A, B}, an aid with ID C and partner D counts as fully replaced; an
			// empty partner ID counts as a monaural aid.
			return !_aidIDsInDatabase.Contains (connectedAid.ID) 
				&& (!_aidIDsInDatabase.Contains (connectedAid.OtherID) || connectedAid.OtherID == string.Empty); // monaural scenario
		}

		internal bool OneSideOfAPairReplaced (HearingAid connectedAid)
		{
			// Requires a partner ID and exactly one of the two IDs in storage: stored {A, B}, aid
			// A with partner C gives true.
			return !string.IsNullOrEmpty (connectedAid.OtherID) 
				&& (_aidIDsInDatabase.Contains (connectedAid.ID) && !_aidIDsInDatabase.Contains (connectedAid.OtherID) // left and right in database and connected aid is left
				|| (!_aidIDsInDatabase.Contains (connectedAid.ID) && _aidIDsInDatabase.Contains (connectedAid.OtherID))); // left and right in database and connected aid is right
		}

		internal bool MonauralAidBecameAPair (HearingAid connectedAid)
		{
			// Only checks that storage holds one ID and the connected aid now reports a partner.
			return _aidIDsInDatabase.Count == 1 
				&& !string.IsNullOrEmpty (connectedAid.OtherID); // left and right NOT in database and connected aid is a pair
		}

		internal string GetOrphanedAidIDFromDatabase (HearingAid connectedAid)
		{
			// First throws InvalidOperationException if every stored ID belongs to the connected
			// pair.
			return _aidIDsInDatabase.First (s => connectedAid.ID != s && connectedAid.OtherID != s);
		}

		internal string GetConnectedAidIDNotInDatabase (HearingAid connectedAid)
		{			
				// Returns the aid's own ID when it is not stored, otherwise its partner's ID.
				return !_aidIDsInDatabase.Contains (connectedAid.ID) ? connectedAid.ID : connectedAid.OtherID; // only the aid that is not in the database
        }

		internal bool InReplacementScenario (FittingSide side)
		{
			// Refreshes the cached IDs before the helpers read them; demo mode or an empty store
			// never counts as replacement.
			_aidIDsInDatabase = GeoMemoryUtilities.GetAllDistinctHearingAidIDsWithUserMemoryChanges ();

			if (PersistentApplicationDefaults.GetBoolForKey (Constants.DemoModeKey) || _aidIDsInDatabase.Count == 0)
				return false;

			var connectedAid = ActiveAids [side];

			return HaveAllHearingAidsBeenReplaced (connectedAid)
				|| MonauralAidBecameAPair (connectedAid)
				|| OneSideOfAPairReplaced (connectedAid);
		}

		protected void SynchronizeVolumeAndActiveMemoryIfNeeded()
		{
			var side = FittingSide.None;

			// Builds the set of reconnecting sides; only exactly one reconnecting side leads to
			// any synchronization below.
			if (LeftAid != null && LeftAid.IsReconnecting)
				side = side.AddSide(FittingSide.Left);

			if (RightAid != null && RightAid.IsReconnecting)
				side = side.AddSide(FittingSide.Right);
			
			// A reconnecting side is muted to match a partner that is at volume 0.
			if (ShouldMuteReconnectingAid(side))
			{
				Logger.Debug("****synchronizing mute state per side for reconnecting side of a pair");
				Side sideToSendSignal = (side == FittingSide.Left) ? Side.Left : Side.Right;
				WriteDeviceVolumeWithUiUpdate(0, sideToSendSignal);
			}			

			if (ShouldSynchronizeMemoryOfReconnectingAid(side))
			{
				// The memory of the side that stayed connected is written to all aids, unless it
				// is user-created.
				if(!_aids[side.OppositeSide()].ActiveMemory.IsUserCreated)
				{
					Logger.Debug($"****synching memory for {side} to MemoryIndex {_aids[side.OppositeSide()].ActiveMemory.MemoryIndex}");
					WriteActiveMemoryToAllPeripherals(_aids[side.OppositeSide()].ActiveMemory.MemoryIndex);
				}
			}
		}


		protected void RaiseMemoriesReadyEventIfReady()
		{
			// Raised only once every connected aid has read its professional memories.
			if (AreMemoriesLoadedForConnectedAids)
				MemoriesReadyEvent.SafeInvoke (this, EventArgs.Empty);
		}

		protected void RaiseReadAutostreamingFeatureStateComplete()
		{
			ReadAutostreamingFeatureStateComplete.SafeInvoke(this, EventArgs.Empty);
		}

        protected void SynchVolumeAndMuteStateIfReady()
        {
            // Subclasses may override AreMemoriesReady to narrow when synchronization happens.
            if (AreMemoriesReady())
            {
                SynchronizeVolumeAndActiveMemoryIfNeeded();
            }
        }

        protected virtual bool AreMemoriesReady()
        {
            return AreMemoriesLoaded;
        }

		void AddMemoryToHearingAid (HearingAid aid, BluetoothMemoryInfo memoryInfo)
		{
			// The memory is added by index first, then looked up so its name and in-use flag can
			// be filled; SingleOrDefault throws if the index appears twice.
			aid.AddMemory(memoryInfo.MemoryIndex);

			var mem = aid.ProfessionalMemories.SingleOrDefault(m => m.MemoryIndex == memoryInfo.MemoryIndex);

			if(mem != null)
			{
				// A car memory whose name changed on the aid no longer counts as a car memory, and
				// stored car memory settings are cleared.
				if(mem.IsCarMemory && !mem.Name.Equals(memoryInfo.Name))
				{
					Logger.Debug($"Detected invalid professional car memory: the professional car memory name was changed from {mem.Name} to {memoryInfo.Name}");
					Logger.Debug("Resetting automatic car memories");
					GetMemoryProvider().GetMemoryStore().ClearCarMemory();
					mem.IsCarMemory = false;
				}

				mem.Name = memoryInfo.Name;
				mem.IsInUse = memoryInfo.IsActive;

				// calculate special mapping situation for an active custom memory
				if(mem.IsInUse && mem.MemoryIndex == Constants.CustomMemoryIndex && aid.CustomOnAid != null)
				{
					aid.CustomOnAid.IsInUse = true;
				}
			}
		}

		bool ShouldSynchronizeMemoryOfReconnectingAid(FittingSide side)
		{
			// need to synch memory only if we're in a bilateral connection
			// and one side is reconnecting
			// and the memories on each side do not match
			if (side.IsSingleSide() && _aids.Both((ha,s)=>ha != null && ha.ActiveProfessionalMemory != null)
				&& _aids[side.OppositeSide()].ActiveProfessionalMemory.MemoryIndex != 0)
			{
				if (_aids[side].ActiveProfessionalMemory.MemoryIndex != _aids[side.OppositeSide()].ActiveProfessionalMemory.MemoryIndex)
					return true;
			}

			return false;
		}

		bool ShouldMuteReconnectingAid(FittingSide side)
		{
			// Applies only to a single reconnecting side while both aids are active.
			if (side.IsSingleSide() && ActiveSide == FittingSide.Both
				&& _aids[side.OppositeSide()].Volume == 0)
			{
				return true;
			}

			return false;
		}

		protected void OnActiveMemoryChanged (Side side)
		{
			Logger.Debug($"in HearingAidDispenser.OnActiveMemoryChanged, side is {side}");
			ActiveMemoryChanged.SafeInvoke (this, new SideEventArgs (side));

            // A single aid raises AllAidsMemoryChanged at once, without waiting for a partner.
            if (this.IsMonaural())
            {
                AllAidsMemoryChanged.SafeInvoke(this, new EventArgs());
            }
            else
            {
                // Raises AllAidsMemoryChanged at most once per wait: the flag is rechecked under
                // the lock and cleared after raising.
                Action analytics = () =>
                {
                    lock (_binauralWaitStateLock)
                    {
						if (!_isInBinauralWaitState)
						{
							return;
						}
					    AllAidsMemoryChanged.SafeInvoke(this, new EventArgs());
						_isInBinauralWaitState = false;
					}

                };
	            lock (_binauralWaitStateLock)
	            {
		            // While waiting, a second change that brings both sides to the same memory
		            // cancels the timer and raises immediately; if the sides still differ the
		            // timer keeps running.
		            if (_isInBinauralWaitState)
		            {
			            if (!IsTheCurrentMemoryDifferentPerSide())
			            {
				            _binauralWaitCancellationTokenSource.Cancel();
				            _binauralWaitCancellationTokenSource = null;
				            analytics();
			            }
                    }
	                else
	                {
		                // The first change starts a 10 second wait; if the partner never catches
		                // up, the delayed call raises the event anyway.
		                _isInBinauralWaitState = true;
		                _binauralWaitCancellationTokenSource = new CancellationTokenSource();
		                ThreadingHelper.ExecuteAfter(analytics, TimeSpan.FromSeconds(10), _binauralWaitCancellationTokenSource.Token);
	                }
	            }
            }
        }

        protected bool IsOneSideOfAPairMissing()
        {
            // Only left connected with a partner ID such as "X" counts as missing; an empty
            // partner ID is a monaural aid.
            return ActiveSide.IsSingleSide() && !string.IsNullOrEmpty(_aids[ActiveSide].OtherID);
        }

        public bool IsTheCurrentMemoryDifferentPerSide()
        {
            // False unless both aids are active with known active memories whose indexes differ.
            return ActiveSide == FittingSide.Both &&
                   _aids[FittingSide.Left] != null && _aids[FittingSide.Left].ActiveMemory != null &&
                   _aids[FittingSide.Right] != null && _aids[FittingSide.Right].ActiveMemory != null &&
                   _aids[FittingSide.Left].ActiveMemory.MemoryIndex != _aids[FittingSide.Right].ActiveMemory.MemoryIndex;
        }


		void SwitchAutoStreammemories(FeatureState streamingState, FittingSide side)
		{
			// Streaming changes are ignored for memory switching until an autostream handler is
			// set.
			if (_autostream != null)
			{
				_autostream.SwitchAutostreamMemories(streamingState, side);
			}
		}

		#endregion
	}
}
