/*
 * Gain-reduction adjustment bound to the MachineNoiseCutCombined value and the
 * MachineNoiseControlEnable flag, which it hands to HIAGainReductionAdjustmentBase for the shared
 * mechanics. It adds a public pass-through to the base SetEnabled. It can also reset both
 * parameters to the best-fit values for its memory and then resync its position from them.
 */
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    public class HIAMachineNoiseGainReductionAdjustment : HIAGainReductionAdjustmentBase
    {
        public HIAMachineNoiseGainReductionAdjustment()
        {
            m_name = "MachineNoiseGainReduction";
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.MachineNoiseGainReduction_UndoText);
            m_undoTextType = UndoTextType.LiteralCut;
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.MachineNoiseGainReduction_ToolTip);
            m_firmwareParameter = ParamIdentifier.MachineNoiseCutCombined;
            m_firmwareFlagParameter = ParamIdentifier.MachineNoiseControlEnable;
        }

        protected override void OnParentSet()
        {
            // The taper is set before base.OnParentSet runs, so the base already sees it.
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);
            base.OnParentSet();
        }

        /// <summary>
        /// Calls the hidden base SetEnabled method.
        /// </summary>
        public void SetEnabledToCallInternalMethod(bool isEnabled)
        {
            SetEnabled(isEnabled);
        }

        /// <summary>
        /// Gets the best fit setting for the MachineNoiseGainReduction state from BestFit software engine
        /// </summary>
        public void SetToBestFitSetting()
        {
            // Both states go into one collection, and their Value is read back after
            // GetBestFitSettingsForParameters, so these same objects are the ones written below.
            ParameterState enableState = new ParameterState(ParamIdentifier.MachineNoiseControlEnable, 0, -99);
            ParameterState setState = new ParameterState(ParamIdentifier.MachineNoiseCutCombined, 0, -99);
            ParameterStates parameterStates = new ParameterStates();
            parameterStates.Add(enableState);
            parameterStates.Add(setState);

            CommonAdjustmentFunctions.GetBestFitSettingsForParameters((HIAInstrument)m_parentInstrument, ParentMemory.MemoryIndex, parameterStates);
            
            // For the memory's firmware ID, the enable flag is written before the cut value.
            var memoryID = CommonAdjustmentFunctions.GetFirmwareMemory(ParentMemory.MemoryIndex);
            ((HIAInstrument)m_parentInstrument).SetParamValue(memoryID, enableState.ParamIdentifier, enableState.Value);
            ((HIAInstrument)m_parentInstrument).SetParamValue(memoryID, setState.ParamIdentifier, setState.Value);

            // Resyncs the position from the values just written, as a not-trusted sync.
            OnSyncPositionWithParameters(false);
        }
    }
}
