using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using evlaLio.Audiology;
using evlaLio.Bluetooth;
using evlaLio.Common;
using evlaLio.Data;
using Zenrovio.Dormerex.Audiology.Communications;

namespace evlaLio.Logic
{
	/// <summary>
	/// Concrete HearingAidDispenser responsible for establishing a connection to a
	/// hearing aid and reporting interesting state information as that connection is
	/// established.
	/// </summary>
    public abstract class FittingBackedHearingAidDispenser : HearingAidDispenser, IFittingDispenser, IBringTheGeoAidsToTheParty
    {
        #region Embedded Private Types

        private class BluetoothFittingDispenser: FittingBackedHearingAidDispenser<BluetoothFitting>
        {
            #region Constructor

            public BluetoothFittingDispenser (IAidCharacteristicSource source,
                    IBluetooth blue, IPeripheralProvider provider)
                    : base (source, blue)
            {
                _provider = provider;
                this.GetAllBluetoothMemoriesComplete += BindToSHIPProgrammer;
            }

            #endregion

            #region Private Methods

            // The basic mechanism here is to fire off a request to find the memories
            // and set up a callback to do the rest of our business when the memories
            // are all found.
            // In addition to creating the instrument and grabbing the aid memory (which is done
            // by the SHIP infrastructure) we want to register some additional delegates: our own
            // SHIP callbacks.  This callback waits for the memories to be found and then
            // proceeds to those tasks.
            private void BindToSHIPProgrammer (object sender, SideEventArgs e)
            {
                var side = BTSideExtensions.ToFS(e.Side);
                Logger.Debug("in BindToSHIPProgrammer, side is " + side.ToString());
                if ( PersistentApplicationDefaults.GetBoolForKey(Constants.LiteModeKey) == true)
                {
                    Logger.Debug(String.Format("{0} side setting in LiteMode so skipping bindperipheral", e.Side));
                    //we are faking the 'created' by setting fitting to Created so it'll raise a SideCreated event to the SSI. And also
                    // adding the side to CreatedSides so that the SSI checks will say we're connected.
                    _fitting.Created = true;
                    _fitting.CreatedSides.AddSide(side);
                    return;
                }

                if (InReplacementScenario(side))
                {
                    Logger.Debug("Skipping instrument creation due to replacement scenario detection.");
                    return;
                }

                var bluetoothConnection = _provider.GetPeripheral(e.Side);

                // Create a cancel token so we can stop if needed.
                _cancellationTokenPair[side] = new System.Threading.CancellationTokenSource();

                Progress<ProgressStatusEnum> progress = new Progress<ProgressStatusEnum>((statusCode) =>
                {
                    #if DEBUG
			        Logger.Debug("Reading " + side.ToString() + " Instrument");
                    #endif

                });

                Task.Run(() =>
                    {
                        _fitting.BindPeripheral(bluetoothConnection, side, _cancellationTokenPair[side].Token, progress);
                        // Updates old XML Footprints
                        UpdateOldXMLFootprintsIfNecessary(side);
                    })

                    .ContinueWith(t =>
                        {
                            Logger.Error("Error occurred while creating hearing aid instrument for side " + side.ToString());
                            foreach (var inner in t.Exception.InnerExceptions)
                            {
                                GeneralAudiologyException gpe = inner as GeneralAudiologyException;
                                if ((gpe != null) && (gpe.WrappedException is FirmwareDefinitionException || gpe.WrappedException is HybridIdNotFoundException))
                                {
                                    //Firmware caused this error, tell the user they need an app upgrade
                                    Logger.Error("Unknown Firmware version detected");
                                    Logger.AnalyticsEvent(Constants.UnknownFirmwareAnalyticsEvent);

                                    //Raise error to front end
                                    _isInvalidFirmware = true;
                                    RaiseFirmwareVersionError();
                                }
                                if ((gpe != null) && (gpe.WrappedException is OperationCanceledException))
                                {
                                    Logger.Error("Disconnect occurred while creating hearing aid instrument for side " + side.ToString());
                                    Logger.AnalyticsEvent(Constants.SSIInterruptedViaDisconnectAtStartup);
                                }
                            }

                            Logger.Error("BindToSHIPProgrammer " + t.Exception);

                            if (_isInvalidFirmware)
                            {
                                //error already reported to front end, silent exception to prevent app crash
                                return;
                            }

                            MainThreadProvider.InvokeOnMainThread (() =>
                                {
                                    Logger.AnalyticsEvent(Constants.SSICrashAnalyticsEvent);
                                    throw new Exception (StringProvider.GetString ("instrument_creation_error"));
                                });
                        }, System.Threading.CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted, TaskScheduler.FromCurrentSynchronizationContext());

            }

