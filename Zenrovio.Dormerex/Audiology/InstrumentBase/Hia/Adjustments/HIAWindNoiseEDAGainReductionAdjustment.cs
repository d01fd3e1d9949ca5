/*
 * Builds wind noise tooltips with one entry per taper position: a fixed noise reduction text for
 * position 0 and a numbered text for each later step.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    public class HIAWindNoiseEDAGainReductionAdjustment : HIAWindNoiseGainReductionAdjustment
    {
        protected override void LoadGainAdaptationToolTips()
        {
            List<string> tooltips = new List<string>();
            tooltips.Add(AudiologyTranslator.GetString(AudiologyStringKeys.HiaAdjustmentNoiseReductionToolTip));
            // The inner "{0}" survives this first format as a placeholder, giving a second format
            // string that is filled per position.
            string tooltipBase = string.Format(CultureInfo.CurrentCulture, "{0} {1} {2}", AudiologyTranslator.GetString(AudiologyStringKeys.HiaAdjustmentWindNoiseTopBaseToolTip), "{0}", AudiologyTranslator.GetString(AudiologyStringKeys.HiaAdjustmentWindNoiseBottomBaseToolTip));

            for (int i = 1; i < Taper.Count; i++)
            {
                // Step i shows 7.5*i with the fraction dropped: 1 gives 7, 2 gives 15, 3 gives 22.
                tooltips.Add(string.Format(CultureInfo.CurrentCulture, tooltipBase, Math.Truncate(7.5 * i)));
            }
            m_ToolTipList = tooltips.ToArray();
        }
    }
}
