using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Threading;
using Zenrovio.Framework.Serialization;
using Zenrovio.Dormerex.Engineering.Firmware.Interfaces;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Firmware.Memory.Interfaces;
using Zenrovio.Dormerex.Engineering.Firmware.Specification;

namespace Zenrovio.Dormerex.Engineering.Firmware.Data
{
    /// <summary>
    ///     Class to keep track of the values of parameters specified as a parameter id and channel
    /// </summary>
    public class ParameterValues : IParameterValues, IGpbSerializable, ISetSineGenParameters
    {
        /// <summary>Used to cache and get parameter definitions, special case handling for the read-only parameters</summary>
        private IFirmwareData _firmwareData;

        /// <summary>
        /// Optional remapping between nominal and instrument values. When unset, the
        /// AdaptiveParameterTranslator property substitutes the passthrough instance, so callers
        /// never see null.
        /// </summary>
        private IAdaptiveParameterTranslator _parameterTranslator;

        /// <summary>Contains the value of the parameter and whether it is dirty relative to the memory</summary>
        private StoragePerParameter<FlaggedValue> _digitalValues = new StoragePerParameter<FlaggedValue>();

        /// <summary>Contains the collection of callbacks</summary>
        private StoragePerParameter<List<SettingChanged_EventHandler>> _eventHandlers = new StoragePerParameter<List<SettingChanged_EventHandler>>();

        /// <summary>
        ///     Creates an instance of the ParameterValues class
        /// </summary>
        /// <param name="firmwareData">The firmware object model</param>
        public ParameterValues(IFirmwareData firmwareData)
        {
            _firmwareData = firmwareData;
        }

        /// <summary>
        /// Leaves _firmwareData null, so only the serialization members and plain dictionary reads
        /// work on an instance built this way. Anything that looks up a definition or quantizes
        /// would dereference the null field.
        /// </summary>
        public ParameterValues()
        {
        }

        /// <summary>
        /// Written as field 1 and compared exactly on read. Any change to the per-entry layout in
        /// Serialize must bump this, or older streams will be misread.
        /// </summary>
        private const int Version = 1;
        private const int VersionField = 1;
        private const int DictionaryCountField = 2;

        #region SetSineGenParameters
        /// <summary>
        /// Stores a value decoded from a raw DSP word for a read-only parameter. The entry is
        /// marked dirty so the next memory write picks it up.
        /// </summary>
        public void SetSineGenReadOnlyParams(MemoryTypeID memType, ParamIdentifier paramId, int channel, uint dspValue)
        {
            IParamDefinition paramDefinition = _firmwareData.FirmwareSpecification.GetParamDefinitionNOMASK(memType, paramId, channel);
            IMemoryBlockSpecification memoryBlockSpecification = _firmwareData.FirmwareSpecification.FindMemoryBlockNOMASK(memType);

            // A translation failure still yields a usable value in the exception. That value is
            // stored the same way, so the entry is always written and always left dirty.
            try
            {
                FlaggedValue value = new FlaggedValue {dirtyFlag = true};
                value.value = _firmwareData.FirmwareSpecification.ParamTranslatorFactory.
                        Get(paramDefinition, memType, this).DspToParam(paramDefinition, memoryBlockSpecification, dspValue);
                _digitalValues[memType, paramId, channel] = value;
            }
            catch (TranslationErrorException e)
            {
                FlaggedValue value = new FlaggedValue { dirtyFlag = true };
                value.value = e.Value;
                _digitalValues[memType, paramId, channel] = value;
            }
        }
        #endregion SetSineGenParameters

        #region Internal Calls from Firmware

        /// <summary>
        /// Called when memory is read back. It feeds the decoded instrument value to the translator
        /// first, so the nominal value it asks for next reflects the hardware.
        /// </summary>
        internal void SetValueFromMemoryData(MemoryTypeID memType, IMemoryBlockData memoryData, IParamDefinition param)
        {
            double dspValue;
            try
            {
                dspValue = _firmwareData.FirmwareSpecification.ParamTranslatorFactory.
                    Get(param, memType, this).DspToParam(param, memoryData);
            }
            catch (TranslationErrorException ex)
            {
                // The value carried by the exception is used as if translation had succeeded, so a
                // read never leaves the parameter unset.
                dspValue = ex.Value;
            }
            AdaptiveParameterTranslator.SetInstrumentValue(memType, param.ParameterIdentifier, (int)param.Channel, dspValue);

            // Update values for target parameters, if any, given the actual settings in the memory

            double nominalValue;

            // With the passthrough translator there is no separate nominal value, and the decoded
            // hardware value itself becomes the stored value.
            if (!(AdaptiveParameterTranslator.TryGetNominalValue(memType, param.ParameterIdentifier, (int)param.Channel, out nominalValue)))
                nominalValue = dspValue;

            // Update the nominal value with the quantized value read back from the hardware
            // Reset the dirty flag for the nominal value
            FlaggedValue flaggedValue;
            // The store and clear run only when the value differs or is missing. An entry that
            // already equals the read-back value keeps whatever dirty flag it had.
            if (!_digitalValues.TryGetValue(memType, param.ParameterIdentifier, (int)param.Channel, out flaggedValue) || flaggedValue.value != nominalValue)
            {
                SetValueInDictionary(memType, param.ParameterIdentifier, (int)param.Channel, nominalValue);
                UnSetDirtyFlag(memType, param.ParameterIdentifier, (int)param.Channel);
            }
        }

