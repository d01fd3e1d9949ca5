/*
 * Maps a firmware alert parameter onto an adjustment position through its taper, and keeps the two
 * in step in both directions. Syncing reads the parameter from m_memoryTypeID without a channel
 * index and turns it into the nearest taper position. Setting a position, internally or
 * externally, runs ChangeThingsThatAffectMyself. That method writes the taper value to channels 0
 * through m_maxChannelIndexToUse, calls a hook for derived classes, refreshes the cue indicator
 * level when the position moved, and updates the performance string. Derived classes supply
 * m_alertFirmwareParameter and m_maxChannelIndexToUse, and can replace the per-channel write, the
 * hook and the cue step.
 */
using System;
using System.Text;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    public class HIABeepTonesAlertAdjustmentBase : HIAInstrumentAdjustmentBase
    {
        public HIABeepTonesAlertAdjustmentBase()
        {
            this.m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.HIABeepTonesAlertAdjustmentBase_UndoStringKey);
            this.m_undoTextType = UndoTextType.AttackRelease;
            // Defaults to the first primary parameter block; derived classes can assign another
            // block because the field is protected.
            this.m_memoryTypeID = MemoryTypeID.PrimaryParameters1;
        }
		public override AdjustmentType AdjustmentType { get { return AdjustmentType.Firmware; } }


        #region IInstrumentAdjustment Members

        /// <summary>
        /// When the nearest position equals the current one, trusted is false and Value differs
        /// from what was read, the same position is re-applied so the exact taper value is written
        /// back. For example, if Value is 1 and the device returns 0.8, which is still nearest
        /// position 1, position 1 is rewritten. When the position differs, trusted true only moves
        /// the local position and its text, while trusted false goes through SetPositionInternally
        /// and writes to the instrument.
        /// </summary>
        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            HIAInstrument instrument = this.ParentInstrument as HIAInstrument;
            double prevValue = this.Value;
            double actualValueInInstrument = instrument.GetParamValue(m_memoryTypeID, m_alertFirmwareParameter);

            int prevPos = this.Position;
            int newPosition = this.Taper.FindNearestPositionForValue(actualValueInInstrument);

            if (prevPos == newPosition)
            { // same as previous setting
                if (!trusted && prevValue != actualValueInInstrument)
                {
                    OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(prevPos, newPosition, newPosition));
                }
            }
            else
            {
                if (trusted)
                {
                    // Use this method below to rely on the current local value
                    this.SetPositionInternallyWithoutParameterChanges(newPosition);
                    this.CalculateAndSetPerformanceString(newPosition);
                }
                else
                {
                    // Use this method below to always set the local position to the instrument
                    this.SetPositionInternally(newPosition);
                }
            }
        }

        protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            this.ChangeThingsThatAffectMyself(e);
        }

        protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            this.ChangeThingsThatAffectMyself(e);
            ChangeThingsThatAffectOtherAdjustments(e);
        }
        #endregion

        protected virtual void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // Before a fixed point in time read from the system clock, the new position is forced
            // to 1 and no alert parameter is written here. The hook, the cue check and the
            // performance string then all see position 1.
            if (System.DateTime.Now < new System.DateTime(2009,12,12))
            {
                // Force Beep Alert to be in ON mode.
                e.NewPosition = 1;
            }
            else
            {
                // Afterwards:
                // ChangeThingsThatAffectMyself_AdditionalParameters() will change the 
                // output control mode.
                for (int index = 0; index <= this.m_maxChannelIndexToUse; index++)
                {
                    // Writes channels 0 through m_maxChannelIndexToUse inclusive. With the field's
                    // default of 0 only channel 0 is written, and a negative value writes nothing.
                    SetAlertParameterPosition(index, e.NewPosition);
                }
            }

            // Runs after the alert writes and before the cue level and performance string, so a
            // derived class can set further parameters with the alert already in place.
            this.ChangeThingsThatAffectMyself_AdditionalParameters(e);

            // The cue level is recomputed only when the position actually moved; a re-apply from
            // sync with equal old and new positions skips it.
            if (e.NewPosition != e.OldPosition)
            {
                this.SetCueLevel();
            }

            this.CalculateAndSetPerformanceString(e.NewPosition);
        }

        /// <summary>
        /// Sets the Cue indicator level, which depends on whether the gesture/beep alert are enabled or not.
        /// </summary>
        protected virtual void SetCueLevel()
        {
            CommonAdjustmentFunctions.SetCueIndicatorSpeechLevel(this.ParentInstrument);
        }

        /// <summary>
        /// Override point for the per-channel write. The base writes the taper value at position to
        /// m_alertFirmwareParameter on the given channel of m_memoryTypeID.
        /// </summary>
        protected virtual void SetAlertParameterPosition(int index, int position)
        {
            HIAInstrument instrument = this.ParentInstrument as HIAInstrument;
            instrument.SetParamValue(m_memoryTypeID, m_alertFirmwareParameter, index, this.Taper[position], false);
        }

        protected virtual void ChangeThingsThatAffectMyself_AdditionalParameters(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            
        }

        private static void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            
        }

        /// <summary>
        /// Builds the performance string list once, on first use, from the adjustment name and
        /// taper, then indexes it by position, so position must fall within that list.
        /// </summary>
        protected void CalculateAndSetPerformanceString(int position)
        {
            if (!m_performanceListFilled)
            {
                m_performanceStringList = ((HIAInstrument)m_parentInstrument).TaperLookup.FillPerformanceStringList(this.Name, this.Taper);
                m_performanceListFilled = true;
            }
            this.SetPerformanceString(m_performanceStringList[position]);
        }

        protected Zenrovio.Dormerex.Engineering.Firmware.Memory.MemoryTypeID m_memoryTypeID;
        protected ParamIdentifier m_alertFirmwareParameter;
        /// <summary>
        /// Highest channel index written by ChangeThingsThatAffectMyself; the default of 0 means
        /// channel 0 only.
        /// </summary>
        protected int m_maxChannelIndexToUse;

    }
}
