/*
 * Fits one memory of an instrument to target curves. It first turns off the channel, band and
 * volume-control adjustments, then tunes gains coarsely and then finely, and then applies gain,
 * distortion and maximum-output limits. At the end it compares the control positions against the
 * saved ones and fires position-changed events. A swap fit skips the pediatric rules, instrument
 * setup, reserve-gain matching and per-band gain limits. Instead it raises maximum outputs to
 * full-on gain before tuning and always runs the maximum-output tune.
 */
namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.BestFit
{
    using Zenrovio.Framework.Logging;
    using Zenrovio.Dormerex.Audiology.BestFit;
    using Zenrovio.Dormerex.Audiology.Definition;
    using Zenrovio.Dormerex.Audiology.Instrument;
    using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
    using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
    using Zenrovio.Dormerex.Audiology.TargetGeneration;
    using Zenrovio.Dormerex.Engineering.Firmware;

    public class Tatra2GainControlBestFitService : TatraBestFitService
    {
        private static readonly ILog m_log = BasicLogManager.GetLogger(typeof(Tatra2GainControlBestFitService));

        protected override void MatchResponseToTarget(
            bool isLinearTarget,
            Target target,
            BestFitPreferences bestFitPref,
            IAudiologyInstrument instrument,
            int memoryIndex,
            Curve[] targetCurves,
            double userGain,
            AudiogramCurve otherSideACAudiogramCurve,
            bool use2CCGainTargetToMatch,
            bool isSwapFit = false)
        {
            // Pediatric rules run only for a normal fit with the TargetFit preference off;
            // frequency compression is excluded from them when the instrument definition lacks
            // that feature.
            if (!isSwapFit && !bestFitPref.TargetFit)
            {
                var excludeFreqCompression = !instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.FrequencyCompression);

                this.ExecutePediatricInstrumentAdjustmentBestFitRules(
                    instrument, bestFitPref.PediatricGroup, excludeFreqCompression);
            }

            IMemory memory = instrument.GetMemory(memoryIndex);

            // These positions are compared only after all tuning and limiting, so change events
            // reflect the net result of the whole fit rather than any intermediate step.
            int[] saveChannelPositions = SaveAndTurnOffChannelAdjustments(memory);
            int[] saveBandPositions = SaveAndTurnOffBandAdjustments(memory);
            int saveVolumeControl = this.SaveAndTurnOffVolumeControlAdjustment(instrument);
            var hiaInstrument = (HIAInstrument)instrument;
            if (!isSwapFit)
            {
                this.SetupInstrumentForTargetMatching(instrument, memoryIndex, bestFitPref);
            }
            this.SetFrequencyRangeForRMSMatching(instrument);

            // Only a swap fit raises maximum outputs to full-on gain, and it does so before the
            // coarse tune.
            if (isSwapFit)
            {
                SetMaxOutputsToFullOnGain(instrument, memoryIndex);
            }

            // The coarse tune comes first and the fine tune then refines gains only, leaving
            // maximum output for its own pass further down.
            this.TatraCoarseTune(instrument, targetCurves, memoryIndex, isLinearTarget, target, isSwapFit);
            this.TatraFineTune(instrument, targetCurves, memoryIndex, AdjustmentsToUse.GainsOnly, isLinearTarget, isSwapFit);

            if (!isSwapFit)
            {
                // Attempt to match reserve gain & possibly gain/2000 Hz input
                if (this.TatraAdjustForReserveGain(instrument, memoryIndex, bestFitPref, target, userGain))
                {
                    // A second gains-only fine tune runs only when the reserve-gain step returns
                    // true.
                    this.TatraFineTune(
                        instrument, targetCurves, memoryIndex, AdjustmentsToUse.GainsOnly, isLinearTarget, isSwapFit);
                }

                // Per-band gain limits use this side's audiogram and the other side's
                // air-conduction curve, and they run after every gain tune so they cap its result.
                this.ApplyGainLimitsPerBand(instrument, memoryIndex, bestFitPref, target.Audiogram, otherSideACAudiogramCurve);
            }
            
            // Apply OCL Distortion Limits BEFORE maxoutput limbs to allow these to override Distortion limit stipulations.
            ApplyOCLDistortionLimits(instrument, memoryIndex);

            // This condition is equivalent to isSwapFit || IncludeMaxOutput. The distortion limits
            // are applied a second time after this tune because the tune can move values they
            // constrain.
            if (isSwapFit || (!isSwapFit && bestFitPref.IncludeMaxOutput))
            {
                // Move to after the OCL distortion limits with the 
                // new HFA MPO capability. We will now have to eat any hfa 
                // mpo degradation because it will have been modified by these limits.
                this.TatraFineTuneMaxOutput(instrument, targetCurves[Constants.MAX_LEVEL_INDEX], memoryIndex, isSwapFit);
                ApplyOCLDistortionLimits(instrument, memoryIndex);
            }

            CompareBandPositionAndFirePositionChangedEvent(saveBandPositions, memory);
            CompareChannelPositionAndFirePositionChangedEvent(saveChannelPositions, memory);
            CompareVCPositionAndFirePositionChangedEvent(saveVolumeControl, instrument);

            if (!isSwapFit)
            {
                var firmwareMemoryID = CommonAdjustmentFunctions.GetFirmwareMemory(memoryIndex);

                // With IncludeMaxOutput off, the maximum-output adjustments are restored for the
                // firmware memory mapped from memoryIndex.
                if (!bestFitPref.IncludeMaxOutput)
                {
                    RestoreMaxOutputAdjustments(instrument, memoryIndex, instrument as HIAInstrument, firmwareMemoryID);
                }
            }
        }
    }
}
