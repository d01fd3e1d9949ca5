/*
 * Supplies default compression thresholds and gain/OCL values by delegating to
 * CommonAdjustmentFunctions, checks a newly built instrument, and adds the volume-control
 * adjustments that its circuit features call for. Memory environments are corrected in place. The
 * start-state check gathers every GLoud, GSoft and band-position conflict across all memories and
 * channels, then throws one AudiologyException that lists them all. Circuit features for a package
 * come from a data reader, and an empty result counts as an unknown package. Each volume-control
 * method adds its adjustments only when the definition or the instrument reports the matching
 * feature, then adds the beep-tone groups (frequency, level, enabled), each as main, max and min.
 */
using System.Collections.Generic ;
using System.Data ;
using System.Diagnostics.Contracts ;
using System.Globalization ;
using System.Linq ;
using System.Security.Cryptography.X509Certificates ;
using System.Text ;
using Zenrovio.Dormerex.Audiology.Definition ;
using Zenrovio.Dormerex.Audiology.Instrument ;
using Zenrovio.Dormerex.Audiology.TargetGeneration ;
using Zenrovio.Dormerex.Audiology.Data ;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia ;
using Zenrovio.Dormerex.Audiology.BestFit ;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments ;
using Zenrovio.Dormerex.Engineering.Data ;
using Zenrovio.Dormerex.Engineering.Firmware ;
using Zenrovio.Dormerex.Engineering.Firmware.Memory ;
using Zenrovio.Dormerex.Engineering.Instrument ;
using Audiology = Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia
{
    /// <summary>
    /// Builds a HIA Hearing instrument by creating all memories, channels, bands, 
    /// adjustments and parameter sets based on the instrument Definition.
    /// </summary>
    public abstract partial class HIAInstrumentBuilder : ICachingInstrumentBuilder
    {
        /// <summary>
        /// Passes the Memory5x memory type to the shared helper; because the method is virtual, a
        /// derived builder can supply thresholds from elsewhere.
        /// </summary>
        protected virtual double[] GetDefaultCompressionThresholdFromPC(HIAInstrument hiaInstrument, bool loadParameters, AudiologyInstrumentConfig audiologyInstrumentConfig, EngineeringInstrument engineeringInstrument)
        {
            // Get CompressionThreshold from default PC.
            return CommonAdjustmentFunctions.GetCompressionThresholdsFromPC(hiaInstrument, loadParameters, audiologyInstrumentConfig, engineeringInstrument, MemoryTypeID.Memory5x);
        }

        /// <summary>
        /// Asks the shared helper for two parameters, OutputCompLimit and ChannelMaxGain, and
        /// returns its string-keyed arrays unchanged.
        /// </summary>
        protected virtual Dictionary<string, double[]> GetDefaultGainAndOCLFromPC(HIAInstrument hiaInstrument, bool loadParameters, AudiologyInstrumentConfig audiologyInstrumentConfig, EngineeringInstrument engineeringInstrument)
        {
            // Get OutputCompLimit and ChannelMaxGain from default PC.
            return
                CommonAdjustmentFunctions.GetOCLAndGainValuesFromPC
                (
                    hiaInstrument,
                    loadParameters,
                    audiologyInstrumentConfig,
                    engineeringInstrument,
                    ParamIdentifier.OutputCompLimit,
                    ParamIdentifier.ChannelMaxGain
                );
        }

        /// <summary>
        /// Makes sure every memory of the instrument is set to a supported memory environment.
        /// </summary>
        /// <param name="ai">Audiology instrument to be prepared.</param>
        private static void EnsureMemoriesAreSetValid(IAudiologyInstrument ai)
        {
            // Check every memory of this instrument.
            foreach (var memory in ai.GetAllMemories().ToList())
            {
                var me = memory.MemoryEnvironment;
                // The bool result is ignored here, because each memory's environment is corrected
                // in place whether or not it changed.
                EnsureMemoryIsSetValid(memory);
            }
        }

        /// <summary>
        /// Sets the memory to a supported memory environment when its current one is not supported.
        /// </summary>
        /// <param name="memory">memory to check</param>
        /// <returns>whether or not the memory was "fixed" to be on a supported mem env</returns>
        private static bool EnsureMemoryIsSetValid(IMemory memory)
        {
            bool bMemEnvWasInvalid = false;
            // The memory supplies its own supported list, and the first entry of that list is the
            // fallback used below, so the list is expected to hold at least one environment.
            var supportedMemEnvs = memory.GetEnvironmentList();

            // If the MemoryEnvironment is not valid then fix it.
            if (!supportedMemEnvs.Any(env => env.MemoryEnvironment == memory.MemoryEnvironment))
            {
                // The flag is set before the replacement is chosen, so the method reports true
                // whichever branch runs.
                bMemEnvWasInvalid = true;
                // Only devices whose CrosBiCrosDeviceType is None take the first supported
                // environment; any other device type is set to BAHAMAUSBTecR without checking that
                // it is in the supported list.
                if (memory.ParentInstrument.CrosBiCrosDeviceType == CrosBiCrosDeviceType.None)
                {
                    memory.MemoryEnvironment = supportedMemEnvs[0].MemoryEnvironment;
                }
                else
                {
                    memory.MemoryEnvironment = MemoryEnvironment.BAHAMAUSBTecR;
                }
            }

            // Returns true only when the current environment was missing from the supported list
            // and was replaced; a memory that was already supported is left untouched and gives
            // false.
            return bMemEnvWasInvalid;
        }

        /// <summary>
        /// Check that GLoud is not below GSoft and that the bands of each channel start consistently with GSoft.
        /// </summary>
        /// <param name="hiaInstrument">instrument to check</param>
        private void CheckAidIsStartingInValidState(HIAInstrument hiaInstrument)
        {
            // Problems from every memory and channel pile up here, so a single exception at the
            // end reports all of them, not just the first.
            StringBuilder sbBadMemTypes = new StringBuilder();
            // Holds the band positions of the current channel for the "no match" message; it is
            // cleared for each channel at the step below so earlier channels' bands don't leak in.
            StringBuilder sbTemp = new StringBuilder();
            foreach (IMemory mem in hiaInstrument.GetAllMemories())
            {
                foreach (IChannel chan in mem.Channels)
                {
                    // Per channel, GLoud equal to GSoft is allowed; only a GLoud position strictly
                    // below GSoft is reported.
                    if (chan.Adjustments["GLoud"].Position < chan.Adjustments["GSoft"].Position)
                    {
                        sbBadMemTypes.AppendFormat(CultureInfo.CurrentCulture, "  Mem[{0}].Chan[{1}].GLoud starts at {2} which cannot be less than GSoft which starts at {3}.\r\n", mem.MemoryIndex, chan.ChannelIndex, chan.Adjustments["GLoud"].Position, chan.Adjustments["GSoft"].Position);
                    }
                    bool bFoundMatch = false;
                    sbTemp.Length = 0;
                    foreach (Band band in mem.Bands)
                    {
                        // Both ends of the range are inclusive, so a band whose display frequency
                        // sits exactly on a shared edge counts for both neighbouring channels.
                        if (band.DisplayFrequency >= chan.LowFrequency && band.DisplayFrequency <= chan.HighFrequency)
                        {
                            // At least one band in the channel must start at exactly the GSoft
                            // position. For example, with GSoft 10 and bands at 10 and 12 a match
                            // is found; with bands at 12 and 14 none is.
                            if (band.Adjustment.Position == chan.Adjustments["GSoft"].Position)
                            {
                                bFoundMatch = true;
                            }
                            // A band below GSoft is reported on its own, even when another band in
                            // the same channel matches GSoft.
                            if (band.Adjustment.Position < chan.Adjustments["GSoft"].Position)
                            {
                                sbBadMemTypes.AppendFormat(CultureInfo.CurrentCulture, "  Mem[{0}].Band[{1}] starts at {2} which cannot be less than GSoft which starts at {3}.\r\n", mem.MemoryIndex, band.BandIndex, band.Adjustment.Position, chan.Adjustments["GSoft"].Position);
                            }
                            // The separator goes only between entries, which gives a list such as
                            // "[0]=12, [1]=14".
                            if (sbTemp.Length != 0)
                            {
                                sbTemp.Append(", ");
                            }
                            sbTemp.AppendFormat(CultureInfo.CurrentCulture, "[{0}]={1}", band.BandIndex, band.Adjustment.Position);
                        }
                    }
                    // A channel whose range contains no bands also ends up here, and its message
                    // then shows an empty band list.
                    if (!bFoundMatch)
                    {
                        sbBadMemTypes.AppendFormat(CultureInfo.CurrentCulture, "  Mem[{0}].Chan[{1}].GSoft starts at {2} and the bands in this channel start at {3}.  One of the bands MUST have the same Position.\r\n", mem.MemoryIndex, chan.ChannelIndex, chan.Adjustments["GSoft"].Position, sbTemp);
                    }
                }
            }
            if (sbBadMemTypes.Length > 0)
            {
                // The exception text carries the full list gathered above, one line per problem.
                throw new AudiologyException("This instrument is starting in an invalid state.  Choose a different instrument.  The reason this is happening is because the ParameterSets need to be fixed.  The actual problem is:\r\n\r\n" + sbBadMemTypes);
            }
        }

        /// <summary>
        /// Sets the model's plumbing item to its fitting default, letting the caller choose whether
        /// parameters are loaded during that change.
        /// </summary>
        private static void SetDefaultAcousticPlumbingItem(IAudiologyInstrument audInst, bool bLoadParameters)
        {
            AcousticPlumbingItems apis = audInst.Model.AvailableAcousticPlumbingItems;
            // With no available items the model is left as it was.
            if (apis.Count > 0)
            {
                // The model's own setting is saved and restored around the assignment, so the
                // caller's choice applies only to this one change.
                var b = audInst.Model.LoadParamsOnAcousticPlumbingItemChange;
                audInst.Model.LoadParamsOnAcousticPlumbingItemChange = bLoadParameters;
                audInst.Model.AcousticPlumbingItem = apis.FittingDefault;
                audInst.Model.LoadParamsOnAcousticPlumbingItemChange = b;
            }
        }

        /// <summary>
        /// Reads the circuit features of a package from the data layer and turns each one into a
        /// CircuitFeatures value.
        /// </summary>
        private static HashSet<CircuitFeatures> ValidCircuitFeatures(int circuitFeaturePackageID)
        {
            HashSet<CircuitFeatures> output = new HashSet<CircuitFeatures>();
            var af = new AudiologyDataFactory();
            ILassenInstrumentBuilderData dat = af.Create("ILassenInstrumentBuilderData") as ILassenInstrumentBuilderData;
            // The using block disposes the reader even when a read or the cast fails.
            using (IDataReader rdr = dat.GetCircuitFeaturesByPackage(circuitFeaturePackageID))
            {
                while (rdr.Read())
                {
                    // Only the first column is read, as an integer; the HashSet drops any
                    // duplicate rows for the same feature.
                    int iCircuitFeature = rdr.GetInt32(0);
                    output.Add((CircuitFeatures)iCircuitFeature);
                }
            }
            // A package with no feature rows is treated as unknown and throws, so callers never
            // receive an empty set.
            if (!output.Any())
            {
                throw new UnrecognizedCircuitException("This is an invalid CircuitFeatureID: " + circuitFeaturePackageID);
            }
            return output;
        }

        #region Volume Control

        /// <summary>
        /// Only definitions that support VolumeControl get any of these; the order is rotate,
        /// enable, the style-specific physical control, then the beep-tone groups.
        /// </summary>
        private void AddAnalogVCAdjustments(AudiologyInstrumentConfig audiologyInstrumentConfig, HIAInstrument hiaInstrument)
        {
            if (hiaInstrument.Definition.SupportsCircuitFeature(CircuitFeatures.VolumeControl))
            {
                var adj = CreateAnalogRotateAdjustment(hiaInstrument);
                AddInstrumentAdjustmentToInstrument(adj, hiaInstrument);
                AddInstrumentAdjustmentToInstrument(CreatePhysicalVolumeControlAdjustmentEnable(), hiaInstrument);
                // StyleID from the config is cast straight to Style to pick the style-specific
                // adjustment.
                AddInstrumentAdjustmentToInstrument(CreatePhysicalVolumeControlAdjustment((Style)audiologyInstrumentConfig.StyleID), hiaInstrument);
                AddVCBeepToneAdjustments(hiaInstrument);
            }
        }

        /// <summary>
        /// Mirrors the analog path for DigitalVolumeControl and also adds the RotateE2E adjustment
        /// after the rotate adjustment.
        /// </summary>
        private void AddDigitalVCAdjustments(AudiologyInstrumentConfig audiologyInstrumentConfig, HIAInstrument hiaInstrument)
        {
            if (hiaInstrument.Definition.SupportsCircuitFeature(CircuitFeatures.DigitalVolumeControl))
            {
                var vc = CreateDigitalRotateAdjustment(hiaInstrument);
                AddInstrumentAdjustmentToInstrument(vc, hiaInstrument);
                AddInstrumentAdjustmentToInstrument(CreateRotateE2EAdjustment(hiaInstrument), hiaInstrument);
                AddInstrumentAdjustmentToInstrument(CreateDigitalVolumeControlAdjustmentEnable(hiaInstrument), hiaInstrument);
                AddInstrumentAdjustmentToInstrument(CreateDigitalVolumeControlAdjustment((Style)audiologyInstrumentConfig.StyleID), hiaInstrument);
                AddVCBeepToneAdjustments(hiaInstrument);
            }
        }

        /// <summary>
        /// Adds the frequency, level and enabled groups in that order, each with its main, max and
        /// min adjustment.
        /// </summary>
        private void AddVCBeepToneAdjustments(HIAInstrument hiaInstrument)
        {
            AddVCBeepToneFrequency(hiaInstrument);
            AddVCBeepToneLevel(hiaInstrument);
            AddVCBeepToneEnabled(hiaInstrument);
        }

        /// <summary>
        /// For CapacitiveSwitch, each beep-tone group is followed by its own increase and decrease
        /// variants, added right after that group's main, max and min adjustments.
        /// </summary>
        private void AddCapSwitchVCAdjustments(AudiologyInstrumentConfig audiologyInstrumentConfig, HIAInstrument hiaInstrument)
        {
            if (hiaInstrument.Definition.SupportsCircuitFeature(CircuitFeatures.CapacitiveSwitch))
            {
                AddInstrumentAdjustmentToInstrument(CreateCapSwitchVolumeControlAdjustment((Style)audiologyInstrumentConfig.StyleID), hiaInstrument);
                AddInstrumentAdjustmentToInstrument(CreateCapSwitchSleepModeEnableAdjustment(), hiaInstrument);
                // The gesture sweep goes in before any beep-tone adjustments.
                AddInstrumentAdjustmentToInstrument(CreateGestureCapacativeSweep(hiaInstrument), hiaInstrument);
                AddVCBeepToneFrequency(hiaInstrument);
                AddInstrumentAdjustmentToInstrument(CreateVCIncreaseBeepToneFrequencyAdjustment(hiaInstrument), hiaInstrument);
                AddInstrumentAdjustmentToInstrument(CreateVCDecreaseBeepToneFrequencyAdjustment(hiaInstrument), hiaInstrument);
                // Here the level group uses the cap-switch variant. In it, only the main level
                // adjustment is added as an indicator tone level adjustment.
                AddCapSwitchVCBeepToneLevel(hiaInstrument);
                AddInstrumentAdjustmentToInstrument(CreateVCIncreaseBeepToneLevelAdjustment(hiaInstrument), hiaInstrument);
                AddInstrumentAdjustmentToInstrument(CreateVCDecreaseBeepToneLevelAdjustment(hiaInstrument), hiaInstrument);
                AddVCBeepToneEnabled(hiaInstrument);
                AddInstrumentAdjustmentToInstrument(CreateVCIncreaseBeepToneEnabledAdjustment(hiaInstrument), hiaInstrument);
                AddInstrumentAdjustmentToInstrument(CreateVCDecreaseBeepToneEnabledAdjustment(hiaInstrument), hiaInstrument);
            }
        }

        /// <summary>
        /// Unlike the other volume-control methods, this one is gated by the instrument's RemoteVC
        /// audiology feature, not by a circuit feature of the definition.
        /// </summary>
        private void AddRemoteOnlyVCAdjustments(AudiologyInstrumentConfig audiologyInstrumentConfig, HIAInstrument hiaInstrument)
        {
            if (hiaInstrument.Has(AudiologyFeature.RemoteVC))
            {
                AddInstrumentAdjustmentToInstrument(CreateRemoteOnlyVolumeControlAdjustment(), hiaInstrument);
            }
        }

        /// <summary>
        /// None of the three frequency adjustments is marked as an indicator tone level adjustment.
        /// </summary>
        private void AddVCBeepToneFrequency(HIAInstrument hiaInstrument)
        {
            AddInstrumentAdjustmentToInstrument(CreateVCBeepToneFrequencyAdjustment(hiaInstrument), hiaInstrument);
            AddInstrumentAdjustmentToInstrument(CreateVCMaxBeepToneFrequencyAdjustment(hiaInstrument), hiaInstrument);
            AddInstrumentAdjustmentToInstrument(CreateVCMinBeepToneFrequencyAdjustment(hiaInstrument), hiaInstrument);
        }

        private void AddVCBeepToneLevel(HIAInstrument hiaInstrument)
        {
            // All three level adjustments are added as indicator tone level adjustments, unlike
            // the frequency and enabled groups.
            AddInstrumentAdjustmentToInstrument(CreateVCBeepToneLevelAdjustment(hiaInstrument), hiaInstrument, indicatorToneLevelAdjustment: true);
            AddInstrumentAdjustmentToInstrument(CreateVCMaxBeepToneLevelAdjustment(hiaInstrument), hiaInstrument, indicatorToneLevelAdjustment: true);
            AddInstrumentAdjustmentToInstrument(CreateVCMinBeepToneLevelAdjustment(hiaInstrument), hiaInstrument, indicatorToneLevelAdjustment: true);
        }

        private void AddCapSwitchVCBeepToneLevel(HIAInstrument hiaInstrument)
        {
            // Only the main beep-tone level is added as an indicator tone level adjustment here.
            // The max and min levels are not, which is where this differs from AddVCBeepToneLevel.
            AddInstrumentAdjustmentToInstrument(CreateVCBeepToneLevelAdjustment(hiaInstrument), hiaInstrument, indicatorToneLevelAdjustment: true);
            AddInstrumentAdjustmentToInstrument(CreateVCMaxBeepToneLevelAdjustment(hiaInstrument), hiaInstrument);
            AddInstrumentAdjustmentToInstrument(CreateVCMinBeepToneLevelAdjustment(hiaInstrument), hiaInstrument);
        }

        /// <summary>
        /// Like the frequency group, these are added without the indicator tone level flag.
        /// </summary>
        private void AddVCBeepToneEnabled(HIAInstrument hiaInstrument)
        {
            AddInstrumentAdjustmentToInstrument(CreateVCBeepToneEnabledAdjustment(hiaInstrument), hiaInstrument);
            AddInstrumentAdjustmentToInstrument(CreateVCMaxBeepToneEnabledAdjustment(hiaInstrument), hiaInstrument);
            AddInstrumentAdjustmentToInstrument(CreateVCMinBeepToneEnabledAdjustment(hiaInstrument), hiaInstrument);
        }
        #endregion
    }
}
