/*
 * Builds level-versus-frequency curves in dB for speech, music and noise stimuli, and moves them
 * between third-octave and 100 Hz-spaced frequency sets. Instance methods take their target
 * frequency grids from the injected frequency set provider and resample through
 * SpectralConverter.ConvertFrequencySet or Curve.SpectralConvert. A fixed third-octave-to-100 Hz
 * correction table is filled lazily into a static curve under m_conversionLock, and its negation
 * gives the reverse correction. Several results are cached, some in static fields shared by every
 * instance and some per instance. Level-specific methods shift a 70 dB reference spectrum by
 * inputLevel - 70.
 */
using System.Collections.Generic;
using System.Linq;
using Zenrovio.Framework;
using static Zenrovio.Dormerex.Audiology.Corrections;

namespace Zenrovio.Dormerex.Audiology
{
    /// <summary>
    /// Holds the provider for its own grids. Static caches are built from whichever provider first
    /// fills them and are then reused by all instances.
    /// </summary>
    public class TatraCorrections
    {
        /// <summary>
        /// Supplies the frequency grids that instance methods resample onto. Static caches filled
        /// through it are shared with later instances that may hold a different provider.
        /// </summary>
        private readonly IFrequencySetProvider _frequencySetProvider;

        public TatraCorrections(IFrequencySetProvider frequencySetProvider)
        {
            _frequencySetProvider = frequencySetProvider;
        }

        /// <summary>
        /// Fixed 21-point curve pairing each frequency with a level. A new Curve is built on every
        /// access, so callers can modify it freely.
        /// </summary>
        public static Curve CICForDSL5
        {
            get
            {
                return new Curve(new[] { 200, 250, 315, 400, 500, 630, 750, 800, 1000, 1250, 1500, 1600, 2000, 2500, 3000, 3150, 4000, 5000, 6000, 6300, 8000 },
                                 new[] { 2.9, 1.9, 5.017, 3.49, 4.0, 4.877, 5.2, 5.713, 5.8, 4.644, 6.1, 7.494, 6.1, 6.451, 6.6, 7.682, 7.7, 6.367, 8.4, 8.9, 7.9 });
            }
        }

        /// <summary>
        /// Guards the two bandwidth conversion tables and the cached 70 dB speech curves. C# lock
        /// is reentrant on the same thread, so the nested locking between these methods cannot
        /// deadlock.
        /// </summary>
        static readonly object m_conversionLock = new object();
        /// <summary>
        /// Static table of per-frequency dB corrections on a 100-10000 Hz grid in 100 Hz steps. It
        /// is treated as unfilled while Count is zero or less and is filled once by
        /// SetThirdOctaveTo100HzBandwidthConversionData.
        /// </summary>
        static readonly Curve m_thirdOctaveTo100HzBandwidthConversion = new Curve(80);
        /// <summary>
        /// Static negation of the table above, built lazily from it. For example, 1000 Hz holds
        /// +3.632 because the forward table holds -3.632.
        /// </summary>
        static readonly Curve m_100HzToThirdOctaveBandwidthConversion = new Curve(80);
        /// <summary>
        /// Static cache for GetSpeechNarrowBand, guarded by its own lock. It is treated as unfilled
        /// while Count is zero or less.
        /// </summary>
        static Curve m_speechOffsetsForTargetNarrowChannel = new Curve(88);
        static readonly object m_speechOffsetsForTargetNarrowChannel_Lock = new object();
        /// <summary>
        /// Third-octave keys that DSLv5SpeechSpectrumHundredHz70dBOverall removes after
        /// interpolation, leaving only the 100 Hz grid. Keys 125 and 160 are never added there, so
        /// removing them has nothing to take out.
        /// </summary>
        static readonly int[] _keysToRemoveFromThirdOctave = new[] { 125, 160, 250, 315, 630, 1250, 3150 };

        /// <summary>
        /// Returns 80 frequencies from 100 to 8000 Hz in 100 Hz steps. A new array is built on each
        /// access.
        /// </summary>
        static int[] GetHighResolutionFrequencies
        {
            get { return new[] { 100, 200, 300, 400, 500, 600, 700, 800, 900, 1000, 1100, 1200, 1300, 1400, 1500, 1600, 1700, 1800, 1900, 2000, 2100, 2200, 2300, 2400, 2500, 2600, 2700, 2800, 2900, 3000, 3100, 3200, 3300, 3400, 3500, 3600, 3700, 3800, 3900, 4000, 4100, 4200, 4300, 4400, 4500, 4600, 4700, 4800, 4900, 5000, 5100, 5200, 5300, 5400, 5500, 5600, 5700, 5800, 5900, 6000, 6100, 6200, 6300, 6400, 6500, 6600, 6700, 6800, 6900, 7000, 7100, 7200, 7300, 7400, 7500, 7600, 7700, 7800, 7900, 8000 }; }
        }


        /// <summary>
        /// Resamples an arbitrary curve onto the provider's
        /// Audiometric100HzThirdOctaveCurveFrequencies. ExtrapolateIfNecessary is passed for both
        /// extension arguments, so points outside the input's range are extrapolated rather than
        /// left empty. The input curve is not changed.
        /// </summary>
        public Curve ExtrapolateToFull3rdOctave(Curve input)
        {
            var frequencies = input.Keys.ToArray();
            var values = input.Values.ToArray();

            double[] data = SpectralConverter.ConvertFrequencySet(
                frequencies, values, _frequencySetProvider.Audiometric100HzThirdOctaveCurveFrequencies,
                ExtensionMethod.ExtrapolateIfNecessary, ExtensionMethod.ExtrapolateIfNecessary);

            return new Curve(_frequencySetProvider.Audiometric100HzThirdOctaveCurveFrequencies, data);
        }

