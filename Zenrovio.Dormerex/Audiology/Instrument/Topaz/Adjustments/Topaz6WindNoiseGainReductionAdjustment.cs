namespace Zenrovio.Dormerex.Audiology.Instrument.Topaz.Adjustments
{
    using System.Collections.Generic;
    using System.Globalization;
    using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
    using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;

    /// <summary>
    /// The constructor flag chooses the taper and the tooltips when the parent is set. It cannot be
    /// changed later.
    /// </summary>
    public class Topaz6WindNoiseGainReductionAdjustment : HIAWindNoiseGainReductionAdjustment
    {
        private bool m_firmware1_2AndHigher;

        public Topaz6WindNoiseGainReductionAdjustment(bool firmware1_2AndHigher)
        {
            m_firmware1_2AndHigher = firmware1_2AndHigher;
        }

        /// <summary>
        /// The taper is read from the parent instrument, so it is only resolved once the parent is
        /// known.
        /// </summary>
        protected override void OnParentSet()
        {
            base.OnParentSet();

            if (m_firmware1_2AndHigher)
            {
                // The taper key is the adjustment name with "ForFirmware1_2_AndHigher" added to
                // the end. The lookup table must hold an entry under that name.
                m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name + "ForFirmware1_2_AndHigher");

                // Firmware 1.2 specific tooltips
                LoadGainAdaptationToolTips();
            }
            else
            {
                // Below firmware 1.2, the tooltips are left as the base class made them, and the
                // plain-name taper is used.
                m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);
            }
        }

        /// <summary>
        /// Entry zero is the regular tooltip. Entry one is the maximum text followed by the
        /// below-expand-gain text, with 5 dB inserted.
        /// </summary>
        protected override void LoadGainAdaptationToolTips()
        {
            var toolTips = new System.Collections.Generic.List<string>();

            // add base tootltips as entry zero
            toolTips.Add(AudiologyTranslator.GetString(Audiology.AudiologyStringKeys.ToolTipRegular));

            // Format: Strong can be reduced to up to from 
            // Need to reconstruct this string in case string format is updated, still only by 5 dB (value for formatting is parameter)
            var tip = string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0} {1} {2}", AudiologyTranslator.GetString(Audiology.AudiologyStringKeys.ToolTipMax), "{0}", AudiologyTranslator.GetString(Audiology.AudiologyStringKeys.ToolTipBelowExpandGain));

            // build the tooltip and pass back up
            toolTips.Add(string.Format(System.Globalization.CultureInfo.CurrentCulture, tip, 5));

            // This replaces the base tooltip array with two entries.
            m_ToolTipList = toolTips.ToArray();
        }
    }
}
