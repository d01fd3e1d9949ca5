/*
 * Flat threshold adjustment for the lowest channels. It feeds its channel set and default position
 * into the shared flat base, which offsets compression thresholds and resyncs the position from
 * firmware.
 */
using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    public class HIAThresholdLowFrequencyFlat : HIAThresholdFrequencyFlatAdjustmentBase
    {
        #region Constructors

        public HIAThresholdLowFrequencyFlat()
        {
            m_name = CommonStrings.kWCTaThresholdLowFrequencyFlatAdjustmentName;
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.HiaAdjustmentThresholdLowFrequencyFlatToolTip);
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.HiaAdjustmentThresholdLowFrequencyFlatToolTip);
        }

        #endregion Constructors

        #region Properties

        public override int[] ChannelRange
        {
            get
            {
                // Channels 0 and 1 for these shell codes, otherwise 0 to 2. This fits against the
                // high-frequency flat range, which starts at 2 or 3 for the same shell codes.
                if (ParentMemory.ParentInstrument.Definition.AudiologyInstrumentConfig.ShellCode == ShellCode.Flexsion16 || ParentMemory.ParentInstrument.Definition.AudiologyInstrumentConfig.ShellCode == ShellCode.Amigo16)
                {
                    return new[] { 0, 1 };
                }

                return new[] { 0, 1, 2 };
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
			return this.Taper[this.GetDefaultPosition()];
		}

		public override int GetDefaultPosition()
		{
            // The default index is 3 when the instrument is fixed directional, else 6.
            // GetDefaultTaperValue reads the taper at this index, so the taper must reach it.
            if (this.ParentMemory.ParentInstrument.IsFixedDirectional)
                return 3;
		    return 6;
		}

	    #endregion Methods
    }
}
