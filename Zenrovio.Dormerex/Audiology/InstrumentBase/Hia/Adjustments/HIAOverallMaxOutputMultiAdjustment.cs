/*
 * Groups the overall max output adjustments of a memory under one name, undo text and tooltip. An
 * increment lowers every child position by the increment count, clamped so no child goes below its
 * MaxEnabledPosition. The call reports whether any child actually moved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Audiology.Definition;


namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// This class is used to determine the min and max position for the overall max output adjustment.
    /// </summary>
    public class HIAOverallMaxOutputMultiAdjustment : MultiAdjustmentBase
    {
        #region Constructors

        public HIAOverallMaxOutputMultiAdjustment(IMemory parentMemory)
            : base(parentMemory)
        {
            m_name = HiaBaseDeviceAdjustments.OverallMaxOutput;
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.OverallMaxOutputAdjustment);
            m_baseToolTipText = AudiologyTranslator.GetString(AudiologyStringKeys.OverallMaxOutputLimitsTheMexOutput);
        }

        #endregion

        #region Adjustment Members

        #region IMultiAdjustment Members

        /// <summary>
        /// Returns false when there are no child adjustments or when every child was already at its
        /// limit.
        /// </summary>
        protected override bool OnIncrement(int incrementCount)
        {
            bool somethingChanged = false;

            if (this.Adjustments != null)
            {
                // Positions are recorded before any write, so the change check compares against
                // the state before this call.
                Dictionary<string, int> oldPosition = new Dictionary<string, int>();

                foreach (string key in this.Adjustments.Keys)
                {
                    oldPosition[key] = this.Adjustments[key].Position;
                }

                foreach (string key in this.Adjustments.Keys)
                {
                    // Each child must implement IMaxOutputAdjustment or the cast throws. For
                    // example, old position 5, increment 2 and MaxEnabledPosition 4 give Max(4, 3)
                    // = 4.
                    this.Adjustments[key].Position = Math.Max(((IMaxOutputAdjustment)this.Adjustments[key]).MaxEnabledPosition,
                       oldPosition[key] - incrementCount);
                }

                // True if at least one child's position now differs from its recorded value.
                somethingChanged = this.Adjustments.Keys.Any(key =>
                                                    !(this.Adjustments[key].Position == oldPosition[key]));
            }

            return somethingChanged;
        }

        #endregion
        #endregion

    }


}
