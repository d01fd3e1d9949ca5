namespace Zenrovio.Dormerex.Audiology.TargetGeneration
{
    /// <summary>
    /// The coupler a NAL coupler target refers to; the number is the target argument of the NAL-NL1
    /// engine's coupler gain (0 is the real ear, 1 the 2cc coupler).
    /// </summary>
    public enum Recd_Coupler_Type
    {
        RealEar = 0,
        RECD2CC = 1
    }
}
