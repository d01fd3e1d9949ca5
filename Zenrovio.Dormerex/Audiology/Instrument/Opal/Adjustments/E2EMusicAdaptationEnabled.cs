/*
 * Holds the ear-to-ear music adaptation on/off setting as a trained firmware parameter, with
 * translated tooltip and undo text.
 */
using Zenrovio.Dormerex.Engineering.Firmware;


namespace Zenrovio.Dormerex.Audiology.Instrument.Opal.Adjustments
{
    using Translation = Zenrovio.Dormerex.Audiology.AudiologyTranslator;
    /// <summary>
    /// Ear-to-ear music adaptation on/off, kept as a trained parameter.
    /// </summary>
    public class E2EMusicAdaptationEnabled : OpalE2EInstrumentBaseAdjustment
    {
        public E2EMusicAdaptationEnabled()
        {
            m_name = "E2EMusicAdaptationEnabled";
            m_undoTextType = UndoTextType.UseBaseText;
            m_ToolTipTextBase = Translation.GetString("zzz Ear to Ear Music Adaptation");
            // The undo text joins the generic change-adjustment string and the music-program
            // string with ": ".
            m_undoText = Translation.GetString(AudiologyStringKeys.ChangeAdjustment) + ": " + Translation.GetString(AudiologyStringKeys.MusicProgramEnabled);

            ParameterType = ParameterType.Trained;
            // The parameter is the unpacked ear-to-ear music adaptation flag, so position changes
            // are read from and written to that parameter.
            ParamIdentifier = ParamIdentifier.unpacked_E2E_music_adaptation_enabled;
        }
    }
}
