namespace Zenrovio.Dormerex.Audiology.Instrument.Topaz.Adjustments
{
    using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;

    /// <summary>
    /// Topaz8 datasheet firmware 1.1 wind noise gain reduction
    /// </summary>
    public class Topaz8NXWindNoiseGainReductionAdjustment : HIAWindNoiseGainReductionAdjustment
    {
        /// <summary>
        /// Load 8 datasheet firmware specific tooltips (preserving base class tooltips)
        /// </summary>
        protected override void LoadGainAdaptationToolTips()
        {
            // Entry zero keeps the regular tooltip and entry one the strong tooltip, so the list
            // index follows the setting position.
            var toolTips = new System.Collections.Generic.List<string>();

            // add base tootltips as entry zero
            toolTips.Add(AudiologyTranslator.GetString(Audiology.AudiologyStringKeys.ToolTipRegular));

            // Format: Strong can be reduced to up to from 
            // Need to reconstruct this string in case string format is updated, still only by 5 dB (value for formatting is parameter)
            var tip = string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0} {1} {2}", AudiologyTranslator.GetString(Audiology.AudiologyStringKeys.ToolTipMax), "{0}", AudiologyTranslator.GetString(Audiology.AudiologyStringKeys.ToolTipBelowExpandGain));

            // build the tooltip and pass back up
            toolTips.Add(string.Format(System.Globalization.CultureInfo.CurrentCulture, tip, 5));

            // This replaces the whole base tooltip array. Only these two entries remain, and the
            // strong entry always states 5 dB.
            m_ToolTipList = toolTips.ToArray();
        }
    }
}
