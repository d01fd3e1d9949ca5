/*
 * Runs hearing-aid work on the communication agent's thread as nested tasks: a real ear
 * measurement, a firmware upgrade or tier update, and a self diagnostics baseline, plus a helper
 * that returns the opposite-side instrument. Each task body reads the agent's per-side instrument
 * entries inside lock(this), checks a cancel request recorded earlier, and passes the long-running
 * work to the programming service from GetInitializedProgrammingService. The firmware task keeps
 * the service result in _postFirmwareUpgradeAidInfo, which PostProcessOnMainThread later copies
 * into the agent's instrument entry, or clears that side when it is null. For a tier update the
 * body goes further: it clears the data log, timestamps and writes the fitting MDA, builds the
 * new-tier instrument, adjusts its memories and parameters, swap-fits the old settings onto it and
 * writes the result. Cancel methods and task bodies share their flags through the same lock on the
 * task object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Engineering.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Audiology.Communications
{
    public partial class CommunicationAgent : ICommunicationAgent, IDisposable
    {
        #region TaskRealEarMeasurement

        /// <summary>
        /// This Task allows the instigator to perfrom real ear measumenets
        /// </summary>
        internal partial class TaskRealEarMeasurement : CommunicationAgent.Task
        {
            /// <summary>
            /// Runs the real ear measurement for the selected side(s)
            /// </summary>
            public override void ExecuteBodyOnCommThread()
            {
                // These four locals stay null for a side that is not selected, and they are passed
                // to the service that way, so a null pair marks the side that is left out.
                IAudiologyInstrument audiologyInstrumentRight = null;
                IAudiologyInstrument audiologyInstrumentLeft = null;
                IAudiologyInstrumentHandle audiologyInstrumentHandleRight = null;            
                IAudiologyInstrumentHandle audiologyInstrumentHandleLeft = null;
                
                // The service is fetched before taking the lock; the lock only covers the cancel
                // check and reading the instrument entries.
                IProgrammingService progService = CommunicationAgent.GetInitializedProgrammingService();            
                lock (this)
                {
                    // A cancel recorded before execution ends the task here, before any
                    // orchestrator exists, so nothing has to be torn down.
                    if (_remCancelRequest)
                    {
                        throw new REMCancelException("REM process cancelled before starting execution.", null);
                    }
                    else
                    {                    
                        // Side.Both passes both of these checks and fills the right and left
                        // locals; Side.Right or Side.Left fills only its own pair.
                        if (Side == Side.Both || Side == Side.Right)
                        {
                            Instrument instrumentRight = _commAgent._instruments[Side.Right];
                            audiologyInstrumentRight = instrumentRight.AudiologyInstrument;
                            audiologyInstrumentHandleRight = instrumentRight.HiaAudiologyInstrumentHandle;
                        }

                        if (Side == Side.Both || Side == Side.Left)
                        {
                            Instrument instrumentLeft = _commAgent._instruments[Side.Left];
                            audiologyInstrumentLeft = instrumentLeft.AudiologyInstrument;
                            audiologyInstrumentHandleLeft = instrumentLeft.HiaAudiologyInstrumentHandle;
                        }

                        // Only one orchestrator is created. With Side.Both the right handle is
                        // used; the left handle is used only when no right handle was found. If
                        // neither side produced a handle, the task fails with ArgumentException
                        // instead of running.
                        if (audiologyInstrumentHandleRight != null)
                        {                        
                            progService.CreateREMOrchestrator(audiologyInstrumentHandleRight);
                        }
                        else if (audiologyInstrumentHandleLeft != null)
                        {                        
                            progService.CreateREMOrchestrator(audiologyInstrumentHandleLeft);
                        } else
                        {
                            throw new ArgumentException("Invalid side argument for TaskRealEarMeasurement.");
                        }
                    }
                }
                
                // Called after the lock is released, so other code that locks this task object is
                // not held up for the length of the measurement.
                progService.RunRealEarMeasurementOperation(Side, audiologyInstrumentRight, audiologyInstrumentHandleRight, audiologyInstrumentLeft, audiologyInstrumentHandleLeft);
            }                
        }

        #endregion
        #region OtherInstrumentProvider

        /// <summary>
        /// Used Internally for Other Instuments 
        /// </summary>
        internal class OtherInstrument : IOtherInstrumentProvider
        {
            /// <summary>
            /// Holds the two instruments passed to the constructor in that order, left then right,
            /// exactly as given.
            /// </summary>
            readonly List<IAudiologyInstrument> _instruments = new List<IAudiologyInstrument>();

            public OtherInstrument(IAudiologyInstrument leftInstrument, IAudiologyInstrument rightInstrument)
            {
                _instruments.Add(leftInstrument);
                _instruments.Add(rightInstrument);
            }

           #region IOtherInstrumentProvider

            /// <summary>
            /// Returns the first stored instrument whose Side differs from ai.Side, or null when
            /// there is none. Example: with a left and a right instrument stored and ai on the
            /// right, the filter keeps only the left one and it is returned. Because the lookup
            /// goes by Side, the order the instruments were added in does not affect the result.
            /// </summary>
            public IAudiologyInstrument GetOtherInstrument(IAudiologyInstrument ai)
            {
                var otherInstruments = _instruments.Where(i => i.Side != ai.Side);

                if (otherInstruments.Any())
                {
                    return otherInstruments.First();
                }
                else
                {
                    return null;
                }
            }

            #endregion
        }

        #endregion
        #region TaskHAFirmwareUpgrade

        /// <summary>
        /// Perfoms a hearing aid firmware upgrade
        /// </summary>
        [Obfuscation(Exclude = true)]
        internal class TaskHAFirmwareUpgrade : CommunicationAgent.Task
        {
            #region attributes

            /// <summary>
            /// Upgrade request; a nonzero TierUpdateSelected switches the body to the tier update
            /// path.
            /// </summary>
            private HAFirmwareFieldUpgradeInfo        _upgradeInfo;
            /// <summary>
            /// Result of the service operation, written by ExecuteBodyOnCommThread and read by
            /// PostProcessOnMainThread; null when the body did not assign it or the service
            /// returned null.
            /// </summary>
            private PostFirmwareUpgradeAidInfo        _postFirmwareUpgradeAidInfo; 
#pragma warning disable 0649
            private uint _productUpdateRequest;
#pragma warning restore 0649
            /// <summary>
            /// The stateObject passed to the constructor, forwarded unchanged to
            /// RunHAFirmwareUpgradeOperation.
            /// </summary>
            private object _bfPrefs;
            /// <summary>
            /// Set by HAFirmwareUpgradeCancel when no orchestrator exists yet, and checked once at
            /// the start of ExecuteBodyOnCommThread.
            /// </summary>
            private bool              _ffuCancelRequest;
            
            #endregion

            #region Constructor

            /// <summary>
            /// Stores the upgrade request; stateObject goes both to the base task and to _bfPrefs.
            /// </summary>
            public TaskHAFirmwareUpgrade(AsyncCallback userCallback,
                                         object stateObject,
                                         CommunicationAgent commAgent,
                                         Side side, 
                                         HAFirmwareFieldUpgradeInfo upgradeInfo,
                                         uint productUpdateRequest): base(userCallback, stateObject, commAgent, side)
            {
                _upgradeInfo          = upgradeInfo;
                _productUpdateRequest = productUpdateRequest;
                _bfPrefs              = stateObject;
            }

            #endregion

            #region CommunicationAgent.Task

            public override bool            IsWriteTask   { get { return false; } }    // Even though the task will write eventually it performs two steps prior to writing
            public override bool            AbortOnWriteFailure { get { return false; } }

            #endregion

            #region Additional methods        
            /// <summary>
            /// If the service already holds a valid orchestrator, the cancel goes to it directly;
            /// otherwise only the flag is recorded. Both paths run under the same lock the body
            /// uses for its flag check, so a cancel cannot interleave with that check.
            /// </summary>
            public void HAFirmwareUpgradeCancel()
            {
                #region server mode
                IProgrammingService progService = CommunicationAgent.GetInitializedProgrammingService();            
                lock (this)
                {
                    if (progService.ValidHAFirmwareUpgradeOrchestrator())
                    {
                        progService.CancelHAFirmwareUpgradeOrchestrator();
                    }
                    else
                    {
                        _ffuCancelRequest = true;  // Save the user's cancel request and use it when we create and initialize the orchestrator Task
                    }
                }
                #endregion
            }

            #endregion

            #region CommunicationAgent.Task Body

            public override void ExecuteBodyOnCommThread()
            {
                Instrument instrument = null;
                IAudiologyInstrument ai = null, tierUpdateToAi = null;
                IAudiologyInstrumentHandle aiHandle = null;
                // Any nonzero TierUpdateSelected selects the tier path, and the same value is
                // passed to RunHATierUpdateOperation.
                bool isTierUpdate = (_upgradeInfo.TierUpdateSelected != 0);

                IProgrammingService progService = CommunicationAgent.GetInitializedProgrammingService();

                lock (this)
                {
                    // A cancel recorded before the body starts stops the task before any service
                    // operation runs.
                    if (_ffuCancelRequest)
                    {
                        throw new REMCancelException("FFU process cancelled before starting execution.", null);
                    }
                    else
                    {
                        // Only the selected side's entry is read here; the tier path below also
                        // reads both sides' entries.
                        instrument = _commAgent._instruments[Side];                    
                    }
                }
                // Both branches look up the AppId the same way. Only the plain upgrade branch
                // marks FirmwareUpgradeHasBeenStarted on the agent and passes
                // _productUpdateRequest and _bfPrefs; the tier branch passes the selected tier
                // instead.
                if (isTierUpdate)
                {                
                    int? appId = GetAppIdFromWirelessDiscoveryInfo();
                    _postFirmwareUpgradeAidInfo = progService.RunHATierUpdateOperation(Side, _upgradeInfo, instrument, appId, _upgradeInfo.TierUpdateSelected);
                } 
                else
                {        
                    int? appId = GetAppIdFromWirelessDiscoveryInfo();
                    _commAgent.FirmwareUpgradeHasBeenStarted = true;
                    _postFirmwareUpgradeAidInfo = progService.RunHAFirmwareUpgradeOperation(Side, _upgradeInfo, instrument, appId, _productUpdateRequest, _bfPrefs);
                }
                #region TierFM updates
                // The instrument entry is read again after the long-running operation, and every
                // later step uses this reference, its AudiologyInstrument and its handle.
                lock (this) 
                {
                    instrument = _commAgent._instruments[Side];
                    ai = instrument.AudiologyInstrument;
                    aiHandle = instrument.HiaAudiologyInstrumentHandle;
                    // A plain firmware upgrade ends here; everything below runs only for a tier
                    // update.
                    if (isTierUpdate)
                    {
                        // DATALOG CLEARED EVENT
                        // CLEAR DATALOGS FOR THE INSTRUMENT

                        IProgrammingService progService2 = CommunicationAgent.GetInitializedProgrammingService();
                        progService2.ClearDataLog(Side, aiHandle, ai);  // we need to clear the data log when we tier up
                        // TIER FM UPDATES

                        IFittingMdaV1 fittingMDA = (IFittingMdaV1)ai.FittingMDA;
                        // The timestamp assignment is bracketed by suspend and resume, so it is
                        // the only change made while the changed event is held back.
                        fittingMDA.SuspendFittingMDAChangedEvent();
                        fittingMDA.DataLogClearedTimeInUTC = DateTime.UtcNow;     // Set the timestamp to the last clear for historical information

                        fittingMDA.ResumeFittingMDAChangedEvent();

                        // This first write carries only the fitting MDA, to both volatile and
                        // non-volatile memory, so the new clear time is stored before the tier
                        // fitting begins.
                        WriteTransactionInstructions writeTransInstructions =
                            new WriteTransactionInstructions(Side, InstrumentContentTypes.FittingMda, InstrumentWriteOptions.VolatileAndNonVolatile);
                        IInstrumentWriteTransaction writeTransaction = instrument.FirmwareDefinitionSupport.CaptureInstrumentWriteTransaction(aiHandle, writeTransInstructions);
                        progService2.WriteTransaction(aiHandle, writeTransaction);

                        // Built from both sides' current instruments and registered on the two
                        // instruments below; the right one is passed as the first argument, which
                        // does not matter because GetOtherInstrument matches by Side.
                        CommunicationAgent.OtherInstrument otherInstrument = new OtherInstrument(
                            _commAgent._instruments[Side.Right].AudiologyInstrument,
                            _commAgent._instruments[Side.Left].AudiologyInstrument);
                        // A serialize and deserialize round trip gives a separate copy of the
                        // instrument as it was before the tier change; it is the source for the
                        // swap fit and the memory and parameter fixes.
                        IAudiologyInstrument aiTransient = AudiologyInstrumentBuilder.Deserialize(ai.Serialize(), true);
                        // Picks the opposite side's instrument from the agent. The provider is
                        // registered only when it is non-null, and the finally block below
                        // unregisters under the same condition.
                        IAudiologyInstrument other = aiTransient.Side == Side.Right
                                                        ? _commAgent._instruments[Side.Left].AudiologyInstrument
                                                        : _commAgent._instruments[Side.Right].AudiologyInstrument;
                        if (other != null)
                            aiTransient.ExternalServices.RegisterService<IOtherInstrumentProvider>(otherInstrument);

                        // We are going to create the instrument and copy adjustments from the read and then fit for tier update
                        bool skipLoadingCreationParameters = HIAInstrumentBuilder.SkipLoadingCreationParametersDuringInstrumentCreation;
                        // This builder setting is static and shared by all instrument creation, so
                        // its previous value is saved first and restored in the finally block.
                        HIAInstrumentBuilder.SkipLoadingCreationParametersDuringInstrumentCreation = true;
                        try
                        {
                            // Creates the new-tier instrument from the configuration in the
                            // service result together with the engineering view of ai; this needs
                            // _postFirmwareUpgradeAidInfo to be non-null at this point.
                            tierUpdateToAi = AudiologyInstrumentBuilder.CreateInstrumentFromRead(_postFirmwareUpgradeAidInfo.AudiologyInstrument.Definition.AudiologyInstrumentConfig, (EngineeringInstrument)(HIAInstrument)ai);
                        }
                        finally
                        {
                            // This restore runs even if CreateInstrumentFromRead throws, so the
                            // static flag does not stay true for later instrument creation.
                            HIAInstrumentBuilder.SkipLoadingCreationParametersDuringInstrumentCreation = skipLoadingCreationParameters;
                        }

                        // Memory environments are fixed before parameters, and both calls change
                        // tierUpdateToAi while only reading aiTransient.
                        HandleMemoryEnvironmentFixesForTierChange(aiTransient, tierUpdateToAi);
                        HandleParameterFixesForTierChange(aiTransient, tierUpdateToAi);

                        
                        // now we have an aidef source and another aidef target                    
                        InstrumentContentTypes contentType = InstrumentContentTypes.FittingParameters | InstrumentContentTypes.FittingMda;

                        // Example: without this feature the written content is FittingParameters
                        // and FittingMda; with it, Wireless_Configuration is added to the same
                        // flags.
                        if (ai.Definition.SupportsAudiologyFeature(AudiologyFeature.NoahLink))
                        {
                            contentType |= InstrumentContentTypes.Wireless_Configuration;
                        }
                        // Holds the same flags as contentType; this copy is what the adjustment
                        // sync receives.
                        InstrumentContentTypes defaultContents = contentType;

                        if (other != null)
                            tierUpdateToAi.ExternalServices.RegisterService<IOtherInstrumentProvider>(otherInstrument);

                        try
                        {
                            // Copies adjustments into tierUpdateToAi for the chosen content types
                            // before the swap fit maps the old device settings onto it.
                            instrument.FirmwareDefinitionSupport.SyncAdjustmentsSeparateFromApplyReadTransaction(tierUpdateToAi, defaultContents);
                            
                            HIASwapFit swapFitMap = new HIASwapFit();

                            // The receiver type comes from the old instrument's MDA; when it is
                            // None, it is derived from the old configuration's matrix.
                            RICReceiverTypeEnum origReceiverType = ((IFittingMdaV1)aiTransient.FittingMDA).RICReceiverType;

                            if (origReceiverType == RICReceiverTypeEnum.None)
                            {
                                origReceiverType = Corrections.GetReceiverTypeFromMatrix(aiTransient.Definition.AudiologyInstrumentConfig.Matrix);
                            }

                            int pipeId;
                            // When there is no acoustic plumbing item, -1 is passed as the pipe
                            // id.
                            if (aiTransient.Model.AcousticOptionWithVent.AcousticPlumbingItem == null)
                                pipeId = -1;
                            else
                                pipeId = aiTransient.Model.AcousticOptionWithVent.AcousticPlumbingItem.Id;

                            // Maps the old instrument's settings onto the new-tier instrument,
                            // using the old acoustic option values and receiver type.
                            swapFitMap.SwapDevice(aiTransient, tierUpdateToAi, 
                                aiTransient.Model.AcousticOptionWithVent.ConnectorType, 
                                aiTransient.Model.AcousticOptionWithVent.Vent,
                                pipeId,
                                aiTransient.Model.AcousticOptionWithVent.EarpieceType,
                                aiTransient.Model.AcousticOptionWithVent.EarbudType,
                                aiTransient.Model.AcousticOptionWithVent.TubeSizeString,                             
                                origReceiverType, null, 0);              
                            
                            EngineeringInstrument  instrumentEng = (EngineeringInstrument)(HIAInstrument)ai;
                            // The second write covers the fitting parameters, the fitting MDA and,
                            // when selected, wireless configuration, to both volatile and
                            // non-volatile memory.
                            WriteTransactionInstructions writeTransInstructions2 =
                                new WriteTransactionInstructions(Side, contentType, InstrumentWriteOptions.VolatileAndNonVolatile);
                            IInstrumentWriteTransaction writeTransaction2 = instrument.FirmwareDefinitionSupport.CaptureInstrumentWriteTransaction(aiHandle, writeTransInstructions2);

                            progService.WriteTransaction(aiHandle, writeTransaction2);
                        }
                        finally
                        {
                            // Runs even if the sync, swap fit or write throws, so neither
                            // instrument keeps the provider registered.
                            if (other != null)
                            {
                                aiTransient.ExternalServices.UnregisterService<IOtherInstrumentProvider>();
                                tierUpdateToAi.ExternalServices.UnregisterService<IOtherInstrumentProvider>();
                            }
                        }
                    }
                }                
                #endregion
            }

            /// <summary>
            /// Acts only when the destination supports streaming and the original does not. If the
            /// destination's first auto-streaming memory has an environment missing from its own
            /// environment list, it switches to CASL if listed, otherwise to Premium_Stream, and
            /// throws AudiologyException if neither is listed. With no such memory, or an
            /// environment that is already listed, nothing changes.
            /// </summary>
            private void HandleMemoryEnvironmentFixesForTierChange(IAudiologyInstrument aiOriginal, IAudiologyInstrument aiDestination)
            {
                // REM: Coltech to FX
                // It's hard to move from Coltech to FX since the streaming memory is assigned
                // environment CASL which doesn't exist in coltech instruments. (Same problem for
                // move to Muse).
                if (aiDestination.Definition.SupportsAudiologyFeature(AudiologyFeature.Streaming) &&
                    !aiOriginal.Definition.SupportsAudiologyFeature(AudiologyFeature.Streaming))
                {
                    IMemory streamingMemory = aiDestination.Memories.FirstOrDefault(x => { return x.IsAutoStreamingMemory; });
                    if (streamingMemory != null)
                    {
                        if (streamingMemory.GetEnvironmentList().All(item => item.MemoryEnvironment != streamingMemory.MemoryEnvironment))
                        {
                            // Try to set it to CASL
                            if (streamingMemory.GetEnvironmentList().Any(item => item.MemoryEnvironment == MemoryEnvironment.CASL))
                            {
                                streamingMemory.MemoryEnvironment = MemoryEnvironment.CASL;
                            }
                            else if (streamingMemory.GetEnvironmentList().Any(item => item.MemoryEnvironment == MemoryEnvironment.Premium_Stream))
                            {
                                streamingMemory.MemoryEnvironment = MemoryEnvironment.Premium_Stream;
                            }
                            else
                            {
                                // REM: This whole thing is a hack
                                throw new AudiologyException("Don't know how to fix the streaming memory environment. Probably a new product with new features.");
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Tiers are compared by their ordering: originalTier &gt; destigTier counts as a
            /// downgrade. Downgrade copies happen only when the destination family is the one
            /// checked by IsTeslaBasedWirelessProductFamily; the reset at the end depends only on
            /// the destination family, whichever direction the change went.
            /// </summary>
            private void HandleParameterFixesForTierChange(IAudiologyInstrument aiOriginal, IAudiologyInstrument aiDest)
            {
                ProductTier originalTier = aiOriginal.Definition.AudiologyInstrumentConfig.ProductFamily.Tier();
                ProductTier destigTier = aiDest.Definition.AudiologyInstrumentConfig.ProductFamily.Tier();

                // NOTE: We're not doing all of the tier changes here
                MemoryTypeID[] allEnviros = new MemoryTypeID[]
                {
                    MemoryTypeID.ENV_NORMAL, MemoryTypeID.ENV_TELECOIL, MemoryTypeID.ENV_DIRECTIONAL, MemoryTypeID.ENV_QUIET, MemoryTypeID.ENV_STREAMING,
                };

                // Despite its name this array holds only ENV_MUSIC, and the downgrade copies below
                // that use it touch that one memory type.
                MemoryTypeID[] streamingEnv = new MemoryTypeID[]
                {
                    MemoryTypeID.ENV_MUSIC
                };

                ParamIdentifier [] parameters;

                if (originalTier > destigTier)
                {
                    // Downgrade
                    if (aiDest.Definition.AudiologyInstrumentConfig.ProductFamily.IsTeslaBasedWirelessProductFamily())
                    {
                        // A simulated instrument built from aiDest supplies the values; every copy
                        // in this branch goes from it into aiDest.
                        IAudiologyInstrument simInstr = HIAFactorySettingsProvider.CreateSimulatedInstrument(aiDest);

                        // If we're downgrading to WG copy back adaptation
                        if (destigTier == ProductTier.Power)
                        {
                            // For the Power tier the feature flag chooses between copying adaptive
                            // direction and volume settings into the three dynamics memories, or
                            // copying algorithm strengths into the music memory; the copies after
                            // this if/else run in both cases.
                            if (aiDest.Has(AudiologyFeature.RedesignSplitRelease_1_2_0))
                            {
                                parameters = new ParamIdentifier[]
                                {
                                    ParamIdentifier.ENUM_ADAPTIVE_DIRECTIONALITY_SENSITIVITY, ParamIdentifier.ENUM_ADAPTIVE_VOLUME_CONTROL_SPEED,
                                    ParamIdentifier.ENUM_ADAPTIVE_VOLUME_CONTROL_SENSITIVITY
                                };

                                MemoryTypeID[] dynamics = new MemoryTypeID[]
                                {
                                    MemoryTypeID.FM_DYNAMICS, MemoryTypeID.FM_DYNAMICS_LINEAR, MemoryTypeID.FM_DYNAMICS_SPECIALIZED
                                };

                                // Each call copies memory types × parameters × channels values;
                                // here 3 × 3 × 1 = 9.
                                CopyParametersFromSourceToDestinationForMemoryTypesParametersAndChannels(simInstr, aiDest, dynamics, parameters, new int[1] { 0 });
                            }
                            else
                            {
                                parameters = new ParamIdentifier[]
                                {
                                    ParamIdentifier.ENUM_ALGORITHM_ENHANCE_FOCUS_STRENGTH,
                                    ParamIdentifier.ENUM_ALGORITHM_FULL_ADAPTIVE_NOISE_STRENGTH,
                                    ParamIdentifier.ENUM_ALGORITHM_FULL_ADAPTIVE_NOISE_REDUCTION_STRENGTH,
                                };
                                CopyParametersFromSourceToDestinationForMemoryTypesParametersAndChannels(simInstr, aiDest, streamingEnv, parameters, new int[1] { 0 });
                            }
                            parameters = new ParamIdentifier[]
                            {
                                ParamIdentifier.ENUM_TURNING_EXTENDED_BANDWIDTH,
                                ParamIdentifier.PARAM_STREAMING_COMPRESSION_EXPAND_LO,
                                ParamIdentifier.ENUM_TURNING_SKI_WIDTH,
                            };
                            CopyParametersFromSourceToDestinationForMemoryTypesParametersAndChannels(simInstr, aiDest, streamingEnv, parameters, new int[1] { 0 });

                            parameters = new ParamIdentifier[]
                            {
                                ParamIdentifier.PARAM_ATTACK_TIME_ADAPTIVE_MAX_VALUE
                            };
                            // Only channel 0 of the adaptive attack-time maximum in FM_PREFERENCES
                            // is copied.
                            CopyParametersFromSourceToDestinationForMemoryTypesParametersAndChannels(simInstr, aiDest, new MemoryTypeID[] { MemoryTypeID.FM_PREFERENCES }, parameters, new int[1] { 0 });

                            parameters = new ParamIdentifier[]
                            {
                                ParamIdentifier.PARAM_WINDNOISE_ASSESS_DELAY_MASK, ParamIdentifier.PARAM_LIMITER_TE_COUNTER_THRESHOLD, ParamIdentifier.PARAM_WINDNOISE_ASSESS_THRESHOLD_LO,
                            };
                            CopyParametersFromSourceToDestinationForMemoryTypesParametersAndChannels(simInstr, aiDest, streamingEnv, parameters, new int[1] { 0 });
                        }

                        // If we're downgrading from tesla copy UHL and Anti-howl parameters.
                        // For UHL we want to copy over the UHL values for all environments because our software does not allow differentiating the UHL config at the environment level.
                        if (originalTier == ProductTier.Flagship || originalTier == ProductTier.Balanced || destigTier >= ProductTier.Sophos)
                        {
                            // Copy UHL
                            MemoryTypeID [] usedInAllEnvironments = new MemoryTypeID[]
                            {
                                MemoryTypeID.FM_OUTPUT, MemoryTypeID.FM_FEEDBACK, MemoryTypeID.FM_FEEDBACK_COMBINATIONS, MemoryTypeID.ENV_NORMAL_F3, MemoryTypeID.ENV_NORMAL_NBMFV5,
                            };
                            // The UHL values sit on channels 21 to 23, so this copies 5 memory
                            // types × 3 parameters × 3 channels = 45 values.
                            parameters = new ParamIdentifier[]
                            {
                                ParamIdentifier.OUTPUT_UHL1, ParamIdentifier.OUTPUT_UHL2, ParamIdentifier.OUTPUT_UHL3,
                            };
                            CopyParametersFromSourceToDestinationForMemoryTypesParametersAndChannels(simInstr, aiDest, usedInAllEnvironments, parameters, new int[3]{ 21, 22, 23});

                            // Copy Anti-Howl
                            parameters = new ParamIdentifier[]
                            {
                                ParamIdentifier.PARAM_OUTPUT_UNILATERAL_GAIN_LIMIT,
                            };
                            // The gain limit uses channels 13 to 15 of the same five memory types,
                            // 15 values in all.
                            CopyParametersFromSourceToDestinationForMemoryTypesParametersAndChannels(simInstr, aiDest, usedInAllEnvironments, parameters, new int[3]{ 13, 14, 15});

                            // Copy Threshold Settings
                            parameters = new ParamIdentifier[]
                            {
                                ParamIdentifier.ENUM_THRESH_PELS_ADAPT_RANGE, ParamIdentifier.ENUM_THRESH_PELS_DETECT_THRESH, ParamIdentifier.ENUM_THRESH_CTG6_DETECT_THRESH
                            };
                            // The three threshold parameters are copied on channel 0 of
                            // FM_THRESH_1 only.
                            CopyParametersFromSourceToDestinationForMemoryTypesParametersAndChannels(simInstr, aiDest, new MemoryTypeID[] { MemoryTypeID.FM_THRESH_1 }, parameters, new int[1] { 0 });
                        }


                        // New for V2.4 - Attack Time Settings
                        if (destigTier != ProductTier.Flagship)
                        {
                            // Any destination tier other than Flagship has its environment and
                            // signal settings reset from the simulated instrument.
                            ResetNonFlagshipEnvironmentSettingsUsingSimulatedInstrument(aiDest, simInstr);
                        }
                    } // if aiDest is Tesla
                    
                } // if originalTier > destinatonTier

                // This check does not depend on whether the tier went up or down, so it also
                // applies to upgrades; it builds its own simulated instrument.
                if (aiDest.Definition.AudiologyInstrumentConfig.ProductFamily.IsTuringOrFaradayProductFamily())
                {
                    IAudiologyInstrument simInstr = HIAFactorySettingsProvider.CreateSimulatedInstrument(aiDest);

                    if (destigTier != ProductTier.Flagship)
                    {
                        ResetNonFlagshipEnvironmentSettingsUsingSimulatedInstrument(aiDest, simInstr);
                    }
                }
            }

            /// <summary>
            /// Copies default values from aiDefaults into ai: the environment target, attack and
            /// release settings on channel 0 of the five environment memories, then FM_SIGNAL
            /// settings whose choice depends on the ExtendedBandwidth feature.
            /// </summary>
            private void ResetNonFlagshipEnvironmentSettingsUsingSimulatedInstrument(IAudiologyInstrument ai, IAudiologyInstrument aiDefaults)
            {
                MemoryTypeID[] usedInAllEnvironments = new MemoryTypeID[]
                {
                    MemoryTypeID.ENV_NORMAL, MemoryTypeID.ENV_TELECOIL, MemoryTypeID.ENV_DIRECTIONAL, MemoryTypeID.ENV_QUIET, MemoryTypeID.ENV_STREAMING,
                };

                ParamIdentifier [] parameters = new ParamIdentifier[]
                {
                    ParamIdentifier.ENUM_ENVIRONMENT_TARGET,
                    ParamIdentifier.ENUM_ENVIRONMENT_ATTACK_TIME,
                    ParamIdentifier.ENUM_ENVIRONMENT_RELEASE_TIME,
                    ParamIdentifier.ENUM_ENVIRONMENT_RELEASE_TIME,
                };

                // Parameters are copied in the order listed, so a parameter listed twice is simply
                // copied again with the same value.
                CopyParametersFromSourceToDestinationForMemoryTypesParametersAndChannels(aiDefaults, ai, usedInAllEnvironments, parameters, new int[1] { 0 });

                // On extended bandwidth instruments, controls the level of the extended frequency band
                MemoryTypeID[] standard = new MemoryTypeID[]
                {
                    MemoryTypeID.FM_SIGNAL,
                };

                if (ai.Has(AudiologyFeature.ExtendedBandwidth))
                {
                    parameters = new ParamIdentifier[]
                    {
                        ParamIdentifier.OUTPUT_CSP_PE,
                        ParamIdentifier.OUTPUT_CSP_PG,
                        ParamIdentifier.OUTPUT_CSP_PI,
                        ParamIdentifier.OUTPUT_CSP_DENY,
                        ParamIdentifier.OUTPUT_CSP_IOBS,
                        ParamIdentifier.OUTPUT_CSP_WI,
                    };
                    // Extended bandwidth case: six output parameters on channel 0, six copies.
                    CopyParametersFromSourceToDestinationForMemoryTypesParametersAndChannels(aiDefaults, ai, standard, parameters, new int[1] { 0 });
                }
                else // On standard bandwidth instruments, offsets high shelf .5k while extended bandwidth instruments offset high shelf 1k
                {
                    parameters = new ParamIdentifier[]
                    {
                        ParamIdentifier.ENUM_SIGNAL_PROCESSORHP_SHELF,
                        ParamIdentifier.ENUM_SIGNAL_PROCESSORHP_FREQ,
                    };

                    // Standard bandwidth case: shelf and frequency on channels 0 and 1, 2 × 2 = 4
                    // copies.
                    CopyParametersFromSourceToDestinationForMemoryTypesParametersAndChannels(aiDefaults, ai, standard, parameters, new int[2] { 0, 1 });
                }

            }

            /// <summary>
            /// Both instruments are cast to EngineeringInstrument through HIAInstrument, so any
            /// other instrument type fails here with InvalidCastException. The loops read each
            /// value from the source and set it on the destination, memory type outermost and
            /// channel innermost; the number of copies is the product of the three array lengths,
            /// and any empty array means nothing is copied.
            /// </summary>
            private void CopyParametersFromSourceToDestinationForMemoryTypesParametersAndChannels(
                IAudiologyInstrument aiSource, IAudiologyInstrument aiDest, 
                MemoryTypeID[] memoryTypes, ParamIdentifier [] channelParams, int [] channels)
            {
                EngineeringInstrument aiDestEng = (EngineeringInstrument)(HIAInstrument)aiDest;
                EngineeringInstrument aiSourceEng = (EngineeringInstrument)(HIAInstrument)aiSource;


                foreach (MemoryTypeID memID in memoryTypes)
                {
                    foreach (ParamIdentifier item in channelParams)
                    {
                        foreach (int channel in channels)
                        {
                            double value = aiSourceEng.GetParamValue(memID, item, channel);
                            aiDestEng.SetParamValue(memID, item, channel, value);
                        }
                    }
                }
            }        
            #endregion
            /// <summary>
            /// Returns the hardware discovered AppId of the specified hearing instrument.
            /// </summary>        
            private int? GetAppIdFromWirelessDiscoveryInfo()
            {
                // Returns the discovered AppId only when discovery info exists for this side and
                // its AppId is above zero; example: an AppId of 0 gives null, and null is what the
                // service receives.
                WirelessAidDiscoveryInfo wirelessInfo = _commAgent.WirelessAidDiscoveryInfos.GetValue(Side);
                if ((wirelessInfo != null) && (wirelessInfo.AppId > 0))
                    return wirelessInfo.AppId;
                else
                    return null;
            }
            /// <summary>
            /// Runs after the body. A non-null result replaces the side's identity, instrument and
            /// firmware config with the post-upgrade values; a null result clears that side's
            /// instrument state instead of keeping the values from before the upgrade.
            /// </summary>
            public override void PostProcessOnMainThread()
            {
                if (_postFirmwareUpgradeAidInfo != null)
                {
                    _commAgent._instruments[Side].AudiologyIdentity = _postFirmwareUpgradeAidInfo.AudiologyIdentity;
                    _commAgent._instruments[Side].AudiologyInstrument = _postFirmwareUpgradeAidInfo.AudiologyInstrument;
                    _commAgent._instruments[Side].FirmwareConfig = _postFirmwareUpgradeAidInfo.FirmwareConfig;

                }
                else
                {
                    _commAgent.ClearCurrentInstrumentState(Side);
                }
            }
        }

        #endregion
        #region TaskSelfDiagnosticsBaseline

        /// <summary>
        /// This Task allows the instigator to take a self diagnostics baseline of an Instrument
        /// </summary>
        [Obfuscation(Exclude = true)]
        internal partial class TaskSelfDiagnosticsBaseline : CommunicationAgent.Task
        {
            IInstrumentReadTransaction m_readTransaction;

            /// <summary>
            /// Starts unsignaled and is only set by SelfDiagnosticsBaselineCancel once the baseline
            /// has started; as a manual reset event it stays signaled after that.
            /// </summary>
            readonly System.Threading.ManualResetEvent m_SelfDiagnosticsBaselineCancelEvent = new System.Threading.ManualResetEvent(false);
            /// <summary>
            /// Together with m_SelfDiagnosticsBaselineCancelled, this decides how a cancel is
            /// recorded; both are read and written under lock(this).
            /// </summary>
            bool m_SelfDiagnosticsBaselineStarted;
            bool m_SelfDiagnosticsBaselineCancelled;

            public TaskSelfDiagnosticsBaseline(AsyncCallback userCallback, object stateObject, CommunicationAgent commAgent, Side side)
                : base(userCallback, stateObject, commAgent, side)
            {
            }

            public override bool IsWriteTask { get { return false; } }
            public override bool AbortOnWriteFailure { get { return false; } }                    // Task will do its best to complete.

            /// <summary>
            /// Once the baseline has started, a cancel signals the event; before that it only sets
            /// the cancelled flag. The lock keeps the started check and the chosen action together.
            /// </summary>
            public void SelfDiagnosticsBaselineCancel()
            {
                lock (this)
                {
                    if (m_SelfDiagnosticsBaselineStarted)
                    {
                        m_SelfDiagnosticsBaselineCancelEvent.Set();
                    }
                    else
                    {
                        m_SelfDiagnosticsBaselineCancelled = true;
                    }
                }
            }
        }

        #endregion
    }
}
