namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using Zenrovio.Dormerex.Audiology.TargetGeneration;
    using Zenrovio.Dormerex.Engineering;
    using Zenrovio.Dormerex.Engineering.Firmware;
    using Zenrovio.Dormerex.Engineering.Firmware.Memory;
    using Zenrovio.Dormerex.Audiology.Instrument;
    using Zenrovio.Dormerex.Audiology.Definition;
    using Zenrovio.Dormerex.Engineering.Instrument;
    using Zenrovio.Dormerex.Audiology;
    using System.Xml.Serialization;
    using System.Xml;
    using System.Xml.Linq;

    /// <summary>
    /// Provides common functions for Audiology Adjustments.
    /// </summary>
    public partial class CommonAdjustmentFunctions
    {
        /// <summary>
        /// Parameter id returned when no firmware parameter is mapped.
        /// </summary>
        private const int UnmappedParameterId = -1;

        #region Public Functions

        /// <summary>
        /// Sets the index of the VC2G Tone for DVC
        /// and other DVC settings in firmware.
        /// </summary>
        /// <param name="hia">Current Instrument</param>
        /// <param name="e">PositionChangeAttemptedEventArgs</param>
        /// <param name="vcIncreaseAndDecreaseEnable">null if we should not touch the volume control halt configuration.
        /// True and false if we should enable or disable it.</param>
        private static void SetDigitalVC2GToneIndex(HIAInstrument hia, Zenrovio.Dormerex.Audiology.Instrument.AdjustmentPositionChangeAttemptedEventArgs e, bool? vcIncreaseAndDecreaseEnable)
        {
            // Skip firmware if no VC audiology features
            if (!hia.Definition.SupportsAudiologyFeature(Zenrovio.Dormerex.Audiology.Definition.AudiologyFeature.DigitalVC)
                && !hia.Definition.SupportsAudiologyFeature(Zenrovio.Dormerex.Audiology.Definition.AudiologyFeature.PhysicalVC))
            {
                // Instruments with neither a digital nor a physical VC keep their firmware
                // untouched.
                return;
            }

            // With the restructured tone model these VC tone parameters are not set here.
            if (hia.Has(Zenrovio.Dormerex.Audiology.Definition.AudiologyFeature.SymphonyToneRestructure))
            {
                return;
            }

            // The halt and disable flags are written only when the caller asked for a change and
            // the firmware lacks its own VC2G tone handling. All three flags take the same value:
            // 1 when enabled, 0 otherwise.
            if (vcIncreaseAndDecreaseEnable != null && !hia.Definition.SupportsAudiologyFeature(Zenrovio.Dormerex.Audiology.Definition.AudiologyFeature.FirmwareVC2GTone))
            {
                hia.SetParamValue(
                    Zenrovio.Dormerex.Engineering.Firmware.Memory.MemoryTypeID.RAM_Memory1,
                    Zenrovio.Dormerex.Engineering.Firmware.ParamIdentifier.VolumeControlHalt,
                    (((bool)vcIncreaseAndDecreaseEnable) == true) ? 1 : 0);
                hia.SetParamValue(   
                    Zenrovio.Dormerex.Engineering.Firmware.Memory.MemoryTypeID.RAM_Memory1,
                    Zenrovio.Dormerex.Engineering.Firmware.ParamIdentifier.VolumeControlDisableInMemory,
                    (((bool)vcIncreaseAndDecreaseEnable) == true) ? 1 : 0);
                hia.SetParamValue(
                    Zenrovio.Dormerex.Engineering.Firmware.Memory.MemoryTypeID.RAM_Memory1,
                    Zenrovio.Dormerex.Engineering.Firmware.ParamIdentifier.VolumeControlDisable,
                    (((bool)vcIncreaseAndDecreaseEnable) == true) ? 1 : 0);
            }
            
            bool fittingSoftwareVCIndex = hia.FittingMDA is Zenrovio.Dormerex.Audiology.Instrument.IFittingMdaV2
                && ((Zenrovio.Dormerex.Audiology.Instrument.IFittingMdaV2)hia.FittingMDA).FunctionsLikeDigitalRotaryVC;

            // A cap-switch VC, or a short-press gesture that can act as a VC, takes over the
            // tones. The exception is when the fitting MDA reports rotary-VC behaviour, so the
            // gesture case applies only when fittingSoftwareVCIndex is false.
            if ((hia.Adjustments["CapSwitchVolumeControl"] != null) ||
                (((hia.Adjustments["GestureShortPress"] as Zenrovio.Dormerex.Audiology.Instrument.IGestureAdjustment)) != null &&
                 ((Zenrovio.Dormerex.Audiology.Instrument.IGestureAdjustment)hia.Adjustments["GestureShortPress"]).SupportsBeingSetToVolumeControl
                 && fittingSoftwareVCIndex == false))
            {
                return;
            }

            // This stays true unless an enabled physical VC is chosen. When it is false, the
            // at-limit tone indices are never selected.
            bool volumeControlsurpressedPhysicalVC = true;

            Zenrovio.Dormerex.Audiology.Instrument.IInstrumentAdjustment vc = hia.Adjustments["DigitalVolumeControl"];

            // The VC is looked up in order: digital first, then physical if it is enabled, then
            // DTMF. A physical VC that exists but is disabled falls through to DTMF.
            if (vc == null)
            {
                vc = hia.Adjustments["PhysicalVolumeControl"];

                if (vc != null && PhysicalVCEnabled(hia))
                {
                    volumeControlsurpressedPhysicalVC = false;
                }
                else
                {
                    vc = hia.Adjustments["DTMFVolumeControl"];
                }
            }

            if (vc == null)
            {
                return;
            }

            bool managedVC = hia.Definition.SupportsAudiologyFeature(Zenrovio.Dormerex.Audiology.Definition.AudiologyFeature.ManagedVC);
            // vcEnable is 1 only for managed VC. The beep-enable value is inverted, so it is 0
            // when the beep-pattern feature is present and 1 otherwise. Each pair of writes below
            // follows this split.
            double vcEnable = managedVC == true ? 1 : 0;
            bool enableDVCBeepIndex = hia.Definition.SupportsAudiologyFeature(Zenrovio.Dormerex.Audiology.Definition.AudiologyFeature.BeepPattern);
            double enableBeepIndex = enableDVCBeepIndex == true ? 0 : 1;

            hia.SetParamValue(
                Zenrovio.Dormerex.Engineering.Firmware.Memory.MemoryTypeID.RAM_Memory1,
                Zenrovio.Dormerex.Engineering.Firmware.ParamIdentifier.EnableVC2GTone,
                vcEnable);
            hia.SetParamValue(
                Zenrovio.Dormerex.Engineering.Firmware.Memory.MemoryTypeID.RAM_Memory1,
                Zenrovio.Dormerex.Engineering.Firmware.ParamIdentifier.VC2GBeepEnable,
                enableBeepIndex);
            hia.SetParamValue(
                Zenrovio.Dormerex.Engineering.Firmware.Memory.MemoryTypeID.RAM_Memory1,
                Zenrovio.Dormerex.Engineering.Firmware.ParamIdentifier.VolumeControlEnable,
                vcEnable);
            hia.SetParamValue(
                Zenrovio.Dormerex.Engineering.Firmware.Memory.MemoryTypeID.RAM_Memory1,
                Zenrovio.Dormerex.Engineering.Firmware.ParamIdentifier.VolumeControlEnable1,
                enableBeepIndex);
            hia.SetParamValue(
                Zenrovio.Dormerex.Engineering.Firmware.Memory.MemoryTypeID.RAM_Memory1,
                Zenrovio.Dormerex.Engineering.Firmware.ParamIdentifier.EnableVC2Tone,
                vcEnable);
            hia.SetParamValue(
                Zenrovio.Dormerex.Engineering.Firmware.Memory.MemoryTypeID.RAM_Memory1,
                Zenrovio.Dormerex.Engineering.Firmware.ParamIdentifier.VC2ToneEnable,
                enableBeepIndex);

            ParamIdentifier vCMaxBeepTones = GetFirmwareParameterBasedOnVCIndexAndAdj(hia, "VCMaxBeepTonesIndex");
            ParamIdentifierAcoustic vCMaxBeepTonesLevel = (ParamIdentifierAcoustic)GetFirmwareParameterBasedOnVCIndexAndAdj(hia, "VCMaxBeepTonesLevel");

            // A slot is written only when both its index and its level parameter are mapped.
            // Either one being UnmappedParameterId skips that slot.
            if ((int)vCMaxBeepTones != UnmappedParameterId && (int)vCMaxBeepTonesLevel != UnmappedParameterId)
            {
                double maxBeepTonesIndex;

                // Position 0 is the bottom of the control. When a physical VC does not override
                // it, the maximum-tone slot takes the at-limit index (8, or 14 for managed VC).
                // The bitwise & evaluates both operands but behaves like && on these bools.
                if (e.NewPosition == 0 & volumeControlsurpressedPhysicalVC)
                {
                    // Beep-pattern firmware always uses index 19 whatever the position. Otherwise
                    // managed VC picks between 14 and 16, and plain VC between 8 and 7.
                    maxBeepTonesIndex = enableDVCBeepIndex == true ? 19 :
                        managedVC == true ? 14 : 8;
                }
                else
                {
                    maxBeepTonesIndex = enableDVCBeepIndex == true ? 19 :
                        managedVC == true ? 16 : 7;
                }

                // The index is rewritten only when it changes. Setting the index can move the
                // paired level, so the level is read first and written back afterwards to keep the
                // user's tone loudness.
                if (hia.GetParamValue(Zenrovio.Dormerex.Engineering.Firmware.Memory.MemoryTypeID.RAM_Memory1, vCMaxBeepTones) != maxBeepTonesIndex)
                {
                    // The level must be captured before the index write. Reading it after the
                    // write would return the value the index change produced.
                    double originalLevel = hia.GetParamValue(Zenrovio.Dormerex.Engineering.Firmware.Memory.MemoryTypeID.RAM_Memory1, vCMaxBeepTonesLevel, 0);
                    hia.SetParamValue(Zenrovio.Dormerex.Engineering.Firmware.Memory.MemoryTypeID.RAM_Memory1, vCMaxBeepTones, maxBeepTonesIndex);
                    hia.SetParamValue(Zenrovio.Dormerex.Engineering.Firmware.Memory.MemoryTypeID.RAM_Memory1, vCMaxBeepTonesLevel, 0, originalLevel);
                }
            }

            ParamIdentifier volumeControlBeepTones = GetFirmwareParameterBasedOnVCIndexAndAdj(hia, "VolumeControlBeepTonesIndex");
            ParamIdentifierAcoustic volumeControlBeepTonesLevel = (ParamIdentifierAcoustic)GetFirmwareParameterBasedOnVCIndexAndAdj(hia, "VolumeControlBeepTonesLevel");

            if ((int)volumeControlBeepTones != UnmappedParameterId && (int)volumeControlBeepTonesLevel != UnmappedParameterId)
            {
                double volumeControlBeepTonesIndex;

                // Same at-bottom rule as the maximum tone, but away from the limit the indices are
                // 9 for managed VC and 5 otherwise.
                if (e.NewPosition == 0 & volumeControlsurpressedPhysicalVC)
                {
                    volumeControlBeepTonesIndex = enableDVCBeepIndex == true ? 19 :
                        managedVC == true ? 14 : 8;
                }
                else
                {
                    volumeControlBeepTonesIndex = enableDVCBeepIndex == true ? 19 :
                        managedVC == true ? 9 : 5;
                }

                if (hia.GetParamValue(Zenrovio.Dormerex.Engineering.Firmware.Memory.MemoryTypeID.RAM_Memory1, volumeControlBeepTones) != volumeControlBeepTonesIndex)
                {
                    double originalLevel = hia.GetParamValue(Zenrovio.Dormerex.Engineering.Firmware.Memory.MemoryTypeID.RAM_Memory1, volumeControlBeepTonesLevel, 0);
                    hia.SetParamValue(Zenrovio.Dormerex.Engineering.Firmware.Memory.MemoryTypeID.RAM_Memory1, volumeControlBeepTones, volumeControlBeepTonesIndex);
                    hia.SetParamValue(Zenrovio.Dormerex.Engineering.Firmware.Memory.MemoryTypeID.RAM_Memory1, volumeControlBeepTonesLevel, 0, originalLevel);
                }
            }

            ParamIdentifier vCMinBeepTones = GetFirmwareParameterBasedOnVCIndexAndAdj(hia, "VCMinBeepTonesIndex");
            ParamIdentifierAcoustic vCMinBeepTonesLevel = (ParamIdentifierAcoustic)GetFirmwareParameterBasedOnVCIndexAndAdj(hia, "VCMinBeepTonesLevel");

            if ((int)vCMinBeepTones != UnmappedParameterId && (int)vCMinBeepTonesLevel != UnmappedParameterId)
            {
                double minBeepTonesIndex;

                // The minimum-tone slot keys off the top of the control (MaxPosition), not zero.
                // vc is cast to IPositionAdjustment here, so every VC adjustment found above must
                // implement it.
                if (e.NewPosition == ((Zenrovio.Dormerex.Audiology.Instrument.IPositionAdjustment)vc).MaxPosition & volumeControlsurpressedPhysicalVC)
                {
                    // Beep-pattern firmware uses 17 here, not 19. The at-limit values 14 and 8
                    // match the other slots, and the off-limit values are 12 for managed VC and 3
                    // otherwise.
                    minBeepTonesIndex = enableDVCBeepIndex == true ? 17 :
                        managedVC == true ? 14 : 8;
                }
                else
                {
                    minBeepTonesIndex = enableDVCBeepIndex == true ? 17 :
                        managedVC == true ? 12 : 3;
                }

                if (hia.GetParamValue(Zenrovio.Dormerex.Engineering.Firmware.Memory.MemoryTypeID.RAM_Memory1, vCMinBeepTones) != minBeepTonesIndex)
                {
                    double originalLevel = hia.GetParamValue(Zenrovio.Dormerex.Engineering.Firmware.Memory.MemoryTypeID.RAM_Memory1, vCMinBeepTonesLevel, 0);
                    hia.SetParamValue(Zenrovio.Dormerex.Engineering.Firmware.Memory.MemoryTypeID.RAM_Memory1, vCMinBeepTones, minBeepTonesIndex);
                    hia.SetParamValue(Zenrovio.Dormerex.Engineering.Firmware.Memory.MemoryTypeID.RAM_Memory1, vCMinBeepTonesLevel, 0, originalLevel);
                }
            }
        }

        /// <summary>
        /// Runs any calculations on related features when the gain value of a voice channel changes
        /// </summary>
        public static void RefreshVoiceIndicatorsAfterGainChange(HIAInstrument hiaInstrument)
        {
            // Under the restructured tone model the per-tone recalculation is skipped, but the cue
            // speech level is still updated.
            if (!hiaInstrument.Definition.SupportsAudiologyFeature(
                    Zenrovio.Dormerex.Audiology.Definition.AudiologyFeature.SymphonyToneRestructure))
            {
                foreach (HIABeepTonesLevelAdjustmentBase beepTone in hiaInstrument.IndicatorToneAdjustments)
                {
                    Zenrovio.Dormerex.Audiology.Instrument.IPresentationAdjustment pairedPresentationAdjustment = (Zenrovio.Dormerex.Audiology.Instrument.IPresentationAdjustment)hiaInstrument.Adjustments[beepTone.GetFrequencyAdjustmentPairedName()];

                    // Indicator tones are recalculated only when their paired presentation offers
                    // speech. The telephone tone is always recalculated, as long as its pair
                    // exists.
                    if (pairedPresentationAdjustment != null
                        && (pairedPresentationAdjustment.IsSpeechAvailable || beepTone.Name == "TelephoneBeepTonesLevel"))
                    {
                        beepTone.ReCalculateFirmware();
                    }
                }
            }

            SetCueIndicatorSpeechLevel(hiaInstrument);
        }

        /// <summary>
        /// Updates Self Learning after gain changes take place in memory. Should be called after the changes are made.
        /// </summary>
        /// <param name="hi">Audiology Instrument</param>
        /// <param name="memoryIndex">Current memory index</param>
        public static void RefreshSelfLearningAfterGainChange(HIAInstrument hi, int memoryIndex)
        {
            Zenrovio.Dormerex.Audiology.Instrument.IMemory currentMemory = hi.GetMemory(memoryIndex);

            // A memory without self learning is skipped. Suppression prevents a modification flag
            // from being raised for gain changes the code made itself.
            if (currentMemory.SelfLearning != null && !currentMemory.SelfLearning.SuppressResponseModifiedEvent)
            {
                currentMemory.SelfLearning.ResponseModified = true;
            }
        }

        /// <summary>
        /// Get memory paramater values from the packages that gets downloaded to the device.
        /// </summary>
        /// <param name="audInst">the HIAinstrument object</param>
        /// <param name="parameterName">the name of the parameter</param>
        /// <returns>the memory parameter values array</returns>
        public static double[] GetMemoryParameterValuesFromPC(HIAInstrument audInst, string parameterName)
        {
            Zenrovio.Dormerex.Audiology.Definition.AudiologyInstrumentConfig audiologyInstrumentConfig = audInst.Definition.AudiologyInstrumentConfig;
            Zenrovio.Dormerex.Engineering.Instrument.EngineeringInstrument engInstrument = (Zenrovio.Dormerex.Engineering.Instrument.EngineeringInstrument)audInst;

            double[] pcValues = GetMemoryParameterValuesFromXML(ParametersFactory.GetPerformanceParameters(audiologyInstrumentConfig, GetFWConfigString(engInstrument)), parameterName);

            return pcValues == null ? null : QuantizeMemoryValues(audInst, pcValues, parameterName);
        }

        /// <summary>
        /// Returns the memory parameters values of a specific parameter ID extracted from all the xml fragments. Xml Fragments must correspond to parameter xml from the PC's
        /// Fittings - Diagnostic Information tab.
        /// </summary>
        /// <param name="xmlFlag">A list of strings, in xml fragments representing the memory parameter values.</param>
        /// <param name="parameterName">the name of the parameter</param>
        /// <returns>a collection of double typed memory parameter values</returns>
        private static double[] GetMemoryParameterValuesFromXML(List<string> xmlFlag, string parameterName)
        {
            // Iterate through the xml fragments in the order the PC produced them; the first fragment holding the parameter wins.
            foreach (string curTarget in xmlFlag)
            {
                // Only parameters under an EEPROM_Memory1 Memory element count. Value is converted
                // with the XAttribute explicit cast, which parses invariantly. A Parameter without
                // ID, or a Memory without Type, throws here.
                IEnumerable<double> memoryParameterValues = XDocument.Parse(curTarget).Descendants("Memory")
                            .Elements("Parameter")
                            .Where(parameter => parameter.Parent.Attribute("Type").Value == "EEPROM_Memory1" && parameter.Attribute("ID").Value == parameterName)
                            .Select(parameter => (double)parameter.Attribute("Value"));

                // The first fragment with any match is returned, and later fragments are not read.
                // When nothing matches anywhere, the result is null.
                if (memoryParameterValues != null && memoryParameterValues.Count() > 0)
                {
                    return memoryParameterValues.ToArray();
                }
            }

            // Could not find parameter in XML
            return null;
        }

        /// <summary>
        /// Returns the OCL values and Gain values extracted from the the fragment PC passed down to the HCD.
        /// </summary>
        /// <param name="audInst">Current HIA Instrument</param>
        /// <param name="loadParameters">True if we should load OCL and Gain from firmware, 
        /// False if we should load them from the PC's xml fragments</param>
        /// <param name="audiologyInstrumentConfig">Audiology instrument config</param>
        /// <param name="engInstrument">Current engineering instrument</param>
        /// <param name="oclParameter">OCL Parameter identifier</param>
        /// <param name="gainParameter">Gain parameter identifier</param>
        /// <returns>OCL and Gain Values</returns>
        public static Dictionary<string, double[]> GetOCLAndGainValuesFromPC(HIAInstrument audInst, bool loadParameters, Zenrovio.Dormerex.Audiology.Definition.AudiologyInstrumentConfig audiologyInstrumentConfig, Zenrovio.Dormerex.Engineering.Instrument.EngineeringInstrument engInstrument, ParamIdentifier oclParameter, ParamIdentifier gainParameter)
        {
            Dictionary<string, double[]> oclGainValues = new Dictionary<string, double[]>();

            // The arrays are sized from memory 0's DSP channel count. The channel walk must not
            // yield more DSP channels than this, or the index overflows.
            int dspChannelCount = ((HIAMemory)audInst.Memories[0]).DSPChannelCount;

            if (loadParameters)
            {
                int channelCount = 0;
                double[] collectedOcl = new double[dspChannelCount];
                double[] collectedGain = new double[dspChannelCount];

                foreach (Zenrovio.Dormerex.Audiology.Instrument.IChannel channel in audInst.Memories[0].Channels)
                {
                    foreach (HIAChannelFrequency dspChannel in ((HIAChannel)channel).DSPChannels)
                    {
                        collectedOcl[channelCount] = audInst.GetParamValue(MemoryTypeID.WIDE_Memory1, oclParameter, dspChannel.ChannelIndex);
                        collectedGain[channelCount] = audInst.GetParamValue(MemoryTypeID.WIDE_Memory1, gainParameter, dspChannel.ChannelIndex);
                        channelCount++;
                    }
                }

                oclGainValues.Add("ocl", collectedOcl);
                oclGainValues.Add("gain", collectedGain);
            }
            else
            {
                // Get from XML
                oclGainValues = GetOCLAndGainValuesFromXML(ParametersFactory.GetPerformanceParameters(audiologyInstrumentConfig, GetFWConfigString(engInstrument)), dspChannelCount, oclParameter.ToString(), gainParameter.ToString());
                // XML values are quantized to firmware steps. Firmware reads are already
                // quantized, so that path skips this step.
                oclGainValues["ocl"] = QuantizeMemoryValues(audInst, oclGainValues["ocl"], oclParameter);
                oclGainValues["gain"] = QuantizeMemoryValues(audInst, oclGainValues["gain"], gainParameter);
            }

            return oclGainValues;
        }

        /// <summary>
        /// Gets Expansion Threshold values
        /// </summary>
        /// <param name="audInst">Current Audiology Instrument</param>
        /// <param name="loadParameters">True if we should load from firmware, False if they should be computed or read from the PC's xml fragments</param>
        /// <param name="audiologyInstrumentConfig">Audiology instrument config</param>
        /// <param name="engInstrument">Current engineering instrument</param>
        /// <param name="memoryType">Memory type to use for Device Independenttargets</param>
        public static double[] GetExpansionThresholdsFromPC(HIAInstrument audInst, bool loadParameters, Zenrovio.Dormerex.Audiology.Definition.AudiologyInstrumentConfig audiologyInstrumentConfig, Zenrovio.Dormerex.Engineering.Instrument.EngineeringInstrument engInstrument, MemoryTypeID memoryType = MemoryTypeID.WIDE_Memory1)
        {
            return GetThresholdValues(audInst, loadParameters, audiologyInstrumentConfig, engInstrument, ParamIdentifierAcoustic.EXPANSION_THRESHOLD, "ExpansionThreshold", MemoryEnvironment.MECO, memoryType);
        }

        /// <summary>
        /// Gets Compression Threshold values
        /// </summary>
        /// <param name="audInst">Current Audiology Instrument</param>
        /// <param name="loadParameters">True if we should load from firmware, False if they should be computed or read from the PC's xml fragments</param>
        /// <param name="audiologyInstrumentConfig">Audiology instrument config</param>
        /// <param name="engInstrument">Current engineering instrument</param>
        /// <param name="memoryType">Memory type to use for Device Independenttargets</param>
        public static double[] GetCompressionThresholdsFromPC(HIAInstrument audInst, bool loadParameters, Zenrovio.Dormerex.Audiology.Definition.AudiologyInstrumentConfig audiologyInstrumentConfig, Zenrovio.Dormerex.Engineering.Instrument.EngineeringInstrument engInstrument, MemoryTypeID memoryType = MemoryTypeID.WIDE_Memory1)
        {
            return GetThresholdValues(audInst, loadParameters, audiologyInstrumentConfig, engInstrument, ParamIdentifierAcoustic.COMPRESSION_THRESHOLD, "CompressionThreshold", MemoryEnvironment.MECO, memoryType);
        }

        /// <summary>
        /// Gets threshold values from firmware, computed input targets or the PC's xml fragments
        /// </summary>
        /// <param name="audInst">Current Audiology Instrument</param>
        /// <param name="loadParameters">True if we should load from firmware, False if they should be computed or read from the PC's xml fragments</param>
        /// <param name="thresholdParam">The parameter ID to use</param>
        /// <param name="thresholdName">The attribute name to use to search XML</param>
        /// <param name="memoryEnvironment">Memory environment needed to access some possible input targets</param>
        /// <param name="memType">Memory type to use for Device Independenttargets</param>
        public static double[] GetThresholdValues(HIAInstrument audInst, bool loadParameters, Zenrovio.Dormerex.Audiology.Definition.AudiologyInstrumentConfig audiologyInstrumentConfig, Zenrovio.Dormerex.Engineering.Instrument.EngineeringInstrument engInstrument, ParamIdentifierAcoustic thresholdParam, string thresholdName, MemoryEnvironment memoryEnvironment, MemoryTypeID memType = MemoryTypeID.WIDE_Memory1, int memoryIndex = 0)
        {
            int dspChannelCount = ((HIAMemory)audInst.Memories[0]).DSPChannelCount;
            double[] collectedThresholds = null;

            if (loadParameters)
            {
                int channelCount = 0;
                collectedThresholds = new double[dspChannelCount];

                foreach (Zenrovio.Dormerex.Audiology.Instrument.IChannel channel in audInst.Memories[0].Channels)
                {
                    foreach (HIAChannelFrequency dspChannel in ((HIAChannel)channel).DSPChannels)
                    {
                        collectedThresholds[channelCount] = audInst.GetParamValue(memType, thresholdParam, dspChannel.ChannelIndex);
                        channelCount++;
                    }
                }
            }
            else if (audiologyInstrumentConfig.ProductFamily.ToFirmware().IsGreaterThanOrEqualTo(Zenrovio.Dormerex.Audiology.Definition.Firmware.Second)
                && thresholdParam != ParamIdentifierAcoustic.EXPANSION_THRESHOLD && thresholdParam != ParamIdentifierAcoustic.COMPRESSION_THRESHOLD)
            {
                // Compute the auto input targets from Tatra Curves
                Zenrovio.Dormerex.Audiology.Instrument.IMemory currentMemory = audInst.GetMemory(memoryIndex);

                int broadBand;

                // Assign correct broadband based on the threshold we are after
                switch ((int)thresholdParam)
                {
                    case (int)ParamIdentifierAcoustic.INPUT_THRESHOLD:
                        // Broadband input levels per threshold: input is 55 for coil, loop or
                        // non-acoustic streaming and 50 otherwise, mid is 65, full-on is 80. The
                        // expansion and compression thresholds passed by the public wrappers are
                        // read from the XML below instead.
                        broadBand = (EnumExtensions.IsCoilOrLoopEnvironment(memoryEnvironment) || EnumExtensions.IsReceiveStreamFromNonAcousticEnvironment(memoryEnvironment)) ? 55 : 50;
                        break;
                    case (int)ParamIdentifierAcoustic.MID_THRESHOLD:
                        broadBand = 65;
                        break;
                    case (int)ParamIdentifierAcoustic.FULL_ON_THRESHOLD:
                        broadBand = 80;
                        break;
                    default:
                        throw new ArgumentException("Unhandled threshold parameter: " + thresholdParam);
                }

                TatraTransformations transformations = new TatraTransformations(audInst.Model.FrequencySetProvider);
                FittingFormula formula = currentMemory.IsMusicMECOMemory() ? FittingFormula.MecoMusic : FittingFormula.Meco;
                Zenrovio.Dormerex.Audiology.Curve broadbandInput100 = transformations.GetBroadbandInput100Hz(broadBand, formula);

                // The transformed curve gives one value per firmware channel. Acoustic
                // environments then add the MLE correction per channel.
                collectedThresholds = engInstrument.Model.CalculateResponse(ModelCalculationType.Transform, StimulisMode.Sequential, 0, broadbandInput100).Values.ToArray();

                CorrectAcousticInputThresholds(audInst, audInst.Model.FrequencySetProvider.FirmwareChannelCenterFrequencies, memoryEnvironment, collectedThresholds);
            }
            else
            {
                string[] possibleHAIXML = ParametersFactory.GetCreationParameters(audiologyInstrumentConfig, GetFWConfigString(engInstrument)).ToArray();
                foreach (string possibleHAIXMLString in possibleHAIXML)
                {
                    // Creation-parameter documents are tried in order, and the first that holds
                    // the threshold is used and quantized. When none holds it, the result stays
                    // null.
                    collectedThresholds = GetThresholdValuesFromXML(possibleHAIXMLString, dspChannelCount, thresholdName);

                    if (collectedThresholds != null)
                    {
                        QuantizeAcousticThresholds(audInst, thresholdParam, memType, collectedThresholds);
                        break;
                    }
                }
            }

            return collectedThresholds;
        }

        /// <summary>
        /// Gets digital parameter values from the PC XML message
        /// </summary>
        /// <param name="audInst">Current HIAInstrument</param>
        /// <param name="loadParameters">True to load from firmware, False to load from XML</param>
        /// <param name="audiologyInstrumentConfig">Audiology instrument config</param>
        /// <param name="engInstrument">Current engineering instrument</param>
        /// <param name="memoryID">Memory to load from in firmware</param>
        /// <param name="paramIdentifier">Firmware parameter identifier</param>
        public static double[] GetChannelParameterValues(HIAInstrument audInst, bool loadParameters, Zenrovio.Dormerex.Audiology.Definition.AudiologyInstrumentConfig audiologyInstrumentConfig, Zenrovio.Dormerex.Engineering.Instrument.EngineeringInstrument engInstrument, MemoryTypeID memoryID, ParamIdentifier paramIdentifier)
        {
            // Channel count here comes from MaxFirmwareDSPBands rather than memory 0, so the XML
            // array and the quantize loop have the same length.
            int dspChannelCount = audInst.Model.FrequencySetProvider.MaxFirmwareDSPBands;
            double[] collectedValues = null;

            // A parameter without a definition for channel 0 returns null before any read.
            if (audInst.GetParamDefinition(memoryID, paramIdentifier, 0) == null)
            {
                return collectedValues;
            }

            if (loadParameters)
            {
                int channelCount = 0;
                collectedValues = new double[dspChannelCount];

                foreach (Zenrovio.Dormerex.Audiology.Instrument.IChannel channel in audInst.Memories[0].Channels)
                {
                    foreach (HIAChannelFrequency dspChannel in ((HIAChannel)channel).DSPChannels)
                    {
                        collectedValues[channelCount] = audInst.GetParamValue(memoryID, paramIdentifier, dspChannel.ChannelIndex);
                        channelCount++;
                    }
                }
            }
            else
            {
                string paramId = paramIdentifier.ToString();
                string memoryName = memoryID.ToString();

                collectedValues = GetParameterFromXml(ParametersFactory.GetPerformanceParameters(audiologyInstrumentConfig, GetFWConfigString(engInstrument)), dspChannelCount, memoryName, paramId);

                if (collectedValues != null)
                {
                    QuantizeDigitalValues(audInst, paramIdentifier, memoryID, collectedValues);
                }
            }

            return collectedValues;
        }
        #endregion

        #region Private Functions

        private static void CorrectAcousticInputThresholds(Zenrovio.Dormerex.Audiology.Instrument.IAudiologyInstrument ai, int[] channelCenterFrequencies, MemoryEnvironment memoryEnvironment, double[] thresholds)
        {
            if (EnumExtensions.IsNonAcousticEnvironment(memoryEnvironment))
            {
                return;
            }

            HIAInstrument hia = (HIAInstrument)ai;

            AudiologyMetadata metadata = new AudiologyMetadata { Style = hia.Definition.AudiologyInstrumentConfig.Style, FitDepth = hia.Definition.AudiologyInstrumentConfig.FitDepth };
            Zenrovio.Dormerex.Audiology.Curve consolidatedMleCurve = new CurveData().GetConsolidatedMLECurve(metadata, channelCenterFrequencies);

            // The MLE curve must have at least as many points as thresholds. Index i is matched to
            // channel i.
            for (int i = 0; i < thresholds.Count(); ++i)
            {
                thresholds[i] += consolidatedMleCurve.GetByIndex(i);
            }
        }

        private static void QuantizeAcousticThresholds(HIAInstrument audInst, ParamIdentifierAcoustic thresholdParam, MemoryTypeID memType, double[] thresholds)
        {
            // Quantize the threshold values
            int channelCount = 0;

            foreach (Zenrovio.Dormerex.Audiology.Instrument.IChannel channel in audInst.Memories[0].Channels)
            {
                // Each value is quantized by writing it to the parameter, reading it back at
                // firmware resolution, then restoring the previous value. The restore must come
                // last or the computed value is left in the device image.
                foreach (HIAChannelFrequency dspChannel in ((HIAChannel)channel).DSPChannels)
                {
                    // The value is read before the write so the round trip leaves this channel as
                    // it found it.
                    double storedThreshold = audInst.GetParamValue(memType, thresholdParam, dspChannel.ChannelIndex);
                    audInst.SetParamValue(memType, thresholdParam, dspChannel.ChannelIndex, thresholds[channelCount]);
                    // Read-back gives the value snapped to firmware steps. thresholds is indexed
                    // by running DSP order while the parameter is addressed by ChannelIndex, so
                    // both walks must follow the same channel order.
                    thresholds[channelCount] = audInst.GetParamValue(memType, thresholdParam, dspChannel.ChannelIndex);
                    audInst.SetParamValue(memType, thresholdParam, dspChannel.ChannelIndex, storedThreshold);
                    channelCount++;
                }
            }
        }

        private static void QuantizeDigitalValues(HIAInstrument audInst, ParamIdentifier paramIdentifier, MemoryTypeID memType, double[] channelValues)
        {
            int dspChannelsPerVoicedChannel = audInst.Model.FrequencySetProvider.MaxFirmwareDSPBands;

            // Same write, read back, restore round trip as the acoustic version, but with
            // autoWrite false so nothing is sent to the device. Here the channel index is used
            // directly as the firmware channel, and channelValues must hold at least
            // MaxFirmwareDSPBands entries.
            for (int channelCount = 0; channelCount < dspChannelsPerVoicedChannel; ++channelCount)
            {
                double storedParam = audInst.GetParamValue(memType, paramIdentifier, channelCount);
                audInst.SetParamValue(memType, paramIdentifier, channelCount, channelValues[channelCount], autoWrite: false);
                channelValues[channelCount] = audInst.GetParamValue(memType, paramIdentifier, channelCount);
                audInst.SetParamValue(memType, paramIdentifier, channelCount, storedParam, autoWrite: false);
            }
        }

        /// <summary>
        /// Quantize memory values to firmware range
        /// </summary>
        /// <param name="audInst">Current HIAInstrument</param>
        /// <param name="pcValues">Parameters to quantize</param>
        /// <param name="paramIdentifier">Parameter ID</param>
        private static double[] QuantizeMemoryValues(HIAInstrument audInst, double[] pcValues, ParamIdentifier paramIdentifier)
        {
            double[] quantizedValues = new double[pcValues.Length];

            // The return value of SetParamValue is taken as the quantized value, so nothing is
            // read back. The previous value is restored straight after with autoWrite false.
            // pcValues must not be null; a parameter missing from the XML is returned as null
            // before reaching here.
            for (int i = 0; i < pcValues.Length; i++)
            {
                double storedParam = audInst.GetParamValue(MemoryTypeID.WIDE_Memory1, paramIdentifier, i);
                quantizedValues[i] = audInst.SetParamValue(MemoryTypeID.WIDE_Memory1, paramIdentifier, i, pcValues[i], autoWrite: false);
                audInst.SetParamValue(MemoryTypeID.WIDE_Memory1, paramIdentifier, i, storedParam, autoWrite: false);
            }

            return quantizedValues;
        }

        /// <summary>
        /// Quantize memory values to firmware range
        /// </summary>
        /// <param name="audInst">Current HIAInstrument</param>
        /// <param name="pcValues">Parameters to quantize</param>
        /// <param name="sParamId">Parameter ID</param>
        private static double[] QuantizeMemoryValues(HIAInstrument audInst, double[] pcValues, string sParamId)
        {
            ParamIdentifier paramIdentifier = (ParamIdentifier)ParamDefinition.GetParameterIdForName(sParamId);
            return QuantizeMemoryValues(audInst, pcValues, paramIdentifier);
        }

        /// <summary>
        /// Gets Firmware Configuration string from engineering instrument
        /// </summary>
        /// <param name="ei">Engineering Instrument</param>
        /// <returns>firmware config string</returns>
        public static string GetFWConfigString(Zenrovio.Dormerex.Engineering.Instrument.EngineeringInstrument ei)
        {
            return GetFWConfigString(ei.FirmwareData.FirmwareConfig);
        }

        /// <summary>
        /// Gets Firmware Configuration string from firmware configuration
        /// </summary>
        /// <param name="firmwareConfig">Firmware Configuration</param>
        /// <returns>Firmware config string</returns>
        public static string GetFWConfigString(Zenrovio.Dormerex.Engineering.Firmware.FirmwareConfig firmwareConfig)
        {
            // The output is five dot-separated fields, with the last four padded to two digits.
            // For example 3, 1, 7, 2, 0 gives "3.01.07.02.00". Invariant culture keeps the format
            // the same across locales.
            return string.Format(CultureInfo.InvariantCulture, "{0}.{1:00}.{2:00}.{3:00}.{4:00}", firmwareConfig.PlatformID, firmwareConfig.PlatformVersion, firmwareConfig.FirmwareID, firmwareConfig.FittingBreakingVersion, firmwareConfig.FittingCompatibleVersion);
        }

        #region XML Processing

        /// <summary>
        /// Finds the Parameter values of OCL and Gain from the given fragment.
        /// </summary>
        /// <param name="xmlFrags">A list of strings, in xml fragments representing the OCL and Gain Values for a Memory.</param>
        /// <param name="dspChannelCount">total number of dsp channels in the fragments</param>
        /// <param name="oclParameterName">the OCL parameter name</param>
        /// <param name="gainParameterName">the Gain parameter name</param>
        /// <returns>returns a dictionary of Collections of "OCL" and "Gain" values as doubles</returns>
        private static Dictionary<string, double[]> GetOCLAndGainValuesFromXML(IEnumerable<string> xmlFrags, int dspChannelCount, string oclParameterName, string gainParameterName)
        {
            XmlNamespaceManager manager = new XmlNamespaceManager(new NameTable());
            XmlParserContext context = new XmlParserContext(null, manager, null, XmlSpace.None);
            Dictionary<string, double[]> oclGainValues = new Dictionary<string, double[]>();
            // Unfound channels stay 0, and when no fragment is complete the result is all zeros,
            // not null.
            double[] oclValues = new double[dspChannelCount];
            double[] gainValues = new double[dspChannelCount];
            int gainCount = 0;
            int oclCount = 0;
            bool foundValues = false;
            
            // Iterate through the xml fragments in the order the PC produced them; stop at the first one holding all values.
            foreach (string curTarget in xmlFrags)
            {
                XmlTextReader reader = new XmlTextReader(curTarget, XmlNodeType.Element, context);
                // A null resolver stops external entities from being fetched while parsing
                // fragments.
                reader.XmlResolver = null;
                string memType = string.Empty;
                int channel = 0; // bandIndex
                while (reader.Read())
                {
                    if (reader.IsStartElement())
                    {
                        if (reader.LocalName == "Memory")
                        {
                            memType = reader.GetAttribute("Type");
                        }

                        if (memType == "RAM_Memory1" || memType == "EEPROM_Memory1")
                        {
                            if (reader.LocalName == "Parameter")
                            {
                                if (reader.GetAttribute("ID") == gainParameterName)
                                {
                                    // Values are placed by their Channel attribute. A Channel of
                                    // dspChannelCount or higher throws, and duplicates overwrite
                                    // the earlier value but still count toward completion.
                                    channel = Int32.Parse(reader.GetAttribute("Channel"), CultureInfo.InvariantCulture);
                                    gainValues[channel] = double.Parse(reader.GetAttribute("Value"), CultureInfo.InvariantCulture);
                                    gainCount++;
                                }

                                if (reader.GetAttribute("ID") == oclParameterName)
                                {
                                    channel = Int32.Parse(reader.GetAttribute("Channel"), CultureInfo.InvariantCulture);
                                    oclValues[channel] = double.Parse(reader.GetAttribute("Value"), CultureInfo.InvariantCulture);
                                    oclCount++;
                                }

                                // Completion requires both counts to reach the channel count
                                // within one fragment read. The counts carry across fragments,
                                // though, so values split over fragments can also complete.
                                if (oclCount == dspChannelCount && gainCount == dspChannelCount)
                                {
                                    oclGainValues.Add("ocl", oclValues);
                                    oclGainValues.Add("gain", gainValues);
                                    foundValues = true;
                                    // This break leaves only the while loop. The foundValues check
                                    // below then stops the fragment loop.
                                    break;
                                }
                            }
                        }
                    }
                }

                reader.Close();

                // If we found values, no need to look at more fragments
                if (foundValues)
                {
                    break;
                }
            }

            // Didn't find values, return OCL and gain of 0
            if (!foundValues)
            {
                oclGainValues.Add("ocl", oclValues);
                oclGainValues.Add("gain", gainValues);
            }

            return oclGainValues;
        }

        public static double[] GetThresholdValuesFromXML(string xmlFrag, int dspChannelCount, string thresholdAttributeName)
        {
            XmlNamespaceManager manager = new XmlNamespaceManager(new NameTable());
            XmlParserContext context = new XmlParserContext(null, manager, null, XmlSpace.None);
            XmlTextReader reader = new XmlTextReader(xmlFrag, XmlNodeType.Element, context);
            reader.XmlResolver = null;
            string memType = string.Empty;
            double[] thresholdValues = new double[dspChannelCount];
            int thresholdCount = 0;
            bool foundValues = false;

            while (reader.Read())
            {
                if (reader.IsStartElement())
                {
                    if (reader.LocalName == "Memory")
                    {
                        memType = reader.GetAttribute("Type");
                    }

                    if (memType == "RAM_Memory1" || memType == "EEPROM_Memory1")
                    {
                        if (reader.LocalName == "Parameter")
                        {
                            if (reader.GetAttribute("ID") == thresholdAttributeName)
                            {
                                // Thresholds are stored in document order, not by Channel. More
                                // matches than dspChannelCount stop at the count check before any
                                // overflow.
                                thresholdValues[thresholdCount] = double.Parse(reader.GetAttribute("Value"), CultureInfo.InvariantCulture);
                                thresholdCount++;
                                foundValues = true;
                            }

                            // Reading stops once the channel count is reached, which takes only
                            // the first memory's block when RAM and EEPROM both list the
                            // threshold.
                            if (thresholdCount == dspChannelCount)
                            {
                                break;
                            }
                        }
                    }
                }
            }

            reader.Close();

            if (!foundValues)
            {
                thresholdValues = null;
            }

            return thresholdValues;
        }

        /// <summary>
        /// Gets the parameter value of the given memory parameter based on the firmware memory and memory parameter passed in from the fragments. Returned array of doubles in
        /// order of the channel index.
        /// </summary>
        /// <param name="xmlFrags">A list of strings, in xml fragments representing the parameter for a Memory.</param>
        /// <param name="dspChannelCount">total number of dsp channels in the fragments</param>
        /// <param name="memoryName">the name of the memory</param>
        /// <param name="parameterName">the name of the parameter</param>
        /// <returns>returns the memory parameter values as doubles</returns>
        public static double[] GetParameterFromXml(IEnumerable<string> xmlFrags, int dspChannelCount, string memoryName, string parameterName)
        {
            XmlNamespaceManager manager = new XmlNamespaceManager(new NameTable());
            XmlParserContext context = new XmlParserContext(null, manager, null, XmlSpace.None);
            // memType and the counts persist across fragments. A fragment without a Memory element
            // is matched against the previous fragment's memory type.
            string memType = string.Empty;
            double[] parameterValues = new double[dspChannelCount];
            int parameterCount = 0;
            int channel = 0;
            bool foundValues = false;

            // Iterate through the xml fragments in the order the PC produced them.
            foreach (string curTarget in xmlFrags)
            {
                XmlTextReader reader = new XmlTextReader(curTarget, XmlNodeType.Element, context);
                reader.XmlResolver = null;
                while (reader.Read())
                {
                    if (reader.IsStartElement())
                    {
                        // Read the memory descriptor
                        if (reader.LocalName == "Memory")
                        {
                            memType = reader.GetAttribute("Type");
                        }

                        // If its the Memory we are after, get the memory parameter value
                        if (memType == memoryName && reader.LocalName == "Parameter")
                        {
                            if (reader.GetAttribute("ID") == parameterName)
                            {
                                channel = Int32.Parse(reader.GetAttribute("Channel"), CultureInfo.InvariantCulture);
                                parameterValues[channel] = double.Parse(reader.GetAttribute("Value"), CultureInfo.InvariantCulture);
                                parameterCount++;
                                foundValues = true;
                            }

                            if (parameterCount == dspChannelCount)
                            {
                                // The break ends only the current fragment. Later fragments are
                                // still read and may overwrite channels and push the count past
                                // dspChannelCount.
                                break;
                            }
                        }
                    }
                }

                reader.Close();
            }

            // Partial results come back with 0 for the missing channels. Null is returned only
            // when no value was found at all.
            if (!foundValues)
            {
                parameterValues = null;
            }

            return parameterValues;
        }
        #endregion


        public static Zenrovio.Dormerex.Audiology.Data.IAudiologyParametersData LoadParametersFactory()
        {
            Zenrovio.Dormerex.Audiology.Data.AudiologyDataFactory dataFactory = new Zenrovio.Dormerex.Audiology.Data.AudiologyDataFactory();
            // Create returns null through as when the product does not implement
            // IAudiologyParametersData.
            return dataFactory.Create("IAudiologyParametersData") as Zenrovio.Dormerex.Audiology.Data.IAudiologyParametersData;
        }
        #endregion
    }
}
