/*
 * Keeps a mode adjustment in step with the firmware parameter
 * MECO_TRANSITION_LIN_MUSIC_EXPANDED_BIT of its parent memory. Positions map to parameter values
 * through a taper looked up in OnParentSet. Setting a position writes the taper value to firmware
 * and refreshes a performance string that is built on first use. Syncing reads the parameter back
 * and snaps it to the nearest taper position. An external set also reacts to on/off transitions:
 * switching on recomputes music gain targets through UpdateGainTargets and moves the memory's
 * thresholds to the Music environment, while switching off moves them back to Omni.
 */
namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments.Memory
{
    using Audiology.Definition;
    using Audiology.Instrument;
    using Audiology.Instrument.Services;
    using Audiology.TargetGeneration;
    using Engineering.Firmware.Memory;
    using Enums;
    using Zenrovio.Framework;
    using Zenrovio.Dormerex.Engineering.Firmware;
    using Zenrovio.Dormerex.Engineering.Instrument;
    using System;
    using System.Linq;
    using Utility;

    public class HIAMusicMECOEnabledAdjustment : HIAMemoryAdjustmentBase
    {
        public HIAMusicMECOEnabledAdjustment()
        {
            // This name is the key for both the taper lookup in OnParentSet and the lookup in
            // UpdateGainTargets, which finds this adjustment in memory.Adjustments.
            this.m_name = "MusicMECOEnabled";
            this.m_undoText = "MusicMECOEnabled_zzz";
        }

        public override AdjustmentType AdjustmentType
        {
            get { return AdjustmentType.Mode; }
        }

        /// <summary>
        /// Called when m_parentInstrument export a property changed event for IAudiologyInstrument
        /// </summary>
        protected override void OnParentSet()
        {
            // The sync and set paths all index the taper by position, so this must run before any
            // of them is called.
            this.m_taper = ((HIAInstrument)this.m_parentInstrument).TaperLookup.GetAdjustmentTaper(this.m_name);
        }

        /// <summary>
        /// Called when the position is being synced with the parameters in memory
        /// </summary>
        /// <param name="trusted"></param>
        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            var instrument = (HIAInstrument)this.ParentMemory.ParentInstrument;
            var firmwareMemory = CommonAdjustmentFunctions.GetFirmwareMemory(this.ParentMemory.MemoryIndex);
            var parameter = instrument.GetParamValue(firmwareMemory, ParamIdentifier.MECO_TRANSITION_LIN_MUSIC_EXPANDED_BIT);
            var oldPosition = this.Position;
            // The raw parameter may not equal a taper value exactly, so it is snapped to the
            // closest position. For example, with taper values 0 and 1, a reading of 0.9 gives
            // position 1.
            var newPosition = this.Taper.FindNearestPositionForValue(parameter);
            if (oldPosition != newPosition)
            {
                if (trusted)
                {
                    // The trusted path moves the position without writing parameters, so the
                    // performance string is not refreshed by a set here and is recalculated on the
                    // next line.
                    this.SetPositionInternallyWithoutParameterChanges(newPosition);
                    this.CalculateAndSetPerformanceString(newPosition);
                }
                else
                {
                    this.SetPositionInternally(newPosition);
                }
            }
            else
            {
                // The position is unchanged, but an untrusted sync still rewrites the taper value
                // for that position and refreshes the string. The firmware then holds the
                // quantized value. A trusted sync with no change does nothing.
                if (!trusted)
                {
                    this.OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(oldPosition, newPosition, newPosition));
                }
            }

        }

        protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            this.ChangeThingsThatAffectMyself(e);
        }

        protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // It IS a trusted setter, but it needs to do stuff that only an untrusted setter does.
            this.ChangeThingsThatAffectMyself(e);

            // UpdateGainTargets finds this adjustment by name and checks that its Position is On.
            // The new position is stored before the follow-up work so that check can see it.
            this.m_position = e.NewPosition;
            this.ChangeThingsThatAffectOtherAdjustments(e);
        }

        /// <summary> Changes the parameters in firmware and the performance string based on the new position.</summary>
        /// <param name="e">The <see cref="AdjustmentPositionChangeAttemptedEventArgs" /> instance containing the event data.</param>
        private void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            var instrument = (HIAInstrument)this.ParentMemory.ParentInstrument;
            var firmwareMemory = CommonAdjustmentFunctions.GetFirmwareMemory(this.ParentMemory.MemoryIndex);
            // The taper value for the new position is what reaches firmware, not the position
            // index itself.
            var value = this.Taper[e.NewPosition];
            instrument.SetParamValue(firmwareMemory, ParamIdentifier.MECO_TRANSITION_LIN_MUSIC_EXPANDED_BIT, value);

            this.CalculateAndSetPerformanceString(e.NewPosition);
        }

        private void CalculateAndSetPerformanceString(int position)
        {
            // The list is built once per instance from the taper and reused afterwards. The
            // position must be a valid index into it.
            if (!this.m_performanceListFilled)
            {
                this.m_performanceStringList = ((HIAInstrument)this.m_parentInstrument).TaperLookup.FillPerformanceStringList(this.Name, this.Taper);
                this.m_performanceListFilled = true;
            }

            this.SetPerformanceString(this.m_performanceStringList[position]);
        }

        private void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // Only an exact 0→1 or 1→0 change triggers follow-up work. Any other old/new pair
            // leaves the gain targets and thresholds untouched.
            if ((e.NewPosition == 1) && (e.OldPosition == 0))
            {
                // Magic gain needs updating
                // So do the gain targets for music adjustmments.
                var hiaInstrument = this.ParentMemory.ParentInstrument as HIAInstrument;
                var target = hiaInstrument.GetMusicTarget(this.ParentMemory.MemoryIndex);
                this.UpdateGainTargets(hiaInstrument, this.ParentMemory.MemoryIndex, target);
                this.ParentMemory.UpdateThresholds(MemoryEnvironment.Music);
            }
            else if ((e.NewPosition == 0) && (e.OldPosition == 1))
            {
                // MECO has been turned off, so we need to make sure that we're back in the correct settings for standard fitting.
                this.ParentMemory.UpdateThresholds(MemoryEnvironment.Omni);
            }
        }

        /// <summary>
        /// Updates the gain targets for all music adjustments in the given instrument.
        /// </summary>
        /// <param name="instrument"></param>
        /// <param name="memoryIndex"></param>
        /// <param name="target"></param>
        public void UpdateGainTargets(IAudiologyInstrument instrument, int memoryIndex, Target target)
        {
            if (instrument == null)
            {
                return;
            }

            var memory = instrument.GetMemory(memoryIndex);
            // If the memory has no adjustment under this name, the method returns before changing
            // any gain target or min/max.
            var meco = memory.Adjustments["MusicMECOEnabled"];
            if (meco == null)
            {
                return;
            }

            // Nothing to update unless music MECO is supported and on, and any target uses a high-slope rule.
            var shouldBeDefaultGainTarget =
                !instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.MusicMeco)
                || (meco.Position != (int)OnOff.On)
                || (target != null && target.FittingRule != FittingFormula.DslHighSlope && target.FittingRule != FittingFormula.FirstFitHighSlope);

            // Early exit when the feature is unsupported, MECO is off, or a non-null target uses a
            // rule other than DslHighSlope or FirstFitHighSlope. No min/max recalculation happens
            // in that case.
            if (shouldBeDefaultGainTarget)
            {
                return;
            }

            if (target != null)
            {
                // The target's mode, coupler and input stimulus are saved, then switched to
                // full-on gain, ear coupler and Sp90 for the curve calculation. They are put back
                // and refreshed afterwards.
                Curve gLoudCurve, gSoftCurve;
                var mode = target.Mode;
                var couple = target.Coupler;
                var inputStim = target.InputStimulus;

                target.Mode = TargetMode.FullOnGain;
                target.Coupler = Coupler.Ear;
                target.InputStimulus = InputStimulus.Sp90;

                // No Ocl during anything.
                var gains = instrument.GetMax2ccGainWithoutEnteringOCL(memoryIndex);
                // The restore below does not include Max2ccGainAllowed, so the target keeps this
                // limit after the method returns.
                target.Max2ccGainAllowed = gains;

                target.Refresh();
                var targetChannelFrequencies = instrument.Model.FrequencySetProvider.FirmwareChannelCenterFrequencies;

                // The target curves are resampled onto the firmware channel center frequencies
                // with no extension. Element i of each array therefore belongs to firmware channel
                // i.
                gSoftCurve = Curve.SpectralConvert(target.AverageTargetCurve, targetChannelFrequencies, ExtensionMethod.None);
                gLoudCurve = Curve.SpectralConvert(target.LoudTargetCurve, targetChannelFrequencies, ExtensionMethod.None);

                target.Mode = mode;
                target.InputStimulus = inputStim;
                target.Coupler = couple;
                target.Refresh();

                var avgArray = gSoftCurve.Values.ToArray();
                var loudArray = gLoudCurve.Values.ToArray();

                foreach (HIAChannel channel in memory.Channels)
                {
                    var freqs = channel.DSPChannels;
                    // Each channel takes the elements starting at its first DSP channel's
                    // ChannelIndex, as many as it has DSP channels. For example, DSP channels 4, 5
                    // and 6 give elements 4 to 6, which are then averaged. A channel with no DSP
                    // channels would make First and Average throw.
                    var avgArrayForChan =
                        avgArray.Where((x, i) => i >= freqs.First().ChannelIndex).Take(freqs.Count());

                    var loudArrayForChan =
                        loudArray.Where((x, i) => i >= freqs.First().ChannelIndex).Take(freqs.Count());

                    //  Set the gain target maximum using a number based off of our gain curves.
                    //  Luckily we can just use the average.
                    var gLoudAdjustment = channel.Adjustments["GLoud"] as IMusicChannelAdjustment;
                    if (gLoudAdjustment != null)
                    {
                        var average = loudArrayForChan.Average();
                        gLoudAdjustment.GainTarget = average;
                    }

                    var gSoftAdjustment = channel.Adjustments["GSoft"] as IMusicChannelAdjustment;
                    if (gSoftAdjustment != null)
                    {
                        gSoftAdjustment.GainTarget = avgArrayForChan.Average();
                    }
                }
            }
            else
            {
                // With no target, the fallback runs only when the provider service exists and the
                // audiogram is not valid for DslHighSlope. Otherwise the method returns without
                // the min/max recalculation.
                var tester =
                    instrument.ExternalServices.GetService<INonAcousticTargetMatchVariableProvider>();
                if ((tester == null) ||
                    tester.Audiogram.Valid(instrument.Side, FittingFormula.DslHighSlope))
                {
                    return;
                }

                foreach (var musicAdjustment in
                        memory.Channels.SelectMany(ch => ch.Adjustments.Values.OfType<IMusicChannelAdjustment>()))
                {
                    // Each music channel adjustment in every channel bases its lowest gain target
                    // on its current average gain.
                    musicAdjustment.SetLowestGainTargetFromCurrentAverageGain();
                }
            }

            // This runs after either target path. Adjustments that are missing or not
            // IMinMaxRecalculable are skipped by the null-conditional call.
            foreach (HIAChannel channel in memory.Channels)
            {
                (channel.Adjustments["GLoud"] as IMinMaxRecalculable)?.RecalculateMinMax(RecalcFlags.Min | RecalcFlags.Max);
                (channel.Adjustments["GSoft"] as IMinMaxRecalculable)?.RecalculateMinMax(RecalcFlags.Min | RecalcFlags.Max);
            }
        }
    }
}
