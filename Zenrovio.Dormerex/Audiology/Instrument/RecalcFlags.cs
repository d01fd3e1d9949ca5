using System;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Is used with the IInstrument.RequestDerivedCalculations method to specify which parameters
    /// to immediately derive the calculations for.
    /// </summary>
    [Flags]
    public enum RecalcFlags
    {
        /// <summary>Self derivation</summary>
        Self = 0x01,

        /// <summary>Tandem derivation</summary>
        Tandem = 0x02,

        /// <summary>Adjacent derivation</summary>
        Adjacent = 0x04,

        /// <summary>Both Self and Tandem derivation</summary>
        SelfTandem = Self | Tandem,

        /// <summary>
        /// All three derivations; each flag is a single bit, so they combine freely.
        /// </summary>
        SelfTandemAdjacent = Self | Tandem | Adjacent,
        Max = Self,
        Min = Self,
        Recalculate = Self,
        RecalculatePositions = SelfTandem,
    }
}