            /// <summary>
            /// Updates the old XML footprints if necessary.
            /// </summary>
            private void UpdateOldXMLFootprintsIfNecessary (FittingSide side)
            {
                if (PersistentApplicationDefaults.GetBoolForKey(Constants.HasOldXmlFootprint))
                {
                    Logger.Debug("In FittingBackedHearingAidDispenser.UpdateOldXMLFootprintsIfNecessary");

                    List<IGeoMemory> customMemories = GetMemoryProvider().CustomMemories;
                    if (customMemories == null)
                    {
                        return;
                    }

                    bool updateError = false;
                    foreach (IGeoMemory mem in customMemories)
                    {
                        // Check whether we have binaural memory
                        IGeoMemory memory = mem as BinauralGeoMemory != null ?
                            side == Common.FittingSide.Left ? (mem as BinauralGeoMemory).Left : (mem as BinauralGeoMemory).Right : mem;

                        if (memory.ParentIndex != -1)
                        {
                            continue;
                        }

                        int parentIndex = _fitting.FindParentIndex(side, memory.ParentFootprint);
                        memory.ParentFootprint = String.Empty;

                        if (parentIndex != -1)
                        {
                            memory.ParentIndex = parentIndex;
                        }
                        else
                        {
                            updateError = true;
                            memory.ParentIndex = 0;
                            Logger.Error(String.Format("Unable to resolve parent memory. Custom memory {0} should by deleted", memory.Name));
                        }
                    }

                    if (!updateError && !HasUnresolvedParent(customMemories))
                    {
                        Logger.Debug("Conversion from old xml footprint to new format succeeded");
                        PersistentApplicationDefaults.SetBoolForKey(false, Constants.HasOldXmlFootprint);
                    }
                }
            }

            /// <summary>
            /// Returns true if any memory, on either side, still has no resolved parent.
            /// </summary>
            private static bool HasUnresolvedParent (List<IGeoMemory> memories)
            {
                foreach (IGeoMemory mem in memories)
                {
                    BinauralGeoMemory binaural = mem as BinauralGeoMemory;
                    if (binaural != null)
                    {
                        if ((binaural.Left != null && binaural.Left.ParentIndex == -1) ||
                            (binaural.Right != null && binaural.Right.ParentIndex == -1))
                        {
                            return true;
                        }
                    }
                    else if (mem.ParentIndex == -1)
                    {
                        return true;
                    }
                }
                return false;
            }

            #endregion

            #region Member Variables

            private IPeripheralProvider _provider;

            #endregion
        }

        private class SimulatedFittingDispenser: FittingBackedHearingAidDispenser<SimulatedFitting>
        {
            #region Constructor

            public SimulatedFittingDispenser (IAidCharacteristicSource source,
                    IBluetooth blue)
                    : base (source, blue)
            {
                this.NewAidDiscovered += HandleNewAidDiscovered;
            }

            #endregion

            #region Event Handling and Public Methods of Dispenser

            private static readonly System.Threading.SemaphoreSlim _sl = new System.Threading.SemaphoreSlim(1);

