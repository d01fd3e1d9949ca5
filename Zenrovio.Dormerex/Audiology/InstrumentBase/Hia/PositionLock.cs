namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia
{
    /// <summary>
    /// Positions of an enable adjustment compared with its Position as numbers: Locked is off
    /// (position 0), Unlocked is on (position 1).
    /// </summary>
    public static class PositionLock
    {
        public const int Locked = 0;
        public const int Unlocked = 1;
    }
}
