namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia
{
    /// <summary>
    /// The direct audio input (DAI) mode of a memory, as the firmware's DAI mode parameter and the
    /// DAI adjustment's position hold it: off (the default), DAI on (one), DAI on with the
    /// automatic volume control (two), or DAI on for the telephone.
    /// </summary>
    public enum DAIType
    {
        Default = 0,
        Off = Default,
        DAIOne = 1,
        On = DAIOne,
        DAITwo = 2,
        On_wAVC = DAITwo,
        On_Telephone = 3,
    }
}