        /// <summary>
        /// Pushes a pending value into memoryData, but only if either this store or the adaptive
        /// translator marks the parameter dirty. Otherwise memoryData is left untouched.
        /// </summary>
        internal void GetValueAndMemoryWrite(MemoryTypeID memType, IMemoryBlockData memoryData, IParamDefinition param)
        {
            //If the parameter is dirty in the storage dictionary we need to update the memory datas cache. This is an initial write on the Firmware so the dirty values need to find their way to the memoryData cache. From there Firmware will copy it into the memory data new memory block in FirmwareMemory.
            bool isAdaptiveParamDirty = AdaptiveParameterTranslator.IsDirtyFlagSet(memType, param.ParameterIdentifier, (int)param.Channel);
            // A clean parameter is not written, so memoryData keeps its current contents for it.
            if (!IsDirtyFlagSet(memType, param.ParameterIdentifier, (int)param.Channel) && !isAdaptiveParamDirty)
                return;

            // Stays null when the dictionary lookup is skipped or fails. The NaN fallback below
            // then prevents writing a default.
            FlaggedValue memoryFlaggedValue = null;

            // Update values for target parameters, if any, prior to conversion to dsp bitfields
            if ((!param.ReadOnly || (param.ReadOnly && memType == MemoryTypeID.HA_PARAMS_OUT)) && 
                _digitalValues.TryGetValue(memType, param.ParameterIdentifier, (int)param.Channel, out memoryFlaggedValue) || isAdaptiveParamDirty)
            {
                // By C# precedence the condition reads as ((writable or HA_PARAMS_OUT) and cached)
                // or adaptive-dirty. An adaptive-dirty parameter enters even without a cached
                // entry.
                double value;
                if (AdaptiveParameterTranslator.TryGetInstrumentValue(memType, param.ParameterIdentifier, (int)param.Channel, out value))
                {
                    // Quantize the output to the boundaries of the target parameter
                    value = Quantize(memType, _firmwareData.GetParamDefinition(memType, param.ParameterIdentifier, (int)param.Channel), value);
                    // The quantized instrument value is stored back, so the translator holds
                    // exactly what was written to the DSP.
                    AdaptiveParameterTranslator.SetInstrumentValue(memType, param.ParameterIdentifier, (int)param.Channel, value);
                }
                else
                {
                    // NaN marks "nothing to write" for the check below.
                    value = memoryFlaggedValue != null ? memoryFlaggedValue.value : double.NaN;
                }

                // Do not attempt to write a quantized value if the parameter is not present in the cache, as that produces a default value instead
                if (!Double.IsNaN(value))
                {
                    // Write the quantized value to the hardware
                    _firmwareData.FirmwareSpecification.ParamTranslatorFactory.
                                  Get(param, memType, this).ParamToDsp(param, memoryData, value);
                    // Both dirty flags are cleared only after a successful ParamToDsp. If it
                    // throws, both stay set and the write is retried next time.
                    AdaptiveParameterTranslator.ClearDirtyFlag(memType, param.ParameterIdentifier, (int)param.Channel);
                    // Don't clear the dirty flag for the target parameter
                    // unless it was in the cache to be written to hardware
                    UnSetDirtyFlag(memType, param.ParameterIdentifier, (int)param.Channel);
                }
            }
        }
        #endregion Internal Calls from Firmware

        #region IParameterValues members

        /// <summary>
        ///     Gets the Firmware this ParameterValues is associated with
        /// </summary>
        public IFirmwareData FirmwareData
        {
            get { return _firmwareData; }
        }

        /// <summary>
        /// Gets or sets the object used for remapping parameter values from the mixed into the target
        /// </summary>
        public IAdaptiveParameterTranslator AdaptiveParameterTranslator
        {
            // Falls back to the passthrough instance, so members using this property need no null
            // checks.
            get { return _parameterTranslator ?? PassthroughAdaptiveParameterTranslator.Instance; }
            set
            {
                // Unhooks the old translator before replacing it, so its ValuesChanged no longer
                // reaches this instance.
                if (_parameterTranslator != null)
                    _parameterTranslator.ValuesChanged -= ParameterTranslatorOnValuesChanged;
                _parameterTranslator = value;
                // Setup nominal parameter values
                if (_parameterTranslator != null)
                {
                    _parameterTranslator.ValuesChanged += ParameterTranslatorOnValuesChanged;
                    // Seeds the store with the new translator's nominal values at once, instead of
                    // waiting for its first ValuesChanged.
                    SetNominalParameterValues();
                }
            }
        }

