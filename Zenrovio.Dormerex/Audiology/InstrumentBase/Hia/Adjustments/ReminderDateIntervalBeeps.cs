namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// Positions of the reminder beep tones enabled adjustment.
    /// </summary>
    public enum ReminderDateIntervalBeeps
    {
        Off = 0,
        On = 1,
    }
}
