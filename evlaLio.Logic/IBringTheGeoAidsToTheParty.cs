/*
 * Declares the connected-aid surface used by the logic layer: per-side aid access, the active side
 * and memory provider, readiness and capability flags, and events for volume, memory, connection,
 * streaming, battery, firmware and tinnitus changes. It also declares writes for memories, volume
 * and tinnitus. Memory writes to all peripherals return Task<bool> and take an optional
 * cancellation token, while volume and tinnitus writes are synchronous with optional throttling.
 */
using System.Collections.Generic;
using System;
using System.Threading;
using System.Threading.Tasks;
using evlaLio.Audiology;
using evlaLio.Common;
using evlaLio.Data;
namespace evlaLio.Logic
{
	public interface IBringTheGeoAidsToTheParty
	{
		HearingAid LeftAid { get; }

		HearingAid RightAid { get; }

		IEnumerable<HearingAid> AllAids { get; }

		/// <summary>
		/// Takes a FittingSide; PhoneMemoryStrategy converts the event side with ToFS before
		/// calling it.
		/// </summary>
		HearingAid GetAid (FittingSide side);

		/// <summary>
		/// PhoneMemoryStrategy's revert does nothing while this is FittingSide.None.
		/// </summary>
		FittingSide ActiveSide { get; }

		bool IsInDemoMode { get; }

		bool AllAidsConnected { get; }

		/// <summary>
		/// PhoneMemoryStrategy saves the provider's ActiveMemory.MemoryIndex before a call.
		/// </summary>
		IMemoryProvider GetMemoryProvider ();

		IAidCharacteristicSource AidsSource { get; }

		/// <summary>
		/// PhoneMemoryStrategy plays indicator tones only while this is true.
		/// </summary>
		bool CustomMemoriesReadyToWrite { get; }

		bool AreMemoriesLoaded { get; }

		bool LocationsFull { get; }

		FeatureSupport HearingAidAutostreamingSupport { get; }

		AutostreamingState IsAutostreamingEnabled { get; }

		bool IsDifferentTier { get; }

		event EventHandler<SideEventArgs> VolumeUpdated;

		event EventHandler<SideEventArgs> VolumeUpdatedForWearables; 

		event EventHandler<SideEventArgs> NoiseControlUpdated;

		event EventHandler<BoolCharacteristicEventArgs> NoiseControlEnablementToggled;

		event EventHandler<SideEventArgs> NewAidDiscovered;

		event EventHandler<SideEventArgs> AidDisconnected;

		/// <summary>
		/// Carries the reporting side; PhoneMemoryStrategy subscribes to it to detect a user
		/// override of the phone memory.
		/// </summary>
		event EventHandler<SideEventArgs> ActiveMemoryChanged;

		event EventHandler<TypedEventArg<IGeoMemory>> UserNeedsPromptForGeoMemoryChange;

		event EventHandler<IntCharacteristicEventArgs> StreamingChanged;

		event EventHandler<EventArgs> MemoriesReadyEvent;

		event EventHandler<IntCharacteristicEventArgs> SignalStrengthChanged;

		event EventHandler<IntCharacteristicEventArgs> BatteryLevelChanged;

		event EventHandler<EventArgs> DifferentAidsConnected;

		event EventHandler<EventArgs> FirmwareVersionErrorOccurred;

		event EventHandler<EventArgs> FirmwareUpgradedFromHaloToJackson;

        event EventHandler<SideEventArgs> GetAllBluetoothMemoriesComplete;
        event EventHandler<EventArgs> ReadAutostreamingFeatureStateComplete;
        
		event EventHandler<EventArgs> NeedToReconnect;

		event EventHandler<SideEventArgs> TinnitusLevelUpdated;

		event EventHandler<SideEventArgs> PowerOnGainReceived;

		event EventHandler<IntCharacteristicEventArgs> DefaultTinnituslevelReceived;

		event EventHandler<IntListEventArgs> TinnitusMemoryEnableReceived;

		event EventHandler<BoolCharacteristicEventArgs> UpdateTinnitusWithStreamingChanged;

		event EventHandler<EventArgs> AllAidsMemoryChanged;

		event EventHandler<SideEventArgs> TierChanged;

		/// <summary>
		/// raiseChangeEvents defaults to true, and the default token equals CancellationToken.None.
		/// </summary>
		Task<bool> WriteActiveMemoryToAllPeripherals (int memoryID, bool raiseChangeEvents = true, CancellationToken externalCancellationToken = default (CancellationToken));

		Task<bool> WriteActiveStreamingMemoryToAllPeripherals (int memoryID, FittingSide side, bool raiseChangeEvents = true, CancellationToken externalCancellationToken = default (CancellationToken));

		void WriteDeviceVolume (int value, Side side, bool useThrottling = true);

		void WriteDeviceVolumeWithUiUpdate (int value, Side side);

		void MuteAllConnectedPeripherals ();

		void SetVolumeToUseGainForAllConnectedPeripherals ();

		void SetConnectedPeripheralsToDefaultSettings ();

		void WriteTinnitusLevel (int value, Side side, bool useThrottling = true);

		/// <summary>
		/// PhoneMemoryStrategy calls this with the phone memory index when a call starts.
		/// </summary>
		void EnteredMemoryArea (int memoryIndex);

		Task GetAllMemories (Side side, Progress<MemoryProgress> progress);

		void UpdateMemoryWithProgress (MemoryProgress memoryProgress);

		void ReadStreamingStatus ();

		bool AreHAStreaming ();

		IAutostream AutostreamHandler { get; }

		/// <summary>
		/// PhoneMemoryStrategy.CallStarted returns without switching while this is false.
		/// </summary>
		bool AreMemoriesLoadedForConnectedAids { get; }

		bool SetNoiseControl (bool isOn);

		void ShowNoiseControl (bool isVisible);

		/// <summary>
		/// Lets PhoneMemoryStrategy ignore memory changes while the two sides hold different
		/// memories.
		/// </summary>
		bool IsTheCurrentMemoryDifferentPerSide ();

		bool SupportsANCS ();

		bool SupportsNoiseManagement ();

	}
}
