namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.DataLog
{
    /// <summary>
    /// Positions of the adjustments the data log recommendations compare and set. Gain reduction
    /// adjustments run Off, MinActive (low), Moderate (medium) and up; the two-step quiet and
    /// expansion adjustments run Off, MinActive, Active; directionality runs Off (omni), MinActive
    /// (directional), Dynamic.
    /// </summary>
    public static class AdjustmentPositionNames
    {
        public const int Off = 0;
        public const int MinActive = 1;
        public const int Moderate = 2;
        public const int Active = 2;
        public const int Dynamic = 2;
    }
}
