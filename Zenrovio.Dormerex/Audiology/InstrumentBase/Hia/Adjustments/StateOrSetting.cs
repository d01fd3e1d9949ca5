namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// Firmware value of an on/off state or setting.
    /// </summary>
    public enum StateOrSetting
    {
        Off = 0,
        On = 1
    }
}
