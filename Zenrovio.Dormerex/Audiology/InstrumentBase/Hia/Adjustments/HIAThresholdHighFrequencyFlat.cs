/*
 * Flat threshold adjustment for the upper channels. It supplies the channel set and default
 * position that the shared flat base uses to offset each channel's compression threshold and to
 * resync the position from firmware.
 */
using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    public class HIAThresholdHighFrequencyFlat : HIAThresholdFrequencyFlatAdjustmentBase
    {
        #region Constructors

        public HIAThresholdHighFrequencyFlat()
        {
            m_name = CommonStrings.kWCTaThresholdHighFrequencyFlatAdjustmentName;
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.HiaAdjustmentThresholdHighFrequencyFlatToolTip);
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.HiaAdjustmentThresholdHighFrequencyFlatToolTip);
        }

        #endregion Constructors

        #region Properties

        public override int[] ChannelRange
        {
            get
            {
                // Channels 2 to 7 for these two shell codes, otherwise 3 to 7. The low-frequency
                // flat adjustment covers the channels below these, and the base reads element 0 as
                // the channel to compare against firmware.
                if (ParentMemory.ParentInstrument.Definition.AudiologyInstrumentConfig.ShellCode == ShellCode.Flexsion16 || ParentMemory.ParentInstrument.Definition.AudiologyInstrumentConfig.ShellCode == ShellCode.Amigo16)
                {
                    return new[] { 2, 3, 4, 5, 6, 7 };
                }

                return new[] { 3, 4, 5, 6, 7 };
            }
        }
        
        #endregion Properties

        #region Methods

        protected override void OnParentSet()
        {
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);
        }

	    public override double GetDefaultTaperValue()
		{
			// The base adds Taper[position] minus this value to each looked-up threshold, so the
			// default position adds zero offset. The taper needs at least nine entries for index
			// 8.
			return this.Taper[this.GetDefaultPosition()];
		}

		public override int GetDefaultPosition()
		{
			return 8;
		}

	    #endregion Methods
    }
}
