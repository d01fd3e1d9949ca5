using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.SynonymResolution;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Data;
using Zenrovio.Dormerex.Engineering.Firmware.Interfaces;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Instrument;
using Zenrovio.Framework;
using Zenrovio.Framework.Logging;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia
{
    /// <summary>
    /// HIA-based instrument.
    /// </summary>
    public abstract partial class HIAInstrument : AudiologyInstrumentBase
    {
        /// <summary>
        /// Deserializes an AlgorithmVersion from a serialized PMX bearing XML fragment.
        /// </summary>
        /// <param name="engineeringInstrument">The EngineeringInstrument to receive AlgorithmVersion data.</param>
        /// <param name="fittingSoftwareParamsXMLFragment">The PMX XML fragment to deserialize.</param>
        public static void DeserializeAlgorithmVersionInto(EngineeringInstrument engineeringInstrument, string fittingSoftwareParamsXMLFragment)
        {
            // XmlResolver is null so external entities and DTD references in the fragment are
            // never resolved. A null or empty fragment leaves the document empty, and nothing is
            // written.
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            if (!string.IsNullOrEmpty(fittingSoftwareParamsXMLFragment))
            {
                doc.LoadXml(fittingSoftwareParamsXMLFragment);
            }

            if (doc.HasChildNodes)
            {
                XmlNode node = doc.FirstChild;
                // Only a root element named after the MDD memory type is read; any other root is
                // ignored without notice.
                if (node.Name == MemoryTypeID.MDD.ToString())
                {
                    foreach (XmlNode childNode in node.ChildNodes)
                    {
                        // Handle all ParamIDs that belong to this MemType.  Only AV and AV Lockout should be added.
                        ParamIdentifier paramId = (ParamIdentifier)Enum.Parse(typeof(ParamIdentifier), childNode.Name);
                        if (childNode.Attributes != null)
                        {
                            // A child without a "Channel" attribute throws here. Values are parsed
                            // with the invariant culture to match SerializeAlgorithmVersion.
                            int channel = Convert.ToInt32(childNode.Attributes["Channel"].Value, CultureInfo.InvariantCulture);
                            double value = Convert.ToDouble(childNode.InnerText, CultureInfo.InvariantCulture);
                            // The returned definition is not used here.
                            engineeringInstrument.FirmwareData.GetParamDefinition(MemoryTypeID.MDD, paramId, channel);
                            // The override lets read-only parameters such as AlgorithmVersion be
                            // written.
                            engineeringInstrument.ParamValues.SetParamValueOverrideReadOnly(MemoryTypeID.MDD, paramId, channel, value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a PMX compatible XML fragment string for serializing AlgorithmVersion data.
        /// </summary>
        /// <param name="engineeringInstr">The engineering instrument with AlgorithmVersion data.</param>
        /// <returns>PMX compatible XML fragment string for serializing AlgorithmVersion data.</returns>
        protected static string SerializeAlgorithmVersion(EngineeringInstrument engineeringInstr)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(string.Format(CultureInfo.InvariantCulture, "<{0}>", MemoryTypeID.MDD));
            // Exactly channels 0 and 1 are written, and 0 is used when a channel has no such
            // parameter. An example output is <MDD><AlgorithmVersion
            // Channel="0">3</AlgorithmVersion>...</MDD>.
            for (int channel = 0; channel <= 1; channel++)
            {
                sb.Append(string.Format(CultureInfo.InvariantCulture, "<{0} Channel=\"{1}\">", ParamIdentifier.AlgorithmVersion, channel));
                double value = 0;
                if (engineeringInstr.FirmwareData.ParamExists(MemoryTypeID.MDD, ParamIdentifier.AlgorithmVersion, channel))
                {
                    value = engineeringInstr.GetParamValue(MemoryTypeID.MDD, ParamIdentifier.AlgorithmVersion, channel);
                }
                sb.Append(value.ToString(CultureInfo.InvariantCulture));
                sb.Append(string.Format(CultureInfo.InvariantCulture, "</{0}>", ParamIdentifier.AlgorithmVersion));
            }
            sb.Append(string.Format(CultureInfo.InvariantCulture, "</{0}>", MemoryTypeID.MDD));
            return sb.ToString();
        }

        private void SetTwoStateOutputMode(bool value)
        {
            double twoStateParamValue = value ? 1 : 0;
            // TriState is written only when the firmware defines it for channel 0 of APP_WDRC;
            // otherwise nothing happens.
            if (GetParamDefinition(MemoryTypeID.APP_WDRC, ParamIdentifier.TriState, 0) != null)
            {
                SetParamValue(MemoryTypeID.APP_WDRC, ParamIdentifier.TriState, twoStateParamValue);
            }
        }

        #region AudiologyInstrumentBase members

        /// <summary>
        /// Gets a fresh clone of this instrument instance.
        /// </summary>
        /// <returns>A clone of this instrument instance.</returns>
        public override object Clone()
        {
            // AID Clone function only clone FittingMda, and the other cloned MDAs are lost.
            // By calling Deserialize, IdentityMda is cloned, so is the other MDAs.
            // Since Identity data are fully duplicated, other MDAs are empty, so no regression should be caused.
            if (m_engineeringInstrument.FirmwareData is FirmwareDefinition)
            {
                // Cloning round-trips through Serialize and Deserialize instead of copying, so
                // every MDA is rebuilt.
                return AudiologyInstrumentBuilder.Deserialize(Serialize(), FirmwareDefinitionType.Production);
            }
            else
            {
                return AudiologyInstrumentBuilder.Deserialize(Serialize(), FirmwareDefinitionType.Experimental);
            }
        }

        /// <summary>
        /// Serializes the AudiologyInstrument in a way that is specifically used for the Undo XML string.
        /// </summary>
        /// <returns>Serialized XML string for the AudiologyInstrument.</returns>
        public override byte[] SerializeForUndo()
        {
            string unencryptedData = Serialize(SerializationType.Undo);
            // ASCII turns any non-ASCII character into '?', so the text must stay ASCII to
            // round-trip through ReserializeForUndo and OnDeserializeInto.
            return Encoding.ASCII.GetBytes(unencryptedData);
        }

        /// <summary>
        /// Reserializes the data received from <see cref="SerializeForUndo"/>.
        /// </summary>
        /// <param name="serializedData">The data previously returned from <see cref="SerializeForUndo"/>.</param>
        /// <returns>Data that has been reserialized.</returns>
        public override byte[] ReserializeForUndo(byte[] serializedData)
        {
            string unencryptedData = Reserialize(Encoding.ASCII.GetString(serializedData));
            return Encoding.ASCII.GetBytes(unencryptedData);
        }

        /// <summary>
        /// Converts the <see cref="AudiologyInstrument" /> into an XML formatted representation state of the instance.
        /// Previously serialized XML fragments can be deserialized back into an AudiologyInstrument.
        /// </summary>
        /// <returns>Serialized XML string for the AudiologyInstrument.</returns>
        public sealed override string Serialize()
        {
            return Serialize(SerializationType.Standard);
        }

        /// <summary>
        /// Gets the dspChannel, translating to it,  for the passed-in frequency.
        /// </summary>
        /// <param name="freq">The frequency to get the channel for.</param>
        /// <returns>The dspChannel for the frequency.</returns>
        public override int GetDSPChannelFromFrequency(int freq)
        {
            throw new InvalidOperationException("GetDSPChannelFromFrequency");
        }

        /// <summary>
        /// Subclass implementation of Deserializes the passed-in xml and rehydrates into <see cref="AudiologyInstrument"/>.
        /// </summary>
        /// <param name="serializedData">The xml data to deserialize.</param>
        /// <param name="skipAidIsKingData">Whether to skip setting the AID is King MDA parts.</param>
        protected override void OnDeserializeInto(byte[] serializedData, bool skipAidIsKingData)
        {
            // Serialized state is handled as ASCII text on both sides; SerializeForUndo writes it
            // with the same encoding.
            string serializedAsString = Encoding.ASCII.GetString(serializedData);

            int indexOfLinkedMemories = serializedAsString.IndexOf("[LinkedMemories]", StringComparison.InvariantCulture);
            int indexOfDataLog = serializedAsString.IndexOf("[DataLog]", StringComparison.InvariantCulture);
            int indexOfSerializeFittingData = serializedAsString.IndexOf("[SerializeFittingData]", StringComparison.InvariantCulture);
            int indexOfSerializeIdentityMda = serializedAsString.IndexOf("[SerializeIdentityMda]", StringComparison.InvariantCulture);

            // The state is split on four literal markers; the prefix before
            // "[SerializeFittingData]" is the engineering data without MDAs. A missing marker
            // gives IndexOf -1, which makes Substring throw, so all four markers must be present.
            string engineeringInstrumentState = serializedAsString.Substring(0, indexOfSerializeFittingData);
            DeserializeDataWithNoMDAsInto(engineeringInstrumentState, skipAidIsKingData);
            
            // The linked-memory state is the text between the end of "[LinkedMemories]" and the
            // start of "[DataLog]". For example, with the marker at 100 and "[DataLog]" at 150,
            // the slice starts at 116 and is 34 characters long. "[DataLog]" must therefore come
            // after "[LinkedMemories]".
            string linkedMemoriesState = serializedAsString.Substring(indexOfLinkedMemories + "[LinkedMemories]".Length, (indexOfDataLog - (indexOfLinkedMemories + "[LinkedMemories]".Length)));

            #region FittingMda
            XmlDocument fittingMDADocument = new XmlDocument();
            fittingMDADocument.XmlResolver = null;
            // The fitting MDA is the text between the end of "[SerializeFittingData]" and the
            // start of "[SerializeIdentityMda]", so the fitting marker must come first.
            string uncompleteMdaState = serializedAsString.Substring(indexOfSerializeFittingData + "[SerializeFittingData]".Length, indexOfSerializeIdentityMda - (indexOfSerializeFittingData + "[SerializeFittingData]".Length));
            fittingMDADocument.LoadXml(uncompleteMdaState);
            XmlNodeReader xr = new XmlNodeReader(fittingMDADocument.DocumentElement);
            FittingMDA.DeserializeIntoForUndo(xr);
            #endregion

            #region IdentityMda
            XmlDocument identityMDADocument = new XmlDocument();
            identityMDADocument.XmlResolver = null;
            // The identity MDA runs to the end of the string, so "[SerializeIdentityMda]" must be
            // the last marker.
            string identityMdaState = serializedAsString.Substring(indexOfSerializeIdentityMda + "[SerializeIdentityMda]".Length);
            identityMDADocument.LoadXml(identityMdaState);
            // The "as" cast gives null when the created MDA is not V1, and that null is passed on
            // to SetIdentityMDA.
            IAudiologyIdentityMdaV1 identityMda = AudiologyIdentityMdaBase.CreateFromXml(new XmlNodeReader(identityMDADocument.DocumentElement)) as IAudiologyIdentityMdaV1;

            SetIdentityMDA(identityMda);
            #endregion

            //reflection has been moved outside because in some cases there are few dependencies to manage and those can only 
            //be taken care of at the end of its operation.
            HIAInstrumentBuilder.ReflectInstrumentAndMemoryAdjustments(this, true, false);
            
            // Linked memories are restored only after reflection, and then every memory fires a
            // model-changed event so listeners pick up the restored state.
            Memories.LinkedMemories.SetState(linkedMemoriesState);
            foreach (IMemory memory in Memories)
            {
                ((HIAModelAdapter)Model.ModelAdapter).ManuallyFireModelChangedEvent(memory.MemoryIndex);
            }
        }

        public sealed override string GetTranslatedSynonym(Synonyms synonym)
        {
            if (null == synonymLookup)
            {
                // The synonym lookup is built lazily on first use and then cached.
                synonymLookup = SynonymLookup.ForDefinition(this.Definition);
            }

            return synonymLookup.GetTextFor(synonym);
        }

        protected override bool SupportsFullSpeedRealTime()
        {
            // Full-speed real time is turned off only for the UssBte or AcBte style on Argon
            // firmware with the OpalPoint2 platform. Every other device follows the definition's
            // RealTimeFittingRateSupport feature.
            bool isRealTimeStyle              = (Definition.AudiologyInstrumentConfig.StyleID == (int)Style.UssBte) || (Definition.AudiologyInstrumentConfig.StyleID == (int)Style.AcBte);
            HiaFirmwareConfiguration fwConfig = (HiaFirmwareConfiguration)FirmwareConfig;
            bool isRealTimeFw                 = (fwConfig.FirmwareConfig.FirmwareID == (int)FirmwareID.Argon) && (fwConfig.FirmwareConfig.PlatformID == (int) PlatformID.OpalPoint2);

            return Definition.SupportsAudiologyFeature(Audiology.Definition.AudiologyFeature.RealTimeFittingRateSupport) && !(isRealTimeStyle && isRealTimeFw);
        }

        protected override bool SupportsWidebandOCLPLus()
        {
            return false;
        }

        protected override bool? SupportsWidebandOCL()
        {
            return null;
        }

        protected override bool? SupportsDynamicReserveGain()
        {
            return null;
        }

        /// <summary>
        /// Determines whether the specified circuit feature is defined.
        /// </summary>
        /// <param name="circuitFeature">The feature to test for.</param>
        /// <returns>If the feature is supported this method will return True.</returns>
        /// <remarks>Adding this to create a very quick way for the MemoryLayout initializer to get information off of the memories.  Really what this method does is to ask the definition file what circuit type we are working with.  If the circuit type has a memory layout than we can assume to have at least this type of memory integrated into the circuit.  But we are also asking what version of the memory so we know what type of data is embessed into the memory.</remarks>
        [Obsolete("This method is being removed. Used <instrument>.Definition.SupportsCircuitFeature instead.")]
        public bool IsFeatureDefined(CircuitFeatures circuitFeature)
        {
            return Definition.SupportsCircuitFeature(circuitFeature);
        }

        /// <summary>
        /// Gets the number of memories this instrument supports.
        /// </summary>
        /// <param name="includeManufacturingMemories">Whether the Filter memory should be reported.</param>
        /// <returns>The number of memories available.</returns>
        internal int NumberOfMemories(bool includeManufacturingMemories)
        {
            // int.MinValue marks that no MemoryType feature was found, so the check below can
            // detect it.
            int numberOfMemories = int.MinValue;

            // Features are checked from largest to smallest, so the highest MemoryType that is
            // supported wins.
            if (Definition.SupportsCircuitFeature(CircuitFeatures.MemoryType4))
            {
                numberOfMemories = 4;
            }
            else if (Definition.SupportsCircuitFeature(CircuitFeatures.MemoryType3))
            {
                numberOfMemories = 3;
            }
            else if (Definition.SupportsCircuitFeature(CircuitFeatures.MemoryType2))
            {
                numberOfMemories = 2;
            }
            else if (Definition.SupportsCircuitFeature(CircuitFeatures.MemoryType1))
            {
                numberOfMemories = 1;
            }

            if (numberOfMemories == int.MinValue)
            {
                throw new AudiologyException("NumberOfMemories failed due to invalid CircuitFeatures.");
            }

            if (includeManufacturingMemories)
            {
                // If the instrument does not have more than max user memories, add a manufacturing memory.
                if ((numberOfMemories < 4) && Definition.SupportsCircuitFeature(CircuitFeatures.Filter))
                {
                    numberOfMemories += 1;
                }
            }

            return numberOfMemories;
        }

        /// <summary>
        /// Gets whether the instrument has some app of dsp controlled physical volume controls.
        /// </summary>
        /// <returns>Does the instrument contain a physical volume control.</returns>
        public bool HasPhysicalVC()
        {
            return
                        Definition.SupportsCircuitFeature(CircuitFeatures.VolControl) ||
                        Definition.SupportsCircuitFeature(CircuitFeatures.DigitalVC2_CndlVC_Buzzer) ||
                        Definition.SupportsCircuitFeature(CircuitFeatures.AppVCProgrammed2Gains) ||
                        Definition.SupportsCircuitFeature(CircuitFeatures.AppVCProgrammed2GainsPlus) ||
                        Definition.SupportsCircuitFeature(CircuitFeatures.DigitalVC2_AppVC) ||
                        Definition.SupportsCircuitFeature(CircuitFeatures.DigitalVC2_AppVC_Buzzer) ||
                        Definition.SupportsCircuitFeature(CircuitFeatures.DigitalVC2_DualVC);
        }

        public override void SetDigitalVC2GToneIndex(bool vcIncreaseAndDecreaseEnable)
        {
            CommonAdjustmentFunctions.SetDigitalVC2GToneIndex(this, vcIncreaseAndDecreaseEnable);
        }

        public override void GetAdjustmentMinMaxRangeOutput(int memoryIndex, IMinMaxMeasurableAdjustment[] adjustmentsUsedToMeasure, double level, Curve maxCurve, Curve minCurve)
        {
            // Call common code function.
            GetAdjustmentMinMaxRangeOutputOrGain(memoryIndex, adjustmentsUsedToMeasure, null, null, level, maxCurve, minCurve, true);
        }

        public override void GetAdjustmentMinMaxRangeOutput(int memoryIndex, IMinMaxMeasurableAdjustment[] adjustmentsUsedToMeasure, bool[] allowPositionUpPerAdjustment, bool[] allowPositionDownPerAdjustment, double level, Curve maxCurve, Curve minCurve)
        {
            // Call common code function.
            GetAdjustmentMinMaxRangeOutputOrGain(memoryIndex, adjustmentsUsedToMeasure, allowPositionUpPerAdjustment, allowPositionDownPerAdjustment, level, maxCurve, minCurve, true);
        }

        ///<summary>Code factoring helper method to GetAdjustmentMinMaxRangeOutputOrGain.</summary>
        private void GetAdjustmentMinMaxRangeOutputOrGain(int memoryIndex, IMinMaxMeasurableAdjustment[] adjustmentsUsedToMeasure, bool[] allowPositionUpPerAdjustment, bool[] allowPositionDownPerAdjustment, double level, Curve maxCurve, Curve minCurve, bool useOutput)
        {
            // If allow up positions are not supplied, allow up positions on all adjustments.
            if (allowPositionUpPerAdjustment == null)
            {
                // When allowance arrays are null, every adjustment is allowed both ways. Supplied
                // arrays are assumed to match adjustmentsUsedToMeasure in length.
                allowPositionUpPerAdjustment = new bool[adjustmentsUsedToMeasure.Length];
                for (int idx = 0; idx < allowPositionUpPerAdjustment.Length; idx++)
                {
                    allowPositionUpPerAdjustment[idx] = true;
                }
            }

            // If allow down positions are not supplied, allow down positions on all adjustments.
            if (allowPositionDownPerAdjustment == null)
            {
                allowPositionDownPerAdjustment = new bool[adjustmentsUsedToMeasure.Length];
                for (int idx = 0; idx < allowPositionDownPerAdjustment.Length; idx++)
                {
                    allowPositionDownPerAdjustment[idx] = true;
                }
            }

            // Model and position events stay suppressed through the whole measurement; the outer
            // finally ends the suppression even when a step throws.
            BeginModelChangedAndAdjPosChangedEventSuppression(memoryIndex);
            try
            {
                EngineeringInstrument eInstr = EngineeringInstrument;
                MemoryTypeID memoryType = GetMemoryType(CommonAdjustmentFunctions.GetFirmwareMemory(memoryIndex));

                // Capture values to reset params to after calculation.
                // Initialize collection of parameters to restore after min/max measurement is finished.
                Dictionary<ParameterWrapper, double> parametersToResetInfo = eInstr.FirmwareData.GetParameterCollection(memoryType).ParameterDefinitionList
                    // Filter read only params, because writing these would throw.
                    .Where(paramDef => !paramDef.ReadOnly)
                    .Select(paramDef => ParameterWrapper.Create(eInstr.ParamValues, memoryType, paramDef.ParameterIdentifier, (int)paramDef.Channel))
                    .Where(param => param != null)
                    .ToDictionary(param => param, param => param.Value);

                // Begin measurement.
                foreach (IMinMaxMeasurableAdjustment adjustment in adjustmentsUsedToMeasure)
                {
                    adjustment.BeginMinMaxMeasurement();
                }

                // MusicAdaptation is not measured itself, but it is put in measurement mode so it
                // cannot react to the test signal.
                IAdjustment nonMeasurableAdjustment = GetMemory(memoryIndex).Adjustments["MusicAdaptation"];
                if (nonMeasurableAdjustment != null)
                {
                    nonMeasurableAdjustment.BeginMinMaxMeasurement();
                }

                try
                {
                    // S71274 - On actual device, the test mic generates a signal that triggers program noise reduction (MusicAdaptation).
                    // Therefore, to make min/max measurements in fitting more closely reflect actual device behavior, we need to disable
                    // program switching while measuring.
                    bool loudModeSwitched = false;
                    // Only pure-tone inputs at level 200 or above switch to the loud-mode-suppress
                    // stimulus, which is switched back after the measurement. If a measurement
                    // throws, this switch-back is skipped.
                    if ((level >= 200.0) && (Model.InputStimulus == InputStimulus.PureTone))
                    {
                        Model.SetInputStimulusWithOutEvents(InputStimulus.PureToneLoudModeSuppress);
                        loudModeSwitched = true;
                    }

                    // Increase. (up.)
                    bool somePositionDown = false;

                    for (int idx = 0; idx < adjustmentsUsedToMeasure.Length; idx++)
                    {
                        // The max curve is filled only when at least one adjustment is allowed
                        // down; otherwise maxCurve is left as given. The min curve below works the
                        // same way with the up allowance.
                        if (allowPositionDownPerAdjustment[idx])
                        {
                            somePositionDown = true;
                            adjustmentsUsedToMeasure[idx].SetToMax();
                        }
                    }

                    if (somePositionDown)
                    {
                        if (useOutput)
                        {
                            Model.GetAcousticOutput(memoryIndex, ModelConsumerType.AdjustmentMinMaxMeasurement, level, maxCurve);
                        }
                        else
                        {
                            Model.GetAcousticGain(memoryIndex, ModelConsumerType.AdjustmentMinMaxMeasurement, level, maxCurve);
                        }
                    }

                    // Lower. (down.)
                    bool somePositionUp = false;

                    for (int idx = 0; idx < adjustmentsUsedToMeasure.Length; idx++)
                    {
                        if (allowPositionUpPerAdjustment[idx])
                        {
                            somePositionUp = true;
                            adjustmentsUsedToMeasure[idx].SetToMin();
                        }
                    }

                    if (somePositionUp)
                    {
                        if (useOutput)
                        {
                            Model.GetAcousticOutput(memoryIndex, ModelConsumerType.AdjustmentMinMaxMeasurement, level, minCurve);
                        }
                        else
                        {
                            Model.GetAcousticGain(memoryIndex, ModelConsumerType.AdjustmentMinMaxMeasurement, level, minCurve);
                        }
                    }

                    if (loudModeSwitched)
                    {
                        Model.SetInputStimulusWithOutEvents(InputStimulus.PureTone);
                    }
                }
                finally
                {
                    // Restore param values captured earlier.
                    foreach (KeyValuePair<ParameterWrapper, double> parametersToResetInfoEntry in parametersToResetInfo)
                    {
                        // Parameters are restored before reflection, so the channel and band
                        // adjustments reflect the snapshot values.
                        parametersToResetInfoEntry.Key.Value = parametersToResetInfoEntry.Value;
                    }

                    // Special params that require reflection.
                    HIAInstrumentBuilder.ReflectChannelAdjustments(GetMemory(memoryIndex), true);
                    HIAInstrumentBuilder.ReflectBandAdjustments(GetMemory(memoryIndex), true);

                    // Finish measurement.
                    foreach (IMinMaxMeasurableAdjustment adjustment in adjustmentsUsedToMeasure)
                    {
                        // Every adjustment that began measurement is ended, even if a measurement
                        // threw.
                        adjustment.EndMinMaxMeasurement();
                    }

                    if (nonMeasurableAdjustment != null)
                    {
                        nonMeasurableAdjustment.EndMinMaxMeasurement();
                    }
                }
            }
            finally
            {
                EndModelChangedAndAdjPosChangedEventSuppression(memoryIndex);
            }
        }

        public override void GetAdjustmentMinMaxRangeGain(int memoryIndex, IMinMaxMeasurableAdjustment[] adjustmentsUsedToMeasure, double level, Curve maxCurve, Curve minCurve)
        {
            // Call common code function.
            GetAdjustmentMinMaxRangeOutputOrGain(memoryIndex, adjustmentsUsedToMeasure, null, null, level, maxCurve, minCurve, false);
        }

        public override void GetAdjustmentMinMaxRangeGain(int memoryIndex, IMinMaxMeasurableAdjustment[] adjustmentsUsedToMeasure, bool[] allowPositionUpPerAdjustment, bool[] allowPositionDownPerAdjustment, double level, Curve maxCurve, Curve minCurve)
        {
            // Call common code function.
            GetAdjustmentMinMaxRangeOutputOrGain(memoryIndex, adjustmentsUsedToMeasure, allowPositionUpPerAdjustment, allowPositionDownPerAdjustment, level, maxCurve, minCurve, false);
        }

        public override void GetPushableAdjustmentMinMaxRangeOutput(int memoryIndex, int[] channelIndexesUsedToMeasureSoft, int[] channelIndexesUsedToMeasureLoud, Curve maxCurveSoft, Curve minCurveSoft, Curve maxCurveLoud, Curve minCurveLoud)
        {
            // Call common code function.
            GetPushableAdjustmentMinMaxRangeOutputOrGain(memoryIndex, channelIndexesUsedToMeasureSoft, channelIndexesUsedToMeasureLoud, maxCurveSoft, minCurveSoft, maxCurveLoud, minCurveLoud, true, false);
        }

        public override void GetPushableAdjustmentMinMaxRangeOutput(int memoryIndex, int[] channelIndexesUsedToMeasureSoft, int[] channelIndexesUsedToMeasureLoud, Curve maxCurveSoft, Curve minCurveSoft, Curve maxCurveLoud, Curve minCurveLoud, bool useMaxOutputAdjustment)
        {
            // Call common code function.
            GetPushableAdjustmentMinMaxRangeOutputOrGain(memoryIndex, channelIndexesUsedToMeasureSoft, channelIndexesUsedToMeasureLoud, maxCurveSoft, minCurveSoft, maxCurveLoud, minCurveLoud, true, useMaxOutputAdjustment);
        }

        public override void GetPushableAdjustmentMinMaxRangeGain(int memoryIndex, int[] channelIndexesUsedToMeasureSoft, int[] channelIndexesUsedToMeasureLoud, Curve maxCurveSoft, Curve minCurveSoft, Curve maxCurveLoud, Curve minCurveLoud)
        {
            // Call common code function.
            GetPushableAdjustmentMinMaxRangeOutputOrGain(memoryIndex, channelIndexesUsedToMeasureSoft, channelIndexesUsedToMeasureLoud, maxCurveSoft, minCurveSoft, maxCurveLoud, minCurveLoud, false, false);
        }

        private void GetPushableAdjustmentMinMaxRangeOutputOrGain(int memoryIndex, IEnumerable<int> channelIndexesUsedToMeasureSoftIter, IEnumerable<int> channelIndexesUsedToMeasureLoudIter, Curve maxCurveSoft, Curve minCurveSoft, Curve maxCurveLoud, Curve minCurveLoud, bool useOutput, bool useMaxOutputAdjustment)
        {
            IMemory memory = Memories[memoryIndex];
            int numChannels = memory.Channels.Count;

            // Construct list of measured channels.
            List<int> channelIndexesUsedToMeasureSoft = channelIndexesUsedToMeasureSoftIter.ToList();
            List<int> channelIndexesUsedToMeasureLoud = channelIndexesUsedToMeasureLoudIter.ToList();

            // Determine which channels are used to measure.
            bool[] measuredChannels = new bool[numChannels];
            foreach (int channelIndex in channelIndexesUsedToMeasureSoft)
            {
                // Channel indexes must lie within 0 and the channel count minus 1, or the array
                // access throws. Soft and loud indexes are merged so that each channel is
                // suppressed and released once.
                measuredChannels[channelIndex] = true;
            }
            foreach (int channelIndex in channelIndexesUsedToMeasureLoud)
            {
                measuredChannels[channelIndex] = true;
            }

            HIAModelAdapter ma = (HIAModelAdapter)Model.ModelAdapter;
            ma.ModelChangeSequenceStarting();
            TrySetSuppressFiringAdjustmentPositionChangeSequenceFinished(true);
            try
            {
                // Push to pre-measurement Adjustment position state storage.
                byte[] unencryptedSerializedString = ((IUndoItem)this).SerializeForUndo();

                // Disable Adjustment position notifications for the used adjustments. Any attempt to position an Adjustment would cause a loop here.
                for (int idx = 0; idx < numChannels; idx++)
                {
                    if (measuredChannels[idx])
                    {
                        // GSoft
                        HIAAdjustmentBase adjustment = ((HIAAdjustmentBase)memory.Channels[idx].Adjustments["GSoft"]);
                        if (adjustment != null)
                        {
                            adjustment.SuppressPositionChangeAttemptedEvent = true;
                        }

                        // GLoud
                        adjustment = ((HIAAdjustmentBase)memory.Channels[idx].Adjustments["GLoud"]);
                        if (adjustment != null)
                        {
                            adjustment.SuppressPositionChangeAttemptedEvent = true;
                        }
                    }
                }

                try
                {
                    // State to measure (soft):

                    // Max
                    foreach (int channelIndex in channelIndexesUsedToMeasureSoft)
                    {
                        ((LoudSoftPushableCombinedAdjustment)memory.Channels[channelIndex].MultiAdjustments["LoudSoftPushableCombined"]).SoftPosition = 0;
                    }

                    // Max Output
                    if (useMaxOutputAdjustment)
                    {
                        foreach (int channelIndex in channelIndexesUsedToMeasureSoft)
                        {
                            ((HIAMaxOutputAdjustment)memory.Channels[channelIndex].Adjustments["MaxOutput"]).SetToMax();
                        }
                    }

                    // Measure.
                    if (useOutput)
                    {
                        Model.GetAcousticOutput(memoryIndex, ModelConsumerType.AdjustmentMinMaxMeasurement, Model.SoftInputLevel, maxCurveSoft);
                    }
                    else
                    {
                        Model.GetAcousticGain(memoryIndex, ModelConsumerType.AdjustmentMinMaxMeasurement, Model.SoftInputLevel, maxCurveSoft);
                    }

                    {
                        // The taper length is read from channel 0 only, so all measured channels
                        // are assumed to share the same taper size. For example, a taper of 11
                        // entries gives index 10.
                        int maxIndex = memory.Channels[0].Adjustments["GSoft"].Taper.Count - 1;

                        // Min
                        foreach (int channelIndex in channelIndexesUsedToMeasureSoft)
                        {
                            ((LoudSoftPushableCombinedAdjustment)memory.Channels[channelIndex].MultiAdjustments["LoudSoftPushableCombined"]).SoftPosition = maxIndex;
                        }

                        // Max Output
                        if (useMaxOutputAdjustment)
                        {
                            // MaxOutput on the minimum curve uses the last taper index, also taken
                            // from channel 0.
                            maxIndex = memory.Channels[0].Adjustments["MaxOutput"].Taper.Count - 1;
                            foreach (int channelIndex in channelIndexesUsedToMeasureSoft)
                            {
                                ((HIAMaxOutputAdjustment)memory.Channels[channelIndex].Adjustments["MaxOutput"]).Position = maxIndex;
                            }
                        }

                        // Measure.
                        if (useOutput)
                        {
                            Model.GetAcousticOutput(memoryIndex, ModelConsumerType.AdjustmentMinMaxMeasurement, Model.SoftInputLevel, minCurveSoft);
                        }
                        else
                        {
                            Model.GetAcousticGain(memoryIndex, ModelConsumerType.AdjustmentMinMaxMeasurement, Model.SoftInputLevel, minCurveSoft);
                        }
                    }

                    // State to measure (loud):

                    // Max
                    foreach (int channelIndex in channelIndexesUsedToMeasureLoud)
                    {
                        ((LoudSoftPushableCombinedAdjustment)memory.Channels[channelIndex].MultiAdjustments["LoudSoftPushableCombined"]).LoudPosition = 0;
                    }

                    // Measure.
                    if (useOutput)
                    {
                        Model.GetAcousticOutput(memoryIndex, ModelConsumerType.AdjustmentMinMaxMeasurement, Model.LoudInputLevel, maxCurveLoud);
                    }
                    else
                    {
                        Model.GetAcousticGain(memoryIndex, ModelConsumerType.AdjustmentMinMaxMeasurement, Model.LoudInputLevel, maxCurveLoud);
                    }

                    // Min.
                    int maxIndexLoud = memory.Channels[0].Adjustments["GLoud"].Taper.Count - 1;
                    foreach (int channelIndex in channelIndexesUsedToMeasureLoud)
                    {
                        ((LoudSoftPushableCombinedAdjustment)memory.Channels[channelIndex].MultiAdjustments["LoudSoftPushableCombined"]).LoudPosition = maxIndexLoud;
                    }

                    // Measure.
                    if (useOutput)
                    {
                        Model.GetAcousticOutput(memoryIndex, ModelConsumerType.AdjustmentMinMaxMeasurement, Model.LoudInputLevel, minCurveLoud);
                    }
                    else
                    {
                        Model.GetAcousticGain(memoryIndex, ModelConsumerType.AdjustmentMinMaxMeasurement, Model.LoudInputLevel, minCurveLoud);
                    }

                    // Pop from pre-measurement Adjustment position state storage.
                    ((IUndoItem)this).DeserializeIntoForUndo(unencryptedSerializedString);
                }
                finally
                {
                    // Enable Adjustment position notifications for the used Adjustments.
                    for (int idx = 0; idx < numChannels; idx++)
                    {
                        if (measuredChannels[idx])
                        {
                            // GSoft
                            HIAAdjustmentBase adjustment = ((HIAAdjustmentBase)memory.Channels[idx].Adjustments["GSoft"]);
                            if (adjustment != null)
                            {
                                adjustment.SuppressPositionChangeAttemptedEvent = false;
                            }

                            // GLoud
                            adjustment = ((HIAAdjustmentBase)memory.Channels[idx].Adjustments["GLoud"]);
                            if (adjustment != null)
                            {
                                adjustment.SuppressPositionChangeAttemptedEvent = false;
                            }
                        }
                    }
                }
            }
            finally
            {
                // The model change sequence and the position-sequence suppression are always
                // ended, even after a failure.
                ma.ModelChangeSequenceFinished();
                TrySetSuppressFiringAdjustmentPositionChangeSequenceFinished(false);
            }
        }

        /// <summary>
        /// Takes whatever actions are necessary to fix the state of the AID as a whole.
        /// </summary>
        /// <returns>True if anything was fixed.</returns>
        public override bool FixAid()
        {
            return FixFitWithDisplaySettingsCorruption();
        }

        /// <summary>
        /// Takes any actions that are necessary to fix the state of the AID only when just brought into fitting.
        /// </summary>
        /// <returns>An indication of whether a change/fix is needed.</returns>
        public override ForcedChangeType FixAidWhenBroughtIntoFitting()
        {
            // Only Opal product-family devices get the bring-into-fitting fix; all others report
            // no forced change.
            if (Definition.AudiologyInstrumentConfig.ProductFamilyGroup == ProductFamilyGroup.Opal)
            {
                return CommonAdjustmentFunctions.OpalDenverFixAidWhenBroughtIntoFitting(this);
            }

            return ForcedChangeType.None;
        }

        /// <summary>
        /// Fix historical fit files where fitting display settings were corrupted.
        /// </summary>
        /// <returns>Whether fit file was changed by this fix function.</returns>
        private bool FixFitWithDisplaySettingsCorruption()
        {
            return HIAFixes.FixFitWithDisplaySettingsCorruption(this, m_log);
        }

        #region Abstract and virtual methods subclasses must implement


        #endregion
        #endregion
    }
}
