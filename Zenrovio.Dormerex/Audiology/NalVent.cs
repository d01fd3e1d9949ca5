namespace Zenrovio.Dormerex.Audiology
{
    /// <summary>
    /// The earmould coupling the NAL formulas correct for: the rows TIGHT through OPEN of the NAL-NL1
    /// engine's vent tables (NL1DLL.Ventout, NL1DLL.VentIn). NoVent is the tight, unvented mould.
    /// </summary>
    public enum NalVent
    {
        NoVent = 0,
        Occluded = 1,
        OneMillimetre = 2,
        TwoMillimetre = 3,
        ThreeMillimetre = 4,
        Open = 5
    }
}
