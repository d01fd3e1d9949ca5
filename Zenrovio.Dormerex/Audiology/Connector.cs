namespace Zenrovio.Dormerex.Audiology
{
    /// <summary>
    /// How the instrument connects to the earpiece; None (0) is none chosen. Classic is the adult
    /// earhook and MicroClassic the pediatric one.
    /// </summary>
    public enum Connector
    {
        None = 0,
        Earhook = 1,
        ThinTube = 2,
        PediatricEarhook = 3,
        BTEThinTube = 4,
        CIC = 5,
        Earbud = 6,
        MediumBTEHook = 7,
        OrdinaryDomeTube = 8,
        Rec = 9,
        ReceiverFitAccessory = 10,
        SmallBTEHook = 11,
        NONE = None,
        Unknown = None,
        Classic = Earhook,
        Standard = Earhook,
        MicroClassic = PediatricEarhook
    }
}
