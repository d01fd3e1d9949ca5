namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    using Zenrovio.Dormerex.Audiology.Instrument;
    using Zenrovio.Dormerex.Engineering.Firmware;
    using Zenrovio.Dormerex.Engineering.Firmware.Memory;

    public class TatraAutomaticBeepTonesLevelChangeEnabledAdjustment : HIAAutomaticBeepTonesLevelChangeEnabledAdjustment
    {
        /// <summary>
        /// called when syncronizing from the firmware. in default case it will
        /// take the current value and place it if we are not trusted
        /// otherwise we will move and lock the value into place without notifying anyone
        /// about the change.
        /// </summary>
        /// <param name="trusted"></param>
        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            // The cast assumes the parent is an HIAInstrument. Any other parent type gives null,
            // and the next call then fails.
            var hiaInstrument = ParentInstrument as HIAInstrument;

            double valueInSoc = Value;
            double parameterValue = hiaInstrument.GetParamValue(
                MemoryTypeID.MTID_SOC,
                ParamIdentifier.ENABLE_BEEP_TONE_LEVEL_SCALING);

            int presentPosition = Position;
            // The firmware value is snapped to the nearest taper position. A firmware value
            // between taper steps therefore still yields a valid position.
            int newPosition = Taper.FindNearestPositionForValue(parameterValue);

            if (presentPosition == newPosition)
            {
                // The position is unchanged, but the stored value differs from firmware. An
                // untrusted sync raises the internal change so the taper value is written back to
                // firmware.
                if (false == trusted &&
                    valueInSoc != parameterValue)
                {
                    // we need to say that the Firmware value has changed.
                    OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(presentPosition, newPosition, newPosition));
                }
            }
            else if (trusted)
            {
                // A trusted sync takes the firmware position without writing parameters back. The
                // performance string must then be refreshed separately.
                SetPositionInternallyWithoutParameterChanges(newPosition);

                CalculateAndSetPerformanceString(newPosition);
            }
            else
            {
                // otherwise use standard position set.
                SetPositionInternally(newPosition);
            }
        }

        protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // Internal changes update only this adjustment's own parameter. No other adjustments
            // are touched.
            ChangeThingsThatAffectMyself(e);
        }

        protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
            ChangeThingsThatAffectOtherAdjustments(e);
        }
        protected override void OnParentSet()
        {
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);
        }

        private void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            (this.ParentInstrument as HIAInstrument).SetParamValue(MemoryTypeID.MTID_SOC, ParamIdentifier.ENABLE_BEEP_TONE_LEVEL_SCALING, this.Taper[e.NewPosition]);
            
            // The cue indicator speech level is recalculated only on a real position change. Plain
            // re-writes of the same position skip it.
            if (e.NewPosition != e.OldPosition)
            {
                CommonAdjustmentFunctions.SetCueIndicatorSpeechLevel(ParentInstrument);
            }
            
            // Set the performance string
            CalculateAndSetPerformanceString(e.NewPosition);
        }

        private void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // nothing to do
        }

        private void CalculateAndSetPerformanceString(int position)
        {
            // Set the performance string
            if (!m_performanceListFilled)
            {
                // The string list is built once, on first use. The index expects the list to cover
                // every taper position.
                m_performanceStringList = ((HIAInstrument)m_parentInstrument).TaperLookup.FillPerformanceStringList(Name, Taper);
                m_performanceListFilled = true;
            }
            SetPerformanceString(m_performanceStringList[position]);
        }
    }
}
