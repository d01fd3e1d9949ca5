namespace Zenrovio.Dormerex.Audiology
{
    /// <summary>
    /// The aid type of the NAL formulas: the first index of the NAL-NL1 engine's microphone location
    /// table (NL1DLL.MLE), where 0 is a CIC and also selects the CIC RECD correction.
    /// </summary>
    public enum NalStyle
    {
        Cic = 0,
        Itc = 1,
        Ite = 2,
        Bte = 3
    }
}