        private void ParameterTranslatorOnValuesChanged(object sender, EventArgs eventArgs)
        {
            SetNominalParameterValues();
        }

        /// <summary>
        /// Each nominal value from the translator is validated, quantized and stored, and then
        /// marked clean. These values are treated as already matching the device, so they are not
        /// written back.
        /// </summary>
        private void SetNominalParameterValues()
        {
            foreach (var value in AdaptiveParameterTranslator.GetCurrentValues())
            {
                var paramDef = _firmwareData.GetParamDefinition(value.MemoryType, value.ParamIdentifier,
                                                                value.Channel);
                SetValidatedValueInDictionary(value.MemoryType, paramDef, value.ParamIdentifier,
                                              value.Channel, value.NominalValue);
                // Only the given entry is cleared. Dependents set by
                // SetValidatedValueInDictionary, and any HA_PARAMS_IN/HA_STATUS_IN mirror that
                // shares the same FlaggedValue, keep their own flags.
                UnSetDirtyFlag(value.MemoryType, value.ParamIdentifier, value.Channel);
            }
        }


        /// <summary>
        ///     Gets the current parameter value
        /// </summary>
        /// <param name="memType">The memory type identifier</param>
        /// <param name="paramId">The parameter identifier</param>
        /// <param name="channel">The destination channel, this is important for feature blocks</param>
        /// <returns>The current working value of the parameter</returns>
        public double GetParamValue(MemoryTypeID memType, ParamIdentifier paramId, int channel)
        {
            // Order of fallbacks: stored value, then quantized default for writable parameters,
            // then the raw default for three named outputs, then a decode of DSP value 0.
            FlaggedValue flaggedValue;

            if (_digitalValues.TryGetValue(memType, paramId, channel, out flaggedValue))
            {
                return flaggedValue.value;
            }

            IParamDefinition paramDef = _firmwareData.GetParamDefinition(memType, paramId, channel);
            if (paramDef == null)
            {
                throw new NullReferenceException(
                    string.Format(CultureInfo.InvariantCulture,
                                  "Unable to _firmwareData.GetParamDefinition(memType:{0}, paramId:{1}, channel:{2})",
                                  memType, paramId, channel));
            }

            if (!paramDef.ReadOnly)
            {
                // The default is quantized, so an unset parameter reads the same as it would once
                // written and read back.
                return Quantize(memType, paramDef, paramDef.Default);
            }

            // Special case readonly params
            if (paramId == ParamIdentifier.CHECKSUM_OUT || paramId == ParamIdentifier.CROSS_OVER_FREQ_OUT
                                                        || paramId == ParamIdentifier.PGA_GAIN_OUT)
            {
                return paramDef.Default;
            }

            double value;
            IMemoryBlockSpecification memoryBlockSpecification =
                _firmwareData.FirmwareSpecification.FindMemoryBlockNOMASK(memType);
            try
            {
                // A read-only parameter that was never set is reported as the decode of a zero DSP
                // word. On translation failure the exception's value is used instead.
                value = _firmwareData.FirmwareSpecification.ParamTranslatorFactory.Get(paramDef, memType, this).
                                      DspToParam(paramDef, memoryBlockSpecification, 0);
            }
            catch (TranslationErrorException ex)
            {
                value = ex.Value;
            }
            return value;
        }

        /// <summary>
        /// Same as SetParamValue except there is no read-only check, so it can write output
        /// parameters. Out-of-range values still throw.
        /// </summary>
        public double SetParamValueOverrideReadOnly(MemoryTypeID memType, ParamIdentifier paramId, int channel, double newValue)
        {
            IParamDefinition paramDef = _firmwareData.GetParamDefinition(memType, paramId, channel);
            if (paramDef == null)
            {
                throw new ParamDefNotFoundException(memType, paramId, channel);
            }

            // Writes are always retrieved in DSP format so please check range in this format
            double validRangeVal;
            // IsValidValue may adjust the value it returns. validRangeVal, not newValue, is what
            // gets stored.
            if (!paramDef.IsValidValue(newValue, out validRangeVal))
            {
                throw new OutOfBoundsException(
                    String.Format(
                        CultureInfo.InvariantCulture,
                        "ParameterValues.SetParamValue: Value out of Bounds.  The {5}.{0}[{4}] parameter is being set to {1} but the range is {2} to {3}.",
                        paramDef.ParameterIdentifier,
                        newValue,
                        paramDef.MinValue,
                        paramDef.MaxValue,
                        channel,
                        memType),
                    paramDef.ParameterIdentifier,
                    (newValue > paramDef.MaxValue),
                    newValue > paramDef.MaxValue
                        ? paramDef.MaxValue
                        : paramDef.MinValue);
            }
            return SetValidatedValueInDictionary(memType, paramDef, paramId, channel, validRangeVal);
        }

