/*
 * Supplies the Topaz12 variant of TatraInstrumentBuilder by overriding its hooks. It provides a
 * sixteen-entry crossover table, a twelve-channel frequency map, twelve matching bands, and the
 * factories for individual adjustments. Most of those factories return null, while quiet gain
 * reduction and the taper lookup come from Topaz12-specific types. The two PAC-related factories
 * defer to the base class only when the instrument definition reports PAC support.
 * GetChannelFrequencies and CreateBand use the same edge frequencies for each index, so a change
 * to one table needs the same change in the other.
 */
using System.Reflection;
using Zenrovio.Dormerex.Audiology.Instrument.Topaz.Adjustments;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100;

namespace Zenrovio.Dormerex.Audiology.Instrument.Topaz
{
    #region Topaz120remove

    /// <summary>
    /// Builder for Topaz12 Instruments
    /// </summary>
    [ObfuscationAttribute(Exclude = true, ApplyToMembers = false)]
    public class Topaz12InstrumentBuilder : TatraInstrumentBuilder
    {

        /// <summary>
        /// Gets the crossover frequnecies for a Topaz 12 HIA.
        /// </summary>
        /// <value>
        /// The crossover frequencies.
        /// </value>
        protected override HIAChannelFrequency[] CrossoverFrequencies
        {
            // Builds a new array on every read, so changes a caller makes to the returned array do
            // not show up in later reads.
            get
            {
                // The sixteen entries are contiguous: each upper edge equals the next entry's
                // lower edge, covering 100 to 7750. Entry 0 is 150 wide (100 to 250) and every
                // other entry is 500 wide; for example, entry 5 runs 2250 to 2750. The third
                // argument repeats the entry's position in the array.
                return new HIAChannelFrequency[]
                        {
                            new HIAChannelFrequency(100, 250, 0), //band 0
                            new HIAChannelFrequency(250, 750, 1), //band 1
                            new HIAChannelFrequency(750, 1250, 2), //band 2
                            new HIAChannelFrequency(1250, 1750, 3), //band 3
                            new HIAChannelFrequency(1750, 2250, 4), //band 4
                            new HIAChannelFrequency(2250, 2750, 5), //band 5
                            new HIAChannelFrequency(2750, 3250, 6), //band 6
                            new HIAChannelFrequency(3250, 3750, 7), //band 7
                            new HIAChannelFrequency(3750, 4250, 8), //band 8
                            new HIAChannelFrequency(4250, 4750, 9), //band 9
                            new HIAChannelFrequency(4750, 5250, 10), //band 10
                            new HIAChannelFrequency(5250, 5750, 11), //band 11
                            new HIAChannelFrequency(5750, 6250, 12), //band 12
                            new HIAChannelFrequency(6250, 6750, 13), //band 13
                            new HIAChannelFrequency(6750, 7250, 14), //band 14
                            new HIAChannelFrequency(7250, 7750, 15), //band 15
                        };
            }
        }

        /// <summary>
        /// Maps a channel index to its two edges through the out parameters. The twelve channels
        /// cover the same 100 to 7750 range as the sixteen crossover entries. Channels 0 to 9 reuse
        /// the crossover edges one for one, channel 10 spans crossover entries 10 and 11 (4750 to
        /// 5750), and channel 11 spans entries 12 to 15 (5750 to 7750).
        /// </summary>
        protected override void GetChannelFrequencies(
            int channelIndex,
            out int lowFrequency,
            out int highFrequency)
        {
            // Valid indexes are 0 to 11. Anything else, including a negative value, reaches the
            // default and throws, so the out parameters are assigned only for a supported index.
            switch (channelIndex)
            {
                case 0:
                    lowFrequency = 100;
                    highFrequency = 250;
                    break;
                case 1:
                    lowFrequency = 250;
                    highFrequency = 750;
                    break;
                case 2:
                    lowFrequency = 750;
                    highFrequency = 1250;
                    break;
                case 3:
                    lowFrequency = 1250;
                    highFrequency = 1750;
                    break;
                case 4:
                    lowFrequency = 1750;
                    highFrequency = 2250;
                    break;
                case 5:
                    lowFrequency = 2250;
                    highFrequency = 2750;
                    break;
                case 6:
                    lowFrequency = 2750;
                    highFrequency = 3250;
                    break;
                case 7:
                    lowFrequency = 3250;
                    highFrequency = 3750;
                    break;
                case 8:
                    lowFrequency = 3750;
                    highFrequency = 4250;
                    break;
                case 9:
                    lowFrequency = 4250;
                    highFrequency = 4750;
                    break;
                case 10:
                    // Channel 10 is 1000 wide, twice the width of channels 1 to 9, matching the
                    // two crossover entries it spans.
                    lowFrequency = 4750;
                    highFrequency = 5750;
                    break;
                case 11:
                    // The last channel is 2000 wide, and its upper edge of 7750 is the top of the
                    // crossover table.
                    lowFrequency = 5750;
                    highFrequency = 7750;
                    break;
                default:
                    // The message is formatted with the current culture and names the rejected
                    // index, for example "ChannelIndex 12 is not supported for a Topaz12."
                    throw new AudiologyException(
                        string.Format(
                            System.Globalization.CultureInfo.CurrentCulture,
                            "ChannelIndex {0} is not supported for a Topaz12.",
                            channelIndex));
            }
        }