        /// <summary>
        /// Scales the fixed third-octave speech spectrum to inputLevel by adding inputLevel - 70 to
        /// every band. For example, 65 gives -5, so 55.5 becomes 50.5. The result is then resampled
        /// onto the audiometric grid through ExtrapolateToFull3rdOctave.
        /// </summary>
        public Curve GetSpeechLTASSInThirdOctaves(int inputLevel)
        {
            var values = AverageSpeechSpectrumThirdOctave.Values.ToArray();
            for (int i = 0; i < AverageSpeechSpectrumThirdOctave.Count; i++)
            {
                values[i] += inputLevel - 70;
            }

            // Rebuilds the curve on ThirdOctaveCurveFrequencies. The values array came from that
            // same grid, so its positions match.
            return ExtrapolateToFull3rdOctave(new Curve(_frequencySetProvider.ThirdOctaveCurveFrequencies, values));
        }

        /// <summary>
        /// Picks a third-octave input spectrum by level. 50 falls back to speech scaled to 50 dB,
        /// 65 and 80 use the soft and loud music spectra, and any other level throws
        /// NotSupportedException.
        /// </summary>
        internal Curve MusicSpectrumInThirdOctaves(int inputLevel, IFrequencySetProvider frequencySetProvider)
        {
            switch (inputLevel)
            {
                case 50:
                    return GetSpeechLTASSInThirdOctaves(inputLevel);
                case 65:
                    return MusicSoftSpectrumThirdOctave(frequencySetProvider);
                case 80:
                    return MusicLoudSpectrumThirdOctave(frequencySetProvider);
                default:
                    throw new System.NotSupportedException("Music spectrum not support for input level " + inputLevel);
            }
        }

        /// <summary>
        /// Per-instance cache with no locking. Once it is set, later calls ignore the provider
        /// argument.
        /// </summary>
        private Curve _musicLoudSpectrumThirdOctave;

        /// <summary>
        /// Converts the loud 100 Hz music spectrum to third-octave levels by adding the reverse
        /// bandwidth correction, resampled onto the spectrum's own keys without extrapolation. For
        /// example, a 1000 Hz value gains 3.632 dB. The cached instance itself is returned, so
        /// every caller shares it.
        /// </summary>
        private Curve MusicLoudSpectrumThirdOctave(IFrequencySetProvider frequencySetProvider)
        {
            if (_musicLoudSpectrumThirdOctave == null)
            {
                var lo100 = MusicLoudSpectrum100Hz(frequencySetProvider);
                Curve conversion = Curve.SpectralConvert(Get100HzToThirdOctaveBandwidthConversionTransferFunction(), lo100.Keys.ToArray(), ExtensionMethod.ExtrapolateNone);
                _musicLoudSpectrumThirdOctave = conversion.AddCurve(lo100);
            }

            return _musicLoudSpectrumThirdOctave;
        }

        /// <summary>
        /// Per-instance cache with no locking. Once it is set, later calls ignore the provider
        /// argument.
        /// </summary>
        private Curve _musicSoftSpectrumThirdOctave;

        /// <summary>
        /// Same conversion as the loud variant, applied to the soft 100 Hz music spectrum. The
        /// cached instance is returned directly.
        /// </summary>
        private Curve MusicSoftSpectrumThirdOctave(IFrequencySetProvider frequencySetProvider)
        {
            if (_musicSoftSpectrumThirdOctave == null)
            {
                var lo100 = MusicSoftSpectrum100Hz(frequencySetProvider);
                Curve conversion = Curve.SpectralConvert(Get100HzToThirdOctaveBandwidthConversionTransferFunction(), lo100.Keys.ToArray(), ExtensionMethod.ExtrapolateNone);
                _musicSoftSpectrumThirdOctave = conversion.AddCurve(lo100);
            }

            return _musicSoftSpectrumThirdOctave;
        }

        /// <summary>
        /// Scales the 17-point DSL speech levels by inputLevel - 70 and resamples them onto the
        /// audiometric grid, extrapolating at both ends. The values are paired by position with the
        /// local frequency array, so the order of AverageSpeechForDSL5.Values must match it.
        /// </summary>
        public Curve GetSpeechForDSL5(int inputLevel)
        {
            var frequencies = new[] { 200, 250, 315, 400, 500, 630, 800, 1000, 1250, 1600, 2000, 2500, 3150, 4000, 5000, 6300, 8000 };
            var values = AverageSpeechForDSL5.Values.ToArray();
            for (int i = 0; i < AverageSpeechForDSL5.Count; i++)
            {
                values[i] += inputLevel - 70;
            }

            var data = SpectralConverter.ConvertFrequencySet(frequencies, values,
                                                             _frequencySetProvider.Audiometric100HzThirdOctaveCurveFrequencies,
                                                             ExtensionMethod.ExtrapolateIfNecessary,
                                                             ExtensionMethod.ExtrapolateIfNecessary);

            return new Curve(_frequencySetProvider.Audiometric100HzThirdOctaveCurveFrequencies, data);
        }

