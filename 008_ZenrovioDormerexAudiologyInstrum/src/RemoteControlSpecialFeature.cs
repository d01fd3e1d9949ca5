namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// What the remote control's special feature button does; the positions of the remote control
    /// special feature adjustment.
    /// </summary>
    public enum RemoteControlSpecialFeature
    {
        None = 0,
        Tinnitus,
        TinnitusOnOff,
        JumpToMemory4,
        AccessoryPower,
        SelfCheck,
        EasyListen
    }
}