        /// <summary>
        /// Creates the band for one of the twelve channels, passing the inner band adjustment and
        /// parent memory through unchanged. For each index, the second and third Band arguments
        /// equal the high and low edges that GetChannelFrequencies returns for that index, so the
        /// two switches must be edited together.
        /// </summary>
        protected override Band CreateBand(
            int index,
            HIABandAdjustment innerBandAdjustment,
            IMemory parentMemory)
        {
            // Indexes outside 0 to 11 fall to the default and throw, the same range
            // GetChannelFrequencies accepts.
            switch (index)
            {
                case 0:
                    // Integer arithmetic gives 500 / 2 = 250 and 500 * 2 / 5 = 1000 / 5 = 200.
                    // Band 0 therefore gets 250, 100 and 200, matching channel 0's edges of 100
                    // and 250.
                    return new Band(
                        index,
                        500 / 2,
                        100,
                        500 * 2 / 5,
                        innerBandAdjustment,
                        parentMemory);
                // For bands 1 to 9, the fourth argument lies halfway between the two edges; for
                // example, (250 + 750) / 2 = 500 here and (4250 + 4750) / 2 = 4500 for band 9.
                case 1:
                    return new Band(
                        index,
                        750,
                        250,
                        500,
                        innerBandAdjustment,
                        parentMemory);
                case 2:
                    return new Band(
                        index,
                        1250,
                        750,
                        1000,
                        innerBandAdjustment,
                        parentMemory);
                case 3:
                    return new Band(
                        index,
                        1750,
                        1250,
                        1500,
                        innerBandAdjustment,
                        parentMemory);
                case 4:
                    return new Band(
                        index,
                        2250,
                        1750,
                        2000,
                        innerBandAdjustment,
                        parentMemory);
                case 5:
                    return new Band(
                        index,
                        2750,
                        2250,
                        2500,
                        innerBandAdjustment,
                        parentMemory);
                case 6:
                    return new Band(
                        index,
                        3250,
                        2750,
                        3000,
                        innerBandAdjustment,
                        parentMemory);
                case 7:
                    return new Band(
                        index,
                        3750,
                        3250,
                        3500,
                        innerBandAdjustment,
                        parentMemory);
                case 8:
                    return new Band(
                        index,
                        4250,
                        3750,
                        4000,
                        innerBandAdjustment,
                        parentMemory);
                case 9:
                    return new Band(
                        index,
                        4750,
                        4250,
                        4500, 
                        innerBandAdjustment,
                        parentMemory);
                // The halfway pattern does not hold from here on: band 10 spans 4750 to 5750 with
                // a fourth argument of 5000, while the midpoint of its edges is 5250.
                case 10:
                    return new Band(
                        index, 
                        5750, 
                        4750, 
                        5000, 
                        innerBandAdjustment,
                        parentMemory);
                // The last band spans 5750 to 7750 with a fourth argument of 6000, while its
                // midpoint is 6750.
                case 11:
                    return new Band(
                        index, 
                        7750, 
                        5750, 
                        6000,
                        innerBandAdjustment,
                        parentMemory);
                default:
                    throw new AudiologyException(
                        string.Format(
                            System.Globalization.CultureInfo.CurrentCulture,
                            "BandIndex {0} is not supported for a Topaz12.",
                            index));
            }
        }

        /// <summary>
        /// Creates the expansion adjustment.
        /// </summary>
        /// <returns>Expansion adjustment.</returns>
        protected override HIAExpansionAdjustment CreateExpansionAdjustment()
        {
            // Returns null, so the builder supplies no expansion object. Quiet gain reduction has
            // the same HIAExpansionAdjustment type but is created separately by
            // CreateQuietGainReduction.
            return null;
        }

        /// <summary>
        /// Creates the HIA own speech gain reduction adjustment.
        /// </summary>
        /// <returns>own speech gain reduction adjustment.</returns>
        protected override HIAOwnSpeechGainReductionAdjustment CreateHIAOwnSpeechGainReductionAdjustment()
        {
            return null;
        }

        protected override HIADynDirTransitionStep CreateHIADynDirTransitionStep(IAudiologyInstrument ai)
        {
            // The instrument argument is ignored; the result is null whatever is passed.
            return null;
        }

        /// <summary>
        /// Creates the reminder date interval adjustment.
        /// </summary>
        /// <returns>The reminder date adjustment.</returns>
        protected override HIAReminderDateIntervalAdjustment CreateReminderDateIntervalAdjustment()
        {
            return null;
        }

