namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// Values of firmware flag parameters: UNCHECKED for a cleared flag (an as-tone flag that is
    /// cleared selects a voice phrase), NA for a position that stands for no frequency.
    /// </summary>
    public enum ParameterValue_V2
    {
        NA = -1,
        UNCHECKED = 0,
    }
}
