/*
 * Keeps two values per memory type and channel for the adaptive expansion threshold and for the
 * gain at that threshold: a nominal value that is displayed and persisted as the fitting, and an
 * instrument value that goes to the device. Writing a compression or expansion parameter through
 * SetNominalValue marks the cached entries dirty and flags a recalculation. Readers such as
 * TryGetInstrumentValue and EnsureAdaptationHasRun then run CalculateNewExpansionValues, which
 * derives the instrument values from the nominals and the compression settings. After a device
 * read, RefreshAfterInstrumentRead works the other way, rebuilding nominals from instrument values
 * when adaptive expansion is applied. The applied flag is stored on the instrument's fitting
 * object, and only memories in an acoustic, non-OSP environment take part.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Firmware.Interfaces;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia
{
	/// <summary>
	/// A value translator implementation that performs the default operation of keeping track
	/// of the defined instrument values as well as "nominal" values that we display and/or persist
	/// as fitting values.
	/// </summary>
    public class AdaptiveExpansionParameterTranslator : IAdaptiveParameterTranslator
    {
        /// <summary>
        /// One cached parameter: the nominal (fitting) value, the value meant for the instrument,
        /// whether the nominal may be reported yet, and whether the instrument value is stale.
        /// </summary>
        private class ParameterValue
        {
            public double NominalValue { get; set; }
            public double InstrumentValue { get; set; }
            /// <summary>
            /// TryGetNominalValue returns false for the entry while this is false.
            /// </summary>
            public bool IsInitialized { get; set; }
            public bool IsDirty { get; set; }
        }

        /// <summary>
        /// The cached expansion pair for one memory and channel, plus a flag that tells
        /// RunCalculationIfNeeded to recompute the instrument values.
        /// </summary>
        private class ExpansionParameters
        {
            private Dictionary<ParamIdentifier, ParameterValue> _values = new Dictionary<ParamIdentifier, ParameterValue>();

            public ExpansionParameters(
                ParamIdentifier expansionThresholdParameter,
                ParamIdentifier gainAtExpansionParameter)
            {
                // Only the threshold starts initialized. The gain entry stays uninitialized until
                // SetInstrumentValue (with adaptive expansion not applied) or
                // InitializeNominalGain marks it, so until then TryGetNominalValue fails for the
                // gain.
                _values[expansionThresholdParameter] = new ParameterValue { IsInitialized = true };
                _values[gainAtExpansionParameter] = new ParameterValue();
            }

            /// <summary>
            /// Returns null for any identifier other than the two passed to the constructor;
            /// callers use the null to skip parameters this translator does not cache.
            /// </summary>
            public ParameterValue this[ParamIdentifier key]
            {
                get
                {
                    ParameterValue value;
                    if (_values.TryGetValue(key, out value))
                    {
                        return value;
                    }

                    return null;
                }
            }

            /// <summary>
            /// Set by SetNominalValue and the dirty-flag helpers; cleared by RunCalculationIfNeeded
            /// once the instrument values have been recomputed.
            /// </summary>
            public bool DoesExpansionAlgorithmNeedToRun { get; set; }
        }

        /// <summary>
        /// Raised whenever any value changed.
        /// </summary>
        public event EventHandler ValuesChanged;

        protected void OnValuesChanged()
        {
            // Copies the delegate to a local so that a handler removed between the null check and
            // the call cannot lead to invoking null.
            var handler = ValuesChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private readonly HIAInstrument _instrument;
        /// <summary>
        /// The value IsDirtyFlagSet reports for every cached parameter while passthrough mode is
        /// on.
        /// </summary>
        private bool _passthroughAsDirty;
        /// <summary>
        /// While set, TryGetInstrumentValue, IsAdaptedMemory and IsAdaptedParameter report nothing
        /// as adapted, and EnsureAdaptationHasRun returns at once; the setters still update the
        /// cache.
        /// </summary>
        private bool _passthroughMode;
        private readonly ParamIdentifier _expansionThresholdParameter;
        private readonly ParamIdentifier _gainAtExpansionThresholdParameter;
        private readonly ParamIdentifier _compressionThresholdParameter;
        private readonly ParamIdentifier _gainAtCompressionThresholdParameter;
        private readonly ParamIdentifier _expansionRatioParameter;

        /// <summary>
        /// Cache keyed by memory type, then by channel. It is filled in Initialize, only for
        /// memories whose instrument defines the expansion threshold parameter.
        /// </summary>
        private readonly Dictionary<MemoryTypeID, Dictionary<int, ExpansionParameters>> _cachedValues
            = new Dictionary<MemoryTypeID, Dictionary<int, ExpansionParameters>>();

        /// <summary>
        /// Resolves each adaptive expansion identifier through the instrument's GetParamID. Those
        /// resolved identifiers are the keys for every cache lookup in this class.
        /// </summary>
        public AdaptiveExpansionParameterTranslator(HIAInstrument hiaInst, int startChannel, int endChannel)
        {
            _instrument = hiaInst;
            _expansionThresholdParameter = hiaInst.GetParamID(ParamIdentifier.HearingAids_HearingAidsDefineAdaptiveExpansion_AdaptiveExpansionThr);
            _gainAtExpansionThresholdParameter = hiaInst.GetParamID(ParamIdentifier.HearingAids_HearingAidsDefineAdaptiveExpansion_GainAtAdaptiveExpansionThr);
            _compressionThresholdParameter = hiaInst.GetParamID(ParamIdentifier.HearingAids_HearingAidsDefineAdaptiveExpansion_CompressionThr);
            _gainAtCompressionThresholdParameter = hiaInst.GetParamID(ParamIdentifier.HearingAids_HearingAidsDefineAdaptiveExpansion_GainAtCompressionThr);
            _expansionRatioParameter = hiaInst.GetParamID(ParamIdentifier.HearingAids_HearingAidsDefineAdaptiveExpansion_AdaptiveExpansionRatio);

            // Must come after the identifiers are resolved, because it builds the cache keyed by
            // them.
            Initialize(startChannel, endChannel);
        }

        /// <summary>
        /// Returns the cached instrument value for the expansion threshold or its gain, recomputing
        /// it first if a recalculation is pending. Returns false with 0 in passthrough mode, for an
        /// uncached memory or channel, for a non-acoustic memory, or for any other parameter.
        /// </summary>
        public bool TryGetInstrumentValue(MemoryTypeID memoryType, ParamIdentifier parameterIdentifier, int channel, out double instrumentValue)
        {
            if (!_passthroughMode && _cachedValues.ContainsKey(memoryType) &&
                _cachedValues[memoryType].ContainsKey(channel) && IsAcoustic(memoryType))
            {
                var value = _cachedValues[memoryType][channel][parameterIdentifier];
                if (value != null)
                {
                    // Recomputing before the read keeps the caller from getting an instrument
                    // value older than the latest compression or expansion change.
                    RunCalculationIfNeeded(memoryType, channel);

                    instrumentValue = value.InstrumentValue;
                    return true;
                }
            }

            instrumentValue = 0;
            return false;
        }

        /// <summary>
        /// Stores an instrument value for the expansion pair; the dirty flags are left untouched.
        /// </summary>
        public void SetInstrumentValue(MemoryTypeID memoryType, ParamIdentifier parameterIdentifier, int channel, double instrumentValue)
        {
            if (_cachedValues.ContainsKey(memoryType) &&
                _cachedValues[memoryType].ContainsKey(channel) && IsAcoustic(memoryType))
            {
                var value = _cachedValues[memoryType][channel][parameterIdentifier];
                if (value != null)
                {
                    value.InstrumentValue = instrumentValue;

                    // If adaptive expansion has not been applied, the values are identical to the nominal ones
                    if (!AdaptiveExpansionApplied)
                    {
                        // Marking the entry initialized lets TryGetNominalValue report the gain
                        // entry, which starts uninitialized.
                        value.NominalValue = instrumentValue;
                        value.IsInitialized = true;
                    }
                }
            }
        }

        /// <summary>
        /// Brings one memory's cache in line with freshly read instrument data, then clears its
        /// dirty and pending-recalculation flags.
        /// </summary>
        public void RefreshAfterInstrumentRead(MemoryTypeID memoryType)
        {
            // Maps the incoming memory type through the instrument before the cache lookup;
            // memories that are not cached are ignored.
            memoryType = _instrument.GetMemoryType(memoryType);

            if (!_cachedValues.ContainsKey(memoryType))
            {
                return;
            }

            bool valuesChanged = false;

            var acoustic = IsAcoustic(memoryType);

            foreach (var channelParameters in _cachedValues[memoryType])
            {
                // With adaptive expansion applied on an acoustic memory, nominals are derived
                // backwards from the cached instrument values. Otherwise both values are reloaded
                // from the instrument and end up equal.
                if (acoustic && AdaptiveExpansionApplied)
                {
                    // We can only do the calculations on analog instruments, OSP is read-only and 
                    // performing the calculation here could result in the OSP being treated as user fitting
                    // if adaptation gets triggered by some other means than an expansion parameter is written.
                    bool valueChanged = InitializeNominalGain(memoryType, channelParameters.Key, channelParameters.Value);
                    // Accumulates across channels so that ValuesChanged fires at most once per
                    // refresh, and only when a reconstructed nominal differs; the reload path
                    // never raises it.
                    valuesChanged |= valueChanged;
                }
                else
                {
                    // Initialize both nominal and instrument values 
                    InitializeFromInstrumentValues(memoryType, channelParameters.Key, channelParameters.Value);
                }
            }

            if (valuesChanged)
            {
                OnValuesChanged();
            }

            // We were refreshed, just initialized, so the dirty flags are not set anymore
            SetAllDirtyFlagsForMemory(memoryType, false);
        }

        /// <summary>
        /// Fails while the entry is uninitialized, so callers do not read a nominal that was never
        /// set.
        /// </summary>
        public bool TryGetNominalValue(MemoryTypeID memoryType, ParamIdentifier parameterIdentifier, int channel, out double nominalValue)
        {
            if (_cachedValues.ContainsKey(memoryType) &&
                _cachedValues[memoryType].ContainsKey(channel) && IsAcoustic(memoryType))
            {
                var value = _cachedValues[memoryType][channel][parameterIdentifier];
                if (value != null && value.IsInitialized)
                {
                    nominalValue = value.NominalValue;
                    return true;
                }
            }

            nominalValue = 0;
            return false;
        }

        /// <summary>
        /// Invalidates the cached expansion values when a compression or expansion parameter is
        /// written. Only the expansion-parameter group stores the passed nominal, and identifiers
        /// not listed in the switch are ignored.
        /// </summary>
        public void SetNominalValue(MemoryTypeID memoryType, ParamIdentifier parameterIdentifier, int channel, double nominalValue)
        {
            if (_cachedValues.ContainsKey(memoryType) &&
                _cachedValues[memoryType].ContainsKey(channel) && IsAcoustic(memoryType))
            {
                // The first group holds the compression settings that the expansion values are
                // calculated from; the second holds the expansion settings themselves.
                switch (parameterIdentifier)
                {
                    case ParamIdentifier.HearingAids_HearingAidsDefineAdaptiveExpansion_CompressionThr:
                    case ParamIdentifier.HearingAids_HearingAidsDefineAdaptiveExpansion_GainAtCompressionThr:
                    case ParamIdentifier.HearingAids_HearingAidsDefineAdaptiveExpansion_AdaptiveExpansionRatio:
                    case ParamIdentifier.HearingAids_ExpandoCompress_SwitchpointThr:
                    case ParamIdentifier.HearingAids_ExpandoCompress_SwitchpointGain:
                    case ParamIdentifier.HearingAids_ExpandoCompress_Ratio:
                        // WDRC root parameters were changed, the expansion needs to be recalculated
                        if (AdaptiveExpansionApplied)
                        {
                            // If adaptive expansion is applied, the change to the WDRC parameters invalidates the current expansion values in the cache,
                            // as the next GetAcousticDeviceParameters may induce recalculation. 

                            // Mark the invalidated values as dirty if adaptive expansion already applied in RIE
                            _cachedValues[memoryType][channel][_expansionThresholdParameter].IsDirty = true;
                            _cachedValues[memoryType][channel][_gainAtExpansionThresholdParameter].IsDirty = true;
                            // With adaptive expansion applied, only this memory and channel is
                            // invalidated, and the recalculation waits for the next
                            // TryGetInstrumentValue or EnsureAdaptationHasRun.
                            _cachedValues[memoryType][channel].DoesExpansionAlgorithmNeedToRun = true;

                            // No need to set any nominal value, as we don't have them and can't keep track of them.
                            // On next RIE fetch, this is to be fetched and when passed back to RIE, will be calculated using the current WDRC values.
                            return;
                        }
                        else
                        {
                            // We're not using RIE adaptation, expansion values can be expected by RIE, so mark as dirty
                            SetAllDirtyFlags(true);
                        }
                        // Without adaptive expansion, every channel of every acoustic cached
                        // memory is flagged, and no nominal is stored for this group.
                        break;

                    case ParamIdentifier.HearingAids_HearingAidsDefineAdaptiveExpansion_AdaptiveExpansionThr:
                    case ParamIdentifier.HearingAids_HearingAidsDefineAdaptiveExpansion_GainAtAdaptiveExpansionThr:
                    case ParamIdentifier.HearingAids_ExpandoCompress_Slope:
                    case ParamIdentifier.HearingAids_ExpandoCompress_KneepointGain:
                        // When expansion parameters are written, we mark the dependent
                        // IL as obsolete and require recalculation before next fetch
                        if (AdaptiveExpansionApplied)
                        {
                            // Same invalidation as the compression group, but here the new nominal
                            // is also kept.
                            _cachedValues[memoryType][channel][_expansionThresholdParameter].IsDirty = true;
                            _cachedValues[memoryType][channel][_gainAtExpansionThresholdParameter].IsDirty = true;
                            _cachedValues[memoryType][channel].DoesExpansionAlgorithmNeedToRun = true;
                        }
                        else
                        {
                            SetAllDirtyFlags(true);
                        }

                        // RunCalculationIfNeeded later replaces this nominal with the instrument's
                        // current parameter value before it calculates.
                        _cachedValues[memoryType][channel][parameterIdentifier].NominalValue = nominalValue;
                        break;
                }
            }
        }

        /// <summary>
        /// In passthrough mode every cached parameter reports the passthrough-as-dirty setting
        /// instead of its own flag. Uncached, non-acoustic or other parameters return false.
        /// </summary>
        public bool IsDirtyFlagSet(MemoryTypeID memoryType, ParamIdentifier parameterIdentifier, int channel)
        {
            if (_cachedValues.ContainsKey(memoryType) &&
                _cachedValues[memoryType].ContainsKey(channel) && IsAcoustic(memoryType))
            {
                var value = _cachedValues[memoryType][channel][parameterIdentifier];
                if (value != null)
                {
                    return _passthroughMode ? _passthroughAsDirty : value.IsDirty;
                }
            }

            return false;
        }

        /// <summary>
        /// Clears only this parameter's dirty flag; a pending recalculation for its channel stays
        /// pending.
        /// </summary>
        public void ClearDirtyFlag(
            MemoryTypeID memoryType,
            ParamIdentifier parameterIdentifier,
            int channel)
        {
            if (_cachedValues.ContainsKey(memoryType) &&
                _cachedValues[memoryType].ContainsKey(channel) && IsAcoustic(memoryType))
            {
                var value = _cachedValues[memoryType][channel][parameterIdentifier];

                if (value != null)
                {
                    value.IsDirty = false;
                }
            }
        }

        /// <summary>
        /// Flags every channel of every acoustic cached memory as dirty and needing recalculation;
        /// SetAllDirtyFlagsForMemory skips the non-acoustic ones.
        /// </summary>
        public void MarkAsAdaptationPending()
        {
            foreach (var memoryType in _cachedValues.Keys)
            {
                SetAllDirtyFlagsForMemory(memoryType, true);
            }
        }

        /// <summary>
        /// Runs every pending recalculation in acoustic memories so the instrument values are
        /// current before they are read in bulk.
        /// </summary>
        public void EnsureAdaptationHasRun()
        {
            if (_passthroughMode)
            {
                return;
            }

            // Channels of non-acoustic memories keep their pending flag.
            foreach (var valuesPerMemory in _cachedValues.Where(mem => IsAcoustic(mem.Key)))
            {
                foreach (var valuesPerChannel in valuesPerMemory.Value)
                {
                    RunCalculationIfNeeded(valuesPerMemory.Key, valuesPerChannel.Key);
                }
            }
        }

        /// <summary>
        /// True when this memory's expansion values are translated here: passthrough is off, the
        /// memory is cached, and it is acoustic.
        /// </summary>
        public bool IsAdaptedMemory(MemoryTypeID memoryType)
        {
            return !_passthroughMode && _cachedValues.ContainsKey(memoryType) && IsAcoustic(memoryType);
        }

        /// <summary>
        /// Only the expansion threshold and its gain count as adapted; compression parameters
        /// always return false.
        /// </summary>
        public bool IsAdaptedParameter(MemoryTypeID memoryType, ParamIdentifier parameterIdentifier, int channel)
        {
            return !_passthroughMode &&
                _cachedValues.ContainsKey(memoryType) &&
                _cachedValues[memoryType].ContainsKey(channel) && IsAcoustic(memoryType) &&
                (parameterIdentifier == _expansionThresholdParameter || parameterIdentifier == _gainAtExpansionThresholdParameter);
        }

        public void EnablePassthroughMode(bool enable, bool treatPassthroughParametersAsDirty = false)
        {
            _passthroughMode = enable;
            // Disabling passthrough also resets the dirty override, so the override cannot carry
            // over into the next enable.
            _passthroughAsDirty = _passthroughMode && treatPassthroughParametersAsDirty;
        }

        /// <summary>
        /// Lazy iterator that yields two entries per channel, threshold then gain, checking
        /// acoustic state during enumeration. It runs no pending recalculation, so instrument
        /// values are those of the last calculation unless EnsureAdaptationHasRun was called first.
        /// </summary>
        public IEnumerable<AdaptedParameterValue> GetCurrentValues()
        {
            foreach (var valuesPerMemory in _cachedValues)
            {
                if (IsAcoustic(valuesPerMemory.Key))
                {
                    foreach (var valuesPerChannel in valuesPerMemory.Value)
                    {
                        var thresholdValue = valuesPerChannel.Value[_expansionThresholdParameter];
                        var gainValue = valuesPerChannel.Value[_gainAtExpansionThresholdParameter];

                        yield return new AdaptedParameterValue
                        {
                            MemoryType = valuesPerMemory.Key,
                            ParamIdentifier = _expansionThresholdParameter,
                            Channel = valuesPerChannel.Key,
                            NominalValue = thresholdValue.NominalValue,
                            InstrumentValue = thresholdValue.InstrumentValue
                        };

                        yield return new AdaptedParameterValue
                        {
                            MemoryType = valuesPerMemory.Key,
                            ParamIdentifier = _gainAtExpansionThresholdParameter,
                            Channel = valuesPerChannel.Key,
                            NominalValue = gainValue.NominalValue,
                            InstrumentValue = gainValue.InstrumentValue
                        };
                    }
                }
            }
        }

        /// <summary>
        /// Expects the memory type and channel to be cached; the dictionary indexers throw
        /// otherwise, so callers check first.
        /// </summary>
        private void RunCalculationIfNeeded(MemoryTypeID memoryType, int channel)
        {
            if (_cachedValues[memoryType][channel].DoesExpansionAlgorithmNeedToRun)
            {
                // Get current instrument values which are dependent and should be recalculated here
                var expansionThrValue = _cachedValues[memoryType][channel][_expansionThresholdParameter];
                // The nominals are taken from the instrument's current parameter values, not from
                // the cache, and become the input to the calculation.
                expansionThrValue.NominalValue = _instrument.GetParamValue(memoryType, _expansionThresholdParameter, channel);

                var gainAtExpansionThrValue = _cachedValues[memoryType][channel][_gainAtExpansionThresholdParameter];
                gainAtExpansionThrValue.NominalValue = _instrument.GetParamValue(memoryType, _gainAtExpansionThresholdParameter, channel);

                // Run the algorithm to recalculate instrument values
                CalculateNewExpansionValues(memoryType, channel, expansionThrValue, gainAtExpansionThrValue);

                // Cleared after the calculation so later reads reuse the result until something
                // flags the channel again.
                _cachedValues[memoryType][channel].DoesExpansionAlgorithmNeedToRun = false;

                // Once we've recalculated the AdaptiveExpansion instrument values and were not passthrough mode, 
                // we know we are driven by RIE adaptive expansion calculation
                AdaptiveExpansionApplied = true;
            }
        }

        /// <summary>
        /// Sets both dirty flags and the recalculation flag for every channel of one memory; does
        /// nothing if the memory is uncached or not acoustic.
        /// </summary>
        private void SetAllDirtyFlagsForMemory(MemoryTypeID memoryType, bool flag)
        {
            if (_cachedValues.ContainsKey(memoryType) && IsAcoustic(memoryType))
            {
                foreach (var valuesPerChannel in _cachedValues[memoryType])
                {
                    valuesPerChannel.Value[_expansionThresholdParameter].IsDirty = flag;
                    valuesPerChannel.Value[_gainAtExpansionThresholdParameter].IsDirty = flag;
                    valuesPerChannel.Value.DoesExpansionAlgorithmNeedToRun = flag;
                }
            }
        }

        /// <summary>
        /// Same as SetAllDirtyFlagsForMemory, but applied to every acoustic cached memory.
        /// </summary>
        private void SetAllDirtyFlags(bool flag)
        {
            foreach (var valuesPerMemory in _cachedValues)
            {
                if (IsAcoustic(valuesPerMemory.Key))
                {
                    foreach (var valuesPerChannel in valuesPerMemory.Value)
                    {
                        valuesPerChannel.Value[_expansionThresholdParameter].IsDirty = flag;
                        valuesPerChannel.Value[_gainAtExpansionThresholdParameter].IsDirty = flag;
                        valuesPerChannel.Value.DoesExpansionAlgorithmNeedToRun = flag;
                    }
                }
            }
        }

        /// <summary>
        /// Builds the cache for a fixed list of analog and digital memory types, with one entry per
        /// channel from startChannel to endChannel inclusive. If startChannel exceeds endChannel, a
        /// memory gets an empty channel map.
        /// </summary>
        private void Initialize(int startChannel, int endChannel)
        {
            var instrumentMemoryTypes = new[]
            {
                MemoryTypeID.ANALOG_HA1,
                MemoryTypeID.ANALOG_HA2,
                MemoryTypeID.ANALOG_HA3,
                MemoryTypeID.ANALOG_HA4,
                MemoryTypeID.DigitalMem1,
                MemoryTypeID.DIGITAL_HA1
            };

            // Initialize cache
            foreach (var memoryType in instrumentMemoryTypes)
            {
                // A memory is cached only if the instrument defines the expansion threshold for
                // it, and only channel 0 is checked.
                if (_instrument.GetParamDefinition(memoryType, _expansionThresholdParameter, 0) != null)
                {
                    _cachedValues[memoryType] = new Dictionary<int, ExpansionParameters>();

                    for (var channel = startChannel; channel <= endChannel; channel++)
                    {
                        var value = new ExpansionParameters(
                            _expansionThresholdParameter,
                            _gainAtExpansionThresholdParameter);

                        _cachedValues[memoryType][channel] = value;

                        // Starts each channel with the nominal equal to the instrument value read
                        // from the device.
                        InitializeFromInstrumentValues(memoryType, channel, value);
                    }
                }
            }

            // Mark values as dirty, this will trigger initial recalculation
            MarkAsAdaptationPending();
        }

        /// <summary>
        /// Derives the instrument threshold and gain from the nominal pair and the compression
        /// settings, writing them into the passed entries. If the compression slope is infinite or
        /// NaN, the nominals are copied unchanged.
        /// </summary>
        private void CalculateNewExpansionValues(
            MemoryTypeID memoryType,
            int channel,
            ParameterValue expansionThresholdValue,
            ParameterValue gainAtExpansionThresholdValue)
        {
            var expansionRatio = _instrument.GetParamValue(memoryType, _expansionRatioParameter, channel);
            var compressionThreshold = _instrument.GetParamValue(memoryType, _compressionThresholdParameter, channel);
            var gainAtCompressionThreshold = _instrument.GetParamValue(memoryType, _gainAtCompressionThresholdParameter, channel);

            // With ratio r, gainAtLowLevel is 10 - 10r and slopeAtHighLevel is 1/r - 1; for r =
            // 0.5 these are 5 and 1.
            var gainAtLowLevel = (-10 * expansionRatio) + 10;
            var slopeAtHighLevel = (1 / expansionRatio) - 1;

            // Slope from the nominal expansion point to the compression point; equal thresholds
            // give infinity or NaN, which the check below skips. Example: nominal threshold 30
            // with gain 20 and compression threshold 50 with gain 30 give (30 - 20) / (50 - 30) =
            // 0.5.
            var compressionGain = (gainAtCompressionThreshold
                - gainAtExpansionThresholdValue.NominalValue) /
                (compressionThreshold - expansionThresholdValue.NominalValue);

            var expansionThreshold = expansionThresholdValue.NominalValue;
            var gainAtExpansionThr = gainAtExpansionThresholdValue.NominalValue;

            if (!double.IsInfinity(compressionGain) && !double.IsNaN(compressionGain))
            {
                // Math.Max keeps the divisor positive: a zero or negative difference becomes
                // double.Epsilon, so the quotient grows huge or infinite and is caught below.
                // Continuing the example: 30 + 5 / (1 - 0.5) = 40.
                expansionThreshold = expansionThresholdValue.NominalValue + (gainAtLowLevel
                    / Math.Max(double.Epsilon, slopeAtHighLevel - compressionGain));

                // An overflow falls back to the nominal threshold.
                if (double.IsInfinity(expansionThreshold) || double.IsNaN(expansionThreshold))
                {
                    expansionThreshold = expansionThresholdValue.NominalValue;
                }

                // Clamps the result to the range from the nominal threshold to the compression
                // threshold; 40 lies within 30 to 50 and is kept.
                if (expansionThreshold < expansionThresholdValue.NominalValue)
                {
                    expansionThreshold = expansionThresholdValue.NominalValue;
                }
                else if (expansionThreshold > compressionThreshold)
                {
                    expansionThreshold = compressionThreshold;
                }

                // Moves the gain along the same slope: 20 + 0.5 * (40 - 30) = 25, so the
                // instrument pair becomes 40 and 25.
                gainAtExpansionThr = gainAtExpansionThresholdValue.NominalValue +
                    (compressionGain * (expansionThreshold - expansionThresholdValue.NominalValue));
            }

            expansionThresholdValue.InstrumentValue = expansionThreshold;
            gainAtExpansionThresholdValue.InstrumentValue = gainAtExpansionThr;
        }

        /// <summary>
        /// Inverse of CalculateNewExpansionValues: estimates the nominal pair from the instrument
        /// pair. It moves them only when the slope to the compression point is finite and zero or
        /// negative; otherwise the nominals equal the instrument values.
        /// </summary>
        private void ReconstructNominalExpansionParameters(
            double expansionThresholdActual,
            double gainAtExpansionThresholdActual,
            double compressionThreshold,
            double gainAtCompressionThreshold,
            double expansionRatio,
            out double expansionThresholdNominal,
            out double gainAtExpansionThresholdNominal)
        {
             // Our best guess for nominal values is to move whatever actual value we got from device back to the level where expansion would start
            expansionThresholdNominal = expansionThresholdActual;

            // Same ratio terms as in CalculateNewExpansionValues; for r = 2 they are -10 and -0.5.
            double gainAtLowLevel = (-10 * expansionRatio) + 10;
            double slopeAtHighLevel = (1 / expansionRatio) - 1;

            // Slope of expansion curve, expressed in "gain", higher levels mean the expansion is larger
            var compressionGain = (gainAtCompressionThreshold - gainAtExpansionThresholdActual) / (compressionThreshold - expansionThresholdActual);

            // If the calculated compression gain is sensible
            if (compressionGain <= 0 && !double.IsInfinity(compressionGain) && !double.IsNaN(compressionGain))
            {
                // Example: instrument threshold 40 with gain 30, compression threshold 50 with
                // gain 20, and r = 2 give a slope of (20 - 30) / (50 - 40) = -1. The nominal
                // threshold is then 40 - (-10 / (-0.5 + 1)) = 60.
                expansionThresholdNominal = expansionThresholdActual - (gainAtLowLevel / Math.Max(double.Epsilon, slopeAtHighLevel - compressionGain));
            }

            // This parameter is normally of little practical value, but there could be some consumers of it in the old FM. 
            // This approximates the value as it would be the same as the Instrument value, i.e. the expansion never gets to apply.
            gainAtExpansionThresholdNominal = gainAtExpansionThresholdActual;

            // If the calculated compression gain is sensible
            if (compressionGain <= 0 && !double.IsInfinity(compressionGain) && !double.IsNaN(compressionGain))
            {
                // Continuing the example: 30 + (-1) * (60 - 40) = 10.
                gainAtExpansionThresholdNominal = gainAtExpansionThresholdActual + (compressionGain * (expansionThresholdNominal - expansionThresholdActual));
            }
        }

        /// <summary>
        /// Rebuilds both nominals from the cached instrument values and the instrument's current
        /// compression settings, marks both initialized, and reports whether either nominal
        /// changed.
        /// </summary>
        private bool InitializeNominalGain(MemoryTypeID memoryType, int channel, ExpansionParameters parameters)
        {
            var expansionRatio = _instrument.GetParamValue(memoryType, _expansionRatioParameter, channel);
            var compressionThreshold = _instrument.GetParamValue(memoryType, _compressionThresholdParameter, channel);
            var gainAtCompressionThreshold = _instrument.GetParamValue(memoryType, _gainAtCompressionThresholdParameter, channel);

            var expansionThrValue = parameters[_expansionThresholdParameter];
            var gainAtExpansionThrValue = parameters[_gainAtExpansionThresholdParameter];

            double newExpansionThrNominalValue = expansionThrValue.InstrumentValue;
            double newGainAtExpansionThrNominalValue = gainAtExpansionThrValue.InstrumentValue;

            ReconstructNominalExpansionParameters(
                expansionThrValue.InstrumentValue,
                gainAtExpansionThrValue.InstrumentValue,
                compressionThreshold,
                gainAtCompressionThreshold,
                expansionRatio,
                out newExpansionThrNominalValue,
                out newGainAtExpansionThrNominalValue);

            // Compared before assigning so the caller can decide whether to raise ValuesChanged;
            // any exact floating-point difference counts as a change.
            var valueChanged = newGainAtExpansionThrNominalValue != gainAtExpansionThrValue.NominalValue;

            gainAtExpansionThrValue.NominalValue = newGainAtExpansionThrNominalValue;
            gainAtExpansionThrValue.IsInitialized = true;

            valueChanged |= newExpansionThrNominalValue != expansionThrValue.NominalValue;

            expansionThrValue.NominalValue = newExpansionThrNominalValue;
            expansionThrValue.IsInitialized = true;

            return valueChanged;
        }

        /// <summary>
        /// Reads both parameters from the instrument and sets each nominal equal to its instrument
        /// value; IsInitialized and the dirty flags are left as they are.
        /// </summary>
        private void InitializeFromInstrumentValues(MemoryTypeID memoryType, int channel, ExpansionParameters parameters)
        {
            // Initialize to the "low level":
            var expansionThrValue = parameters[_expansionThresholdParameter];

            expansionThrValue.InstrumentValue = _instrument.GetParamValue(
                memoryType,
                _expansionThresholdParameter,
                channel);
            expansionThrValue.NominalValue = expansionThrValue.InstrumentValue;

            var gainAtExpansionThrValue = parameters[_gainAtExpansionThresholdParameter];

            gainAtExpansionThrValue.InstrumentValue = _instrument.GetParamValue(
                memoryType,
                _gainAtExpansionThresholdParameter,
                channel);

            gainAtExpansionThrValue.NominalValue = gainAtExpansionThrValue.InstrumentValue;
        }

        /// <summary>
        /// Decides whether a memory is in a state where expansion values apply, using the target
        /// environment when the memory's environment has not changed yet.
        /// </summary>
        private bool IsAcoustic(MemoryTypeID memoryType)
        {
            // This index is used both to find the persisted memory and to ask the fitting object
            // for the current environment.
            var memIndex = CommonAdjustmentFunctions.GetMemoryIndex(memoryType);

            // Get persisted value, as memory environment hasnt changed yet
            var persistedMem = _instrument.GetAllMemories().FirstOrDefault(m => m.MemoryIndex == memIndex);

            // Get current state
            var currentMemEnv = ((IFittingMdaV1)_instrument.FittingMDA).GetMemoryEnvironment(memIndex);

            // If the memory was persisted and current state were the same, get target env
            var memEnv = (persistedMem == null || currentMemEnv != persistedMem.MemoryEnvironment)
                ? currentMemEnv
                : persistedMem.TargetMemoryEnvironment;

            // Adaptive expansion values are not available for osp, 
            // freq_response or PEMatching or real ears, in these states we're not allowed to ask for IC thresholds anyway
            return memEnv != MemoryEnvironment.OSP
                && !memEnv.IsNonAcousticEnvironment();
        }

        /// <summary>
        /// Stored on the instrument's fitting object, cast to IFittingMdaV1 on each access, so
        /// every user of that object shares it. RunCalculationIfNeeded sets it to true, and nothing
        /// in this class clears it.
        /// </summary>
        private bool AdaptiveExpansionApplied
        {
            get { return ((IFittingMdaV1)_instrument.FittingMDA).AdaptiveExpansionApplied; }
            set { ((IFittingMdaV1)_instrument.FittingMDA).AdaptiveExpansionApplied = value; }
        }
    }
}
