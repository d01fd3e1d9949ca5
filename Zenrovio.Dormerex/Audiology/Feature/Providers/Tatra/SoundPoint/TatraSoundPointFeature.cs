namespace Zenrovio.Dormerex.Audiology.Feature.Providers.Tatra.SoundPoint
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading;
    using Zenrovio.Dormerex.Audiology.Feature.SoundPoint.ExternalProviders;
    using Zenrovio.Dormerex.Audiology.Feature.SoundPoint.Interfaces;
    using Zenrovio.Dormerex.Audiology.Instrument;
    using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
    using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
    using Zenrovio.Dormerex.Engineering.Firmware;
    using Zenrovio.Dormerex.Engineering.Firmware.Memory;
    using Zenrovio.Dormerex.Engineering.Instrument;

    /// <summary>
    /// The sound map of one memory of a Tatra instrument. Each gain target is turned into the
    /// memory's channel gains (gain at the kneepoint and compression ratio of every DSP channel)
    /// that its soft, average and loud offsets give from the fitted setting; a thin plate spline
    /// through the targets then gives those parameters at any map point.
    /// </summary>
    public class TatraSoundPointFeature : ISoundPointMobileFeature, ISoundPointParameterTracker, ISoundPointGainTargetProvider
    {
        private const double AverageInputLevel = 65.0;
        private const double LoudInputLevel = 90.0;

        // A steeper input/output slope than this (a ratio above 10:1) is limiting, not speech
        // compression; a rising slope (expansion) is kept linear, as GLoud reads it.
        private const double SteepestCompressionSlope = -0.9;

        private readonly HIAInstrument m_instrument;
        private readonly int m_memoryIndex;
        private readonly MemoryTypeID m_memoryType;
        private SoundPointInterpolator m_interpolator;
        private IDisposable m_constraintSuppression;

        public TatraSoundPointFeature(HIAInstrument instrument, int memoryIndex, ISoundPointTargetVariableProvider targetVariables)
        {
            m_instrument = instrument;
            m_memoryIndex = memoryIndex;
            m_memoryType = CommonAdjustmentFunctions.GetFirmwareMemory(memoryIndex);
            GainTargets = new ObservableCollection<ISoundPointGainTargetView>(CreateGainTargets(targetVariables));
            TrackedParameters = new ObservableCollection<ISoundPointParameterView>(CreateTrackedParameters());
        }

        public ObservableCollection<ISoundPointParameterView> TrackedParameters { get; private set; }

        public ObservableCollection<ISoundPointGainTargetView> GainTargets { get; private set; }

        /// <summary>
        /// The matrices of the interpolator set up last, or null before the first set-up.
        /// </summary>
        public IRetrievedMatrices SavedMatrices
        {
            get { return m_interpolator; }
        }

        /// <summary>
        /// The fitted setting sits in the middle of the map; the x axis tilts the response from
        /// fuller (more low-frequency gain) to crisper, the y axis goes from softer and more
        /// compressed to louder and more linear. The host's target variables set how far: the
        /// level moves by half the default digital volume control range either way (6 dB without
        /// one) and the compression by a third of that; a binaural fitting's louder target is
        /// lower by the binaural correction; with multichannel limiting no target raises the gain
        /// for loud input, and for a child none lowers the gain for soft input.
        /// </summary>
        private static IEnumerable<ISoundPointGainTargetView> CreateGainTargets(ISoundPointTargetVariableProvider targetVariables)
        {
            double level = targetVariables != null && targetVariables.DefaultDigitalVCRange > 0 ? targetVariables.DefaultDigitalVCRange / 2.0 : 6.0;
            double compression = level / 3.0;
            double louder = level - (targetVariables != null ? targetVariables.BinauralCorrection : 0);
            double loudCeiling = targetVariables != null && targetVariables.NalLimiting == NalLimiting.Multi_Channel ? 0.0 : double.MaxValue;
            double softFloor = targetVariables != null && targetVariables.ClientType == Client_Type.Pediatric ? 0.0 : double.MinValue;
            yield return new SoundPointGainTargetView("Fitted", 0.5, 0.5, 0.0, 0.0, 0.0, 0.0);
            yield return new SoundPointGainTargetView("Fuller", 0.0, 0.5, 0.0, 0.0, 0.0, -2.0);
            yield return new SoundPointGainTargetView("Crisper", 1.0, 0.5, 0.0, 0.0, 0.0, 2.0);
            yield return new SoundPointGainTargetView("Softer", 0.5, 0.0, Math.Max(softFloor, compression - level), -level, Math.Min(loudCeiling, -level - compression), 0.0);
            yield return new SoundPointGainTargetView("Louder", 0.5, 1.0, Math.Max(softFloor, louder - compression), louder, Math.Min(loudCeiling, louder + compression), 0.0);
        }

        private IEnumerable<ISoundPointParameterView> CreateTrackedParameters()
        {
            IMemory memory = m_instrument.GetMemory(m_memoryIndex);
            if (memory == null)
            {
                yield break;
            }
            foreach (HIAChannel channel in memory.Channels.OfType<HIAChannel>())
            {
                foreach (HIAChannelFrequency dspChannel in channel.DSPChannels)
                {
                    if (m_instrument.GetParamDefinition(m_memoryType, ParamIdentifier.HardwareGainAtKneepoint, dspChannel.ChannelIndex) == null ||
                        m_instrument.GetParamDefinition(m_memoryType, ParamIdentifier.HardwareGainCompressionRatio, dspChannel.ChannelIndex) == null)
                    {
                        continue;
                    }
                    yield return new SoundPointParameterView(m_instrument, m_memoryType, ParamIdentifier.HardwareGainAtKneepoint, dspChannel.ChannelIndex);
                    yield return new SoundPointParameterView(m_instrument, m_memoryType, ParamIdentifier.HardwareGainCompressionRatio, dspChannel.ChannelIndex);
                }
            }
        }

        public void InitializeInterpolator()
        {
            InitializeInterpolator(CancellationToken.None, null);
        }

        /// <summary>
        /// Takes the memory's current parameters as the fitted setting, works out the parameters
        /// of every gain target (one progress report each) and solves the interpolation (one
        /// more). A cancelled set-up keeps the earlier interpolator.
        /// </summary>
        public void InitializeInterpolator(CancellationToken cancellationToken = default(CancellationToken), IProgress<int> progress = null)
        {
            foreach (SoundPointParameterView view in TrackedParameters)
            {
                view.ReadFromInstrument();
            }

            int targetCount = GainTargets.Count;
            var points = new double[targetCount, 2];
            var values = new double[targetCount, TrackedParameters.Count];
            int step = 0;
            for (int t = 0; t < targetCount; t++)
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }
                ISoundPointGainTargetView target = GainTargets[t];
                points[t, 0] = target.RelativePointX;
                points[t, 1] = target.RelativePointY;
                double[] targetValues = ParametersForTarget(target);
                for (int p = 0; p < targetValues.Length; p++)
                {
                    values[t, p] = targetValues[p];
                }
                if (progress != null)
                {
                    progress.Report(++step);
                }
            }
            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }
            m_interpolator = SoundPointInterpolator.Build(points, values);
            if (progress != null)
            {
                progress.Report(++step);
            }
        }

        /// <summary>
        /// Uses matrices stored for the same memory footprint; they must hold one value per
        /// tracked parameter.
        /// </summary>
        public void InitializeInterpolator(IRetrievedMatrices savedMatrices)
        {
            SoundPointInterpolator interpolator = SoundPointInterpolator.FromMatrices(savedMatrices);
            if (interpolator.ValueCount != TrackedParameters.Count)
            {
                throw new ArgumentException("The saved sound map matrices were made for other parameters.", "savedMatrices");
            }
            foreach (SoundPointParameterView view in TrackedParameters)
            {
                view.ReadFromInstrument();
            }
            m_interpolator = interpolator;
        }

        /// <summary>
        /// The tracked parameters of one target: for each DSP channel the input/output line of
        /// the fitted kneepoint gain and compression ratio, moved by the target's soft, average
        /// and loud offsets at the channel's centre frequency and fitted again as a line through
        /// the three points.
        /// </summary>
        private double[] ParametersForTarget(ISoundPointGainTargetView target)
        {
            var result = new double[TrackedParameters.Count];
            for (int p = 0; p + 1 < TrackedParameters.Count; p += 2)
            {
                ISoundPointParameterView kneeGain = TrackedParameters[p];
                ISoundPointParameterView ratio = TrackedParameters[p + 1];
                int dspIndex = kneeGain.ChannelIndex;
                int centreFrequency = CentreFrequency(dspIndex);
                double threshold = m_instrument.GetParamValue(m_memoryType, ParamIdentifierAcoustic.CompressionThreshold60, dspIndex);
                double slope = 1.0 / ratio.DefaultParamValue - 1.0;

                double[] levels = { threshold, AverageInputLevel, LoudInputLevel };
                double[] gains =
                {
                    kneeGain.DefaultParamValue + target.SoftTargetGainOffsets.InterpolateToFrequency(centreFrequency),
                    kneeGain.DefaultParamValue + slope * (AverageInputLevel - threshold) + target.AverageTargetGainOffsets.InterpolateToFrequency(centreFrequency),
                    kneeGain.DefaultParamValue + slope * (LoudInputLevel - threshold) + target.LoudTargetGainOffsets.InterpolateToFrequency(centreFrequency)
                };

                double meanLevel = levels.Average();
                double meanGain = gains.Average();
                double covariance = 0.0;
                double variance = 0.0;
                for (int i = 0; i < levels.Length; i++)
                {
                    covariance += (levels[i] - meanLevel) * (gains[i] - meanGain);
                    variance += (levels[i] - meanLevel) * (levels[i] - meanLevel);
                }
                double newSlope = variance > 0.0 ? covariance / variance : slope;
                newSlope = Math.Max(SteepestCompressionSlope, Math.Min(0.0, newSlope));

                result[p] = meanGain + newSlope * (threshold - meanLevel);
                result[p + 1] = 1.0 / (newSlope + 1.0);
            }
            return result;
        }

        private int CentreFrequency(int dspIndex)
        {
            IMemory memory = m_instrument.GetMemory(m_memoryIndex);
            foreach (HIAChannel channel in memory.Channels.OfType<HIAChannel>())
            {
                foreach (HIAChannelFrequency dspChannel in channel.DSPChannels)
                {
                    if (dspChannel.ChannelIndex == dspIndex)
                    {
                        return (dspChannel.LowFrequency + dspChannel.HighFrequency) / 2;
                    }
                }
            }
            return 1000;
        }

        /// <summary>
        /// Sets every tracked parameter to its value at the map point. The host gives the point
        /// as its field does, each coordinate -1.0 to 1.0 with the centre at 0 (SoundPointFacade
        /// passes the sound space field's relative position), where the targets lie on 0.0 to
        /// 1.0; points off the map are taken at its edge.
        /// </summary>
        public void DoInterpolation(double xMapPosition, double yMapPosition)
        {
            if (m_interpolator == null)
            {
                throw new InvalidOperationException("The sound map interpolator has not been set up.");
            }
            double[] values = m_interpolator.Interpolate(Math.Max(0.0, Math.Min(1.0, (xMapPosition + 1.0) / 2.0)), Math.Max(0.0, Math.Min(1.0, (yMapPosition + 1.0) / 2.0)));
            for (int p = 0; p < values.Length; p++)
            {
                TrackedParameters[p].ParamValue = values[p];
            }
        }

        /// <summary>
        /// While the map is in use its parameters are set directly, so the memory's gain control
        /// constraints are held off until UndoSoundPointFeatureChanges.
        /// </summary>
        public void DoSoundPointFeatureChanges()
        {
            if (m_constraintSuppression == null)
            {
                IMemory memory = m_instrument.GetMemory(m_memoryIndex);
                IGainControlConstraintSuppressor suppressor = memory == null ? null : memory.GetGainControlConstraintSuppressor();
                if (suppressor != null)
                {
                    m_constraintSuppression = suppressor.BeginSuppressionScope();
                }
            }
        }

        public void UndoSoundPointFeatureChanges()
        {
            if (m_constraintSuppression != null)
            {
                m_constraintSuppression.Dispose();
                m_constraintSuppression = null;
            }
        }

        /// <summary>
        /// The memory's modelled response is cached from its parameters; it is dropped so the
        /// models follow the map's parameters.
        /// </summary>
        public void UpdateAudiologyModelsForSubjectiveSpace()
        {
            IMemory memory = m_instrument.GetMemory(m_memoryIndex);
            if (memory != null)
            {
                memory.ClearDataCache();
            }
        }

        /// <summary>
        /// Moves the memory's adjustments (GSoft, GLoud...) to the parameters the map set.
        /// </summary>
        public void ReflectSubjectiveSpaceParametersToAdjustments()
        {
            m_instrument.SyncAdjustmentsWithUntrustedParametersPerMemory(m_memoryIndex);
        }

        /// <summary>
        /// The map needs a memory that is on and listens through its microphones: not a music,
        /// telephone, telecoil or streaming memory, and one with channel gains to move.
        /// </summary>
        public bool IsMemoryAllowedForSoundPoint(int memIndex)
        {
            IMemory memory = m_instrument.GetMemory(memIndex);
            if (memory == null || !memory.Enabled || memory.IsMusicMECOMemory() || memory.IsMusicMemoryEnvironment(memory.MemoryEnvironment))
            {
                return false;
            }
            switch (memory.MemoryEnvironmentType)
            {
                case MemoryEnvironmentType.Disabled:
                case MemoryEnvironmentType.Telephone:
                case MemoryEnvironmentType.Telephony:
                case MemoryEnvironmentType.Telecoil:
                case MemoryEnvironmentType.Teleloop:
                case MemoryEnvironmentType.Inductive:
                case MemoryEnvironmentType.Audio:
                case MemoryEnvironmentType.AudioStreaming:
                case MemoryEnvironmentType.BluetoothStreaming:
                case MemoryEnvironmentType.BluetoothStreaming_Monaural:
                case MemoryEnvironmentType.Streaming:
                case MemoryEnvironmentType.ReceiveStream:
                case MemoryEnvironmentType.E2ePhoneStreaming:
                case MemoryEnvironmentType.EarToEarStream:
                    return false;
            }
            return memory.Channels.OfType<HIAChannel>().Any();
        }
    }
}