        /// <summary>
        /// Like SetParamValue, but an out-of-range value is clamped to MaxValue when above it and
        /// to MinValue otherwise. Anything rejected that is not above the maximum is clamped to
        /// MinValue.
        /// </summary>
        public double SetParamValueClipIfOutOfBounds(MemoryTypeID memType, ParamIdentifier paramId, int channel, double newValue)
        {
            IParamDefinition paramDef = _firmwareData.GetParamDefinition(memType, paramId, channel);
            if (paramDef == null)
            {
                throw new ParamDefNotFoundException(memType, paramId, channel);
            }

            if (paramDef.ReadOnly)
            {
                throw new WriteToReadOnlyException("ParameterValues.SetParamValue: ", paramDef.ParameterIdentifier);
            }

            // Writes are always retrieved in DSP format so please check range in this format
            double validRangeVal;
            if (!paramDef.IsValidValue(newValue, out validRangeVal))
            {
                validRangeVal = newValue > paramDef.MaxValue
                    ? paramDef.MaxValue
                    : paramDef.MinValue;
            }

            return SetValidatedValueInDictionary(memType, paramDef, paramId, channel, validRangeVal);
        }

        /// <summary>
        ///     Sets the current parameter value
        /// </summary>
        /// <param name="memType">The memory type identifier</param>
        /// <param name="paramId">The parameter identifier</param>
        /// <param name="channel">The destination channel, this is important for feature blocks</param>
        /// <param name="newValue">The current working value of the parameter</param>
        /// <returns>The new value of the parameter</returns>
        public double SetParamValue(MemoryTypeID memType, ParamIdentifier paramId, int channel, double newValue)
        {
            IParamDefinition paramDef = _firmwareData.GetParamDefinition(memType, paramId, channel);
            if (paramDef == null)
            {
                throw new ParamDefNotFoundException(memType, paramId, channel);
            }

            if (paramDef.ReadOnly)
            {
                throw new WriteToReadOnlyException("ParameterValues.SetParamValue: ", paramDef.ParameterIdentifier);
            }

            // Writes are always retrieved in DSP format so please check range in this format
            double validRangeVal;
            if (!paramDef.IsValidValue(newValue, out validRangeVal))
            {
                throw new OutOfBoundsException(
                    String.Format(
                        CultureInfo.InvariantCulture,
                        "ParameterValues.SetParamValue: Value out of Bounds.  The {5}.{0}[{4}] parameter is being set to {1} but the range is {2} to {3}.",
                        paramDef.ParameterIdentifier,
                        newValue,
                        paramDef.MinValue,
                        paramDef.MaxValue,
                        channel,
                        memType),
                    paramDef.ParameterIdentifier,
                    (newValue > paramDef.MaxValue),
                    newValue > paramDef.MaxValue
                        ? paramDef.MaxValue
                        : paramDef.MinValue);
            }

            return SetValidatedValueInDictionary(memType, paramDef, paramId, channel, validRangeVal);
        }

        /// <summary>
        ///     Subscribe to getting callbacks on parameter value change
        /// </summary>
        /// <param name="memType">The memory type identifier</param>
        /// <param name="paramId">The parameter identifier</param>
        /// <param name="channel">The destination channel, this is important for feature blocks</param>
        /// <param name="eventHandler">Delegate to be called when setting notifications specified by the parameter</param>
        public void SubscribeToValueChanged(MemoryTypeID memType, ParamIdentifier paramId, int channel,
                                            SettingChanged_EventHandler eventHandler)
        {
            // The same handler can be added twice and is then called twice. Handlers are never
            // removed.
            List<SettingChanged_EventHandler> handlers;
            if (!_eventHandlers.TryGetValue(memType, paramId, channel, out handlers))
            {
                handlers = new List<SettingChanged_EventHandler>();
                _eventHandlers[memType, paramId, channel] = handlers;
            }

            handlers.Add(eventHandler);
        }

        /// <summary>
        /// Get the value of the param only if it has been set before
        /// </summary>
        /// <returns>true if it the param was there false if not</returns>
        public bool GetParamValue_OnlyIfPreviouslySet(MemoryTypeID memType, ParamIdentifier paramId, int channel, out double value)
        {
            FlaggedValue flaggedValue;
            if (_digitalValues.TryGetValue(memType, paramId, channel, out flaggedValue))
            {
                value = flaggedValue.value;
                return true;
            }

            value = 0;
            return false;
        }

