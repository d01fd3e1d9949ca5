namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments.Memory
{
    using Framework;
    using Instrument;
    using System;

    /// <summary>
    /// The instrument channel adjustment for HIA SDSP instruments
    /// </summary>
    public class HIAGainForSoftMusicMultiAdjustment : MusicQuickFitAdjustmentBase
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="HIAGainForSoftMusicMultiAdjustment"/> class.
        /// </summary>
        public HIAGainForSoftMusicMultiAdjustment(IMemory parentMemory)
            : base(parentMemory, InputLevel.Soft)
        {
            // Uses InputLevel.Soft, as the bass, mid and treble music EQ adjustments also do. The
            // name set here is what tells them apart.
            this.m_name = AdjustmentNames.GainForSoftMusic;
        }
    }
}