        /// <summary>
        /// Static cache of the 70 dB third-octave speech curve built from the 100 Hz Byrne
        /// spectrum. It is filled under m_conversionLock and returned only as clones.
        /// </summary>
        static Curve _speechSpectrum3rdOctaveCurve = null;

        /// <summary>
        /// Lazily resamples NarrowBandCorrections.Table onto the audiometric grid, extrapolating at
        /// both ends, and caches it statically. The instance's own provider decides the grid only
        /// for the first caller. The cached curve itself is returned, not a clone.
        /// </summary>
        public Curve GetSpeechNarrowBand()
        {
            lock (m_speechOffsetsForTargetNarrowChannel_Lock)
            {
                if (m_speechOffsetsForTargetNarrowChannel.Count <= 0)
                {
                    var table = NarrowBandCorrections.Table;
                    var data = SpectralConverter.ConvertFrequencySet(table.Keys.ToArray(), table.Values.ToArray(),
                                                                     _frequencySetProvider.Audiometric100HzThirdOctaveCurveFrequencies,
                                                                     ExtensionMethod.ExtrapolateIfNecessary,
                                                                     ExtensionMethod.ExtrapolateIfNecessary);
                    m_speechOffsetsForTargetNarrowChannel = new Curve(_frequencySetProvider.Audiometric100HzThirdOctaveCurveFrequencies);
                    m_speechOffsetsForTargetNarrowChannel.TransferValuesIn(_frequencySetProvider.Audiometric100HzThirdOctaveCurveFrequencies, data);
                }

                return m_speechOffsetsForTargetNarrowChannel;
            }
        }

        /// <summary>
        /// Builds a curve on the provider's third-octave grid from 21 fixed levels. Take trims the
        /// levels to the grid length, so a shorter grid gets only the leading values. A new curve
        /// is built on every access.
        /// </summary>
        public Curve AverageSpeechSpectrumThirdOctave
        {
            get
            {
                var values = new[] { 55.5, 56.6, 57.8, 58.9, 59.8, 60.9, 62.1, 62.1, 60.5, 56.8, 53.7, 53.0, 52.0, 48.7, 48.1, 46.8, 45.6, 44.5, 44.3, 43.7, 43.4 };

                var ret = new Curve(_frequencySetProvider.ThirdOctaveCurveFrequencies);
                ret.TransferValuesIn(_frequencySetProvider.ThirdOctaveCurveFrequencies,
                                     values.Take(_frequencySetProvider.ThirdOctaveCurveFrequencies.Length).ToArray());

                return ret;
            }
        }

        /// <summary>
        /// Builds a curve on the provider's full CurveFrequencies grid from 100 fixed levels,
        /// trimmed to FrequencyCount. SpeechSpectrumHundredHz70dBOverall raises it by 20 dB, so the
        /// first point 41.868 becomes 61.868.
        /// </summary>
        public Curve AverageSpeechSpectrum10K100Hz50DbCurve
        {
            get
            {
                var values = new[] { 41.8679985, 42.26800003, 42.16677755, 42.46799928, 41.46800154, 39.43677747, 36.82415923, 34.16800143, 32.03171062, 30.0679996, 29.36901283, 28.69605863, 28.06612134, 27.48091847, 26.91543703, 26.36799979, 25.22144127, 24.12614393, 23.07656074, 22.06799984, 21.73680949, 21.41172528, 21.09220147, 20.77776504, 20.46799994, 20.09338415, 19.72809494, 19.36952692, 19.01813963, 18.67344439, 18.33500185, 18.0298935, 17.75832088, 17.49036342, 17.22675478, 16.9682467, 16.71261621, 16.51765668, 16.21317589, 15.9679997, 15.74627614, 15.52748549, 15.31149149, 15.09816229, 14.88738167, 14.67903449, 14.47301835, 14.26923442, 14.06759024, 13.86799967, 13.77386367, 13.68005869, 13.58757532, 13.49439883, 13.40152073, 13.30892754, 13.21661043, 13.12455988, 13.03276682, 12.94122195, 12.84991789, 12.75884652, 12.66799998, 12.5694468, 12.47250581, 12.37516046, 12.27839184, 12.18218231, 12.08651567, 11.99137735, 11.89775133, 11.8036232, 11.70998025, 11.6168077, 11.52409434, 11.43282771, 11.3409965, 11.24958777, 11.15859246, 11.06800008, 11.06801789, 10.97694652, 10.88609998, 10.7875468, 10.69060581, 10.59326046, 10.49649184, 10.40028231, 10.30461567, 10.20947735, 10.11585133, 10.0217232, 9.928080249, 9.834907699, 9.742194343, 9.650927711, 9.559096504, 9.467687774, 9.376692463, 9.286100078 };

                var ret = new Curve(_frequencySetProvider.FrequencyCount);
                ret.TransferValuesIn(_frequencySetProvider.CurveFrequencies,
                                     values.Take(_frequencySetProvider.FrequencyCount).ToArray());

                return ret;
            }
        }

        /// <summary>
        /// 17-point DSL speech curve, filled by walking freq and levels in step, so both arrays
        /// must keep the same length and order. For example, 250 Hz gets 60.
        /// </summary>
        public static Curve AverageSpeechForDSL5
        {
            get
            {
                var freq = new[] { 200, 250, 315, 400, 500, 630, 800, 1000, 1250, 1600, 2000, 2500, 3150, 4000, 5000, 6300, 8000 };
                var ret = new Curve(freq);
                var levels = new[] { 55.0, 60, 57, 61, 62, 59, 56.5, 55, 54.5, 52.0, 49, 48.0, 46.5, 46.0, 44, 45.5, 45.5 };
                int i = 0;
                foreach (var f in freq)
                {
                    ret[f] = levels[i];
                    i++;
                }
                return ret;
            }
        }