        /// <summary>
        /// Set all exposed fitting fields to their current default values
        /// </summary>
        public void SetParametersToDefault(MemoryTypeID memType)
        {
            // A memory type with no parameter collection is left unchanged.
            IParameterCollection parameterDefinitions = _firmwareData.GetParameterCollection(memType);
            if (parameterDefinitions != null)
            {
                foreach (IParamDefinition paramDef in parameterDefinitions.ParameterDefinitionList)
                {
                    // We should not default Sine Gen params, which is indentified with ReadOnly
                    if (paramDef.ReadOnly) continue;

                    // Quantize output as this may be called without getpostcompensateddata
                    // or getHardwareWritableData beng called to quantize
                    double quantizedValue = Quantize(memType, paramDef, paramDef.Default);
                    FlaggedValue flaggedValue;
                    // Skipping unchanged values avoids raising change events and dirtying entries
                    // that already hold the default.
                    if (!_digitalValues.TryGetValue(memType, paramDef.ParameterIdentifier, (int)paramDef.Channel, out flaggedValue)
                        || flaggedValue.value != quantizedValue)
                    {
                        SetValueInDictionary(memType, paramDef.ParameterIdentifier, (int)paramDef.Channel, quantizedValue);
                    }
                }
            }
        }

        #endregion IParameterValues members

        #region Add/SetValue to the dictionaries

        /// <summary>
        /// Stores the quantized value and then overwrites every dependent with that value quantized
        /// to the dependent's own definition. Dependents are always rewritten and notified, even
        /// when the main value did not change.
        /// </summary>
        private double SetValidatedValueInDictionary(MemoryTypeID memType, IParamDefinition paramDef, ParamIdentifier paramId, int channel, double validatedValue)
        {
            FlaggedValue flaggedValue;
            double newValue = Quantize(memType, paramDef, validatedValue);
            if (!_digitalValues.TryGetValue(memType, paramId, channel, out flaggedValue) || flaggedValue.value != newValue)
            {
                SetValueInDictionary(memType, paramId, channel, newValue);
            }

            // Set the dependents to the quantized value and notify them of the change
            if (paramDef.Dependents != null)
            {
                foreach (int param in paramDef.Dependents)
                {
                    ParamIdentifier depParamID = (ParamIdentifier)param;

                    IParamDefinition depParamDef = _firmwareData.FirmwareSpecification.GetParamDefinitionNOMASK(memType, depParamID, channel);
                    // The parent's quantized value goes through the dependent's translator. For
                    // example, if the parent stores 2.5 and the dependent's step were 1, the
                    // dependent could get a different value than the parent.
                    double depValue = Quantize(memType, depParamDef, newValue);
                    SetValueInDictionary(memType, depParamID, channel, depValue);
                }
            }

            return newValue;
        }

        /// <summary>
        /// Every write marks the entry dirty, updates the translator's nominal value and raises the
        /// change event, in that order.
        /// </summary>
        private void SetValueInDictionary(MemoryTypeID memType, ParamIdentifier paramId, int channel, double value)
        {
            FlaggedValue flaggedValue = new FlaggedValue {dirtyFlag = true, value = value};
            _digitalValues[memType, paramId, channel] = flaggedValue;

            AdaptiveParameterTranslator.SetNominalValue(memType, paramId, channel, value);

            FireParameterChangedEvent(memType, paramId, channel, value);

            // HA_PARAMS_IN and HA_STATUS_IN entries with the same id and channel share one
            // FlaggedValue object. A later dirty flag change on either one shows on both.
            if(memType == MemoryTypeID.HA_PARAMS_IN && _firmwareData.ParamExists(MemoryTypeID.HA_STATUS_IN, paramId, channel))
            {
                _digitalValues[MemoryTypeID.HA_STATUS_IN, paramId, channel] = flaggedValue;
                FireParameterChangedEvent(MemoryTypeID.HA_STATUS_IN, paramId, channel, value);
            }
            else if(memType == MemoryTypeID.HA_STATUS_IN && _firmwareData.ParamExists(MemoryTypeID.HA_PARAMS_IN, paramId, channel))
            {
                _digitalValues[MemoryTypeID.HA_PARAMS_IN, paramId, channel] = flaggedValue;
                FireParameterChangedEvent(MemoryTypeID.HA_PARAMS_IN, paramId, channel, value);
            }
        }

        private double Quantize(MemoryTypeID memType, IParamDefinition paramDef, double value)
        {
            IMemoryBlockSpecification memoryBlockSpecification = _firmwareData.FirmwareSpecification.FindMemoryBlockNOMASK(memType);
            return _firmwareData.FirmwareSpecification.ParamTranslatorFactory.Get(paramDef, memType, this).Quantize(
                paramDef, memoryBlockSpecification, value);
        }

