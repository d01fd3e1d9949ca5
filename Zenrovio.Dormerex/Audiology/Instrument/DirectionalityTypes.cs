namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Positions of a memory's Directionality adjustment.
    /// </summary>
    public static class DirectionalityTypes
    {
        public const int Omnidirectional = 0;
        public const int Directional = 1;
        public const int AutoDir = 2;
        public const int AutoMic = 3;
    }
}
