/*
 * Holds the CanSoundspace flag used to initialize the soundspace start card.
 */
namespace AndroidApp.Fragments
{
    public class SoundspaceData
    {
        public bool CanSoundspace { get; set; }
    }
}
