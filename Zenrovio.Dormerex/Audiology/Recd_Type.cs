namespace Zenrovio.Dormerex.Audiology
{
    /// <summary>
    /// Where a real-ear-to-coupler difference comes from: Average (0) is the predicted one; the
    /// others are measured on an HA-1 or HA-2 coupler with a foam plug or the wearer's earmould, or
    /// by the advanced real-ear model (ARE).
    /// </summary>
    public enum Recd_Type
    {
        Average = 0,
        HA1_FoamPlug = 1,
        HA2_FoamPlug = 2,
        HA1_EarMold = 3,
        HA2_EarMold = 4,
        ARE = 5
    }
}