        /// <summary>
        /// Returns a 100 Hz-spaced speech spectrum at the given overall level. Dslio5Rule selects
        /// the DSL curve and ignores the stimulus type; any other formula uses the Byrne curve,
        /// which throws for any type other than Bryne. Both branches return clones, so the level -
        /// 70 shift never touches the caches.
        /// </summary>
        public Curve SpeechSpectrumHundredHzSpecificOverallInput(InputStimuliSpectrumType inputStimuliSpectrumType, double level,
            FittingFormula fittingFormula, IFrequencySetProvider frequencySetProvider)
        {
            Curve curve;
            if (fittingFormula == FittingFormula.Dslio5Rule)
            {
                curve = DSLv5SpeechSpectrumHundredHz70dBOverall();
            }
            else
            {
                curve = SpeechSpectrumHundredHz70dBOverall(inputStimuliSpectrumType, frequencySetProvider);
            }
            curve.AddCurve(level - 70);
            return curve;
        }

        /// <summary>
        /// Per-instance cache with no locking. It is reused by both MusicSpectrumHundredHz and
        /// MusicSoftSpectrumThirdOctave.
        /// </summary>
        private Curve _musicSoftSpectrum100Hz;

        private Curve MusicSoftSpectrum100Hz(IFrequencySetProvider frequencySetProvider)
        {
            // Fills the cache on first use. Concurrent first calls may each build the curve.
            return _musicSoftSpectrum100Hz ?? (_musicSoftSpectrum100Hz = LazyInitMusicSoftSpectrum100Hz(frequencySetProvider));
        }

        /// <summary>
        /// Throws unless the provider's FirmwareBandwidth is 10000. It then loads the named music
        /// input from CurveData and resamples it onto the provider's CurveFrequencies without
        /// extrapolation.
        /// </summary>
        private static Curve LazyInitMusicSoftSpectrum100Hz(IFrequencySetProvider frequencySetProvider)
        {
            if (frequencySetProvider.FirmwareBandwidth != 10000)
            {
                throw new System.NotSupportedException("MECO Music spectrum only implemented for 10 kHz bandwidth.");
            }

            var result = Curve.SpectralConvert(new CurveData().GetMusicInput("MusicSoftSpectrum100Hz", 
                        frequencySetProvider.CurveFrequencies), 
                        frequencySetProvider.CurveFrequencies, ExtensionMethod.ExtrapolateNone);

            return result;
        }

        /// <summary>
        /// Per-instance cache with no locking. It is shared by the 100 Hz and third-octave loud
        /// music paths.
        /// </summary>
        private Curve _musicLoudSpectrum100Hz;

        private Curve MusicLoudSpectrum100Hz(IFrequencySetProvider frequencySetProvider)
        {
            return _musicLoudSpectrum100Hz ?? (_musicLoudSpectrum100Hz = LazyInitMusicLoudSpectrum100Hz(frequencySetProvider));
        }

        /// <summary>
        /// Same rules as the soft loader: the bandwidth must be 10000, the named input comes from
        /// CurveData, and it is resampled without extrapolation.
        /// </summary>
        private static Curve LazyInitMusicLoudSpectrum100Hz(IFrequencySetProvider frequencySetProvider)
        {
            if (frequencySetProvider.FirmwareBandwidth != 10000)
            {
                throw new System.NotSupportedException("MECO Music spectrum only implemented for 10 kHz bandwidth");
            }

            var result = Curve.SpectralConvert(new CurveData().GetMusicInput("MusicLoudSpectrum100Hz", frequencySetProvider.CurveFrequencies), frequencySetProvider.CurveFrequencies, ExtensionMethod.ExtrapolateNone);

            return result;
        }

        /// <summary>
        /// 100 Hz counterpart of MusicSpectrumInThirdOctaves. 50 gives Byrne speech shifted by -20
        /// dB, because Greener is not Dslio5Rule. 65 and 80 return the cached music curves
        /// themselves, and other levels throw.
        /// </summary>
        internal Curve MusicSpectrumHundredHz(int inputLevel, IFrequencySetProvider frequencySetProvider)
        {
            switch (inputLevel)
            {
                case 50:
                    return
                        SpeechSpectrumHundredHzSpecificOverallInput(InputStimuliSpectrumType.Bryne, inputLevel, FittingFormula.Greener,
                                                                    frequencySetProvider);
                case 65:
                    return MusicSoftSpectrum100Hz(frequencySetProvider);
                case 80:
                    return MusicLoudSpectrum100Hz(frequencySetProvider);
                default:
                    throw new System.NotSupportedException("Music spectrum not support for input level " + inputLevel);
            }
        }

        /// <summary>
        /// Static cache of the DSL 70 dB curve on the 100 Hz grid, filled under m_conversionLock.
        /// </summary>
        static Curve _DSLv5SpeechSpectrum100hz = null;

        /// <summary>
        /// Per-instance cache, although it is guarded by the static m_conversionLock.
        /// </summary>
        private Curve _AverageByrneLTASSSpeechSpectrum100hz100pointCurve;

