namespace Zenrovio.Dormerex.Audiology
{
    /// <summary>
    /// The bandwidth argument of the NAL formulas: Narrow (0) corrects each channel's compression
    /// threshold by its bandwidth, Wide (1) by the fixed broadband correction.
    /// </summary>
    public enum Nal_BandWidth
    {
        Narrow = 0,
        Wide = 1
    }
}
