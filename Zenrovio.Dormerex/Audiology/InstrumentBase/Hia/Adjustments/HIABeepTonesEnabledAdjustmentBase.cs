/*
 * Keeps a beep-tone enable parameter and an adjustment position in step, and ties the adjustment
 * to the cue indicator and to companion frequency and level adjustments found by name. Syncing
 * reads the parameter on the first channel of ChannelIndexesToUse in m_memoryTypeID and maps it to
 * the nearest taper position. Setting a position writes the taper value to every channel in
 * ChannelIndexesToUse and every block in MemoryBlocksToWrite, then runs the additional-parameter
 * hook and updates the performance string. External sets also recalculate the indicator manager,
 * and on a move from 0 to 1 they set the newly enabled indicator to an average level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    public class HIABeepTonesEnabledAdjustmentBase : HIAInstrumentAdjustmentBase, IIndicatorRefreshFromParams
    {
        #region Members

        protected Engineering.Firmware.Memory.MemoryTypeID  m_memoryTypeID;
        protected ParamIdentifier m_enabledFirmwareParameter;
        protected string m_frequencyAdjustmentName;
        protected string m_levelAdjustmentName;
        /// <summary>
        /// The cast of -1 marks that no mirror block is set. Any other value makes
        /// MemoryBlocksToWrite also yield it, so every write is repeated on the mirror block.
        /// </summary>
        protected MemoryTypeID m_mirrorMemoryTypeID = (Engineering.Firmware.Memory.MemoryTypeID)(-1);

        /// <summary>
        /// Defaults to channel 0 only.
        /// </summary>
        private IEnumerable<int> _channelIndexesToUse = Enumerable.Range(0, 1);

        #endregion


        #region Properties


        public bool PreventManualChanges { get; protected set; }


        /// <summary>
        /// Write-only. A value n selects channels 0 through n; for example, 2 gives 0, 1 and 2. The
        /// value must be 0 or more: -1 yields no channels, which makes the First() call in sync
        /// throw, and lower values make Enumerable.Range throw.
        /// </summary>
        protected int MaxChannelIndexToUse
        {
            set { _channelIndexesToUse = Enumerable.Range(0, value + 1); }
        }


        /// <summary>
        /// Yields the primary block first, then the mirror block if one is set. Because it is an
        /// iterator, the fields are read on each enumeration, so later changes to either field
        /// apply to the next write.
        /// </summary>
        protected IEnumerable<MemoryTypeID> MemoryBlocksToWrite
        {
            get
            {
                yield return m_memoryTypeID;

                if (m_mirrorMemoryTypeID != (MemoryTypeID)(-1))
                {
                    yield return m_mirrorMemoryTypeID;
                }
            }
        }


        /// <summary>
        /// Virtual so that derived classes can choose other channels; its first element is also the
        /// only channel read during sync.
        /// </summary>
        protected virtual IEnumerable<int> ChannelIndexesToUse
        {
            get
            {
                return _channelIndexesToUse;
            }
        }
        public override AdjustmentType AdjustmentType { get { return AdjustmentType.Firmware; } }


        /// <summary>
        /// Looks up the companion adjustment by m_frequencyAdjustmentName; the as cast yields null
        /// when that adjustment is of another type.
        /// </summary>
        public HIABeepTonesFrequencyAdjustmentBase FrequencyAdjustment
        {
            get { return m_parentInstrument.Adjustments[m_frequencyAdjustmentName] as HIABeepTonesFrequencyAdjustmentBase; }
        }


        public HIABeepTonesLevelAdjustmentBase LevelAdjustment
        {
            get { return m_parentInstrument.Adjustments[m_levelAdjustmentName] as HIABeepTonesLevelAdjustmentBase; }
        }
        #endregion


        /// <summary>
        /// Constructor
        /// </summary>
        public HIABeepTonesEnabledAdjustmentBase()
        {
            this.PreventManualChanges = false;
            this.m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.HIABeepTonesEnabledAdjustmentBase_UndoStringKey);
            this.m_undoTextType = UndoTextType.AttackRelease;
            m_memoryTypeID = MemoryTypeID.PrimaryParameters1;
        }

        #region IIndicatorRefreshFromParams Members

        /// <summary>
        /// Re-applies the current position to firmware through the adjustment registered under this
        /// adjustment's own name, has the level adjustment recompute its firmware, then asks the
        /// given indicator to recalculate its state for the fitting's pediatric group. The hard
        /// casts throw if the named adjustments, the indicator or the fitting data are of other
        /// types.
        /// </summary>
        public void SyncIndicatorWithParams(IndicatorID indicatorID)
        {
            ((HIABeepTonesEnabledAdjustmentBase)m_parentInstrument.Adjustments[this.m_name]).RefreshFirmwareParameterBasedOnVCIndex();
            ((HIABeepTonesLevelAdjustmentBase)m_parentInstrument.Adjustments[this.m_levelAdjustmentName]).ReCalculateFirmware();

            IndicatorBase tmpIndicator = (IndicatorBase)m_parentInstrument.IndicatorMgr.Indicators[indicatorID];

            tmpIndicator.CalculateAvailableStateAndEnabledPosition(
                ((IFittingMdaV1)m_parentInstrument.FittingMDA).PediatricGroup);
        }

        #endregion

        #region IInstrumentAdjustment Members

        /// <summary>
        /// Follows the same rule as the alert base. With an equal position, a differing Value and
        /// trusted false, the position is re-applied to write the exact taper value. A new position
        /// is taken only locally when trusted is true, and written back otherwise.
        /// </summary>
        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            HIAInstrument instrument = this.ParentInstrument as HIAInstrument;
            double prevValue = this.Value;

            double actualValueInInstrument = instrument.GetParamValue(m_memoryTypeID, m_enabledFirmwareParameter, ChannelIndexesToUse.First());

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
                    SetPositionInternallyWithoutParameterChanges(newPosition);
                    CalculateAndSetPerformanceString(newPosition);
                }
                else
                {
                    // Use this method below to always set the local position to the instrument
                    SetPositionInternally(newPosition);
                }
            }
        }

        protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
        }

        protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
            ChangeThingsThatAffectOtherAdjustments(e);
        }
        #endregion

        protected virtual void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            HIAInstrument instrument = this.ParentInstrument as HIAInstrument;

            foreach (int channelIndex in ChannelIndexesToUse)
            {
                // The value depends only on the position, so it is the same for every channel and
                // block.
                double val = m_taper[e.NewPosition];
                
                foreach (var memoryBlock in MemoryBlocksToWrite)
                {
                    instrument.SetParamValue(memoryBlock, m_enabledFirmwareParameter, channelIndex, val, false);
                }
            }

            // Runs after all enable writes and before the performance string. In this base it only
            // refreshes the cue indicator speech level.
            ChangeThingsThatAffectMyself_AdditionalParameters(e);

            this.CalculateAndSetPerformanceString(e.NewPosition);
        }


        /// <summary>
        /// This allows classes that derive from this class to set parameters beyond just this basic parameter.
        /// This is called after the main parameter is set, but before performance strings are recalculated.
        /// </summary>
        /// <param name="e">The new position.</param>
        protected virtual void ChangeThingsThatAffectMyself_AdditionalParameters(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // Skipped when the positions are equal, so re-applies from sync or from
            // RefreshFirmwareParameterBasedOnVCIndex leave the cue level untouched.
            if (e.NewPosition != e.OldPosition)
            {
                CommonAdjustmentFunctions.SetCueIndicatorSpeechLevel(this.ParentInstrument);
            }
        }


        /// <summary>
        /// Acts only when the instrument supports the cue indicator and has an indicator manager.
        /// The global recalculation runs on every external change, while the average-level step
        /// runs only on a move from position 0 to 1.
        /// </summary>
        protected virtual void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            if (ParentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.CueIndicator) && (ParentInstrument.IndicatorMgr != null))
            {
                // Ensure the indicator is enabled and has booster.
                ParentInstrument.IndicatorMgr.RecalcGlobal();

                if ((e.OldPosition == 0) && (e.NewPosition == 1))
                {
                    ParentInstrument.IndicatorMgr.SetNewlyEnabledIndicatorToAverageLevel(this.m_levelAdjustmentName);
                }
            }
        }

        protected void CalculateAndSetPerformanceString(int position)
        {
            if (!m_performanceListFilled)
            {
                m_performanceStringList = ((HIAInstrument)m_parentInstrument).TaperLookup.FillPerformanceStringList(this.Name, this.Taper);
                m_performanceListFilled = true;
            }
            this.SetPerformanceString(m_performanceStringList[position]);
        }

        /// <summary>
        /// Passes the current position as both the old and the new position. The parameters are
        /// rewritten for all channels and blocks, while the position-change step in the hook is
        /// skipped.
        /// </summary>
        public void RefreshFirmwareParameterBasedOnVCIndex()
        {
            AdjustmentPositionChangeAttemptedEventArgs myEventArgs = new AdjustmentPositionChangeAttemptedEventArgs(m_position, m_position, m_position);
            ChangeThingsThatAffectMyself(myEventArgs);
        }
    }
}