        private void FireParameterChangedEvent(MemoryTypeID memType, ParamIdentifier paramId, int channel, Double value)
        {
            List<SettingChanged_EventHandler> handlers;
            // A handler that throws stops the loop, so later handlers for that parameter are not
            // called.
            if (!_eventHandlers.TryGetValue(memType, paramId, channel, out handlers))
            {
                return;
            }

            foreach (SettingChanged_EventHandler del in handlers)
            {
                del(this, new SettingChanged_EventArgs(paramId, channel, memType, value));
            }
        }

        #endregion Add/SetValue to the dictionaries

        #region SetDirtyFlag

        private void SetDirtyFlag(MemoryTypeID memType, ParamIdentifier paramId, int channel)
        {
            FlaggedValue flaggedValue;
            if (_digitalValues.TryGetValue(memType, paramId, channel, out flaggedValue))
            {
                flaggedValue.dirtyFlag = true;
            }
        }
        #endregion SetDirtyFlag

        #region IsDirtyFlagSet

        private bool IsDirtyFlagSet(MemoryTypeID memType, ParamIdentifier paramId, int channel)
        {
            FlaggedValue flaggedValue;
            return _digitalValues.TryGetValue(memType, paramId, channel, out flaggedValue) && flaggedValue.dirtyFlag;
        }
        #endregion IsDirtyFlagSet

        #region UnSetDirtyFlag

        private void UnSetDirtyFlag(MemoryTypeID memType, ParamIdentifier paramId, int channel)
        {
            FlaggedValue flaggedValue;
            if (_digitalValues.TryGetValue(memType, paramId, channel, out flaggedValue))
            {
                flaggedValue.dirtyFlag = false;
            }
        }
        #endregion UnSetDirtyFlag

        #region Equals

        /// <summary>
        /// Only the stored values are compared. The firmware data, the translator and the handlers
        /// are ignored.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is ParameterValues))
            {
                return false;
            }
            ParameterValues other = (ParameterValues)obj;
            if (!_digitalValues.Equals(other._digitalValues))
            { return false; }
            return true;
        }

        /// <summary>
        /// Stays reference-based while Equals compares contents, so equal instances can hash
        /// differently.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        #endregion Equals

        #region IGpbSerializable Members

        /// <summary>
        /// Must add up the same items, in the same order, that Serialize writes: version, count,
        /// then five untagged values per entry.
        /// </summary>
        int IGpbSerializable.ComputeSize()
        {
            int size = 0;
            // Lock the access to the StorageDictionary whilst serializing it
            lock(StoragePerParameter<FlaggedValue>.StorageDictionaryLock)
            {
                size += CodedOutputStream.ComputeInt32Size(VersionField, Version);
                size += CodedOutputStream.ComputeInt32Size(DictionaryCountField,
                                                           _digitalValues.StorageDictionary.Count);

                foreach (var pair in _digitalValues.StorageDictionary)
                {
                    size += CodedOutputStream.ComputeInt32SizeWithoutTag(pair.Key.MemoryType);
                    size += CodedOutputStream.ComputeInt32SizeWithoutTag(pair.Key.ParamId);
                    size += CodedOutputStream.ComputeInt32SizeWithoutTag(pair.Key.Channel);
                    size += CodedOutputStream.ComputeDoubleSizeWithoutTag(pair.Value.value);
                    size += CodedOutputStream.ComputeBoolSizeWithoutTag(pair.Value.dirtyFlag);
                }
            }
            return size;
        }

        void IGpbSerializable.Serialize(CodedOutputStream stream)
        {
            // Lock the access to the StorageDictionary whilst serializing it
            lock(StoragePerParameter<FlaggedValue>.StorageDictionaryLock)
            {
                stream.WriteInt32(VersionField, Version);
                // The count is written as a tagged field, and the entries follow it untagged. The
                // reader relies on that field to know how many entries to read.
                stream.WriteInt32(DictionaryCountField, _digitalValues.StorageDictionary.Count);
                foreach (var pair in _digitalValues.StorageDictionary)
                {
                    stream.WriteInt32WithoutTag(pair.Key.MemoryType);
                    stream.WriteInt32WithoutTag(pair.Key.ParamId);
                    stream.WriteInt32WithoutTag(pair.Key.Channel);
                    stream.WriteDoubleWithoutTag(pair.Value.value);
                    stream.WriteBoolWithoutTag(pair.Value.dirtyFlag);
                }
            }
        }

        void IGpbSerializable.BeginDeserialize(CodedInputStream stream)
        {
            // Replaces the whole store, so values held before deserializing are dropped and not
            // merged.
            _digitalValues = new StoragePerParameter<FlaggedValue>();
            stream.BeginDeserialize(((IGpbSerializable) this).DeserializeField);
        }