        /// <summary>
        /// Places the 17 DSL levels on the 80-point 100 Hz grid. Off-grid keys (250, 315, 630,
        /// 1250, 3150) are added first so they can anchor InterpolateMissingUsingLog10, and are
        /// then removed. Each remaining point gets the third-octave-to-100 Hz correction, so 1000
        /// Hz becomes 55 - 3.632 = 51.368 and 200 Hz becomes 55 + 3.368 = 58.368. Callers receive a
        /// clone.
        /// </summary>
        public static Curve DSLv5SpeechSpectrumHundredHz70dBOverall()
        {
            lock (m_conversionLock)
            {
                if (_DSLv5SpeechSpectrum100hz == null)
                {
                    Curve curveOfByrneLTASS = AverageSpeechForDSL5;
                    _DSLv5SpeechSpectrum100hz = new Curve(GetHighResolutionFrequencies);
                    foreach (int freqKey in curveOfByrneLTASS.Keys)
                    {
                        if (!_DSLv5SpeechSpectrum100hz.ContainsKey(freqKey))
                        {
                            // Adds the key with the invalid marker and overwrites it on the next
                            // line. The add is needed because Curve(int[]) creates keys only for
                            // the high-resolution grid.
                            _DSLv5SpeechSpectrum100hz.Add(freqKey, Constants.INVALID_FREQUENCY_DOUBLE);
                        }
                        _DSLv5SpeechSpectrum100hz[freqKey] = curveOfByrneLTASS[freqKey];
                    }
                    _DSLv5SpeechSpectrum100hz.InterpolateMissingUsingLog10();
                    foreach (int freqToRemove in _keysToRemoveFromThirdOctave)
                    {
                        _DSLv5SpeechSpectrum100hz.Remove(freqToRemove);
                    }

                    // The first call ensures the static table is filled. The loop below then reads
                    // the same static object through its field.
                    Curve thirdOctaveTo100HzBandwidthConversion = GetThirdOctaveTo100HzBandwidthConversionTransferFunction();
                    foreach (int freq in m_thirdOctaveTo100HzBandwidthConversion.Keys)
                    {
                        if (_DSLv5SpeechSpectrum100hz.ContainsKey(freq))
                        {
                            _DSLv5SpeechSpectrum100hz[freq] += thirdOctaveTo100HzBandwidthConversion[freq];
                        }

                    }
                }
                return _DSLv5SpeechSpectrum100hz.CloneCurve();
            }
        }

        /// <summary>
        /// Throws AudiologyException for any type other than Bryne. Otherwise it caches the 50 dB
        /// 100 Hz curve raised by 20 dB, working on a clone so the source property's curve stays
        /// untouched. Each call gets its own clone.
        /// </summary>
        public Curve SpeechSpectrumHundredHz70dBOverall(InputStimuliSpectrumType type, IFrequencySetProvider frequencySetProvider)
        {
            if (type != InputStimuliSpectrumType.Bryne)
            {
                throw new AudiologyException("We only currently support the Byrne LTASS");
            }
            lock (m_conversionLock)
            {
                if (_AverageByrneLTASSSpeechSpectrum100hz100pointCurve == null)
                {
                    var workingCurvAdd20db = AverageSpeechSpectrum10K100Hz50DbCurve.CloneCurve();
                    _AverageByrneLTASSSpeechSpectrum100hz100pointCurve = workingCurvAdd20db.AddCurve(20d);
                }
                return _AverageByrneLTASSSpeechSpectrum100hz100pointCurve.CloneCurve();
            }
        }

        /// <summary>
        /// Adds the narrow-band speech offsets to every key the two curves share, in place, and
        /// returns the same curve. Points holding INVALID_FREQUENCY_DOUBLE are skipped so they stay
        /// marked invalid. Keys absent from the narrow-band curve keep their values.
        /// </summary>
        public Curve CorrectSpeechToSinusoid(Curve curve)
        {
            Curve speechNarrowBand = GetSpeechNarrowBand();

            foreach (int key in curve)
            {
                if (speechNarrowBand.ContainsKey(key))
                {
                    if (curve[key] != Constants.INVALID_FREQUENCY_DOUBLE)
                    {
                        curve[key] += speechNarrowBand[key];
                    }
                }
            }
            return curve;
        }

        /// <summary>
        /// Moves the curve's values onto the audiometric grid, extrapolating at both ends. No
        /// bandwidth correction is applied, so the levels are only resampled.
        /// </summary>
        public Curve TransferCurveFromThirdOctaveTo100hz(Curve thirdOctaveCurve)
        {

            Curve curve = new Curve(_frequencySetProvider.Audiometric100HzThirdOctaveCurveFrequencies);
            curve.TransferValuesIn(_frequencySetProvider.Audiometric100HzThirdOctaveCurveFrequencies,
                SpectralConverter.ConvertFrequencySet(thirdOctaveCurve.Keys.ToArray(), thirdOctaveCurve.Values.ToArray(),
                _frequencySetProvider.Audiometric100HzThirdOctaveCurveFrequencies, ExtensionMethod.ExtrapolateIfNecessary, ExtensionMethod.ExtrapolateIfNecessary));

            return curve;
        }

        /// <summary>
        /// Returns the shared static table, filling it on first use. It is not cloned, so any
        /// change a caller makes is seen by every later user.
        /// </summary>
        public static Curve GetThirdOctaveTo100HzBandwidthConversionTransferFunction()
        {
            lock (m_conversionLock)
            {
                if (m_thirdOctaveTo100HzBandwidthConversion.Count <= 0)
                {
                    SetThirdOctaveTo100HzBandwidthConversionData();
                }
                return m_thirdOctaveTo100HzBandwidthConversion;
            }
        }

