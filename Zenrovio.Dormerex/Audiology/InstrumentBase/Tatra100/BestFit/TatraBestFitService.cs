using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Zenrovio.Framework;
using Zenrovio.Framework.Logging;
using Zenrovio.Dormerex.Audiology.BestFit;
using Zenrovio.Dormerex.Audiology.Data;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Feature.Diagnostics;
using Zenrovio.Dormerex.Audiology.FeatureNotification;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.Instrument.Services;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments.Memory;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.NonAcoustic;
using Zenrovio.Dormerex.Audiology.TargetGeneration;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.BestFit
{
    /// <summary>
    /// A base class for the Tatra/Interceptor/HAL bestfit services because there is so much
    /// duplicated logic between these services. The difference are minor and will be handled
    /// by the inheritors of this class
    /// </summary>
    public abstract partial class TatraBestFitService : BestFitBase
    {
        /// <summary>
        /// Per-channel frequency lists built by GetModelFrequenciesForChannel, keyed by channel
        /// index. The constructor creates the dictionary empty, and entries are added but never
        /// removed, so a list computed for one memory is handed back for every later memory that
        /// asks for the same channel index on this service instance.
        /// </summary>
        protected readonly Dictionary<int, int[]> m_frequenciesForChannel;
        //there is an issue with L enforcing and non enforcing stuff. we
        //now resync and enforce where necessary and we need to have a way to turn off
        //our target fine tuning synchronizations.
        private const int MAX_OCL_COUNT = 16;
        /// <summary>
        /// Written into SuppressPositionChangeAttemptedEvent by the SaveAndTurnOff methods. Because
        /// it is the constant true, those methods always suppress the event; the Compare methods
        /// set the flag back to false directly rather than through this field.
        /// </summary>
        private const bool m_suppressAdjustmentChanges = true;


        #region Constants

        /// <summary>
        /// Soft, average and loud input levels for target matching.
        /// GetInputLevelsToUseForTargetMatch returns them by default, BestFitMemory always builds
        /// the RMS model calculation on them plus the headroom level, and Swapfit puts the source
        /// model on them before reading its gains.
        /// </summary>
        protected const int DEFAULT_SOFT_INPUT_LEVEL = 50;
        protected const int DEFAULT_AVERAGE_INPUT_LEVEL = 65;
        protected const int DEFAULT_LOUD_INPUT_LEVEL = 80;
        /// <summary>
        /// Starting position that SetupInstrumentForTargetMatching gives every band and every GLoud
        /// and GAverage channel adjustment, so each match starts from the same point;
        /// InitializeChannels keeps retrying GLoud until it lands on this value or stops moving.
        /// </summary>
        private const int INITIAL_BAND_CHANNEL_POSITION = 12;

        /// <summary>
        /// Chooses which adjustments AdjustCurvesToOptimal searches and which level errors
        /// TatraFineTune averages. MaxOutOnly scores the max-output curve alone; GainsOnly scores
        /// soft, average and loud. MaxOutAndGains leaves every score flag false in TatraFineTune
        /// and makes AdjustCurvesToOptimal throw before anything moves.
        /// </summary>
        protected enum AdjustmentsToUse
        {
            MaxOutOnly,
            GainsOnly,
            MaxOutAndGains
        }
        #endregion

        #region Private Member Variables

        /// <summary>
        /// One logger for every instance; BestFitMemory and TatraFineTune write their begin and end
        /// markers and the final RMS summary through it.
        /// </summary>
        private static readonly ILog m_log = BasicLogManager.GetLogger(typeof(TatraBestFitService));

        /// <summary>
        /// Reset to 0 at the start of each BestFitMemory and written as the AdjustmentsMade column
        /// of the summary log line.
        /// </summary>
        private int m_adjustmentsMade;

        /// <summary>
        /// Inclusive frequency window for CalculateRMSError. SetFrequencyRangeForRMSMatching fills
        /// both values; before it runs both are 0, so no frequency above 0 Hz passes the range
        /// check and the per-level errors stay at -1.
        /// </summary>
        protected int m_lowFreqForRMS;
        protected int m_highFreqForRMS;
        /// <summary>
        /// Replaced by InitializeTargetMatchFrequencyRange with the model center frequency of the
        /// fitted memory's last channel; 8000 holds until that runs.
        /// </summary>
        protected int _maxHighFrequencyForTargetMatch = 8000;

        /// <summary>
        /// Positions held from before TurnDirectionalityOff and from the expansion save in
        /// BestFitMemory, so ExecuteTargetFitRules can put them back. Null means nothing is saved
        /// for that adjustment; each restore and ClearAdjustmentPreviousPositionCache set them back
        /// to null.
        /// </summary>
        private int? m_directionalityPreviousPosition;
        private int? m_directionalityPlusPreviousPosition;
        private int? m_directionalityRollOffPreviousPosition;
        private int? m_expansionPreviousPosition;
        /// <summary>
        /// Set in BestFitMemory to whether the model both prefers a measured RECD and has measured
        /// RECD data available.
        /// </summary>
        private bool m_usingMeasuredRECD;

        /// <summary>
        /// Consumer type handed to every ModelCalculation and to the acoustic gain and output reads
        /// in Swapfit; it is protected so a subclass can choose another one.
        /// </summary>
        protected ModelConsumerType m_targetMatchingConsumerType = ModelConsumerType.BestFit;

        /// <summary>
        /// Lock object for the static parameter-set cache below. Being static, it serializes
        /// LoadBestFitParameters cache checks across all service instances and threads.
        /// </summary>
        private static readonly object m_bestFitParameterSetCache_Lock = new object();
        /// <summary>
        /// Parameter strings per configuration key, built in LoadBestFitParameters. The cache lives
        /// as long as the process, so a second fit with the same memory index and configuration
        /// skips the data-factory query.
        /// </summary>
        private static readonly Dictionary<string, string[]> m_bestFitParameterSetCache = new Dictionary<string, string[]>();

        /// <summary>
        /// Model calculation that every RMS step runs. BestFitMemory and Swapfit assign it;
        /// CacheModelResult, GetModelCurve, UpdateCachedModel and TatraCoarseTune dereference it,
        /// so it must be set before any of them is called.
        /// </summary>
        private ModelCalculation m_modelCalculationForRMS;

        /// <summary>
        /// Model results keyed by input level. CacheModelResult replaces it, UpdateCachedModel
        /// updates its curves in place, and TatraFineTune sets it to null when it ends.
        /// </summary>
        private Dictionary<int, CurveCalculation> m_cachedModelResults;
        /// <summary>
        /// Debug text that DebugCachedModel and DebugAdjustments append to only while it is
        /// non-null; SaveDebugString writes it out and sets it back to null.
        /// </summary>
        private StringBuilder m_debugString;
        #endregion

        /// <summary>
        /// OCL parameter values saved before max outputs are forced to maximum, one per DSP
        /// channel. The initial 16 entries are replaced by an array of DSPChannelCount entries in
        /// SetMaxOutputsToFullOnGain and SetupInstrumentForTargetMatching, and
        /// RestoreMaxOutputAdjustments writes back whatever array is current at that moment.
        /// </summary>
        protected double[] m_maxOutputOCLValues = new double[16];

        protected TatraBestFitService()
        {
            m_frequenciesForChannel = new Dictionary<int, int[]>();
        }

        private void InitializeTargetMatchFrequencyRange(IMemory memory)
        {
            // Last() throws InvalidOperationException when the memory has no channels. The RMS
            // window used for scoring is set separately, by SetFrequencyRangeForRMSMatching.
            _maxHighFrequencyForTargetMatch = memory.Channels.Last().ModelCenterFrequency;
        }

        /// <summary>
        /// Calculates the RMS error between the frequency-specific 
        /// responses and the input target curve.  This is 
        /// used in fine tuning the gain and max output settings.
        /// </summary>
        /// <param name="frequencies">The frequencies.</param>
        /// <param name="responseCurve">The response curve.</param>
        /// <param name="targetCurve">The target curve.</param>
        /// <param name="lowFreqForRMS"></param>
        /// <param name="highFreqForRMS"></param>
        /// <param name="fullSpectrumRMS">The full spectrum RMS.</param>
        public static void CalculateRMSError(IEnumerable<int> frequencies,
                                             Curve responseCurve,
                                             Curve targetCurve,
                                             int lowFreqForRMS,
                                             int highFreqForRMS,
                                             out double fullSpectrumRMS)
        {

            // -1 flags that no frequency fell in the range with both curves having a value. That
            // value is still fed into the averages without a check.
            fullSpectrumRMS = -1;
            // count holds how many frequencies passed all four checks; squaredError sums their
            // squared differences in dB squared.
            int count = 0;
            double squaredError = 0d;

            // Frequencies are taken as given, so a frequency listed twice is counted twice and
            // weighs double in the mean.
            foreach (int frequency in frequencies)
            {
                // Both range ends are inclusive. A frequency missing from either curve is skipped
                // rather than treated as zero error, so gaps shrink the sample instead of pulling
                // the RMS down.
                if (frequency >= lowFreqForRMS &&
                    frequency <= highFreqForRMS &&
                    targetCurve.ContainsKey(frequency) &&
                    responseCurve.ContainsKey(frequency))
                {
                    // Example: target 30, response 27 at one frequency and 33 at another gives
                    // errors 9 and 9, so the RMS is sqrt(18/2) = 3.
                    squaredError += (Math.Pow(targetCurve[frequency] - responseCurve[frequency], 2));
                    ++count;
                }
            }


            if (count > 0)
            {
                fullSpectrumRMS = Math.Sqrt(squaredError / count);
            }
        }

        /// <summary>
        /// After TatraFineTune ends the cache is null, so this call throws a NullReferenceException
        /// until CacheModelResult runs again; an input level missing from the cache throws
        /// KeyNotFoundException.
        /// </summary>
        protected Curve GetModelCurve(int index)
        {
            // Looked up by input level, not by index. Index 0..3 maps to soft, average, loud and
            // headroom, in the order the levels were given to the ModelCalculation.
            // m_cachedModelResults must have been filled by CacheModelResult first.
            return m_cachedModelResults[ModelCalculationForRMS.InputLevels[index]].GetResult();
        }

        /// <summary>
        /// Plain wrapper over m_modelCalculationForRMS. Assigning a new calculation does not touch
        /// m_cachedModelResults, so curves cached from the previous calculation remain in place
        /// until CacheModelResult runs again.
        /// </summary>
        protected ModelCalculation ModelCalculationForRMS
        {
            get
            {
                return m_modelCalculationForRMS;
            }
            set
            {
                m_modelCalculationForRMS = value;
            }
        }

        /// <summary>
        /// Runs a full model calculation on the input frequencies, with the display frequencies as
        /// output grid, and replaces the whole cache. TatraFineTune calls it once before its
        /// sweeps, and BestFitMemory calls it again before scoring the final fit for the log.
        /// </summary>
        protected void CacheModelResult(int[] frequencies, int[] outputFrequencies)
        {
            ModelCalculationForRMS.Frequencies = frequencies;
            ModelCalculationForRMS.OutputFrequencies = outputFrequencies;
            // Calculate returns one CurveCalculation per input level; GetModelCurve and
            // UpdateCachedModel look them up by that level.
            m_cachedModelResults = ModelCalculationForRMS.Calculate();
        }

        /// <summary>
        /// Conditional("DEBUG") removes calls to this method from builds compiled without the DEBUG
        /// symbol, and even in a debug build it does nothing unless m_debugString is non-null.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        private void DebugCachedModel()
        {
            if (m_debugString != null)
            {
                m_debugString.AppendLine("ModelCalculation");
                // Curves 0 to 3 follow the order of ModelCalculationForRMS.InputLevels; index 3 is
                // the headroom level, labelled Max in the debug text.
                m_debugString.AppendFormat("\tSoft={0}{1}", GetCurveString(GetModelCurve(0)), Environment.NewLine);
                m_debugString.AppendFormat("\tAverage={0}{1}", GetCurveString(GetModelCurve(1)), Environment.NewLine);
                m_debugString.AppendFormat("\tLoud={0}{1}", GetCurveString(GetModelCurve(2)), Environment.NewLine);
                m_debugString.AppendFormat("\tMax={0}{1}", GetCurveString(GetModelCurve(3)), Environment.NewLine);
            }
        }

        /// <summary>
        /// Writes one line per channel with the GSoft, band, GLoud and MaxOutput positions joined
        /// by slashes. The band is looked up by the channel index, so it relies on one band per
        /// channel index.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        private void DebugAdjustments(IMemory memory)
        {
            if (m_debugString != null)
            {
                // The final format argument is an empty string, so each line ends without its own
                // newline; the lines are joined with newlines in the append below.
                var adjStrings = memory.Channels.Select(c => string.Format(CultureInfo.InvariantCulture,
                                                                           "\tCh{0} Adjustments = {1}{2}",
                                                                           c.ChannelIndex,
                                                                           string.Join("/", new IAdjustment[]
			                       {
				                       c.Adjustments["GSoft"],
				                       memory.Bands[c.ChannelIndex].Adjustment,
				                       c.Adjustments["GLoud"],
				                       c.Adjustments["MaxOutput"]
			                       }.Select(adj => adj.Position.ToString(CultureInfo.InvariantCulture)).ToArray()),
                                                                           string.Empty));

                // Layout: "Adjustments:", a newline, one line per channel separated by newlines,
                // and a trailing newline.
                m_debugString.AppendFormat("Adjustments:{0}{1}{0}", Environment.NewLine, string.Join(Environment.NewLine, adjStrings.ToArray()));
            }
        }

        /// <summary>
        /// Called from TatraFineTune's finally, so collected debug text is written even when fine
        /// tuning throws. Nulling the buffer afterwards makes later calls do nothing until a new
        /// buffer is created.
        /// </summary>
        private void SaveDebugString()
        {
            if (m_debugString != null)
            {
                // Writes bestfit.log on the current user's desktop, replacing any existing file of
                // that name.
                System.IO.File.WriteAllText(System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "bestfit.log"), m_debugString.ToString());
                m_debugString = null;
            }
        }

        private string GetCurveString(Curve curve)
        {
            // The ###.# format keeps at most one decimal, e.g. 12.34 becomes 12.3; invariant
            // culture keeps the decimal separator a period so commas only separate values.
            return string.Join(",", curve.Values.Select(d => d.ToString("###.#", CultureInfo.InvariantCulture)).ToArray());
        }

        /// <summary>
        /// Scores one channel: it refreshes the cached model for that channel's frequencies, then
        /// returns each level's RMS over the same frequencies. AdjustCurvesToOptimal calls it after
        /// every step so the error reflects the position just set.
        /// </summary>
        private void GetRMS(int[] frequencies, out double softRMS, out double avgRMS, out double loudRMS, out double maxRMS, Curve[] targetCurves)
        {
            // Only the frequencies of one channel are recalculated, and the cached curves are
            // overwritten in place, so later full-range RMS calls see the partial update.
            UpdateCachedModel(frequencies);

            // Cached curves 0 to 3 are paired with the soft, average, loud and max target indices,
            // and all four errors are computed whether or not the caller scores them.
            CalculateRMSError(frequencies, GetModelCurve(0),
                              targetCurves[Constants.SOFT_LEVEL_INDEX], m_lowFreqForRMS,
                              m_highFreqForRMS, out softRMS);

            CalculateRMSError(frequencies, GetModelCurve(1),
                              targetCurves[Constants.AVERAGE_LEVEL_INDEX], m_lowFreqForRMS,
                              m_highFreqForRMS, out avgRMS);

            CalculateRMSError(frequencies, GetModelCurve(2),
                              targetCurves[Constants.LOUD_LEVEL_INDEX], m_lowFreqForRMS,
                              m_highFreqForRMS, out loudRMS);

            CalculateRMSError(frequencies, GetModelCurve(3),
                              targetCurves[Constants.MAX_LEVEL_INDEX], m_lowFreqForRMS,
                              m_highFreqForRMS, out maxRMS);
        }

        protected void UpdateCachedModel(int[] frequencies)
        {
            // Only Frequencies is replaced here; OutputFrequencies keeps the value
            // CacheModelResult set, so the partial update uses the same output grid as the full
            // cache.
            ModelCalculationForRMS.Frequencies = frequencies;
            foreach (KeyValuePair<int, CurveCalculation> result in ModelCalculationForRMS.Calculate())
            {
                // Copies into the existing curves rather than replacing them, so curves returned
                // earlier by GetModelCurve stay live. Throws if a level key was not cached.
                m_cachedModelResults[result.Key].CopyValuesFrom(result.Value.GetResult());
            }
        }

        /// <summary>
        /// Scores a whole frequency list against the cached curves without recalculating the model,
        /// unlike the out-parameter overload. Example: soft 2, average 4, loud 6 and max 8 with the
        /// GainsOnly flags gives (2+4+6)/3 = 4.
        /// </summary>
        protected double GetRMS(int[] frequencies, bool includeSoftRMS, bool includeAvgRMS, bool includeLoudRMS, bool includeMaxRMS, Curve[] targetCurves)
        {
            double rmsSoft = 0, rmsAvg = 0, rmsLoud = 0, rmsMaxOut = 0;
            CalculateRMSError(frequencies, GetModelCurve(0),
                              targetCurves[Constants.SOFT_LEVEL_INDEX], m_lowFreqForRMS,
                              m_highFreqForRMS, out rmsSoft);

            CalculateRMSError(frequencies, GetModelCurve(1),
                              targetCurves[Constants.AVERAGE_LEVEL_INDEX], m_lowFreqForRMS,
                              m_highFreqForRMS, out rmsAvg);

            CalculateRMSError(frequencies, GetModelCurve(2),
                              targetCurves[Constants.LOUD_LEVEL_INDEX], m_lowFreqForRMS,
                              m_highFreqForRMS, out rmsLoud);

            CalculateRMSError(frequencies, GetModelCurve(3),
                              targetCurves[Constants.MAX_LEVEL_INDEX], m_lowFreqForRMS,
                              m_highFreqForRMS, out rmsMaxOut);

            return CalculateRMS(includeSoftRMS, includeAvgRMS, includeLoudRMS, includeMaxRMS, rmsSoft, rmsAvg, rmsLoud, rmsMaxOut);
        }

        /// <summary>
        /// The result is cached per channel index for the life of the service. maxHighFrequency and
        /// later memories do not change an entry once it exists.
        /// </summary>
        protected virtual int[] GetModelFrequenciesForChannel(IMemory memory, int channelIndex, int maxHighFrequency = 8000)
        {
            if (!m_frequenciesForChannel.ContainsKey(channelIndex))
            {
                // Example: a channel from 1250 Hz to 2480 Hz with the default cap gives low 1300
                // and high 2400, so the list is 1300, 1400 up to 2400, twelve entries in 100 Hz
                // steps.
                var curveFrequencies = new List<int>();

                int low = memory.Channels[channelIndex].LowFrequency;
                // AdjustCurvesToOptimal passes no cap, so the default 8000 applies to the lists it
                // uses.
                int high = Math.Min(memory.Channels[channelIndex].HighFrequency, maxHighFrequency);
                // Upper bounds above 7700 Hz snap to 8000 Hz. Others round down to a whole 100 Hz,
                // e.g. 5480 becomes 5400.
                if (high > 7700)
                {
                    high = 8000;
                }
                else
                {
                    high = (high / 100) * 100;
                }

                // The lower bound moves to the next 100 Hz step above the channel edge, e.g. 1250
                // becomes 1300, and 1200 also becomes 1300.
                low = (low / 100) * 100 + 100;


                // Channels 0 and 1 override the computed start. Example for channel 1: an edge of
                // 150 Hz computes 200, which is below 300 and becomes 200 again; an edge of 250 Hz
                // computes 300, which is kept.
                if (channelIndex == 0)
                {
                    low = 100; //first channel of all memories 100 - 8k curve
                    // Channel 0 always spans from 100 Hz and at least up to 300 Hz.
                    high = high < 300 ? 300 : high;
                }
                else if (channelIndex == 1)
                {
                    // Channel 1 starts no lower than 300 Hz; a computed start below 300 Hz is
                    // replaced by 200 Hz.
                    low = low < 300 ? 200 : low;
                }
                // The start is added unconditionally, so every list holds at least one frequency
                // even when high lies below low.
                curveFrequencies.Add(low);

                // If high is below low + 100 the list holds only the low frequency.
                for (int i = low + 100; i <= high; i += 100)
                {
                    curveFrequencies.Add(i);
                }

                // The stored array is the one every later call returns, so a caller that changed
                // its contents would change the cached list for that channel.
                m_frequenciesForChannel.Add(channelIndex, curveFrequencies.ToArray());
            }
            return m_frequenciesForChannel[channelIndex];
        }



        /// <summary>
        /// Subclass hook that performs the actual match for one memory. BestFitMemory calls it with
        /// the target, the instrument's reserve gain as userGain and the music-MECO flag as
        /// use2CCGainTargetToMatch; Swapfit calls it with no target, userGain 0, no audiogram and
        /// isSwapFit true, after setting ModelCalculationForRMS.
        /// </summary>
        protected abstract void MatchResponseToTarget(bool isLinearTarget,
                                         Target target,
                                         BestFitPreferences bestFitPref,
                                         IAudiologyInstrument instrument,
                                         int memory,
                                         Curve[] targetCurves,
                                         double userGain,
                                         AudiogramCurve otherSideACAudiogramCurve,
                                         bool use2CCGainTargetToMatch,
                                         bool isSwapFit = false);

        /// <summary>
        /// Coarse pass that moves every band by half its mean response-minus-target error at the
        /// average input level. It builds its own single-level calculation from
        /// ModelCalculationForRMS's calculation type, so ModelCalculationForRMS must already be
        /// set, and it does not touch the cached results used by fine tuning.
        /// </summary>
        protected void TatraCoarseTune(IAudiologyInstrument instrument, Curve[] targetCurves, int memoryIndex, bool isLinear, Target target, bool isSwapFit)
        {
            var mem = instrument.GetMemory(memoryIndex);

            Curve responseCurve = new ModelCalculation(instrument.Model,
                                         ModelCalculationForRMS.CalculationType,
                                         m_targetMatchingConsumerType,
                                         mem.MemoryIndex,
                                         new[] { instrument.Model.AverageInputLevel })
            {
                AllowCurveCaching = true
            }.CalculateSingleResult().GetResult().SubtractCurve(targetCurves[Constants.AVERAGE_LEVEL_INDEX]);
            responseCurve.InteroplateMissing();

            // Adjacent-channel limits are held off while all bands move, then enforced once
            // afterwards. Enforcing band by band would let an early band clamp later ones.
            using (mem.ParentInstrument.GetAdjacentChannelConstraintEnforcer().BeginEnforcementSuppressionScope())
            {
                // Bands are processed in collection order, and each is judged against the one
                // response curve computed before any band moved, so later bands do not see the
                // effect of earlier moves.
                foreach (var band in mem.Bands)
                {
                    // Frequencies under 200 Hz are left out of the band average.
                    var result = responseCurve.GetValuesInFrequencyRange(Math.Max(band.LowFrequency, 200), 
                        band.HighFrequency);
                    double total = 0;

                    foreach (double t in result)
                    {
                        total += t;
                    }

                    // Band steps are taken as 2 dB, so the mean error is halved. Example: a mean
                    // of -7 dB gives -3.5, which rounds away from zero to -4 steps. An empty range
                    // divides 0 by 0 and Convert.ToInt32 throws on NaN.
                    int averageDistance = Convert.ToInt32(Math.Round(total / result.Length / 2, 0, MidpointRounding.AwayFromZero));

                    // The error is added to the position as it is: a band whose response is above
                    // target moves to a higher position, the same direction
                    // ConvertGainLimitsToChannelBandPosition uses for a limit below the user gain.
                    PerformAdjustment(band.Adjustment, band.Adjustment.Position + averageDistance);
                }
            }

            // Runs after the suppression scope is disposed, so the adjacent-channel limits are
            // applied once to the final set of band positions.
            mem.ApplyAdjacentChannelConstraint();
        }

        /// <summary>
        /// Raises band positions to per-DSP-channel minimums taken from gain limit curves chosen by
        /// firmware and fitting state. The low-frequency hook runs first, and none of the early
        /// returns below undo what it did. Band positions are only ever raised here, never lowered.
        /// </summary>
        protected void ApplyGainLimitsPerBand(IAudiologyInstrument instrument, int memoryIndex, BestFitPreferences bestFitPreferences, Curve audiogram, AudiogramCurve otherSideACAudiogramCurve)
        {
            ApplyLowFrequencyGainLimits(instrument, memoryIndex);

            var memory = instrument.GetMemory(memoryIndex);
            // One slot per DSP channel, all zero until a limit source fills it; a zero slot is
            // read below as no limit.
            var bandPosition = new int[((HIAMemory)memory).DSPChannelCount];

            // Gadsden and later firmware take noise or translation limits and may raise them with
            // CROS limits. Earlier firmware takes distortion or translation limits.
            if (instrument.Definition.AudiologyInstrumentConfig.Firmware.IsGreaterThanOrEqualTo(Firmware.Gadsden))
            {
                // Returns before any limit is read, so non-acoustic and music MECO memories keep
                // their band positions apart from the low-frequency hook.
                if (memory.MemoryEnvironment.IsNonAcousticEnvironment() || memory.MemoryEnvironment.IsMusicMECOEnvironment())
                {
                    //there is no rule for this but let's not apply any non acoustic or music meco memory.
                    return;
                }
                // Gadsden and later: translation predicted on selects the translation noise
                // limits; otherwise the noise position limits are used.
                if (WillFrequencyTranslationBeTurnedOn(instrument, memoryIndex, bestFitPreferences, audiogram, otherSideACAudiogramCurve))
                {
                    var translationGainLimits = new CurveData().GetFrequencyTranslationOn_NoiseGainLimits(instrument.Definition.AudiologyInstrumentConfig, instrument.Model.AcousticPlumbingItem);
                    // A curve whose maximum is 0 means the device has no translation limits;
                    // bandPosition stays at zeros.
                    if (translationGainLimits.Max() != 0)
                    {
                        bandPosition = ConvertGainAcousticValueLimitsToChannelBandPosition(instrument, memoryIndex, translationGainLimits);
                    }
                }
                else
                {
                    var noiseGainLimit = new CurveData().GetNoiseGainPositionLimit(instrument.Definition.AudiologyInstrumentConfig, instrument.Model.AcousticPlumbingItem);
                    // Any non-zero entry is enough to convert the curve; an all-zero curve leaves
                    // bandPosition at zeros.
                    if (noiseGainLimit.Any(x => x != 0))
                    {
                        bandPosition = ConvertGainAcousticValueLimitsToChannelBandPosition(instrument, memoryIndex, noiseGainLimit);
                    }
                }

                //new for Med Burmuda platform. Currently only Med Lindore is released and uses the code above.
                if (ShouldCrosGainLimitsBeApplied(instrument, audiogram))
                {
                    // CROS limits go through the digital-gain conversion, which includes reserve
                    // gain, unlike the acoustic conversion used for the two curves above.
                    var crosGainLimits = new CurveData().GetCrosGainLimits(instrument.Definition.AudiologyInstrumentConfig, instrument.Model.AcousticPlumbingItem);
                    var crosBandPositions = ConvertGainLimitsToChannelBandPosition(instrument, memoryIndex, crosGainLimits);
                    for (var i = 0; i < crosBandPositions.Length; i++)
                    {
                        //crosGainLimits are degrees so if distortionCorrectionLimits were applied then we
                        //need to use the larger of the two values.
                        bandPosition[i] = Math.Max(crosBandPositions[i], bandPosition[i]);
                    }
                }
            }
            else
            {
                if (WillFrequencyTranslationBeTurnedOn(instrument, memoryIndex, bestFitPreferences, audiogram, otherSideACAudiogramCurve))
                {
                    var translationGainLimits = new CurveData().GetFrequencyTranslationOn_GainDistortionLimits(instrument.Definition.AudiologyInstrumentConfig, instrument.Model.AcousticPlumbingItem);

                    // A translation curve whose maximum is exactly 0 ends the method here, so the
                    // distortion limits below are not used in its place.
                    if (translationGainLimits.Max() == 0)
                    {
                        return;
                    }

                    bandPosition = ConvertGainAcousticValueLimitsToChannelBandPosition(instrument, memoryIndex, translationGainLimits);
                }
                else
                {
                    var distortionGainLimits = new CurveData().GetDistortionGainPositionLimit(instrument.Definition.AudiologyInstrumentConfig, instrument.Model.AcousticPlumbingItem);
                    // Distortion limits are in digital gain and are converted with reserve gain
                    // included.
                    bandPosition = ConvertGainLimitsToChannelBandPosition(instrument, memoryIndex, distortionGainLimits);
                }
            }

            // All-zero positions mean no limit applies. Limits can only raise band positions, so
            // nothing would change.
            if (bandPosition.Max() == 0)
            {
                return; // nothing to do here.  Skip the adjustments.
            }

            // Each memory channel takes the largest position among its DSP channels and applies it
            // to its band.
            foreach (var channel in memory.Channels)
            {
                int channelIndex = channel.ChannelIndex;
                var hiaChannel = (HIAChannel)channel;

                //find the largest limit from the channels frequencies.
                //then use this limit for the entire channel.
                int bandLimit = 0;
                // A channel can span several DSP channels. The largest limit among them is applied
                // to the whole band.
                foreach (var hiaChannelFrequency in hiaChannel.DSPChannels)
                {
                    // bandPosition is indexed by DSP ChannelIndex, so this relies on the
                    // conversion routines listing DSP channels in that index order.
                    bandLimit = Math.Max(bandLimit, bandPosition[hiaChannelFrequency.ChannelIndex]);
                }

                // Example: a channel whose DSP channels hold limits 2 and 5 gets 5; a band at 3
                // moves to 5, a band at 7 stays at 7.
                var bandAdj = memory.Bands[channelIndex];
                // Only ever raises a band position, never lowers one.
                PerformAdjustment(
                    bandAdj.Adjustment,
                    Math.Max(bandAdj.Adjustment.Position, bandLimit));
            }
        }

        /// <summary>
        /// Decides whether CROS gain limits join the band limits: a CROS/BiCROS device on either
        /// side, an open vent, and thresholds from 0 to 2000 Hz no worse than 20 dB HL.
        /// </summary>
        private bool ShouldCrosGainLimitsBeApplied(IAudiologyInstrument instrument, Curve audiogram)
        {
            //either instrument has to be crosBic
            if (instrument.CrosBiCrosDeviceType != CrosBiCrosDeviceType.CrosBiC)
            {
                // Reached when this instrument is not the CROS/BiCROS device; a missing other side
                // counts as no CROS device.
                var otherSideInstrument = instrument.GetOtherSideInstrument();
                if ((otherSideInstrument == null) ||
                    (otherSideInstrument.CrosBiCrosDeviceType != CrosBiCrosDeviceType.CrosBiC))
                {
                    return false;
                }
            }
            //and vent is not occluded
            if (instrument.Model.VentIsOccluded())
            {
                return false;
            }

            //and if audioGram is <= 20Db except 125 250 750.
            var audio = audiogram.CloneCurve();
            
            // These frequencies are left out of the 20 dB HL check.
            audio.Remove(125);
            audio.Remove(250);
            audio.Remove(750);

            // Only thresholds from 0 to 2000 Hz are checked. An empty range passes, because All is
            // true when there are no elements.
            return audio.GetValuesInFrequencyRange(0, 2000).All(hl => hl <= 20);
        }

        protected virtual void ApplyLowFrequencyGainLimits(IAudiologyInstrument instrument, int memoryIndex)
        {
        }

        /// <summary>
        /// Predicts whether translation will be on for this memory. Both branches need an open vent
        /// acoustic option and translation support. A target fit reads the current enabled
        /// adjustment; a full fit applies the borderline-candidate rule alone, so a normal
        /// candidate that is not borderline reports false here.
        /// </summary>
        private static bool WillFrequencyTranslationBeTurnedOn(IAudiologyInstrument instrument, int memoryIndex, BestFitPreferences bestFitPreferences, Curve audiogram, AudiogramCurve otherSideACAudiogramCurve)
        {
            if (instrument.Model.AcousticOptionWithVent != null && instrument.Model.AcousticOptionWithVent.IsOpen && instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.FrequencyTranslation))
            {
                IAdjustment frequencyTranslationAdjustment = instrument.GetMemory(memoryIndex).Adjustments[MemoryAdjustment.FrequencyTranslationEnabled];
                if (bestFitPreferences.TargetFit)
                {
                    if (frequencyTranslationAdjustment.Position == 1)
                    {
                        return true;
                    }
                }
                else
                {
                    var otherSideInstrument = instrument.GetOtherSideInstrument();
                    var insideFittingFormula = ((IFittingMdaV1)instrument.FittingMDA).FittingFormula;
                    // Without another side, the instrument's own formula is passed as the outside
                    // formula.
                    var outsideFittingFormula = otherSideInstrument != null ? ((IFittingMdaV1)otherSideInstrument.FittingMDA).FittingFormula : insideFittingFormula;

                    if (FrequencyTranslation.IsBorderlineBestFitCandidate(audiogram, bestFitPreferences.PediatricGroup, otherSideACAudiogramCurve, insideFittingFormula, outsideFittingFormula))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Converts acoustic max-output gain limits into band positions, one entry per DSP channel
        /// in channel-then-DSP order. Each limit goes through the acoustic parameter translator for
        /// MaximumOutputATC and is compared with the channel's maximum digital gain less the VC
        /// gain at its top enabled position.
        /// </summary>
        private static int[] ConvertGainAcousticValueLimitsToChannelBandPosition(IAudiologyInstrument ai, int memoryIndex, double[] acousticGainLimits)
        {
            var energy = ((HIAInstrument)ai).EngineeringInstrument.AcousticParameterTranslator;
            var memory = ai.GetMemory(memoryIndex);
            var volumeAdj = ai.VolumeControlManager.GainAdjustment;

            // Stays 0 when there is no VC gain adjustment, so the user gain is then the channel's
            // full digital gain.
            double currentVCGain = 0;
            if (volumeAdj != null)
            {
                // The gain at the highest enabled volume position is taken off the channel's max
                // gain to get the user gain.
                currentVCGain = volumeAdj.Taper[volumeAdj.MaxEnabledPosition];
            }

            var newPositions = new List<int>();
            // Firmware memory block for the memory index; the translator needs it to convert the
            // limit.
            var memblock = InstrumentBase.Hia.Adjustments.CommonAdjustmentFunctions.GetFirmwareMemory(memoryIndex);
            foreach (var channel in memory.Channels)
            {
                var currentUserGain = ((HIAChannel)channel).MaxDigitalGain - currentVCGain;

                foreach (HIAChannelFrequency hiaChannelFrequency in ((HIAChannel)channel).DSPChannels)
                {
                    var limit = acousticGainLimits[hiaChannelFrequency.ChannelIndex];

                    int bestFitAdjustmentPosition = 0;
                    // -32767 means no limit for that DSP channel and gives position 0.
                    if (limit != Constants.INVALID_FREQUENCY_DOUBLE)
                    {
                        var ch = hiaChannelFrequency.ChannelIndex;
                        var limitMaxGain = energy.ConvertAcousticToDigital(memblock, ParamIdentifierAcoustic.MaximumOutputATC, limit, ch);

                        // A converted limit of exactly 0 is treated as no limit and keeps position
                        // 0.
                        if (limitMaxGain != 0)
                        {
                            // The gap between the limit and the user gain is halved (2 dB steps)
                            // and negated. Example: a limit of 20 and a user gain of 30 give
                            // (20-30)*-1/2 = 5.
                            bestFitAdjustmentPosition = (int)Math.Round((limitMaxGain - currentUserGain) * -1 / 2, MidpointRounding.AwayFromZero);
                        }
                    }

                    // Every DSP channel adds an entry, including unlimited ones, so the array
                    // length equals the number of DSP channels listed across the memory's
                    // channels.
                    newPositions.Add(bestFitAdjustmentPosition);
                }
            }
            return newPositions.ToArray();
        }

        /// <summary>
        /// Lowers each channel's max output where the modeled maximum output exceeds the wearer's
        /// UCL, moving the MaxOutput position by half the mean excess of that channel.
        /// </summary>
        protected void TatraFineTuneMaxOutput(IAudiologyInstrument instrument, Curve uclCurve, int memory, bool isSwapFit)
        {
            var oldCoupler = instrument.Model.Coupler;
            // A swap fit measures max output on the 2CC coupler. The old coupler is put back at
            // the end, but not if an exception is thrown.
            if (isSwapFit)
            {
                instrument.Model.SetCouplerWithOutEvents(Coupler.Audioscan2CC);
            }

            // The MOCL frequencies set the grid; the UCL curve is spectrally converted onto those
            // keys so the subtraction lines up point for point.
            Curve mocl = instrument.Model.GetMaxOutputOCLCurve(memory);
            Curve purenaldata = Curve.SpectralConvert(uclCurve.CloneCurve(), mocl.Keys.ToArray());
            // Positive values mark frequencies where modeled output is above UCL.
            Curve predata = mocl.CloneCurve().SubtractCurve(purenaldata);
            var memObj = instrument.GetMemory(memory);
            foreach (var channel in memObj.Channels)
            {
                //get the range
                double[] result = predata.GetValuesInFrequencyRange(channel.LowFrequency, channel.HighFrequency);
                double total = 0;
                int dataCount = 0;
                foreach (double t in result)
                {
                    // Only frequencies where MOCL is above UCL count. A channel with none gives 0
                    // and is not moved.
                    if (t > 0)
                    {
                        total += t;
                        dataCount++;
                    }
                }

                // Example: excesses 3, 5 and -2 keep 3 and 5, mean 4, halved to 2. An excess mean
                // of 1 halves to 0.5, which Ceiling makes 1, while a swap fit's Math.Round,
                // rounding half to even, makes 0.
                double median = (dataCount > 0 ? (total / dataCount) : 0) / 2;
                // Ceiling in a normal fit, so any excess moves at least one step. A swap fit
                // rounds to nearest.
                median = isSwapFit ? Math.Round(median) : Math.Ceiling(median);
                int averageDistance = Convert.ToInt32(median);

                var MaxOutputAdj = channel.Adjustments[ChannelAdjustment.MaxOutput];
                //middle is max OCL Level
                int position = MaxOutputAdj.Position + averageDistance;
                if (instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.MaxHardSaturation))
                {
                    // With hard saturation the position stays at least one above
                    // MaxEnabledPosition.
                    position = Math.Max(MaxOutputAdj.MaxEnabledPosition + 1, position);
                }
                PerformAdjustment(MaxOutputAdj, position);
            }
            if (isSwapFit)
            {
                instrument.Model.SetCouplerWithOutEvents(oldCoupler);
            }
        }

        /// <summary>
        /// Repeatedly sweeps the channels with AdjustCurvesToOptimal, scoring each step against
        /// cached model curves, until a full sweep no longer improves the rounded error. The cache
        /// is built at the start and cleared in the finally, so GetModelCurve cannot be used after
        /// this returns.
        /// </summary>
        protected void TatraFineTune(IAudiologyInstrument ai, Curve[] targetCurves, int memoryIndex, AdjustmentsToUse adjustmentsToUse, bool linearTargets, bool isSwapfit)
        {
            // MaxOutAndGains matches neither branch and leaves every flag false;
            // AdjustCurvesToOptimal then throws when it is called.
            bool useSoftRMS = false; bool useAvgRMS = false; bool useLoudRMS = false; bool useMaxRMS = false;
            if (adjustmentsToUse == AdjustmentsToUse.MaxOutOnly)
            {
                useSoftRMS = useAvgRMS = useLoudRMS = false;
                useMaxRMS = true;
            }
            else if (adjustmentsToUse == AdjustmentsToUse.GainsOnly)
            {
                useSoftRMS = useAvgRMS = useLoudRMS = true;
                useMaxRMS = false;
            }
            try
            {
                // Input-resolution keys drive the model calculation and the scoring;
                // display-resolution keys are the calculation's output grid.
                var inputFrequencies = ai.Model.GetInputResolutionCurve().Keys.ToArray();
                var outputFrequencies = ai.Model.GetDisplayResolutionCurve().Keys.ToArray();

                var memory = ai.GetMemory(memoryIndex);

                m_log.Info("TatraFineTune - Begin");

                CacheModelResult(inputFrequencies, outputFrequencies);

                // First score over the full input grid, from the freshly cached curves.
                double prevRMSError = GetRMS(inputFrequencies, useSoftRMS, useAvgRMS, useLoudRMS, useMaxRMS, targetCurves);
                double minRMSError = prevRMSError + 1;

                // Repeats sweeps until a full pass improves the rounded RMS error by less than 0.5
                // dB. minRMSError starts one above the first error so the loop always runs at
                // least once. A pass that leaves the error unchanged or worse ends the loop.
                while (Math.Round(minRMSError - prevRMSError, 0, MidpointRounding.AwayFromZero) > 0)
                {
                    // Example: a start error of 5.2 gives a minimum of 6.2, difference 1, so one
                    // sweep runs. If it ends at 4.5, 5.2-4.5 = 0.7 rounds to 1 and another sweep
                    // runs; if that ends at 4.3, 0.2 rounds to 0 and the loop stops.
                    minRMSError = prevRMSError;
                    // A count of 16 is MAX_OCL_COUNT; then channel 15 is not searched and is set
                    // from channel 14 instead.
                    var channelCount = (memory.Channels.Count);
                    // With 16 channels the last one is skipped here because it is slaved to
                    // channel 14 further down. Channels are walked from the highest index down to
                    // 0.
                    for (int channelIndex = (channelCount == MAX_OCL_COUNT) ? channelCount - 2 : channelCount - 1; channelIndex > -1; channelIndex--)
                    {
                        var channel = memory.Channels[channelIndex];

                        AdjustCurvesToOptimal(channel,
                                              memory,
                                              targetCurves,
                                              adjustmentsToUse,
                                              linearTargets,
                                              useSoftRMS,
                                              useAvgRMS,
                                              useLoudRMS,
                                              useMaxRMS);
                    }



                    // Channels 1 and 0 get a second search pass after the downward sweep, except
                    // in a swap fit.
                    if (!isSwapfit)
                    {
                        // The extra pass over channels 1 and 0 happens after all higher channels
                        // have moved in this sweep.
                        var channel = memory.Channels[1];
                        AdjustCurvesToOptimal(channel,
                                              memory,
                                              targetCurves,
                                              adjustmentsToUse,
                                              linearTargets,
                                              useSoftRMS,
                                              useAvgRMS,
                                              useLoudRMS,
                                              useMaxRMS);

                        channel = memory.Channels[0];
                        AdjustCurvesToOptimal(channel,
                                              memory,
                                              targetCurves,
                                              adjustmentsToUse,
                                              linearTargets,
                                              useSoftRMS,
                                              useAvgRMS,
                                              useLoudRMS,
                                              useMaxRMS);


                        // Copies channel 14's gains onto channel 15 and moves channel 15's max
                        // output by the same offset from its OCL position. The copy is floored at
                        // MaxEnabledPosition.
                        if (memory.Channels.Count == MAX_OCL_COUNT)
                        {
                            //the last channel is tied to channel 14
                            var rightChannel = memory.Channels[14];
                            // With 16 channels, index 15 follows index 14 here; the variable names
                            // do not describe sides of the head.
                            var leftChannel = memory.Channels[15];
                            // The copy sits inside the non-swap branch, so a swap fit leaves
                            // channel 15 at its own positions.
                            leftChannel.Adjustments[ChannelAdjustment.GLoud].Position = rightChannel.Adjustments[ChannelAdjustment.GLoud].Position;
                            leftChannel.Adjustments[ChannelAdjustment.GSoft].Position = rightChannel.Adjustments[ChannelAdjustment.GSoft].Position;
                            leftChannel.Adjustments[ChannelAdjustment.GLoud].Position = rightChannel.Adjustments[ChannelAdjustment.GLoud].Position;
                            leftChannel.Adjustments[ChannelAdjustment.GSoft].Position = rightChannel.Adjustments[ChannelAdjustment.GSoft].Position;

                            var rightMax = (IMaxOutputAdjustment)rightChannel.Adjustments[ChannelAdjustment.MaxOutput];
                            var leftMax = (IMaxOutputAdjustment)leftChannel.Adjustments[ChannelAdjustment.MaxOutput];

                            //this is an offset to get the gain and mocl position to move together.
                            //it is up to the background enforcer to actually do the work to force this
                            int oclMoved = rightMax.Position - rightMax.MaxOCLPosition;
                            // Example: channel 14 at position 9 with MaxOCLPosition 6 has moved 3;
                            // channel 15 at 4 then targets 7, but is never set below its
                            // MaxEnabledPosition.
                            int lTarget = leftMax.Position + oclMoved;
                            leftMax.Position = Math.Max(leftMax.MaxEnabledPosition, lTarget);
                        }
                    }

                    // Rescored from the cache without a full recalculation; the cache holds the
                    // per-channel updates made during the sweep.
                    prevRMSError = GetRMS(inputFrequencies, useSoftRMS, useAvgRMS, useLoudRMS, useMaxRMS, targetCurves);
                }
            }
            finally
            {
                m_log.Info("TatraFineTune - End");
                // Clears the cache so GetModelCurve cannot hand out stale curves after the fine
                // tune.
                m_cachedModelResults = null;
                SaveDebugString();
            }
        }

        /// <summary>
        /// Hill-climbs one channel's adjustments one at a time, each step scored on that channel's
        /// frequency list. GainsOnly with linear targets moves the channel's band; non-linear
        /// targets alternate GLoud and GSoft; MaxOutOnly moves max output.
        /// </summary>
        private void AdjustCurvesToOptimal(IChannel channel, IMemory memory, Curve[] targetCurves, AdjustmentsToUse adjustmentsToUse, bool linearTargets, bool useSoftRMS, bool useAvgRMS, bool useLoudRMS, bool useMaxRMS)
        {
            bool skipFirstFrequencyRangeAdjust = false;
            double softRMS = 0, avgRMS = 0, loudRMS = 0, maxRMS = 0;
            var gSoft = channel.Adjustments[ChannelAdjustment.GSoft];
            var gLoud = channel.Adjustments[ChannelAdjustment.GLoud];
            var maxOutput = channel.Adjustments[ChannelAdjustment.MaxOutput];
            // Band for the same index; it is searched only for linear gain targets.
            var band = memory.Bands[channel.ChannelIndex].Adjustment;

            // Cached list from GetModelFrequenciesForChannel, with the default 8000 Hz cap.
            var frequencyRange = GetModelFrequenciesForChannel(memory, channel.ChannelIndex);

            IAdjustment[] adjustmentsArray = null;
            int[] adjustmentDirection = null;
            switch (adjustmentsToUse)
            {
                case AdjustmentsToUse.GainsOnly:
                    if (linearTargets)
                    {
                        adjustmentsArray = new IAdjustment[] { band };
                        // The band search starts by lowering the position by one.
                        adjustmentDirection = new int[] { -1 };
                    }
                    else
                    {
                        adjustmentsArray = new IAdjustment[] { gLoud, gSoft, gLoud, gSoft };
                        // GLoud starts upward and GSoft downward, and each pair appears twice, so
                        // each gain is searched again after the other has moved.
                        adjustmentDirection = new[] { 1, -1, 1, -1 };
                    }
                    break;
                case AdjustmentsToUse.MaxOutOnly:
                    adjustmentsArray = new IAdjustment[] { maxOutput };
                    adjustmentDirection = new[] { 1 };
                    break;
                case AdjustmentsToUse.MaxOutAndGains:
                default:
                    // Both the combined value and any value outside the enum end here, before any
                    // adjustment moves.
                    throw new AudiologyException("The AdjustmentsToUse enum " + adjustmentsToUse +
                                                 " is currently unsupported.");
            }
            for (var adjustmentIndex = 0; adjustmentIndex < adjustmentsArray.Length; adjustmentIndex++)
            {
                var adjustment = adjustmentsArray[adjustmentIndex];
                var direction = adjustmentDirection[adjustmentIndex];

                // skipFirstFrequencyRangeAdjust is never reset inside this call, so once one
                // adjustment has a refused step, later adjustments in the array start from the RMS
                // values left by the last calculation instead of recalculating.
                if (!skipFirstFrequencyRangeAdjust)
                {
                    GetRMS(frequencyRange, out softRMS, out avgRMS, out loudRMS, out maxRMS, targetCurves);
                }
                // Starting error for this adjustment, averaged over the scored levels only.
                double minRMSError = CalculateRMS(useSoftRMS, useAvgRMS, useLoudRMS, useMaxRMS, softRMS, avgRMS, loudRMS, maxRMS);

                // triedDirection counts turnarounds; the second one ends the search.
                short triedDirection = 0;
                var originalPosition = 0;
                // Hill-climbs one step at a time in the starting direction. When a step is refused
                // (position unchanged) or raises the error, the direction flips. After the second
                // flip the search stops. On a worse result while a try remains, the old position
                // is restored first.
                while (triedDirection < 2)
                {
                    // Example: position 10 with error 4. A step to 11 gives 3, kept. A step to 12
                    // gives 3.5, worse: first turnaround, back to 11. A step to 10 gives 4, worse:
                    // second turnaround with no restore. The loop ends at 10 with originalPosition
                    // 11, and the closing step returns to 11.
                    originalPosition = adjustment.Position;
                    // adjustment is typed IAdjustment, so this binds to the overload that sets
                    // Position directly, not to the fine-tuning increment overload.
                    PerformAdjustment(adjustment, adjustment.Position + direction, memory);
                    // An unchanged position after the set is treated as a refused step.
                    if (adjustment.Position == originalPosition)
                    {
                        triedDirection++;
                        direction *= -1;
                        // The refused step left the model unchanged, so the next pass reuses the
                        // RMS values already computed instead of recalculating them.
                        skipFirstFrequencyRangeAdjust = true;
                        continue;
                    }

                    GetRMS(frequencyRange, out softRMS, out avgRMS, out loudRMS, out maxRMS, targetCurves);
                    double tmpNMSError = CalculateRMS(useSoftRMS, useAvgRMS, useLoudRMS, useMaxRMS, softRMS, avgRMS, loudRMS, maxRMS);
                    // An equal error is not worse, so a flat step is kept and the search goes on
                    // in the same direction.
                    if (minRMSError < tmpNMSError)
                    {
                        triedDirection++;
                        direction *= -1;
                        if (triedDirection < 2)
                        {
                            tmpNMSError = minRMSError;
                            // Restoring the position leaves the cached curves at the worse step's
                            // values until the next GetRMS recalculates them.
                            PerformAdjustment(adjustment, originalPosition, memory);
                        }
                    }
                    // After a first turnaround tmpNMSError was reset to the previous minimum, so
                    // the minimum is unchanged; after a second it takes the worse value, which is
                    // not read again because the loop ends.
                    minRMSError = tmpNMSError;
                }

                // The loop exits one step past the best position, and the direction has already
                // been flipped back, so one more step returns to the best position.
                if (adjustment.Position != originalPosition)
                {
                    PerformAdjustment(adjustment, adjustment.Position + direction, memory);
                }
            }
        }

        /// <summary>
        /// Mean of the selected level errors. Example: soft 3 and loud 5 selected gives 8 / 2 = 4.
        /// </summary>
        private static double CalculateRMS(bool useSoftRMS, bool useAvgRMS, bool useLoudRMS, bool useMaxRMS, double rmsSoft, double rmsAvg, double rmsLoud, double rmsMaxOut)
        {
            double rms = 0;
            int RMSCount = 0;
            if (useSoftRMS)
            {
                rms += rmsSoft;
                RMSCount++;
            }

            if (useAvgRMS)
            {
                rms += rmsAvg;
                RMSCount++;
            }

            if (useLoudRMS)
            {
                rms += rmsLoud;
                RMSCount++;
            }

            if (useMaxRMS)
            {
                rms += rmsMaxOut;
                RMSCount++;
            }

            // All four flags false gives 0/0, which is NaN, and NaN never compares greater than
            // the minimum. MaxOutAndGains throws before reaching here, so callers always set at
            // least one flag.
            return rms / RMSCount; // normalize the error
        }

        /// <summary>
        /// Sets reserve gain for the fitted memory. It returns SetReserveGain's result, or false
        /// when the synchronizer is skipped or the available band reserve gain is used instead.
        /// </summary>
        protected bool TatraAdjustForReserveGain(IAudiologyInstrument ai, int memoryIndex, BestFitPreferences bestFitPref, Target target, double userGain)
        {
            // With no enabled VC and the user gain already equal to the instrument's reserve gain,
            // the synchronizer is skipped, but the step-size and attenuation rules still run.
            if (!ai.VolumeControlManager.IsAnyVolumeControlEnabled &&
                userGain == ai.InstrumentReserveGain)
            {
                ExecuteStepSizeBestFitRules(ai, bestFitPref);
                ExecuteVolumeAttenuationBestFitRules(ai, bestFitPref);
                return false;
            }

            using (var bandSync = new ReserveGainBandSynchronizer(ai, target, userGain, bestFitPref.PediatricGroup, memoryIndex))
            {
                // Memories that do not feed the reserve gain calculation keep the user gain as
                // their reserve gain, and skip the step-size and attenuation rules.
                var desiredReserveGain = InstrumentBase.Hia.Adjustments.CommonAdjustmentFunctions.DetermineDesiredReserveGain(ai, bestFitPref);

                if (!bandSync.DoesMemoryContributeToReserveGainCalculation(memoryIndex))
                {
                    // The cast drops any fraction, e.g. 12.7 becomes 12.
                    desiredReserveGain = (int)userGain;
                }
                else
                {
                    ExecuteStepSizeBestFitRules(ai, bestFitPref);
                    ExecuteVolumeAttenuationBestFitRules(ai, bestFitPref);

                    // When the bands cannot supply the wanted reserve gain, a handler can veto the
                    // fallback. Without a veto, the available amount is used and false is
                    // returned.
                    if (bandSync.AvailableBandReserveGain < desiredReserveGain)
                    {
                        var doReserveGainAdjustment = true;
                        // Handlers get the flag by reference and may set it to false; the method
                        // then goes on to SetReserveGain with the full desired value.
                        OnChangingReserveGainEvent(ref doReserveGainAdjustment, ai);

                        if (doReserveGainAdjustment)
                        {
                            bandSync.SetReserveGainToUseAvailableBandReserveGain();
                            return false;
                        }
                    }
                }

                // The using block disposes the synchronizer on every return path, including the
                // early return above.
                return bandSync.SetReserveGain(desiredReserveGain);
            }
        }

        /// <summary>
        /// Sets Position directly. Callers such as AdjustCurvesToOptimal compare Position
        /// afterwards to learn whether the value was taken.
        /// </summary>
        protected void PerformAdjustment(IAdjustment adjustment, int position, IMemory memory = null)
        {
            adjustment.Position = position;
        }

        /// <summary>
        /// Decrements when delta is 1 and increments otherwise, so every other value, including 0,
        /// moves the other way.
        /// </summary>
        protected void PerformAdjustment(IFineTuningAdjustment adjustment, int delta, IMemory memory = null)
        {
            // delta is only compared with 1, so any other value, e.g. 2 or -5, still moves a
            // single step in the increment direction.
            bool valueChanged = false;

            if (delta == 1)
            {
                //do not change this test to use "Enabled", position == MaxPosition is
                //before the adjustment is changed
                if (adjustment.Position < adjustment.MaxPosition)
                {
                    // Decrement runs only while the position is below MaxPosition, so at
                    // MaxPosition the call leaves the adjustment untouched.
                    adjustment.Decrement();
                    valueChanged = true;
                }
            }
            else
            {
                //do not change this test to use "Enabled", position == MinPosition is
                //before the adjustment is changed
                if (adjustment.Position > 0)
                {
                    // Increment runs only above position 0, so 0 is the bound checked on this
                    // side.
                    adjustment.Increment();
                    valueChanged = true;
                }
            }

            if (valueChanged)
            {
                // Recalculation is forced only after an actual step.
                adjustment.ForcePositionRecalculation();
            }
        }

        /// <summary>
        /// Saves band positions by BandIndex and holds back their change events while best fit
        /// moves them. The returned array goes to CompareBandPositionAndFirePositionChangedEvent
        /// afterwards.
        /// </summary>
        protected int[] SaveAndTurnOffBandAdjustments(IMemory currentMemory)
        {
            var bandPositions = new int[currentMemory.Bands.Count];

            foreach (var band in currentMemory.Bands)
            {
                // The cast throws InvalidCastException for a band adjustment that is not an
                // HIAAdjustmentBase.
                var bandAdjustment = (HIAAdjustmentBase)band.Adjustment;
                // The event is held back during the fit.
                // CompareBandPositionAndFirePositionChangedEvent later raises one event per band
                // that moved, from these saved positions.
                bandAdjustment.SuppressPositionChangeAttemptedEvent = m_suppressAdjustmentChanges;
                // Indexed by BandIndex, so band indices must run from 0 to Bands.Count - 1.
                bandPositions[band.BandIndex] = band.Adjustment.Position;
            }
            return bandPositions;
        }

        /// <summary>
        /// Saves GSoft, GLoud, MaxOutput and GAverage positions per channel in fixed slots and
        /// holds back their events; it also pauses music-adaptation gain updates.
        /// CompareChannelPositionAndFirePositionChangedEvent reads the same slots back.
        /// </summary>
        protected int[] SaveAndTurnOffChannelAdjustments(IMemory currentMemory)
        {
            int numberOfChannelAdjustments = NumberOfChannelAdjustments(currentMemory);
            // The layout is channelIndex * n + slot, with slots GSoft, GLoud, MaxOutput and (with
            // MEMPO) GAverage. The Compare method reads the same layout back.
            var channelPositions = new int[currentMemory.Channels.Count * numberOfChannelAdjustments];

            foreach (var channel in currentMemory.Channels)
            {
                var gSoftAdjustment = (HIAAdjustmentBase)channel.Adjustments["GSoft"];
                var gLoudAdjustment = (HIAAdjustmentBase)channel.Adjustments["GLoud"];
                var maxOutputAdjustment = (HIAAdjustmentBase)channel.Adjustments["MaxOutput"];
                var gAverageAdjustment = (HIAAdjustmentBase)channel.Adjustments["GAverage"];
                // Example with 4 slots: channel 2 starts at index 8, so GSoft is 8, GLoud 9,
                // MaxOutput 10 and GAverage 11.
                var startingIndex = channel.ChannelIndex * numberOfChannelAdjustments;

                gSoftAdjustment.SuppressPositionChangeAttemptedEvent = m_suppressAdjustmentChanges;
                channelPositions[startingIndex] = gSoftAdjustment.Position;

                gLoudAdjustment.SuppressPositionChangeAttemptedEvent = m_suppressAdjustmentChanges;
                channelPositions[startingIndex + 1] = gLoudAdjustment.Position;

                maxOutputAdjustment.SuppressPositionChangeAttemptedEvent = m_suppressAdjustmentChanges;
                channelPositions[startingIndex + 2] = maxOutputAdjustment.Position;

                // A missing GAverage leaves its slot at 0.
                if (gAverageAdjustment != null)
                {
                    gAverageAdjustment.SuppressPositionChangeAttemptedEvent = m_suppressAdjustmentChanges;
                    channelPositions[startingIndex + 3] = gAverageAdjustment.Position;
                }
            }

            // as yields null when the memory has no music adaptation adjustment of this type, and
            // the suppression is then skipped.
            var memoryHIA = currentMemory.Adjustments["MusicAdaptation"] as HIAMusicAdaptationAdjustment;

            // Of the Compare methods, the band one is where these updates are turned back on.
            if (memoryHIA != null)
                memoryHIA.SuppressGainAdaptationUpdates = true;

            return channelPositions;
        }

        /// <summary>
        /// Slot count per channel in the saved position array: 3 without MEMPO, 4 with it.
        /// </summary>
        private static int NumberOfChannelAdjustments(IMemory currentMemory)
        {
            if (!currentMemory.ParentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.MaximumOutputMEMPO))
            {
                return 3;
            }

            return 4;
        }

        /// <summary>
        /// Returns the VC gain position, or 0 when there is no VC gain adjustment, for
        /// CompareVCPositionAndFirePositionChangedEvent.
        /// </summary>
        protected int SaveAndTurnOffVolumeControlAdjustment(IAudiologyInstrument instrument)
        {
            IAdjustment volumeControlAdjustment = instrument.VolumeControlManager.GainAdjustment;
            if (volumeControlAdjustment != null)
            {
                var vcAdjustment = (HIAAdjustmentBase)volumeControlAdjustment;
                vcAdjustment.SuppressPositionChangeAttemptedEvent = m_suppressAdjustmentChanges;
                return volumeControlAdjustment.Position;
            }
            return 0;
        }

        /// <summary>
        /// Ends the band save: turns gain adaptation updates back on, clears each band's event
        /// suppression and raises one event per band whose position differs from the saved one,
        /// with the saved value as the old position.
        /// </summary>
        protected void CompareBandPositionAndFirePositionChangedEvent(int[] bandPositions, IMemory currentMemory)
        {
            var memoryHIA = currentMemory.Adjustments["MusicAdaptation"] as HIAMusicAdaptationAdjustment;

            if (memoryHIA != null)
                memoryHIA.SuppressGainAdaptationUpdates = false;

            foreach (var band in currentMemory.Bands)
            {

                var bandAdjustment = (HIAAdjustmentBase)band.Adjustment;
                bandAdjustment.SuppressPositionChangeAttemptedEvent = false;

                // An unchanged band raises nothing but still gets the gain adaptation update
                // below.
                if (bandAdjustment.Position != bandPositions[band.BandIndex])
                {
                    ((HIAAdjustmentBase)band.Adjustment).SetPositionAndRaiseEventOnly_ForAlternatePositionSettingOnly(
                        new AdjustmentPositionChangeAttemptedEventArgs(
                            bandPositions[band.BandIndex], band.Adjustment.Position, band.Adjustment.Position));
                }

                if (memoryHIA != null)
                {
                    // The channel is looked up by the band's index, so each band index needs a
                    // matching channel.
                    memoryHIA.UpdateGainAdaptation(currentMemory.Channels[band.BandIndex]);
                }
            }
        }

        /// <summary>
        /// Ends the channel save by comparing each saved slot with the live adjustment through the
        /// private overload below.
        /// </summary>
        protected void CompareChannelPositionAndFirePositionChangedEvent(int[] channelPosition, IMemory currentMemory)
        {
            foreach (var channel in currentMemory.Channels)
            {
                int numberOfChannelAdjustments = NumberOfChannelAdjustments(currentMemory);
                int index = channel.ChannelIndex * numberOfChannelAdjustments;
                int position;

                position = channelPosition[index];
                CompareChannelPositionAndFirePositionChangedEvent(position, (HIAAdjustmentBase)channel.Adjustments["GSoft"], channel.SoftFineTuningAdjustment);

                position = channelPosition[index + 1];
                // The GLoud check also compares against SoftFineTuningAdjustment.
                CompareChannelPositionAndFirePositionChangedEvent(position, (HIAAdjustmentBase)channel.Adjustments["GLoud"], channel.SoftFineTuningAdjustment);

                position = channelPosition[index + 2];
                // MaxOutput has no fine-tuning counterpart, so it raises an event on a position
                // change alone.
                CompareChannelPositionAndFirePositionChangedEvent(position, (HIAAdjustmentBase)channel.Adjustments["MaxOutput"], null);

                if (numberOfChannelAdjustments > 3)
                {
                    position = channelPosition[index + 3];
                    // For a channel that is not a dual-compression channel the counterpart is
                    // null, and only the saved position is compared.
                    CompareChannelPositionAndFirePositionChangedEvent(position, (HIAAdjustmentBase)channel.Adjustments["GAverage"],
                                                                        (channel as IDualCompressionChannel)?.AverageFineTuningAdjustment);
                }
            }
        }

        /// <summary>
        /// Clears suppression, then raises an event when the position moved or when the fine-tuning
        /// counterpart sits at a different position, so an event is raised even for an unmoved
        /// adjustment whose counterpart differs.
        /// </summary>
        private void CompareChannelPositionAndFirePositionChangedEvent(int oldPosition, HIAAdjustmentBase adj, IFineTuningAdjustment ftAdj)
        {
            if (adj == null)
                throw new ArgumentNullException("adj");

            int position = adj.Position;
            adj.SuppressPositionChangeAttemptedEvent = false;

            if ((oldPosition != position) ||
                (ftAdj != null && ftAdj.Position != position))
            {
                // Old, new and attempted positions; new and attempted are both the current
                // position.
                var eventArgs = new AdjustmentPositionChangeAttemptedEventArgs(oldPosition, position, position);
                adj.SetPositionAndRaiseEventOnly_ForAlternatePositionSettingOnly(eventArgs);
            }
        }

        /// <summary>
        /// Ends the VC save. A VC move raises the VC event and, on instruments with the digital
        /// volume control feature, a reserve gain event as well.
        /// </summary>
        protected static void CompareVCPositionAndFirePositionChangedEvent(int vcPosition, IAudiologyInstrument instrument)
        {
            var volumeControlAdjustment = instrument.VolumeControlManager.GainAdjustment;
            if (volumeControlAdjustment != null)
            {
                var vcAdjustment = (HIAAdjustmentBase)volumeControlAdjustment;
                vcAdjustment.SuppressPositionChangeAttemptedEvent = false;
                if (volumeControlAdjustment.Position != vcPosition)
                {
                    vcAdjustment.SetPositionAndRaiseEventOnly_ForAlternatePositionSettingOnly(
                        new AdjustmentPositionChangeAttemptedEventArgs(
                            vcPosition, volumeControlAdjustment.Position, volumeControlAdjustment.Position));

                    if (instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.DigitalVolumeControlOn))
                    {
                        //DRVC - Toledo and under do this. Postproduction product families (Mayapur, eg) are not affected (these tell reserve gain to not move .. . weird I know but this is all legacy.
                        var reserveGainAdj = instrument.Adjustments[InstrumentAdjustment.ReserveGain];
                        var hiaReserveGainAdj = (HIAAdjustmentBase)reserveGainAdj;
                        hiaReserveGainAdj.SuppressPositionChangeAttemptedEvent = false;
                        // The old position is set to differ from the current one so the event
                        // reports a change; 0 is reported as 1.
                        int oldPosition = (reserveGainAdj.Position == 0) ? 1 : reserveGainAdj.Position;
                        hiaReserveGainAdj.SetPositionAndRaiseEventOnly_ForAlternatePositionSettingOnly(
                            new AdjustmentPositionChangeAttemptedEventArgs(
                                oldPosition, reserveGainAdj.Position, reserveGainAdj.Position));
                    }
                }
            }
        }

        /// <summary>
        /// Example: platform 3 with the other values 1, 7, 2 and 5 formats as 3.01.07.02.05; the
        /// first value is not padded.
        /// </summary>
        private static string GetFWConfigString(EngineeringInstrument ei)
        {
            return string.Format(CultureInfo.InvariantCulture,
                                 "{0}.{1:00}.{2:00}.{3:00}.{4:00}",
                                 ei.FirmwareData.FirmwareConfig.PlatformID,
                                 ei.FirmwareData.FirmwareConfig.PlatformVersion,
                                 ei.FirmwareData.FirmwareConfig.FirmwareID,
                                 ei.FirmwareData.FirmwareConfig.FittingBreakingVersion,
                                 ei.FirmwareData.FirmwareConfig.FittingCompatibleVersion);
        }

        /// <summary>
        /// The cast throws InvalidCastException for an instrument that is not an HIAInstrument.
        /// </summary>
        public override void SyncSelfLearningWithMemory(IAudiologyInstrument instrument, int memoryIndex)
        {
            ((HIAInstrument)instrument).SyncSelfLearningWithInstrument(memoryIndex);
        }

        public override void LoadBestFitParametersAndReflect(IAudiologyInstrument instrument, int memoryIndex)
        {
            LoadBestFitParametersAndReflect(instrument, memoryIndex, false);
        }

        /// <summary>
        /// Order matters: the stored parameter set is loaded first, post-release values are laid
        /// over it, and then adjustments are synchronized from the parameters; telecoil parameters
        /// are set for every memory last.
        /// </summary>
        public override void LoadBestFitParametersAndReflect(IAudiologyInstrument instrument, int memoryIndex, bool suppressInstrumentAdjustmentReflection)
        {
            LoadBestFitParameters(instrument, memoryIndex);

            // Do this after Target Match
            LoadPostReleaseFeatureParameters(instrument, memoryIndex);

            ((HIAInstrument)instrument).SyncAdjustmentsWithUntrustedParametersPerMemory(memoryIndex);

            // When suppressed, instrument-level adjustments are not resynchronized from the
            // parameters just loaded.
            if (!suppressInstrumentAdjustmentReflection)
            {
                ((HIAInstrument)instrument).SyncInstrumentAdjustmentsWithUntrustedParameters();
            }

            SyncSpecialParametersLoadedForOtherMemoriesDuringBestFit(instrument);
        }

        /// <summary>
        /// Covers every memory of the instrument, not just the fitted one.
        /// </summary>
        private void SyncSpecialParametersLoadedForOtherMemoriesDuringBestFit(IAudiologyInstrument instrument)
        {
            foreach (var mem in instrument.Memories)
            {
                // as yields null for a memory that is not an HIAMemory.
                CommonAdjustmentFunctions.SetTelecoilParametersForMemory(mem as HIAMemory);
            }
        }

        /// <summary>
        /// Writes values for each post-release feature that the feature list marks available and
        /// the instrument definition supports, skipping parameters the firmware data does not
        /// contain.
        /// </summary>
        private void LoadPostReleaseFeatureParameters(IAudiologyInstrument ai, int memoryIndex)
        {
            var featuresAvailableService = new FeatureAvailableService();
            var featuresAvailable = featuresAvailableService.GetFeaturesAvailable();
            var hiaInstrument = (HIAInstrument)ai;

            foreach (PostReleaseFeature prf in Enum.GetValues(typeof(PostReleaseFeature)))
            {
                // is the feature available from the database?
                if (!featuresAvailable.Any(f => f.IsFeatureAvailable(prf)))
                {
                    continue;
                }

                // is the feature supported by the instrument?
                if (!ai.Definition.SupportsAudiologyFeature(prf.GetAudiologyFeatureForPostReleaseFeature()))
                {
                    continue;
                }

                foreach (HIAParameterStateExtended parameterState in featuresAvailableService.GetParameters(prf))
                {
                    // Parameters absent from this firmware are skipped instead of being written.
                    if (!((HIAInstrument)ai).EngineeringInstrument.FirmwareData.ParamExists(parameterState.MemoryBlock, parameterState.ParameterState.ParamIdentifier, parameterState.ParameterState.ChannelIndex))
                    {
                        continue;
                    }

                    hiaInstrument.SetParamValue(parameterState.MemoryBlock, parameterState.ParameterState.ParamIdentifier,
                        parameterState.ParameterState.ChannelIndex, parameterState.ParameterState.Value, false);
                }
            }
        }


        /// <summary>
        /// Sets the low-threshold preset to its top position when the memory has that adjustment.
        /// </summary>
        public override void AdjustTKSToAfterBestFit(IAudiologyInstrument ai, int memory)
        {
            var tksAdjustment = ai.GetMemory(memory).Adjustments[MemoryAdjustment.LowThresholdPresets];
            if (tksAdjustment != null)
            {
                tksAdjustment.Position = tksAdjustment.MaxPosition;
            }
        }

        /// <summary>
        /// With the MedCore indicator feature, the indicator manager sets enabled state for one
        /// memory or the whole instrument, then frequencies, alert cue and levels, in that order;
        /// otherwise the common beep level rules run.
        /// </summary>
        public override void ExecuteBeepToneLevelBestFitRules(IAudiologyInstrument instrument, int? memoryIndex, Target target, PediatricGroup pediatricGroup)
        {
            if (instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.BeepToneIndicatorAdjustmentsMedCore))
            {
                if (memoryIndex.HasValue)
                {
                    instrument.IndicatorMgr.DetermineBeepToneEnabledStateForMemory(instrument.GetMemory(memoryIndex.Value), pediatricGroup);
                }
                else
                {
                    instrument.IndicatorMgr.DetermineBeepToneEnabledState(pediatricGroup);
                }

                instrument.IndicatorMgr.DetermineBeepToneFrequencies();
                instrument.IndicatorMgr.DetermineBeepToneAlertCue();
                instrument.IndicatorMgr.DetermineBeepToneLevels(IndicatorID.Unknown, pediatricGroup);
            }
            else
            {
                CommonAdjustmentFunctions.ExecuteBeepTonesLevelRules(instrument as HIAInstrument, string.Empty, instrument.Side, pediatricGroup);
            }
        }

        /// <summary>
        /// Forces the VC indicator style to Chime, disables beep tones for pediatric fittings on
        /// non-MedCore devices, then runs the base pediatric rules and the wireless rules.
        /// </summary>
        public override void ExecuteInstrumentAdjustmentBestFitRules(IAudiologyInstrument instrument, PediatricGroup pediatricGroup, BestFitFitting bestFitFitting)
        {
            // Render MemoryIndicatorStyle as Chime for Firmware Tatra
            if (instrument.Adjustments[InstrumentAdjustment.VolumeControlIndicatorStyle] != null)
            {
                instrument.Adjustments[InstrumentAdjustment.VolumeControlIndicatorStyle].Position = (int)HearingAidToneStyle.Chime;
            }

            if (!instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.BeepToneIndicatorAdjustmentsMedCore) && pediatricGroup != PediatricGroup.None)
            {
                CommonAdjustmentFunctions.SetAllBeepToneEnabledAdjustmentsToFalse(instrument);
            }

            // The last argument is true when the MedCore indicator feature is absent.
            base.ExecutePediatricInstrumentAdjustmentBestFitRules(
                instrument,
                pediatricGroup,
                !instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.BeepToneIndicatorAdjustmentsMedCore));

            ExecuteWirelessInstrumentAdjustmentBestFitRules(instrument, bestFitFitting);
        }

        /// <summary>
        /// With any VC enabled the limit goes to the taper position nearest -8; with none it goes
        /// to 0.
        /// </summary>
        private void ExecuteVolumeAttenuationBestFitRules(IAudiologyInstrument instrument, BestFitPreferences bestFitPref)
        {
            // Jedi supports VCAL as a physical description, not a best fit requirement.
            if (instrument.Adjustments[InstrumentAdjustment.VolumeControlAttenuationLimit] != null)
            {
                var volumeControlAttenuationLimit = (HIAVolumeControlAttenuationLimitAdjustment)instrument.Adjustments[InstrumentAdjustment.VolumeControlAttenuationLimit];

                if (instrument.VolumeControlManager.IsAnyVolumeControlEnabled)
                {
                    // Set volume attenuation limit to -8dB unless it is not available.
                    volumeControlAttenuationLimit.Position = volumeControlAttenuationLimit.Taper.FindNearestPositionForValue(-8);
                }
                else
                {
                    volumeControlAttenuationLimit.Position = 0;
                }
            }
        }

        /// <summary>
        /// Applies E2E and BLE settings by fitting type; it does nothing unless the device supports
        /// binaural sync, E2E tattoo controls or E2E autotic communication.
        /// </summary>
        public override void ExecuteWirelessInstrumentAdjustmentBestFitRules(IAudiologyInstrument instrument, BestFitFitting bestFitFitting)
        {
            if (!instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.BinauralSync)
                && !instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.E2E2HandInsertTattooControls)
                && !instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.E2EWirelessCommunicationAutotic))
            {
                return;
            }

            int e2ePosition = 0;

            // E2E is on for a binaural sync fitting, or for a normal fitting with a valid E2E pair
            // address; any other fitting type leaves it at 0.
            if (bestFitFitting == BestFitFitting.BinauralSync ||
                (bestFitFitting == BestFitFitting.Normal && instrument.IsE2EPairAddressValid()))
            {
                e2ePosition = 1;
            }

            var fittingMdaV6 = instrument.FittingMDA as IFittingMdaV6;
            // Tattoo flags are mirrored into the fitting MDA only when it implements version 6 and
            // the device supports setting tattoo via E2E.
            var supportsE2ETattoo = fittingMdaV6 != null && instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.SetTattooViaE2E);

            // Mute, Tinnitus, VC, moved to NCM in Toledo
            foreach (var adj in instrument.UserControlManager.GestureAdjustments.Where(adj =>
                adj.E2EAdjustment != null && adj.PositionAsUserControlFunction.IsEligibleForE2E()))
            {
                // User selectable adjustments
                adj.E2EAdjustment.Position = e2ePosition;

                // Each eligible gesture sets at most one flag, chosen by its function; other
                // functions set none.
                if (supportsE2ETattoo)
                {
                    var gestureFunction = adj.PositionAsUserControlFunction;
                    if (gestureFunction.IsVolumeControl())
                    {
                        fittingMdaV6.E2EVolumeControlEnabled = adj.IsE2EAdjustmentSet;
                    }
                    else if (gestureFunction.IsMemoryChange())
                    {
                        fittingMdaV6.E2EMemoryEnabled = adj.IsE2EAdjustmentSet;
                    }
                    else if (gestureFunction.IsTinnitusLevelControl())
                    {
                        fittingMdaV6.E2ETinnitusEnabled = adj.IsE2EAdjustmentSet;
                    }
                    else if (gestureFunction.IsMuteToggle())
                    {
                        fittingMdaV6.E2EMuteEnabled = adj.IsE2EAdjustmentSet;
                    }
                }
            }

            // Non-user selectable adjustments
            var gmrE2EAdj = instrument.Adjustments["GMRActiveE2E"];
            // Set only when the adjustment is present and enabled.
            if (gmrE2EAdj != null && gmrE2EAdj.Enabled)
            {
                gmrE2EAdj.Position = 1;
            }

            // BLE and ToggleSwitch related
            if (bestFitFitting == BestFitFitting.BinauralSync ||
                (bestFitFitting == BestFitFitting.Normal && !instrument.IsPairAddressValid()))
            {
                // Reached for binaural sync (all five on) or a normal fitting without a valid pair
                // address (all five off); other fitting types leave them as they are.
                var bleAdjOn = bestFitFitting == BestFitFitting.BinauralSync ? 1 : 0;
                foreach (var bleAdjName in new[] {
                    InstrumentAdjustment.E2ESelfCheckInitializationEnabled,
                    InstrumentAdjustment.E2EDynamicDirectionalityEnabled,
                    InstrumentAdjustment.E2EMachineNoiseEnabled,
                    InstrumentAdjustment.E2EWindNoiseManagementEnabled,
                    InstrumentAdjustment.E2EMusicAdaptationEnabled })
                {
                    IAdjustment adj = instrument.Adjustments[bleAdjName];
                    if (adj != null && adj.Enabled)
                    {
                        adj.Position = bleAdjOn;
                    }
                }
            }
        }

        public override Curve[] CustomizeTargetCurves(Target target, bool useOptimizedTargetCurves)
        {
            throw new NotSupportedException("We no longer support this");
        }

        /// <summary>
        /// as yields null for an instrument that is not an HIAInstrument.
        /// </summary>
        public override void TakeAidOutOfManufacturingMode(IAudiologyInstrument audiologyInstrument)
        {
            HIAInstrumentBuilder.RemoveExtraMemoriesFromManufacturingMode(audiologyInstrument as HIAInstrument);
        }

        /// <summary>
        /// Preparing a memory for an environment set loads the best-fit parameters the same way a
        /// fit does.
        /// </summary>
        public override void PrepareMemoryForEnvironmentSet(IAudiologyInstrument instrument, int memoryIndex, bool suppressInstrumentAdjustmentReflection)
        {
            LoadBestFitParametersAndReflect(instrument, memoryIndex, suppressInstrumentAdjustmentReflection);
        }

        /// <summary>
        /// Points the target and model at the same coupler, stimulus and input levels so the match
        /// compares like with like. The target is refreshed, while the model is changed without
        /// raising events. RestoreTargetAndModelState undoes it from a saved token.
        /// </summary>
        protected void InitializeTargetAndModelBeforeBestFit(
            Target target,
            Model model,
            bool use2CCGainTarget,
            int[] inputLevels)
        {
            var stimulus = TatraCorrections.TargetMatchInputStimulusForFittingFormula(target.FittingRule);

            // Music MECO memories use a gain target; others a response target.
            target.Mode = use2CCGainTarget ? TargetMode.GainTarget : TargetMode.ResponseTarget;
            target.InputStimulus = stimulus;
            target.Coupler = Coupler.Audioscan2CC;
            target.SetInputLevels(inputLevels);
            target.Refresh();

            model.SetCouplerWithOutEvents(Coupler.Audioscan2CC);
            model.SetInputStimulusWithOutEvents(stimulus);
            model.SetInputLevelsNoEvents(inputLevels);
        }

        /// <summary>
        /// Virtual so a subclass can match at other levels; the RMS calculation in BestFitMemory
        /// still uses the default soft, average and loud constants.
        /// </summary>
        protected virtual int[] GetInputLevelsToUseForTargetMatch(IMemory memory)
        {
            return new[] { DEFAULT_SOFT_INPUT_LEVEL, DEFAULT_AVERAGE_INPUT_LEVEL, DEFAULT_LOUD_INPUT_LEVEL };
        }

        /// <summary>
        /// Snapshot of what InitializeTargetAndModelBeforeBestFit changes, for
        /// RestoreTargetAndModelState; the level arrays hold soft, average and loud in that order.
        /// </summary>
        protected class TargetAndModelStateToken
        {
            public Target Target { get; set; }

            public Model Model { get; set; }

            public Coupler TargetCoupler { get; set; }

            public Coupler ModelCoupler { get; set; }

            public TargetMode TargetMode { get; set; }

            public int[] TargetInputLevels { get; set; }

            public int[] ModelInputLevels { get; set; }

            public InputStimulus TargetStimulus { get; set; }

            public InputStimulus ModelStimulus { get; set; }
        }

        protected TargetAndModelStateToken SaveTargetAndModelState(
            IAudiologyInstrument instrument, Target target)
        {
            var model = instrument.Model;

            var token = new TargetAndModelStateToken();
            token.Target = target;
            token.Model = model;
            token.TargetCoupler = target.Coupler;
            token.ModelCoupler = model.Coupler;
            token.TargetMode = target.Mode;
            // New arrays, so later level changes on the target or model do not alter the snapshot.
            token.TargetInputLevels = new[] { target.SoftLevel, target.AverageLevel, target.LoudLevel };
            token.ModelInputLevels = new[] { model.SoftInputLevel, model.AverageInputLevel, model.LoudInputLevel };
            token.TargetStimulus = target.InputStimulus;
            token.ModelStimulus = model.InputStimulus;

            return token;
        }

        /// <summary>
        /// Model settings are always written back without events. Target coupler, mode and stimulus
        /// are written only when they differ, and a Refresh follows only if one of those three
        /// changed; input levels are always reset on both.
        /// </summary>
        protected void RestoreTargetAndModelState(
            TargetAndModelStateToken token)
        {
            var target = token.Target;
            var model = token.Model;

            bool mustRefreshTarget = false;

            if (target.Coupler != token.TargetCoupler)
            {
                target.Coupler = token.TargetCoupler;
                mustRefreshTarget = true;
            }
            model.SetCouplerWithOutEvents(token.ModelCoupler);

            if (target.Mode != token.TargetMode)
            {
                target.Mode = token.TargetMode;
                mustRefreshTarget = true;
            }

            if (token.TargetStimulus != target.InputStimulus)
            {
                target.InputStimulus = token.TargetStimulus;
                mustRefreshTarget = true;
            }
            model.SetInputStimulusWithOutEvents(token.ModelStimulus);

            target.SetInputLevels(token.TargetInputLevels);
            model.SetInputLevelsNoEvents(token.ModelInputLevels);

            // A change to input levels alone does not trigger a Refresh here.
            if (mustRefreshTarget)
                target.Refresh();            
        }

        /// <summary>
        /// Reproduces the source instrument's modeled soft, average and loud gains and headroom
        /// output on the destination memory by using them as targets for MatchResponseToTarget.
        /// Both models' coupler, stimulus, levels and view mode are captured first and restored in
        /// the finally.
        /// </summary>
        public override void Swapfit(IAudiologyInstrument sourceInstrument, IAudiologyInstrument destinationInstrument, int sourceMemoryIndex, int destinationMemoryIndex)
        {
            // Source frequency grid; the destination grid may reach higher, which
            // ExtendModelCurvesIfNecessary handles.
            var frequencies = sourceInstrument.Model.FrequencySetProvider.CurveFrequencies;

            var sourceModel = sourceInstrument.Model;
            var destinationModel = destinationInstrument.Model;

            var sourceCoupler = sourceModel.Coupler;
            var sourceInputStimulus = sourceModel.InputStimulus;
            // Snapshots taken as new arrays, so the restore puts back the exact levels.
            var sourceInputLevels = new[] { sourceModel.SoftInputLevel, sourceModel.AverageInputLevel, sourceModel.LoudInputLevel };
            var sourceViewMode = sourceModel.ViewMode;

            var destinationCoupler = destinationModel.Coupler;
            var destinationInputStimulus = destinationModel.InputStimulus;
            var destinationInputLevels = new[] { destinationModel.SoftInputLevel, destinationModel.AverageInputLevel, destinationModel.LoudInputLevel };
            var destinationViewMode = destinationModel.ViewMode;

            var destinationMemory = destinationInstrument.GetMemory(destinationMemoryIndex);

            try
            {
                sourceModel.SetInputStimulusWithOutEvents(TatraCorrections.TargetMatchInputStimulusForFittingFormula(((IFittingMdaV1)sourceInstrument.FittingMDA).FittingFormula));
                sourceModel.SetCouplerWithOutEvents(Coupler.SourceReference);
                sourceModel.SetInputLevelsNoEvents(new[] { DEFAULT_SOFT_INPUT_LEVEL, DEFAULT_AVERAGE_INPUT_LEVEL, DEFAULT_LOUD_INPUT_LEVEL });
                sourceModel.SetViewModeWithNoEvents(ViewMode.Gain);

                // The destination mirrors the source settings just applied, so both models compute
                // on the same basis.
                destinationModel.SetCouplerWithOutEvents(sourceModel.Coupler);
                destinationModel.SetInputStimulusWithOutEvents(sourceModel.InputStimulus);
                destinationModel.SetInputLevelsNoEvents(new[] { sourceModel.SoftInputLevel, sourceModel.AverageInputLevel, sourceModel.LoudInputLevel });
                destinationModel.SetViewModeWithNoEvents(sourceModel.ViewMode);

                // Four curves in the order soft, average, loud, headroom, the order of the input
                // levels given to the destination's ModelCalculation below.
                var modelResult = new List<Curve> { new Curve(frequencies), new Curve(frequencies), new Curve(frequencies), new Curve(frequencies) };

                sourceModel.GetAcousticGain(sourceMemoryIndex, m_targetMatchingConsumerType, InputLevel.Soft, modelResult[0]);
                sourceModel.GetAcousticGain(sourceMemoryIndex, m_targetMatchingConsumerType, InputLevel.Average, modelResult[1]);
                sourceModel.GetAcousticGain(sourceMemoryIndex, m_targetMatchingConsumerType, InputLevel.Loud, modelResult[2]);

                sourceModel.SetCouplerWithOutEvents(Coupler.Audioscan2CC);
                sourceModel.SetViewModeWithNoEvents(ViewMode.Output);
                // The headroom curve is read as output on the 2CC coupler, after which the source
                // returns to SourceReference and gain view.
                sourceModel.GetAcousticOutput(sourceMemoryIndex, m_targetMatchingConsumerType, InputLevel.Headroom, modelResult[3]);
                sourceModel.SetCouplerWithOutEvents(Coupler.SourceReference);
                sourceModel.SetViewModeWithNoEvents(ViewMode.Gain);

                if (sourceInstrument.Has(AudiologyFeature.VirtualSpatialHearingSHA) && !destinationInstrument.Has(AudiologyFeature.VirtualSpatialHearingSHA))
                {
                    //if a memory has SpatialHearing on then reset the gain target to compensate for this
                    //so that we get the correct gains.  We don't need to do this when we source has SH because the
                    //targets are already correct
                    var spatialHearingOn = sourceInstrument.GetMemory(sourceMemoryIndex)?.Adjustments[MemoryAdjustment.SpatialHearingEnabled];
                    if (spatialHearingOn != null && spatialHearingOn.Position == 1)
                    {
                        // Only the three gain curves get the offsets; the headroom output curve is
                        // left as read.
                        foreach (var targetCurve in modelResult.Take(3))
                        {
                            var shaTargetOffsets = new CurveData().GetSpatialHearingOffsets(sourceInstrument.Model.GetAudiologyMetadata(), targetCurve.Keys.ToArray());

                            targetCurve.SubtractCurve(shaTargetOffsets);
                        }
                    }
                }

                List<Curve> targetResults;
                int[] extendedFrequencies;
                // When the destination reaches higher frequencies, the curves are flat-extended
                // and the new frequencies are returned so their bands can be set after the match.
                var extendModelCurves = ExtendModelCurvesIfNecessary(modelResult, frequencies, destinationModel.FrequencySetProvider.CurveFrequencies, out targetResults, out extendedFrequencies);
                var bestFitPreferences = new BestFitPreferences();
                bestFitPreferences.TargetFit = true;
                bestFitPreferences.IncludeMaxOutput = true;

                using (destinationInstrument.BeginAdjustmentChangeTransaction())
                {
                    // Approximated calculation without curve caching, at the default levels plus
                    // headroom. This replaces whatever BestFitMemory set and remains set after
                    // Swapfit returns.
                    ModelCalculationForRMS = new ModelCalculation(destinationInstrument.Model, AudiologyModelCalculationType.Approximated, m_targetMatchingConsumerType, destinationMemoryIndex, new[] { DEFAULT_SOFT_INPUT_LEVEL, DEFAULT_AVERAGE_INPUT_LEVEL, DEFAULT_LOUD_INPUT_LEVEL, destinationInstrument.Model.HeadRoomInputLevel }) { AllowCurveCaching = false };
                    // isSwapFit is passed as true; TatraFineTune and TatraFineTuneMaxOutput take
                    // different rounding and channel paths for a swap fit when they receive that
                    // flag.
                    MatchResponseToTarget(false, null, bestFitPreferences, destinationInstrument, destinationMemoryIndex, targetResults.ToArray(), 0, null, false, true);

                    if (extendModelCurves)
                    {
                        // Bands at or above the lowest extended frequency, lowest first.
                        var bands = destinationMemory.Bands
                            .Where(band => band.DisplayFrequency >= extendedFrequencies.Min())
                            .OrderBy(band => band.DisplayFrequency)
                            .ToList();

                        if (bands.Count > 0)
                        {
                            var constraintEnforcer = destinationInstrument.GetAdjacentChannelConstraintEnforcer();
                            // The adjacent-channel offset is used only with an enforcer that
                            // exists and is not suppressed; otherwise the bands go to minimum.
                            if (constraintEnforcer != null && !constraintEnforcer.IsEnforcementSuppressed)
                            {
                                var offset = constraintEnforcer.GainOffsetConstraint;
                                var band = bands[0];

                                var taper = band.Adjustment.Taper;
                                // Step size taken from taper entries 1 and 2, so the taper needs
                                // at least three entries.
                                var taperStep = Math.Abs(taper[2] - taper[1]);
                                // Floor keeps the climb within the allowed offset, e.g. a 5 dB
                                // offset with 2 dB steps gives 2 positions.
                                var positionOffset = Convert.ToInt32(Math.Floor(offset / taperStep));

                                // Starts from the first extended band's own position, so that band
                                // too is raised by one offset before being written.
                                var startingPosition = destinationMemory.Bands[band.BandIndex].Adjustment.Position;
                                var currentMaxPosition = bands[0].Adjustment.MaxPosition;

                                foreach (var unlearnedBand in bands)
                                {
                                    // Each higher band climbs by one adjacent-channel offset in
                                    // positions, capped at the first band's MaxPosition. Example:
                                    // an offset of 6 dB with 2 dB taper steps gives 3 positions
                                    // per band.
                                    startingPosition += positionOffset;
                                    // Example: first band at 10 with a 3-position offset and
                                    // MaxPosition 18 gives 13, 16, 18, 18.
                                    unlearnedBand.Adjustment.Position = (startingPosition < currentMaxPosition) ? startingPosition : currentMaxPosition;
                                }
                            }
                            else
                            {
                                // Without constraint enforcement, the extended bands are set to
                                // minimum.
                                foreach (var band in bands)
                                {
                                    band.Adjustment.SetToMin();
                                }
                            }
                        }
                    }

                    // The finally block still restores both models' coupler, stimulus, levels and
                    // view mode.
                    return;
                }
            }
            finally
            {
                sourceModel.SetInputStimulusWithOutEvents(sourceInputStimulus);
                sourceModel.SetCouplerWithOutEvents(sourceCoupler);
                sourceModel.SetInputLevelsNoEvents(sourceInputLevels);
                sourceModel.SetViewModeWithNoEvents(sourceViewMode);

                destinationModel.SetInputStimulusWithOutEvents(destinationInputStimulus);
                destinationModel.SetCouplerWithOutEvents(destinationCoupler);
                destinationModel.SetInputLevelsNoEvents(destinationInputLevels);
                destinationModel.SetViewModeWithNoEvents(destinationViewMode);
            }
        }

        /// <summary>
        /// Check if the model should extend its response beyond the source instrument's response
        /// </summary>
        private bool ExtendModelCurvesIfNecessary(List<Curve> sourceModelCurves, int[] sourceCurveFrequencies, int[] destinationCurveFrequencies, out List<Curve> targetModelCurves, out int[] extendedFrequencies)
        {
            bool curvesExtended = false;
            targetModelCurves = new List<Curve>();
            extendedFrequencies = new int[0];

            // Max throws InvalidOperationException on an empty frequency array.
            var highestSourceFrequency = sourceCurveFrequencies.Max();

            if (destinationCurveFrequencies.Max() > highestSourceFrequency)
            {
                // Example: source up to 8000 Hz, destination with 8000, 10000 and 12000 gives
                // extended frequencies 10000 and 12000.
                extendedFrequencies = destinationCurveFrequencies
                    .Where(freq => freq > highestSourceFrequency)
                    .ToArray();

                foreach (var curve in sourceModelCurves)
                {
                    // Extended frequencies copy the value at the curve's highest frequency, a flat
                    // extension.
                    var highestFreq = curve.Keys.Max();
                    var gainAtHighestFreq = curve[highestFreq];

                    var extended = new Curve(curve);

                    foreach (var frequency in extendedFrequencies)
                    {
                        extended.Add(frequency, gainAtHighestFreq);
                    }

                    targetModelCurves.Add(extended);
                }

                curvesExtended = true;
            }
            else
            {
                // The same list object is returned, not a new list.
                targetModelCurves = sourceModelCurves;
            }
            return curvesExtended;
        }

        /// <summary>
        /// Devices with the HINT migration feature use a different migration position, so the
        /// comparison uses the Toledo value for them.
        /// </summary>
        private bool IsMigrationOption(IAudiologyInstrument ai, int experienceManagerPosition)
        {
            // Tatra has changed the migration option position
            if (ai.Definition.SupportsAudiologyFeature(AudiologyFeature.HINTMigrationExperienceLevel))
            {
                return (experienceManagerPosition == (int)ExperienceManager.Migration_Toledo);
            }

            return (experienceManagerPosition == (int) ExperienceManager.Migration);
        }

        /// <summary>
        /// Compares with the non-Toledo migration value whatever the device.
        /// </summary>
        private bool IsMigrationOption(int experienceManagerPosition)
        {
            return (experienceManagerPosition == (int)ExperienceManager.Migration);
        }

        public override void BestFitMemory(
            IAudiologyInstrument instrument,
            Target target,
            int memoryIndex,
            BestFitPreferences bestFitPref,
            AudiogramCurve otherSideACAudiogramCurve = null)
        {
            // Start with a clean slate regarding the RMS tracking feature tracking
            m_log.Info("*******Begin Topaz Target Match...");

            // Saved here so the finally block can put tracking back even if the fit throws.
            bool wasTrackCalculationsOn = CurveCalculation.TrackCalculations;
            // Saved before the fit may switch the rule to Migration; the finally puts it back.
            var inputFittingFormula = target.FittingRule;
            try
            {
                // Early returns still pass through the finally, so calculation tracking and
                // translation events are restored.
                if (bestFitPref.TinnitusTargetFitOnly)
                {
                    ExecuteTinnitusTargetFit(instrument, memoryIndex, bestFitPref);
                    return;
                }

                // A rules-only fit restores saved directionality and expansion positions and
                // returns without matching.
                if (bestFitPref.ExecuteBestfitRulesOnly)
                {
                    ExecuteTargetFitRules(instrument, memoryIndex);
                    return;
                }

                // A full fit sets spatial hearing and translation here so the match sees them; a
                // target fit keeps the current settings.
                if (!bestFitPref.TargetFit)
                {
                    // Do this before Target Match
                    ExecuteSpatialHearingAndFrequencyTranslationBestFitRules(instrument, memoryIndex, target.Audiogram, bestFitPref.PediatricGroup, otherSideACAudiogramCurve);
                }

                ExecuteAutoAcclimatizationPreFitRules(instrument, bestFitPref.PediatricGroup, bestFitPref.ExperienceManagerLevelChangeType);

                RunWidebandOCLPlusPreFitRules(instrument, bestFitPref);

                // Set off the RMS tracking feature tracking
                CurveCalculation.TrackCalculations = false;

                var inst = (HIAInstrument)instrument;
                // Reserve gain as it stands before any change; it is passed to
                // MatchResponseToTarget as the user gain.
                var userGain = inst.InstrumentReserveGain;
                var start = DateTime.Now;
                m_adjustmentsMade = 0;

                // Snapshot taken before InitializeTargetAndModelBeforeBestFit changes the target
                // and model.
                var targetAndModelState = SaveTargetAndModelState(instrument, target);

                //turning this off - for better or worse it makes BF almost unheard of on matches w/ FT (e.g., 
                //a FT matched memory should BF to itself gain and otpu because of it's very high gain limit)
                //furthermore - stacking activation frequency (RC98 and higher) has ruined this. We'd have to detect BI
                //instead of letting LTS/LB do it.
                var memory = instrument.GetMemory(memoryIndex);
                if (memory.FrequencyTranslation != null)
                {
                    // Translation change events stay suppressed for the whole fit and are released
                    // in the outer finally.
                    memory.FrequencyTranslation.SuppressFrequencyTranslationChangedEvent = true;
                }

                var experienceManagerAdj = instrument.Adjustments[InstrumentAdjustment.ExperienceManagerLevel];
                int previousExperienceManagerPosition = experienceManagerAdj.Position;
                // Keeps the current position when it is a migration option; the value is used
                // again after matching.
                int experienceManagerNoneOption = previousExperienceManagerPosition;

                bool isTESLA = instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.HINTMigrationExperienceLevel);

                //turn off ExperienceManager before making gain changes after target match
                using (memory.GetGainControlConstraintSuppressor().BeginSuppressionScope())
                {
                    // The experience manager goes to None before the gain changes unless it is on
                    // a migration option. The gain control constraint is suppressed so the change
                    // does not move gains.
                    if (!IsMigrationOption(instrument, previousExperienceManagerPosition))
                    {
                        //Tatra has a new experience manager option 'New Ear Migration' that we dont want to set as none for a normal BF
                        experienceManagerNoneOption = isTESLA ? (int)ExperienceManager.None_Toledo : (int)ExperienceManager.None;
                        experienceManagerAdj.Position = experienceManagerNoneOption;
                    }
                }

                // Computed from the position before it was set to none.
                int expMgrLevelChangeTypePosition = DesiredExperienceManagerPosition(instrument, previousExperienceManagerPosition, bestFitPref);

                if (isTESLA)
                {
                    if (expMgrLevelChangeTypePosition == (int)ExperienceManager.Migration_Toledo)
                    {
                        // The fitting rule is changed only for this fit. The outer finally puts
                        // the caller's rule back.
                        target.FittingRule = FittingFormula.Migration;
                    }
                }
                else if (expMgrLevelChangeTypePosition == (int)ExperienceManager.Migration)
                {
                    target.FittingRule = FittingFormula.Migration;
                }

                m_log.Info("*******Begin Best Fit preferences");

                m_log.Info(bestFitPref.ToString());

                m_log.Info("*******End Best Fit preferences");

                //The InstrumentState RECD correction gets updated if instrument.Model.UseMeasuredRECD is true and there 
                //is RECD data measured on the Model page.
                m_usingMeasuredRECD = instrument.Model.UseMeasuredRECD && instrument.Model.IsRECDMeasuredCurveDataAvailable();

                // Used to restore expansion position manually 
                m_expansionPreviousPosition = (memory.Adjustments[MemoryAdjustment.QuietGainReduction] == null)
                                         ? memory.Adjustments[MemoryAdjustment.Expansion].Position
                                         : memory.Adjustments[MemoryAdjustment.QuietGainReduction].Position;

                var isMusicMECO = instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.MusicModeTarget)
                                  && memory.IsMusicMECOMemory();

                // Levels from the virtual method go to the target and model; the RMS calculation
                // below uses the default constants regardless.
                int[] inputLevels = GetInputLevelsToUseForTargetMatch(memory);

                InitializeTargetAndModelBeforeBestFit(target, instrument.Model, isMusicMECO, inputLevels);

                InitializeTargetMatchFrequencyRange(memory);

                // Full model calculation with curve caching for fine-tuning scores and the summary
                // error.
                AudiologyModelCalculationType model = AudiologyModelCalculationType.CalculateEntireModel;

                ModelCalculationForRMS = new ModelCalculation(
                    instrument.Model, model, m_targetMatchingConsumerType, memoryIndex,
                    new[] { DEFAULT_SOFT_INPUT_LEVEL, DEFAULT_AVERAGE_INPUT_LEVEL, DEFAULT_LOUD_INPUT_LEVEL, instrument.Model.HeadRoomInputLevel })
                {
                    AllowCurveCaching = true
                };

                var hiaInstrument = (HIAInstrument)instrument;
                inst.DesiredReserveGain = CommonAdjustmentFunctions.DetermineDesiredReserveGain(hiaInstrument, bestFitPref);

                // Original reserve gain and VCAL positions, or 0 when the adjustment is missing,
                // compared after the fit to decide whether volume indicators are recalculated.
                var origRGPos = ((IPositionAdjustment)instrument.Adjustments[InstrumentAdjustment.ReserveGain])?.Position ?? 0;

                var origVCALPos = ((IPositionAdjustment)instrument.Adjustments[InstrumentAdjustment.VolumeControlAttenuationLimit])?.Position ?? 0;

                var forcedBRCandidate = false;

                //THe transaction in this method might feel silly, that it's only to set the ES parameters, and  you'd be right.
                //But there can be a couple of other adjustment changes as we're doing BF and wrapping it  makes sure that these
                //get the calculations that need to happen on their part.
                using (instrument.BeginAdjustmentChangeTransaction())
                {
                    // Stay empty when target match is skipped; the summary block below is skipped
                    // in that case too.
                    int[] stackingCurveFrequencies = new int[0];
                    int[] stackingDisplayFrequencies = new int[0];

                    Curve[] inputCurves;

                    try
                    {
                        if (!bestFitPref.TargetFit)
                        {
                            ExecuteWirelessInstrumentAdjustmentBestFitRules(instrument, bestFitPref.BestFitFitting);
                            SetCompressionToDefault(instrument, memoryIndex);
                        }

                        // Determine if target match has to be executed
                        if (!bestFitPref.SkipTargetMatch)
                        {
                            // Key arrays of the model's input and display grids, reused for the
                            // summary score.
                            stackingCurveFrequencies = instrument.Model.GetInputResolutionCurve().TransferKeysOut();
                            stackingDisplayFrequencies = instrument.Model.GetDisplayResolutionCurve().TransferKeysOut();

                            inputCurves = ConvertTargetsToHighResolution(instrument, target, stackingDisplayFrequencies);

                            // Target fits on devices with the MedCore or 2021 indicator features
                            // hold indicator changes during matching, and on digital volume
                            // control devices recalculate volume indicators if reserve gain or
                            // VCAL moved.
                            forcedBRCandidate = bestFitPref.TargetFit && (instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.BeepToneIndicatorAdjustmentsMedCore) ||
                                instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.BestFitIndicatorAdjustments2021));
                            if (forcedBRCandidate)
                            {
                                // turn off indicators as we will turn them on with their status
                                instrument.IndicatorMgr.SuppressIndicatorChanges = true;
                            }

                            try
                            {
                                MatchResponseToTarget(
                                    target.IsLinear,
                                    target,
                                    bestFitPref,
                                    instrument,
                                    memoryIndex,
                                    inputCurves,
                                    userGain,
                                    otherSideACAudiogramCurve,
                                    isMusicMECO);
                            }
                            finally
                            {
                                if (forcedBRCandidate)
                                {
                                    instrument.IndicatorMgr.SuppressIndicatorChanges = false;
                                }
                            }
                        }
                    }
                    finally
                    {
                        // Target and model state are restored even when matching throws, before
                        // the post-fit rules run.
                        RestoreTargetAndModelState(targetAndModelState);
                    }

                    // Runs after the state restore, for both full and target fits.
                    SetFittingMDA(instrument, memoryIndex);

                    if (!bestFitPref.TargetFit)
                    {
                        // Applies the desired position derived from the none option, then puts the
                        // none option back unless it is a migration option; the call after the fit
                        // sets the final value.
                        ExecuteExperienceManagerRules(instrument, experienceManagerNoneOption, bestFitPref);
                        if(!IsMigrationOption(instrument, experienceManagerNoneOption))
                        {
                            experienceManagerAdj.Position = experienceManagerNoneOption;
                        }

                        // A full fit loads the stored parameter set after matching and resyncs
                        // adjustments before the best-fit rules run.
                        LoadBestFitParametersAndReflect(instrument, memoryIndex, false);

                        ExecuteBestFitRules(instrument, memoryIndex, bestFitPref.PediatricGroup, bestFitPref.BestFitFitting, target.Audiogram, otherSideACAudiogramCurve);

                        // DRVC / UCVC / VCalControl use case
                        // If the aid is not VC_Control, choose Max Range for initial VC gain range at BF end
                        var dtmfVCEnabledAdjustment = (HIADTMFVolumeControlEnabledAdjustment)instrument.Adjustments[InstrumentAdjustment.DTMFVolumeControlEnabled];
                        // Devices without the digital VC feature set the VC range: maximum for a
                        // physical VC alone with DTMF off, 16 with a cap switch VC, or the
                        // preferred default without digital VC circuitry or for rotary emulation;
                        // other combinations keep the current range.
                        if (!instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.DigitalVolumeControlOn))
                        {
                            var digitalRangeAdjustment = (HIADigitalVCRange)instrument.Adjustments[InstrumentAdjustment.DigitalVCRange];
                            if (digitalRangeAdjustment != null)
                            {
                                if (instrument.Adjustments[InstrumentAdjustment.PhysicalVolumeControl] != null &&
                                    instrument.Adjustments[InstrumentAdjustment.DigitalVolumeControl] == null &&
                                    instrument.Adjustments[InstrumentAdjustment.CapSwitchVolumeControl] == null &&
                                    (dtmfVCEnabledAdjustment == null || (dtmfVCEnabledAdjustment != null && dtmfVCEnabledAdjustment.Position == 0)))
                                {
                                    // DigitalVolumeControl use case
                                    // Set the gain range to Max value
                                    digitalRangeAdjustment.Position = (digitalRangeAdjustment.Taper.Count - 1);
                                }
                                else
                                {
                                    var isARodEmulationModel = instrument.FittingMDA is IFittingMdaV2 && ((IFittingMdaV2)instrument.FittingMDA).FunctionsLikeDigitalRotaryVC;

                                    if (instrument.Adjustments[InstrumentAdjustment.CapSwitchVolumeControl] != null)
                                    {
                                        digitalRangeAdjustment.Position = digitalRangeAdjustment.Taper.FindNearestPositionForValue(16);
                                    }
                                    else if (!instrument.Definition.SupportsCircuitFeature(CircuitFeatures.DigitalVolumeControl) || isARodEmulationModel)
                                    {
                                        digitalRangeAdjustment.Position = digitalRangeAdjustment.Taper.FindNearestPositionForValue(bestFitPref.DefaultDigitalVCRange);
                                    }
                                }
                            }
                        }

                        // Non-pediatric fits with a VC turn on VC beep tones; with MedCore
                        // indicators, only when an enabled VC triggers indicators.
                        if (bestFitPref.PediatricGroup == PediatricGroup.None && instrument.VolumeControlManager.GainAdjustment != null &&
                            instrument.Adjustments[InstrumentAdjustment.VolumeControlBeepTonesEnabled] != null)
                        {
                            if (instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.BeepToneIndicatorAdjustmentsMedCore))
                            {
                                if (instrument.VolumeControlManager.IsAnyVolumeControlEnabledThatTriggersIndicators)
                                {
                                    instrument.Adjustments[InstrumentAdjustment.VolumeControlBeepTonesEnabled].Position = 1;
                                }
                            }
                            else
                            {
                                // current behavior for Tatra sdk is to set this to true if we are not pediatric
                                instrument.Adjustments[InstrumentAdjustment.VolumeControlBeepTonesEnabled].Position = 1;
                            }
                        }

                        // If this is the first fit, save the Star-Normal program.
                        var hiaInst = instrument as HIAInstrument;
                        // When the fitted memory is the Star-Normal memory on an iOS-capable
                        // device, it is copied to the iOS temporary memory.
                        if (hiaInst != null && hiaInst.Definition.SupportsAudiologyFeature(AudiologyFeature.iOSMemorySupport) &&
                            memoryIndex == hiaInst.FindStarNormalMemoryIndex())
                        {
                            hiaInst.CopyStarNormalToiOSTemporaryMemory();
                        }
                    }
                    else
                    {
                        // A target fit puts back the directionality and expansion positions saved
                        // before matching.
                        ExecuteTargetFitRules(instrument, memoryIndex);
                    }

                    // Cleared so that a later target fit does not restore positions saved by this
                    // fit.
                    ClearAdjustmentPreviousPositionCache();

                    // Final experience manager position: the previous position, unless the change
                    // type is a tech fit or a level replacement.
                    ExecuteExperienceManagerRules(instrument, previousExperienceManagerPosition, bestFitPref);

                    ExecuteAutoAcclimatizationPostFitRules(instrument, bestFitPref.PediatricGroup);

                    ExecuteAudioStreamingAdjustmentRules(instrument, memoryIndex);

                    //Hack to turn off quadratic tinnitus for 0 tinnitus tgt fitting rule for Loki/Widetec
                    if (target.FittingRule == FittingFormula.UCLTinnitusZero)
                    {
                        // Compares target.FittingRule as it stands, which may already be Migration
                        // for this fit.
                        SetMaxOutputsToFullOnGain(instrument, memoryIndex);
                        AdjustTKSToAfterBestFit(instrument, memoryIndex);
                    }

                    if (instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.DigitalVolumeControlOn))
                    {
                        var reserveGainAdjustment = (HIAReserveGainForDRVCAdjustment)instrument.Adjustments[InstrumentAdjustment.ReserveGain];

                        // Sets the DRVC reserve gain to the taper position nearest the instrument
                        // reserve gain without events, then raises the event explicitly below.
                        reserveGainAdjustment.SetPositionInternally(reserveGainAdjustment.Taper.FindNearestPositionForValue(instrument.InstrumentReserveGain));

                        // The old position is chosen to differ from the current one so that
                        // listeners always get the event.
                        reserveGainAdjustment.SetPositionAndRaiseEventOnly_ForAlternatePositionSettingOnly(
                            new AdjustmentPositionChangeAttemptedEventArgs(
                                (reserveGainAdjustment.Position == 0) ? 1 : 0, reserveGainAdjustment.Position, reserveGainAdjustment.Position));

                        bool rgPosMoved = ((origRGPos != instrument.Adjustments[InstrumentAdjustment.ReserveGain].Position));
                        int volLimit = origVCALPos;
                        // VCAL movement counts only on Narwhal or newer product families.
                        bool vcalMoved = volLimit != ((IPositionAdjustment)instrument.Adjustments[InstrumentAdjustment.VolumeControlAttenuationLimit])?.Position &&
                            instrument.Definition.AudiologyInstrumentConfig.ProductFamily.IsNarwhalOrNewerProductFamily();
                        if ((forcedBRCandidate) && (rgPosMoved || vcalMoved))
                        {
                            // recalculate enabled states and available positions of volume indicators
                            CommonAdjustmentFunctions.CalculateAvailableStateAndEnabledPositionForVolumeIndicators(instrument, true);
                        }
                    }

                    SyncSelfLearningWithMemory(instrument, memoryIndex);

                    // Elapsed seconds since start, with fractions.
                    double loops = (DateTime.Now - start).TotalMilliseconds / 1000;
                    if (!bestFitPref.SkipTargetMatch)
                    {
                        // Targets are rebuilt after restore because the target state was reset.
                        inputCurves = ConvertTargetsToHighResolution(instrument, target, stackingDisplayFrequencies);

                        // Rebuilds the cache on the stacking grids after matching and the post-fit
                        // rules, so the score reflects the final positions.
                        CacheModelResult(stackingCurveFrequencies, stackingDisplayFrequencies);

                        // All four levels are scored over the display grid.
                        double err = GetRMS(stackingDisplayFrequencies, true, true, true, true, inputCurves);
                        err = Math.Round(err, 5, MidpointRounding.AwayFromZero);

                        m_log.Info(string.Format(CultureInfo.InvariantCulture, "{0}", ("Time, AdjustmentsMade, ElapsedTime, FittingFormula, RMSError")));

                        var dateTime = DateTime.Now;

                        m_log.Info(string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}.{3},{4},{5},{6},{7}",
                                                 //Date/Time             
                                                 dateTime.Hour, dateTime.Minute, dateTime.Second, dateTime.Millisecond,

                                                 // AdjustmentsMade                           // ElapsedTime
                                                 m_adjustmentsMade, loops,

                                                 // FittingFormula              // RMSError
                                                 target.FittingRule.ToString(), err));
                    }

                    m_log.Info("*******End Topaz Target Match...");

                    // Returning inside the using disposes the transaction first, then the outer
                    // finally runs.
                    return;
                }
            }
            finally
            {
                if (inputFittingFormula != target.FittingRule)
                {
                    target.FittingRule = inputFittingFormula;
                }

                // Restore RMS feature tracking
                CurveCalculation.TrackCalculations = wasTrackCalculationsOn;

                //Restore the Frequency translation stuff
                if (instrument.GetMemory(memoryIndex).FrequencyTranslation != null)
                {
                    instrument.GetMemory(memoryIndex).FrequencyTranslation.SuppressFrequencyTranslationChangedEvent = false;
                }
            }
        }

        /// <summary>
        /// The bone product family forces wideband OCL plus on; otherwise it is turned off unless
        /// this match comes from an environment set.
        /// </summary>
        private static void RunWidebandOCLPlusPreFitRules(IAudiologyInstrument instrument, BestFitPreferences bestFitPref)
        {
            var wideband = instrument.Adjustments[InstrumentAdjustment.WidebandOCLPlusEnabled];
            if (wideband != null)
            {
                if (instrument.Definition.AudiologyInstrumentConfig.ProductFamily.IsPelvitixMedBoneProductFamily())
                {
                    wideband.Position = 1;
                    return;
                }

                if (!bestFitPref.IsNonAcousticTargetMatchFromEnvironmentSet)
                {
                    wideband.Position = 0;
                }
            }
        }

        /// <summary>
        /// Runs only for Gadsden or later firmware: digital VC or rotary emulation turns step size
        /// off; devices without step size under 8 kHz CC turn it off and disable it; all others get
        /// step size One.
        /// </summary>
        private static void ExecuteStepSizeBestFitRules(IAudiologyInstrument instrument, BestFitPreferences bestFitPref)
        {
            if (instrument.Definition.AudiologyInstrumentConfig.ProductFamily.ToFirmware().IsGreaterThanOrEqualTo(Firmware.Gadsden))
            {
                var isARodEmulationModel = instrument.FittingMDA is IFittingMdaV2 && ((IFittingMdaV2)instrument.FittingMDA).FunctionsLikeDigitalRotaryVC;

                if (instrument.Definition.SupportsCircuitFeature(CircuitFeatures.DigitalVolumeControl) || isARodEmulationModel)
                {
                    instrument.Adjustments[InstrumentAdjustment.VolumeControlStepSize].Position = (int)VolumeControlStepSize.Off;
                }
                // BE aids do not support Step Size with 8kHz CC on. BE aids do support this with 8kHz CC off. As of Kingman, BE aids only support 8kHz CC on.
                else if (instrument.Definition.SupportsCircuitFeature(CircuitFeatures.NoVCStepSizeWith8KCCOn))
                {
                    instrument.Adjustments[InstrumentAdjustment.VolumeControlStepSize].Position = (int)VolumeControlStepSize.Off;
                    ((HIAVolumeControlStepSizeAdjustment)instrument.Adjustments[InstrumentAdjustment.VolumeControlStepSize]).Enable(false);
                }
                else
                {
                    instrument.Adjustments[InstrumentAdjustment.VolumeControlStepSize].Position = (int)VolumeControlStepSize.One;
                }
            }
        }

        public override void ExecuteFeatureBasedMemoryInitialization(IAudiologyInstrument instrument, int memoryIndex)
        {
            //No-Op.. Tatra sdk does not need this method
        }

        public override void ExecuteInvalidAudiogramInitialization(IAudiologyInstrument instrument, int memoryIndex)
        {
            // A null audiogram sends the translation rules down the no-audiogram branch, which
            // turns translation off.
            ExecuteSpatialHearingAndFrequencyTranslationBestFitRules(instrument, memoryIndex, null, PediatricGroup.None, null);
        }

        /// <summary>
        /// Logs the soft, average and loud match curves, VC state and model settings in one Info
        /// entry.
        /// </summary>
        private void LogInputsToTargetMatch(Curve[] targetCurves, IAudiologyInstrument ai)
        {
            var builder = new StringBuilder();
            builder.AppendLine("----Begin Inputs to Target Match----");
            builder.AppendLine("Soft Target Match Curve");
            builder.AppendLine(targetCurves[Constants.SOFT_LEVEL_INDEX].ToString(3));

            builder.AppendLine("Average Target Match Curve");
            builder.AppendLine(targetCurves[Constants.AVERAGE_LEVEL_INDEX].ToString(3));

            builder.AppendLine("Loud Target Match Curve");
            builder.AppendLine(targetCurves[Constants.LOUD_LEVEL_INDEX].ToString(3));

            builder.AppendLine(string.Format(CultureInfo.InvariantCulture, "Any VC enabled: {0}", ai.VolumeControlManager.IsAnyVolumeControlEnabled.ToString()));

            builder.AppendLine(string.Format(CultureInfo.InvariantCulture, "M Birth date: {0}", ai.Model.BirthDate.ToString("g", CultureInfo.InvariantCulture)));

            builder.AppendLine(string.Format(CultureInfo.InvariantCulture, "M Custom RECD: {0}", Curve.DumpFormattedCurve(ai.Model.CustomRECD.CustomCorrectionCurve)));

            builder.AppendLine(string.Format(CultureInfo.InvariantCulture, "M Custom REUG: {0}", Curve.DumpFormattedCurve(ai.Model.CustomREUG.CustomCorrectionCurve)));

            builder.AppendLine(string.Format(CultureInfo.InvariantCulture, "M Gender: {0}", ai.Model.Gender));

            builder.AppendLine(string.Format(CultureInfo.InvariantCulture, "M Open Ear: {0}", ai.Model.OpenEar));

            builder.AppendLine(string.Format(CultureInfo.InvariantCulture, "M View Mode: {0}", ai.Model.ViewMode));

            builder.AppendLine("----End Inputs to Target Match----");
            m_log.Info(builder.ToString());
        }

        /// <summary>
        /// Converts digital gain limits to band positions, one entry per DSP channel, with reserve
        /// gain included. Example: limit 20, channel max gain 40, VC gain 0 and reserve 6 give
        /// (20-40+6)*-1/2 = 7; a limit of exactly 0 gives position 0.
        /// </summary>
        private int[] ConvertGainLimitsToChannelBandPosition(IAudiologyInstrument ai, int memoryIndex, double[] distortionGainLimits)
        {
            var memory = ai.GetMemory(memoryIndex);
            var volumeAdj = ai.VolumeControlManager.GainAdjustment;
            double reserveGain = ai.InstrumentReserveGain;

            double currentVCGain = 0;
            if (volumeAdj != null)
            {
                currentVCGain = volumeAdj.Taper[volumeAdj.MaxEnabledPosition];
            }

            var newPositions = new List<int>();
            foreach (var channel in memory.Channels)
            {
                var currentUserGain = ((HIAChannel)channel).MaxDigitalGain - currentVCGain;

                foreach (HIAChannelFrequency hiaChannelFrequency in ((HIAChannel)channel).DSPChannels)
                {
                    var limit = distortionGainLimits[hiaChannelFrequency.ChannelIndex];

                    if (limit == 0)
                    {
                        newPositions.Add(0);
                    }
                    else
                    {
                        // Midpoint rounds away from zero, e.g. 7.5 becomes 8 and -7.5 becomes -8.
                        int bestFitAdjustmentPosition = (int)Math.Round((limit - currentUserGain + reserveGain) * -1 / 2, MidpointRounding.AwayFromZero);
                        newPositions.Add(bestFitAdjustmentPosition);
                    }
                }
            }
            return newPositions.ToArray();
        }

        /// <summary>
        /// Sets the range over which the RMS is calculated.
        /// </summary>
        /// <param name="instrument">The instrument.</param>
        protected void SetFrequencyRangeForRMSMatching(IAudiologyInstrument instrument)
        {
            // The upper edge comes from memory 0's last channel, whatever memory is being fitted.
            m_lowFreqForRMS = TatraCorrections.LowestFrequencyUsedForTargetMatch();
            m_highFreqForRMS = instrument.Memories[0].Channels.Last().ModelCenterFrequency;
        }

        /// <summary>
        /// Header and fitting formula at Info; the curves at Debug, with a missing curve written as
        /// null.
        /// </summary>
        private static void LogTargetInformation(Target target)
        {
            m_log.Info("****** BEGIN TARGET *****");
            m_log.Info(string.Format(CultureInfo.InvariantCulture, "FittingFormula ={0}", target.FittingRule));
            m_log.Debug(target.GetDebugString());
            m_log.Debug(string.Format(CultureInfo.InvariantCulture, "SPLThresholdCurve = {0}{1}", Environment.NewLine,
                (target.SPLThresholdCurve == null) ? "null" : target.SPLThresholdCurve.ToString(3)));

            m_log.Debug(string.Format(CultureInfo.InvariantCulture, "MaxTargetCurve = {0}{1}", Environment.NewLine,
              (target.MaxTargetCurve == null) ? "null" : target.MaxTargetCurve.ToString(3)));

            m_log.Debug(string.Format(CultureInfo.InvariantCulture, "LoudTargetCurve = {0}{1}", Environment.NewLine,
              (target.LoudTargetCurve == null) ? "null" : target.LoudTargetCurve.ToString(3)));

            m_log.Debug(string.Format(CultureInfo.InvariantCulture, "AverageTargetCurve = {0}{1}", Environment.NewLine,
              (target.AverageTargetCurve == null) ? "null" : target.AverageTargetCurve.ToString(3)));

            m_log.Debug(string.Format(CultureInfo.InvariantCulture, "SoftTargetCurve = {0}{1}", Environment.NewLine,
              (target.SoftTargetCurve == null) ? "null" : target.SoftTargetCurve.ToString(3)));

            m_log.Debug(string.Format(CultureInfo.InvariantCulture, "CurrentMLECurve = {0}{1}", Environment.NewLine,
              (target.CurrentMLECurve == null) ? "null" : target.CurrentMLECurve.ToString(3)));

            m_log.Debug(string.Format(CultureInfo.InvariantCulture, "CurrentRECDCurve = {0}{1}", Environment.NewLine,
              (target.CurrentRECDCurve == null) ? "null" : target.CurrentRECDCurve.ToString(3)));

            m_log.Debug(string.Format(CultureInfo.InvariantCulture, "CurrentREUGCurve = {0}{1}", Environment.NewLine,
              (target.CurrentREUGCurve == null) ? "null" : target.CurrentREUGCurve.ToString(3)));

            m_log.Info("******  END TARGET  *****");
        }

        /// <summary>
        /// Appends each curve as numbered key and value lines between blank lines.
        /// </summary>
        private static void LogDataToString(IEnumerable<Curve> curves, StringBuilder buildString, string title)
        {
            int curveCount = 0;

            buildString.AppendLine();
            buildString.AppendLine(title);
            buildString.AppendLine();

            foreach (Curve crv in curves)
            {
                buildString.AppendLine("Curve: " + curveCount);
                foreach (int key in crv.Keys)
                {
                    buildString.AppendLine("Key: " + key + " Value: " + crv[key]);
                }
                curveCount++;
            }
            buildString.AppendLine();

        }

        /// <summary>
        /// Clones the four target curves in soft, average, loud, max order and converts the clones
        /// onto the given frequencies.
        /// </summary>
        public static Curve[] ConvertTargetsToHighResolution(IAudiologyInstrument ai, Target target, int[] frequencies)
        {
            var inputCurves = new List<Curve>();

            inputCurves.Add(target.SoftTargetCurve.CloneCurve());

            inputCurves.Add(target.AverageTargetCurve.CloneCurve());

            inputCurves.Add(target.LoudTargetCurve.CloneCurve());

            inputCurves.Add(target.MaxTargetCurve.CloneCurve());
            return TatraCorrections.ConvertTargetsToHighResolution(inputCurves.ToArray(), frequencies);
        }


        /// <summary>
        /// Restores the max output adjustments to their orignal values.
        /// </summary>
        /// <param name="instrument">The instrument.</param>
        /// <param name="Memory">The memory.</param>
        /// <param name="hiaInstrument">The hia instrument.</param>
        /// <param name="eCurrentMemory">The e current memory.</param>
        protected void RestoreMaxOutputAdjustments(IAudiologyInstrument instrument, int Memory, HIAInstrument hiaInstrument, MemoryTypeID eCurrentMemory)
        {
            //just need to set the OCL back to what it was. we are back to gain domain for all BF'd stuff.
            if (m_maxOutputOCLValues != null)
            {
                // m_maxOutputOCLValues may hold fewer DSP channels than 16 after
                // SetMaxOutputsToFullOnGain, and the loop follows its length.
                for (var i = 0; i < m_maxOutputOCLValues.Length; i++)
                {
                    // Each saved value is clamped by SetOCLValueCheckMinAndMax before being
                    // written to eCurrentMemory.
                    SetOCLValueCheckMinAndMax(m_maxOutputOCLValues[i], eCurrentMemory, i, hiaInstrument);
                }
            }

            // Parameters are written first so each MaxOutput adjustment can resync its position
            // from the restored values.
            foreach (var channel in instrument.GetMemory(Memory).Channels)
            {
                if (channel.Adjustments[ChannelAdjustment.MaxOutput] != null)
                {
                    ((HIAAdjustmentBase)channel.Adjustments[ChannelAdjustment.MaxOutput]).SyncPositionWithParameters(true);
                }
            }
        }

        /// <summary>
        /// Puts the memory at a known start for matching: bands and channel gains at position 12,
        /// max outputs at maximum, VC at position 0, directionality and expansion off. When max
        /// output is excluded, the current OCL values are saved first.
        /// </summary>
        protected void SetupInstrumentForTargetMatching(IAudiologyInstrument instrument, int memoryIndex, BestFitPreferences bestFitPref)
        {
            var inst = (HIAInstrument)instrument;

            if (!bestFitPref.IncludeMaxOutput)
            {
                var mem = CommonAdjustmentFunctions.GetFirmwareMemory(memoryIndex);
                m_maxOutputOCLValues = new double[((HIAMemory)instrument.GetMemory(memoryIndex)).DSPChannelCount];
                for (var i = 0; i < m_maxOutputOCLValues.Length; i++)
                {
                    m_maxOutputOCLValues[i] = inst.GetParamValue(mem, ParamIdentifier.MaximumOutputATC, i);
                }
            }

            InitializeBands(instrument, memoryIndex);
            InitializeChannels(instrument, memoryIndex);
            // Saves the OCL values again before forcing max outputs up, replacing the array filled
            // above.
            SetMaxOutputsToFullOnGain(instrument, memoryIndex);
            SetVolumeControlToFullOnGain(instrument);
            TurnDirectionalityOff(instrument, memoryIndex);
            TurnExpansionOff(instrument, memoryIndex);
        }

        private void SetCompressionToDefault(IAudiologyInstrument instrument, int memoryIndex)
        {
            var memory = instrument.GetMemory(memoryIndex);
            // Only memories with low-threshold presets are touched; the active flag is then set
            // without its own presence check.
            if (memory.Adjustments.ContainsKey(MemoryAdjustment.LowThresholdPresets))
            {
                memory.Adjustments[MemoryAdjustment.LowThresholdPresetsActive].Position = 1;
                memory.Adjustments[MemoryAdjustment.LowThresholdPresets].Position = 0;
            }
        }

        protected void SetVolumeControlToFullOnGain(IAudiologyInstrument instrument)
        {
            var volumeControlAdjustment = instrument.VolumeControlManager.GainAdjustment;
            if (volumeControlAdjustment != null)
            {
                volumeControlAdjustment.Position = 0;
            }
        }

        /// <summary>
        /// Sets GAverage and GLoud to position 12, retrying GLoud while it moves but misses 12; a
        /// set that leaves it unchanged ends the loop. Example: GLoud at 5 lands at 9, so it is set
        /// again; if it then stays at 9 the loop stops at 9.
        /// </summary>
        private void InitializeChannels(IAudiologyInstrument instrument, int memoryIndex)
        {
            foreach (IChannel ch in instrument.GetMemory(memoryIndex).Channels)
            {
                IAdjustment gLoud = ch.Adjustments[ChannelAdjustment.GLoud];
                IAdjustment gAverage = ch.Adjustments[ChannelAdjustment.GAverage];

                // gLoud has to match initial ch gain position (12) otherwise we'll get weird results. So, re-up until we hit it.
                while (gLoud.Position != INITIAL_BAND_CHANNEL_POSITION)
                {
                    if (gAverage != null)
                    {
                        gAverage.Position = INITIAL_BAND_CHANNEL_POSITION;
                    }

                    int previousPosition = gLoud.Position;
                    gLoud.Position = INITIAL_BAND_CHANNEL_POSITION;

                    if (gLoud.Position == previousPosition)
                    {
                        break;
                    }
                }
            }
        }

        private void InitializeBands(IAudiologyInstrument instrument, int memoryIndex)
        {
            foreach (Band band in instrument.GetMemory(memoryIndex).Bands)
            {
                band.Adjustment.Position = INITIAL_BAND_CHANNEL_POSITION;
            }
        }

        /// <summary>
        /// Saves per-DSP-channel OCL values from firmware memory, then drives every MaxOutput
        /// adjustment to its maximum. A later call replaces the saved array, so
        /// RestoreMaxOutputAdjustments writes the latest snapshot.
        /// </summary>
        protected void SetMaxOutputsToFullOnGain(IAudiologyInstrument instrument, int memoryIndex)
        {
            var inst = (HIAInstrument)instrument;
            var mem = CommonAdjustmentFunctions.GetFirmwareMemory(memoryIndex);
            // Current OCL values are saved before every max output is driven to maximum, so
            // RestoreMaxOutputAdjustments can put them back.
            m_maxOutputOCLValues = new double[((HIAMemory)instrument.GetMemory(memoryIndex)).DSPChannelCount];
            for (var i = 0; i < m_maxOutputOCLValues.Length; i++)
            {
                m_maxOutputOCLValues[i] = inst.GetParamValue(mem, ParamIdentifier.MaximumOutputATC, i);
            }

            foreach (IChannel channel in instrument.GetMemory(memoryIndex).Channels)
            {
                if (channel.Adjustments[ChannelAdjustment.MaxOutput] != null)
                {
                    var mocl = (IMinMaxMeasurableAdjustment)channel.Adjustments[ChannelAdjustment.MaxOutput];
                    mocl.SetToMax();
                }
            }
        }

        protected void TurnExpansionOff(IAudiologyInstrument instrument, int memoryIndex)
        {
            IMemory memory = instrument.GetMemory(memoryIndex);
            // QuietGainReduction is used when present; otherwise Expansion. The previous position
            // is not saved here.
            IAdjustment adjustment = memory.Adjustments[MemoryAdjustment.QuietGainReduction] ?? memory.Adjustments[MemoryAdjustment.Expansion];
            if (adjustment != null)
            {
                PerformAdjustment(adjustment, 0);
            }
        }

        /// <summary>
        /// The experience manager position a best fit leaves behind: a fixed or target-change fit
        /// keeps the position the memory had; a technician's fit or a replaced level takes the
        /// migration option for a wearer in transition and no experience management otherwise.
        /// </summary>
        private static int DesiredExperienceManagerPosition(IAudiologyInstrument ai, int previousExperienceManagerPosition, BestFitPreferences bfPrefs)
        {
            bool hasNewEarMigrationOption = ai.Definition.SupportsAudiologyFeature(AudiologyFeature.HINTMigrationExperienceLevel);
            switch (bfPrefs.ExperienceManagerLevelChangeType)
            {
                case ExperienceManagerChangeType.TechFit:
                case ExperienceManagerChangeType.ReplaceExperienceManagerLevel:
                    if (bfPrefs.ExperienceManagerLevel == BestFitExperienceLevel.Transition
                        || bfPrefs.ExperienceManagerLevel == BestFitExperienceLevel.DisabledTransition)
                    {
                        return hasNewEarMigrationOption ? (int)ExperienceManager.Migration_Toledo : (int)ExperienceManager.Migration;
                    }
                    return hasNewEarMigrationOption ? (int)ExperienceManager.None_Toledo : (int)ExperienceManager.None;
                default:
                    return previousExperienceManagerPosition;
            }
        }

        private static void ExecuteExperienceManagerRules(IAudiologyInstrument ai, int previousExperienceManagerPosition, BestFitPreferences bfPrefs)
        {
            // Instruments without an experience manager are left alone.
            var experienceManagerAdj = ai.Adjustments[InstrumentAdjustment.ExperienceManagerLevel];
            if (experienceManagerAdj == null)
                return;

            experienceManagerAdj.Position = DesiredExperienceManagerPosition(ai, previousExperienceManagerPosition, bfPrefs);
        }


        /// <summary>
        /// Resets the per-memory streaming microphone setting when any wireless source is on, or
        /// when streaming is on and the memory's override exists but is off.
        /// </summary>
        private static void ExecuteAudioStreamingAdjustmentRules(IAudiologyInstrument instrument, int memoryIndex)
        {
            bool audioStreamingOff = false;

            IAdjustment cellPhoneEntertainmentDeviceEnabled = instrument.Adjustments[InstrumentAdjustment.CellPhoneEntertainmentDeviceEnabled];
            if ((cellPhoneEntertainmentDeviceEnabled != null) && (cellPhoneEntertainmentDeviceEnabled.Position == 1))
            {
                audioStreamingOff = true;
            }

            IAdjustment remoteMicPN = instrument.Adjustments[InstrumentAdjustment.RemoteMicEnabled];
            if ((remoteMicPN != null) && (remoteMicPN.Position == 1))
            {
                audioStreamingOff = true;
            }

            IAdjustment miniMobilePN = instrument.Adjustments[InstrumentAdjustment.MiniMobileEnabled];
            if ((miniMobilePN != null) && (miniMobilePN.Position == 1))
            {
                audioStreamingOff = true;
            }

            if (!audioStreamingOff)
            {
                //So if we have a No wireless condition then if we have a turn off condition turn off.
                //if  audio streaming on and we have override on, leave audio streaming.
                IAdjustment audioStreaming = instrument.Adjustments[InstrumentAdjustment.AudioStreamingEnabled];
                if ((audioStreaming != null) && (audioStreaming.Position == 1))
                {
                    IMemory fittingMemory = instrument.GetMemory(memoryIndex);
                    IAdjustment audioStreamingMemOverrideAdjustment = fittingMemory.Adjustments[MemoryAdjustment.AudioStreamingOverrideEnabled];
                    // A missing override adjustment leaves streaming as it is.
                    if ((audioStreamingMemOverrideAdjustment != null) && (audioStreamingMemOverrideAdjustment.Position != 1))
                    {
                        audioStreamingOff = true;
                    }
                }
            }

            if (audioStreamingOff)
            {
                IMemory fittingMemory = instrument.GetMemory(memoryIndex);
                if (fittingMemory.Adjustments[MemoryAdjustment.AudioStreamingMicrophoneEnabledPerMemory] != null)
                {
                    CommonAdjustmentFunctions.SetAudioStreamingMicEnabledToDefault(fittingMemory, null);
                }
            }
        }

        /// <summary>
        /// Saves and zeroes roll-off, directionality plus and directionality in that order, each
        /// only if present; ExecuteTargetFitRules restores them.
        /// </summary>
        protected void TurnDirectionalityOff(IAudiologyInstrument instrument, int memoryIndex)
        {
            IMemory memory = instrument.GetMemory(memoryIndex);
            IAdjustment directionalLowFrtequenyRollOffAdjustment = memory.Adjustments[MemoryAdjustment.DirectionalLowFrequencyRollOff];
            if (directionalLowFrtequenyRollOffAdjustment != null)
            {
                m_directionalityRollOffPreviousPosition = directionalLowFrtequenyRollOffAdjustment.Position;
                PerformAdjustment(directionalLowFrtequenyRollOffAdjustment, 0);
            }
            IAdjustment directionalityPlus = memory.Adjustments[MemoryAdjustment.DirectionalityPlus];
            if (directionalityPlus != null)
            {
                m_directionalityPlusPreviousPosition = directionalityPlus.Position;
                PerformAdjustment(directionalityPlus, 0);
            }
            IAdjustment directionality = memory.Adjustments[MemoryAdjustment.Directionality];
            if (directionality != null)
            {
                m_directionalityPreviousPosition = directionality.Position;
                PerformAdjustment(directionality, 0);
            }
        }

        /// <summary>
        /// Marks the memory for linear threshold spectrum and automatic expansion; fitting memory 0
        /// also clears the aid's test mode.
        /// </summary>
        protected virtual void SetFittingMDA(IAudiologyInstrument instrument, int Memory)
        {
            var fitting = (IFittingMdaV1)instrument.FittingMDA;
            fitting.SetMemoryThresholdSpectrumType(Memory, (int)ThresholdSpectrumType.LinearSpectrum);
            fitting.SetMemoryExpansionMode(Memory, (int)ExpansionMode.AutoMatic);

            if (fitting.AidInTestMode && Memory == 0)
            {
                fitting.AidInTestMode = false;
            }
        }

        /// <summary>
        /// Fits the memory and, when it is linked, every linked memory, each once because a set
        /// holds the indices. Links are cleared while fitting and re-added in the finally, even on
        /// failure.
        /// </summary>
        private void ExecuteTinnitusTargetFit(IAudiologyInstrument instrument, int memoryIndex, BestFitPreferences bestFitPref)
        {
            var memIndicesToFit = new HashSet<int> { memoryIndex };

            List<IMemory> linkMemories = new List<IMemory>();

            // Linked memories are unlinked while each is fitted alone, then relinked in the
            // finally.
            if (instrument.Memories.LinkedMemories.Any(m => m.MemoryIndex == memoryIndex))
            {
                linkMemories.AddRange(instrument.Memories.LinkedMemories);
                linkMemories.ForEach(m => memIndicesToFit.Add(m.MemoryIndex));

                instrument.Memories.LinkedMemories.Clear();
            }

            try
            {
                foreach (var memIndex in memIndicesToFit)
                {
                    ExecuteFeatureBasedRules(instrument, memIndex, bestFitPref.PediatricGroup, bestFitPref.TinnitusTargetFitOnly);
                }
            }
            finally
            {
                instrument.Memories.LinkedMemories.AddRange(linkMemories);
            }
        }

        /// <summary>
        /// Restores each saved directionality and expansion position whose adjustment exists, then
        /// clears the saved value; a missing adjustment keeps its saved value.
        /// </summary>
        private void ExecuteTargetFitRules(IAudiologyInstrument instrument, int memoryIndex)
        {
            var memory = instrument.GetMemory(memoryIndex);

            var directionalLFROAdjustment = memory.Adjustments[MemoryAdjustment.DirectionalLowFrequencyRollOff];
            var directionalityAdjustment = memory.Adjustments[MemoryAdjustment.Directionality];
            var directionalityPlusAdjustment = memory.Adjustments[MemoryAdjustment.DirectionalityPlus];
            if (directionalityAdjustment != null && m_directionalityPreviousPosition != null)
            {
                if (directionalityAdjustment.Position != m_directionalityPreviousPosition.Value)
                {
                    PerformAdjustment(directionalityAdjustment, m_directionalityPreviousPosition.Value);
                }
                m_directionalityPreviousPosition = null;
            }
            if (directionalityPlusAdjustment != null && m_directionalityPlusPreviousPosition != null)
            {
                if (directionalityPlusAdjustment.Position != m_directionalityPlusPreviousPosition.Value)
                {
                    PerformAdjustment(directionalityPlusAdjustment, m_directionalityPlusPreviousPosition.Value);
                }
                m_directionalityPlusPreviousPosition = null;
            }
            if (directionalLFROAdjustment != null && m_directionalityRollOffPreviousPosition != null)
            {
                if (directionalLFROAdjustment.Position != m_directionalityRollOffPreviousPosition.Value)
                {
                    PerformAdjustment(directionalLFROAdjustment, m_directionalityRollOffPreviousPosition.Value);
                }
                m_directionalityRollOffPreviousPosition = null;
            }

            var expansionAdjustment = memory.Adjustments[MemoryAdjustment.QuietGainReduction] ?? memory.Adjustments[MemoryAdjustment.Expansion];
            if (expansionAdjustment != null && m_expansionPreviousPosition != null)
            {
                if (expansionAdjustment.Position != m_expansionPreviousPosition.Value)
                {
                    PerformAdjustment(expansionAdjustment, m_expansionPreviousPosition.Value);
                }
                m_expansionPreviousPosition = null;
            }
        }

        private void ClearAdjustmentPreviousPositionCache()
        {
            m_directionalityPreviousPosition = null;
            m_directionalityPlusPreviousPosition = null;
            m_directionalityRollOffPreviousPosition = null;
            m_expansionPreviousPosition = null;
        }

        protected void ExecuteBestFitRules(IAudiologyInstrument instrument, int memoryIndex, PediatricGroup pediatricGroup, BestFitFitting bestFitFitting, Curve audiogram, AudiogramCurve otherSideACAudiogramCurve)
        {
            // Order: memory rules, instrument rules, beep levels, CROS/BiCROS mode, indicators.
            ExecuteMemoryAdjustmentBestFitRules(instrument, memoryIndex, pediatricGroup, audiogram, otherSideACAudiogramCurve);

            ExecuteInstrumentAdjustmentBestFitRules(instrument, pediatricGroup, bestFitFitting);

            // memoryIndex converts to a non-null int?, so the per-memory beep path is taken.
            ExecuteBeepToneLevelBestFitRules(instrument, memoryIndex, null, pediatricGroup);

            ExecuteCrosBiCrosAdjustmentBestFitRules(instrument, memoryIndex);

            ExecuteIndicatorBestFitRules(instrument, memoryIndex);
        }

        /// <summary>
        /// On BR devices, resets the indicator phrase for this memory to the default for its
        /// environment when the indicator exists.
        /// </summary>
        private void ExecuteIndicatorBestFitRules(IAudiologyInstrument instrument, int memoryIndex)
        {
            if (instrument.Has(AudiologyFeature.BrDevice))
            {
                var id = IndicatorIDExtensions.FromMemoryIndex(memoryIndex);
                if (instrument.IndicatorMgr.Indicators.Keys.Contains(id))
                {
                    (instrument.IndicatorMgr.Indicators[id]?.Frequency as IMemoryVoicePhraseAdjustment)?.SetDefaultIndicatorForMemoryCurrentEnvironment();
                }
            }
        }

        /// <summary>
        /// Sets BiCROS on CROS/BiCROS devices unless the memory lacks the mode adjustment or is in
        /// a hearing-aid-only environment.
        /// </summary>
        private void ExecuteCrosBiCrosAdjustmentBestFitRules(IAudiologyInstrument instrument, int memoryIndex)
        {
            if (instrument.CrosBiCrosDeviceType == CrosBiCrosDeviceType.None)
            {
                return;
            }

            var memory = instrument.GetMemory(memoryIndex);

            var memoryAdjustment = memory.Adjustments[MemoryAdjustment.CrosBiCrosMode] as HIACrosBiCrosAdjustment;

            if (memoryAdjustment == null)
            {
                return;
            }

            if (CommonAdjustmentFunctions.Tesla.HearingAidOnlyEnvironments.Contains(memory.MemoryEnvironment))
            {
                return;
            }

            memoryAdjustment.Position = (int)CrosType.BiCros;
        }

        private void ExecuteMemoryAdjustmentBestFitRules(IAudiologyInstrument instrument, int memoryIndex, PediatricGroup pediatricGroup, Curve audiogram, AudiogramCurve otherSideACAudiogramCurve)
        {
            base.ExecuteMemoryAdjustmentBestFitRules(instrument, memoryIndex, pediatricGroup);
            ExecuteWirelessMemoryAdjustmentBestFitRules(instrument, memoryIndex);

            ExecuteFeatureBasedRules(instrument, memoryIndex, pediatricGroup, false);
        }

        private void ExecuteWirelessMemoryAdjustmentBestFitRules(IAudiologyInstrument instrument, int memoryIndex)
        {
            // On binaural sync devices the memory's streaming override goes to 0 when present and
            // enabled.
            if (instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.BinauralSync))
            {
                IAdjustment adj = instrument.GetMemory(memoryIndex).Adjustments["AudioStreamingOverrideEnabled"];
                if (adj != null && adj.Enabled)
                {
                    adj.Position = 0;
                }
            }
        }

        private static void ExecuteFeatureBasedRules(IAudiologyInstrument instrument, int memoryIndex, PediatricGroup pediatricGroup, bool tinnitusTargetMatch)
        {
        }

        private static void ExecuteAutoAcclimatizationPreFitRules(IAudiologyInstrument instrument, PediatricGroup pediatricGroup, ExperienceManagerChangeType changeType)
        {
        }

        private static void ExecuteAutoAcclimatizationPostFitRules(IAudiologyInstrument instrument, PediatricGroup pediatricGroup)
        {
            if (!instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.AutoAcclimatization))
            {
                return;
            }

            var tatraInstrument = (TatraInstrument)instrument;
        }

        /// <summary>
        /// Without an audiogram translation is turned off. Otherwise a spatial hearing candidate
        /// gets spatial hearing on and translation untouched; a normal or borderline translation
        /// candidate gets translation on with its range; anything else gets both off. Nothing runs
        /// for non-acoustic memories or devices without translation.
        /// </summary>
        private void ExecuteSpatialHearingAndFrequencyTranslationBestFitRules(IAudiologyInstrument instrument, int memoryIndex, Curve audiogram, PediatricGroup pediatricGroup, AudiogramCurve otherSideACAudiogramCurve)
        {
            var memory = instrument.GetMemory(memoryIndex);
            if (memory.MemoryEnvironmentType == MemoryEnvironmentType.NonAcoustic)
            {
                return;
            }

            IAdjustment frequencyTranslationAdjustment = memory.Adjustments[MemoryAdjustment.FrequencyTranslationEnabled];
            if (instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.FrequencyTranslation))
            {
                var frequencyTranslationEnabled = (HIAFrequencyTranslationEnabledAdjustment)frequencyTranslationAdjustment;

                // With no audiogram, translation is turned off while briefly enabled so the writes
                // take effect, and then it is disabled.
                if (audiogram == null)
                {
                    frequencyTranslationEnabled.SetEnabledState(true);
                    UpdateBestFitFrequencyTranslationAdjustments(false, false, instrument, memoryIndex);
                    frequencyTranslationEnabled.SetEnabledState(false);
                    return;
                }

                var insideFittingFormula = ((IFittingMdaV1)instrument.FittingMDA).FittingFormula;
                var otherSideInstrument = instrument.GetOtherSideInstrument();
                // Without another side the outside formula is Unknown here, unlike in
                // WillFrequencyTranslationBeTurnedOn.
                var outsideFittingFormula = otherSideInstrument != null ? ((IFittingMdaV1)otherSideInstrument.FittingMDA).FittingFormula : FittingFormula.Unknown;

                if (CommonAdjustmentFunctions.Tesla.DoesCurrentInstrumentStateSupportSpatialHearing(instrument, memoryIndex) &&
                    CommonFunctions.IsSpatialHearingBestFitCandidate(audiogram, pediatricGroup, otherSideACAudiogramCurve, insideFittingFormula, outsideFittingFormula))
                {
                    ExecuteSpatialHearingRules(true, instrument, memoryIndex);
                    return;
                }

                // The enabled state is set on before any of the branches below writes translation
                // positions.
                frequencyTranslationEnabled.SetEnabledState(true);

                if (FrequencyTranslation.IsNormalBestFitCandidate(audiogram, pediatricGroup, otherSideACAudiogramCurve, insideFittingFormula, outsideFittingFormula))
                {
                    UpdateBestFitFrequencyTranslationAdjustments(true, false, instrument, memoryIndex);
                    return;
                }

                if (FrequencyTranslation.IsBorderlineBestFitCandidate(audiogram, pediatricGroup, otherSideACAudiogramCurve, insideFittingFormula, outsideFittingFormula))
                {
                    UpdateBestFitFrequencyTranslationAdjustments(true, true, instrument, memoryIndex);
                    return;
                }

                UpdateBestFitFrequencyTranslationAdjustments(false, false, instrument, memoryIndex);
                ExecuteSpatialHearingRules(false, instrument, memoryIndex);
            }
        }

        /// <summary>
        /// Turning spatial hearing on also sets MusicAdaptation to 0 when present.
        /// </summary>
        private void ExecuteSpatialHearingRules(bool turnOnSha, IAudiologyInstrument ai, int memoryIndex)
        {
            var spatialHearingAdjustment = ai?.GetMemory(memoryIndex)?.Adjustments[MemoryAdjustment.SpatialHearingEnabled];
            if (spatialHearingAdjustment != null)
            {
                spatialHearingAdjustment.Position = turnOnSha ? 1 : 0;

                if (turnOnSha)
                {
                    var musicAdaptationAdjustment = ai?.GetMemory(memoryIndex).Adjustments["MusicAdaptation"];
                    if (musicAdaptationAdjustment != null)
                    {
                        musicAdaptationAdjustment.Position = 0;
                    }
                }
            }
        }

        private void UpdateBestFitFrequencyTranslationAdjustments(bool ftOn, bool borderlineCandidate, IAudiologyInstrument ai, int memoryIndex)
        {
            var memory = ai.GetMemory(memoryIndex);
            IAdjustment enabledAdjustment = memory.Adjustments[MemoryAdjustment.FrequencyTranslationEnabled];
            IAdjustment gainAdjustment = memory.Adjustments["FrequencyTranslationGain"];
            IAdjustment rangeAdjustment = memory.Adjustments["FrequencyTranslationRange"];

            // Turning on needs ftOn and a TargetAudience other than "VA"; otherwise gain, range
            // and enabled go to 0 in that order.
            if (ftOn && Zenrovio.Translation.TranslationManager.TargetAudience != "VA")
            {
                // Borderline and normal candidates differ only in the range position.
                if (borderlineCandidate)
                {
                    enabledAdjustment.Position = 1;
                    gainAdjustment.Position = FrequencyTranslation.BestFitGainPosition;
                    rangeAdjustment.Position = FrequencyTranslation.BestFitBorderlineCandidateRangePosition;
                    return;
                }

                enabledAdjustment.Position = 1;
                gainAdjustment.Position = FrequencyTranslation.BestFitGainPosition;
                rangeAdjustment.Position = FrequencyTranslation.BestFitNormalCandidateRangePosition;
                return;
            }

            gainAdjustment.Position = 0;
            rangeAdjustment.Position = 0;
            enabledAdjustment.Position = 0;
        }

        /// <summary>
        /// Loads the stored best-fit parameter set for this configuration into the engineering
        /// instrument, fetching from the data layer once per key. Each string has MECO or threshold
        /// nodes removed where the firmware or MEMPO calls for it, then is deserialized.
        /// </summary>
        protected static void LoadBestFitParameters(IAudiologyInstrument instrument, int memoryIndex)
        {
            string[] parameterSet;

            var cfg = instrument.Definition.AudiologyInstrumentConfig;
            var engi = ((HIAInstrument)instrument).EngineeringInstrument;
            string fwConfigString = GetFWConfigString(engi);

            // The key combines memory index, product family, style, matrix output, gain and slope,
            // design group, circuit feature package and firmware config string, so any difference
            // fetches a new set.
            string key = string.Format(CultureInfo.InvariantCulture, "MEMORYINDEX:" + "{0}," +
                                                                     "PRODUCTFAMILY:" + "{1}," +
                                                                     "STYLE:" + "{2}," +
                                                                     "MATRIX:" + "{3}-{4}-{5}," +
                                                                     "DESIGNGROUP:" + "{6}," +
                                                                     "CIRCUITFEATUREPACKAGEID:" + "{7}," +
                                                                     "FWConfig:" + "{8}",
                                                                        memoryIndex,
                                                                        cfg.ProductFamilyID,
                                                                        cfg.StyleID,
                                                                        cfg.Matrix.Output,
                                                                        cfg.Matrix.Gain,
                                                                        cfg.Matrix.Slope,
                                                                        cfg.DesignGroupID,
                                                                        cfg.CircuitFeaturePackageID,
                                                                        fwConfigString);





            // The cache is shared across all instances and threads. It is filled under the lock,
            // and a key is never removed.
            lock (m_bestFitParameterSetCache_Lock)
            {
                // The check and Add happen under the lock, so two threads with the same key fetch
                // once and Add never meets a duplicate key.
                if (!m_bestFitParameterSetCache.ContainsKey(key))
                {
                    parameterSet = ((IAudiologyParametersData)new AudiologyDataFactory().Create("IAudiologyParametersData")).GetBestFitParameterSet(
                        memoryIndex,
                        cfg.ProductFamilyID,
                        cfg.StyleID,
                        cfg.Matrix.Output,
                        cfg.Matrix.Gain,
                        cfg.Matrix.Slope,
                        cfg.DesignGroupID,
                        cfg.CircuitFeaturePackageID,
                        fwConfigString);

                    m_bestFitParameterSetCache.Add(key, parameterSet);
                }
            }
            // Read outside the lock; the entry was added above and is never removed.
            parameterSet = m_bestFitParameterSetCache[key];

            // update the instrument's parameters with the parameter set
            foreach (string s in parameterSet)
            {
                var ps = s;

                // The node removals are applied to each string before it is deserialized.
                if (HIAInstrumentBuilder.IsEvanstonFirmwareVersionOrHigher(instrument))
                {
                    // Remove dynamic domain for any platform on evanston or higher
                    Dictionary<string, string> dictMECORemoval = CommonFunctions.GetMECORemovalList();
                    ps = engi.RemoveNodesFromParameterString(ps, dictMECORemoval);
                }

                if (instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.MaximumOutputMEMPO))
                {
                    Dictionary<string, string> dictThresholdRemoval = CommonFunctions.GetThresholdRemovalList();
                    ps = engi.RemoveNodesFromParameterString(ps, dictThresholdRemoval);
                }

                engi.DeserializeParameters(ps);
            }

            // Joule firmware gets two fixed MOCL output parameters after deserialization, so they
            // override the loaded set.
            if (instrument.Definition.AudiologyInstrumentConfig.Firmware == Firmware.Joule)
            {
                // We need to set a couple of standard production values to
                //assist in OCL translation.
                var mem = CommonAdjustmentFunctions.GetFirmwareMemory(memoryIndex);

                ((HIAInstrument)instrument).SetParamValue(mem, ParamIdentifier.MOCL_OutputMin, -10);
                ((HIAInstrument)instrument).SetParamValue(mem, ParamIdentifier.MOCL_OutputNominal, 3);
            }

            // The database version is recorded on a version-1 fitting MDA as the parameter set
            // version.
            var dbAccess = (IAudiologyGeneralData)new AudiologyDataFactory().Create("IAudiologyGeneralData");
            if (dbAccess != null)
            {
                DBVersion dbVersion = dbAccess.GetDatabaseVersion();
                if (instrument.FittingMDA is IFittingMdaV1)
                {
                    (instrument.FittingMDA as IFittingMdaV1).BestFitParameterSetVersion = dbVersion.VersionID;
                }
            }
        }

        /// <summary>
        /// Example: min 80, max 120 and value 125 write 120; value 70 writes 80.
        /// </summary>
        private static void SetOCLValueCheckMinAndMax(double value, MemoryTypeID eCurrentMemory, int channelIndex, HIAInstrument inst)
        {
            // Limits are read from channel 0 and used for every channel.
            var min = inst.GetMinValue(eCurrentMemory, ParamIdentifier.MaximumOutputATC, 0);
            var max = inst.GetMaxValue(eCurrentMemory, ParamIdentifier.MaximumOutputATC, 0);

            if (value < min)
            {
                value = min;
            }

            if (value > max)
            {
                value = max;
            }

            inst.SetParamValue(eCurrentMemory, ParamIdentifier.MaximumOutputATC, channelIndex, value);
        }



        /// <summary>
        /// This should only be used for pre Tesla models and will be deleted once we are not interested in supporting super old firmware/instrument
        /// </summary>
        /// <param name="ai"></param>
        /// <param name="memoryIndex"></param>
        /// <returns></returns>
        protected static bool ApplyOCLDistortionLimits(IAudiologyInstrument ai, int memoryIndex)
        {
            //Lets return without making changes if the limits are not needed so other device support can be added by updating the feature flag.
            if (ai.Definition.SupportsAudiologyFeature(AudiologyFeature.MaxHardSaturation))
            {
                return false;
            }

            // Lowers a channel's max output to the most restrictive negative OCL limit among its
            // DSP channels when current output is above it; skipped on hard-saturation devices.
            // Example: limits -3 and -1 give -3; current values -5 and -2 give loudest -2, so the
            // channel is set to -3.
            bool instrumentChanged = false;
            var memoryID = CommonAdjustmentFunctions.GetFirmwareMemory(memoryIndex);
            var gainOclLimitPos = new CurveData().GetBestFitOCLLimit(ai.Definition.AudiologyInstrumentConfig, ai.Model.AcousticPlumbingItem);

            foreach (HIAChannel channel in ai.GetMemory(memoryIndex).Channels)
            {
                var restrictedMaxOutputAdjustment = (TatraMaxOutputAdjustment)channel.Adjustments[ChannelAdjustment.MaxOutput];

                //find the most restricted position in the channel.
                var mostRestrictedPositionInChannel = 0.0;
                foreach (HIAChannelFrequency hiaChannelFrequency in channel.DSPChannels)
                {
                    mostRestrictedPositionInChannel = Math.Min(mostRestrictedPositionInChannel,
                        gainOclLimitPos[hiaChannelFrequency.ChannelIndex]);
                }

                // The search starts at 0, so only negative limits can restrict, and limits within
                // 0.1 of 0 are ignored.
                if (mostRestrictedPositionInChannel < -0.1)
                {
                    //find the 'loudest' spot.
                    var loudestPositionInChannel = Double.MinValue;
                    foreach (HIAChannelFrequency hiaChannelFrequency in channel.DSPChannels)
                    {
                        loudestPositionInChannel = Math.Max(loudestPositionInChannel, ((HIAInstrument)ai).GetParamValue(memoryID, ParamIdentifier.MaximumOutputATC, hiaChannelFrequency.ChannelIndex));
                    }

                    if (loudestPositionInChannel > mostRestrictedPositionInChannel)
                    {
                        restrictedMaxOutputAdjustment.SetToValueDirectly(mostRestrictedPositionInChannel, channel.ChannelIndex);
                        instrumentChanged = true;
                    }
                }
            }

            return instrumentChanged;
        }

        /// <summary>
        /// Needs the non-acoustic feature and a registered variable provider.
        /// </summary>
        public override bool IsNonAcousticBestFitRequired(IAudiologyInstrument instrument)
        {
            return instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.NonAcousticTargetMatch)
                && instrument.ExternalServices.GetService<INonAcousticTargetMatchVariableProvider>() != null;
        }

        public override Target GetStarNormalTarget(IAudiologyInstrument instrument)
        {
            INonAcousticTargetMatchVariableProvider variableProvider = instrument.ExternalServices.GetService<INonAcousticTargetMatchVariableProvider>();

            int starNormalMemoryIndex = instrument.FindStarNormalMemoryIndex();

            // The acoustic target comes from the Star-Normal memory; the provider is passed even
            // when GetService found none.
            return SpecialTargetMatchProcessor.GetAcousticTarget(instrument, starNormalMemoryIndex, variableProvider);
        }
    }
}
