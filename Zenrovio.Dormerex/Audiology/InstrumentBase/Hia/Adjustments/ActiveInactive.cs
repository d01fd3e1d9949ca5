namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// Positions of an active/inactive adjustment.
    /// </summary>
    public enum ActiveInactive
    {
        Inactive = 0,
        Active = 1
    }
}
