/*
 * Copies the fitting from a source instrument onto the instrument on this task's side, then writes
 * the result to the device's volatile and non-volatile memory. Execution runs on the comm thread:
 * it reads the user action from the state object, optionally runs the firmware support's
 * restore-factory-settings steps, reads extra content into the model, clears learned and
 * diagnostic data, and calls HIASwapFit.SwapDevice. After the swap it restores saved adjustment
 * positions and updates fitting MDA flags. Each step ORs content types into one flag set, and that
 * set decides what the final single write transaction sends. The steps up to the speech indicator
 * download run under a per-instance lock; the fitting MDA updates and the write run outside it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;

namespace Zenrovio.Dormerex.Audiology.Communications.Tasks
{
    /// <summary>
    /// For Swap Fit functionality.
    /// </summary>
    [Obfuscation(Exclude = true)]
    internal class TaskSwapFit : CommunicationAgent.Task
    {
        /// <summary>
        /// Per-instance lock, so it only serializes concurrent ExecuteBodyOnCommThread calls on
        /// this same task object, not across tasks.
        /// </summary>
        readonly object thisLock = new object();
        private readonly Matrix _newMatrix;
        /// <summary>
        /// Instrument whose settings and device data are copied; when it is null, execution returns
        /// before any read or write.
        /// </summary>
        private IAudiologyInstrument _aiSource;
        private readonly ModelingVent _vent;
        private readonly int _apiId;
        private readonly EarpieceType _earpiece;
        private readonly EarbudType _earbud;
        private readonly Connector _connector;
        private readonly RICReceiverTypeEnum _ricReceiverType;
        private readonly IProgressObserver _progressObserver;
        /// <summary>
        /// Passed by ref through the firmware support restore steps, which update it; its flags,
        /// process type and saved positions then drive which content is read, cleared, restored and
        /// written.
        /// </summary>
        private RestoreFactorySettingsStateObject _restoreFactorySettingsState;
        /// <summary>
        /// Handed to RestoreRemoteControlAddressFromCurrentView only when both source and
        /// destination support wireless configuration.
        /// </summary>
        private double _remoteControlAddress = 0;
        private readonly string _tubeSize;
        /// <summary>
        /// Read only for the ReceiverGainChangeRetainSettings action on AutoFit devices: when
        /// false, AutoFitHasRun is cleared.
        /// </summary>
        private bool _inlineReceiverChange;
        private readonly bool _attemptInlineReceiverChange;
        private readonly bool _ignoreCurrentMatrixAndForceReceiverChange;

        /// <summary>
        /// Constructr.
        /// </summary>
        public TaskSwapFit(AsyncCallback userCallback,
                            object stateObject,
                            IAudiologyInstrument aiSource,
                            CommunicationAgent commAgent,
                            Side side,
                            Matrix newMatrix,
                            ModelingVent vent,
                            int apiId,
                            EarpieceType earpiece,
                            EarbudType earbud,
                            Connector connector,
                            string tubeSize,
                            RICReceiverTypeEnum ricReceiverType,
                            IProgressObserver progressObserver,
                            bool attemptInlineReceiverChange,
                            bool ignoreCurrentMatrixAndForceReceiverChange)
            : base(userCallback, stateObject, commAgent, InstrumentOperationInitiator.Consumer, side, InstrumentOperation.WriteToVolatileAndNonVolatile)
        {
            _newMatrix = newMatrix;
            _aiSource = aiSource;
            _vent = vent;
            _apiId = apiId;
            _earpiece = earpiece;
            _earbud = earbud;
            _connector = connector;
            _ricReceiverType = ricReceiverType;
            _progressObserver = progressObserver;
            // A null tube size becomes an empty string, so SwapDevice never receives null for it.
            _tubeSize = (tubeSize ?? "");
            _attemptInlineReceiverChange = attemptInlineReceiverChange;
            _ignoreCurrentMatrixAndForceReceiverChange = ignoreCurrentMatrixAndForceReceiverChange;
        }

        #region CommunicationAgent.Task method overrides

        /// <summary>
        /// Return false as not to abort write tasks downstream
        /// </summary>
        public override bool AbortOnWriteFailure
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Return true since this is a write task.
        /// </summary>
        public override bool IsWriteTask
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Method to execute the main body. This method is executed on a non-ui thread.
        /// </summary>
        public override void ExecuteBodyOnCommThread()
        {
            // Progress values passed as the first argument rise from 10 here to 100 at the end of
            // a full run.
            _progressObserver.UpdateProgress(10, 0);

            Instrument wiInstrument = null;
            IAudiologyInstrument audiologyInstrument = null;
            IAudiologyInstrumentHandle audiologyInstrumentHandle = null;
            // Fetched once before the lock and reused for the extra read, data log clearing,
            // speech indicator download and the final write.
            IProgrammingService programmingService = this.CommunicationAgent.GetInitializedProgrammingService();

            // Base content that every completed swap writes; later steps OR more flags into this
            // set.
            InstrumentContentTypes instrumentContentTypes = InstrumentContentTypes.FittingParameters | InstrumentContentTypes.AllMdas;

            // Parsed before the lock so that an unrecognized state object throws before any
            // instrument is touched.
            SwapFitUserAction swapFitUserAction = DiscernSwapFitUserAction(_stateObject);

            if (swapFitUserAction == SwapFitUserAction.UnknownUserAction)
            {
                throw new AudiologyException("User Action cannot be Unknown");
            }

            lock(thisLock)
            {
                // The destination is looked up by this task's Side in the agent's instrument
                // table.
                wiInstrument = this.CommunicationAgent._instruments[this.Side];
                audiologyInstrument = wiInstrument.AudiologyInstrument;
                audiologyInstrumentHandle = wiInstrument.HiaAudiologyInstrumentHandle;
                // Returning here skips the write and the final progress update.
                if (audiologyInstrument == null || _aiSource == null)
                {
                    return; // Nothing to do. There is no destination
                }
                
                // A widening CROS device can only swap with another widening CROS device;
                // otherwise progress jumps to 100 and nothing is changed or written.
                if(!AreSourceAndDestinationWiCrosSwapFitCompatible(_aiSource, audiologyInstrument))
                {
                    _progressObserver.UpdateProgress(100, 4);
                    return;
                }

                // Content to read from the device before the swap; while it stays None, no read
                // transaction is made.
                InstrumentContentTypes additionalReadContent = InstrumentContentTypes.None;
                // On a matrix change the five firmware support steps run in this order: read,
                // restore in the model, write, post-restore, write post-restore. The state passes
                // by ref, so each step sees what the earlier ones set.
                if (_restoreFactorySettingsState.bMatrixChange)
                {
                    _progressObserver.UpdateProgress(15, 0);
                    wiInstrument.FirmwareDefinitionSupport.RestoreFactorySettingsReadInExecute(CommunicationAgent, Side, ref _restoreFactorySettingsState, wiInstrument);
                    wiInstrument.FirmwareDefinitionSupport.RestoreFactorySettingsExecute(audiologyInstrument, ref _restoreFactorySettingsState);
                    _progressObserver.UpdateProgress(20, 1);
                    wiInstrument.FirmwareDefinitionSupport.WriteRestoreFactorySettingsExecute(CommunicationAgent, Side, _restoreFactorySettingsState, wiInstrument);
                    _progressObserver.UpdateProgress(25, 1);
                    wiInstrument.FirmwareDefinitionSupport.RestoreFactorySettingsPost(audiologyInstrument, ref _restoreFactorySettingsState);
                    wiInstrument.FirmwareDefinitionSupport.WriteRestoreFactorySettingsPost(CommunicationAgent, Side, _restoreFactorySettingsState.defaultVoiceLanguagePosition, wiInstrument, true);
                    _progressObserver.UpdateProgress(30, 2);
                }

                // The public peer, linked remote and multicast address contents are added only
                // when the firmware definition supports the public peer address feature.
                if (audiologyInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.InstrumentWirelessConfiguration))
                {
                    _progressObserver.UpdateProgress(35, 3);
                    if(CommunicationAgent.AidSupportsFWDefinitionFeature(Side, FirmwareDefinitionSupportedFeatures.WirelessE2EPeerAddressPublic))
                    {
                        additionalReadContent = InstrumentContentTypes.Wireless_Configuration | InstrumentContentTypes.WirelessE2EPeerAddrPublic | InstrumentContentTypes.WirelessLinkedRemoteAddrPublic | InstrumentContentTypes.WirelessRxMulticastAddrPublic;
                    }
                    else
                    {
                        // Plain assignment is used because this is the first content added to
                        // additionalReadContent.
                        additionalReadContent = InstrumentContentTypes.Wireless_Configuration;
                    }
                }
                if (audiologyInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.RealEarMeasurement))
                {
                    additionalReadContent |= InstrumentContentTypes.RealEarMeasurementData;
                }

                // Uses the same condition as the clearing block below, so self-diagnosis data is
                // read in exactly the cases where ClearSelfCheck runs.
                if (_restoreFactorySettingsState.bAcousticOptionChange || _restoreFactorySettingsState.bMatrixChange)
                {
                    additionalReadContent |= InstrumentContentTypes.SelfDiagnosisData;
                }

                // Only the ReceiverGainChangeRetainSettings action turns this off, and here it
                // only gates the data log clearing.
                bool bFirmwareUploadPerform;
                bFirmwareUploadPerform = true;
                if (swapFitUserAction == SwapFitUserAction.ReceiverGainChangeRetainSettings)
                {
                    bFirmwareUploadPerform = false;
                }

                if (additionalReadContent != InstrumentContentTypes.None)
                {
                    // Only the extra content is requested; the fitting parameters and MDAs already
                    // in the model are not read again.
                    ReadTransactionInstructions readTransactionInstructions = new ReadTransactionInstructions(this.Side, this.CommunicationAgent.ProgrammerHandle, additionalReadContent, true);
                    IInstrumentReadTransaction readTransaction = programmingService.ReadAndCreateTransaction(audiologyInstrumentHandle, readTransactionInstructions);
                    _progressObserver.UpdateProgress(40, 3);

                    // After the read is applied to the model, the same content types join the
                    // write set, so the data read here is written back at the end.
                    wiInstrument.FirmwareDefinitionSupport.ApplyReadTransaction(audiologyInstrumentHandle, audiologyInstrument, readTransaction, false);

                    instrumentContentTypes |= additionalReadContent;
                }

                // Both real-ear model flags are turned off on every swap of a device that supports
                // real-ear measurement, whatever the user action.
                if (audiologyInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.RealEarMeasurement))
                {
                    audiologyInstrument.Model.UseAdvancedRealEarModelError = false;
                    audiologyInstrument.Model.UseMeasuredRECD = false;
                }

                if (_restoreFactorySettingsState.bAcousticOptionChange || _restoreFactorySettingsState.bMatrixChange)
                {
                    // ClearFBC returns the content types it changed, and these are added to the
                    // write set.
                    instrumentContentTypes |= wiInstrument.FirmwareDefinitionSupport.ClearFBC(audiologyInstrument);
                    if (audiologyInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.RealEarMeasurement))
                    {
                        audiologyInstrument.Model.ClearAdvancedRealEarData();
                    }
                    wiInstrument.FirmwareDefinitionSupport.ClearSelfCheck(audiologyInstrument);
                }

                // The data log is cleared on the device for every action except
                // ReceiverGainChangeRetainSettings.
                if (bFirmwareUploadPerform && audiologyInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.DataLogging))
                {
                    programmingService.ClearDataLog(Side, audiologyInstrumentHandle, wiInstrument.AudiologyInstrument);
                }

                // ClearSelfLearning needs the concrete HIAInstrument type; any other
                // implementation makes the cast throw InvalidCastException.
                _progressObserver.UpdateProgress(45, 3);
                ((HIAInstrument)audiologyInstrument).ClearSelfLearning();

                // -1 marks that no VoiceLanguage adjustment existed before the swap; the check
                // near the end compares against this value.
                int languagePosition = -1;
                if(audiologyInstrument.Adjustments["VoiceLanguage"] != null)
                {
                    languagePosition = audiologyInstrument.Adjustments["VoiceLanguage"].Position;
                }

                // The opposite side's instrument: Right when this one is Left, and Left in every
                // other case.
                IAudiologyInstrument otherInstrument = (audiologyInstrument.Side == Side.Left ? this.CommunicationAgent._instruments[Side.Right].AudiologyInstrument : this.CommunicationAgent._instruments[Side.Left].AudiologyInstrument);
                // hasOtherInstrument is passed to SwapDevice; isOtherInstrumentProviderCreated
                // records whether this method registered the provider.
                bool hasOtherInstrument = false;
                bool isOtherInstrumentProviderCreated = false;
                // A provider is registered only if none is present, so an existing registration is
                // left alone and not removed in the finally block.
                if (otherInstrument != null)
                {
                    if (audiologyInstrument.ExternalServices.GetService<IOtherInstrumentProvider>() == null)
                    {
                        CommunicationAgent.OtherInstrument otherInstrumentObject = new CommunicationAgent.OtherInstrument(audiologyInstrument, otherInstrument);
                        audiologyInstrument.ExternalServices.RegisterService<IOtherInstrumentProvider>(otherInstrumentObject);
                        isOtherInstrumentProviderCreated = true;

                    }
                    hasOtherInstrument = true;
                }

                // The finally block unregisters the temporary provider even when SwapDevice or the
                // restore steps throw.
                try
                {
                    // SwapDevice receives true here only when the restore state's process type is
                    // ReceiverGainChange. SwapDevice gets the progress callback, the acoustic
                    // choices passed to the constructor, the user action and whether an opposite
                    // instrument exists.
                    bool retainRigSettingForShallowLimit = (_restoreFactorySettingsState.processType == RestoreFactorySettingsProcessType.ReceiverGainChange);

                    if (swapFitUserAction == SwapFitUserAction.ReceiverGainChangeRetainSettings)
                    {
                        audiologyInstrument.CrosBiCrosDeviceType = _aiSource.CrosBiCrosDeviceType;  //Given this scenario, the source instrument is the actual device data we want to use.
                    }

                    (new HIASwapFit()).SwapDevice(_aiSource, audiologyInstrument, _connector, _vent, _apiId,
                                                    _earpiece, _earbud, _tubeSize, _ricReceiverType,
                                                    _progressObserver.UpdateProgress,
                                                    3,
                                                    retainRigSettingForShallowLimit,
                                                    swapFitUserAction,
                                                    hasOtherInstrument);

                    // Put back question/notification voice indicators that user has called out
                    if (_restoreFactorySettingsState.processType == RestoreFactorySettingsProcessType.Normal)
                    {
                        // After a Normal restore, the quiet gain reduction positions saved per
                        // memory index are put back, limited to memories that have a saved entry.
                        IFittingMdaV1 aiFittingMdaV1 = (IFittingMdaV1)audiologyInstrument.FittingMDA;
                        foreach (IMemory mem in (from m in audiologyInstrument.GetAllMemories()
                                                 where _restoreFactorySettingsState.QuietGainReductionPositions.ContainsKey(m.MemoryIndex)
                                                 select m))
                        {
                            IAdjustment adj = mem.Adjustments["QuietGainReduction"];
                            // A memory is skipped when it lacks the adjustment, when its saved
                            // value is -1, or when its environment is Super.
                            if (adj != null && _restoreFactorySettingsState.QuietGainReductionPositions[mem.MemoryIndex] != -1 && aiFittingMdaV1.GetMemoryEnvironment(mem.MemoryIndex) != MemoryEnvironment.Super)
                            {
                                adj.Position = _restoreFactorySettingsState.QuietGainReductionPositions[mem.MemoryIndex];
                            }
                        }
                        // Saved indicator positions are put back by adjustment name; -1 values and
                        // names the instrument lacks are skipped.
                        foreach (KeyValuePair<string, int> indicatorPosition in _restoreFactorySettingsState.IndicatorPositions)
                        {
                            if (audiologyInstrument.Adjustments[indicatorPosition.Key] != null && indicatorPosition.Value != -1)
                            {
                                audiologyInstrument.Adjustments[indicatorPosition.Key].Position = indicatorPosition.Value;
                            }
                        }
                    }

                    // The remote control address is restored only when both source and destination
                    // support wireless configuration.
                    if (audiologyInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.InstrumentWirelessConfiguration)
                        && _aiSource.Definition.SupportsAudiologyFeature(AudiologyFeature.InstrumentWirelessConfiguration))
                    {
                        ((HIAInstrument)audiologyInstrument).RestoreRemoteControlAddressFromCurrentView(_remoteControlAddress);
                    }
                }
                finally
                {
                    // Unregisters only the provider this method registered above.
                    if (isOtherInstrumentProviderCreated)
                    {
                        audiologyInstrument.ExternalServices.UnregisterService<IOtherInstrumentProvider>();
                    }
                }

                // The voice notification directory is written on every swap that reaches this
                // point.
                instrumentContentTypes |= InstrumentContentTypes.VoiceNotificationDirectory;
                if (audiologyInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.ReadingTheComplexionOfSpeech))
                {
                    instrumentContentTypes |= InstrumentContentTypes.IndicatorBlocks;
                    instrumentContentTypes |= InstrumentContentTypes.ToneSpecifications;
                    instrumentContentTypes |= InstrumentContentTypes.VoiceNotificationWaveData;
                }

                // Speech indicators download only when the language position changed and the new
                // one is nonzero. For example, 2 changing to 3 downloads, 2 changing to 0 does
                // not, and with no adjustment before the swap (-1) any nonzero position downloads.
                if (audiologyInstrument.Adjustments["VoiceLanguage"] != null)
                {
                    if (languagePosition != audiologyInstrument.Adjustments["VoiceLanguage"].Position
                        && audiologyInstrument.Adjustments["VoiceLanguage"].Position != 0)
                    {
                        programmingService.DownloadSpeechIndicators(Side, audiologyInstrumentHandle, audiologyInstrument, Convert.ToInt32(audiologyInstrument.Adjustments["VoiceLanguage"].Value), false);
                        instrumentContentTypes |= InstrumentContentTypes.VoiceNotificationWaveData | InstrumentContentTypes.VoiceNotificationSet | InstrumentContentTypes.VoiceNotificationWaveData;
                    }
                }
            }

            // From here on the fitting MDA is updated without holding the lock.
            IFittingMda aiFittingMda = audiologyInstrument.FittingMDA;
            if (audiologyInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.AutoFit))
            {
                // ReceiverGainChangeRetainSettings clears AutoFitHasRun unless
                // _inlineReceiverChange is set; every other action marks auto-fit as already run.
                if (swapFitUserAction == SwapFitUserAction.ReceiverGainChangeRetainSettings)
                {
                    if (!_inlineReceiverChange)
                    {
                        ((IFittingMdaV1)aiFittingMda).AutoFitHasRun = false;
                    }
                }
                else
                {
                    ((IFittingMdaV1)aiFittingMda).AutoFitHasRun = true;
                }
            }

            if (audiologyInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.ExperienceManager))
            {
                // The dialog flag is false except for ReceiverGainChangeRetainSettings, which
                // copies it from the source. FitTime is stamped with local time.
                bool dummyExperienceManagerDialogCheck = false;
                if (swapFitUserAction == SwapFitUserAction.ReceiverGainChangeRetainSettings)
                {
                    dummyExperienceManagerDialogCheck = ((IFittingMdaV6)_aiSource.FittingMDA).ShouldShowExperienceManagerDialog;
                }

                ((IFittingMdaV1)aiFittingMda).FitTime = DateTime.Now;
                ((IFittingMdaV6)aiFittingMda).ShouldShowExperienceManagerDialog = dummyExperienceManagerDialogCheck;
            }

            // RIC products mark the receiver change prompt as done and the change as finished; a
            // widening CROS device only marks the change as finished.
            if (audiologyInstrument.Definition.AudiologyInstrumentConfig.ProductType == ProductType.Ric)
            {
                ((IFittingMdaV1)aiFittingMda).ReceiverChangePromptOccurred = true;
                ((IFittingMdaV1)aiFittingMda).ReceiverChangeInProgress = false;
            }
            else if (audiologyInstrument.CrosBiCrosDeviceType == CrosBiCrosDeviceType.WideningCros)
            {
                ((IFittingMdaV1)aiFittingMda).ReceiverChangeInProgress = false;
            }

            // The touch and volume control prompt is marked as done for every action except
            // ReceiverGainChangeRetainSettings.
            if (swapFitUserAction != SwapFitUserAction.ReceiverGainChangeRetainSettings
                && audiologyInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.TouchMemoryAndVolumeControlConfiguration))
            {
                ((IFittingMdaV1)aiFittingMda).TouchMemoryAndVolumeControlConfigurationPromptOccurred = true;
            }

            // First target match is copied from the source when both sides support it; when only
            // the destination does, the value saved in the restore state is used.
            if (aiFittingMda is IFittingMdaV2)
            {
                if (_aiSource.Definition.SupportsAudiologyFeature(AudiologyFeature.FirstTargetMatch) && audiologyInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.FirstTargetMatch))
                {
                    ((IFittingMdaV2)aiFittingMda).FirstTargetMatchAppliedToMem6 = (_aiSource.FittingMDA as IFittingMdaV2).FirstTargetMatchAppliedToMem6;
                }
                else if (audiologyInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.FirstTargetMatch))
                {
                    ((IFittingMdaV2)aiFittingMda).FirstTargetMatchAppliedToMem6 = _restoreFactorySettingsState.FirstTargetMatchAppliedToMem6;
                }
            }

            // Only ReceiverGainChangeRetainSettings puts back the rechargeable battery flag kept
            // in the restore state.
            if (swapFitUserAction == SwapFitUserAction.ReceiverGainChangeRetainSettings)
            {
                audiologyInstrument.RechargeableBatteryHasBeenUsed = _restoreFactorySettingsState.rechargeableBatteryHasBeenUsed;
            }

            // Both wireless information contents join the write set when the device supports
            // wireless switching.
            if (audiologyInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.WirelessSwitchingDevice))
            {
                instrumentContentTypes |= InstrumentContentTypes.WirelessInformation1;
                instrumentContentTypes |= InstrumentContentTypes.WirelessInformation2;
            }

            ((IFittingMdaV1)audiologyInstrument.FittingMDA).AllowedToBeReadByAnyZenrovioInspire = _restoreFactorySettingsState.AllowedToBeReadByAnyZenrovioInspire;
            ((IFittingMdaV1)audiologyInstrument.FittingMDA).CheckForFittingFormulaConflict = false;

            // The fitting MDA is always written because the steps above change it.
            instrumentContentTypes |= InstrumentContentTypes.FittingMda;

            // The start level is copied only when both devices support this feature, but the log
            // content is written whenever the destination supports it.
            if (audiologyInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.SummitAAR))
            {
                if (_aiSource.Definition.SupportsAudiologyFeature(AudiologyFeature.SummitAAR))
                {
                    (audiologyInstrument.FittingMDA as IFittingMdaV2).AutoAcclimatizationStartLevel = (_aiSource.FittingMDA as IFittingMdaV2).AutoAcclimatizationStartLevel;
                }

                instrumentContentTypes |= InstrumentContentTypes.AutoAcclimatizationLog;
            }

            // The write transaction is captured from the model after all changes, covering every
            // accumulated content type, and is written to volatile and non-volatile memory.
            _progressObserver.UpdateProgress(95, 3);
            WriteTransactionInstructions writeTransactionInstructions = new WriteTransactionInstructions(this.Side, instrumentContentTypes, InstrumentWriteOptions.VolatileAndNonVolatile);
            IInstrumentWriteTransaction writeTransaction = wiInstrument.FirmwareDefinitionSupport.CaptureInstrumentWriteTransaction(audiologyInstrumentHandle, writeTransactionInstructions);

            programmingService.WriteTransaction(audiologyInstrumentHandle, writeTransaction);

            // Reached only after the write returns without throwing.
            _progressObserver.UpdateProgress(100, 4);
        }

        /// <summary>
        /// Main thread cleanup.  The method should be overridden if there is anything needs to be cleanup on the main thread.
        /// </summary>
        public override void PostProcessOnMainThread()
        {
            // nothing to do
        }

        /// <summary>
        /// Turns the state object into a user action by substring match. Null, empty and non-string
        /// values give UnknownUserAction. ReceiverGainChangeRetainSettings is tested first, so a
        /// string containing both names, such as "SwapFit:ReceiverGainChangeRetainSettings", gives
        /// that action, while "SwapFit" alone gives SwapFit.
        /// </summary>
        private SwapFitUserAction DiscernSwapFitUserAction(object stateObject)
        {
            SwapFitUserAction swapFitUserAction = SwapFitUserAction.UnknownUserAction;

            if (stateObject is string)
            {
                string content = (string)stateObject;

                if (!string.IsNullOrEmpty(content))
                {
                    if (content.Contains("ReceiverGainChangeRetainSettings"))
                    {
                        swapFitUserAction = SwapFitUserAction.ReceiverGainChangeRetainSettings;
                    }
                    else if (content.Contains("SwapFit"))
                    {
                        swapFitUserAction = SwapFitUserAction.SwapFit;
                    }
                }
            }

            return swapFitUserAction;
        }

        /// <summary>
        /// Compares _aiSource's CrosBiCrosDeviceType with aiDestination's. Returns true when both
        /// are WideningCros or neither is, and false when exactly one is.
        /// </summary>
        private bool AreSourceAndDestinationWiCrosSwapFitCompatible(IAudiologyInstrument aiSource, IAudiologyInstrument aiDestination)
        {
            if ((_aiSource.CrosBiCrosDeviceType == CrosBiCrosDeviceType.WideningCros && aiDestination.CrosBiCrosDeviceType != CrosBiCrosDeviceType.WideningCros)
                || (_aiSource.CrosBiCrosDeviceType != CrosBiCrosDeviceType.WideningCros && aiDestination.CrosBiCrosDeviceType == CrosBiCrosDeviceType.WideningCros))
            {
                return false;
            }
            return true;
        }

        #endregion
    }
}
