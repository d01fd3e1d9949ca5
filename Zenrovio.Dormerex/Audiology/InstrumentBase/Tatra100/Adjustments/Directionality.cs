namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments
{
    /// <summary>
    /// Positions of the Tatra directionality adjustment (and of direct audio input, which uses the
    /// same positions). A two position taper has only the first two.
    /// </summary>
    public static class Directionality
    {
        public const int FixedOmni = 0;
        public const int Adaptive = 1;
        public const int FixedDirectional = 2;
        public const int FullForward = 3;
    }
}
