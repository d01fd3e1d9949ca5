namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments
{
    /// <summary>
    /// Positions of the directionality plus switch.
    /// </summary>
    public static class DirectionalityPlus
    {
        public const int OFF = 0;
        public const int ON = 1;
    }
}
