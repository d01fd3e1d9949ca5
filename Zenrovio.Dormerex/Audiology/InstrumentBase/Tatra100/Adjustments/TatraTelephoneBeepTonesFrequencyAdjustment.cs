using System;
using System.ComponentModel.Composition;
using System.Linq;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Audiology.Feature;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments
{
	/// <summary>
	/// Adjusts the Telephone Beep Tones Frequency
	/// </summary>
	public class TatraTelephoneBeepTonesFrequencyAdjustment : HIAInstrumentAdjustmentBase, IPresentationAdjustment , IIndicatorFrequency
    {

		public TatraTelephoneBeepTonesFrequencyAdjustment()
			: base()
        {
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.MdBdObiO);
            m_undoTextType = UndoTextType.RemoteControl;
            m_name = "TelephoneBeepTonesFrequency";
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.hdlld);
		}

		#region AudiologyInstrumentAdjustmentBase Overrides

		public override AdjustmentType AdjustmentType
		{
			get { return AdjustmentType.Immediate; }
		}

		/// <summary>
		/// Fetches the array of performance strings for later use, and sets the value entry table equal to the 
		/// taper's entry table.
		/// </summary>
		protected override void OnParentSet()
		{
			m_taper =  m_parentInstrument.TaperLookup.GetAdjustmentTaper(m_name); 
			m_performanceStringList = m_parentInstrument.TaperLookup.FillPerformanceStringList(Name, new string[] { AudiologyTranslator.GetString(AudiologyStringKeys.KlsjpVNJ) }, Taper);
			m_performanceString = (string)m_performanceStringList.GetValue(0);

			m_performanceListFilled = true;

            // Setting the adjustment as "disabled" will prevent it from being drawn in the navigation panel.
            SetEnabled(Taper.Count > 1);
		}

		/// <summary>
		/// Synchronizes the adjustment's value with all of the adjustment's firmware parameters.
		/// </summary>
		protected override void OnSyncPositionWithParameters(bool trusted)
		{
            // The beep tone parameters of the first memory that plays the telephone beep tone decide
            // whether the parameters need to be synced again.

            TatraInstrument myInstrument = (TatraInstrument)ParentInstrument;
            // The check starts as true, so with no memory that plays the telephone beep tone there
            // is nothing to resync.
            bool TBTcheck = true;

            // The loop breaks after the first matching memory, so later memories are never
            // checked.
            for (int index = 0; index < m_parentInstrument.BaseMemories.Count(); index++)
            {
                // Check params 478, 477, 510 and 509 for the first memory that plays the telephone beep tone.
                if (myInstrument.SwitchToMemoryIndexPlaysTelephoneBeepTone(index))
                {
                    // All four parameters in memory type 503 must read exactly 1; if any one
                    // differs, the whole beep tone set is resynced.
                    TBTcheck = (1 == myInstrument.GetParamValue( (Zenrovio.Dormerex.Engineering.Firmware.Memory.MemoryTypeID)503,
                        (ParamIdentifier)478, index) )
                        && (1 == 
                        myInstrument.GetParamValue((Zenrovio.Dormerex.Engineering.Firmware.Memory.MemoryTypeID)503, (ParamIdentifier)477, 
                        index) ) && (1 == myInstrument.GetParamValue((Zenrovio.Dormerex.Engineering.Firmware.Memory.MemoryTypeID)503, 
                        (ParamIdentifier)510, index) && (1 == myInstrument.GetParamValue((Zenrovio.Dormerex.Engineering.Firmware.Memory.MemoryTypeID)503, 
                        (ParamIdentifier)509, index) ));
                    break;
                }
            }

            if (!TBTcheck)
            {
                // The positions passed here are placeholders; the override below ignores them and
                // always resyncs the telephone beep tones and their frequency.
                OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(0, 0, 0));
            }

        }

        /// <summary>
        /// Syncs the memory change and the telephone beep tone parameters of the instrument.
        /// </summary>
        protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ((TatraInstrument)ParentInstrument).SyncMemoryChangeAndTelephoneBeepTones(
                TatraInstrument.BeepToneParamsToSync.TelephoneBeepTones | TatraInstrument.BeepToneParamsToSync.BeepTonesFrequency);
        }

        /// <summary>
        /// Does nothing; this adjustment is only set internally.
        /// </summary>
        /// <param name="e">The event that triggered this adjustment.</param>
        protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
		{

		}

        #endregion AudiologyInstrumentAdjustmentBase Overrides

        #region IIndicatorFrequency
        public IndicatorPresentationType CurrentPresentationType
        {
            get { return IndicatorPresentationType.WarbleTone; }
        }

        public bool IsSpeechAvailable
        {
            get { return false; }
        }

        /// <summary>
        /// These are the only four pitches offered, in hertz; presentation is warble only, with no
        /// speech.
        /// </summary>
        public int[] GetWarbleToneFrequencies()
        {
            return new int[] { 500, 1000, 1500, 2000 };
        }
        #endregion IIndicatorFrequency


    }
}
