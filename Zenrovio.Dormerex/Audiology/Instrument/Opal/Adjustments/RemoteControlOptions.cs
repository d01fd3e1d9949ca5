namespace Zenrovio.Dormerex.Audiology.Instrument.Opal.Adjustments
{
    /// <summary>
    /// Positions of the RemoteControlType adjustment, in the order of its taper's labels.
    /// </summary>
    public static class RemoteControlOptions
    {
        public const int None = 0;
        public const int TwoButtonNativeJack = 1;
        public const int TwoButtonHeaderCable = 2;
    }
}
