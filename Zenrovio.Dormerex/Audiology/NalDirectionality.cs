namespace Zenrovio.Dormerex.Audiology
{
    /// <summary>
    /// The direction argument of the NAL formulas (NL1DLL.getDirMicOffset): 0 is sound from the front
    /// on an omnidirectional aid.
    /// </summary>
    public enum NalDirectionality
    {
        OmniDirectionalMic = 0,
        DirectionalMic = 1
    }
}
