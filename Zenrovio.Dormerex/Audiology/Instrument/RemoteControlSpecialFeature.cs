namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// What the remote control's special feature button does; the positions of the remote control
    /// special feature adjustment, which index its taper. Position 1 follows the self check switch
    /// (OpalE2ESelfCheckInitializationEnabledAdjustment), 2 and 3 sound the audio stream and noise
    /// control tones (SpecialFeatureIndicator; the taper's label 3 is the directional or omni
    /// choice), and 4 hands memory 4 to the remote (MemoryBase).
    /// </summary>
    public enum RemoteControlSpecialFeature
    {
        None = 0,
        SelfCheck,
        AccessoryPower,
        EasyListen,
        JumpToMemory4,
        Tinnitus,
        TinnitusOnOff
    }
}
