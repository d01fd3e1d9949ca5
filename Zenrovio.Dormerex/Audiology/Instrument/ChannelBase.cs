/*
 * Holds one channel's adjustment collections, created in the constructor, and builds wrapper
 * adjustments over the GSoft and GLoud entries the first time they are read, choosing the wrapper
 * type from the parent instrument's supported features. Subclasses fill the protected fields for
 * parent memory, frequency bounds and channel index, supply the ratio values, and call the raise
 * helpers when a ratio changes. Each lazy getter goes through m_parentMemory.ParentInstrument, so
 * a subclass must assign the parent memory before any of them is read. MatrixChangeRefresh and
 * Dispose pass their work on to the owned collections.
 */
using System;
using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Base class for a memory's channel; subclasses set the frequency and index fields and provide
    /// the ratio values.
    /// </summary>
    public abstract class ChannelBase : IChannel, IDisposable
    {
        /// <summary>
        /// The fine-tuning and compression-ratio wrappers look up "GSoft" and "GLoud" in this
        /// collection by name, so those entries must be present before the wrappers are first
        /// requested.
        /// </summary>
        private readonly ChannelAdjustments _adjustments;
        private readonly MultiAdjustments _multiAdjustments;
        /// <summary>
        /// These three fields are caches: once a getter assigns one, it is returned unchanged on
        /// every later read and is never rebuilt if the instrument's features change.
        /// </summary>
        private IFineTuningAdjustment _softFineTuningAdjustment;
        private IFineTuningAdjustment _loudFineTuningAdjustment;
        private IUpDownAdjustment _compressionRatioAdjustment;

        /// <summary>
        /// Every lazy getter dereferences this field without a null check, so the subclass
        /// constructor has to assign it.
        /// </summary>
        protected IMemory m_parentMemory;
        /// <summary>
        /// The base class only returns these values through the read-only properties below; setting
        /// them and keeping low below high is left to the subclass.
        /// </summary>
        protected int m_lowFrequency;
        protected int m_highFrequency;
        protected int m_augmentedLowFrequency;
        protected int m_augmentedHighFrequency;
        protected int m_channelIndex;

        public abstract int ModelCenterFrequency { get; }
        public abstract double CompressionRatio { get; }
        public abstract double ExpansionRatio { get; }
        public abstract double CompressionThresholdPerformanceNumber { get; }

        public ChannelBase()
        {
            _adjustments = new ChannelAdjustments();
            _multiAdjustments = new MultiAdjustments();
        }

        /// <summary>
        /// Nothing happens when no handler is attached; otherwise the sender is this channel and
        /// the arguments are empty.
        /// </summary>
        protected void RaiseCompressionRatioChangedEvent()
        {
            if (CompressionRatioChanged != null)
            {
                CompressionRatioChanged.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Works the same way as the compression helper above, but for ExpansionRatioChanged;
        /// subclasses decide when either one fires.
        /// </summary>
        protected void RaiseExpansionRatioChangedEvent()
        {
            if (ExpansionRatioChanged != null)
            {
                ExpansionRatioChanged.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler CompressionRatioChanged;
        public event EventHandler ExpansionRatioChanged;

        public IMemory ParentMemory
        {
            get { return m_parentMemory; }
        }

        public ChannelAdjustments Adjustments
        {
            get { return _adjustments; }
        }

        public MultiAdjustments MultiAdjustments
        {
            get { return _multiAdjustments; }
        }

        public IFineTuningAdjustment SoftFineTuningAdjustment
        {
            // Created once on first read. It stays null unless user volume data logging is
            // supported, and the type depends on the features: music fine tuning first, then dual
            // compression ratio, then plain.
            get
            {
                // Reads the GSoft adjustment by name, so the channel must already hold it when
                // this is first read.
                if (_softFineTuningAdjustment == null)
                {
                    // Support for user volume data logging is checked first; without it the field
                    // stays null and the property keeps returning null on every read.
                    IAudiologyInstrument instrument = m_parentMemory.ParentInstrument;
                    if (instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.UserVolumeDataLogging))
                    {
                        if (instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.MusicFineTuning))
                        {
                            _softFineTuningAdjustment = new FineTuningMusicAdjustmentSoft(this, Adjustments["GSoft"]);
                        }
                        else if (instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.DualCompressionRatios))
                        {
                            _softFineTuningAdjustment = new FineTuningAdjustmentDualCompRatioSoft(this, Adjustments["GSoft"]);
                        }
                        else
                        {
                            _softFineTuningAdjustment = new FineTuningAdjustmentSoft(this, Adjustments["GSoft"]);
                        }
                    }
                }
                return _softFineTuningAdjustment;
            }
        }

        public IFineTuningAdjustment LoudFineTuningAdjustment
        {
            get
            {
                // Same lazy selection as the soft adjustment, built over GLoud.
                if (_loudFineTuningAdjustment == null)
                {
                    // Reads the same instrument definition as the soft getter, so both wrappers
                    // end up with matching types for a given instrument.
                    IAudiologyInstrument instrument = m_parentMemory.ParentInstrument;
                    if (instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.UserVolumeDataLogging))
                    {
                        if (instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.MusicFineTuning))
                        {
                            _loudFineTuningAdjustment = new FineTuningMusicAdjustmentLoud(this, Adjustments["GLoud"]);
                        }
                        else if (instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.DualCompressionRatios))
                        {
                            _loudFineTuningAdjustment = new FineTuningAdjustmentDualCompRatioLoud(this, Adjustments["GLoud"]);
                        }
                        else
                        {
                            _loudFineTuningAdjustment = new FineTuningAdjustmentLoud(this, Adjustments["GLoud"]);
                        }
                    }
                }
                return _loudFineTuningAdjustment;
            }
        }

        public IUpDownAdjustment CompressionRatioAdjustment
        {
            get
            {
                // Null whenever dual compression ratio is supported; otherwise it is created once
                // over GLoud and GSoft.
                if (!m_parentMemory.ParentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.DualCompressionRatios)
                    && _compressionRatioAdjustment == null)
                {
                    // The CompressionRatioAdjustment constructor subscribes to
                    // PositionChangeAttempted on both adjustments and calculates IsMax and IsMin
                    // straight away, so GLoud and GSoft must already be in place when this runs.
                    _compressionRatioAdjustment = new CompressionRatioAdjustment(Adjustments["GLoud"], Adjustments["GSoft"], this);
                }
                return _compressionRatioAdjustment;
            }
        }

        public int ChannelIndex
        {
            get { return m_channelIndex; }
        }

        public int LowFrequency
        {
            get { return m_lowFrequency; }
        }

        public int HighFrequency
        {
            get { return m_highFrequency; }
        }

        public int AugmentedLowFrequency
        {
            get { return m_augmentedLowFrequency; }
        }

        public int AugmentedHighFrequency
        {
            get { return m_augmentedHighFrequency; }
        }

        public virtual FrequencyRangeGroupType FrequencyRangeGroupType
        {
            // Subclasses can override this; the base class does not tie a channel to any frequency
            // range group.
            get { return FrequencyRangeGroupType.None; }
        }

        /// <summary>
        /// Only the entries in Adjustments are refreshed, one after another in enumeration order;
        /// MultiAdjustments is not touched here.
        /// </summary>
        public virtual void MatrixChangeRefresh()
        {
            foreach (IChannelAdjustment adjustment in Adjustments)
            {
                adjustment.MatrixChangeRefresh();
            }
        }

        /// <summary>
        /// Only the two collections are disposed here; the cached wrapper adjustments are not
        /// disposed.
        /// </summary>
        public void Dispose()
        {
            // Adjustments and MultiAdjustments are created in the constructor, so these null
            // checks only matter if a subclass skips it.
            if (Adjustments != null)
            {
                Adjustments.Dispose();
            }
            if (MultiAdjustments != null)
            {
                MultiAdjustments.Dispose();
            }
        }
    }
}
