namespace Zenrovio.Dormerex.Audiology
{
    /// <summary>
    /// The RECD measurement type the NAL formulas convert coupler targets with: PLUS6 (0) is the
    /// predicted RECD, HI_2CC (1) the HA-1 coupler and HA_2CC (2) the HA-2 coupler.
    /// </summary>
    public enum NAL_COUPLER_TYPE
    {
        PLUS6 = 0,
        HI_2CC = 1,
        HA_2CC = 2
    }
}
