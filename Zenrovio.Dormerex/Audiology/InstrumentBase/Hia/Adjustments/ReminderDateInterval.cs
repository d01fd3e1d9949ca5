namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// Positions of the reminder date interval adjustment; position 0 sets no reminder.
    /// </summary>
    public enum ReminderDateInterval
    {
        Off = 0,
    }
}