        /// <summary>
        /// Builds the reverse table on first use by negating each forward entry, filling the
        /// forward table first if it is still empty. The shared static instance is returned.
        /// </summary>
        public static Curve Get100HzToThirdOctaveBandwidthConversionTransferFunction()
        {
            lock (m_conversionLock)
            {
                if (m_100HzToThirdOctaveBandwidthConversion.Count <= 0)
                {
                    if (m_thirdOctaveTo100HzBandwidthConversion.Count <= 0)
                    {
                        SetThirdOctaveTo100HzBandwidthConversionData();
                    }

                    foreach (int key in m_thirdOctaveTo100HzBandwidthConversion.Keys)
                    {
                        m_100HzToThirdOctaveBandwidthConversion.Add(key, -m_thirdOctaveTo100HzBandwidthConversion[key]);
                    }
                }
                return m_100HzToThirdOctaveBandwidthConversion;
            }
        }

        /// <summary>
        /// Adds 100 fixed entries from 100 to 10000 Hz. Every caller invokes it only while the
        /// table is empty, which keeps the keys from being added twice.
        /// </summary>
        private static void SetThirdOctaveTo100HzBandwidthConversionData()
        {
            lock (m_conversionLock)
            {
                m_thirdOctaveTo100HzBandwidthConversion.Add(100, 6.368);
                m_thirdOctaveTo100HzBandwidthConversion.Add(200, 3.368);
                m_thirdOctaveTo100HzBandwidthConversion.Add(300, 1.499);
                m_thirdOctaveTo100HzBandwidthConversion.Add(400, 0.368);
                m_thirdOctaveTo100HzBandwidthConversion.Add(500, -0.632);
                m_thirdOctaveTo100HzBandwidthConversion.Add(600, -1.401);
                m_thirdOctaveTo100HzBandwidthConversion.Add(700, -2.044);
                m_thirdOctaveTo100HzBandwidthConversion.Add(800, -2.632);
                m_thirdOctaveTo100HzBandwidthConversion.Add(900, -3.132);
                m_thirdOctaveTo100HzBandwidthConversion.Add(1000, -3.632);
                m_thirdOctaveTo100HzBandwidthConversion.Add(1100, -4.032);
                m_thirdOctaveTo100HzBandwidthConversion.Add(1200, -4.432);
                m_thirdOctaveTo100HzBandwidthConversion.Add(1300, -4.775);
                m_thirdOctaveTo100HzBandwidthConversion.Add(1400, -5.06);
                m_thirdOctaveTo100HzBandwidthConversion.Add(1500, -5.346);
                m_thirdOctaveTo100HzBandwidthConversion.Add(1600, -5.632);
                m_thirdOctaveTo100HzBandwidthConversion.Add(1700, -5.882);
                m_thirdOctaveTo100HzBandwidthConversion.Add(1800, -6.132);
                m_thirdOctaveTo100HzBandwidthConversion.Add(1900, -6.382);
                m_thirdOctaveTo100HzBandwidthConversion.Add(2000, -6.632);
                m_thirdOctaveTo100HzBandwidthConversion.Add(2100, -6.832);
                m_thirdOctaveTo100HzBandwidthConversion.Add(2200, -7.032);
                m_thirdOctaveTo100HzBandwidthConversion.Add(2300, -7.232);
                m_thirdOctaveTo100HzBandwidthConversion.Add(2400, -7.432);
                m_thirdOctaveTo100HzBandwidthConversion.Add(2500, -7.632);
                m_thirdOctaveTo100HzBandwidthConversion.Add(2600, -7.786);
                m_thirdOctaveTo100HzBandwidthConversion.Add(2700, -7.939);
                m_thirdOctaveTo100HzBandwidthConversion.Add(2800, -8.093);
                m_thirdOctaveTo100HzBandwidthConversion.Add(2900, -8.247);
                m_thirdOctaveTo100HzBandwidthConversion.Add(3000, -8.401);
                m_thirdOctaveTo100HzBandwidthConversion.Add(3100, -8.555);
                m_thirdOctaveTo100HzBandwidthConversion.Add(3200, -8.691);
                m_thirdOctaveTo100HzBandwidthConversion.Add(3300, -8.808);
                m_thirdOctaveTo100HzBandwidthConversion.Add(3400, -8.926);
                m_thirdOctaveTo100HzBandwidthConversion.Add(3500, -9.044);
                m_thirdOctaveTo100HzBandwidthConversion.Add(3600, -9.161);
                m_thirdOctaveTo100HzBandwidthConversion.Add(3700, -9.279);
                m_thirdOctaveTo100HzBandwidthConversion.Add(3800, -9.34);
                m_thirdOctaveTo100HzBandwidthConversion.Add(3900, -9.514);
                m_thirdOctaveTo100HzBandwidthConversion.Add(4000, -9.632);
                m_thirdOctaveTo100HzBandwidthConversion.Add(4100, -9.732);
                m_thirdOctaveTo100HzBandwidthConversion.Add(4200, -9.832);
                m_thirdOctaveTo100HzBandwidthConversion.Add(4300, -9.932);
                m_thirdOctaveTo100HzBandwidthConversion.Add(4400, -10.032);
                m_thirdOctaveTo100HzBandwidthConversion.Add(4500, -10.132);
                m_thirdOctaveTo100HzBandwidthConversion.Add(4600, -10.232);
                m_thirdOctaveTo100HzBandwidthConversion.Add(4700, -10.332);
                m_thirdOctaveTo100HzBandwidthConversion.Add(4800, -10.432);
                m_thirdOctaveTo100HzBandwidthConversion.Add(4900, -10.532);
                m_thirdOctaveTo100HzBandwidthConversion.Add(5000, -10.632);
                m_thirdOctaveTo100HzBandwidthConversion.Add(5100, -10.709);
                m_thirdOctaveTo100HzBandwidthConversion.Add(5200, -10.786);
                m_thirdOctaveTo100HzBandwidthConversion.Add(5300, -10.862);
                m_thirdOctaveTo100HzBandwidthConversion.Add(5400, -10.939);
                m_thirdOctaveTo100HzBandwidthConversion.Add(5500, -11.016);
                m_thirdOctaveTo100HzBandwidthConversion.Add(5600, -11.093);
                m_thirdOctaveTo100HzBandwidthConversion.Add(5700, -11.17);
                m_thirdOctaveTo100HzBandwidthConversion.Add(5800, -11.247);
                m_thirdOctaveTo100HzBandwidthConversion.Add(5900, -11.324);
                m_thirdOctaveTo100HzBandwidthConversion.Add(6000, -11.401);
                m_thirdOctaveTo100HzBandwidthConversion.Add(6100, -11.478);
                m_thirdOctaveTo100HzBandwidthConversion.Add(6200, -11.555);
                m_thirdOctaveTo100HzBandwidthConversion.Add(6300, -11.632);
                m_thirdOctaveTo100HzBandwidthConversion.Add(6400, -11.691);
                m_thirdOctaveTo100HzBandwidthConversion.Add(6500, -11.749);
                m_thirdOctaveTo100HzBandwidthConversion.Add(6600, -11.808);
                m_thirdOctaveTo100HzBandwidthConversion.Add(6700, -11.867);
                m_thirdOctaveTo100HzBandwidthConversion.Add(6800, -11.926);
                m_thirdOctaveTo100HzBandwidthConversion.Add(6900, -11.985);
                m_thirdOctaveTo100HzBandwidthConversion.Add(7000, -12.044);
                m_thirdOctaveTo100HzBandwidthConversion.Add(7100, -12.102);
                m_thirdOctaveTo100HzBandwidthConversion.Add(7200, -12.161);
                m_thirdOctaveTo100HzBandwidthConversion.Add(7300, -12.22);
                m_thirdOctaveTo100HzBandwidthConversion.Add(7400, -12.279);
                m_thirdOctaveTo100HzBandwidthConversion.Add(7500, -12.338);
                m_thirdOctaveTo100HzBandwidthConversion.Add(7600, -12.396);
                m_thirdOctaveTo100HzBandwidthConversion.Add(7700, -12.455);
                m_thirdOctaveTo100HzBandwidthConversion.Add(7800, -12.514);
                m_thirdOctaveTo100HzBandwidthConversion.Add(7900, -12.573);
                m_thirdOctaveTo100HzBandwidthConversion.Add(8000, -12.632);
                m_thirdOctaveTo100HzBandwidthConversion.Add(8100, -12.68944988);
                m_thirdOctaveTo100HzBandwidthConversion.Add(8200, -12.7426395);
                m_thirdOctaveTo100HzBandwidthConversion.Add(8300, -12.79518439);
                m_thirdOctaveTo100HzBandwidthConversion.Add(8400, -12.84709998);
                m_thirdOctaveTo100HzBandwidthConversion.Add(8500, -12.89840117);
                m_thirdOctaveTo100HzBandwidthConversion.Add(8600, -12.94910233);
                m_thirdOctaveTo100HzBandwidthConversion.Add(8700, -12.99921734);
                m_thirdOctaveTo100HzBandwidthConversion.Add(8800, -13.0487596);
                m_thirdOctaveTo100HzBandwidthConversion.Add(8900, -13.09774204);
                m_thirdOctaveTo100HzBandwidthConversion.Add(9000, -13.14617718);
                m_thirdOctaveTo100HzBandwidthConversion.Add(9100, -13.19407711);
                m_thirdOctaveTo100HzBandwidthConversion.Add(9200, -13.24145354);
                m_thirdOctaveTo100HzBandwidthConversion.Add(9300, -13.28831778);
                m_thirdOctaveTo100HzBandwidthConversion.Add(9400, -13.33468079);
                m_thirdOctaveTo100HzBandwidthConversion.Add(9500, -13.38055318);
                m_thirdOctaveTo100HzBandwidthConversion.Add(9600, -13.42594521);
                m_thirdOctaveTo100HzBandwidthConversion.Add(9700, -13.47086686);
                m_thirdOctaveTo100HzBandwidthConversion.Add(9800, -13.51532776);
                m_thirdOctaveTo100HzBandwidthConversion.Add(9900, -13.55933728);
                m_thirdOctaveTo100HzBandwidthConversion.Add(10000, -13.60290448);
            }
        }

