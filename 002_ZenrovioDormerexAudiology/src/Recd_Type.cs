namespace Zenrovio.Dormerex.Audiology
{
    /// <summary>
    /// How the real-ear-to-coupler difference was obtained. Average (0) is no measured RECD; the
    /// others are measured with an HA1 or HA2 coupler through a foam plug or the earmold, or taken
    /// from the advanced real-ear model (ARE). Their numbers are those of the matching
    /// Acoustic_Transform_Procedures.
    /// </summary>
    public enum Recd_Type
    {
        Average = 0,
        HA1_FoamPlug = 1,
        HA2_FoamPlug = 2,
        HA1_EarMold = 3,
        HA2_EarMold = 4,
        ARE = 9
    }
}