        void IGpbSerializable.DeserializeField(int fieldNumber, CodedInputStream stream)
        {
            switch (fieldNumber)
            {
                case VersionField:
                    // Only an exact version match is accepted. Both older and newer streams are
                    // rejected.
                    if (stream.ReadInt32() != Version)
                    {
                        throw new VersionNotFoundException(
                            "ParameterValues.DeserializeField: Version Mismatch");
                    }
                    break;
                case DictionaryCountField:
                    int numParams = stream.ReadInt32();
                    // Add throws on a duplicate key. A stream that repeats an entry fails instead
                    // of overwriting it.
                    for (int i = 0; i < numParams; i++)
                    {
                        MemoryTypeID memType = (MemoryTypeID) stream.ReadInt32();
                        ParamIdentifier paramId = (ParamIdentifier) stream.ReadInt32();
                        int channel = stream.ReadInt32();
                        double value = stream.ReadDouble();
                        bool dirtyFlag = stream.ReadBool();

                        var deserializedValue = new FlaggedValue
                                                    {dirtyFlag = dirtyFlag, value = value};
                        var dictionaryKey = new StoragePerParameter<FlaggedValue>.CompositeDictionaryKey(memType,
                                                                                                         paramId,
                                                                                                         channel);
                        lock (StoragePerParameter<FlaggedValue>.StorageDictionaryLock)
                        {
                            // Restored dirty flags are kept as saved. Pending writes from the
                            // saved state are still pushed on the next memory write.
                            _digitalValues.StorageDictionary.Add(dictionaryKey, deserializedValue);
                        }
                    }
                    break;
                default:
                    throw new EngineeringException("ParameterValues: DeSerialization error.");
            }
        }

        void IGpbSerializable.EndDeserialize()
        {
        }

        #endregion

        #region Nested type: FlaggedValue

        /// <summary>
        /// A reference type, so changing the dirty flag through a reference from TryGetValue
        /// changes the stored entry directly.
        /// </summary>
        private class FlaggedValue
        {
            #region Member Variables

            /// <summary>
            ///     Whether a value has changed
            ///     if the value is dirty and we set it to the same number we want to overwrite the clean flag but only push it to the
            ///     HW if it is dirty
            /// </summary>
            internal bool dirtyFlag { get; set; }

            /// <summary>
            ///     The current value of the parameter
            /// </summary>
            internal double value { get; set; }

            #endregion Member Variables
        }


        #endregion

        #region Nested type: StoragePerParameter

        /// <summary>
        /// Used to store and manipulate values of the parameters as stored in the Parameter Values object model.
        /// </summary>
        /// <typeparam name="T">
        /// The storage type for the parameters
        /// </typeparam>
        private class StoragePerParameter<T>
        {
            /// <summary>
            /// A lock for the Storage Dictionary
            /// </summary>
            public static readonly object StorageDictionaryLock = new object();

            /// <summary>
            /// The parameter storage dictionary
            /// </summary>
            private Dictionary<CompositeDictionaryKey, T> _dictionary = new Dictionary<CompositeDictionaryKey, T>();

            /// <summary>
            /// Gets the internal dictionary. This is required to allow the containing class to serialize the dictionary.
            /// </summary>
            internal Dictionary<CompositeDictionaryKey, T> StorageDictionary
            {
                get { return _dictionary; }
            }

            /// <summary>
            /// The indexed value accessor
            /// </summary>
            /// <param name="memType">The MemoryTypeID</param>
            /// <param name="paramId">The ParameterID</param>
            /// <param name="channel">The channel Number</param>
            /// <returns>The parameter value</returns>
            public T this[MemoryTypeID memType, ParamIdentifier paramId, int channel]
            {
                get
                {
                    lock (StorageDictionaryLock)
                    {
                        return _dictionary[new CompositeDictionaryKey(memType, paramId, channel)];
                    }
                }
                set
                {
                    lock (StorageDictionaryLock)
                    {
                        _dictionary[new CompositeDictionaryKey(memType, paramId, channel)] = value;
                    }
                }
            }

            /// <summary>
            /// Removes a parameter from the collection
            /// </summary>
            /// <param name="memType">The MemoryTypeID</param>
            /// <param name="paramId">The ParameterID</param>
            /// <param name="channel">The channel Number</param>
            public void Remove(MemoryTypeID memType, ParamIdentifier paramId, int channel)
            {
                lock (StorageDictionaryLock)
                {
                    _dictionary.Remove(new CompositeDictionaryKey(memType, paramId, channel));
                }
            }

            /// <summary>
            /// Gets a value at a specified location
            /// </summary>
            /// <param name="memType">The MemoryTypeID</param>
            /// <param name="paramId">The ParameterID</param>
            /// <param name="channel">The channel Number</param>
            /// <param name="value">The value stored at a specified location</param>
            /// <returns>True if the value is present in the StorageDictionary</returns>
            public bool TryGetValue(MemoryTypeID memType, ParamIdentifier paramId, int channel, out T value)
            {
                lock (StorageDictionaryLock)
                {
                    return _dictionary.TryGetValue(new CompositeDictionaryKey(memType, paramId, channel), out value);
                }
            }

