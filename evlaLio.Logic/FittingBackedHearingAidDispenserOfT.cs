/*
 * Connects a generic fitting object to the hearing-aid dispenser model. It reads and writes
 * tinnitus speed, noise management, power-on gain and soundpoint data through the fitting, mirrors
 * changes to the custom slot into the memory store, and activates memories on the aids. When the
 * fitting raises OnCreated, HandleOnCreated runs a fixed sequence of setup steps and may start
 * soundpoint table initialization in the background. Professional memories are activated by index
 * through the characteristic source. User-created memories go through
 * PrepareToWriteActiveCustomMemory, which allows one write at a time and bounds it with a linked
 * timeout token. A token source shared under _backgroundInitializationLock lets a later OnCreated
 * cancel background work that is still running.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using evlaLio.Bluetooth;
using evlaLio.Common;
using evlaLio.Data;
using System.Linq;
using System.Threading;
using evlaLio.Audiology;

namespace evlaLio.Logic
{
	/// <summary>
	/// The constraint requires a parameterless constructor so the dispenser can create its own
	/// fitting. The dispenser then drives every fitting call through that single instance.
	/// </summary>
	public class FittingBackedHearingAidDispenser<TFittingType> : FittingBackedHearingAidDispenser where TFittingType : FittingBase, new ()
	{
		/// <summary>
		/// Gives PrepareToWriteActiveCustomMemory one signature for both WriteActiveMemory and
		/// WriteAutostreamMemoryToRAM, so both run under the same semaphore and cancellation
		/// handling.
		/// </summary>
		private delegate Task<bool> WriteActiveCustomMemoryDelegate (IGeoMemory potentialMemory, FittingSide potentialMemorySide, CancellationToken cancellationToken, bool raiseChangeEvents);

		/// <summary>
		/// Created in the constructor. StillCreatingFittingSides treats a null value as sides still
		/// being created.
		/// </summary>
		protected TFittingType _fitting;
		/// <summary>
		/// Has a single permit, so only one custom-memory write runs at a time. A SemaphoreSlim is
		/// used instead of lock because the guarded section awaits.
		/// </summary>
		private readonly SemaphoreSlim _lock = new SemaphoreSlim (1);
		/// <summary>
		/// Guards _backgroundInitializationTokenSource, which is read and replaced by the OnCreated
		/// handler and cleared by the background task on another thread.
		/// </summary>
		private readonly object _backgroundInitializationLock = new object ();

		/// <summary>
		/// Subscribes to OnCreated right after construction, so all setup in HandleOnCreated waits
		/// until the fitting reports that it has been created.
		/// </summary>
		public FittingBackedHearingAidDispenser(IAidCharacteristicSource source, IBluetooth blue) : base(source, blue)
		{
			_fitting = new TFittingType ();
			_fitting.OnCreated += HandleOnCreated;
		}

		/// <summary>
		/// Order matters here. Running background initialization is cancelled before soundpoint
		/// availability is recomputed. The autostreaming object is created before its state is
		/// read. The reconnect sync reads IsReconnecting before the loop below clears it.
		/// </summary>
		void HandleOnCreated (object sender, EventArgs e)
		{
			Logger.Debug ("in HandleOnCreated()");
			OnVolumeChanged ();
			InitializeSoundPointIsAllowed ();
			InitializeAutostreaming ();
			ReadAutostreamingEnabledState ();
			SynchVolumeAndMuteStateIfReady ();
			SynchCustomMemoryOnReconnectIfNeeded ();
			RaiseMemoriesReadyEventIfReady ();
			// Only sides the fitting has already created get their reconnecting flag cleared. A
			// side that is not yet created keeps IsReconnecting set for a later OnCreated.
			foreach (var side in _fitting.CreatedSides.Enumerate ()) {
				if (_aids [side] != null) {
					_aids [side].IsReconnecting = false;
				}
			}
			// Tables are built only when every gate in CanSoundpoint passes, for example both
			// sides on the same professional memory with memories ready.
			if (CanSoundpoint ()) {
				InitializeSoundSpaceTablesInBackground ();
			}
		}

		/// <summary>
		/// Cancels and disposes any running background table initialization under the lock and sets
		/// the field to null. The background task's own cleanup compares references, sees that its
		/// source is no longer current, and skips a second dispose.
		/// </summary>
		private void InitializeSoundPointIsAllowed()
		{
			lock (_backgroundInitializationLock) {
				if (_backgroundInitializationTokenSource != null) {
					_backgroundInitializationTokenSource.Cancel ();
					_backgroundInitializationTokenSource.Dispose ();
					_backgroundInitializationTokenSource = null;
				}
			}
			// Availability depends on whether the aids report autostreaming as supported.
			_fitting.InitializeSoundPointIsAvailable (HearingAidAutostreamingSupport == FeatureSupport.Supported);
		}

		/// <summary>
		/// When exactly one side reconnects while the other side is in a user-created memory,
		/// re-activates that memory so both sides match. Example: left reconnects showing a
		/// professional memory while right is on user memory 7, so memoriesDiffer is true and index
		/// 7 is written. If both sides reconnect, or the other side is not user-created, nothing is
		/// written.
		/// </summary>
		private void SynchCustomMemoryOnReconnectIfNeeded()
		{
			if (AreMemoriesReady ()) {
				// Built up as a flag combination, so it ends as None, Left, Right, or both.
				FittingSide reconnectingSide = FittingSide.None;
				if (LeftAid != null && LeftAid.IsReconnecting) {
					reconnectingSide = reconnectingSide.AddSide (FittingSide.Left);
				}
				if (RightAid != null && RightAid.IsReconnecting) {
					reconnectingSide = reconnectingSide.AddSide (FittingSide.Right);
				}

				if (reconnectingSide != FittingSide.None) {
					bool memoriesDiffer;
					// With both sides reconnecting there is no side to copy from, so no sync
					// happens.
					if (reconnectingSide.IsSingleSide ()) {
						if (_aids.Both ((ha, s) => ha != null && ha.ActiveProfessionalMemory != null)
						    && _aids[reconnectingSide.OppositeSide ()].ActiveMemory != null
						    && _aids[reconnectingSide.OppositeSide()].ActiveMemory.IsUserCreated) {
							// If both sides are user-created, they differ only when their memory
							// indexes differ. A non-user memory on the reconnecting side always
							// counts as different.
							if (_aids[reconnectingSide].ActiveMemory.IsUserCreated) {
								memoriesDiffer = _aids [reconnectingSide].ActiveMemory.MemoryIndex != _aids [reconnectingSide.OppositeSide ()].ActiveMemory.MemoryIndex;
							} else {
								memoriesDiffer = true;
							}
						} else {
							memoriesDiffer = false;
						}
					} else {
						memoriesDiffer = false;
					}
					if (memoriesDiffer) {
						Logger.Debug (string.Format("****synching custom memory for {0} to MemoryIndex {1}", reconnectingSide, _aids[reconnectingSide.OppositeSide()].ActiveCustomMemory.MemoryIndex));
						//If the memories differ, then just set the memoryindex to the one on the other side
						_aids [reconnectingSide.OppositeSide ()].ActiveCustomMemory.IsOnHearingAid = false;
						WriteActiveMemoryToAllPeripherals (_aids [reconnectingSide.OppositeSide ()].ActiveMemory.MemoryIndex);
						_aids [reconnectingSide.OppositeSide ()].ActiveCustomMemory.IsOnHearingAid = true;
						_aids [reconnectingSide.OppositeSide ()].ActiveCustomMemory.IsInUse = true;
					}
				}
			}
		}

		public override int GetTinnitusSelectedSpeed (FittingSide side, int memoryIndex)
		{
			return _fitting.GetTinnitusSelectedSpeed (side, memoryIndex);
		}

		/// <summary>
		/// Updates the fitting's model first, then writes to the aid. Any exception returns false
		/// before the store is touched.
		/// </summary>
		public override async Task<bool> SetTinnitusSelectedSpeed (FittingSide side, int memoryIndex, int speed)
		{
			try {
				_fitting.SetTinnitusSelectedSpeed (side, memoryIndex, speed);
				_fitting.WriteTinnitusSpeed (side, memoryIndex);
			} catch (Exception ex) {
				Logger.Error ("SetTinnitusSelectedSpeed was unsuccessful");
				Logger.Debug (ex.Message + ex.StackTrace);
				return false;
			}

			// Only the custom slot is mirrored into the memory store. The store update runs on the
			// thread pool after the hardware write.
			if (memoryIndex == Constants.CustomMemoryIndex) {
				await Task.Run (() => {
					UpdateCustomTinnitusSpeedInDatabase (side, speed);
				});
			}
			return true;
		}

		/// <summary>
		/// Reads for ActiveSide, not for a caller-chosen side.
		/// </summary>
		public override int GetNoiseManagementLevel (NoiseManagementType type, int memoryIndex)
		{
			return _fitting.GetNoiseManagementAdjustment (ActiveSide, type, memoryIndex);
		}

		public override int GetNoiseManagementMaxLevel (NoiseManagementType type, int memoryIndex)
		{
			return _fitting.GetNoiseManagementAdjustmentMaxPosition (ActiveSide, type, memoryIndex);
		}

		/// <summary>
		/// Only the custom slot index is acted on. Any other index returns true without changing
		/// anything. Because the store update is awaited inside the try, its exceptions also
		/// produce false.
		/// </summary>
		public override async Task<bool> SetNoiseManagementLevel (NoiseManagementType type, int memoryIndex, int level)
		{
			try {
				if (memoryIndex == Constants.CustomMemoryIndex) {
					_fitting.SetNoiseManagementAdjustment (ActiveSide, type, memoryIndex, level);
					_fitting.WriteNoiseManagementAdjustment (ActiveSide, memoryIndex);

					await Task.Run (() => {
						UpdateNoiseManagementSettingInDatabase (type, level);
					});
				}
			} catch (Exception ex) {
				Logger.Error ("SetNoiseManagementLevel was unsuccessful");
				Logger.Debug (ex.Message + ex.StackTrace);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Returns true whenever the fitting call completes. An exception from the fitting
		/// propagates through the await.
		/// </summary>
		public override async Task<bool> EnableANCSNotifications (bool enable)
		{
			await Task.Run (() => {
				_fitting.EnableANCSNotifications (enable);
			});
			return true;
		}

		public override bool IsANCSNotificationsEnabled ()
		{
			return _fitting.IsANCSNotificationsEnabled();
		}

		public override bool IsMusicMemoryAndSoundSpaceNotAllowed ()
		{
			return !IsSoundspaceFeatureAvailable ();
		}

		/// <summary>
		/// Returns false when no memory provider exists. Otherwise the active memory is converted
		/// for the soundpoint check on ActiveSide.
		/// </summary>
		public override bool IsSoundspaceFeatureAvailable ()
		{
			var dataProvider = GetMemoryProvider ();
			if (dataProvider == null) {
				return false;
			}
			var memoryForThisSide = dataProvider.ActiveMemory.ToSoundpointProvider ();
			var soundpoint = GetSoundpoint ();
			return soundpoint.SoundpointIsAllowed (ActiveSide, memoryForThisSide);
		}

		///<summary> This is needed when a fitting counterpart always sets the soundpoint to be CoveredESAssignmentArea so that you can initialize it even when the aid is not really in a memory with soundpoint </summary>
		private void InitializeSoundSpaceTablesInBackground()
		{
			// The source is published under the lock before the task starts, so an OnCreated
			// arriving at any point can cancel it.
			var tokenSource = new CancellationTokenSource ();
			var token = tokenSource.Token;
			lock (_backgroundInitializationLock) {
				_backgroundInitializationTokenSource = tokenSource;
			}
			// Fire-and-forget: the task is not awaited, and the handler returns while tables are
			// still being built.
			Task.Run (() => {
				// The loop stops early when its token is cancelled. The custom slot is
				// skipped because it has no tables of its own.
				var memories = GetMemoryProvider ().ProfessionalMemories;
				var soundpoint = GetSoundpoint ();
				foreach (var memory in memories) {
					if (token.IsCancellationRequested) {
						break;
					}
					if (memory.MemoryIndex != Constants.CustomMemoryIndex) {
						// The same token is passed down, so work on a single memory's tables can
						// also see cancellation.
						soundpoint.InitializeSoundPointTablesBackground (ActiveSide, memory.ToSoundpointProvider (), token);
					}
				}
				// The background task disposes and clears its token source only while it is still
				// the current one; otherwise InitializeSoundPointIsAllowed has already done so.
				lock (_backgroundInitializationLock) {
					if (_backgroundInitializationTokenSource == tokenSource) {
						_backgroundInitializationTokenSource.Dispose ();
						_backgroundInitializationTokenSource = null;
					}
				}
			});
		}

		/// <summary>
		/// Saves the new speed into the active memory only when it differs. Example: side Left,
		/// speed 3, stored left speed 2 sets left to 3, flags the memory as on the aid, and saves.
		/// For Both with left 3 and right 2, both sides become 3. A binaural memory with side None
		/// is left unchanged.
		/// </summary>
		private void UpdateCustomTinnitusSpeedInDatabase (FittingSide side, int speed)
		{
			var store = GetMemoryProvider ().GetMemoryStore ();
			var currentMemory = GetMemoryProvider ().ActiveMemory;
			var binMem = currentMemory as BinauralGeoMemory;
			if (binMem != null) {
				// For Both, the save happens when either side does not already have the new speed.
				if (side == FittingSide.Both && (binMem.Right.TinnitusSpeed != speed || binMem.Left.TinnitusSpeed != speed)) {
					binMem.SetTinnitusSpeed (speed, speed);
					binMem.IsOnHearingAid = true;
					store.SaveMemory (binMem);
				}
				else if (side == FittingSide.Left && (binMem.Left.TinnitusSpeed != speed)) {
					binMem.Left.TinnitusSpeed = speed;
					binMem.IsOnHearingAid = true;
					store.SaveMemory (binMem);
				}
				else if (side == FittingSide.Right && (binMem.Right.TinnitusSpeed != speed)) {
					binMem.Right.TinnitusSpeed = speed;
					binMem.IsOnHearingAid = true;
					store.SaveMemory (binMem);
				}
			} else {
				// A non-binaural memory has one speed, so the side argument is not consulted here.
				if (currentMemory.TinnitusSpeed != speed) {
					currentMemory.TinnitusSpeed = speed;
					currentMemory.IsOnHearingAid = true;
					store.SaveMemory (currentMemory);
				}
			}

			// Runs even when nothing was saved, so the provider's custom memory always gets a
			// chance to refresh.
			GetMemoryProvider ().RefreshActiveCustomMemoryIfNeeded ();
		}

		/// <summary>
		/// Compares and updates only the property that matches the type. Any other type leaves
		/// isChanged false and skips saving. When a value changes on a user-created memory, its
		/// footprint is recomputed by comparing the custom slot's parameters against the parent
		/// index before saving.
		/// </summary>
		private void UpdateNoiseManagementSettingInDatabase (NoiseManagementType type, int level)
		{
			var store = GetMemoryProvider ().GetMemoryStore ();
			var currentMemory = GetMemoryProvider ().ActiveMemory;
			bool isChanged = false;
			switch (type) {
			case NoiseManagementType.Directionality:
				if (currentMemory.Directionality != level) {
					isChanged = true;
					currentMemory.Directionality = level;
				}
				break;
			case NoiseManagementType.SpeechAndNoise:
				if (currentMemory.SpeechAndNoiseLevel != level) {
					isChanged = true;
					currentMemory.SpeechAndNoiseLevel = level;
				}
				break;
			case NoiseManagementType.MachineNoise:
				if (currentMemory.MachineNoiseLevel != level) {
					isChanged = true;
					currentMemory.MachineNoiseLevel = level;
				}
				break;
			case NoiseManagementType.Wind:
				if (currentMemory.WindNoiseLevel != level) {
					isChanged = true;
					currentMemory.WindNoiseLevel = level;
				}
				break;
			}
			if (isChanged) {
				if (currentMemory.IsUserCreated) {
					// Footprint extracted from this memory may need to be updated 
					if (currentMemory is BinauralGeoMemory) {
						// Each side of a binaural memory is compared against its own parent index,
						// since the two sides can descend from different memories.
						var LeftFP = _fitting.GetMemoryFootprintFromParameterComparison (FittingSide.Left, Constants.CustomMemoryIndex, (currentMemory as BinauralGeoMemory).Left.ParentIndex);
						var RightFP = _fitting.GetMemoryFootprintFromParameterComparison (FittingSide.Right, Constants.CustomMemoryIndex, (currentMemory as BinauralGeoMemory).Right.ParentIndex);
						(currentMemory as BinauralGeoMemory).SetFootprint (LeftFP, RightFP);
					} else {
						// A mono memory is compared on ActiveSide only.
						currentMemory.Footprint = _fitting.GetMemoryFootprintFromParameterComparison(ActiveSide, Constants.CustomMemoryIndex, currentMemory.ParentIndex);
					}
				}
				currentMemory.IsOnHearingAid = true;
				store.SaveMemory (currentMemory);
			}
			GetMemoryProvider ().RefreshActiveCustomMemoryIfNeeded ();
		}

		public override void PlayTone (IndicatorTone tone, bool playRepeat = false)
		{
			_fitting.PlayTone (ActiveSide, tone, playRepeat);
		}

		/// <summary>
		/// Marks only the matching professional memory as in use. Custom memories are cleared only
		/// when a match exists, and the aid's CustomOnAid is marked when the index is the custom
		/// slot. OnActiveMemoryChanged is raised even when no memory matches. A missing aid or
		/// memory list returns without raising it.
		/// </summary>
		protected override void UpdateModelObjectsWithActiveMemory (Side side, int memoryIndex)
		{
			Logger.Debug ("in FittingBackedHearingAidDispenser.UpdateModelObjectsWithActiveMemory for " + side.ToString () + " and memIndex " + memoryIndex.ToString () + "and ActiveSide " + ActiveSide.ToString ());
			if (_aids [side.ToFS ()] == null
			    || _aids [side.ToFS ()].ProfessionalMemories == null) {
				return;
			}

			SetAllProfessionalMemoriesToInactive (side);

			// SingleOrDefault throws if two professional memories share the index.
			var newActiveMemory = _aids [side.ToFS ()].ProfessionalMemories.SingleOrDefault (m => m.MemoryIndex == memoryIndex);
			if (newActiveMemory != null) {
				newActiveMemory.IsInUse = true;
				SetAllCustomMemoriesToInactive (side);

				if (memoryIndex == Constants.CustomMemoryIndex && _aids [side.ToFS ()].CustomOnAid != null) {
					_aids [side.ToFS ()].CustomOnAid.IsInUse = true;
				}
			}
			OnActiveMemoryChanged (side);
		}

		/// <summary>
		/// The RAM variant marks the professional custom slot as in use, plus the custom memory
		/// with the given index. Single throws unless exactly one memory matches each query. The
		/// method does nothing until memories are loaded for the connected aids.
		/// </summary>
		private void UpdateModelObjectsWithActiveMemoryWriteToRAM (Side side, int memoryIndex)
		{
			Logger.Debug ("in FittingBackedHearingAidDispenser.UpdateModelObjectsWithActiveMemoryWriteToRAM for " + side.ToString () + " and memIndex " + memoryIndex.ToString () + "and ActiveSide " + ActiveSide.ToString ());
			if (_aids [side.ToFS ()] == null || !AreMemoriesLoadedForConnectedAids) {
				return;
			}

			SetAllProfessionalMemoriesToInactive (side);
			SetAllCustomMemoriesToInactive (side);

			_aids [side.ToFS ()].ProfessionalMemories.Single (mem => mem.MemoryIndex == Constants.CustomMemoryIndex).IsInUse = true;

			_aids [side.ToFS ()].CustomMemories.Single (mem => mem.MemoryIndex == memoryIndex).IsInUse = true;
			OnActiveMemoryChanged (side);
		}

		private void SetAllProfessionalMemoriesToInactive (Side side)
		{
			_aids [side.ToFS ()].ProfessionalMemories.ForEach (m => m.IsInUse = false);
		}

		private void SetAllCustomMemoriesToInactive (Side side)
		{
			_aids [side.ToFS ()].CustomMemories.ToList ().ForEach (m => m.IsInUse = false);
		}

		/// <summary>
		/// Looks up the memory by id. A non-user memory with an active side is activated directly
		/// on the thread pool. A user-created memory goes through the locked custom path once
		/// fitting sides exist. Any other case returns false. Example: a professional memory with
		/// ActiveSide None returns false.
		/// </summary>
		public override async Task<bool> WriteActiveMemoryToAllPeripherals (int memoryID, bool raiseChangeEvents = true, CancellationToken externalCancellationToken = default (CancellationToken))
		{
			Logger.Debug ("in FittingBackedHearingDispenser.WriteActiveMemoryToAllPeripherals for memory id: " + memoryID.ToString ());

			var memoryProvider = GetMemoryProvider ();
			if (memoryProvider == null || memoryProvider.ProfessionalMemories == null) {
				return false;
			}

			var potentialMemory = memoryProvider.GetMemory (memoryID);
			if (potentialMemory == null) {
				return false;
			}

			bool isUserCreated = false;
			// IsUserCreated is read inside a try because an exception there makes the whole write
			// return false.
			try {
				isUserCreated = potentialMemory.IsUserCreated;
			} catch (Exception ex) {
				Logger.Debug ("in FittingBackedHearingDispenser.WriteActiveMemoryToAllPeripherals got exception " + ex.Message + ex.StackTrace);
				return false;
			}

			// Captures ActiveSide once, so the custom write uses the side that was active when the
			// call began.
			var potentialMemorySide = ActiveSide;

			if (!isUserCreated && ActiveSide != FittingSide.None) {
				// Activate a memory that exists on the hearing aid and called "ChangeToMemory()" in back-end

				return await Task.Run (() => _aidCharacteristicSource.WriteActiveMemoryToAllPeripherals (potentialMemory.MemoryIndex, raiseChangeEvents));
			} else if(isUserCreated && !StillCreatingFittingSides) {
				return await PrepareToWriteActiveCustomMemory (potentialMemory, potentialMemorySide, externalCancellationToken, raiseChangeEvents, WriteActiveMemory);
			}
			return false;
		}

		/// <summary>
		/// Only a user-created memory with an explicit side is written. Professional memories, or
		/// side None, return false.
		/// </summary>
		public override async Task<bool> WriteActiveStreamingMemoryToAllPeripherals (int memoryID, FittingSide side, bool raiseChangeEvents = true, CancellationToken externalCancellationToken = default (CancellationToken))
		{
			Logger.Debug (string.Format("in FittingBackedHearingDispenser.WriteActiveStreamingMemoryToAllPeripherals for memory id {0} and side {1} ", memoryID, side));

			var memoryProvider = GetMemoryProvider ();
			if (memoryProvider == null || memoryProvider.ProfessionalMemories == null) {
				return false;
			}

			var potentialMemory = memoryProvider.GetMemory (memoryID);
			if (potentialMemory == null) {
				return false;
			}

			FittingSide potentialMemorySide = side;
			if (potentialMemory.IsUserCreated && !StillCreatingFittingSides && potentialMemorySide != FittingSide.None) {
				return await PrepareToWriteActiveCustomMemory (potentialMemory, potentialMemorySide, externalCancellationToken, raiseChangeEvents, WriteAutostreamMemoryToRAM);
			}
			return false;
		}

		/// <summary>
		/// Waits up to Constants.TimeMilliseconds for the semaphore. It then links a fresh timeout
		/// of the same length with the caller's token, so the delegate is cancelled by whichever
		/// fires first. The finally block clears the shared field and releases the semaphore even
		/// if the delegate throws. The exception still propagates.
		/// </summary>
		private async Task<bool> PrepareToWriteActiveCustomMemory(IGeoMemory potentialMemory, FittingSide potentialMemorySide, 
			CancellationToken externalCancellationToken, bool raiseChangeEvents, WriteActiveCustomMemoryDelegate writeCustomDelegate)
		{
			//Write geo memory profile to the hearing aid
			bool success = false;

			Logger.Debug ("await acquire of _lock in WriteActiveMemoryToAllPeripherals");
			// On a timeout the write is not attempted and false is returned.
			if (!await _lock.WaitAsync (Constants.TimeMilliseconds)) {
				return false;
			}
			try {
				var cancellationTokens = new List<CancellationToken> ();
				// Kept in the shared field while the write runs and cleared in the finally block.
				_writeMemoryCancellationTokenSource = new CancellationTokenSource (Constants.TimeMilliseconds);
				cancellationTokens.Add (_writeMemoryCancellationTokenSource.Token);
				// A default token equals CancellationToken.None, so callers that omit a token get
				// only the timeout token.
				if (externalCancellationToken != CancellationToken.None) {
					Logger.Debug ("add extra cancellation token in WriteActiveMemoryToAllPeripherals");
					cancellationTokens.Add (externalCancellationToken);
				}
				var linkedTokenSource = CancellationTokenSource.CreateLinkedTokenSource (cancellationTokens.ToArray ());
				using (linkedTokenSource) {
					Logger.Debug ("about to await WriteActiveMemory in WriteActiveMemoryToAllPeripherals");
					success = await writeCustomDelegate.Invoke(potentialMemory, potentialMemorySide, linkedTokenSource.Token, raiseChangeEvents);
					Logger.Debug ("result from await WriteActiveMemory in WriteActiveMemoryToAllPeripherals is " + success.ToString ());
				}
			} finally {
				_writeMemoryCancellationTokenSource = null;
				_lock.Release ();
			}
			return success;
		}

		/// <summary>
		/// Pushes the custom memory, loads tinnitus and noise settings into the fitting model, then
		/// writes footprints. It returns false if a footprint is missing, because that path has
		/// already posted an alert and activated index 0. Only then is the memory marked as on the
		/// aid and the custom slot activated.
		/// </summary>
		private async Task<bool> WriteActiveMemory (IGeoMemory potentialMemory, FittingSide potentialMemorySide, CancellationToken cancellationToken, bool raiseChangeEvents)
		{
			//Write the memory display memory name to the hearing aid
			await Task.Run (() => _fitting.PushCustomMemory (cancellationToken));

			// for now, push custom tinnitus speed for each side if needed
			SetCustomMemoryTinnitusSpeed (potentialMemory, potentialMemorySide);

			// for now, push noise management values for custom
			SetCustomMemoryNoiseManagementSettings (potentialMemory, potentialMemorySide);

			WriteMemoryFootprintToFitting (potentialMemory, potentialMemorySide, 
				(evlaLio, idx, side) => _fitting.WriteCustomMemory (evlaLio, idx, side)
			);
			// Repeats the footprint test from WriteMemoryFootprintToFitting, which does not report
			// its outcome to the caller.
			if (IsFootprintMissing (potentialMemory)) {
				return false;
			}

			//Set the active memory to the one we're customizing
			GetMemoryProvider ().SetCustomMemoryOnHearingAid (potentialMemory.MemoryIndex);
			// Activates the custom slot index rather than the user memory's own index.
			return await Task.Run (() => _aidCharacteristicSource.WriteActiveMemoryToAllPeripherals (Constants.CustomMemoryIndex, raiseChangeEvents));
		}

		/// <summary>
		/// A binaural memory needs both footprints. A mono memory needs its single footprint. Null
		/// and empty strings both count as missing.
		/// </summary>
		private static bool IsFootprintMissing (IGeoMemory memory)
		{
			var binMemory = memory as BinauralGeoMemory;
			if (binMemory != null) {
				return string.IsNullOrEmpty (binMemory.Right.Footprint) || string.IsNullOrEmpty (binMemory.Left.Footprint);
			}
			return string.IsNullOrEmpty (memory.Footprint);
		}

		/// <summary>
		/// Writes only when ReadForCSMWriteInitialization returns true for the side. Unlike
		/// WriteActiveMemory, it does not set tinnitus or noise values and does not activate the
		/// custom slot.
		/// </summary>
		private async Task<bool> WriteAutostreamMemoryToRAM (IGeoMemory potentialMemory, FittingSide potentialMemorySide, CancellationToken cancellationToken, bool raiseChangeEvents)
		{
			// If autostreaming is enabled, then we'll treat this user created memory as an autostreaming memory
			if (await Task.Run (() => _fitting.ReadForCSMWriteInitialization (potentialMemorySide))) {
				await Task.Run (() => _fitting.PushCustomStreamingMemory (cancellationToken, potentialMemorySide));

				WriteMemoryFootprintToFitting (potentialMemory, potentialMemorySide,
					(evlaLio, idx, side) => _fitting.WriteCustomStreamingMemory (evlaLio, idx, side)
				);
				return true;
			}
			return false;
		}

		/// <summary>
		/// The token only stops the task if it fires before the task starts. Once started, the
		/// write runs to completion and is awaited. If that takes longer than the timeout, the
		/// token has fired by then and false is returned.
		/// </summary>
		public override async Task<bool> WriteCustomMemoryNameToAllPeripherals (string name)
		{
			using (var cts = new CancellationTokenSource (Constants.TimeMilliseconds)) {
				await Task.Factory.StartNew (() => _aidCharacteristicSource.WriteCustomMemoryNameToAllPeripherals (name), cts.Token);
				if (cts.IsCancellationRequested) {
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Throws at once if already cancelled. Afterward it deletes the memory, cleans up
		/// autostream memories, and refreshes. It stops if a custom memory is still on the aid.
		/// Otherwise it activates another stored custom memory or, if none remain, the chosen
		/// fallback index. The result of that final write is not checked here.
		/// </summary>
		public override async Task<bool> DeleteCustomMemory (IGeoMemory memory, CancellationToken cancellationToken)
		{
			if (cancellationToken.IsCancellationRequested) {
				cancellationToken.ThrowIfCancellationRequested ();
			}

			// Pick a memory index to always go with, even if the memory provider goes away
			// in case the hearing aid disconnects.
			var memoryProvider = GetMemoryProvider ();
			if (memoryProvider == null) {
				return false;
			}
			// Example: deleting the in-use memory falls back to index 0. Deleting an idle memory
			// keeps the currently active index.
			int memoryIndexToBeActive = (memory.IsInUse) ? 0 : memoryProvider.ActiveMemory.MemoryIndex;
			memoryProvider.GetMemoryStore ().DeleteMemory (memory);
			//Check to see if the autostreaming memory settings were in the deleted memory
			//If so, cleanup.  Note that the memory is already deleted at this point.
			AutostreamHandler.DeleteMemoriesIfNeeded (memory.MemoryIndex);

			memoryProvider.RefreshActiveCustomMemoryIfNeeded ();
			if (IsAnotherCustomOnAid (memoryProvider)) { //if another customMemory is on at database, we're done
				return true;
			}

			if (memoryProvider.CustomMemories.Count > 0) { //a custom memory in the database exists, force it onto hearingAid
				await SetFirstCustomMemoryToActive (memory, cancellationToken, memoryProvider);
			} else {
				//If no custom memories exist in the database, write the currently active memory to the aids
				await WriteActiveMemoryToAllPeripherals (memoryIndexToBeActive, true, cancellationToken);
			}
			return true;
		}

		/// <summary>
		/// Copies footprints and parent indexes from the source, then creates a new user memory in
		/// the store. It fills tinnitus and noise values from the fitting, resets soundpoint
		/// coordinates to 0, names the memory, saves it, and refreshes the provider.
		/// GetTinnitusSelectedSpeed and GetNoiseManagementLevel read from the fitting, not from the
		/// store.
		/// </summary>
		public override void CreateNewCustomMemoryFromAnotherMemory (int memoryIndex, string memoryName)
		{
			ISoundpointResults streamingMemories = null;
			Logger.Debug (string.Format ("Create new custom memory {0} from memory index {1}", memoryName, memoryIndex));

			streamingMemories = CreateMemoryDuplicate (ActiveSide, memoryIndex);

			var store = GetMemoryProvider ().GetMemoryStore ();
			var currentMemory = store.GetMemory (memoryIndex);
			var newMemory = GeoMemoryUtilities.CreateNewUserMemory (store);
			// A user-created source is read from the fitting at the custom slot. Example:
			// professional source 2 reads settings at index 2, while user memory 9 reads at the
			// custom slot index.
			var origParentMemoryIndex = currentMemory.IsUserCreated ? Constants.CustomMemoryIndex : memoryIndex;

			// Whether the new memory is binaural depends on what
			// GeoMemoryUtilities.CreateNewUserMemory returns for this store.
			if (newMemory is BinauralGeoMemory) {
				(newMemory as BinauralGeoMemory).SetFootprint (streamingMemories.GetSerializedMemory (FittingSide.Left), streamingMemories.GetSerializedMemory (FittingSide.Right));
				(newMemory as BinauralGeoMemory).SetParentIndex (streamingMemories.GetParentIndex (FittingSide.Left), streamingMemories.GetParentIndex (FittingSide.Right));
				(newMemory as BinauralGeoMemory).SoundPointXCoordinate = 0.0;
				(newMemory as BinauralGeoMemory).SoundPointYCoordinate = 0.0;
				var tinnitusLeft = GetTinnitusSelectedSpeed (FittingSide.Left, origParentMemoryIndex);
				var tinnitusRight = GetTinnitusSelectedSpeed (FittingSide.Right, origParentMemoryIndex);
				(newMemory as BinauralGeoMemory).SetTinnitusSpeed (tinnitusLeft, tinnitusRight);
				if (SupportsNoiseManagement ()) {
					(newMemory as BinauralGeoMemory).WindNoiseLevel = GetNoiseManagementLevel (NoiseManagementType.Wind, origParentMemoryIndex);
					(newMemory as BinauralGeoMemory).SpeechAndNoiseLevel = GetNoiseManagementLevel (NoiseManagementType.SpeechAndNoise, origParentMemoryIndex);
					(newMemory as BinauralGeoMemory).MachineNoiseLevel = GetNoiseManagementLevel (NoiseManagementType.MachineNoise, origParentMemoryIndex);
					(newMemory as BinauralGeoMemory).Directionality = GetNoiseManagementLevel (NoiseManagementType.Directionality, origParentMemoryIndex);
				}
			} else {
				newMemory.Footprint = streamingMemories.GetSerializedMemory (ActiveSide);
				newMemory.ParentIndex = streamingMemories.GetParentIndex (ActiveSide);
				newMemory.SoundPointXCoordinate = 0.0;
				newMemory.SoundPointYCoordinate = 0.0;
				newMemory.TinnitusSpeed = GetTinnitusSelectedSpeed (ActiveSide, origParentMemoryIndex);
				if (SupportsNoiseManagement ()) {
					newMemory.WindNoiseLevel = GetNoiseManagementLevel (NoiseManagementType.Wind, origParentMemoryIndex);
					newMemory.SpeechAndNoiseLevel = GetNoiseManagementLevel (NoiseManagementType.SpeechAndNoise, origParentMemoryIndex);
					newMemory.MachineNoiseLevel = GetNoiseManagementLevel (NoiseManagementType.MachineNoise, origParentMemoryIndex);
					newMemory.Directionality = GetNoiseManagementLevel (NoiseManagementType.Directionality, origParentMemoryIndex);
				}
			}
			// Runs after the new memory's noise values are set, because they are the values copied
			// back.
			UpdateProfessionalMemoryNoiseLevelIfNeeded (store, currentMemory, newMemory);

			newMemory.Name = memoryName;
			newMemory.HasAutoGeneratedName = false;
			store.SaveMemory (newMemory);
			GetMemoryProvider ().RefreshActiveCustomMemoryIfNeeded ();
		}

		// In order for memory reset to professional memory to show correct spider net for noise management values
		// in memory v6 and above
		private void UpdateProfessionalMemoryNoiseLevelIfNeeded (IMemoryStore store, IGeoMemory currentMemory, IGeoMemory newMemory)
		{
			// A user-created source is skipped. For a professional source, all four values are
			// copied and saved only if any one differs. Example: new wind 2 against stored wind 1
			// triggers the copy, save, and model refresh.
			if (!currentMemory.IsUserCreated) {
				int windNoiseLevel = newMemory.WindNoiseLevel;
				int speechAndNoiseLevel = newMemory.SpeechAndNoiseLevel;
				int machineNoiseLevel = newMemory.MachineNoiseLevel;
				int directionality = newMemory.Directionality;

				if (currentMemory.WindNoiseLevel != windNoiseLevel || currentMemory.SpeechAndNoiseLevel != speechAndNoiseLevel ||
				    currentMemory.MachineNoiseLevel != machineNoiseLevel || currentMemory.Directionality != directionality) {

					currentMemory.WindNoiseLevel = windNoiseLevel;
					currentMemory.SpeechAndNoiseLevel = speechAndNoiseLevel;
					currentMemory.MachineNoiseLevel = machineNoiseLevel;
					currentMemory.Directionality = directionality;
					store.SaveMemory (currentMemory);
					GetMemoryProvider ().RefreshProfessionalMemoryNoiseEnvInModel (currentMemory);
				}
			}
		}

		/// <summary>
		/// Professional indexes take each side's footprint live from the fitting, with the memory
		/// number as parent index. Other indexes copy the stored memory's footprints and parent
		/// indexes. The binaural branch fills both sides regardless of the side argument.
		/// </summary>
		private ISoundpointResults CreateMemoryDuplicate (FittingSide side, int memoryIndex)
		{
			SoundpointResults resultMemoryPair = new SoundpointResults ();
			if (IsProfessionalMemoryIndex (memoryIndex)) {
				// Visits each side that the side argument enumerates.
				foreach (FittingSide curSide in side.Enumerate ()) {
					string memoryFootPrint = _fitting.GetMemoryFootprint (curSide, memoryIndex);
					resultMemoryPair.SetFootprint (memoryFootPrint, curSide);
					// for professional memory, the parent index is just the memory number
					resultMemoryPair.SetParentIndex (memoryIndex, curSide);
				}
			} else {
				IGeoMemory _memoryToDuplicate = GetMemoryProvider ().GetMemory (memoryIndex);
				if (_memoryToDuplicate is BinauralGeoMemory) {
					resultMemoryPair.SetFootprint ((_memoryToDuplicate as BinauralGeoMemory).Left.Footprint, FittingSide.Left);
					resultMemoryPair.SetFootprint ((_memoryToDuplicate as BinauralGeoMemory).Right.Footprint, FittingSide.Right);

					resultMemoryPair.SetParentIndex ((_memoryToDuplicate as BinauralGeoMemory).Left.ParentIndex, FittingSide.Left);
					resultMemoryPair.SetParentIndex ((_memoryToDuplicate as BinauralGeoMemory).Right.ParentIndex, FittingSide.Right);
				}
				else {
					// A mono stored memory is recorded under the requested side.
					resultMemoryPair.SetFootprint (_memoryToDuplicate.Footprint, side);
					resultMemoryPair.SetParentIndex (_memoryToDuplicate.ParentIndex, side);
				}
			}
			return resultMemoryPair;
		}

		/// <summary>
		/// Indexes below 6 count as professional. Example: 5 gives true, 6 gives false. Negative
		/// values also give true.
		/// </summary>
		private bool IsProfessionalMemoryIndex (int memoryIndex)
		{
			if (memoryIndex < 6) {
				return true;
			}
			return false;
		}

		private bool IsAnotherCustomOnAid (IMemoryProvider memoryProvider)
		{
			return memoryProvider.CustomOnAid != null;
		}

		/// <summary>
		/// Picks the first custom memory that is not the one being deleted. A failed write throws
		/// only if cancellation was requested. Otherwise it returns normally.
		/// </summary>
		private async Task SetFirstCustomMemoryToActive (IGeoMemory memory, CancellationToken cancellationToken, IMemoryProvider memoryProvider)
		{
			var firstCustomMemory = memoryProvider.CustomMemories.FirstOrDefault (m => m.MemoryIndex != memory.MemoryIndex);
			if (firstCustomMemory != null) {
				bool success = await WriteActiveMemoryToAllPeripherals (firstCustomMemory.MemoryIndex, true, cancellationToken);
				if (!success || cancellationToken.IsCancellationRequested) {
					cancellationToken.ThrowIfCancellationRequested ();
				}
			}
		}

		/// <summary>
		/// Activates index 0 and uses the same throw rule as SetFirstCustomMemoryToActive.
		/// </summary>
		private async Task SetNormalToActiveMemory (CancellationToken cancellationToken)
		{
			bool success = await WriteActiveMemoryToAllPeripherals (0, true, cancellationToken);
			if (!success || cancellationToken.IsCancellationRequested) {
				cancellationToken.ThrowIfCancellationRequested ();
			}
		}

		/// <summary>
		/// A binaural memory needs both footprints even when only one side is written. If either is
		/// missing, the alert path activates index 0 and nothing is written. Both writes the right
		/// side then the left. A binaural memory with side None writes nothing.
		/// </summary>
		private void WriteMemoryFootprintToFitting(IGeoMemory potentialMemory, FittingSide potentialMemorySide, Action<string, int, FittingSide> writeCustomMemoryAction)
		{
			if (potentialMemory is BinauralGeoMemory) {
				// for custom memories, if we have the binaural memory to use for custom memory, use it from provider so that
				// we write the settings to the proper sides and accurately represent what's on the hearing aid!
				var potentialBinMemory = potentialMemory as BinauralGeoMemory;
				if (string.IsNullOrEmpty(potentialBinMemory.Right.Footprint) || string.IsNullOrEmpty(potentialBinMemory.Left.Footprint)) {
					ShowMemoryInBadStateAlert ();
					return;

				}
				if (potentialMemorySide == FittingSide.Both) {
					writeCustomMemoryAction.Invoke (potentialBinMemory.Right.Footprint, potentialBinMemory.Right.ParentIndex, FittingSide.Right);
					writeCustomMemoryAction.Invoke (potentialBinMemory.Left.Footprint, potentialBinMemory.Left.ParentIndex, FittingSide.Left);
				} else if (potentialMemorySide == FittingSide.Left) {
					writeCustomMemoryAction.Invoke(potentialBinMemory.Left.Footprint, potentialBinMemory.Left.ParentIndex, FittingSide.Left);
				}
				else if (potentialMemorySide == FittingSide.Right) {
					writeCustomMemoryAction.Invoke(potentialBinMemory.Right.Footprint, potentialBinMemory.Right.ParentIndex, FittingSide.Right);
				}
			}
			else {
				if (String.IsNullOrEmpty (potentialMemory.Footprint)) {
					ShowMemoryInBadStateAlert ();
					return;
				}
				Logger.Debug ("call _fitting.WriteCustomMemory with side " + potentialMemorySide.ToString ());
				// A mono memory is written to the requested side unchanged, including Both.
				writeCustomMemoryAction.Invoke(potentialMemory.Footprint, potentialMemory.ParentIndex, potentialMemorySide);
			}
		}

		protected void NotifyOfBehindTheScenesMemorySwitch (string text)
		{
			// Posts only when the user setting for memory-change notifications is on.
			if (PersistentApplicationDefaults.GetBoolForKey (Constants.ShowMemoryChangeNotificationsKey))
				NotificationProvider.PostLocalNotification (text, DateTime.Now, true);
		}

		/// <summary>
		/// With no aid on the side, returns that side's cached value or -1, and Both or None return
		/// -1. With an aid, the aid's stored value is used if it is 0 or more, otherwise the
		/// fitting's. Values in [0, 1] are cached. Example: aid -1 and fitting 1.4 is out of range,
		/// so the default is used unless a cached value exists.
		/// </summary>
		public override double GetPowerOnGainPercentage (FittingSide side)
		{
			double powerOnGain = -1.0;
			// could read here from on-disk/iCloud if device not connected, but the process for grabbing default and saving it needs to be cleared up first.
			if (_aids[side] == null)
			{
				if (side == FittingSide.Left)
				{
					if (PersistentApplicationDefaults.KeyExist ("LeftPowerOnGain"))
						powerOnGain = PersistentApplicationDefaults.GetDoubleForKey ("LeftPowerOnGain");
				} 
				else if (side == FittingSide.Right) 
				{
					if (PersistentApplicationDefaults.KeyExist ("RightPowerOnGain"))
						powerOnGain = PersistentApplicationDefaults.GetDoubleForKey ("RightPowerOnGain");
				}
				return powerOnGain;
			}
			double powerOnGainStoredInAid = _aids[side].PowerOnGainPercent;
			powerOnGain = powerOnGainStoredInAid >= 0 ? powerOnGainStoredInAid : _fitting.GetPowerOnGainPercentage(side);
			if (powerOnGain >= 0 && powerOnGain <= 1) {
				//save the percentage to the local cached value
				if (side == FittingSide.Left)
					PersistentApplicationDefaults.SetDoubleForKey (powerOnGain, "LeftPowerOnGain");
				else if (side == FittingSide.Right)
					PersistentApplicationDefaults.SetDoubleForKey (powerOnGain, "RightPowerOnGain");
			} else {//got bogus value. set to 100% and use cached value saved to config defaults if available
				// The default is computed first and then overwritten by the cached value for the
				// side when one exists.
				powerOnGain = Constants.RestoreVolume / Constants.MaxVolume; // if no saved value yet, set to default
				if (side == FittingSide.Left) {
					if (PersistentApplicationDefaults.KeyExist ("LeftPowerOnGain"))
						powerOnGain = PersistentApplicationDefaults.GetDoubleForKey ("LeftPowerOnGain");
				} else if (side == FittingSide.Right) {
					if (PersistentApplicationDefaults.KeyExist ("RightPowerOnGain"))
						powerOnGain = PersistentApplicationDefaults.GetDoubleForKey ("RightPowerOnGain");
				}
			}
			return powerOnGain;
		}

		public override string GetHearingAidStyle (FittingSide side)
		{
			return _fitting.GetHearingAidStyle(side);
		}

		public override ISoundpoint GetSoundpoint ()
		{
			return _fitting.SoundPoint;
		}

		/// <summary>
		/// Each gate returns false early: no active side, half of a pair missing, an aid without a
		/// professional memory, sides on different memories, or memories not ready. The final check
		/// requires every present aid to pass the feasibility test. An absent aid counts as
		/// passing.
		/// </summary>
		public override bool CanSoundpoint ()
		{
			if (ActiveSide == FittingSide.None) {
				return false;
			}

			if (IsOneSideOfAPairMissing ()) {
				return false;
			}

			if (_aids.Either ((aid, side) => aid != null && aid.ActiveProfessionalMemory == null)) {
				return false;
			}

			if (IsTheCurrentMemoryDifferentPerSide ()) {
				return false;
			}

			if (!AreMemoriesReady()) {
				return false;
			}

			return _aids.Both ((aid, side) => aid == null || TheOracleOfSoundpointFeasability.AmIWorthyOfSoundpoint (aid));
		}

		protected override bool AreMemoriesReady ()
		{
			// Both must hold: memories loaded, plus an active side whose fitting side has been
			// created.
			return AreMemoriesLoaded && CustomMemoriesReadyToWrite;
		}

		public override bool CustomMemoriesReadyToWrite {
			get {
				// With no active side, or with fitting sides not yet created, custom writes are
				// refused.
				if (ActiveSide == FittingSide.None || StillCreatingFittingSides) {
					return false;
				}

				return true;
			}
		}

		private bool StillCreatingFittingSides {
			get {
				if (_fitting == null) {
					return true;
				}

				var created = _fitting.CreatedSides;
				// Reports creation as still in progress until the created sides include
				// ActiveSide. For Both, that means both sides are created.
				return !created.IsSideIncluded (ActiveSide);
			}
		}

		/// <summary>
		/// Handed to AutostreamImpl as a callback. It updates the model for the memory about to be
		/// written, choosing the custom or professional path by IsUserCreated. A missing provider
		/// or memory does nothing.
		/// </summary>
		private void ForceMemoryModelUpdateBeforeWrite(int memoryIndex) 
		{
			var memoryProvider = GetMemoryProvider ();
			if (memoryProvider != null) {
				var memory = memoryProvider.GetMemory (memoryIndex);
				if (memory != null) {
					if (memory.IsUserCreated) {
						ForceCustomMemoryModelUpdateBeforeWrite(memory, ActiveSide);
					} else {
						ForceProfessionalMemoryModelUpdateBeforeWrite(memory, ActiveSide);
					}
				}
			}
		}

		/// <summary>
		/// Makes this memory the only custom one flagged on the aid in the store, then marks the
		/// custom slot as in use per side. Any side other than Both or Left, including None, is
		/// mapped to Right.
		/// </summary>
		private void ForceCustomMemoryModelUpdateBeforeWrite (IGeoMemory memory, FittingSide side)
		{
			if (memory != null) {
				SetCustomMemoryToOnHearingAidToDatabase(memory);
				if (side == FittingSide.Both) {
					UpdateModelObjectsWithActiveMemory (Side.Left, Constants.CustomMemoryIndex);
					UpdateModelObjectsWithActiveMemory (Side.Right, Constants.CustomMemoryIndex);
				} else {
					UpdateModelObjectsWithActiveMemory (side == FittingSide.Left ? Side.Left : Side.Right, Constants.CustomMemoryIndex);
				}
			}
		}

		/// <summary>
		/// Uses the same side mapping as the custom version but with the memory's own index.
		/// </summary>
		private void ForceProfessionalMemoryModelUpdateBeforeWrite (IGeoMemory memory, FittingSide side)
		{
			if (memory != null) {
				if (side == FittingSide.Both) {
					UpdateModelObjectsWithActiveMemory (Side.Left, memory.MemoryIndex);
					UpdateModelObjectsWithActiveMemory (Side.Right, memory.MemoryIndex);
				} else {
					UpdateModelObjectsWithActiveMemory (side == FittingSide.Left ? Side.Left : Side.Right, memory.MemoryIndex);
				}
			}
		}

		/// <summary>
		/// Uses the memory's own index as the custom memory to mark in RAM, with the same side
		/// mapping.
		/// </summary>
		private void ForceMemoryModelUpdateBeforeRAMWrite (IGeoMemory memory, FittingSide side)
		{
			if (memory != null) {
				if (side == FittingSide.Both) {
					UpdateModelObjectsWithActiveMemoryWriteToRAM (Side.Left, memory.MemoryIndex);
					UpdateModelObjectsWithActiveMemoryWriteToRAM (Side.Right, memory.MemoryIndex);
				} else {
					UpdateModelObjectsWithActiveMemoryWriteToRAM (side == FittingSide.Left ? Side.Left : Side.Right, memory.MemoryIndex);
				}
			}
		}

		private void SetCustomMemoryToOnHearingAidToDatabase (IGeoMemory customMemory)
		{
			var store = GetMemoryProvider ().GetMemoryStore ();
			// All custom memories are cleared before one is flagged, so at most one stays marked
			// on the aid.
			store.SetAllCustomsToNotOnHearingAid ();
			customMemory.IsOnHearingAid = true;
			store.SaveMemory (customMemory);
		}

		/// <summary>
		/// Disables tinnitus first, then enables it only for sides whose speed is 0 or more, so a
		/// negative speed leaves that side off. Example: left 2 and right 2 enable Both at speed 2.
		/// Left 2 and right -1 enable only the left side. Other cases use the memory's single speed
		/// on the requested side.
		/// </summary>
		private void SetCustomMemoryTinnitusSpeed (IGeoMemory customMemory, FittingSide potentialMemorySide)
		{
			var binCustomMemory = customMemory as BinauralGeoMemory;
			if (binCustomMemory != null && potentialMemorySide == FittingSide.Both) {
				_fitting.SetTinnitusEnabledForCustomMemoryWrite (FittingSide.Both, false);
				if (binCustomMemory.Left.TinnitusSpeed == binCustomMemory.Right.TinnitusSpeed && binCustomMemory.Left.TinnitusSpeed >= 0) {
					//if on both sides, and both memories have same tinnitus speed, just set for both sides
					_fitting.SetTinnitusEnabledForCustomMemoryWrite (FittingSide.Both, true);
					_fitting.SetTinnitusSelectedSpeed (FittingSide.Both, Constants.CustomMemoryIndex, binCustomMemory.Left.TinnitusSpeed);
				}
				else {
					if (binCustomMemory.Left.TinnitusSpeed >=0) {
						_fitting.SetTinnitusEnabledForCustomMemoryWrite (FittingSide.Left, true);
						_fitting.SetTinnitusSelectedSpeed (FittingSide.Left, Constants.CustomMemoryIndex, binCustomMemory.Left.TinnitusSpeed);
					}
					if (binCustomMemory.Right.TinnitusSpeed >=0) {
						_fitting.SetTinnitusEnabledForCustomMemoryWrite (FittingSide.Right, true);
						_fitting.SetTinnitusSelectedSpeed (FittingSide.Right, Constants.CustomMemoryIndex, binCustomMemory.Right.TinnitusSpeed);
					}
				}

			} else {
				_fitting.SetTinnitusEnabledForCustomMemoryWrite (potentialMemorySide, false);
				if (customMemory.TinnitusSpeed >= 0) {
					_fitting.SetTinnitusEnabledForCustomMemoryWrite (potentialMemorySide, true);
					_fitting.SetTinnitusSelectedSpeed (potentialMemorySide, Constants.CustomMemoryIndex, customMemory.TinnitusSpeed);
				}
			}

		}

		private void SetCustomMemoryNoiseManagementSettings (IGeoMemory customMemory, FittingSide potentialMemorySide)
		{
			//Level from memory for noise management can be -1, which fitting code clips to 0
			//thus, just call fitting regardless of what the value is since we need to always write that
			//level down to the earpieces. Also, entire upper four rows of spider net should be cleared out
			//if not a memory 6 and up.

			_fitting.SetNoiseManagementAdjustment (potentialMemorySide, NoiseManagementType.Wind, Constants.CustomMemoryIndex, customMemory.WindNoiseLevel);
			// Each of the four values is set for the same side and the custom slot, one call per
			// noise management type.
			_fitting.SetNoiseManagementAdjustment (potentialMemorySide, NoiseManagementType.SpeechAndNoise, Constants.CustomMemoryIndex, customMemory.SpeechAndNoiseLevel);
			_fitting.SetNoiseManagementAdjustment (potentialMemorySide, NoiseManagementType.MachineNoise, Constants.CustomMemoryIndex, customMemory.MachineNoiseLevel);
			_fitting.SetNoiseManagementAdjustment (potentialMemorySide, NoiseManagementType.Directionality, Constants.CustomMemoryIndex, customMemory.Directionality);
		}

		/// <summary>
		/// Posts the corrupted-memory event and then activates index 0 synchronously on the calling
		/// thread, unlike the other callers, which wrap this write in Task.Run.
		/// </summary>
		private void ShowMemoryInBadStateAlert ()
		{
			NotificationProvider.PostInternalNotification (Constants.SerializedCustomMemoryCorruptedEvent);
			_aidCharacteristicSource.WriteActiveMemoryToAllPeripherals (0, true);
		}

		// Autostreaming code
		// Create the autostreaming class, which activates autostreaming if autostreaming features are enabled
		private void InitializeAutostreaming ()
		{
			// Created once. A later OnCreated reuses the existing instance and its callback.
			if (_autostream == null) {
				_autostream = AutostreamImpl.Create (this, _fitting, ForceMemoryModelUpdateBeforeWrite);
			}
		}
		// At startup, read autostream enabled state from hearing aid and return whether it matched the current ClinicalSupport value.
		// if not, override it and write accordingly
		private void ReadAutostreamingEnabledState ()
		{
			// Runs in order: read each active aid's state into the model, switch autostreaming off
			// if the sides disagree, seed autostream memories when autostreaming is On and none
			// are stored, then apply the auto-mute setting.
			Logger.Debug ("in ReadAutostreamingEnabledState()");

			ActiveAids.ForEach ((aid, fs) => {
				AutostreamHandler.GetAutostreamingStateAndUpdateModel (aid, fs);
			});

			// if there are any inconsistencies, clear them out and turn OFF autostreaming
			AutostreamHandler.TurnAutostreamingOffIfInconsistentPerSide ();

			//If autostreaming is enabled and not auto-mute, and there aren't autostream memories in the database, write them out to the database
			if (IsAutostreamingEnabled == AutostreamingState.On && AutostreamMemoryAccess.GetAllAutostreamMemoryCount() == 0) {
				AutostreamHandler.SaveApplicableAutostreamMemoriesAsCurrentActiveMemory ();
			}

            // Runs only when the auto-mute setting is stored as true.
            if(PersistentApplicationDefaults.GetBoolForKey(Constants.AutoMuteKey))
                AutostreamHandler.ToggleAutostreaming(true, true);

			Logger.Debug ("done reading autostreaming enabled state for all sides");

			// Raised last, so listeners see the state after all of the adjustments above.
			RaiseReadAutostreamingFeatureStateComplete ();
		}
		// End Autostreaming Code
	}
}
