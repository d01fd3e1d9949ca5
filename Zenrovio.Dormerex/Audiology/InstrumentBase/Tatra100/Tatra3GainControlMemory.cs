/*
 * Recomputes the per-channel compression (CompSathold) and expansion (ExSathold) thresholds for
 * one instrument memory, then brings the channel gain positions back in line with them.
 * UpdateThresholds runs a fixed chain of steps. It loads per-channel defaults from the parameter
 * tables, then shifts both thresholds by a fit-depth offset curve for IIC-style devices. Next it
 * lowers them by the fit-depth curve when the environment is non-acoustic, and finally moves each
 * pair until compression sits 15 dB above expansion. Each step reads what the step before wrote
 * into the firmware memory chosen by MemoryIndex, so reordering the calls changes the result.
 */
using Zenrovio.Framework.Logging;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Instrument;
using System;
using System.Linq;
using System.Threading;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100
{
    public class Tatra3GainControlMemory : TatraMemory
    {
        /// <summary>
        /// One logger is shared by all instances; the helpers below add the calling thread's name
        /// to each message.
        /// </summary>
        private static readonly IBasicLog m_log = BasicLogManager.GetLogger(typeof(Tatra3GainControlMemory));

        private string getThreadName()
        {
            return Thread.CurrentThread.Name;
        }

        /// <summary>
        /// Thread.Name may be null, and string concatenation then treats it as empty, so the prefix
        /// is just " - ".
        /// </summary>
        private string getPreamble()
        {
            return (getThreadName() + " - ");
        }

        private void LogInfoEntry(string message)
        {
            if (m_log.IsInfoEnabled)
                m_log.Info(getPreamble() + message);
        }
        private void LogInfoEntry(string message, Exception e)
        {
            if (m_log.IsInfoEnabled)
                m_log.Info(getPreamble() + message, e);
        }
        /// <summary>
        /// Unlike the other helpers, this one skips both the level check and the thread prefix.
        /// </summary>
        private void LogInfoEntryNoPreamble(string message)
        {
            m_log.Info(message);
        }
        private void LogDebugEntry(string message)
        {
            if (m_log.IsDebugEnabled)
                m_log.Debug(getPreamble() + message);
        }
        private void LogDebugEntry(string message, Exception e)
        {
            if (m_log.IsDebugEnabled)
                m_log.Debug(getPreamble() + message, e);
        }
        private void LogErrorEntry(string message)
        {
            if (m_log.IsErrorEnabled)
                m_log.Error(getPreamble() + message);
        }
        private void LogErrorEntry(string message, Exception e)
        {
            if (m_log.IsErrorEnabled)
                m_log.Error(getPreamble() + message, e);
        }

        /// <summary>
        /// Each step reads the values the step before wrote into firmware memory, so reordering the
        /// calls changes the result.
        /// </summary>
        public override void UpdateThresholds(MemoryEnvironment memoryEnvironment)
        {
            // Overwrites any earlier threshold values, so every later step starts from the
            // parameter-table defaults.
            SetThresholdsToDefaults();
            AdjustIICThresholds();

            // Check this before we correct thresholds to make sure that we have 15dB of headroom upward compression
            CorrectNonAcousticInputThresholds(memoryEnvironment);

            CorrectThresholds();

            // This runs last so the gain positions reflect the final corrected thresholds, not an
            // intermediate step.
            SyncGainAdjustments();
        }

        private void SetThresholdsToDefaults()
        {
            var tatra = ParentInstrument;
            var hiaInstrument = (HIAInstrument)tatra;
            var firmwareMemory = CommonAdjustmentFunctions.GetFirmwareMemory(MemoryIndex);
            var eng = (Engineering.Instrument.EngineeringInstrument)hiaInstrument;

            // Both default arrays are indexed by DSP channel index below, so each needs an entry
            // for every DSP channel index of this memory.
            var tatraParamCompThreshArray = CommonAdjustmentFunctions.GetCompressionThresholdsFromPC(hiaInstrument, false, tatra.Definition.AudiologyInstrumentConfig, eng, firmwareMemory);

            // Throwing here stops the update before any threshold is written.
            if (tatraParamCompThreshArray == null || tatraParamCompThreshArray.Count() == 0)
                throw new AudiologyException("No CompressionThreshold parameters found for this instrument. Please contact the guys that do parameters!");

            var tatraParamExpThreshArray = CommonAdjustmentFunctions.GetExpansionThresholdsFromPC(hiaInstrument, false, tatra.Definition.AudiologyInstrumentConfig, eng, firmwareMemory);

            if (tatraParamExpThreshArray == null || tatraParamExpThreshArray.Count() == 0)
                throw new AudiologyException("No ExpansionThreshold parameters found for this instrument. Please contact the guys that do parameters!");

            var memory = hiaInstrument.GetMemory(MemoryIndex);
            foreach (var chan in memory.Channels)
            {
                // Both parameters are written per DSP channel, not per logical channel; a logical
                // channel may hold several DSP channels.
                foreach (var cf in ((HIAChannel) chan).DSPChannels)
                {
                    hiaInstrument.SetParamValue(firmwareMemory, ParamIdentifierAcoustic.ExSathold, cf.ChannelIndex, tatraParamExpThreshArray[cf.ChannelIndex]);
                    hiaInstrument.SetParamValue(firmwareMemory, ParamIdentifierAcoustic.CompSathold, cf.ChannelIndex, tatraParamCompThreshArray[cf.ChannelIndex]);
                }
            }

        }

        private void AdjustIICThresholds()
        {
            var hiaInstrument = ParentInstrument;
            var aic = hiaInstrument.Definition.AudiologyInstrumentConfig;
            // Only IIC-style instruments with a nonzero FitDepth get this offset; all others keep
            // the defaults unchanged.
            if (aic.Style != Style.IIC || aic.FitDepth == 0)
                return;

            var eng = (Engineering.Instrument.EngineeringInstrument)(HIAInstrument)hiaInstrument;

            Curve fitDepthOffsetCurve = null;

            var calculationFrequencies = new int[] {200, 500, 1000, 1500, 2000, 2500, 3000, 3500, 4000, 4500, 5000, 5500, 6000, 6500, 7000, 7500};

            var cd = new CurveData();
            var meta = new AudiologyMetadata();
            meta.Style = aic.Style;
            meta.FitDepth = FitDepth.Unknown;
            // The reference curve uses FitDepth.Unknown; the offset is the curve at the real fit
            // depth minus this reference.
            var unimatchCurve = cd.GetConsolidatedMLECurve(meta, calculationFrequencies);
            meta.FitDepth = (FitDepth) (aic.FitDepthID);
            var unmatchedCurve = cd.GetConsolidatedMLECurve(meta, calculationFrequencies);

            // Example: if the fitted-depth curve gives 8 at a channel's index and the reference
            // gives 5, that channel gains +3 dB on both thresholds.
            fitDepthOffsetCurve = unmatchedCurve.SubtractCurve(unimatchCurve);

            var firmwareMemory = ((HIAInstrument)hiaInstrument).GetMemoryType(CommonAdjustmentFunctions.GetFirmwareMemory(MemoryIndex));
            foreach (var chan in Channels)
            {
                foreach (var ch in ((HIAChannel)chan).DSPChannels)
                {
                    var instrumentCompThreshold = eng.GetParamValue(firmwareMemory, (ParamIdentifier)ParamIdentifierAcoustic.CompSathold, ch.ChannelIndex);
                    var instrumentExpThreshold = eng.GetParamValue(firmwareMemory, (ParamIdentifier)ParamIdentifierAcoustic.ExSathold, ch.ChannelIndex);

                    // The same offset is added to both thresholds, so their difference is
                    // unchanged and CorrectThresholds still sees the original gap.
                    instrumentCompThreshold = instrumentCompThreshold + fitDepthOffsetCurve.GetByIndex(ch.ChannelIndex);
                    instrumentExpThreshold = instrumentExpThreshold + fitDepthOffsetCurve.GetByIndex(ch.ChannelIndex);

                    eng.SetParamValue(firmwareMemory, (ParamIdentifier)ParamIdentifierAcoustic.CompSathold, ch.ChannelIndex, instrumentCompThreshold);
                    eng.SetParamValue(firmwareMemory, (ParamIdentifier)ParamIdentifierAcoustic.ExSathold, ch.ChannelIndex, instrumentExpThreshold);
                }
            }
        }

        /// <summary>
        /// Unlike AdjustIICThresholds, this subtracts the full fit-depth curve, not an offset from
        /// a reference, and does so for any style.
        /// </summary>
        private void CorrectNonAcousticInputThresholds(MemoryEnvironment memoryEnvironment)
        {
            // lower the thresholds by the fit depth curve for non-acoustic input programs
            if (memoryEnvironment.IsNonAcousticEnvironment())
            {
                var hia = (HIAInstrument)ParentInstrument;

                var meta = new AudiologyMetadata();
                meta.Style = hia.Definition.AudiologyInstrumentConfig.Style;
                meta.FitDepth = (FitDepth)(hia.Definition.AudiologyInstrumentConfig.FitDepthID);
                var calculationFrequencies = new int[] { 200, 500, 1000, 1500, 2000, 2500, 3000, 3500, 4000, 4500, 5000, 5500, 6000, 6500, 7000, 7500 };
                var fitDepthCurve = new CurveData().GetConsolidatedMLECurve(meta, calculationFrequencies);

                foreach (HIAChannel chan in Channels)
                {
                    foreach (var ch in chan.DSPChannels)
                    {
                        // The firmware memory is looked up again for every DSP channel, though it
                        // depends only on MemoryIndex.
                        var firmwareMemory = CommonAdjustmentFunctions.GetFirmwareMemory(MemoryIndex);

                        var compThreshold = hia.GetParamValue(firmwareMemory, (ParamIdentifier)ParamIdentifierAcoustic.CompSathold, ch.ChannelIndex);
                        var expThreshold = hia.GetParamValue(firmwareMemory, (ParamIdentifier)ParamIdentifierAcoustic.ExSathold, ch.ChannelIndex);

                        // Example: a compression threshold of 55 with a curve value of 4 at this
                        // index becomes 51; expansion drops by the same 4, keeping the gap.
                        compThreshold = compThreshold - fitDepthCurve.GetByIndex(ch.ChannelIndex);
                        expThreshold = expThreshold - fitDepthCurve.GetByIndex(ch.ChannelIndex);

                        // Written with dspupdate set to false.
                        hia.SetParamValue(firmwareMemory, (ParamIdentifier)ParamIdentifierAcoustic.CompSathold, ch.ChannelIndex, compThreshold, dspupdate: false);
                        hia.SetParamValue(firmwareMemory, (ParamIdentifier)ParamIdentifierAcoustic.ExSathold, ch.ChannelIndex, expThreshold, dspupdate: false);
                    }
                }
            }
        }

        public override void CorrectThresholds()
        {
            // Correct thresholds based on threshold difference
            // Slow the adjustments down to negative ramp with more compression
            // We have to use an engineering instrument because HIA instrument doesn't have access to step sizes
            var hiaInstrument = ParentInstrument;
            var hi = (HIAInstrument)hiaInstrument;
            var eng = (Engineering.Instrument.EngineeringInstrument)(HIAInstrument)hiaInstrument;
            var firmwareMemory = hi.GetMemoryType(CommonAdjustmentFunctions.GetFirmwareMemory(MemoryIndex));
            foreach (HIAChannel chan in Channels)
            {
                foreach (var ch in chan.DSPChannels)
                {
                    // Low is the compression threshold and high is the expansion threshold; the
                    // target is low minus high equal to 15 within 0.1 dB.
                    var lowChannelThreshold = hi.GetParamValue(firmwareMemory, (ParamIdentifier)ParamIdentifierAcoustic.CompSathold, ch.ChannelIndex);
                    var highChannelThreshold = hi.GetParamValue(firmwareMemory, (ParamIdentifier)ParamIdentifierAcoustic.ExSathold, ch.ChannelIndex);

                    // The starting side of the 15 dB target is recorded once. The loop only moves
                    // in that direction and breaks as soon as the gap crosses to the other side.
                    // Example: starting with a gap of 10 sets this to true; if steps push the gap
                    // to 16, the else branch breaks instead of stepping back.
                    var speedUpRamp = ((lowChannelThreshold - highChannelThreshold) < 15);

                    // Iterates per DSP channel until CompSathold minus ExSathold is within 0.1 dB
                    // of 15. Example: comp 60, exp 50 gives a gap of 10, so exp steps down and comp
                    // steps up until the gap reaches 15.
                    while (Math.Abs(lowChannelThreshold - highChannelThreshold - 15) > .1)
                    {
                        if (lowChannelThreshold - highChannelThreshold < 15)
                        {
                            // Break out of loop since we've already reached 15 dB headroom and also to prevent endless loop
                            // due to the usage of SetParamValue vs. IncrAndSetParamValue
                            if (!speedUpRamp)
                                break;

                            // Step sizes come from the firmware specification for this parameter
                            // and DSP channel, so each pass moves each threshold by one step.
                            var lowStep = eng.FirmwareSpecification.GetParameterStepSize(firmwareMemory, (ParamIdentifier)ParamIdentifierAcoustic.CompSathold, ch.ChannelIndex);
                            var highStep = eng.FirmwareSpecification.GetParameterStepSize(firmwareMemory, (ParamIdentifier)ParamIdentifierAcoustic.ExSathold, ch.ChannelIndex);

                            // The value SetParamValue returns is assigned back, so the loop test
                            // uses what the setter returned rather than the requested value.
                            highChannelThreshold = hi.SetParamValue(firmwareMemory, (ParamIdentifier)ParamIdentifierAcoustic.ExSathold, ch.ChannelIndex, highChannelThreshold - highStep, dspupdate: false);
                            // Compression is raised only if lowering expansion alone did not bring
                            // the gap within 0.1 dB of 15.
                            if (Math.Abs(lowChannelThreshold - highChannelThreshold - 15) > .1)
                                lowChannelThreshold = hi.SetParamValue(firmwareMemory, (ParamIdentifier)ParamIdentifierAcoustic.CompSathold, ch.ChannelIndex, lowChannelThreshold + lowStep, dspupdate: false);
                        }
                        else
                        {
                            // Break out of loop since we've already reached 15 dB headroom and also to prevent endless loop
                            // due to the usage of SetParamValue vs. IncrAndSetParamValue
                            if (speedUpRamp)
                                break;

                            var lowStep = eng.FirmwareSpecification.GetParameterStepSize(firmwareMemory, (ParamIdentifier)ParamIdentifierAcoustic.CompSathold, ch.ChannelIndex);
                            var highStep = eng.FirmwareSpecification.GetParameterStepSize(firmwareMemory, (ParamIdentifier)ParamIdentifierAcoustic.ExSathold, ch.ChannelIndex);

                            // Gap above 15: expansion goes up and compression down through the
                            // engineering instrument's SetParamValue, which takes no dspupdate
                            // argument here.
                            highChannelThreshold = eng.SetParamValue(firmwareMemory, (ParamIdentifier)ParamIdentifierAcoustic.ExSathold, ch.ChannelIndex, highChannelThreshold + highStep);
                            if (Math.Abs(lowChannelThreshold - highChannelThreshold - 15) > .1)
                                lowChannelThreshold = eng.SetParamValue(firmwareMemory, (ParamIdentifier)ParamIdentifierAcoustic.CompSathold, ch.ChannelIndex, lowChannelThreshold - lowStep);
                        }

                    }
                }
            }
        }

        private void SyncGainAdjustments()
        {
            // Null channels are skipped; the cast requires that every non-null channel is an
            // HIAChannel.
            foreach (HIAChannel channel in Channels.Cast<HIAChannel>().Where(channel => channel != null))
            {
                channel.SyncGainPositionsWithParameters(false);
            }
        }
    }
}
