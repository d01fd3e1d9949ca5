namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia
{
    /// <summary>
    /// The direct audio input (DAI) mode of a memory, as the firmware's DAI mode parameter and the
    /// DAI adjustment's position hold it: off (the microphones alone), DAI on (one), DAI on with the
    /// automatic volume control (two), or DAI on for the telephone, the mode whose input takes the
    /// place of the microphones as a coil's does (default).
    /// </summary>
    public enum DAIType
    {
        Off = 0,
        DAIOne = 1,
        On = DAIOne,
        DAITwo = 2,
        On_wAVC = DAITwo,
        On_Telephone = 3,
        Default = On_Telephone,
    }
}
