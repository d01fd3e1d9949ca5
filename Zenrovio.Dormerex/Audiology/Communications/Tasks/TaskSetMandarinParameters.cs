/*
 * Applies a fixed profile of parameter values to one instrument's parameter model on the
 * communication thread. The body first checks that the instrument supports the profile and that
 * the fitting flag is not yet set. It then enables private parameters and reads SystemPrivate
 * parameters and active memory from the device. Next it applies that read to the instrument and
 * records those blocks as read. Only after that does UpdateMandarinParameters set public values,
 * copy private values into HardwarePrivate, and raise one change notification. The class reports
 * itself as a write task that aborts on write failure, but its own body only reads from the device
 * and edits the model.
 */
using System;
using System.Reflection;
using Zenrovio.Framework.Logging;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Data;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Instrument;

namespace Zenrovio.Dormerex.Audiology.Communications.Tasks
{
    /// <summary>
    /// Applies the Mandarin parameter profile once per instrument. The profile is applied when the
    /// instrument supports it and the fitting flag shows it has not been applied yet.
    /// </summary>
    [Obfuscation(Exclude = true)]
    class TaskSetMandarinParameters : CommunicationAgent.Task
    {
        /// <summary>
        /// Holds no state of its own beyond what the base task keeps. The instrument, the
        /// programming service and the fitting data are all fetched from the comm agent when the
        /// body runs.
        /// </summary>
        public TaskSetMandarinParameters(AsyncCallback userCallback, object stateObject, CommunicationAgent commAgent, Side side)
            : base(userCallback, stateObject, commAgent, side) { }

        /// <summary>
        /// Declared as a write task because the body changes parameter values that belong to the
        /// instrument.
        /// </summary>
        public override bool IsWriteTask { get { return true; } }

        /// <summary>
        /// A failed write is meant to stop further processing, not be skipped over.
        /// </summary>
        public override bool AbortOnWriteFailure { get { return true; } }

        /// <summary>
        /// Nothing is prepared on the main thread. Every read and change happens in
        /// ExecuteBodyOnCommThread.
        /// </summary>
        public override void PreProcessOnMainThread()
        {
        }

        /// <summary>
        /// Unlike the overrides that receive a programming service and handles, this one takes no
        /// arguments. It fetches what it needs from the agent and uses the HIA handle of the
        /// instrument for the task's Side.
        /// </summary>
        public override void ExecuteBodyOnCommThread()
        {
            // Side has to name an instrument that the agent already holds.
            Instrument instrument = _commAgent._instruments[Side];
            IAudiologyInstrument ai = instrument.AudiologyInstrument;
            // This is a direct cast, so an instrument that is not an HIAInstrument throws
            // InvalidCastException here, before any device access.
            HIAInstrument hia = (HIAInstrument)ai;
            // The service is requested from the agent in its initialized state, because this
            // override gets no service passed in.
            IProgrammingService programmingService = _commAgent.GetInitializedProgrammingService();
            IFittingMda fittingMda = hia.FittingMDA;

            // Returns with no read and no write when the instrument does not support the profile.
            bool canUseMandarinParameters = ai.UseMandarinParametersInZSeriesAndNewer();
            if (!canUseMandarinParameters)
            {
                return;
            }

            // The cast assumes every instrument that passed the check above exposes IFittingMdaV2,
            // and it throws InvalidCastException otherwise.
            IFittingMdaV2 fittingMdaV2 = ((IFittingMdaV2)(fittingMda));
            // The flag is set once the profile is applied, so a task that runs again does nothing.
            if (fittingMdaV2.MandarinParameters)
            {
                return;
            }

            // Private parameters have to be enabled before the read, so the read below can bring
            // in the SystemPrivate values that UpdateMandarinParameters copies.
            FirmwareDataBuilder.EnablePrivateParameters(hia.EngineeringInstrument.FirmwareData);
            // Both content areas are read in one transaction. SystemPrivate supplies the source
            // values for the HardwarePrivate copies, and ActiveMemory covers the per-memory
            // parameters.
            ReadTransactionInstructions instructions = new ReadTransactionInstructions(Side, InstrumentContentTypes.SystemPrivateParameters | InstrumentContentTypes.ActiveMemory, true);
            IInstrumentReadTransaction readTransaction = programmingService.ReadAndCreateTransaction(instrument.HiaAudiologyInstrumentHandle, instructions);
            // Loads the read values into the instrument's firmware data, which is where
            // GetParamValue later finds the SystemPrivate values.
            instrument.FirmwareDefinitionSupport.ApplyReadTransaction(instrument.HiaAudiologyInstrumentHandle, instrument.AudiologyInstrument, readTransaction, false);

            // Records which blocks are now loaded, so these areas are known to be read.
            instrument.BlocksRead |= InstrumentContentTypes.SystemPrivateParameters | InstrumentContentTypes.ActiveMemory;

            // The changes are made to the same AudiologyInstrument object that the read was just
            // applied to.
            var changed = UpdateMandarinParameters(instrument.AudiologyInstrument);
            if(changed)
            {
                // The logger is looked up by the runtime type of the task.
                BasicLogManager.GetLogger(GetType()).Info("TaskSetMandarinParameters: Parameters have been Customized");
            }
        }