            /// <summary>
            /// Overrides the default Equals. Tests that the two dictionaries have the same keys,
            /// and for doubles the same values using Double.Equals as opposed to ==.
            /// </summary>
            /// <param name="obj">The StoragePerParameter object</param>
            /// <returns>True or false depending on whether the objects are the same</returns>
            public override bool Equals(object obj)
            {
                if (!(obj is StoragePerParameter<T>))
                {
                    return false;
                }
                StoragePerParameter<T> other = (StoragePerParameter<T>)obj;
                lock (StorageDictionaryLock)
                {
                    if (_dictionary.Count != other._dictionary.Count)
                    { return false; }

                    foreach (var pair in _dictionary)
                    {
                        if (!other._dictionary.ContainsKey(pair.Key))
                        {
                            return false;
                        }
                        // Doubles are compared directly; FlaggedValue entries are compared by their
                        // stored value.
                        if (_dictionary[pair.Key] is double)
                        {
                            if (
                                !(Convert.ToDouble(_dictionary[pair.Key], CultureInfo.InvariantCulture).Equals(
                                    Convert.ToDouble(other._dictionary[pair.Key], CultureInfo.InvariantCulture))))
                            {
                                return false;
                            }
                        }
                        else if (_dictionary[pair.Key] is FlaggedValue)
                        {
                            FlaggedValue mine = (object)_dictionary[pair.Key] as FlaggedValue;
                            FlaggedValue theirs = (object)other._dictionary[pair.Key] as FlaggedValue;
                            if (theirs == null || !mine.value.Equals(theirs.value))
                            {
                                return false;
                            }
                        }
                    }
                }
                return true;
            }

            public override int GetHashCode()
            {
                return base.GetHashCode();
            }

            #region Nested type: CompositeDictionaryKey

            /// <summary>
            /// The composite dictionary key
            /// </summary>
            internal class CompositeDictionaryKey
            {
                /// <summary>
                /// Backing data store for MemoryType
                /// </summary>
                private readonly MemoryTypeID _MemoryType;

                /// <summary>
                /// Backing data store for ParamId
                /// </summary>
                private readonly ParamIdentifier _ParamId;

                /// <summary>
                /// Backing data store for Channel
                /// </summary>
                private readonly int _Channel;

                /// <summary>
                /// Gets the memory type value as an int
                /// </summary>
                internal int MemoryType { get { return (int)_MemoryType; } }

                /// <summary>
                /// Gets the parameter ID as an int
                /// </summary>
                internal int ParamId { get { return (int)_ParamId; } }

                /// <summary>
                /// Gets the parameter channel as an int
                /// </summary>
                internal int Channel { get { return _Channel; } }

                /// <summary>
                /// Constructor
                /// </summary>
                /// <param name="memType">The MemoryTypeID</param>
                /// <param name="paramId">The Parameter ID</param>
                /// <param name="channel">The Channel number</param>
                public CompositeDictionaryKey(MemoryTypeID memType, ParamIdentifier paramId, int channel)
                {
                    _MemoryType = memType;
                    _ParamId = paramId;
                    _Channel = channel;
                }

                /// <summary>
                /// The equals override.
                /// </summary>
                /// <param name="obj">The CompositeDictionaryKey object</param>
                /// <returns>True or false depending on whether the objects are the same</returns>
                public override bool Equals(object obj)
                {
                    if (obj is CompositeDictionaryKey)
                    {
                        CompositeDictionaryKey o = (CompositeDictionaryKey)obj;
                        return (_Channel == o._Channel && _MemoryType == o._MemoryType && _ParamId == o._ParamId);
                    }
                    return false;
                }

                /// <summary>
                /// The get hash code override.
                /// </summary>
                /// <returns>The hash code based on the memory type, parameter ID and channel number</returns>
                public override int GetHashCode()
                {
                    // Hashes the channel, the memory type and the id in that fixed order. Equals
                    // compares the same three fields.
                    return ((((17 * 23) + _Channel.GetHashCode()) * 23 + _MemoryType.GetHashCode()) * 23 +
                            _ParamId.GetHashCode());
                }

                /// <summary>
                /// String detailing the memory type, parameter ID and channel number
                /// </summary>
                /// <returns>A string that details the memory type, parameter ID and channel number of the parameter</returns>
                public override string ToString()
                {
                    return _MemoryType + " " + _ParamId + " " + _Channel.ToString(CultureInfo.InvariantCulture);
                }
            }
            #endregion
        }
        #endregion
    }
}
