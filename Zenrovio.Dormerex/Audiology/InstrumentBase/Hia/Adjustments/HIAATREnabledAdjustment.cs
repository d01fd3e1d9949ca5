using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.InstrumentBase;
using Zenrovio.Dormerex.Engineering.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Firmware;
using System.Text;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    using System.Globalization;

    /// <summary>
    /// This class models the "ATR Enabled" adjustment, which enables or disables ATR
    /// for the given memory.  Only one memory can have ATR enabled at a time.
    /// </summary>
    public class HIAATREnabledAdjustment : HIAMemoryAdjustmentBase
    {
        #region Construction


        /// <summary>
        /// Constructor
        /// </summary>
        public HIAATREnabledAdjustment()
        {
            m_name = "ATREnabled"; 
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.ATREnabledAdjustmentName);
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.ATREnabledAdjustmentName);
        }

        #endregion
        #region HIAAdjustmentBase Overrides

        /// <summary>
        /// Gets the adjustment type
        /// </summary>
        public override AdjustmentType AdjustmentType
        {
            get { return AdjustmentType.MemoryOrGlobal; }
        }

        /// <summary>
        /// A chance for the subclass to initialize implementation-specific data.
        /// </summary>
        protected override void OnParentSet()
        {
            // The taper is looked up by the adjustment's name, so m_name must be set first, as the
            // constructor does.
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);
        }

        /// <summary>
        /// A chance to sync the position with the parameters.
        /// </summary>
        /// <param name="trusted">true to indicate that this adjustment can update the
        /// params in the instrument.  Use trusted == false for importing adjustments.</param>
        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            CalculateAndSetPerformanceString(m_position);
        }

        /// <summary>
        /// There was an attempt to change the position of the adjustment.  Give the 
        /// subclass a chance to approve or refuse the change.
        /// </summary>
        /// <param name="e">Information about the attempt</param>
        protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
        }

        /// <summary>
        /// There was an attempt by external interests (external to this 
        /// adjustment's implementation specifics) to change the adjustment's
        /// position.  Give the subclass a chance to approve or refuse the change.
        /// </summary>
        /// <param name="e">Information about the attempt</param>
        protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
            m_position = e.NewPosition;
            ChangeThingsThatAffectOtherAdjustments(e);
        }
        #endregion



        #region implementation
        private void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // Push the new position to the HA
            HIAInstrument instrument = (HIAInstrument)ParentMemory.ParentInstrument;
            HIAMemory hiaMemory = ParentMemory as HIAMemory;
            if (e.NewPosition == 1)
            {
                // Then turn it on, by turning on the telephone switch parameters for this memory.

                int memoryIndex = ParentMemory.MemoryIndex;
                if (memoryIndex == 0)
                {
                    // Un-Change the value.
                    e.NewPosition = e.OldPosition;
                    // Position is put back before throwing, so a caller that catches the exception
                    // sees the old position rather than 1.
                    throw new AudiologyException("Cannot enable ATR for the first memory.");
                }

                // The single memory with ATR on is stored as its memory index in one parameter of
                // memory block 0; 0 means none, which is why memory 0 itself can never hold it.
                double otherATR =
                    instrument.GetParamValue(MemoryTypeID.UserPresetMemoryIndex0, ParamIdentifier.AutocoilEnabled0);

                // Re-enabling ATR on the memory that already has it passes, so repeating the same
                // request does not fail.
                if (otherATR != 0.0 && otherATR != memoryIndex)
                {
                    // Un-Change the value.
                    e.NewPosition = e.OldPosition;
                    throw new AudiologyException(string.Format(CultureInfo.InvariantCulture, "You cannot enable ATR for memory index {0} because memory index {1} currently has ATR enabled and there can only be one at a time.",
                        memoryIndex.ToString(CultureInfo.InvariantCulture), otherATR.ToString("0", CultureInfo.InvariantCulture)));
                }

                hiaMemory.TurnTelephoneSwitchParametersOnOrOff(true);
            }
            else // Then turn it off, unless Autocoil still needs the telephone switch parameters.
            {
                // ATR and Autocoil share the telephone switch parameters, so they are only turned
                // off when the other adjustment is missing or at position 0.
                HIAAutocoilEnabledAdjustment autocoilAdjustment = (HIAAutocoilEnabledAdjustment)ParentMemory.Adjustments["AutocoilEnabled"];
                if (autocoilAdjustment == null || autocoilAdjustment.Position == 0)
                {
                    hiaMemory.TurnTelephoneSwitchParametersOnOrOff(false);
                }
            }
            // The beep tone parameters follow the new position whether it is being turned on or
            // off.
            hiaMemory.TurnTelephoneBeepToneParametersOnOrOff(e.NewPosition == 1);

            CalculateAndSetPerformanceString(e.NewPosition);
        }

        private void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
        }

        private void CalculateAndSetPerformanceString(int position)
        {
            if (!m_performanceListFilled)
            {
                m_performanceStringList = ((HIAInstrument)m_parentInstrument).TaperLookup.FillPerformanceStringList(base.Name, this.Taper);
                m_performanceListFilled = true;
            }
            // Position is used as an index into the list, so it must stay within the taper's
            // positions.
            SetPerformanceString(m_performanceStringList[position]);
        }
        #endregion
    }
}
