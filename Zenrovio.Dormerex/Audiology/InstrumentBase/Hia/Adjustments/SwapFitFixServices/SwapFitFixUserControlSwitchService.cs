/*
 * Checks and restores three user control switch parameters in MEMORY555 against target values
 * taken from the instrument's creation settings. The constructor fills the target list once, so
 * later changes to those settings are not seen. ErrorExists compares only entries the firmware
 * defines, within a 0.01 tolerance. FixProblem writes the targets. A target of -99 marks no value
 * and is skipped by both.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenrovio.Dormerex.Audiology;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Engineering.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Firmware;



namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments.SwapFitFixServices
{
    /// <summary>
    /// In App - Consistency: Apply UCS to Both Sides
    ///  This service has not been developed to handle custom hardware instances.
    /// </summary>
    class SwapFitFixUserControlSwitchService
    {
        private HIAInstrument _instrument;
        private EngineeringInstrument _ei;

        public SwapFitFixUserControlSwitchService(IAudiologyInstrument instrument)
        {
            this._instrument = (HIAInstrument)instrument;
            _ei = (EngineeringInstrument)this._instrument;
            // The list must exist before PopulateExpectedParamValues adds to it.
            _paramValues = new List<ExpectedParam>();
            PopulateExpectedParamValues();
        }

        private void PopulateExpectedParamValues()
        {

            // The -99 here is the same marker that IsWrong and Fix skip.
            ParameterState psValley_Left = new ParameterState(ParamIdentifier.RIGHT_select_VALLEY, 0, -99);
            // Same parameter as the state above, at channel 2 instead of 0.
            ParameterState psValley_Right = new ParameterState(ParamIdentifier.RIGHT_select_VALLEY, 2, -99);
            ParameterState psEnableUCsw = new ParameterState(ParamIdentifier.ENABLE_USER_CONTROL_SWITCH, 0, -99);

            ParameterStates pss = new ParameterStates {psValley_Left, psValley_Right, psEnableUCsw};
            // Must run before the Value reads below, which copy whatever this call leaves in each
            // state into the targets.
            CommonAdjustmentFunctions.GetCreationSettingsForParameters(_instrument, pss);

            // Targets keep the channel of the matching state.
            _paramValues.Add(new ExpectedParam() { Mem = MemoryTypeID.MEMORY555, ID = ParamIdentifier.RIGHT_select_VALLEY, ChannelIndex = 0, Value = psValley_Left.Value });             

            _paramValues.Add(new ExpectedParam() { Mem = MemoryTypeID.MEMORY555, ID = ParamIdentifier.RIGHT_select_VALLEY, ChannelIndex = 2, Value = psValley_Right.Value });

            _paramValues.Add(new ExpectedParam() { Mem = MemoryTypeID.MEMORY555, ID = ParamIdentifier.ENABLE_USER_CONTROL_SWITCH, ChannelIndex = 0, Value = psEnableUCsw.Value }); 
        }

        /// <summary>
        /// In App - Consistency: Apply UCS to Both Sides
        /// </summary>
        public bool ErrorExists
        {
            get
            {
                // Exists runs first, so values are read only for parameters the firmware defines.
                var listOfWrongNonNullParams = _paramValues
                                    .Where(p => Exists(p)).ToList()
                                    .Where(p => IsWrong(p));

                // True if at least one defined parameter is out of tolerance.
                return listOfWrongNonNullParams != null && listOfWrongNonNullParams.Count() > 0;
            }
        }

        private bool IsWrong(ExpectedParam expected)
        {
            double eiParamValue = _ei.GetParamValue(expected.Mem, expected.ID, expected.ChannelIndex);
            // With a target of 3, a stored 3.005 passes and 3.02 fails; a -99 target never fails.
            if (expected.Value != -99 && Math.Abs(eiParamValue - expected.Value) > TOLERENCE_FOR_QUANTIZATION)
            {
                return true;
            }
            return false;
        }

        private bool Exists(ExpectedParam param)
        {
            // Existence here uses each entry's own channel.
            return _ei.FirmwareData.ParamExists(param.Mem, param.ID, param.ChannelIndex);
        }

        private void Fix(ExpectedParam param)
        {
            // A -99 target is left untouched.
            if (param.Value != -99)
            {
                _ei.SetParamValue(param.Mem, param.ID, param.ChannelIndex, param.Value);
            }
        }

        public void FixProblem()
        {
            // Runs in list order: the channel 0 valley, the channel 2 valley, then
            // ENABLE_USER_CONTROL_SWITCH.
            _paramValues.ForEach(a=>Fix(a));
        }

        private class ExpectedParam
        {
            public Zenrovio.Dormerex.Engineering.Firmware.Memory.MemoryTypeID Mem { get; set; }
            public Zenrovio.Dormerex.Engineering.Firmware.ParamIdentifier ID { get; set; }
            /// <summary>
            /// Passed to the existence check, the read and the write alike.
            /// </summary>
            public int ChannelIndex { get; set; }
            public double Value { get; set; }
        }

        private List<ExpectedParam> _paramValues;
        private double TOLERENCE_FOR_QUANTIZATION = 0.01;         
    }
}
