namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments.Memory
{
    using Framework;
    using Instrument;
    using System;

    /// <summary>
    /// The instrument channel adjustment for HIA SDSP instruments
    /// </summary>
    public class HIAGainForLoudMusicMultiAdjustment : MusicQuickFitAdjustmentBase
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="HIAGainForLoudMusicMultiAdjustment"/> class.
        /// </summary>
        public HIAGainForLoudMusicMultiAdjustment(IMemory parentMemory)
            : base(parentMemory, InputLevel.Loud)
        {
            // Same base as the soft-music gain adjustment but with InputLevel.Loud. Apart from
            // that level, only the name set here differs.
            this.m_name = AdjustmentNames.GainForLoudMusic;
        }
    }
}
