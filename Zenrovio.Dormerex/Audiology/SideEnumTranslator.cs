/*
 * Maps a Side to its text in the user's language, choosing one AudiologyTranslator key per defined
 * value and an undefined key for anything else.
 */
namespace Zenrovio.Dormerex.Audiology
{
    /// <summary>
    /// The name of a side in the user's language, for the descriptions of adjustments.
    /// </summary>
    public static class SideEnumTranslator
    {
        public static string GetTranslatedAudiologySide(Side side)
        {
            switch (side)
            {
                case Side.Left:
                    return AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_Side_Left);
                case Side.Right:
                    return AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_Side_Right);
                // Binaural equals Both (Left | Right), so the combined value gets this text.
                case Side.Binaural:
                    return AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_Side_Binaural);
                case Side.None:
                    return AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_Side_None);
                // Reached only by values outside 0 to 3, such as an integer cast to Side.
                default:
                    return AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_Side_Undefined);
            }
        }
    }
}
