namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// Direct audio input: the firmware DAI modes (Off, On, On_wAVC, On_Telephone) and the positions of the direct audio input adjustment (Default, DAIOne, DAITwo).
    /// </summary>
    public enum DAIType
    {
        Off = 0,
        On = 1,
        On_wAVC = 2,
        On_Telephone = 3,
        Default = 0,
        DAIOne = 1,
        DAITwo = 2
    }
}