        /// <summary>
        /// Creates the quiet gain reduction.
        /// </summary>
        /// <returns>Quiet gain reduction</returns>
        protected override HIAExpansionAdjustment CreateQuietGainReduction()
        {
	        // Topaz12NXInstrumentBuilder overrides this again to return
	        // Topaz12NXQuietGainReductionAdjustment instead.
	        return new Topaz12QuietGainReductionAdjustment();
        }


        #region self diagnostics

        /// <summary>
        /// Creates the self-diagnostics fail beep tone level.
        /// </summary>
        /// <returns>
        /// The self-diagnostics fail beep tone level adjustment.
        /// </returns>
        protected override HIASelfDiagFailBeepToneLevel CreateSelfDiagFailBeepToneLevel()
        {
            // Every factory in this region returns null, so this builder supplies no
            // self-diagnostics tone, self-diagnostics enable, or reminder beep adjustments.
            // Topaz12NXInstrumentBuilder also returns null for the pass and fail enabled
            // adjustments.
            return null;
        }

        /// <summary>
        /// Creates the self-diagnostics fail ande reminder beep tone frequency.
        /// </summary>
        /// <returns>
        /// The self-diagnostics fail beep tone frequency adjustment.
        /// </returns>
        protected override HIASelfDiagFailAndReminderBeepToneFrequency CreateSelfDiagFailAndReminderBeepToneFrequency()
        {
            return null;
        }

        /// <summary>
        /// Creates the self-diagnostics pass beep tone level.
        /// </summary>
        /// <returns>
        /// The self-diagnostics pass beep tone level adjustment.
        /// </returns>
        protected override HIASelfDiagPassBeepToneLevel CreateSelfDiagPassBeepToneLevel()
        {
            return null;
        }

        /// <summary>
        /// Creates the self-diagnostics pass beep tone frequency.
        /// </summary>
        /// <returns>
        /// The self-diagnostics pass baep tone frequency adjustment.
        /// </returns>
        protected override HIASelfDiagPassBeepToneFrequency CreateSelfDiagPassBeepToneFrequency()
        {
            return null;
        }

        protected override HIAReminderBeepToneEnabled CreateReminderBeepToneEnabledAdjustment()
        {
            return null;
        }

        protected override HIAReminderBeepToneLevel CreateReminderBeepToneLevelAdjustment()
        {
            return null;
        }

        /// <summary>
        /// Creates the self-diagnostics enabled.
        /// </summary>
        /// <returns>
        /// The self-diagnostics enabled adjustment.
        /// </returns>
        protected override HIASelfDiagEnable CreateSelfDiagEnableAdjustment()
        {
            return null;
        }
        #endregion

        #region Taper Adjustments
        /// <summary>
        /// Gets the taper lookup.
        /// </summary>
        /// <returns></returns>
        public override HIATaperLookup GetTaperLookup()
        {
            // A new lookup is returned on each call. Topaz12NXInstrumentBuilder overrides this to
            // return Topaz12NXTaperLookup, which falls back to this type for names it does not
            // handle.
            return new Topaz12TaperLookup();
        }
        #endregion
        #region PAC
        /// <summary>
        /// Creates the HIA OtherSpeech Attack Release adjustment based upon the given adjustmentSpecType.
        /// </summary>
        /// <param name="ai">
        /// FittingInstrument used in determining the correct adjustment spec type.
        /// </param>
        /// <returns>
        /// OtherSpeech Gain Reduction audiologyAdjustment.
        /// </returns>
        protected override HIAOtherSpeechAttackReleaseAdjustment CreateHIAOtherSpeechAttackReleaseAdjustment(IAudiologyInstrument ai)
        {
	        // Reads ai.Definition, so both ai and its Definition must be non-null. Without PAC
	        // support, the adjustment is skipped by returning null; with PAC support, the base
	        // class builds it.
	        if (ai.Definition.SupportsAudiologyFeature(Zenrovio.Dormerex.Audiology.Definition.AudiologyFeature.PAC) == false)
	        {
		        return null;
	        }
	        return base.CreateHIAOtherSpeechAttackReleaseAdjustment(ai);
        }

        #endregion



        /// <summary>
        /// Creates the OtherSpeech Gain Reduction adjustment.
        /// </summary>
        /// <param name="definition">Instrument definition in use.</param>
        /// <returns>
        /// OtherSpeech Gain ReductionAdjustment object with appropriate adjustmentSpec.
        /// </returns>
        protected override HIAOtherSpeechGainReductionAdjustment CreateOtherSpeechGainReduction(Zenrovio.Dormerex.Audiology.Definition.AudiologyInstrumentDefinition definition)
        {
	        // Applies the same PAC gate as CreateHIAOtherSpeechAttackReleaseAdjustment, but checks
	        // the definition passed in rather than an instrument's definition, and tests the
	        // supported case first.
	        if (definition.SupportsAudiologyFeature(Zenrovio.Dormerex.Audiology.Definition.AudiologyFeature.PAC))
	        {
		        return base.CreateOtherSpeechGainReduction(definition);
	        }
	        return null;
        }
    }
    #endregion
}
