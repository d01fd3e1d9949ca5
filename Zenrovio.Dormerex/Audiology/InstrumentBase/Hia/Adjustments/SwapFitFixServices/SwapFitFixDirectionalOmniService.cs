/*
 * Detects and corrects directional and wireless parameters in an instrument's active memories that
 * differ from target values. ErrorExists and FixProblem share one lazily built, cached list of
 * expected values. The list holds fixed zero targets for three parameters in each active memory,
 * plus a sensor gain target whose value depends on the current DIRECTIONALITY_MODE. Only
 * parameters present in the firmware map are included. The check applies only when the instrument
 * lacks the wireless directional circuit feature.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenrovio.Dormerex.Audiology;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

using Zenrovio.Dormerex.Engineering.Firmware;


namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments.SwapFitFixServices
{
    /// <summary>
    /// In App - Consistency: Apply Directional To Omni, Omni to Directional
    ///  This service has not been developed to handle custom hardware instances.
    /// </summary>
    class SwapFitFixDirectionalOmniService
    {
        private HIAInstrument _instrument;
        private EngineeringInstrument _ei;
        private int _memoryCount;

        public SwapFitFixDirectionalOmniService(IAudiologyInstrument instrument)
        {
            this._instrument = (HIAInstrument)instrument;
            // The memory count is read once here and later limits which entries of _allMemories
            // count as active.
            _memoryCount = _instrument.BaseMemories.Count();
            // The same object is used through its engineering interface; both casts throw if the
            // instrument is not of these types.
            _ei = (EngineeringInstrument)this._instrument;
        }

        /// <summary>
        /// All memories that are being used by instrument being tested.
        /// </summary>
        List<MemoryTypeID> _activeMemories;
        List<MemoryTypeID> ActiveMemories
        {
            get
            {
                if (_activeMemories == null)
                {
                    // Keeps the first _memoryCount entries by position; a count of 2 gives MEMORY1
                    // and MEMORY2, and any count above 4 gives all four.
                    IEnumerable<MemoryTypeID> activeMemoriesE = _allMemories.Where(m => _allMemories.IndexOf(m) < _memoryCount);
                    _activeMemories = activeMemoriesE.ToList();
                }
                return _activeMemories;
            }
        }

        List<ExpectedParam> _expectedParameters;
        List<ExpectedParam> ExpectedParameters
        {
            get
            {
                if (_expectedParameters == null)
                {
                    // Pairs every active memory with every fixed target, so two memories give six
                    // candidates, then drops any the firmware does not define.
                    IEnumerable< ExpectedParam> ExpectedParametersE =
                        ActiveMemories.SelectMany(m => _paramValues, (m, pv) => new { m, pv })
                        .Select(a => new { a, ep = new ExpectedParam(a.m, a.pv)})
                        .Where(a => ExistsInFirmware(a.ep))
                        .Select(a => a.ep);

                    // Each mapping key is a condition: when DIRECTIONALITY_MODE in a memory
                    // already equals 1 within tolerance, DIRECT_SENSOR_INPUT_GAIN_ADJ is expected
                    // at 0.5 there, and mode 0 expects 0.0; both parameters must exist in
                    // firmware.
                    IEnumerable<ExpectedParam> paramDependentExpectedParameters = _paramDependentExpectedParameters
                        .SelectMany(mapping => ActiveMemories, (mapping, m) => new { mapping, m })
                        .Select(a=> new {possibleEP = new ExpectedParam(a.m,a.mapping.Key), epTarget = new ExpectedParam(a.m,a.mapping.Value)})
                        .Where(possibleEP => ExistsInFirmware(possibleEP.possibleEP) && ExistsInFirmware(possibleEP.epTarget) && !IsWrong(possibleEP.possibleEP))
                        .Select(possibleEP => possibleEP.epTarget);



                    // Conditions are evaluated only on first access, so the cached list reflects
                    // the mode values at that moment; Union compares ExpectedParam by reference,
                    // so it removes no entries.
                    _expectedParameters = ExpectedParametersE
                                        .Union(paramDependentExpectedParameters).ToList();                 
                }
                return _expectedParameters;
            }
        }

        /// <summary>
        /// In App - Consistency: Apply Directional To Omni, Omni to Directional
        /// </summary>
        public bool ErrorExists
        {
            get
            {
                // The && stops before the expected list is built when the feature is supported.
                return !_instrument.Definition.SupportsCircuitFeature(Definition.CircuitFeatures.WirelessDirectional) &&
                        ExpectedParameters.Any(a=>IsWrong(a));
            }
        }

        private bool IsWrong(ExpectedParam expected)
        {
            // Differences up to 0.01 count as equal: a stored 0.505 against 0.5 is not wrong,
            // while 0.52 is.
            if (Math.Abs(_ei.GetParamValue(expected.Mem, expected.ID) - expected.Value) > TOLERENCE_FOR_QUANTIZATION)
            {
                return true;
            }
            return false;
        }

        private bool ExistsInFirmware(ExpectedParam param)
        {
            // Existence is checked at channel index 0, while reads and writes use the overloads
            // without a channel.
            return _ei.FirmwareData.ParamExists(param.Mem, param.ID, 0);
        }


        private void Fix(ExpectedParam param)
        {
            _ei.SetParamValue(param.Mem, param.ID, param.Value);
        }

        public void FixProblem()
        {
            // Writes every expected entry, including those already within tolerance.
            ExpectedParameters.ForEach(a=>Fix(a));
        }

        /// <summary>
        /// Params that are set under all conditions
        /// </summary>
        Dictionary<ParamIdentifier, double> _paramValues = new Dictionary<ParamIdentifier, double>()
            {
                { ParamIdentifier.WIRELESS_ON_OFF_INDICATOR, 0},
                { ParamIdentifier.DIRECTIONAL_PROCESSING_MODE, 0},
                { ParamIdentifier.DIRECTIONAL_MICS_INTERACTION_INDICATOR, 0 }
            };

        /// <summary>
        /// Params that are set under conditions specified by Key KVP
        /// </summary>
        Dictionary<KeyValuePair<ParamIdentifier, double>, KeyValuePair<ParamIdentifier,double>> _paramDependentExpectedParameters = new Dictionary<KeyValuePair<ParamIdentifier, double>, KeyValuePair<ParamIdentifier, double>>()
            {
                {new KeyValuePair< ParamIdentifier, double>(ParamIdentifier.DIRECTIONALITY_MODE, 1),new KeyValuePair<ParamIdentifier, double>( ParamIdentifier.DIRECT_SENSOR_INPUT_GAIN_ADJ, 0.5) },
                {new KeyValuePair< ParamIdentifier, double>(ParamIdentifier.DIRECTIONALITY_MODE, 0),new KeyValuePair<ParamIdentifier, double>( ParamIdentifier.DIRECT_SENSOR_INPUT_GAIN_ADJ, 0.0) }
            };

        /// <summary>
        /// Order matters, because ActiveMemories selects by position in this list.
        /// </summary>
        List<MemoryTypeID> _allMemories = new List<MemoryTypeID>
            {
                MemoryTypeID.MEMORY1,
                MemoryTypeID.MEMORY2,
                MemoryTypeID.MEMORY3,
                MemoryTypeID.MEMORY4
            };

        private class ExpectedParam
        {
            public ExpectedParam() { }
            /// <summary>
            /// Builds an entry for one memory from a parameter id and target value pair.
            /// </summary>
            public ExpectedParam(MemoryTypeID mem, KeyValuePair<ParamIdentifier, double> dictionaryEntry)
            {
                this.Mem = mem;
                this.ID = dictionaryEntry.Key;
                this.Value = dictionaryEntry.Value;
            }
                       public MemoryTypeID Mem { get; set; }
            public ParamIdentifier ID { get; set; }
            public double Value { get; set; }
        }

        /// <summary>
        /// Absolute tolerance used by IsWrong, and through it by the dependent-parameter condition.
        /// </summary>
        private double TOLERENCE_FOR_QUANTIZATION = 0.01;
    }
}
