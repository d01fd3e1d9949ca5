/*
 * Band holds one frequency band of a memory: its index, its passband edges, its display frequency
 * and the adjustment that drives its gain. Fine-tuning and quick-fit wrappers are built on first
 * use, and only when the parent instrument's definition supports user volume data logging. Each
 * wrapper then stays cached for the life of the band.
 */
using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    public class Band
    {
        public const int HighLowFrequencyCategorizationBoundary = 1750;

        private readonly int m_bandIndex;
        private readonly int m_lowFrequency;
        private readonly int m_highFrequency;
        private readonly int m_displayFrequency;
        private readonly IAdjustment m_bandAdjustment;
        private readonly IMemory m_parentMemory;
        private IFineTuningAdjustment m_fineTuningAdjustment;
        private IFineTuningAdjustment m_quickFitAdjustment;

        /// <summary>
        /// The high frequency comes before the low frequency in this parameter list, so callers
        /// must pass them in that order or the two edges end up swapped.
        /// </summary>
        public Band(int bandIndex, int highFrequency, int lowFrequency, int displayFrequency, IAdjustment adjustment, IMemory parentMemory)
        {
            m_bandIndex = bandIndex;
            m_highFrequency = highFrequency;
            m_lowFrequency = lowFrequency;
            m_displayFrequency = displayFrequency;
            m_bandAdjustment = adjustment;
            m_parentMemory = parentMemory;
        }

        /// <summary>
        /// The relative index of the channel, in ascending frequency order
        /// </summary>
        public int BandIndex
        {
            get { return m_bandIndex; }
        }

        /// <summary>
        /// Upper frequency of the filter passband, in Hz
        /// </summary>
        public int HighFrequency
        {
            get { return m_highFrequency; }
        }

        /// <summary>
        /// Lower frequency of the filter passband in Hz
        /// </summary>
        public int LowFrequency
        {
            get { return m_lowFrequency; }
        }

        /// <summary>
        /// Geometric center frequency of the band (rounded to the nearest integer)
        /// </summary>
        public int DisplayFrequency
        {
            get { return m_displayFrequency; }
        }

        public IAdjustment Adjustment
        {
            get { return m_bandAdjustment; }
        }

        public IFineTuningAdjustment FineTuningAdjustment
        {
            get
            {
                // Reading this property walks parentMemory.ParentInstrument.Definition, so the
                // parent memory must be non-null. While the feature is unsupported it returns
                // null, and it checks the feature again on every read until a wrapper has been
                // created.
                if ((m_fineTuningAdjustment == null) &&
                    (m_parentMemory.ParentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.UserVolumeDataLogging)))
                {
                    // Once built, the wrapper is cached, so later reads return the same object
                    // even if feature support changes.
                    m_fineTuningAdjustment = new FineTuningAdjustmentBand(m_parentMemory, Adjustment);
                }
                return m_fineTuningAdjustment;
            }
        }

        public IFineTuningAdjustment QuickFitAdjustment
        {
            get
            {
                // Follows the same lazy, feature-gated rule as FineTuningAdjustment but builds a
                // quick-fit wrapper that is cached separately, so one band can hold both.
                if ((m_quickFitAdjustment == null) &&
                    (m_parentMemory.ParentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.UserVolumeDataLogging)))
                {
                    m_quickFitAdjustment = new FineTuningAdjustmentQuickFit(m_parentMemory, Adjustment);
                }
                return m_quickFitAdjustment;
            }
        }
    }
}
