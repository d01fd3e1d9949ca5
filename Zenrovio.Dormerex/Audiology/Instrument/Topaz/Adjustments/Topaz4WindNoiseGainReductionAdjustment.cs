namespace Zenrovio.Dormerex.Audiology.Instrument.Topaz.Adjustments
{
    using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;

    /// <summary>
    /// Topaz4 firmware 1.1 and higher wind noise adjustment
    /// </summary>
    public class Topaz4WindNoiseGainReductionAdjustment : HIAWindNoiseGainReductionAdjustment
    {
        /// <summary>
        /// Load 1.1 firmware specific tooltips (preserving base class tooltips)
        /// </summary>
        protected override void LoadGainAdaptationToolTips()
        {
            // Entry zero keeps the regular tooltip and entry one holds the strong tooltip, so the
            // list index follows the setting position.
            var toolTips = new System.Collections.Generic.List<string>();

            // add base tootltips as entry zero
            toolTips.Add(AudiologyTranslator.GetString(Audiology.AudiologyStringKeys.ToolTipRegular));

            // Format: Strong can be reduced to up to from 
            // Need to reconstruct this string in case string format is updated, still only by 5 dB (value for formatting is parameter)
            var tip = string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0} {1} {2}", AudiologyTranslator.GetString(Audiology.AudiologyStringKeys.ToolTipMax), "{0}", AudiologyTranslator.GetString(Audiology.AudiologyStringKeys.ToolTipBelowExpandGain));

            // build the tooltip and pass back up
            toolTips.Add(string.Format(System.Globalization.CultureInfo.CurrentCulture, tip, 5));

            // This replaces the whole tooltip array from the base class. Only these two entries
            // remain after the override.
            m_ToolTipList = toolTips.ToArray();
        }
    }
}