        /// <summary>
        /// Returns Speech for every fitting formula.
        /// </summary>
        public static InputStimulus TargetMatchInputStimulusForFittingFormula(FittingFormula fittingFormula)
        {
            return InputStimulus.Speech;
        }

        /// <summary>
        /// Returns a fixed 300 Hz for every caller.
        /// </summary>
        public static int LowestFrequencyUsedForTargetMatch()
        {
            return 300;
        }

        /// <summary>
        /// Replaces each element of the caller's array with its resampling onto frequencies, using
        /// ExtrapolateAlways, and returns that same array.
        /// </summary>
        public static Curve[] ConvertTargetsToHighResolution(Curve[] curves, int[] frequencies)
        {
            for (int i = 0; i < curves.Length; i++)
            {
                curves[i] = Curve.SpectralConvert(curves[i], frequencies, ExtensionMethod.ExtrapolateAlways);
            }
            return curves;
        }

        /// <summary>
        /// Pairs 100 fixed levels with the provider's CurveFrequencies by position, so the
        /// provider's grid must hold 100 frequencies for the pairing to line up.
        /// </summary>
        public Curve GetDefaultNoiseInputSpectrum()
        {
            var dBValues = new[] { 50, 49, 48.4, 48, 47.7, 47.4, 47.2, 47, 46.8, 46.7, 46.5, 46.4, 46.3, 46.2, 46.1, 46, 45.9, 45.8, 45.7, 45.7,
                             45.6, 45.5, 45.5, 45.4, 45.3, 45.3, 45.2, 45.2, 45.1, 45.1, 45, 45, 44.9, 44.9, 44.9, 44.8, 44.8, 44.7, 44.7,
                             44.7, 44.6, 44.6, 44.6, 44.5, 44.5, 44.5, 44.4, 44.4, 44.4, 44.3, 44.3, 44.3, 44.3, 44.2, 44.2, 44.2, 44.1, 44.1,
                             44.1, 44.1, 44, 44, 44, 44, 44, 43.9, 43.9, 43.9, 43.9, 43.8, 43.8, 43.8, 43.8, 43.8, 43.7, 43.7, 43.7, 43.7, 43.7,
                             43.7, 43.6, 43.6, 43.6, 43.6, 43.6, 43.6, 43.5, 43.5, 43.5, 43.5, 43.5, 43.5, 43.4, 43.4, 43.4, 43.4, 43.4, 43.4, 43.3, 43.3 };

            return new Curve(_frequencySetProvider.CurveFrequencies, dBValues);
        }

