/*
 * Builds hearing-aid fitting targets for several fitting-rule types, acting as the
 * IFittingRuleGeneration visitor that each GenerateTarget overload receives. For NAL nonlinear
 * rules it turns the audiogram and bone thresholds into integer arrays for a NAL library, supplies
 * RECD, REUG and REDD data, and then, for each input level, calls PopulateGainCurve to get
 * per-band gains that become a target curve in the rule's TargetData. Linear and DSL rules build
 * their target curves in their own overloads. On the display side, GetDisplayCurves runs each
 * input level through ApplyTargetTransferCorrections, which interpolates between the soft, average
 * and loud curves and applies coupler, mode and stimulus corrections. GenerateTarget stores the
 * rule in m_nalNonLinearRule and creates m_nalAPI, and it must do so before the builder methods
 * and GetNALBirthDate run, because they read that state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenrovio.Dormerex.Audiology.Nl1Wrapper;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Framework;

namespace Zenrovio.Dormerex.Audiology.TargetGeneration
{
    /// <summary>
    /// All state lives in the two NAL fields and the two injected helpers, so one instance works on
    /// one rule at a time.
    /// </summary>
    internal class RoxoTargetVisitor : IFittingRuleGeneration
    {
        #region constants
        /// <summary>
        /// The legacy builder interpolates a copy of the audiogram at each of these frequencies, so
        /// those points exist before the audiogram is copied onto the NAL frequency set.
        /// </summary>
        internal readonly int[] m_requiredNalFrequencies = { 250, 500, 1000, 2000, 4000 };
        /// <summary>
        /// RECD type code for the legacy NAL API. Generation starts from this predicted type and
        /// switches to NAL_RECDTYPE_HA2 only when an individual RECD curve with more than two valid
        /// points is supplied.
        /// </summary>
        internal const int NAL_RECDTYPE_PREDICTED = 0;
        internal const int NAL_RECDTYPE_HA2 = 2;
        /// <summary>
        /// Number of third-octave bands. It sizes the valid-flag, center-index, test-level and gain
        /// arrays, and the center-band search clamps to index 18 (this count minus one).
        /// </summary>
        internal const int NAL_THIRD_OCTAVE_FREQ_COUNT = 19;
        internal const int NAL_DEFAULT_WBCT = 52;
        /// <summary>
        /// Sentinel that replaces any computed gain above NAL_MAX_REASONABLE_TARGET. Both builders
        /// later map the literal 999 back to Constants.INVALID_FREQUENCY_DOUBLE, and they also send
        /// missing thresholds to the library as 999.
        /// </summary>
        internal const int NAL_NODATA = 999;
        //global constants associated with NAL-NL1
        internal const int NAL_MULTI_CHANNEL_LIMITING = 2;
        internal const int NAL_NO_LIMITING = 0;
        /// <summary>
        /// Direction, microphone and number-of-aids codes are fixed in the legacy path. The newer
        /// path reads direction and mic from the target inputs instead.
        /// </summary>
        internal const int NAL_DIRECTION = 0;
        internal const int NAL_MIC = 1;
        internal const int NAL_NUMBER_OF_AIDS = 0;
        /// <summary>
        /// Vent code the legacy path passes both to the predicted-RECD request and to every gain
        /// calculation.
        /// </summary>
        internal const int DEFAULT_VENT = 3;
        /// <summary>
        /// Device-selection (tubing) codes. The legacy builder sends TUBING_BTE (4) when the NAL
        /// style is Bte and TUBING_NON_BTE (7) for every other style.
        /// </summary>
        protected const int TUBING_NON_BTE = 7;
        internal const int TUBING_BTE = 4;
        /// <summary>
        /// Band limits for the soft-level DSL loop. ct_et_index moves to the next
        /// compression-threshold value once a compression key reaches the current entry.
        /// </summary>
        internal static readonly int[] CT_ET_COMPRESION_FREQA = { 200, 500, 1250, 2250, 3250, 4250, 5250, 6750 };
        internal const int NAL_PROGRAM_SUPPLIED = 2;
        internal const int NAL_TARGET_TYPE = 0;
        /// <summary>
        /// Channels are numbered from 1, so both gain loops run from this base up to the channel
        /// count inclusive. Slot 0 of the per-channel arrays is never written by them.
        /// </summary>
        internal const int NAL_CENTER_FREQ_BASE = 1;
        internal const int NAL_USE_DEFAULT_VALUES = 1;
        internal const int NAL_VALUES_USED_FOR_DISPLAY = 0;
        /// <summary>
        /// Ceiling for a plausible gain; anything above it is stored as NAL_NODATA.
        /// </summary>
        internal const int NAL_MAX_REASONABLE_TARGET = 200;
        /// <summary>
        /// The legacy builder always asks the NAL API for this many channels, so it always takes
        /// the fixed eight-channel crossover branch.
        /// </summary>
        internal const int CHANNEL_COUNT = 8;
        /// <summary>
        /// Destination frequency set for the legacy target curves and for the NAL-R curve used in
        /// the Greener averaging. The low-frequency correction reads its 125, 187, 250, 500 and
        /// 1000 Hz entries.
        /// </summary>
        private static readonly int[] BOISE_DESTINY_FREQUENCIES = { 125, 187, 250, 375, 500, 750, 1000, 1500, 2000, 3000, 4000, 6000, 8000, 12000, 16000 };
        #endregion constants

        #region members
        /// <summary>
        /// Legacy NAL API instance. A new one is created on each NAL GenerateTarget call, and only
        /// the legacy builder and the first PopulateGainCurve overload use it.
        /// </summary>
        private NALNL1 m_nalAPI;
        /// <summary>
        /// Rule currently being generated. It is set by the NAL GenerateTarget overloads, and the
        /// builders write their results into its TargetData.
        /// </summary>
        private NALNonLinearRule m_nalNonLinearRule;
        #endregion members

        #region constructor
        private readonly RoxoTransformations _roxoTransformations;
        /// <summary>
        /// Provides the 100 Hz third-octave frequency set onto which a measured RECD curve is
        /// resampled in BuildNalNonLinear.
        /// </summary>
        private readonly IFrequencySetProvider _frequencySetProvider;

        public RoxoTargetVisitor(IFrequencySetProvider frequencySetProvider)
        {
            _roxoTransformations = new RoxoTransformations(frequencySetProvider);
            _frequencySetProvider = frequencySetProvider;
        }
        #endregion constructor

        #region methods

        /// <summary>
        /// Legacy gain calculation. It picks crossover frequencies for the channel count and maps
        /// each third-octave band to a channel. It then applies bandwidth corrections, sets the
        /// upper-limit envelope, and finds each channel's first band. Finally it asks the library
        /// for a gain at every band a channel owns. The result holds one value per third-octave
        /// band: bands no channel reached stay 0, negative gains become 0, and gains above 200
        /// become 999.
        /// </summary>
        private double[] PopulateGainCurve(TargetType targetType,
            int aidType,
            int channelCount, int[] AC, int[] BC,
            int[] ACother, int RECDType, int level, int limiting,
            int vent, int tubing)
        {

            // Unused crossover slots stay at INVALID_FREQUENCY_DOUBLE, so the library can see
            // where the edge list ends.
            double[] nalCrossOver = new double[Constants.NALThirdOctaveFrequencies.Length];
            for (int index = 0; index < nalCrossOver.Length; index++)
            {
                nalCrossOver[index] = Constants.INVALID_FREQUENCY_DOUBLE;
            }

            // Maps each third-octave band index to the 1-based channel that contains it. Bands
            // outside every channel keep UNUSED_DATA.
            int[] nalFreqInChannl = new int[Constants.NALThirdOctaveFrequencies.Length];
            for (int index = 0; index < nalFreqInChannl.Length; index++)
            {
                nalFreqInChannl[index] = Constants.UNUSED_DATA;
            }

            // Crossover frequencies
            if (channelCount <= 4)
            {
                // With four or fewer channels, the library chooses the crossovers from the air and
                // bone thresholds and also fills the band-to-channel map.
                m_nalAPI.CrossOverFrequencies(ref nalCrossOver, channelCount, ref AC, ref BC, ref nalFreqInChannl);
            }
            else if (channelCount == CHANNEL_COUNT)
            {
                // NAL recommends cross over frequencies for 8 channels, but they don't make any sense.
                nalCrossOver[0] = 250;
                nalCrossOver[1] = 750;
                nalCrossOver[2] = 1750;
                nalCrossOver[3] = 2750;
                nalCrossOver[4] = 3750;
                nalCrossOver[5] = 4750;
                nalCrossOver[6] = 5750;
                nalCrossOver[7] = 7750;
                // With eight channels, the fixed edges above are used, and the band-to-channel map
                // is built from them rather than chosen by the library.
                m_nalAPI.BuildCFInChannel(ref nalFreqInChannl, nalCrossOver, channelCount);
            }
            else
            {
                // Any other channel count uses every NAL frequency as a crossover edge before the
                // map is built.
                m_nalAPI.GetAllFrequncies().CopyTo(nalCrossOver, 0);
                m_nalAPI.BuildCFInChannel(ref nalFreqInChannl, nalCrossOver, channelCount);
            }

            // Bandwidth Corrections
            m_nalAPI.setBWC(channelCount, ref nalCrossOver);

            // Frequency 'in channel' for nl1
            bool[] validTestFrequency = new bool[NAL_THIRD_OCTAVE_FREQ_COUNT];
            // Every band is flagged valid for the compression-threshold call.
            for (int index = 0; index < validTestFrequency.Length; index++)
            {
                validTestFrequency[index] = true;
            }

            // The same target type drives both the compression threshold and the gain calls, so
            // they agree on the kind of output being computed.
            int aidTargetType = NalSelectionFromTargetType(targetType);

            // Upper limit of linear amplification
            double[] nalUpperLimitEnvelope = new double[Constants.NALThirdOctaveFrequencies.Length];
            // The upper-limit envelope is computed with library defaults and the default wideband
            // compression threshold, after crossovers and bandwidth corrections are set.
            m_nalAPI.CompressionThreshold(nalUpperLimitEnvelope, NAL_USE_DEFAULT_VALUES, aidTargetType, NAL_DEFAULT_WBCT, aidType, NAL_DIRECTION, NAL_MIC, validTestFrequency);

            // Find center frequency 3rd-octave band for determining initial gain.
            // If a channel does not contain a frequency, use the last 3rd-octave band.

            int[] nalCenterFrequencyIndex = new int[NAL_THIRD_OCTAVE_FREQ_COUNT];
            double[] nalTestLevels = new double[NAL_THIRD_OCTAVE_FREQ_COUNT];

            // The search position is not reset between channels, so each channel's scan starts
            // where the previous one stopped. This assumes bands are assigned in rising channel
            // order. For a map of [1,1,2,2,3,...], channel 1 gets index 0, channel 2 gets index 2
            // and channel 3 gets index 4. Once the scan runs off the end, it is clamped to index
            // 18, and every later channel also lands on 18.
            int indexOfFirstyMatch = 0;
            for (int index = NAL_CENTER_FREQ_BASE; index <= channelCount; index++)
            {
                while (indexOfFirstyMatch < NAL_THIRD_OCTAVE_FREQ_COUNT && nalFreqInChannl[indexOfFirstyMatch] != index)
                {
                    indexOfFirstyMatch++;
                }

                if (indexOfFirstyMatch >= NAL_THIRD_OCTAVE_FREQ_COUNT)
                {
                    indexOfFirstyMatch = NAL_THIRD_OCTAVE_FREQ_COUNT - 1;
                }
                nalCenterFrequencyIndex[index] = indexOfFirstyMatch;
            }

            // Each pass asks the library for gains using the current center band of every channel.
            // It writes each channel's gain into that band, then moves the channel to its next
            // band if that band belongs to the same channel. The loop repeats until no channel
            // moves. For example, a channel that owns bands 0 to 2 is computed with center 0, then
            // 1, then 2, taking three passes.
            bool firstLimitedIteration = true;
            double[] finalGainCurve = new double[NAL_THIRD_OCTAVE_FREQ_COUNT];
            while (firstLimitedIteration)
            {
                firstLimitedIteration = false;
                // recalculate with appropriate limiting
                m_nalAPI.GainAt(ref nalTestLevels, level, channelCount, NAL_USE_DEFAULT_VALUES,
                    aidTargetType, ref nalCenterFrequencyIndex,
                    ref AC, ref BC,
                    NAL_DIRECTION, NAL_MIC, limiting, NAL_VALUES_USED_FOR_DISPLAY, aidType,
                    ref ACother, NAL_NUMBER_OF_AIDS,
                    tubing, vent, RECDType);

                for (int channel = NAL_CENTER_FREQ_BASE; channel <= channelCount; channel++)
                {
                    int nalFrequencyIndex = nalCenterFrequencyIndex[channel];
                    // Only this overload clamps negative gains to 0. The newer overload stores the
                    // library value as is.
                    finalGainCurve[nalFrequencyIndex] = Math.Max(0, nalTestLevels[channel]);
                    if (finalGainCurve[nalFrequencyIndex] > NAL_MAX_REASONABLE_TARGET)
                    {
                        finalGainCurve[nalFrequencyIndex] = NAL_NODATA;
                    }
                    // check for another match in this channel
                    nalFrequencyIndex++;
                    // The bounds check keeps a channel clamped to the last band from reading past
                    // the map. Such a channel is computed once and never moves on.
                    if (nalFrequencyIndex < NAL_THIRD_OCTAVE_FREQ_COUNT && nalFreqInChannl[nalFrequencyIndex] == channel)
                    {
                        // found another 1/3rd octave frequency within this channel that matches
                        // recalculate gain based on this one.
                        nalCenterFrequencyIndex[channel] = nalFrequencyIndex;
                        firstLimitedIteration = true;
                    }
                }
            }
            return finalGainCurve;
        }

        /// <summary>
        /// Newer gain calculation. It reads every setting from the NalDataStructure and uses the
        /// static NalNonLinear library. As a side effect, it stores compression thresholds and
        /// compression ratios on the current rule, so m_nalNonLinearRule must be set before it
        /// runs. The band walk is the same as in the other overload.
        /// </summary>
        private double[] PopulateGainCurve(ref NalDataStructure nalData)
        {

            double[] nalCrossOver = new double[Constants.NALThirdOctaveFrequencies.Length];
            for (int index = 0; index < nalCrossOver.Length; index++)
            {
                nalCrossOver[index] = Constants.INVALID_FREQUENCY_DOUBLE;
            }

            int[] nalFreqInChannl = new int[Constants.NALThirdOctaveFrequencies.Length];
            for (int index = 0; index < nalFreqInChannl.Length; index++)
            {
                nalFreqInChannl[index] = Constants.UNUSED_DATA;
            }

            // Target type is converted once and reused for the compression thresholds and every
            // GainAt call.
            int aidTargetType = NalSelectionFromTargetType(nalData.TargetType);
            


            // Crossover frequencies
            if (nalData.ChannelCount < 4)
            {
                // Fewer than four channels: the library chooses the crossovers from the
                // thresholds, replacing the prefilled array, and the map is then built from them.
                nalCrossOver = NalNonLinear.GetCrossOverFrequencies(nalData.ChannelCount, nalData.Air_thresholds, nalData.Bone_thresholds, nalFreqInChannl);
                NalNonLinear.BuildCFInChannel(nalFreqInChannl, nalCrossOver, nalData.ChannelCount);
            }
            else if (nalData.ChannelCount == 4)
            {
                // For 4, 8 and 16 channels, fixed edges starting at 0 are used. Any other count of
                // 5 or more takes the all-frequencies branch below.
                nalCrossOver[0] = 0;
                nalCrossOver[1] = 1000;
                nalCrossOver[2] = 2000;
                nalCrossOver[3] = 4000;
                NalNonLinear.BuildCFInChannel(nalFreqInChannl, nalCrossOver, nalData.ChannelCount);
            }
            else if (nalData.ChannelCount == 8)
            {
                // NAL recommends cross over frequencies for 8 channels, but they don't make any sense.
                nalCrossOver[0] = 0;
                nalCrossOver[1] = 250;
                nalCrossOver[2] = 750;
                nalCrossOver[3] = 1750;
                nalCrossOver[4] = 2750;
                nalCrossOver[5] = 3750;
                nalCrossOver[6] = 4750;
                nalCrossOver[7] = 5750;
                NalNonLinear.BuildCFInChannel(nalFreqInChannl, nalCrossOver, nalData.ChannelCount);
            }
            else if (nalData.ChannelCount == 16)
            {
                nalCrossOver[0] = 0;
                nalCrossOver[1] = 250;
                nalCrossOver[2] = 400;
                nalCrossOver[3] = 500;
                nalCrossOver[4] = 600;
                nalCrossOver[5] = 700;
                nalCrossOver[6] = 1000;
                nalCrossOver[7] = 1200;
                nalCrossOver[8] = 1600;
                nalCrossOver[9] = 2000;
                nalCrossOver[10] = 2500;
                nalCrossOver[11] = 3000;
                nalCrossOver[12] = 4000;
                nalCrossOver[13] = 5000;
                nalCrossOver[14] = 6000;
                nalCrossOver[15] = 7000;
                NalNonLinear.BuildCFInChannel(nalFreqInChannl, nalCrossOver, nalData.ChannelCount);
            }
            else
            {
                NalNonLinear.GetAllFrequencies.CopyTo(nalCrossOver, 0);
                NalNonLinear.BuildCFInChannel(nalFreqInChannl, nalCrossOver, nalData.ChannelCount);
            }

            // Bandwidth corrections here also take the wideband compression threshold, which the
            // legacy call does not.
            NalNonLinear.SetBandWidthCorrections(nalData.ChannelCount, nalCrossOver, nalData.WBCT);

            // The upper-limit envelope depends on the bandwidth, target type, WBCT, NAL style,
            // direction and mic. It feeds the stored compression thresholds and the
            // compression-ratio request.
            double[] nalUpperLimitEnvelope = NalNonLinear.GetCompressionThresholds(nalData.BandWidth, aidTargetType, nalData.WBCT, (int)nalData.NalStyle, nalData.Direction, nalData.Mic);

            // The thresholds are kept on the rule's inputs as a curve over all NAL frequencies, so
            // other code can read them after generation.
            m_nalNonLinearRule.TargetInputs.CompressionThresholds = new Curve(NalNonLinear.GetAllFrequencies);
            m_nalNonLinearRule.TargetInputs.CompressionThresholds.TransferValuesIn(NalNonLinear.GetAllFrequencies, nalUpperLimitEnvelope);

            // Compression ratios are converted from the library's sorted list and stored in
            // TargetData, replacing any earlier ratios.
            m_nalNonLinearRule.TargetData.CompressionRatios = Curve.ConvertFromSortedList(NalNonLinear.CompressionRatios(18, nalUpperLimitEnvelope, NalNonLinear.GetAllFrequencies, nalFreqInChannl, nalData.Air_thresholds, nalData.Bone_thresholds, nalData.Direction, nalData.Mic, nalData.Limiting));

            int[] nalCenterFrequencyIndex = new int[NAL_THIRD_OCTAVE_FREQ_COUNT];
            double[] nalTestLevels = new double[NAL_THIRD_OCTAVE_FREQ_COUNT];

            // As in the other overload, a channel without a band is clamped to the last
            // third-octave band, so the index stays inside finalGainCurve.
            int indexOfFirstyMatch = 0;
            for (int index = 1; index <= nalData.ChannelCount; index++)
            {
                while (indexOfFirstyMatch < NAL_THIRD_OCTAVE_FREQ_COUNT && nalFreqInChannl[indexOfFirstyMatch] != index)
                {
                    indexOfFirstyMatch++;
                }
                if (indexOfFirstyMatch >= NAL_THIRD_OCTAVE_FREQ_COUNT)
                {
                    indexOfFirstyMatch = NAL_THIRD_OCTAVE_FREQ_COUNT - 1;
                }
                nalCenterFrequencyIndex[index] = indexOfFirstyMatch;
            }

            bool firstLimitedIteration = true;
            double[] finalGainCurve = new double[NAL_THIRD_OCTAVE_FREQ_COUNT];
            // Same multi-pass walk as the legacy overload: each pass calls GainAt with the current
            // center bands and advances every channel that owns a further band.
            while (firstLimitedIteration)
            {
                firstLimitedIteration = false;
                // recalculate with appropriate limiting
                NalNonLinear.GainAt(
                    ref nalTestLevels,
                    nalData.InputLevel,
                    nalData.ChannelCount,
                    nalData.BandWidth,
                    aidTargetType,
                    nalCenterFrequencyIndex,
                    nalData.Air_thresholds,
                    nalData.Bone_thresholds,
                    nalData.Direction,
                    nalData.Mic,
                    nalData.Limiting,
                    nalData.RecdCouplerTargetType,
                    (int)nalData.NalStyle,
                    nalData.Tubing,
                    nalData.Vent,
                    nalData.RECDType
                );
                for (int channel = 1; channel <= nalData.ChannelCount; channel++)
                {
                    int nalFrequencyIndex = nalCenterFrequencyIndex[channel];
                    // Here the library value is copied without a floor at 0. Only values above 200
                    // are replaced by NAL_NODATA.
                    finalGainCurve[nalFrequencyIndex] = nalTestLevels[channel];
                    if (finalGainCurve[nalFrequencyIndex] > NAL_MAX_REASONABLE_TARGET)
                    {
                        finalGainCurve[nalFrequencyIndex] = NAL_NODATA;
                    }
                    // check for another match in this channel
                    nalFrequencyIndex++;
                    if (nalFrequencyIndex < NAL_THIRD_OCTAVE_FREQ_COUNT && nalFreqInChannl[nalFrequencyIndex] == channel)
                    {
                        // found another 1/3rd octave frequency within this channel that matches
                        // recalculate gain based on this one.
                        nalCenterFrequencyIndex[channel] = nalFrequencyIndex;
                        firstLimitedIteration = true;
                    }
                }
            }
            return finalGainCurve;
        }

        /// <summary>
        /// Exposes the transformation helper that the display, linear and DSL paths use for
        /// interpolation and sinusoid-to-speech conversion.
        /// </summary>
        public TransformationBase Transformations
        {
            get { return _roxoTransformations; }
        }

        /// <summary>
        /// Selects the target (input type) for the NAL library.
        /// </summary>
        /// <param name="targetType">The target type.</param>
        /// <returns>The input target type for NAL.</returns>
        private static int NalSelectionFromTargetType(TargetType targetType)
        {
            // Example: TargetType.CouplerOutputSPL gives 2, the same as coupler gain, while any
            // type not listed, such as an insertion-gain type, gives 0.
            switch (targetType)
            {
                case TargetType.RealEarAidedReponse:
                    return 1;
                case TargetType.CouplerGain:
                    return 2;
                case TargetType.CouplerOutputSPL:
                    return 2;
                default: return 0;
            } 
        }

        /// <summary>
        /// Legacy NAL-NL1 build used by the Greener and NalNonLinearZenrovioRule paths. It prepares
        /// air and bone thresholds, then RECD, REUG and REDD in m_nalAPI. For each input level it
        /// computes an eight-channel aided-response gain curve, moves it onto the destination
        /// frequencies, and applies the low-frequency, additional and style corrections before
        /// storing it in TargetData.
        /// </summary>
        private void BuildLegacyNalNonLinearRule()
        {
            // Interpolation is done on a clone, so the rule's own audiogram is not changed by the
            // added required frequencies.
            Curve nal_AudioGram = m_nalNonLinearRule.TargetInputs.Audiogram.Clone() as Curve;
            if (nal_AudioGram != null)
            {
                foreach (var requiredFrequency in m_requiredNalFrequencies)
                {
                    nal_AudioGram.InterpolateAt(requiredFrequency);
                }
            }

            // Values are copied onto the NAL frequency set by position, so the clone's point order
            // decides which NAL frequency each value lands on.
            Curve nalFreqAudioGram = new Curve(Constants.NALFrequencies);
            nalFreqAudioGram.CopyNalThirdOctaveByIndex(nal_AudioGram);

            Curve boneThresholds = new Curve(Constants.NALFrequencies);
            boneThresholds.CopyNalThirdOctaveByIndex(m_nalNonLinearRule.TargetInputs.BoneThreshHolds);
            // Interpolation needs at least one valid bone value; with none, the loop below fills
            // bone thresholds from the air thresholds.
            if (boneThresholds.CountOfValid >= 1)
            {
                boneThresholds.InteroplateMissing();
            }

            //For some reason, if the measured bone thresholds are missing, they get assigned the air thresholds
            foreach (int frequency in nalFreqAudioGram.Keys)
            {
                if (nalFreqAudioGram[frequency] != Constants.INVALID_FREQUENCY_DOUBLE && boneThresholds[frequency] == Constants.INVALID_FREQUENCY_DOUBLE)
                {
                    boneThresholds[frequency] = nalFreqAudioGram[frequency];
                }
            }

            // Missing values become 999, the library's no-data code, before the curves are cast to
            // integer arrays.
            boneThresholds.Replace(Constants.INVALID_FREQUENCY_DOUBLE, 999.0);
            nalFreqAudioGram.Replace(Constants.INVALID_FREQUENCY_DOUBLE, 999.0);
            
            // Convert Audiology Style to NAL Style
            NalStyle nalStyle = Corrections.ConvertAudiologyStyleToNalStyle(m_nalNonLinearRule.TargetInputs.Style);

            // int.MinValue is only a placeholder; one of the two branches below always replaces
            // it.
            int nalDeviceSelection = int.MinValue;
            if (nalStyle == NalStyle.Bte)
            {
                nalDeviceSelection = TUBING_BTE;
            }
            else
            {
                nalDeviceSelection = TUBING_NON_BTE;
            }

            // Prepare Real Ear Insertion Gain (REIG)
            Curve reigValues = new Curve(Constants.NALThirdOctaveFrequencies);

            // The RECD type starts as predicted and changes to HA2 only in the individual-RECD
            // branch below.
            int nalRECDType = NAL_RECDTYPE_PREDICTED;
            var thatStyle = m_nalNonLinearRule.TargetInputs.Style.StyleToShellCode();
            // Open shells and open-ear fits start from the rule's RECD curve.
            if (thatStyle == ShellCode.ITC_Open || thatStyle == ShellCode.ITE_Half_Open || m_nalNonLinearRule.TargetInputs.OpenEar)
            {
                reigValues.Copy(m_nalNonLinearRule.GetRECDCurve(), InterpolationType.AbsoluteValue);
            }

            // A measured RECD curve is copied after the open-ear curve, so when both apply, the
            // measured values win at the frequencies the copy sets.
            if (this.m_nalNonLinearRule.TargetInputs.UsingMeasuredRECDData && null != m_nalNonLinearRule.TargetInputs.MeasuredRECDCurve)
            {
                reigValues.Copy(this.m_nalNonLinearRule.TargetInputs.MeasuredRECDCurve, InterpolationType.AbsoluteValue);
            }

            // With more than two valid points, gaps are interpolated and the curve is sent as the
            // individual RECD, with the type switched to HA2. Otherwise the library predicts an
            // RECD from birth date, style, device selection and vent, and that prediction is sent
            // back as the individual RECD.
            if (reigValues.CountOfValid > 2)
            {
                reigValues.InteroplateMissing();
                double[] realEarInsertionTransfer = new double[Constants.NALThirdOctaveFrequencies.Length];
                reigValues.TransferValuesOut(Constants.NALThirdOctaveFrequencies, realEarInsertionTransfer);
                m_nalAPI.SetRECDindiv(realEarInsertionTransfer);
                nalRECDType = NAL_RECDTYPE_HA2;
            }
            else
            {
                double[] realEarInsertionGain = new double[Constants.NALThirdOctaveFrequencies.Length];
                realEarInsertionGain = m_nalAPI.GetRECDindiv(nalRECDType, 0, GetNALBirthDate(), (int)nalStyle, nalDeviceSelection, DEFAULT_VENT);
                m_nalAPI.SetRECDindiv(realEarInsertionGain);
            }

            double[] realEarUnaidedGain = new double[Constants.NALThirdOctaveFrequencies.Length];

            // Use real_ear_unaided_gain of "0" if not using REM data.
            // If real_ear_unaided_response (REUR) is not available, def sets them to "0" and calculates REUG with NAL_CALC.for_POST6.c
            m_nalAPI.SetREURindiv(realEarUnaidedGain, NAL_RECDTYPE_HA2, GetNALBirthDate(), NAL_DIRECTION, NAL_MIC);

            // A zero REDD array is supplied together with the use-default-values flag.
            double[] realEarDifferenceData = new double[Constants.NALThirdOctaveFrequencies.Length];

            m_nalAPI.SetREDDindiv(realEarDifferenceData, NAL_USE_DEFAULT_VALUES);
            int nalLimiting = NAL_NO_LIMITING;
            if (m_nalNonLinearRule.TargetInputs.Limiting == NalLimiting.Multi_Channel)
            {
                nalLimiting = NAL_MULTI_CHANNEL_LIMITING;
            }

            // The casts truncate toward zero, and 999 placeholders stay 999. Array length comes
            // from the NAL frequency set while the loop runs over the curve's count, so the two
            // are expected to match.
            int[] intArfNalFrequencies = new int[Constants.NALFrequencies.Length];
            for (int i = 0; i < nalFreqAudioGram.Count; i++)
            {
                intArfNalFrequencies[i] = (int)nalFreqAudioGram.GetByIndex(i);
            }

            int[] finalBoneThresholds = new int[Constants.NALFrequencies.Length];
            for (int i = 0; i < boneThresholds.Count; i++)
            {
                finalBoneThresholds[i] = (int)boneThresholds.GetByIndex(i);
            }

            // Calculate Pure Tone gain from NAL library.
            int index = 0;
            // index counts input levels, so the target-curve slot follows the order of
            // InputLevels.
            foreach (int level in m_nalNonLinearRule.TargetInputs.InputLevels)
            {
                double[] pureToneGain = new double[Constants.NALThirdOctaveFrequencies.Length];

                // initialize output array
                for (int i = 0; i < pureToneGain.Length; i++)
                {
                    pureToneGain[i] = Constants.INVALID_FREQUENCY_DOUBLE;
                }

                // Populate Pure Tone gain array.
                pureToneGain = PopulateGainCurve(TargetType.RealEarAidedReponse, (int) nalStyle, CHANNEL_COUNT, intArfNalFrequencies, finalBoneThresholds, new int[Constants.NALFrequencies.Length], nalRECDType, level, nalLimiting, DEFAULT_VENT, nalDeviceSelection);

                // Gains are placed back on the third-octave frequencies, and the 999 no-data marks
                // become invalid values so later interpolation can fill them.
                var pureToneCurve = new Curve(Constants.NALThirdOctaveFrequencies);
                pureToneCurve.TransferValuesIn(Constants.NALThirdOctaveFrequencies, pureToneGain);
                pureToneCurve.Replace(999, Constants.INVALID_FREQUENCY_DOUBLE);

                var pureToneGenMidPoints = new Curve(BOISE_DESTINY_FREQUENCIES);
                Curve preProcess = new Curve(Constants.NALThirdOctaveFrequencies);
                // The input level is added to give output values, and the result is copied by
                // position onto the destination frequencies. Adding the level here and subtracting
                // it below cancels, so what survives is the pure-tone gain minus the REUG.
                preProcess = pureToneCurve.AddCurve(level);
                pureToneGenMidPoints.CopyNalThirdOctaveByIndex(preProcess);
                pureToneGenMidPoints.Inputs.SetAllTo(level);

                var nalTargetCurve = new Curve(BOISE_DESTINY_FREQUENCIES);
                // Subtracting the REUG curve and then the level again leaves, at each destination
                // frequency, the pure-tone gain minus the real-ear unaided gain.
                pureToneGenMidPoints.SubtractCurve(m_nalNonLinearRule.GetREUGCurve()).SubtractCurve(level);
                nalTargetCurve = pureToneGenMidPoints;
                nalTargetCurve.ConstantInput = level;
                // Missing points are filled before the low-frequency correction, which reads fixed
                // keys and needs values there.
                nalTargetCurve.InteroplateMissing();

                // Corrections run in this fixed order: the low-frequency reshape, then the rule's
                // additional corrections for this level, then the style corrections.
                ApplyZenrovioCorrectionToNalsLowFrequencies(nalTargetCurve);
                m_nalNonLinearRule.AdditionalCorrections(nalTargetCurve, level);
                m_nalNonLinearRule.ApplyStyleCorrections(nalTargetCurve, m_nalNonLinearRule.TargetInputs.Style);
                m_nalNonLinearRule.TargetData.SetTargetCurve(index, nalTargetCurve);
                index++;
            }

            // The stored curves can be interpolated between levels, are level-specific, skip upper
            // limits and are not linear. GetInterpolateValue relies on CanInterpolate.
            m_nalNonLinearRule.TargetData.CanInterpolate = true;
            m_nalNonLinearRule.TargetData.IsInputLevelSpecific = true;
            m_nalNonLinearRule.TargetData.EnforceUpperLimits = false;
            m_nalNonLinearRule.TargetData.IsLinear = false;
            
        }

        /// <summary>
        /// Newer NAL-NL1 build used for NALNonLinear2Rule and for NAL rules that are neither
        /// Greener nor NalNonLinearZenrovioRule. It fills a NalDataStructure from the target
        /// inputs, sets RECD, REUG and REDD on the static library, then for each input level calls
        /// PopulateGainCurve(ref nalData). The resulting gains are resampled onto
        /// DEFAULT_FREQUENCIES with input curves equal to the level, and stored by level order.
        /// </summary>
        private void BuildNalNonLinear()
        {
            NalDataStructure nalData;
            // The library is initialised before the null check, so a missing TargetInputs still
            // throws AudiologyException after initialisation.
            NalNonLinear.InitializeNL1();
            if (m_nalNonLinearRule.TargetInputs == null)
            {
                throw new AudiologyException("Target is not ready for generation, No input data found");
            }
            nalData = new NalDataStructure();
            // The rule decides its native generation settings before any of its inputs are copied
            // into nalData.
            m_nalNonLinearRule.DetermineNativeTargetGeneration();
            nalData.TargetType = m_nalNonLinearRule.TargetInputs.DesiredTargetType;
            nalData.RECDType = (int)m_nalNonLinearRule.TargetInputs.StandardAidCouplerType;
            nalData.Tubing = (int) CurveData.GetTubingForConfig(m_nalNonLinearRule.GetAudiologyMetadata());
            nalData.Vent = (int) m_nalNonLinearRule.TargetInputs.Vent;
            nalData.ChannelCount = m_nalNonLinearRule.TargetInputs.Channels;
            nalData.WBCT = m_nalNonLinearRule.TargetInputs.WideBandCompressionThreshold;
            nalData.Mic = (int)m_nalNonLinearRule.TargetInputs.MicLocation;
            nalData.Direction = (int)m_nalNonLinearRule.TargetInputs.Directionality;
            nalData.BandWidth = (int)m_nalNonLinearRule.TargetInputs.BandWidth;
            nalData.RecdCouplerTargetType = (int)m_nalNonLinearRule.TargetInputs.RECDCouplerType;
            nalData.NalStyle = Corrections.ConvertAudiologyStyleToNalStyle(m_nalNonLinearRule.TargetInputs.Style);
            nalData.Vent = (int)m_nalNonLinearRule.TargetInputs.Vent;
            nalData.Limiting = (int)m_nalNonLinearRule.TargetInputs.Limiting;
            nalData.InputStimulus = m_nalNonLinearRule.TargetInputs.InputStimulus;
            nalData.NAL_AudioGram = new Curve(Constants.NALFrequencies);
            // Air thresholds are copied by position from a clone onto the NAL frequency set.
            nalData.NAL_AudioGram.CopyNalThirdOctaveByIndex(m_nalNonLinearRule.TargetInputs.Audiogram.Clone() as Curve);

            nalData.BoneThresholds = new Curve(Constants.NALFrequencies);
            nalData.BoneThresholds.CopyNalThirdOctaveByIndex(m_nalNonLinearRule.TargetInputs.BoneThreshHolds.Clone() as Curve);
            // Bone gaps are interpolated on a log10 frequency axis, but only when at least one
            // bone value is valid.
            if (nalData.BoneThresholds.CountOfValid >= 1)
            {
                nalData.BoneThresholds.InterpolateMissingUsingLog10();
            }

            //For some reason, if the measured bone thresholds are missing, they get assigned the air thresholds
            foreach (int frequency in nalData.NAL_AudioGram.Keys)
            {
                if (nalData.NAL_AudioGram[frequency] != Constants.INVALID_FREQUENCY_DOUBLE
                    && nalData.BoneThresholds[frequency] == Constants.INVALID_FREQUENCY_DOUBLE)
                {
                    nalData.BoneThresholds[frequency] = nalData.NAL_AudioGram[frequency];
                }
            }
            // Remaining gaps become 999 so that the integer threshold arrays carry the library's
            // no-data code.
            nalData.BoneThresholds.Replace(Constants.INVALID_FREQUENCY_DOUBLE, 999);
            nalData.NAL_AudioGram.Replace(Constants.INVALID_FREQUENCY_DOUBLE, 999);
            nalData.Air_thresholds = new int[Constants.NALFrequencies.Length];
            for (int i = 0; i < nalData.NAL_AudioGram.Count; i++)
            {
                nalData.Air_thresholds[i] = (int)nalData.NAL_AudioGram.GetByIndex(i);
            }

            nalData.Bone_thresholds = new int[Constants.NALFrequencies.Length];
            for (int i = 0; i < nalData.BoneThresholds.Count; i++)
            {
                nalData.Bone_thresholds[i] = (int)nalData.BoneThresholds.GetByIndex(i);
            }

            // Get RECD, or calculate it?
            nalData.RECD = new Curve(Constants.NALThirdOctaveFrequencies);
            //Call SetRECD with the RECD for the selected device type.
            nalData.RECDType = (int) m_nalNonLinearRule.TargetInputs.StandardAidCouplerType;
            // RECD sources are applied in order: the rule's RECD for open shells or open ears,
            // then a measured RECD, then the rule's RECD again for a closed thin-tube earhook. A
            // later copy overrides an earlier one where it sets values.
            var style = m_nalNonLinearRule.TargetInputs.Style.StyleToShellCode();
            if (style == ShellCode.ITC_Open || style == ShellCode.ITE_Half_Open || m_nalNonLinearRule.TargetInputs.OpenEar)
            {
                nalData.RECD.Copy(m_nalNonLinearRule.GetRECDCurve(), InterpolationType.AbsoluteValue);
            }

            //If we are using measured REM data, override hardware calc
            if (m_nalNonLinearRule.TargetInputs.UsingMeasuredRECDData && (null != m_nalNonLinearRule.TargetInputs.MeasuredRECDCurve))
            {
                // The measured RECD is resampled onto the 100 Hz third-octave set, with
                // nearest-neighbour extension at both ends, before it is copied in with invalid
                // values discarded.
                double[] transfer = SpectralConverter.ConvertFrequencySet(
                        m_nalNonLinearRule.TargetInputs.MeasuredRECDCurve.Keys.ToArray(),
                        m_nalNonLinearRule.TargetInputs.MeasuredRECDCurve.Values.ToArray(),
                        _frequencySetProvider.Audiometric100HzThirdOctaveCurveFrequencies,
                        ExtensionMethod.NearestNeighbor, ExtensionMethod.NearestNeighbor);
                Curve transferCurve = new Curve(_frequencySetProvider.Audiometric100HzThirdOctaveCurveFrequencies);
                transferCurve.TransferValuesIn(_frequencySetProvider.Audiometric100HzThirdOctaveCurveFrequencies, transfer);
                nalData.RECD.Copy(transferCurve, InterpolationType.DiscardInvalidValues);
            }

            if (null != this.m_nalNonLinearRule.TargetInputs.Earhook && this.m_nalNonLinearRule.TargetInputs.Earhook.IsThinTube && !this.m_nalNonLinearRule.TargetInputs.Earhook.IsOpen)
            {
                nalData.RECD.Copy(m_nalNonLinearRule.GetRECDCurve(), InterpolationType.DiscardInvalidValues);
            }

            // More than two valid points: the curve is interpolated on a log10 axis, sent as the
            // individual RECD, and RECDType becomes 1. Otherwise the predicted RECD is copied
            // value by value in key order into a third-octave-length array. This assumes the
            // prediction has no more entries than that array.
            if (nalData.RECD.CountOfValid > 2)
            {
                nalData.RECD.InterpolateMissingUsingLog10();
                double[] realEarInsertionGain = new double[Constants.NALThirdOctaveFrequencies.Length];
                nalData.RECD.TransferValuesOut(Constants.NALThirdOctaveFrequencies, realEarInsertionGain);
                nalData.RECDType = 1;
                NalNonLinear.SetRECD(realEarInsertionGain);
            }
            else
            {
                SortedList<int, double> realEarInsertionGain = NalNonLinear.GetRECD(
                    Corrections.GetNALBirthDate(m_nalNonLinearRule.TargetInputs.BirthDate),
                    (int)nalData.NalStyle, nalData.Tubing, nalData.Vent);
                double[] realEarInsertionGainSorted = new double[Constants.NALThirdOctaveFrequencies.Length];
                for (int i = 0; i < realEarInsertionGain.Count; i++)
                {
                    realEarInsertionGainSorted[i] = realEarInsertionGain.Values[i];
                }

                NalNonLinear.SetRECD(realEarInsertionGainSorted);
            }

            // Populate real ear unaided gain
            double[] realEarUnaidedGain = new double[NAL_THIRD_OCTAVE_FREQ_COUNT];

            // Use real_ear_unaided_gain of "0" if not using REM data.
            // If real_ear_unaided_response (REUR) is not available, def sets them to "0" and calculates REUG with NAL_CALC.for_POST6.c
            NalNonLinear.SetREUG(realEarUnaidedGain, 1, Corrections.GetNALBirthDate(m_nalNonLinearRule.TargetInputs.BirthDate), nalData.Direction, nalData.Mic);

            // A zero REDD array is supplied after RECD and REUG, before any gain is computed.
            double[] realEarDifferenceData = new double[Constants.NALThirdOctaveFrequencies.Length];
            NalNonLinear.SetREDD(realEarDifferenceData);

            double[] nalCrossOver = new double[Constants.NALThirdOctaveFrequencies.Length];
            int i1 = 0;
            Array.ForEach(nalCrossOver, r => nalCrossOver[i1++] = Constants.INVALID_FREQUENCY_DOUBLE);

            int[] nalFreqInChannl = new int[Constants.NALThirdOctaveFrequencies.Length];
            i1 = 0;
            Array.ForEach(nalFreqInChannl, r => nalFreqInChannl[i1++] = Constants.UNUSED_DATA);
            for (int index = 0; index < nalFreqInChannl.Length; index++)
            {
                nalFreqInChannl[index] = Constants.UNUSED_DATA;
            }

            // Calculate Pure Tone gain from NAL library.
            int ind = 0;
            // ind follows the order of InputLevels, so each level's curve goes to the slot
            // matching its position.
            foreach (int level in m_nalNonLinearRule.TargetInputs.InputLevels)
            {
                // Only the input level changes between iterations; every other field of nalData
                // stays as set above.
                nalData.InputLevel = level;

                nalData.Pure_Tone_Gain = new double[Constants.NALThirdOctaveFrequencies.Length];
                // initialize output array
                i1 = 0;
                double[] pureToneGainInit = nalData.Pure_Tone_Gain;
                Array.ForEach(pureToneGainInit, r => pureToneGainInit[i1++] = Constants.INVALID_FREQUENCY_DOUBLE);
                // Populate Pure Tone gain array.
                nalData.Pure_Tone_Gain = PopulateGainCurve(ref nalData);

                var pureToneCurve = new Curve(Constants.NALThirdOctaveFrequencies);

                pureToneCurve.TransferValuesIn(Constants.NALThirdOctaveFrequencies, nalData.Pure_Tone_Gain);
                // 999 no-data marks become invalid values before the curve is resampled.
                pureToneCurve.Replace(999, Constants.INVALID_FREQUENCY_DOUBLE);

                // Desination gain curve
                var pureToneGenMidPoints = new Curve(Audiology.Constants.DEFAULT_FREQUENCIES);

                pureToneCurve.ConstantInput = level;

                // NAL-NL1 has some bad math in 8k Hz area, we are developing our own midpoint inter(extra)polating.

                pureToneGenMidPoints.TransferValuesIn(Audiology.Constants.DEFAULT_FREQUENCIES,
                    SpectralConverter.ConvertFrequencySet(pureToneCurve.Keys.ToArray(), pureToneCurve.Values.ToArray(),
                        Audiology.Constants.DEFAULT_FREQUENCIES, ExtensionMethod.LogLinear, ExtensionMethod.LogLinear));

                // The gains are resampled from the third-octave frequencies onto
                // DEFAULT_FREQUENCIES with log-linear extension at both ends.
                pureToneGenMidPoints.ConstantInput = level;

                // The input curve is set to zero and then has the level added, so every input
                // equals the level. For example, a level of 65 gives 65 at every default
                // frequency.
                double[] correctionNumbers = new double[Audiology.Constants.DEFAULT_FREQUENCIES.Length];
                for (int corrector = 0; corrector < correctionNumbers.Length; corrector++)
                {
                    correctionNumbers[corrector] = 0;
                }
                pureToneGenMidPoints.Inputs.TransferValuesIn(Audiology.Constants.DEFAULT_FREQUENCIES, correctionNumbers);

                pureToneGenMidPoints.Inputs.AddCurve(level);
                m_nalNonLinearRule.TargetData.SetTargetCurve(ind, pureToneGenMidPoints);
                ind++;
            }

            // With CanInterpolate false, GetInterpolateValue returns a value only when the
            // requested level rounds to one of the stored curves' input levels.
            m_nalNonLinearRule.TargetData.CanInterpolate = false;
            m_nalNonLinearRule.TargetData.IsInputLevelSpecific = true;
            m_nalNonLinearRule.TargetData.EnforceUpperLimits = false;
            m_nalNonLinearRule.TargetData.IsLinear = false;

        }

        /// <summary>
        /// Greener rules share the legacy builder; their NAL-R averaging happens through
        /// AdditionalGreenerCorrections.
        /// </summary>
        private void BuildE_Stat()
        {
            BuildLegacyNalNonLinearRule();
        }

        private void BuildNalNonLinearZenrovio()
        {
            BuildLegacyNalNonLinearRule();
        }

        /// <summary>
        /// Reshapes the lowest frequencies only when the gain at 250 Hz is at least the gain at 500
        /// Hz. The line through 500 and 1000 Hz is extrapolated to 250 Hz, rounded, lowered by 1
        /// and capped at the 500 Hz gain. 187 Hz is then taken from the new 250 to 500 Hz line, and
        /// 125 Hz from the 187 to 250 Hz line. The keys 125, 187, 250, 500 and 1000 must exist in
        /// the dictionary.
        /// </summary>
        private static void ApplyZenrovioCorrectionToNalsLowFrequencies(IDictionary<int, double> realEarInsertionGain)
        {
            if (realEarInsertionGain[250] >= realEarInsertionGain[500])
            {
                // Example: gains of 10 at 500 Hz and 20 at 1000 Hz give 0.02 × (−750) + 20 = 5,
                // which SmartRound turns into some value before 1 is subtracted. If that value
                // were 5, the result would be 4, which stays below the cap of 10.
                double firstResult = Corrections.SmartRound((realEarInsertionGain[1000] - realEarInsertionGain[500]) / (1000 - 500) * (250 - 1000) + realEarInsertionGain[1000]) - 1;
                if (firstResult > realEarInsertionGain[500])
                    firstResult = realEarInsertionGain[500];

                realEarInsertionGain[250] = firstResult;
                // Continuing the example with 4 at 250 Hz: (10 − 4) / 250 × (−313) + 10 = 2.488
                // before SmartRound, and 125 Hz follows from 250 and 187 Hz the same way.
                realEarInsertionGain[187] = Corrections.SmartRound((realEarInsertionGain[500] - realEarInsertionGain[250]) / (500 - 250) * (187 - 500) + realEarInsertionGain[500]);
                realEarInsertionGain[125] = Corrections.SmartRound((realEarInsertionGain[250] - realEarInsertionGain[187]) / (250 - 187) * (125 - 250) + realEarInsertionGain[250]);
            }
        }

        /// <summary>
        /// Averages the given insertion gain with a NAL-R insertion gain, frequency by frequency,
        /// and then applies the rule's air-bone gap handling with the Nal formula.
        /// </summary>
        private static void CalculateFittingRuleBasedOnNalRandNalnl1(Greener greenerRule, Curve realEarInsertionGain)
        {
            Curve nalRREIG = CalculateNALRREIG(greenerRule, greenerRule.TargetInputs);
            nalRREIG.InterpolateMissingUsingLog10();
            foreach (Int32 frequency in realEarInsertionGain)
            {
                // Example: 20 dB from the builder and 14 dB from NAL-R give 17 dB.
                realEarInsertionGain[frequency] = (realEarInsertionGain[frequency] + nalRREIG[frequency]) / 2;
            }
            greenerRule.ApplyAirBoneGap(realEarInsertionGain, FittingFormula.Nal);
        }

        /// <summary>
        /// The NAL-R curve is computed on the destination frequency set from the audiogram alone.
        /// </summary>
        private static Curve CalculateNALRREIG(Greener greenerRule, TargetInputs TargetInputs)
        {
            var nalrrcurve = new Curve(BOISE_DESTINY_FREQUENCIES);
            Nal2Rule.CalculateNALRREIG(TargetInputs.Audiogram, nalrrcurve);
            return nalrrcurve;
        }

        /// <summary>
        /// Takes the Real Ear Aided Response and transfers it in Real Ear Insertion Gain
        /// </summary>
        /// <param name="inputLevel">The input level.</param>
        /// <param name="rule">The fitting rule. </param>
        /// <returns>
        /// The real ear insertion gain for Real Ear Aided Response
        /// </returns>
        private Curve ApplyTargetTransferCorrections (int inputLevel, FittingRule rule)
        {
            // Steps: get the stored curve for the level, interpolated for nonlinear targets. Add
            // REUG and inputs to reach aided output. For real-ear couplers, remove RECD and MLE
            // (or the Tereo corrections). Limit the curve to the maximum-level curve. Undo the
            // output form in gain mode. Add reserve gain for custom coupler targets. Convert tones
            // to speech in output mode.
            Curve curve;

            if (rule.TargetData.IsLinear)
            {
                curve = rule.TargetData.GetTargetCurve(TargetData.InputLevelToTargetCurveIndex(inputLevel));
            }
            else
            {
                // Nonlinear targets are rebuilt at the requested level from the soft, average and
                // loud curves, on DEFAULT_FREQUENCIES.
                curve = BuildInterpolatedCompressionCurveBasedOnInputLevels(rule.TargetData, inputLevel);
            }

            curve.Inputs.SetAllTo(inputLevel);
            curve.ConstantInput = inputLevel;

            // The stored gain plus REUG plus input level gives aided output at each frequency,
            // which the later steps expect.
            curve = curve.AddCurve(rule.GetREUGCurve()).AddCurve(curve.Inputs);

                if (rule.TargetInputs.Coupler == Coupler.RealEar)
                {
                    if (rule.TargetInputs.UsingMeasuredRECDData && (null != rule.TargetInputs.MeasuredRECDCurve))
                    {
                        // The high-resolution curve is a new curve, so its inputs and constant
                        // input are set again.
                        curve = ConvertCurveToHighRes(curve, rule.TargetInputs);
                        curve.Inputs.SetAllTo(inputLevel);
                        curve.ConstantInput = inputLevel;

                    }

                    // Convert from RECD and MLE
                    if (rule is Dslio5Rule) // Convert back from tereo corrections if Dslio5 target
                    {
                        // DSL targets remove the Tereo corrections stored for this level by
                        // GenerateTarget(Dslio5Rule). The other rules remove RECD and MLE.
                        curve.SubtractCurve(rule.TargetData.Tereo[inputLevel]);
                        curve.InteroplateMissing();
                    }
                    else
                    {
                        curve = curve.SubtractCurve(rule.GetRECDCurve()).SubtractCurve(rule.GetMLECurve());
                    }
                }
            
            // The curve is limited using the target curve at MAX_LEVEL_INDEX.
            rule.ApplyLimitToTargetCurve(curve, rule.TargetData.GetTargetCurve(Audiology.Constants.MAX_LEVEL_INDEX));

            if (rule.TargetInputs.Mode == TargetMode.Gain)
            {
                // NAL algorithms are expecting this to be in Output mode, so if in Gain, remove 80dB gain curve.
                // Note: This was an error as Fit rules were being corrected for Gain instead of Output
                curve.SubtractCurve(curve.Inputs);
                // OTOplan used Insertion gain, and didn't subtract REUG.
                if(rule.TargetInputs.Coupler == Coupler.ReferenceEquivalentEar)
                {
                    // For the reference-equivalent-ear coupler, the REUG is also removed, so the
                    // result is insertion gain.
                    curve.SubtractCurve(rule.GetREUGCurve());
                }
            }
            
            // Custom coupler targets get the reserve gain added after mode handling.
            if (rule.TargetInputs.CouplerTargetType == CouplerTargetType.Custom)
            {
                curve = curve.AddCurve(rule.TargetInputs.ReserveGain);
            }

            // Sinusoid-to-speech conversion runs only for unmodulated tone input in output mode,
            // as the last step.
            if (rule.TargetInputs.InputStimulus == InputStimulus.Unmodulated_Tone
                && rule.TargetInputs.Mode == TargetMode.Output)
            {
                curve = CorrectSinusoidToSpeech(curve, rule);
            }

            return curve;
        }

        private Curve CorrectSinusoidToSpeech(Curve curve, FittingRule rule)
        {
            var targetData = rule.TargetData;
            var targetInputs = rule.TargetInputs;
            // Linear targets take the simpler linear conversion. Nonlinear targets also need the
            // three level curves and a max-target curve.
            if (targetData.IsLinear)
            {
                return Transformations.ConvertLinearTargetInSinusoidToSpeech(curve);
            }
            var inputLevels = new [] { targetInputs.SoftLevel, targetInputs.AverageLevel, targetInputs.LoudLevel  };
            var nalLier = rule.GetMLECurve();
            var reug = rule.GetREUGCurve();
            // The max target starts as a clone of the max-level curve with every value invalid. It
            // stays all invalid unless the audiogram clone is a Curve, in which case
            // CalculateSeewaldMaxTarget fills it from the interpolated audiogram.
            var nalMaxTarget = (Curve)rule.TargetData.GetTargetCurve(Audiology.Constants.MAX_LEVEL_INDEX).Clone();
            nalMaxTarget.SetAllTo(Constants.INVALID_FREQUENCY_DOUBLE);
            var audiogram = targetInputs.Audiogram.Clone() as Curve;
            if (audiogram != null)
            {
                Transformations.InterpolateMissing(audiogram);
                FittingRule.CalculateSeewaldMaxTarget(audiogram, nalMaxTarget);               
            }

            // The Seewald output does not subtract the RECD or the reug values.  So if we see that the
            // inputStimulus is speech (which happens to be the defualt for Seewald fits, then we need to
            // make these corrections.
            if (targetInputs.Coupler == Coupler.RealEar)
            {
                // For a real-ear coupler, the max target has the RECD removed before gaps are
                // filled.
                nalMaxTarget.SubtractCurve(rule.GetRECDCurve());
                Transformations.InterpolateMissing(nalMaxTarget);
            }

            // The RECD source is chosen in order: the measured-data flag first (passing flags
            // true, false), then a custom RECD curve (false, true), then the rule's RECD curve.
            // The measured branch is chosen on the flag alone.
            if (targetInputs.UsingMeasuredRECDData)
            {
                return _roxoTransformations.ConvertCompressionTargetInSinusoidToSpeech(curve, inputLevels, true, false,
                    targetData.TargetCurves, targetInputs.Mode, targetInputs.Coupler,
                    targetInputs.MeasuredRECDCurve, nalLier, reug, nalMaxTarget);
            }
            if (targetInputs.CustomRecdCurve != null)
            {
                return _roxoTransformations.ConvertCompressionTargetInSinusoidToSpeech(curve, inputLevels, false, true,
                    targetData.TargetCurves, targetInputs.Mode, targetInputs.Coupler,
                    targetInputs.CustomRecdCurve, nalLier, reug, nalMaxTarget);
            }
            return _roxoTransformations.ConvertCompressionTargetInSinusoidToSpeech(curve, inputLevels, false, false,
                targetData.TargetCurves, targetInputs.Mode, targetInputs.Coupler,
                rule.GetRECDCurve(), nalLier, reug, nalMaxTarget);
        }

        private Curve ConvertCurveToHighRes(Curve curve, TargetInputs targetInputs)
        {
            // The result's keys are the union of the measured RECD keys and the curve's own keys.
            // Curve keys that are not measured keys are then removed, so the result lives on the
            // measured RECD frequencies. Example: curve keys {250, 500, 1000} and measured keys
            // {250, 400, 500} give {250, 400, 500}, with 400 filled by the AbsoluteValue copy.
            var keys = this.BuildInInterpolatedKeysFromThirdOctave(targetInputs, curve.TransferKeysOut());
            var aidGain = new Curve(keys);
            aidGain.Copy(curve, InterpolationType.AbsoluteValue);
            foreach (var key in curve.TransferKeysOut())
            {
                if (!targetInputs.MeasuredRECDCurve.ContainsKey(key) && aidGain.ContainsKey(key))
                {
                    aidGain.Remove(key);
                }
            }
            curve = aidGain;
            return curve;
        }

        private int[] BuildInInterpolatedKeysFromThirdOctave(TargetInputs targetInputs, IEnumerable<int>  thirdOctaveKeys)
        {
            // Measured keys come first and third-octave keys are added only when absent, so
            // duplicates never appear. The list is then sorted ascending.
            List<int> keysUsed = new List<int>();
            foreach (int key in targetInputs.MeasuredRECDCurve.TransferKeysOut())
            {
                keysUsed.Add(key);
            }

            foreach (int key in thirdOctaveKeys)
            {
                if (!keysUsed.Contains(key))
                {
                    keysUsed.Add(key);
                }
            }
            keysUsed.Sort();
            return keysUsed.ToArray();
        }

        /// <summary>
        /// Gets the birth date in the format used by the NAL library
        /// </summary>
        /// <returns>Birthdate for the NAL library</returns>
        protected int GetNALBirthDate()
        {
            // Reads the birth date from m_nalNonLinearRule, so it is only usable after a NAL
            // GenerateTarget overload has set the rule.
            return Corrections.GetNALBirthDate(m_nalNonLinearRule.TargetInputs.BirthDate);
        }

        /// <summary>
        /// Convert the Real Ear Insertion Gain into the target determined through the fitting rule.
        /// </summary>
        /// <param name="targetInputs">The target inputs.</param>
        /// <param name="targetData">The target data.</param>
        /// <param name="rule">The fitting rule.</param>
        /// <returns>The curves use in the prediction screen to show the "fit"</returns>
        public Curve[] GetDisplayCurves(TargetInputs targetInputs, TargetData targetData, FittingRule rule)
        {
            // One display curve is made per input level. The array is sized by the stored target
            // curves, so InputLevels must not hold more levels than there are target curves.
            Curve[] displayCurves = new Curve[targetData.TargetCurves.Length];

            int curveIndex = 0;
            foreach (int level in targetInputs.InputLevels)
            {
                // Interpolation runs only after all corrections, so the corrections work on actual
                // points where possible.
                Curve curve = ApplyTargetTransferCorrections(level, rule);
                // Interpolate after these corrections are done, but we want to handle as many actual point as we can.
                curve.InterpolateMissingUsingLog10();

                // Display curves hold only the display frequencies. Those missing from the
                // corrected curve are left out and then filled by InterpolateMissing.
                int[] displayFrequencies = Transformations.GetTargetDisplayFrequencies();
                displayCurves[curveIndex] = new Curve(displayFrequencies);
                foreach (int frequency in displayFrequencies)
                {
                    if (curve.ContainsKey(frequency))
                    {
                        displayCurves[curveIndex][frequency] = curve[frequency];
                    }
                }

                Transformations.InterpolateMissing(displayCurves[curveIndex]);

                // cosmetically the target should(may) consider the gap,
                // but only use the result for doing display - do not adjust the target
                rule.ApplyAirBoneGap(displayCurves[curveIndex], rule.FittingFormula);

                // The bin correction runs after the air-bone gap step, on the display copy only.
                rule.ApplyBinCorrection(displayCurves[curveIndex]);

                curveIndex++;
            }

            return displayCurves;
        }

        /// <summary>
        /// Adjusts insertion gain by style, open-ear state and input level. Tables are chosen in
        /// order: the two BE_UP BTE styles (open, then closed), then RITE (closed, then open), then
        /// Micro_CIC closed, then the open shells, then Micro_Canal, and finally everything else.
        /// Most branches use level bands of 45–59, 60–79 and 80 or more; some use 45–60 or 45–80
        /// inclusive. Levels outside a branch's bands leave the curve unchanged, except in the
        /// final branch.
        /// </summary>
        public void AdditionalNalNonLinearZenrovioCorrections(Curve realEarInsertionGain, int level, TargetInputs targetInputs)
        {
            var styleShellCode = targetInputs.Style.StyleToShellCode();
            // A 5000 Hz point is added and interpolated first, because several tables below
            // correct 5000 Hz.
            if (!realEarInsertionGain.ContainsKey(5000))
            {
                realEarInsertionGain.Add(5000, Constants.INVALID_FREQUENCY_DOUBLE);
                realEarInsertionGain.InterpolateMissingUsingLog10();
            }

            // Example: a BE_UP_BTE open-ear fit at level 70 takes the 60–79 row, which lowers 5000
            // Hz by 7.5 and 6000 and 8000 Hz by 10.
            if ((targetInputs.Style == Definition.Style.BE_UP_Mini_BTE || targetInputs.Style == Definition.Style.BE_UP_BTE) && targetInputs.OpenEar)
            {
                if (level >= 45 && level < 60)
                {
                    Curve.ApplyCurveCorrections(realEarInsertionGain,
                        new[] { 0.0, 0, -2.5, -5, -4, -4, -2, 0, -5, -10, -10 }, new[] { 250, 500, 750, 1000, 1500, 2000, 3000, 4000, 5000, 6000, 8000 });
                }
                else if (level >= 60 && level < 80)
                {
                    Curve.ApplyCurveCorrections(realEarInsertionGain,
                        new[] { 0.0, 0, 0, 0, -1, -1, 0, 0, -7.5, -10, -10 }, new[] { 250, 500, 750, 1000, 1500, 2000, 3000, 4000, 5000, 6000, 8000 });
                }
                else if (level >= 80)
                {
                    Curve.ApplyCurveCorrections(realEarInsertionGain,
                        new[] { 0.0, 0, 2, 5, 3, 2, 1, 0, -9.5, -10, -10 }, new[] { 250, 500, 750, 1000, 1500, 2000, 3000, 4000, 5000, 6000, 8000 });
                }
            }
            else if ((targetInputs.Style == Definition.Style.BE_UP_Mini_BTE || targetInputs.Style == Definition.Style.BE_UP_BTE) && (targetInputs.OpenEar == false))
            {
                // Closed BE_UP styles use the same level bands as the open case; a level below 45
                // gets no correction.
                if (level >= 45 && level < 60)
                {
                    Curve.ApplyCurveCorrections(realEarInsertionGain,
                        new[] { -2.0, -1.2, -1, -1, -1, -1.3, -5.5, -9.2, -7.6, -9.2, -10.5 }, new[] { 250, 500, 750, 1000, 1500, 2000, 3000, 4000, 5000, 6000, 8000 });
                }
                else if (level >= 60 && level < 80)
                {
                    Curve.ApplyCurveCorrections(realEarInsertionGain,
                        new[] { -1.5, -1, 1, 1, 1, 0.7, -3.5, -7.2, -5.6, -7.2, -8.5 }, new[] { 250, 500, 750, 1000, 1500, 2000, 3000, 4000, 5000, 6000, 8000 });
                }
                else if (level >= 80)
                {
                    Curve.ApplyCurveCorrections(realEarInsertionGain,
                        new[] { 0.0, 0.8, 3.2, 3.4, 2.2, 2.7, -0.5, -3.2, -5.6, -7.2, -8.5 }, new[] { 250, 500, 750, 1000, 1500, 2000, 3000, 4000, 5000, 6000, 8000 });
                }
            }
            else if (targetInputs.Style == Definition.Style.RITE && targetInputs.OpenEar.Equals(false))
            {
                // Closed RITE tables are fractional, and every row lowers 5000 to 8000 Hz by 1 to
                // 2.
                if (level >= 45 && level < 60)
                {
                    Curve.ApplyCurveCorrections(realEarInsertionGain,
                        new[] { 1.76, 1.75, 1.41, 1.35, 2.05, 1.31, 1.56, 1.27, -1.0, -1.0, -1.0 }, new[] { 250, 500, 750, 1000, 1500, 2000, 3000, 4000, 5000, 6000, 8000 });
                }
                else if (level >= 60 && level < 80)
                {
                    Curve.ApplyCurveCorrections(realEarInsertionGain,
                        new[] { 2.03, 2.2, 2.33, 2.63, 3.05, 0.84, 1.17, 0.51, -1.0, -1.0, -1.0 }, new[] { 250, 500, 750, 1000, 1500, 2000, 3000, 4000, 5000, 6000, 8000 });
                }
                else if (level >= 80)
                {
                    Curve.ApplyCurveCorrections(realEarInsertionGain,
                        new[] { 2.34, 2.5, 3.18, 3.89, 4.23, 0.37, 0.61, -0.35, -2.0, -1.5, -1.0 }, new[] { 250, 500, 750, 1000, 1500, 2000, 3000, 4000, 5000, 6000, 8000 });
                }
            }
            else if (targetInputs.Style == Definition.Style.RITE && targetInputs.OpenEar)
            {
                // Open RITE rows change only 750 to 3000 Hz.
                if (level >= 45 && level < 60)
                {
                    Curve.ApplyCurveCorrections(realEarInsertionGain,
                        new[] { 0.0, 0, -1, -4, -4, -4, -4, 0, 0, 0, 0 }, new[] { 250, 500, 750, 1000, 1500, 2000, 3000, 4000, 5000, 6000, 8000 });
                }
                else if (level >= 60 && level < 80)
                {
                    Curve.ApplyCurveCorrections(realEarInsertionGain,
                        new[] { 0.0, 0, -0.5, -2.5, -2.5, -2.5, -2.5, 0, 0, 0, 0 }, new[] { 250, 500, 750, 1000, 1500, 2000, 3000, 4000, 5000, 6000, 8000 });
                }
                else if (level >= 80)
                {
                    Curve.ApplyCurveCorrections(realEarInsertionGain,
                        new[] { 0.0, 0, 1, 1, 1, 0.5, 0, 0, 0, 0, 0 }, new[] { 250, 500, 750, 1000, 1500, 2000, 3000, 4000, 5000, 6000, 8000 });
                }
            }
            else if (styleShellCode == ShellCode.Micro_CIC && !targetInputs.OpenEar)
            {
                // The Resound_SE38_Micro_CIC style gets its own eight-point tables, while other
                // closed Micro_CIC styles only lower 2000 to 4000 Hz at levels 45 to 80.
                if (targetInputs.Style == Definition.Style.Resound_SE38_Micro_CIC)
                {
                    if (level >= 45 && level < 60)
                    {
                        Curve.ApplyCurveCorrections(realEarInsertionGain,
                            new[] { 3.0, 3, 3, 2, 1, 1, 2, 2 }, new[] { 250, 500, 750, 1000, 1500, 2000, 3000, 4000 });
                    }
                    else if (level >= 60 && level < 80)
                    {
                        Curve.ApplyCurveCorrections(realEarInsertionGain,
                            new[] { 4.0, 4, 4, 4, 2, 1, 2, 2 }, new[] { 250, 500, 750, 1000, 1500, 2000, 3000, 4000 });
                    }
                    else if (level >= 80)
                    {
                        Curve.ApplyCurveCorrections(realEarInsertionGain,
                            new[] { 4.0, 4, 5, 5, 4, 2, 2, 2 }, new[] { 250, 500, 750, 1000, 1500, 2000, 3000, 4000 });
                    }
                }
                else
                {
                    if (level >= 45 && level <= 80)
                    {
                        Curve.ApplyCurveCorrections(realEarInsertionGain,
                            new[] { -2.0, -3, -4 }, new[] { 2000, 3000, 4000 });
                    }
                }
            }
            else if (styleShellCode == ShellCode.ITC_Open
                     || styleShellCode == ShellCode.ITE_Half_Open
                     || (styleShellCode == ShellCode.Micro_CIC && targetInputs.OpenEar))
            {
                // Open shells, and Micro_CIC when open, are corrected at 45 to 60 inclusive and at
                // 80 or more. Levels 61 to 79 are left unchanged.
                if (level >= 45 && level <= 60)
                {
                    Curve.ApplyCurveCorrections(realEarInsertionGain, new[] { -4.0, -4, -3 }, new[] { 2000, 3000, 4000 });
                }
                else if (level >= 80)
                {
                    Curve.ApplyCurveCorrections(realEarInsertionGain, new[] { -2.0, -2.5, -3 }, new[] { 2000, 3000, 4000 });
                }
            }
            else if (styleShellCode == ShellCode.Micro_Canal)
            {
                // Micro_Canal lowers 3000 and 4000 Hz by 3 at levels 45 to 80 inclusive.
                if (level >= 45 && level <= 80)
                {
                    Curve.ApplyCurveCorrections(realEarInsertionGain, new[] { -3.0, -3 }, new[] { 3000, 4000 });
                }
            }
            else
            {
                // Every other style is always corrected. Levels 45 to 80 get the 1000–4000 Hz
                // table; for example, level 80 lowers 4000 Hz by 6. Any other level lowers only
                // 3000 and 4000 Hz by 3.
                if (level >= 45 && level <= 80)
                {
                    Curve.ApplyCurveCorrections(realEarInsertionGain, new[] { -3.0, -4, -5, -6, -6 }, new[] { 1000, 1500, 2000, 3000, 4000 });
                }
                else
                {
                    Curve.ApplyCurveCorrections(realEarInsertionGain, new[] { -3.0, -3 }, new[] { 3000, 4000 });
                }
            }

        }

        /// <summary>
        /// Leaving this body empty means GenerateTarget(LinearFittingRule) stores the interpolated
        /// linear target unchanged.
        /// </summary>
        public void AdditionalLinearFormulaCorrections(Curve realEarInsertionGain, LinearFittingRule linearFittingRule)
        {
            // NOOP for legacy rule - linear rule no longer used.  This code is left in at the method point
            // to keep things working.
        }

        #region Rule Generation
        /// <summary>
        /// Rule types this visitor does not generate throw NotImplementedException instead of
        /// producing a target.
        /// </summary>
        public void GenerateTarget(PhonakNonLinearRule phonak)
        {
            throw new NotImplementedException("RoxoTargetVisitor does not support the PhonakNonLinearRule FittingRule");
        }

        public void GenerateTarget(IntellifitRule notUsed)
        {
            throw new NotImplementedException("RoxoTargetVisitor does not support the IntellifitRule FittingRule");
        }

        public void GenerateTarget(MaxAIRule notUsed)
        {
            throw new NotImplementedException("RoxoTargetVisitor does not support the MaxAIRule FittingRule");
        }

        public void GenerateTarget(MusicZenrovioRule musicRule)
        {
            throw new NotImplementedException("RoxoTargetVisitor does not support the MusicZenrovio FittingRule");
        }

        public void GenerateTarget(PelvitixRule notUsed)
        {
            throw new NotImplementedException("RoxoTargetVisitor does not support the Pelvitix FittingRule");
        }

        /// <summary>
        /// NALNonLinear2Rule always takes the newer builder. The native stimulus and mode are set
        /// first, because BuildNalNonLinear and later display code read them.
        /// </summary>
        public void GenerateTarget(NALNonLinear2Rule nalNonLinear2)
        {         
            m_nalNonLinearRule = nalNonLinear2;
            m_nalNonLinearRule.TargetData.EnforceUpperLimits = false;
            m_nalNonLinearRule.TargetInputs.NativeInputStimulus = InputStimulus.Speech;
            m_nalNonLinearRule.TargetInputs.NativeTargetMode = TargetMode.Gain;
            // A new legacy API instance is created per call, so no RECD or REUG settings carry
            // over from an earlier generation.
            m_nalAPI = new NALNL1();
            BuildNalNonLinear();
        }

        public void GenerateTarget(NALNonLinearRule nalNonLinear)
        {
            // Same setup as the NAL2 overload; only the choice of builder differs by rule type.
            m_nalNonLinearRule = nalNonLinear;
            m_nalNonLinearRule.TargetData.EnforceUpperLimits = false;
            m_nalNonLinearRule.TargetInputs.NativeInputStimulus = InputStimulus.Speech;
            m_nalNonLinearRule.TargetInputs.NativeTargetMode = TargetMode.Gain;
            m_nalAPI = new NALNL1();
            // Greener is checked before NalNonLinearZenrovioRule, so a type that is both takes the
            // E_Stat path. Both of these use the legacy builder.
            if (m_nalNonLinearRule is Greener)
            {
                BuildE_Stat();
            }
            else if (m_nalNonLinearRule is NalNonLinearZenrovioRule)
            {
                BuildNalNonLinearZenrovio();
            }
            else
            {
                // NAL rules that are neither Greener nor NalNonLinearZenrovioRule use the newer
                // static-library builder.
                BuildNalNonLinear();
            }
        }
       
        public void GenerateTarget(LinearFittingRule rule)
        {
            // Both inputs and data are checked before anything is read or written.
            if (rule.TargetInputs == null)
            {
                throw new AudiologyException("Target inputs should not be null");
            }
            if (rule.TargetData == null)
            {
                throw new AudiologyException("Target data should not be null");
            }

            // A clone of the audiogram is interpolated, so the rule's audiogram keeps its gaps.
            Curve interpolatedAudiogram = rule.TargetInputs.Audiogram.Clone() as Curve;
            Transformations.InterpolateMissing(interpolatedAudiogram);

            Curve linearTarget = new Curve(Audiology.Constants.DEFAULT_FREQUENCIES);
            rule.CalculateLinearTarget(interpolatedAudiogram, linearTarget);

            // The linear target is tagged with a fixed input of 50 at every default frequency.
            linearTarget.ConstantInput = 50;

            foreach (int frequency in Audiology.Constants.DEFAULT_FREQUENCIES)
            {
                linearTarget.Inputs[frequency] = 50;
            }

            Curve interpolateLinearTarget = Transformations.InterpolateLinearTarget(linearTarget);
            AdditionalLinearFormulaCorrections(interpolateLinearTarget, rule);

            // Add to table position
            rule.TargetData.SetTargetCurve(Audiology.Constants.SOFT_LEVEL_INDEX, interpolateLinearTarget.CloneCurve());
            // The same interpolated curve is stored, via separate CloneCurve results, at the soft,
            // average and loud indexes. With CanInterpolate false and IsLinear true, readers take
            // the curve at the level's index.
            rule.TargetData.SetTargetCurve(Audiology.Constants.AVERAGE_LEVEL_INDEX, interpolateLinearTarget.CloneCurve());
            rule.TargetData.SetTargetCurve(Audiology.Constants.LOUD_LEVEL_INDEX, interpolateLinearTarget.CloneCurve());
            rule.TargetData.CanInterpolate = false;
            rule.TargetData.IsLinear = true;
        }

        public void GenerateTarget(Dslio5Rule dsl5Rule)
        {
            // DSL generation. After input checks, it produces one curve per input level: levels
            // below 50 are derived from the 70 dB target with compression math, levels from 50 to
            // 80 come directly from DSL, and levels above 80 are derived from the previous curve.
            // Each curve is converted from aided response to insertion gain and style-corrected,
            // and the Tereo corrections are stored per level for later display use.
            if (dsl5Rule.TargetInputs == null)
            {
                throw new AudiologyException("Target inputs should not be null");
            }
            if (dsl5Rule.TargetData == null)
            {
                throw new AudiologyException("Target data should not be null");
            }

            dsl5Rule.TargetInputs.NativeInputStimulus = InputStimulus.Speech;
            dsl5Rule.TargetInputs.NativeTargetMode = TargetMode.Gain;

            DSLIOWrapper.DslioMain dsl5 = dsl5Rule.TargetInputs.DSLv5Wrapper;
            // The Tereo dictionary is replaced on each call, so each level's corrections belong to
            // this generation. Repeating a level in InputLevels would make Add throw.
            dsl5Rule.TargetData.Tereo = new Dictionary<int, Curve>();
            dsl5Rule.SetDSLInputData(dsl5, Transformations);
            int curveIndex = 0;
            // With fewer than two valid audiogram points, no target curves are written, but UCLs,
            // thresholds and flags are still set after the loop.
            if (dsl5Rule.TargetInputs.Audiogram.CountOfValid >= 2)
            {
                Curve dslOutputCurves = null;


                foreach (int level in dsl5Rule.TargetInputs.InputLevels)
                {
                    if (level < 50)
                    {
                        // The output curve comes from the 70 dB target. The Tereo entry is read
                        // after the following 50 dB calculation.
                        dslOutputCurves = Curve.ConvertFromSortedList(dsl5.CalculateTarget(70));
                        Curve.ConvertFromSortedList(dsl5.CalculateTarget(50));
                        dsl5Rule.TargetData.Tereo.Add(level, Curve.ConvertFromSortedList(dsl5.GetTereoCorrectionsCurve()));
                        dslOutputCurves.ConstantInput = 70;
                        dslOutputCurves.Inputs.SetAllTo(70);
                        Curve sortedCompressions = Curve.ConvertFromSortedList(dsl5.GetRawCompressionThresholds());

                        foreach (int key in sortedCompressions)
                        {
                            if (!dslOutputCurves.ContainsKey(key))
                            {
                                dslOutputCurves.Add(key, Constants.INVALID_FREQUENCY_DOUBLE);
                            }
                        }

                        // One value per entry of CT_ET_COMPRESION_FREQA, selected by ct_et_index,
                        // used as the threshold in the soft-level formula below.
                        double[] unrounded_ct_et_dtb = { 49.13, 49.49, 48.41, 36.5, 31.51, 28.83, 26.93, 26.54 };

                        // The new curve spans the keys from the first to the last of the extended
                        // output curve. Only compression keys get values, and the rest are filled
                        // by interpolation.
                        Curve newDslOutputCurves = new Curve(dslOutputCurves.GetKeysInFrequencyRange(dslOutputCurves.GetKey(0), dslOutputCurves.GetKey(dslOutputCurves.Count - 1)));
                        int ct_et_index = 0;
                        foreach (int compressionKey in sortedCompressions)
                        {
                            // value = output at 70 − (70 − max(threshold, level)) / ratio −
                            // (threshold − min(level, threshold)). Example: output 100, threshold
                            // 49.13, ratio 2 and level 45 give 100 − 10.435 − 4.13 = 85.435.
                            newDslOutputCurves[compressionKey] = dslOutputCurves[compressionKey] -
                                (70 - Math.Max(unrounded_ct_et_dtb[ct_et_index], level)) /
                                    sortedCompressions[compressionKey] - (unrounded_ct_et_dtb[ct_et_index] - Math.Min(level, unrounded_ct_et_dtb[ct_et_index]));

                            // Example: a compression key of 200 uses the first threshold and then
                            // moves the index on, because the first band limit is 200.
                            if (CT_ET_COMPRESION_FREQA[ct_et_index] <= compressionKey)
                            {
                                ct_et_index++;
                            }
                        }
                        newDslOutputCurves.InteroplateMissing();

                        newDslOutputCurves.Inputs.SetAllTo(level);
                        Curve newDedRECDCurves = this.Transformations.Convert_Real_Ear_Aided_Response_To_Real_Ear_Insertion_Gain(newDslOutputCurves, newDslOutputCurves.Inputs, dsl5Rule.GetREUGCurve());
                        dsl5Rule.ApplyStyleCorrections(newDedRECDCurves, dsl5Rule.TargetInputs.Style);
                        dsl5Rule.TargetData.SetTargetCurve(curveIndex, newDedRECDCurves);
                        curveIndex++;
                    }
                    else if (level <= 80)
                    {
                        dslOutputCurves = Curve.ConvertFromSortedList(dsl5.CalculateTarget(level));
                        dsl5Rule.TargetData.Tereo.Add(level, Curve.ConvertFromSortedList(dsl5.GetTereoCorrectionsCurve()));
                        dslOutputCurves.ConstantInput = level;
                        dslOutputCurves.Inputs.SetAllTo(level);
                        Curve newDedRECDCurves = null;
                        // The desired target type is set to aided response before conversion to
                        // insertion gain.
                        dsl5Rule.TargetInputs.DesiredTargetType = TargetType.RealEarAidedReponse;
                        newDedRECDCurves = this.Transformations.Convert_Real_Ear_Aided_Response_To_Real_Ear_Insertion_Gain(dslOutputCurves.Clone() as Curve, dslOutputCurves.Inputs, dsl5Rule.GetREUGCurve());

                        newDedRECDCurves.Inputs.SetAllTo(level);
                        newDedRECDCurves.ConstantInput = level;
                        newDedRECDCurves.InteroplateMissing();
                        dsl5Rule.ApplyStyleCorrections(newDedRECDCurves, dsl5Rule.TargetInputs.Style);
                        dsl5Rule.TargetData.SetTargetCurve(curveIndex, newDedRECDCurves);
                        curveIndex++;
                    }
                    else
                    {
                        // The loud level reuses dslOutputCurves from the previous iteration, so a
                        // level from 50 to 80 (or below 50) must come before it in InputLevels.
                        Curve.ConvertFromSortedList(dsl5.CalculateTarget(80));
                        dsl5Rule.TargetData.Tereo.Add(level, Curve.ConvertFromSortedList(dsl5.GetTereoCorrectionsCurve()));
                        Curve sortedCompressions = null;
                        sortedCompressions = Curve.ConvertFromSortedList(dsl5.GetRawCompressionThresholds());

                        foreach (int key in sortedCompressions)
                        {
                            if (!dslOutputCurves.ContainsKey(key))
                            {
                                dslOutputCurves.Add(key, Constants.INVALID_FREQUENCY_DOUBLE);
                            }
                        }

                        Curve newDslOutputCurves = new Curve(dslOutputCurves.GetKeysInFrequencyRange(dslOutputCurves.GetKey(0), dslOutputCurves.GetKey(dslOutputCurves.Count - 1)));
                        foreach (int compressionKey in sortedCompressions)
                        {
                            // value = previous output − (1 − 1/ratio) × (loud − average). Example:
                            // ratio 2, loud 80 and average 65 subtract 0.5 × 15 = 7.5.
                            newDslOutputCurves[compressionKey] = dslOutputCurves[compressionKey] - (1 - (1.0 / sortedCompressions[compressionKey])) * (dsl5Rule.TargetInputs.LoudLevel - dsl5Rule.TargetInputs.AverageLevel);
                        }
                        newDslOutputCurves.InteroplateMissing();

                        newDslOutputCurves.Inputs.SetAllTo(level);
                        Curve newDedRECDCurves = null;
                        newDedRECDCurves = this.Transformations.Convert_Real_Ear_Aided_Response_To_Real_Ear_Insertion_Gain(newDslOutputCurves, dslOutputCurves.Inputs, dsl5Rule.GetREUGCurve());

                        newDedRECDCurves.Inputs.SetAllTo(level);
                        newDedRECDCurves.ConstantInput = level;
                        newDedRECDCurves.InteroplateMissing();
                        dsl5Rule.ApplyStyleCorrections(newDedRECDCurves, dsl5Rule.TargetInputs.Style);
                        dsl5Rule.TargetData.SetTargetCurve(curveIndex, newDedRECDCurves);
                        curveIndex++;
                    }
                }
            }
            // UCLs and thresholds come from the same DSL wrapper after all levels are calculated,
            // for the rule's coupler.
            dsl5Rule.SetUCLsAndThresholdsFromDSL(dsl5, dsl5Rule.TargetInputs.Coupler);
            dsl5Rule.TargetData.CanInterpolate = true;
            dsl5Rule.TargetData.EnforceUpperLimits = false;
            dsl5Rule.TargetData.IsInputLevelSpecific = true;
            dsl5Rule.TargetData.IsLinear = false;
        }

        public void AdditionalGreenerCorrections(Greener greenerRule, Curve realEarInsertionGain, int level)
        {
            // Greener corrections average the supplied insertion gain with NAL-R and apply the
            // air-bone gap in place.
            CalculateFittingRuleBasedOnNalRandNalnl1(greenerRule, realEarInsertionGain);
        }

        #endregion
        #endregion methods

        #region properties
        public bool EnforceUpperLimitsForNAL_R
        {
            get
            {
                // Always true for this visitor, whatever rule is being fitted.
                return true;
            }
        }
        #endregion properties

        public Curve AdjustMaxTargetCurve(Curve maxTargetCurve)
        {
            // Builds a new curve holding only the display frequencies, with values taken from the
            // given max target.
            int[] frequencies = Transformations.GetTargetDisplayFrequencies();

            var c = new Curve(frequencies);
            foreach (var freq in frequencies)
            {
                c[freq] = maxTargetCurve[freq];
            }

            return c;
        }


        /// <summary>
        /// Builds an interpolated compression curve based on input levels.
        /// </summary>
        /// <param name="targetData"></param>
        /// <param name="inputLevel"></param>
        /// <returns></returns>
        private static Curve BuildInterpolatedCompressionCurveBasedOnInputLevels(TargetData targetData, int inputLevel)
        {
            // Builds the curve frequency by frequency on DEFAULT_FREQUENCIES, using
            // GetInterpolateValue for each one.
            Curve output = new Curve(Audiology.Constants.DEFAULT_FREQUENCIES);
            foreach (int frequency in Audiology.Constants.DEFAULT_FREQUENCIES)
            {
                output[frequency] = GetInterpolateValue(targetData, inputLevel, frequency);
            }

            return output;
        }

        private static double GetInterpolateValue(TargetData targetData, int inputLevel, int frequency)
        {
            // A negative frequency yields an invalid value without reading the curves.
            if (frequency < 0)
            {
                return Constants.INVALID_FREQUENCY_DOUBLE;
            }
            var targetCurves = targetData.TargetCurves;
            double output;
            // Without interpolation, the value comes from the first of soft, average and loud
            // whose input rounds (by SmartRound) to the requested level; otherwise it is invalid.
            // For example, a request for 65 with inputs 50, 65 and 80 returns the average curve's
            // value.
            if (!targetData.CanInterpolate)
            {
                if (Corrections.SmartRound(targetCurves[Audiology.Constants.SOFT_LEVEL_INDEX].Inputs[frequency]) == inputLevel)
                {
                    //Closed ear soft input level
                    output = targetCurves[Audiology.Constants.SOFT_LEVEL_INDEX][frequency];
                }
                else if (Corrections.SmartRound(targetCurves[Audiology.Constants.AVERAGE_LEVEL_INDEX].Inputs[frequency]) == inputLevel)
                {
                    output = targetCurves[Audiology.Constants.AVERAGE_LEVEL_INDEX][frequency];
                }
                else
                {
                    output = Corrections.SmartRound(targetCurves[Audiology.Constants.LOUD_LEVEL_INDEX].Inputs[frequency]) == inputLevel ? targetCurves[Audiology.Constants.LOUD_LEVEL_INDEX][frequency] : Constants.INVALID_FREQUENCY_DOUBLE;
                }
            }
            else if (targetCurves[Audiology.Constants.LOUD_LEVEL_INDEX].ContainsKey(frequency))
            {
                // Interpolation requires the loud curve to have this frequency. A loud value that
                // is present but invalid forces the soft-to-average line even above the average
                // input.
                bool isLoudAValidNumber = targetCurves[Audiology.Constants.LOUD_LEVEL_INDEX][frequency] != Constants.INVALID_FREQUENCY_DOUBLE;

                if (targetCurves[Audiology.Constants.AVERAGE_LEVEL_INDEX].Inputs.ContainsKey(frequency))
                {
                    // Above the average input, the average-to-loud line is used. At or below it,
                    // the soft-to-average line is used, which also extrapolates for levels under
                    // the soft input.
                    if (inputLevel > targetCurves[Audiology.Constants.AVERAGE_LEVEL_INDEX].Inputs[frequency] && isLoudAValidNumber)
                    {
                        output = InterpolateOrExtrapolatePoint(targetCurves[Audiology.Constants.AVERAGE_LEVEL_INDEX].Inputs[frequency],
                            targetCurves[Audiology.Constants.AVERAGE_LEVEL_INDEX][frequency],
                            targetCurves[Audiology.Constants.LOUD_LEVEL_INDEX].Inputs[frequency],
                            targetCurves[Audiology.Constants.LOUD_LEVEL_INDEX][frequency], inputLevel);
                    }
                    else
                    {
                        output = InterpolateOrExtrapolatePoint(targetCurves[Audiology.Constants.SOFT_LEVEL_INDEX].Inputs[frequency],
                            targetCurves[Audiology.Constants.SOFT_LEVEL_INDEX][frequency],
                            targetCurves[Audiology.Constants.AVERAGE_LEVEL_INDEX].Inputs[frequency],
                            targetCurves[Audiology.Constants.AVERAGE_LEVEL_INDEX][frequency], inputLevel);
                    }
                }
                else
                {
                    // If the average curve's inputs lack this frequency, the value is invalid.
                    output = Constants.INVALID_FREQUENCY_DOUBLE;
                }
            }
            else
            {
                output = Constants.INVALID_FREQUENCY_DOUBLE;
            }

            return output;
        }

        private static double InterpolateOrExtrapolatePoint(double input1, double output1, double input2, double output2, int desiredInput)
        {
            double output = Constants.INVALID_FREQUENCY_DOUBLE;
            // Any invalid point, or two equal inputs (which would divide by zero), leaves the
            // result invalid.
            if (input1 != Constants.INVALID_FREQUENCY_DOUBLE && output1 != Constants.INVALID_FREQUENCY_DOUBLE && input2 != Constants.INVALID_FREQUENCY_DOUBLE && output2 != Constants.INVALID_FREQUENCY_DOUBLE && input1 != input2)
            {
                double deltaInput = input2 - input1;
                double targetedDeltaInput = desiredInput - input1;

                double deltaOutput = output2 - output1;

                // Straight-line interpolation or extrapolation. Example: (50, 20) and (65, 15) at
                // 80 give 20 + (−5) × 30 / 15 = 10.
                output = output1 + deltaOutput * targetedDeltaInput / deltaInput;
            }

            return output;
        }
    }
}
