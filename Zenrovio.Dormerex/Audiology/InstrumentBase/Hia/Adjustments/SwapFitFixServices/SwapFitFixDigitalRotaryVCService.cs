/*
 * Checks whether Memory_0 holds the expected value for the continuous volume-control parameter,
 * and can write that value. The expected list is built once in the constructor, so the
 * DECT-compliance check that chooses the value runs only at construction. Callers read ErrorExists
 * and call FixProblem to write the expected values.
 */
namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments.SwapFitFixServices
{
    using Audiology.Definition;
    using Audiology.Instrument;
    using Framework;
    using Zenrovio.Dormerex.Engineering.Firmware;
    using Zenrovio.Dormerex.Engineering.Firmware.Data;
    using Zenrovio.Dormerex.Engineering.Firmware.Memory;
    using Zenrovio.Dormerex.Engineering.Instrument;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    internal class SwapFitFixDigitalRotaryVCService
    {
        private class ExpectedParam
        {
            public MemoryTypeID Mem { get; set; }

            public ParamIdentifier ID { get; set; }

            public double Value { get; set; }
        }

        private HIAInstrument _instrument;
        private EngineeringInstrument _ei;
        private List<ExpectedParam> _paramValues;

        /// <summary>
        /// Readings within 0.01 of the expected value count as matching. For example, expected 1
        /// and read 0.995 is not an error, while read 0 is.
        /// </summary>
        private double TOLERENCE_FOR_QUANTIZATION = 0.01;

        public SwapFitFixDigitalRotaryVCService(IAudiologyInstrument instrument)
        {
            _instrument = (HIAInstrument)instrument;
            _ei = (EngineeringInstrument)_instrument;
            _paramValues = new List<ExpectedParam>();
            PopulateExpectedParamValues();
        }

        private void PopulateExpectedParamValues()
        {
            double value = 0;

            // The default value (in the present firmware) is all zeroes but
            // certain DECT-compliant devices need volume control to change
            // smoothly, thus the continuous VC flag needs to be set 0x0001

            if (_instrument.Definition.SupportsCircuitFeature(CircuitFeatures.DectCompliant))
            {
                value = 1;
            }

            _paramValues.Add(new ExpectedParam { Mem = MemoryTypeID.Memory_0, ID = ParamIdentifier.DVC_CONT_VC, Value = value });
        }

        public bool ErrorExists
        {
            get
            {
                // Only parameters that FirmwareData reports as existing are compared against the
                // tolerance. A missing parameter therefore never counts as an error.
                IEnumerable<ExpectedParam> wrongOnes = _paramValues.Where(p => Exists(p)).ToList().Where(p => IsWrong(p));
                return (wrongOnes != null && wrongOnes.Count() > 0);
            }
        }

        private bool IsWrong(ExpectedParam expected)
        {
            if (Math.Abs(_ei.GetParamValue(expected.Mem, expected.ID) - expected.Value) > TOLERENCE_FOR_QUANTIZATION)
            {
                return true;
            }

            return false;
        }

        private bool Exists(ExpectedParam param)
        {
            return this._ei.FirmwareData.ParamExists(param.Mem, param.ID, 0);
        }

        private void Fix(ExpectedParam param)
        {
            _ei.SetParamValue(param.Mem, param.ID, param.Value);
        }

        public void FixProblem()
        {
            // Writes every expected entry without the existence or tolerance checks that
            // ErrorExists applies.
            this._paramValues.ForEach(a => Fix(a));
        }
    }
}
