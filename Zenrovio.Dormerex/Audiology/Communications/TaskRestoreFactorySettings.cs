/*
 * Runs a factory-settings restore on one side of an instrument and writes the result back to it.
 * The constructor picks one of two modes: setting to ship settings, or a receiver gain change that
 * also carries a new receiver matrix and vent, earpiece and earbud choices.
 * ExecuteBodyOnCommThread takes one of two paths. For aids, it resets the in-memory model through
 * IFactorySettings, puts back a few values it captured first, and writes a wide set of content
 * types in one transaction. For other supported products, it calls the FirmwareDefinitionSupport
 * restore steps in order, and those steps share _restoreFactorySettingsState by ref. Both paths
 * then adjust common fitting flags and end with a second write of contentTypesToWriteInProduction.
 * PostProcessOnMainThread runs afterwards and unmutes the side, except for a receiver gain change
 * on an instrument where IsRoxo is true.
 */
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Engineering.Firmware.Data;
using System;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace Zenrovio.Dormerex.Audiology.Communications
{
    /// <summary>
    /// A communication-agent task built on the WriteToVolatileAndNonVolatile operation, started by
    /// the consumer, for a single side.
    /// </summary>
    [Obfuscation(Exclude = true)]
    class TaskRestoreFactorySettings : CommunicationAgent.Task
    {
        
        /// <summary>
        /// Filled partly by the constructor (matrices, process type, matrix-change flag) and partly
        /// by the non-aid FirmwareDefinitionSupport restore calls, which take it by ref. Fields
        /// such as rechargeableBatteryHasBeenUsed and balanceControlTable are read on both paths,
        /// but only the non-aid path runs the calls that fill them.
        /// </summary>
        private RestoreFactorySettingsStateObject _restoreFactorySettingsState;
        

        /// <summary>
        /// Read only by ReceiverGainChangeSetAcousticOption to narrow the acoustic options; the
        /// ship-settings constructor passes 0 for all three.
        /// </summary>
        private readonly ModelingVent _vent;
        private readonly EarpieceType _earpiece;
        private readonly EarbudType _earbud;

        /// <summary>
        /// Both public constructors chain here. bMatrixChange is true only when newMatrix is
        /// non-null, so the ship-settings overload always leaves it false.
        /// </summary>
        private TaskRestoreFactorySettings(AsyncCallback userCallback, object stateObject, CommunicationAgent commAgent,
            Side side, RestoreFactorySettingsProcessType processType,
            RICReceiverMatrix newMatrix, RICReceiverMatrix sessionMatrix, ModelingVent vent, EarpieceType earpiece, EarbudType earbud)
            : base(userCallback, stateObject, commAgent, InstrumentOperationInitiator.Consumer,
                   side, InstrumentOperation.WriteToVolatileAndNonVolatile)
        {
            _restoreFactorySettingsState.bMatrixChange = null != newMatrix;

            _restoreFactorySettingsState.newMatrix = newMatrix;
            _restoreFactorySettingsState.sessionMatrix = sessionMatrix;

            _restoreFactorySettingsState.processType = processType;

            _vent = vent;
            _earpiece = earpiece;
            _earbud = earbud;
        }

        /// <summary>
        /// Receiver gain change: carries the new and session matrices, which are later compared to
        /// set AutoFitHasRun, plus the acoustic choices.
        /// </summary>
        public TaskRestoreFactorySettings(AsyncCallback userCallback, object stateObject, CommunicationAgent commAgent,
            Side side, RICReceiverMatrix newRICReceiverMatrix, RICReceiverMatrix sessionMatrix, ModelingVent vent, EarpieceType earpiece, EarbudType earbud)
            : this(userCallback, stateObject, commAgent, side, RestoreFactorySettingsProcessType.ReceiverGainChange, newRICReceiverMatrix, sessionMatrix, vent, earpiece, earbud)
        { }

        /// <summary>
        /// Ship settings: no matrices, and zero for vent, earpiece and earbud.
        /// </summary>
        public TaskRestoreFactorySettings(AsyncCallback userCallback, object stateObject, CommunicationAgent commAgent,
            Side side)
            : this(userCallback, stateObject, commAgent, side, RestoreFactorySettingsProcessType.SetToShipSettings, null, null, 0, 0, 0)
        { }


        public override bool IsWriteTask { get { return false; } }
        public override bool AbortOnWriteFailure { get { return false; } }


        /// <summary>
        /// Narrows the model's acoustic options step by step: vent, then earpiece, then earbud,
        /// then receiver type. Each filter runs only if at least one remaining option matches, so a
        /// value with no match is ignored instead of emptying the list. Example: options A (vent 1,
        /// earpiece X) and B (vent 2, earpiece Y), with _vent 2 and _earpiece X. The vent filter
        /// keeps only B; no remaining option has earpiece X, so that filter is skipped and B is
        /// chosen.
        /// </summary>
        private void ReceiverGainChangeSetAcousticOption(IAudiologyInstrument aiTemp, IFittingMdaV1 aiFittingMdaV1, IFittingMdaV1 aiTempFittingMdaV1)
        {
            var activeOptions = aiTemp.Model.AvailableAcousticOptionsWithVent.ToList();
            var isV6 = aiTempFittingMdaV1 is IFittingMdaV6;

            if (activeOptions.Any(o => o.Vent == _vent)) activeOptions.RemoveAll(o => o.Vent != _vent);
            if (activeOptions.Any(o => o.EarpieceType == _earpiece)) activeOptions.RemoveAll(o => o.EarpieceType != _earpiece);
            if (activeOptions.Any(o => o.EarbudType == _earbud)) activeOptions.RemoveAll(o => o.EarbudType != _earbud);

            //previously, recharge would reset matrix type to FS. be explicitly aware of matrix here
            var newRicReceiverMatrix = _restoreFactorySettingsState.newMatrix as RICReceiverMatrix;
            // The receiver-type filter applies only when a new matrix was given and some remaining
            // option has its receiver type.
            if (newRicReceiverMatrix != null && activeOptions.Any(o => o.RICReceiverTypeEnum == newRicReceiverMatrix.RICRcvrType))
            {
                activeOptions.RemoveAll(o => o.RICReceiverTypeEnum != newRicReceiverMatrix.RICRcvrType);
            }

            // The first surviving option wins. The list can be empty here only if the model
            // offered no options at all, because every filter above keeps at least one.
            var targetOption = activeOptions.FirstOrDefault();

            // With no option, the plumbing item, vent and (for V6) earpiece and earbud are copied
            // from the fitting of aiTemp instead.
            if (targetOption == null)
            {
                aiFittingMdaV1.AcousticPlumbingItemId = aiTempFittingMdaV1.AcousticPlumbingItemId;
                aiFittingMdaV1.VentID = aiTempFittingMdaV1.VentID;
                // Earpiece and earbud are written only when both fittings are V6: isV6 checks the
                // source and the as-cast checks the target.
                if (isV6)
                {
                    var fitting = aiFittingMdaV1 as IFittingMdaV6;
                    if (fitting != null)
                    {
                        fitting.EarpieceType = ((IFittingMdaV6)aiTempFittingMdaV1).EarpieceType;
                        fitting.EarbudType = ((IFittingMdaV6)aiTempFittingMdaV1).EarbudType;
                    }
                }
            }
            else
            {
                // Stores the option's plumbing item MDA index and its vent enum value as an int.
                aiFittingMdaV1.AcousticPlumbingItemId = targetOption.AcousticPlumbingItem.MdaIndex;
                aiFittingMdaV1.VentID = (int)targetOption.Vent;
                if (isV6)
                {
                    var fitting = aiFittingMdaV1 as IFittingMdaV6;
                    if (fitting != null)
                    {
                        fitting.EarpieceType = targetOption.EarpieceType;
                        fitting.EarbudType = targetOption.EarbudType;
                    }
                }
            }
        }



        /// <summary>
        /// Remote controls always qualify; aids qualify only with the
        /// SupportsClearSettingsResetDevice feature; every other product type returns false.
        /// </summary>
        bool SupportsClearSettingsAndResetDevice(IAudiologyInstrument ai)
        {
            var def = ai.Definition;
            if (def.AudiologyInstrumentConfig.ProductType == ProductType.RemoteControl)
            {
                return true;
            }

            return def.AudiologyInstrumentConfig.ProductType == ProductType.Aid
                && def.SupportsAudiologyFeature(AudiologyFeature.SupportsClearSettingsResetDevice);
        }

        /// <summary>
        /// Progress is reported in steps from 25 up to 100. Each path calls its steps in a fixed
        /// order because later steps capture or write whatever the earlier ones left in the model.
        /// </summary>
        public override void ExecuteBodyOnCommThread()
        {
            CommunicationAgent.FireProgressEvent(new ProgressEventArgs(0, 25, Side));

            Instrument instrument = CommunicationAgent._instruments[Side];
            IAudiologyInstrument ai = instrument.AudiologyInstrument;

            // Unsupported products report 100 percent and return without any read or write.
            if (!SupportsClearSettingsAndResetDevice(ai))
            {
                //NOTE: we do not enable options here because required for proper operation to remain within fitting range
                //they need to be set to FS within instrument definition
                CommunicationAgent.FireProgressEvent(new ProgressEventArgs(2, 100, Side));
                return;
            }

            // A direct cast, so an instrument that is not an HIAInstrument throws here.
            var dormerex = (HIAInstrument)ai;

            // The final transaction always includes FittingMda; later branches OR more content
            // types into it.
            InstrumentContentTypes contentTypesToWriteInProduction = InstrumentContentTypes.FittingMda;

            IProgrammingService ips = CommunicationAgent.GetInitializedProgrammingService();

            bool isAid = ai.Definition.AudiologyInstrumentConfig.ProductType == ProductType.Aid;
            // The support check passed, so the product type is either Aid or RemoteControl here.
            IFactorySettings factorySettings = HIAFactorySettingsProvider.Create(isAid ? ProductType.Aid : ProductType.RemoteControl);
            
            if (isAid)
            {
                // Starts from all fitting data; bits are added or removed below before the
                // aid-path write.
                InstrumentContentTypes allContentTypesToPreserveWhenRestoringFactorySettings = InstrumentContentTypes.AllFittingData;

                bool preservingMandarinParameters = false;
                var fittingMdaV2 = ai.FittingMDA as IFittingMdaV2;

                // When MandarinParameters is set, private parameters are enabled and
                // SystemPrivateParameters are read from the instrument, applied to the model and
                // marked in BlocksRead. This happens before the restore, so these values are
                // present to be written back.
                if (fittingMdaV2 != null && fittingMdaV2.MandarinParameters)
                {
                    //We want to be able to read mandarin parameters if they exist, since they aren't normally visible, and restore back after setting to FS.
                    preservingMandarinParameters = true;

                    FirmwareDataBuilder.EnablePrivateParameters(dormerex.EngineeringInstrument.FirmwareData);
                    var instrumentReadInstructions = new ReadTransactionInstructions(Side, InstrumentContentTypes.SystemPrivateParameters, true);

                    IInstrumentReadTransaction instrumentReadTransaction =
                        ips.ReadAndCreateTransaction(instrument.HiaAudiologyInstrumentHandle, instrumentReadInstructions);
                    instrument.FirmwareDefinitionSupport.ApplyReadTransaction(instrument.HiaAudiologyInstrumentHandle, instrument.AudiologyInstrument, instrumentReadTransaction, false);
                    instrument.BlocksRead |= InstrumentContentTypes.SystemPrivateParameters;
                }

                // The patient name and vent ID are captured before RestoreFactorySettings and put
                // back after it, so the restore does not lose them.
                string patientName = fittingMdaV2 == null ? null : fittingMdaV2.PatientName;
                int ventId = ((IFittingMdaV1)ai.FittingMDA).VentID;
                // Resets the in-memory model only; nothing reaches the instrument until the
                // captured write transaction below.
                factorySettings.RestoreFactorySettings(ai);

                //cleanup after R.F.S. so things going back to the instrument are within valid ranges
                if (preservingMandarinParameters)
                {
                    // Clears the MandarinParameters flag, resets selected parameters to their
                    // defaults, and adds SystemPrivateParameters to the content to write.
                    ResetMandarinParametersForCustoms(ai);

                    allContentTypesToPreserveWhenRestoringFactorySettings = allContentTypesToPreserveWhenRestoringFactorySettings
                                                                            | InstrumentContentTypes.SystemPrivateParameters;
                }

                //We do this so write transaction does not reset userstart
                CommunicationAgent.FireProgressEvent(new ProgressEventArgs(0, 45, Side));
                // Must run before the write transaction is captured, so that the captured content
                // reflects it.
                instrument.FirmwareDefinitionSupport.EnableDataLogInEEPROM(1);

                if (patientName != null)
                {
                    fittingMdaV2.PatientName = patientName;
                }

                // VentID is one of the first contents read from instrument during V6.1 fitting session setup.
                // Due to the constructor calls throughout Audiology.Instrument we end up with a stale VentID.
                // For V6.1, we need to ensure there's not any stale values used to resend the instrument
                // configuration after the reset is complete.
                ((IFittingMdaV1)ai.FittingMDA).VentID = ventId;
                
                // UserCalibration2 RAM parameters are preserved when either the read or the write
                // feature is supported.
                if (ai.Definition.SupportsAudiologyFeature(AudiologyFeature.ReadUserCalibration2Parameters)
                    || ai.Definition.SupportsAudiologyFeature(AudiologyFeature.WriteUserCalibration2Parameters))
                {
                    allContentTypesToPreserveWhenRestoringFactorySettings |= InstrumentContentTypes.UserCalibration2ParametersRAM;
                }
                
                if (ai.Definition.SupportsAudiologyFeature(AudiologyFeature.RestoreDefaultWhenResetting))
                {
                    // SelfDiagnosisData is added only for products with the
                    // RestoreDefaultWhenResetting feature.
                    allContentTypesToPreserveWhenRestoringFactorySettings |= InstrumentContentTypes.SelfDiagnosisData;
                }

                // All data-log content is included unconditionally.
                allContentTypesToPreserveWhenRestoringFactorySettings |= InstrumentContentTypes.AllDataLog;

                // When the side lacks the public peer-address firmware feature, the three public
                // wireless address types are removed, even if AllFittingData included them.
                if (!CommunicationAgent.AidSupportsFWDefinitionFeature(Side, FirmwareDefinitionSupportedFeatures.WirelessE2EPeerAddressPublic))
                {
                    allContentTypesToPreserveWhenRestoringFactorySettings &=
                        ~(InstrumentContentTypes.WirelessE2EPeerAddrPublic |
                          InstrumentContentTypes.WirelessLinkedRemoteAddrPublic |
                          InstrumentContentTypes.WirelessRxMulticastAddrPublic);
                }

                // Gains are set after the preserved values are restored and before capture, so the
                // captured write includes them.
                factorySettings.SetGainsAfterRestoringFactorySettings(ai);

                IAudiologyInstrumentHandle audiologyInstrumentHandle = instrument.HiaAudiologyInstrumentHandle;
                // The transaction is captured only after all model edits; any later change to the
                // model is not part of this write.
                var writeInstructions = new WriteTransactionInstructions(Side, allContentTypesToPreserveWhenRestoringFactorySettings,InstrumentWriteOptions.VolatileAndNonVolatile);
                IInstrumentWriteTransaction writeTransaction = instrument.FirmwareDefinitionSupport
                    .CaptureInstrumentWriteTransaction(audiologyInstrumentHandle, writeInstructions);

                // The three 750 ms pauses (about 2.25 s in total) pace the progress display around
                // the write. On any exception, the instrument state is restored from the captured
                // transaction and the exception is rethrown, so the code after the if/else never
                // runs.
                try
                {
                    Thread.Sleep(750);
                    CommunicationAgent.FireProgressEvent(new ProgressEventArgs(1, 75, Side));

                    ips.WriteTransaction(audiologyInstrumentHandle, writeTransaction);

                    Thread.Sleep(750);
                    CommunicationAgent.FireProgressEvent(new ProgressEventArgs(2, 100, Side));
                    Thread.Sleep(750);   // allow user to see 100%
                }
                catch (Exception)
                {
                    instrument.FirmwareDefinitionSupport.RestoreInstrumentStateGivenFailedTransaction(audiologyInstrumentHandle, writeTransaction);
                    throw;
                }
            }
            else
            {
                // Non-aid path: read, execute, write, then post, all sharing the state by ref. The
                // read fills the state that the execute and write steps use.
                CommunicationAgent.FireProgressEvent(new ProgressEventArgs(0, 20, Side));

                instrument.FirmwareDefinitionSupport.RestoreFactorySettingsReadInExecute(CommunicationAgent, Side, ref _restoreFactorySettingsState, instrument);

                CommunicationAgent.FireProgressEvent(new ProgressEventArgs(1, 40, Side));

                instrument.FirmwareDefinitionSupport.RestoreFactorySettingsExecute(ai, ref _restoreFactorySettingsState);

                // A CrosToBi device type is copied back to the instrument only when setting to
                // ship settings.
                if (_restoreFactorySettingsState.CrosBiCrosDeviceType == CrosBiCrosDeviceType.CrosToBi &&
                    _restoreFactorySettingsState.processType == RestoreFactorySettingsProcessType.SetToShipSettings)
                {
                    ai.CrosBiCrosDeviceType = _restoreFactorySettingsState.CrosBiCrosDeviceType;
                }

                CommunicationAgent.FireProgressEvent(new ProgressEventArgs(1, 60, Side));

                instrument.FirmwareDefinitionSupport
                    .WriteRestoreFactorySettingsExecute(CommunicationAgent, Side, _restoreFactorySettingsState, instrument);

                instrument.FirmwareDefinitionSupport.RestoreFactorySettingsPost(ai, ref _restoreFactorySettingsState);

                // On this path gains are reapplied only for ship settings, and before the post
                // write so that write can include them.
                if (_restoreFactorySettingsState.processType == RestoreFactorySettingsProcessType.SetToShipSettings)
                {
                    factorySettings.SetGainsAfterRestoringFactorySettings(ai);
                }

                CommunicationAgent.FireProgressEvent(new ProgressEventArgs(1, 80, Side));

                // Sends the default voice-language position recorded in the state.
                instrument.FirmwareDefinitionSupport
                    .WriteRestoreFactorySettingsPost(
                        CommunicationAgent, Side, _restoreFactorySettingsState.defaultVoiceLanguagePosition,
                        instrument, true);

                CommunicationAgent.FireProgressEvent(new ProgressEventArgs(2, 100, Side));

                // The instrument's audiology instrument is fetched again after the restore calls.
                IAudiologyInstrument aiTemp = instrument.AudiologyInstrument;

                // Ship settings add the non-visible and auto-stream memory setup, plus the
                // auto-acclimatization log when supported, to the final write.
                if (_restoreFactorySettingsState.processType == RestoreFactorySettingsProcessType.SetToShipSettings)
                {
                    ConfigureNonVisibleMemories(aiTemp, ref contentTypesToWriteInProduction);
                    ConfigureAutoStreamMemories(aiTemp, ref contentTypesToWriteInProduction);

                    if (dormerex.Has(AudiologyFeature.AutoAcclimatizationLog))
                    {
                        contentTypesToWriteInProduction |= InstrumentContentTypes.AutoAcclimatizationLog;
                    }
                }
                else if (_restoreFactorySettingsState.processType == RestoreFactorySettingsProcessType.ReceiverGainChange)
                {
                    // For a receiver gain change, the chosen acoustic option is written into the
                    // fitting of ai.
                    ReceiverGainChangeSetAcousticOption(aiTemp, (IFittingMdaV1)ai.FittingMDA, (IFittingMdaV1)aiTemp.FittingMDA);
                }
            }

            //Clear the data log for all products in scenarios that are defined in features
            if (dormerex.Has(AudiologyFeature.ClearInstrumentDataLogOnSettingFactoryDefault) &&
                _restoreFactorySettingsState.processType != RestoreFactorySettingsProcessType.ReceiverGainChange)
            {
                // Runs on both paths when the feature is present, but never for a receiver gain
                // change.
                ips.ClearDataLog(Side, instrument.HiaAudiologyInstrumentHandle,instrument.AudiologyInstrument);
            }

            // Products with memory-based indicators also write indicator, tone and envelope blocks
            // in the final transaction.
            if (dormerex.Has(AudiologyFeature.MemoryBasedIndicator))
            {
                contentTypesToWriteInProduction |= InstrumentContentTypes.IndicatorBlocks;
                contentTypesToWriteInProduction |= InstrumentContentTypes.ToneSpecifications;
                contentTypesToWriteInProduction |= InstrumentContentTypes.EnvelopeSpecifications;
            }

            // These state values are applied on both paths.
            ai.RechargeableBatteryHasBeenUsed = _restoreFactorySettingsState.rechargeableBatteryHasBeenUsed;
            // Each balance table entry i is written to channel i of InSituRawBalanceFactory in
            // Wireless22Voc5. For example, a count of 2 writes channels 0 and 1. GlobalParameters
            // is then added so that the write includes them.
            if(_restoreFactorySettingsState.balanceControlTable!= null && _restoreFactorySettingsState.balanceControlTable.Count > 0)
            {
                contentTypesToWriteInProduction |= InstrumentContentTypes.GlobalParameters;

                for (int i = 0; i < _restoreFactorySettingsState.balanceControlTable.Count; i++)
                {
                    dormerex.SetParamValue(
                        Engineering.Firmware.Memory.MemoryTypeID.Wireless22Voc5,
                        Engineering.Firmware.ParamIdentifier.InSituRawBalanceFactory, i, _restoreFactorySettingsState.balanceControlTable[i], false);
                }
            }

            ((IFittingMdaV1)ai.FittingMDA).AllowedToBeReadByAnyZenrovioInspire = _restoreFactorySettingsState.AllowedToBeReadByAnyZenrovioInspire;

            ((IFittingMdaV1)ai.FittingMDA).CheckForFittingFormulaConflict = false;

            // Only V2 fittings on products that support fitting ranges have this flag cleared.
            if (ai.Definition.SupportsAudiologyFeature(AudiologyFeature.SupportsFittingRanges) && ai.FittingMDA is IFittingMdaV2)
            {
                ((IFittingMdaV2)ai.FittingMDA).FirstTargetMatchAppliedToMem6 = false;
            }

            // The flags below apply only to a receiver gain change.
            if (_restoreFactorySettingsState.processType == RestoreFactorySettingsProcessType.ReceiverGainChange)
            {
                if (ai.Definition.SupportsAudiologyFeature(AudiologyFeature.AutoFit))
                {

                    // True only when a session matrix exists and compares equal to the new matrix
                    // with ==. The ship-settings case is excluded because both matrices are null
                    // there.
                    bool autofitHasRun =
                        _restoreFactorySettingsState.sessionMatrix != null
                        && _restoreFactorySettingsState.sessionMatrix == _restoreFactorySettingsState.newMatrix;

                    ((IFittingMdaV1)ai.FittingMDA).AutoFitHasRun = autofitHasRun;
                }

                // Records the current time as the fit time and copies the dialog flag from the
                // state; the fitting is cast directly to V6 here.
                if (ai.Definition.SupportsAudiologyFeature(AudiologyFeature.ExperienceManager))
                {
                    ((IFittingMdaV1)ai.FittingMDA).FitTime = DateTime.Now;

                    ((IFittingMdaV6) ai.FittingMDA).ShouldShowExperienceManagerDialog =
                        _restoreFactorySettingsState.shouldShowExperienceManagerDialog;
                }

                // Each memory indicator's frequency adjustment is reset to the default for its
                // memory's current environment.
                if(ai.Definition.SupportsAudiologyFeature(AudiologyFeature.MemoryBasedIndicator))
                {
                    //Handle scenario when memory is unassigned, indicator must also be unassigned.
                    foreach (var item in ai.IndicatorMgr.Indicators.Where(x => x.Key.IsMemoryIndicator()))
                    {
                        ((IMemoryVoicePhraseAdjustment)item.Value.Frequency).SetDefaultIndicatorForMemoryCurrentEnvironment();
                    }
                }
            }

            // The receiver-change flag is cleared whenever DualVoiceAssets is supported, in either
            // mode.
            if (ai.Definition.SupportsAudiologyFeature(AudiologyFeature.DualVoiceAssets))
            {
                ((IFittingMdaV1)ai.FittingMDA).ReceiverChangeInProgress = false;
            }

            //NOTE: for V6.1 ALWAYS to be used with a product that supports v6.1
            var iFittingMda = ai.FittingMDA as IFittingMdaV6;
            if (iFittingMda != null)
            {
                //re sync switch value lost during factory setting
                iFittingMda.IsResetSettingsInProgress = false;
            }

            // The final write happens after the aid-path transaction. It has no try/catch, so a
            // failure here propagates without a state restore.
            WriteTransactionInstructions writeTim2Instructions =
                new WriteTransactionInstructions(Side, contentTypesToWriteInProduction, InstrumentWriteOptions.VolatileAndNonVolatile);
            IInstrumentWriteTransaction writeTim2Transaction =
                instrument.FirmwareDefinitionSupport.CaptureInstrumentWriteTransaction(instrument.HiaAudiologyInstrumentHandle, writeTim2Instructions);

            ips.WriteTransaction(instrument.HiaAudiologyInstrumentHandle, writeTim2Transaction);
        }
        /// <summary>
        /// For streaming-capable HIA instruments, StarNormal is copied into the iOS temporary
        /// memory, which is then named and disabled, and the wireless and global content is flagged
        /// for writing. The copy comes first so that naming and disabling act on the copied memory.
        /// </summary>
        private void ConfigureNonVisibleMemories(IAudiologyInstrument audiologyInstrument, ref InstrumentContentTypes finalContentTypes)
        {
            var dormerex = audiologyInstrument as HIAInstrument;
            if (audiologyInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.StreamingCapable) && dormerex != null)
            {
                dormerex.CopyStarNormalToiOSTemporaryMemory();
                dormerex.SetiOSTemporaryMemoryName();
                dormerex.DisableiOSTemporaryMemory();
                finalContentTypes |= InstrumentContentTypes.WirelessInformation1;
                finalContentTypes |= InstrumentContentTypes.WirelessInformation2;
                finalContentTypes |= InstrumentContentTypes.GlobalParameters;
            }
        }

        /// <summary>
        /// Needs both StreamingCapable and SupportsAutoStreaming. It names the auto-stream memory
        /// and flags only the two wireless information blocks.
        /// </summary>
        private void ConfigureAutoStreamMemories(IAudiologyInstrument audiologyInstrument, ref InstrumentContentTypes finalContentTypes)
        {
            var dormerex = audiologyInstrument as HIAInstrument;
            if (dormerex != null && audiologyInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.StreamingCapable) &&
                audiologyInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.SupportsAutoStreaming))
            {
                dormerex.SetiOSAutoStreamMemoryName();
                finalContentTypes |= InstrumentContentTypes.WirelessInformation1;
                finalContentTypes |= InstrumentContentTypes.WirelessInformation2;
            }
        }

        /// <summary>
        /// Runs on the main thread after the comm-thread body, reading the same state.
        /// </summary>
        public override void PostProcessOnMainThread()
        {
            IAudiologyInstrument ai = CommunicationAgent._instruments[Side].AudiologyInstrument;
            //5.0 : Once we have restored Factory Settings/ Fit RICs, we are unmuting it automatically. Restored Factory
            //settings / Fit RIC is not intended to fix an engineering issue
            if (_restoreFactorySettingsState.processType != RestoreFactorySettingsProcessType.ReceiverGainChange
                || !ai.IsRoxo())
            {
                CommunicationAgent.GetFeatureCommandAgent(Side).Mute(false);
            }
        }

        /// <summary>
        /// Acts only while MandarinParameters is still true, then clears it. For each memory, it
        /// refreshes single-mic noise reduction and resets three channel-0 parameters. It then
        /// resets Class_2280 parameters, including ThresholdLo_lin channels 0 to 2.
        /// </summary>
        void ResetMandarinParametersForCustoms(IAudiologyInstrument ai)
        {
            var mda = ai.FittingMDA as IFittingMdaV2;
            var dormerex = (HIAInstrument) ai;

            if (mda != null && mda.MandarinParameters)
            {
                mda.MandarinParameters = false;

                foreach (var memory in ai.GetAllMemories())
                {
                    // Any memory whose adjustment is missing or of another type yields null and is
                    // skipped.
                    var singleMic = memory.Adjustments["SingleMicNoiseReduction"] as HIASingleMicNoiseReductionAdjustment;
                    if (singleMic != null)
                    {
                        // Tapers are refreshed first, then position and parameters are synced, and
                        // the resulting position is re-applied internally.
                        singleMic.RefreshTapersAndToolTips(true);
                        singleMic.SyncPositionWithParameters(false);
                        singleMic.SetPositionInternally(singleMic.Position);
                    }

                    var memoryType = CommonAdjustmentFunctions.GetFirmwareMemory(memory.MemoryIndex);
                    TryToResetParameterToDefault(dormerex, memoryType, Engineering.Firmware.ParamIdentifier.bzetaon_t, 0);
                    TryToResetParameterToDefault(dormerex, memoryType, Engineering.Firmware.ParamIdentifier.azetaon_t, 0);
                    TryToResetParameterToDefault(dormerex, memoryType, Engineering.Firmware.ParamIdentifier.xspcl2comp, 0);
                }

                TryToResetParameterToDefault(dormerex, Engineering.Firmware.Memory.MemoryTypeID.Class_2280, Engineering.Firmware.ParamIdentifier.Gain_tcg_limit, 0);
                TryToResetParameterToDefault(dormerex, Engineering.Firmware.Memory.MemoryTypeID.Class_2280, Engineering.Firmware.ParamIdentifier.TCG_Step_UP, 0);
                TryToResetParameterToDefault(dormerex, Engineering.Firmware.Memory.MemoryTypeID.Class_2280, Engineering.Firmware.ParamIdentifier.ThresholdLo_lin, 0);
                TryToResetParameterToDefault(dormerex, Engineering.Firmware.Memory.MemoryTypeID.Class_2280, Engineering.Firmware.ParamIdentifier.ThresholdLo_lin, 1);
                TryToResetParameterToDefault(dormerex, Engineering.Firmware.Memory.MemoryTypeID.Class_2280, Engineering.Firmware.ParamIdentifier.ThresholdLo_lin, 2);
                TryToResetParameterToDefault(dormerex, Engineering.Firmware.Memory.MemoryTypeID.Class_2280, Engineering.Firmware.ParamIdentifier.xspcl2comp, 0);
            }
        }

        /// <summary>
        /// A parameter with no definition for that memory and channel is skipped silently;
        /// otherwise it is set to the definition's default.
        /// </summary>
        private void TryToResetParameterToDefault(HIAInstrument dormerex, Engineering.Firmware.Memory.MemoryTypeID memoryTypeID, Engineering.Firmware.ParamIdentifier paramIdentifier, int channel)
        {
            Engineering.Firmware.Interfaces.IParamDefinition paramDef = dormerex.GetParamDefinition(memoryTypeID, paramIdentifier, channel);
            if (paramDef != null)
            {
                dormerex.SetParamValue(memoryTypeID, paramIdentifier, channel, paramDef.Default, false);
            }
        }
    }
}
