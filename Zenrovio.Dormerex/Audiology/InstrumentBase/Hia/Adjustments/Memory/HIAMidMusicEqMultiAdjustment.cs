namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments.Memory
{
    using Framework;
    using Instrument;
    using System;

    /// <summary>
    /// The instrument channel adjustment for HIA SDSP instruments
    /// </summary>
    public class HIAMidMusicEqMultiAdjustment : MusicQuickFitAdjustmentBase
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="HIAMidMusicEqMultiAdjustment"/> class.
        /// </summary>
        public HIAMidMusicEqMultiAdjustment(IMemory parentMemory)
            : base(parentMemory, InputLevel.Soft)
        {
            // Shares InputLevel.Soft with the soft-music gain and other EQ bands. Only the name
            // assigned here distinguishes this adjustment.
            this.m_name = AdjustmentNames.MidMusicEq;
        }
    }
}