        /// <summary>
        /// Same layout as the default noise spectrum: 100 levels matched by position to
        /// CurveFrequencies.
        /// </summary>
        public Curve GetDirectionalWindNoiseNoiseInputSpectrum()
        {
            var dBValues = new[]
                {
                    87.7, 86.7, 87.7, 88.9, 89.7, 89.4, 89.2, 89, 88.8, 88.7, 88.5, 88.4, 88.3, 88.2, 88.1, 88, 87.9, 87.8, 87.7, 87.7,
                 87.6, 87.5, 87.5, 87.4, 87.3, 87.3, 87.2, 87.2, 87.1, 87.1, 87, 87, 86.9, 86.9, 86.9, 86.8, 86.8, 86.7, 86.7, 86.7,
                 86.6, 86.6, 86.6, 86.5, 86.5, 86.5, 86.4, 86.4, 86.4, 86.3, 86.3, 86.3, 86.3, 86.2, 86.2, 86.2, 86.1, 86.1, 86.1,
                 86.1, 86, 86, 86, 86, 86, 85.9, 85.9, 85.9, 85.9, 85.8, 85.8, 85.8, 85.8, 85.8, 85.7, 85.7, 85.7, 85.7, 85.7, 85.7,
                 85.6, 85.6, 85.6, 85.6, 85.6, 85.6, 85.5, 85.5, 85.5, 85.5, 85.5, 85.5, 85.4, 85.4, 85.4, 85.4, 85.4, 85.4, 85.3, 85.3 };

            return new Curve(_frequencySetProvider.CurveFrequencies, dBValues);
        }

        /// <summary>
        /// Shifts the cached 70 dB third-octave speech curve to inputLevel. For example, 55 adds
        /// -15 dB to a clone, so the cache is not changed.
        /// </summary>
        internal Curve GetLTASSIn3rdOctaveFrom100Hz(int inputLevel, IFrequencySetProvider frequencySetProvider)
        {
            return SpeechSpectrum3rdOctave70dBOverall(frequencySetProvider).AddCurve(inputLevel - 70);
        }

        /// <summary>
        /// Builds the cache once: the Byrne 100 Hz 70 dB clone plus the reverse bandwidth
        /// correction, resampled onto that curve's keys without extrapolation. The provider from
        /// the first call fixes the result for all instances. Each call returns a clone.
        /// </summary>
        private Curve SpeechSpectrum3rdOctave70dBOverall(IFrequencySetProvider frequencySetProvider)
        {
            lock (m_conversionLock)
            {
                if (_speechSpectrum3rdOctaveCurve == null)
                {
                    var speechSpectrumHundredHz70DbOverall = SpeechSpectrumHundredHz70dBOverall(InputStimuliSpectrumType.Bryne, frequencySetProvider);
                    var transferFunction100hzTo3rdOctavba = Curve.SpectralConvert(Get100HzToThirdOctaveBandwidthConversionTransferFunction(), speechSpectrumHundredHz70DbOverall.Keys.ToArray(), ExtensionMethod.ExtrapolateNone);
                    _speechSpectrum3rdOctaveCurve = speechSpectrumHundredHz70DbOverall.AddCurve(transferFunction100hzTo3rdOctavba);

                }
                return _speechSpectrum3rdOctaveCurve.CloneCurve();
            }
        }
    }
}
