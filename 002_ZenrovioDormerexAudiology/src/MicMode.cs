namespace Zenrovio.Dormerex.Audiology
{
    /// <summary>
    /// The microphone mode of a memory's input. TelecoilMicMuted and TinnitusMicMuted are the modes
    /// with the microphones muted.
    /// </summary>
    public enum MicMode
    {
        Normal = 0,
        Omni = 1,
        Directional = 2,
        Monomic = 3,
        Telecoil = 4,
        TelecoilMicMuted = 5,
        TinnitusMicMuted = 6,
        ConsolidatedPhoneStreaming = 7,
        DAIOnly = 8,
        StaticMicMute = 9,
        StaticMicUnmute = 10,
        WIDZ = 11,
        Unknown = -1,
        Undefined = Unknown,
        Binaural = 1100,
    }
}
