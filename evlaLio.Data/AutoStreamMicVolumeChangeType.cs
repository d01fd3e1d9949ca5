/*
 * Enumerates three volume-change choices: no change, decrease, or mute.
 */
namespace evlaLio.Data
{
    public enum AutoStreamMicVolumeChangeType
    {
        NoChange,
        Decrease,
        Mute
    }
}