        /// <summary>
        /// Sets the fixed profile values on the parameters this firmware defines and skips the ones
        /// it lacks. Returns true even when nothing changed, so the log line in
        /// ExecuteBodyOnCommThread is written on every call.
        /// </summary>
        private static bool UpdateMandarinParameters(IAudiologyInstrument ai)
        {
            // The cast is repeated from the interface so the helper depends only on the instrument
            // it is given.
            HIAInstrument hia = (HIAInstrument)ai;

            var fittingMda = hia.FittingMDA;

            // This is a separate check from the support check in the caller. When it is false, no
            // flag is set, no value changes and no notification is raised.
            if (ai.NeedToUpdateMandarinParametersInZSeriesAndNewer())
            {
                ((IFittingMdaV2)(fittingMda)).MandarinParameters = true;

                // Every value below follows the same pattern: look up the definition, and write
                // only when this firmware defines the parameter at that entry. The last argument
                // selects the entry.
                var param101018 = hia.GetParamDefinition(MemoryTypeID.SystemPublic, ParamIdentifier.SYS_AutoPipeControlMinimumVent_SysPublic_101018, 0);
                if (param101018 != null)
                {
                    hia.SetParamValue(MemoryTypeID.SystemPublic, ParamIdentifier.SYS_AutoPipeControlMinimumVent_SysPublic_101018, 0, 0.01);
                }

                var param101022 = hia.GetParamDefinition(MemoryTypeID.SystemPublic, ParamIdentifier.SYS_AutoPipeControlMaximumVent_SysPublic_101022, 0);
                if (param101022 != null)
                {
                    hia.SetParamValue(MemoryTypeID.SystemPublic, ParamIdentifier.SYS_AutoPipeControlMaximumVent_SysPublic_101022, 0, 0.498);
                }

                var param101033 = hia.GetParamDefinition(MemoryTypeID.SystemPublic, ParamIdentifier.SYS_AutoPipeControlSignalOutOfMinMaxVent_SysPublic_101033, 0);
                if (param101033 != null)
                {
                    hia.SetParamValue(MemoryTypeID.SystemPublic, ParamIdentifier.SYS_AutoPipeControlSignalOutOfMinMaxVent_SysPublic_101033, 0, -3.01);
                }
                // This is the same ID as above, at entry 1. Each entry is checked on its own, so
                // firmware that defines only entry 0 still gets that one set.
                var param101033_l1 = hia.GetParamDefinition(MemoryTypeID.SystemPublic, ParamIdentifier.SYS_AutoPipeControlSignalOutOfMinMaxVent_SysPublic_101033, 1);
                if (param101033_l1 != null)
                {
                    hia.SetParamValue(MemoryTypeID.SystemPublic, ParamIdentifier.SYS_AutoPipeControlSignalOutOfMinMaxVent_SysPublic_101033, 1, -1.999);
                }

                // Entry 2 of the same ID takes a third value, so the three entries of 101033 end
                // up as -3.01, -1.999 and 5.997.
                var param101033_l2 = hia.GetParamDefinition(MemoryTypeID.SystemPublic, ParamIdentifier.SYS_AutoPipeControlSignalOutOfMinMaxVent_SysPublic_101033, 2);
                if (param101033_l2 != null)
                {
                    hia.SetParamValue(MemoryTypeID.SystemPublic, ParamIdentifier.SYS_AutoPipeControlSignalOutOfMinMaxVent_SysPublic_101033, 2, 5.997);
                }

                // This is the last SystemPublic value. Everything until the HardwarePrivate copies
                // is set per memory.
                var param105017 = hia.GetParamDefinition(MemoryTypeID.SystemPublic, ParamIdentifier.ML_201_MECO_Omni_Off_AdaptOmni_Avg_SysPublic_105017, 0);
                if (param105017 != null)
                {
                    hia.SetParamValue(MemoryTypeID.SystemPublic, ParamIdentifier.ML_201_MECO_Omni_Off_AdaptOmni_Avg_SysPublic_105017, 0, 0.3);
                }

                // These parameters are set in every memory. Noise reduction is first resynced from
                // its parameters, and its own position is then written back to it.
                foreach (IMemory m in ai.GetAllMemories())
                {
                    // The as-cast gives null when the adjustment has another type, and the resync
                    // is then skipped for that memory while the parameters below are still set.
                    HIASingleMicNoiseReductionAdjustment noiseReduction = m.Adjustments["SingleMicNoiseReduction"] as HIASingleMicNoiseReductionAdjustment;
                    if (noiseReduction != null)
                    {
                        // The resync comes first so that Position reflects the current parameters.
                        // That same position is then written back through SetPositionInternally.
                        noiseReduction.SyncPositionWithParameters(false);
                        noiseReduction.SetPositionInternally(noiseReduction.Position);
                    }

                    // Maps the memory index to its firmware memory type, so the per-memory values
                    // land in that memory rather than in SystemPublic.
                    MemoryTypeID mem = CommonAdjustmentFunctions.GetFirmwareMemory(m.MemoryIndex);

                    var param201017 = hia.GetParamDefinition(mem, ParamIdentifier.ML_201_ContinuousCompensationOffset_SysPublic_201017, 0);
                    if (param201017 != null)
                    {
                        hia.SetParamValue(mem, ParamIdentifier.ML_201_ContinuousCompensationOffset_SysPublic_201017, 0, 0.3);
                    }
                    var param201029 = hia.GetParamDefinition(mem, ParamIdentifier.ML_201_CompensationLimit_Overall_SysPublic_201029, 0);
                    if (param201029 != null)
                    {
                        hia.SetParamValue(mem, ParamIdentifier.ML_201_CompensationLimit_Overall_SysPublic_201029, 0, 0.3);
                    }

                    var param109002 = hia.GetParamDefinition(mem, ParamIdentifier.ML_201_MECO_Gain_AdaptOmni_Avg_SysPublic_109002, 0);
                    if (param109002 != null)
                    {
                        // Example: a coil or loop memory on an instrument that uses unique MECO
                        // gain gets 3.0. The same memory on an instrument without that setting
                        // gets 0.3, as does every other memory.
                        double paramValue = 0.3;
                        // Coil or loop memories get 3.0 here instead of 0.3, but only when this
                        // instrument is set to use unique MECO gain for telecoil.
                        if (CommonAdjustmentFunctions.ShouldUseUniqueMECOGainParametersForTelecoilMemory(hia) &&
                            m.MemoryEnvironment.IsCoilOrLoopEnvironment())
                        {
                            paramValue = 3.0;
                        }
                        // This is written inside the null check, so a memory whose firmware lacks
                        // 109002 keeps its value.
                        hia.SetParamValue(mem, ParamIdentifier.ML_201_MECO_Gain_AdaptOmni_Avg_SysPublic_109002, 0, paramValue);
                    }
                }

                // Each HardwarePrivate value from here on is copied from the SystemPrivate value
                // of the same ID. The copy needs the private parameter read done in
                // ExecuteBodyOnCommThread.
                var param101042 = hia.GetParamDefinition(MemoryTypeID.HardwarePrivate, ParamIdentifier.SYS_AutoPipeControlMinimumVent_SysPrivate_101042, 0);
                // Only the HardwarePrivate definition is checked. The SystemPrivate value is read
                // on the assumption that the earlier private read loaded it.
                if (param101042 != null)
                {
                    double sysValue = hia.GetParamValue(MemoryTypeID.SystemPrivate, ParamIdentifier.SYS_AutoPipeControlMinimumVent_SysPrivate_101042, 0);
                    hia.SetParamValue(MemoryTypeID.HardwarePrivate, ParamIdentifier.SYS_AutoPipeControlMinimumVent_SysPrivate_101042, 0, sysValue);
                }

                var param101057 = hia.GetParamDefinition(MemoryTypeID.HardwarePrivate, ParamIdentifier.SYS_AutoPipeControlMaximumVent_SysPrivate_101057, 0);
                if (param101057 != null)
                {
                    double sysValue = hia.GetParamValue(MemoryTypeID.SystemPrivate, ParamIdentifier.SYS_AutoPipeControlMaximumVent_SysPrivate_101057, 0);
                    hia.SetParamValue(MemoryTypeID.HardwarePrivate, ParamIdentifier.SYS_AutoPipeControlMaximumVent_SysPrivate_101057, 0, sysValue);
                }

                // This uses the same copy pattern: the HardwarePrivate entry 0 takes whatever
                // SystemPrivate holds for this ID after the read.
                var param101028 = hia.GetParamDefinition(MemoryTypeID.HardwarePrivate, ParamIdentifier.SYS_enableSoftwareCWLimitControl_SysPrivate_101028, 0);
                if (param101028 != null)
                {
                    double sysValue = hia.GetParamValue(MemoryTypeID.SystemPrivate, ParamIdentifier.SYS_enableSoftwareCWLimitControl_SysPrivate_101028, 0);
                    hia.SetParamValue(MemoryTypeID.HardwarePrivate, ParamIdentifier.SYS_enableSoftwareCWLimitControl_SysPrivate_101028, 0, sysValue);
                }

                var param701014 = hia.GetParamDefinition(MemoryTypeID.HardwarePrivate, ParamIdentifier.SYS_AutoPipeControlCwglDetectedTooHigh_SysPrivate_701014, 0);
                if (param701014 != null)
                {
                    double sysValue = hia.GetParamValue(MemoryTypeID.SystemPrivate, ParamIdentifier.SYS_AutoPipeControlCwglDetectedTooHigh_SysPrivate_701014, 0);
                    hia.SetParamValue(MemoryTypeID.HardwarePrivate, ParamIdentifier.SYS_AutoPipeControlCwglDetectedTooHigh_SysPrivate_701014, 0, sysValue);
                }

                var param701015 = hia.GetParamDefinition(MemoryTypeID.HardwarePrivate, ParamIdentifier.SYS_AutoPipeControlCwglDetectedTooLow_SysPrivate_701015, 0);
                if (param701015 != null)
                {
                    double sysValue = hia.GetParamValue(MemoryTypeID.SystemPrivate, ParamIdentifier.SYS_AutoPipeControlCwglDetectedTooLow_SysPrivate_701015, 0);
                    hia.SetParamValue(MemoryTypeID.HardwarePrivate, ParamIdentifier.SYS_AutoPipeControlCwglDetectedTooLow_SysPrivate_701015, 0, sysValue);
                }

                var param101035 = hia.GetParamDefinition(MemoryTypeID.HardwarePrivate, ParamIdentifier.SYS_AutoPipeControlVentStepSize_SysPrivate_101035, 0);
                if (param101035 != null)
                {
                    double sysValue = hia.GetParamValue(MemoryTypeID.SystemPrivate, ParamIdentifier.SYS_AutoPipeControlVentStepSize_SysPrivate_101035, 0);
                    hia.SetParamValue(MemoryTypeID.HardwarePrivate, ParamIdentifier.SYS_AutoPipeControlVentStepSize_SysPrivate_101035, 0, sysValue);
                }

                // The three IDs from here on are also copied at entry 0, from SystemPrivate into
                // HardwarePrivate, and not from the per-memory values set above.
                var param201017_h = hia.GetParamDefinition(MemoryTypeID.HardwarePrivate, ParamIdentifier.ML_201_ContinuousCompensationOffset_SysPublic_201017, 0);
                if (param201017_h != null)
                {
                    double sysValue = hia.GetParamValue(MemoryTypeID.SystemPrivate, ParamIdentifier.ML_201_ContinuousCompensationOffset_SysPublic_201017, 0);
                    hia.SetParamValue(MemoryTypeID.HardwarePrivate, ParamIdentifier.ML_201_ContinuousCompensationOffset_SysPublic_201017, 0, sysValue);
                }

                var param201029_h = hia.GetParamDefinition(MemoryTypeID.HardwarePrivate, ParamIdentifier.ML_201_CompensationLimit_Overall_SysPublic_201029, 0);
                if (param201029_h != null)
                {
                    double sysValue = hia.GetParamValue(MemoryTypeID.SystemPrivate, ParamIdentifier.ML_201_CompensationLimit_Overall_SysPublic_201029, 0);
                    hia.SetParamValue(MemoryTypeID.HardwarePrivate, ParamIdentifier.ML_201_CompensationLimit_Overall_SysPublic_201029, 0, sysValue);
                }

                var param109002_h = hia.GetParamDefinition(MemoryTypeID.HardwarePrivate, ParamIdentifier.ML_201_MECO_Gain_AdaptOmni_Avg_SysPublic_109002, 0);
                if (param109002_h != null)
                {
                    double sysValue = hia.GetParamValue(MemoryTypeID.SystemPrivate, ParamIdentifier.ML_201_MECO_Gain_AdaptOmni_Avg_SysPublic_109002, 0);
                    hia.SetParamValue(MemoryTypeID.HardwarePrivate, ParamIdentifier.ML_201_MECO_Gain_AdaptOmni_Avg_SysPublic_109002, 0, sysValue);
                }

                // A single change notification is raised after every value is set, not one for
                // each parameter.
                hia.FireParameterDataChanged();
            }

            // Reached on both paths, so callers get true whether or not the update branch ran.
            return true;
        }
    }
}
