using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;

using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Instrument;
using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments
{
    /// <summary>
    /// <para>
    /// TelephoneBeepTones Enabled adjustment
    /// </para>
    /// <para>
    /// This adjustment has two positions: 0-Off and 1-On.
    /// </para>
    /// </summary>
    public class TatraTelephoneBeepTonesEnabledAdjustment : HIAInstrumentAdjustmentBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TatraTelephoneBeepTonesEnabledAdjustment"/> class.
        /// </summary>
        public TatraTelephoneBeepTonesEnabledAdjustment()
        {
            m_name = AdjustmentNameStrings.TelephoneBeepTonesEnabled;
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.TelephoneBeepTonesEnabled);
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_InstrumentBase_Hia_Adjustments_HIATelephoneBeepTonesEnabledAdjustment_ToolTip);
            m_undoTextType = UndoTextType.NoActionText;
            // The position starts at On before any sync; OnParentSet must still load the taper
            // before Taper is indexed.
            m_position = 1; // default to on
        }

        /// <summary>
        /// Gets the adjustment type.
        /// </summary>
        public override AdjustmentType AdjustmentType
        {
            get
            {
                return AdjustmentType.Dynamic;
            }
        }

        /// <summary>
        /// Occurs when adjustment is changed.
        /// </summary>
        /// <param name="e">The event args.</param>
        protected override void OnSetPositionInternally( AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
        }

        /// <summary>
        /// Occurs when adjustment is changed.
        /// </summary>
        /// <param name="e">The event args.</param>
        protected override void OnSetPositionExternally( AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
            ChangeThingsThatAffectOtherAdjustments(e);
        }
        
        /// <summary>
        /// Updates the indicators affected by this adjustment.
        /// </summary>
        /// <param name="e">The event args.</param>
        private void ChangeThingsThatAffectOtherAdjustments( AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // Force an update of the indicators if we are supporting Allegro
            if (m_parentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.Allegro) && m_parentInstrument.IndicatorMgr != null)
            {
                m_parentInstrument.IndicatorMgr.RecalcGlobal();

                // If the control is being enabled, use the setting for TelephoneBeepToneLevel that was left over when the control was last disabled.
                if (e.OldPosition == 0 && e.NewPosition == 1)
                {
                    m_parentInstrument.IndicatorMgr.SetNewlyEnabledIndicatorToAverageLevel(IndicatorNameStrings.TelephoneBeepTonesLevel);
                }
            }
        }
        
        /// <summary>
        /// helper function to keep derived classes from having to override both.
        /// </summary>
        /// <param name="e">The event args.</param>
        private void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // This stores it in the fitting MDA so it can be saved to file.  The parameter writes are taken care of below.
            ((IFittingMdaV1)m_parentInstrument.FittingMDA).TatraTelephoneBeepTonesEnabledPosition = e.NewPosition;
            ((TatraInstrument)m_parentInstrument).SyncMemoryChangeAndTelephoneBeepTones(TatraInstrument.BeepToneParamsToSync.BeepTonesEnabled | TatraInstrument.BeepToneParamsToSync.BeepTonesLevel | TatraInstrument.BeepToneParamsToSync.TelephoneBeepTones | TatraInstrument.BeepToneParamsToSync.BeepTonesFrequency);
            CalculateAndSetPerformanceString(e.NewPosition);
        }

        /// <summary>
        /// This method is called to sync the position of the adjustment with parameter writes.
        /// </summary>
        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            // The position comes only from the fitting MDA, not from firmware parameters. A value
            // outside the taper range throws when the taper is indexed.
            TatraInstrument parentInstrument = m_parentInstrument as TatraInstrument;

            double oldValue = Value;
            var oldPosition = Position;
            var newPosition = ((IFittingMdaV1)parentInstrument.FittingMDA).TatraTelephoneBeepTonesEnabledPosition;
            double newValue = Taper[newPosition];

            if (oldPosition == newPosition)
            {
                if (!trusted && oldValue != newValue) OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(oldPosition, newPosition, newPosition));
            }
            else
            {
                if (!trusted)
                {
                    SetPositionInternally(newPosition);
                }
                else
                {
                    SetPositionInternallyWithoutParameterChanges(newPosition);
                    CalculateAndSetPerformanceString(newPosition);
                }
            }
        }

        /// <summary>
        /// Calculates and sets the performance string for the given position.
        /// </summary>
        /// <param name="position">The new position.</param>
        private  void CalculateAndSetPerformanceString(int position)
        {
            // 'm_performanceListFilled' was introduced to avoid iterating over the taper possibilities for this adjustment when it is loaded. This increases load times for the adjustment where we previously repeatedly search the taper over and over. 
            // Moving this code to a OnParentSet override also didn't really help performance because the search is done here at the time of PSP creation, which costs the same amount of time.
            if (!m_performanceListFilled)
            {
                m_performanceStringList = ((HIAInstrument)m_parentInstrument).TaperLookup.FillPerformanceStringList(Name, Taper);
                m_performanceListFilled = true;
            }
            // The list is built once from the taper present at the first call, so a taper replaced
            // later will not refresh it.
            SetPerformanceString(m_performanceStringList[position]);
        }

        /// <summary>
        /// This method is called when the method ParentMemory.AddAdjustment is called
        /// to update the adjustment with information about its parent.
        /// </summary>
        protected override void OnParentSet()
        {
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);
        }
    }
}