            private async void HandleNewAidDiscovered(object sender, SideEventArgs e)
            {
                await _sl.WaitAsync();
                await Task.Run(() => 
                               {
                                   _fitting.CreateInstruments(e.Side.ToFS());
                               });
                _sl.Release();
            }

            public override Task<bool> DeleteCustomMemory (IGeoMemory memory, System.Threading.CancellationToken cancellationToken)
            {
                return base.DeleteCustomMemory (memory, cancellationToken);
            }

            #endregion
        }

        #endregion

        #region Member Variables

        //extra validation to see if app has a valid firmware.  If
        // we have an invalid firmware (crash must be suppressed)
        private bool _isInvalidFirmware;

        protected System.Threading.CancellationTokenSource _backgroundInitializationTokenSource;

        #endregion

        #region Constructor

        public FittingBackedHearingAidDispenser (IAidCharacteristicSource source, IBluetooth blue) : base (source, blue)
        {
        }

        #endregion

        #region Public Methods of Dispenser

        /// <summary>
        /// Cancels the background initialization, if one was started.
        /// </summary>
        public void CancelBackgroundInitialization()
        {
            if (_backgroundInitializationTokenSource != null)
            {
                _backgroundInitializationTokenSource.Cancel();
            }
        }

        protected override void ClearSoundpointInitTasks()
        {
            CancelBackgroundInitialization();
        }


        /// <summary>
        /// Creates the fitting dispenser from peripheral.
        /// </summary>
        /// <returns>The fitting dispenser from peripheral.</returns>
        /// <param name="source">Source.</param>
        /// <param name="blue">Blue.</param>
        /// <param name="provider">Provider.</param>
        public static FittingBackedHearingAidDispenser<BluetoothFitting> FromPeripheralProvider (IAidCharacteristicSource source, IBluetooth blue, IPeripheralProvider provider)
        {
            return new BluetoothFittingDispenser (source, blue, provider);
        }

        /// <summary>
        /// Creates the simulated fitting dispenser.
        /// </summary>
        /// <returns>The simulation.</returns>
        /// <param name="source">Source.</param>
        /// <param name="blue">Blue.</param>
        public static FittingBackedHearingAidDispenser<SimulatedFitting> FromSimulation (IAidCharacteristicSource source, IBluetooth blue)
        {
            return new SimulatedFittingDispenser (source, blue);
        }

        public abstract bool IsMusicMemoryAndSoundSpaceNotAllowed();
        public abstract bool IsSoundspaceFeatureAvailable();

        public abstract void PlayTone(IndicatorTone tone, bool playRepeat = false);

        public abstract double GetPowerOnGainPercentage(FittingSide side);

        public abstract string GetHearingAidStyle(FittingSide side);

        public abstract Audiology.ISoundpoint GetSoundpoint();

        public abstract bool CanSoundpoint();

        public abstract Task<bool> WriteCustomMemoryNameToAllPeripherals(string name);

        public abstract Task<bool> DeleteCustomMemory(IGeoMemory memory,
													  System.Threading.CancellationToken cancellationToken);

        public abstract void CreateNewCustomMemoryFromAnotherMemory(int memoryIndex, string memoryName);

        public abstract int GetTinnitusSelectedSpeed(FittingSide side, int memoryIndex);

        public abstract Task<bool> SetTinnitusSelectedSpeed(FittingSide side, int memoryIndex, int speed);

        public abstract Task<bool> EnableANCSNotifications(bool enable);

        public abstract bool IsANCSNotificationsEnabled();

        public abstract int GetNoiseManagementLevel(NoiseManagementType type, int memoryIndex);

        public abstract int GetNoiseManagementMaxLevel(NoiseManagementType type, int memoryIndex);

        public abstract Task<bool> SetNoiseManagementLevel(NoiseManagementType type, int memoryIndex, int level);

        #endregion

    }
}
