namespace Zenrovio.Dormerex.Audiology
{
    /// <summary>
    /// The microphone argument of the NAL formulas, which with the directionality picks the row of
    /// the microphone location and open-ear tables (NL1DLL.getDirMicOffset): 0 is the omnidirectional
    /// microphone response.
    /// </summary>
    public enum NalMic
    {
        LinearMic = 0,
        DirectionalMic = 1
    }
}
