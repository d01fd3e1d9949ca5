using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.InstrumentBase;
using Zenrovio.Dormerex.Engineering.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering;
using System.Text;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// This class models the "Autocoil" adjustment, which enables or disables the 
    /// instrument autocoil for the given memory.
    /// </summary>
    public class HIAAutocoilEnabledAdjustment : HIAMemoryAdjustmentBase
    {
        #region Construction


        /// <summary>
        /// Constructor
        /// </summary>
        public HIAAutocoilEnabledAdjustment()
        {
            m_name = "AutocoilEnabled";
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.AutocoilEnabledAdjustmentName);
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.AutocoilEnabledAdjustmentName);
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

            // Update dependent adjustments if we are not running in a trusted environment.
            if (trusted == false)
            {
                // On import the old and new positions are the same, so only the dependent
                // adjustments and telecoil parameters are rebuilt from the current position.
                ChangeThingsThatAffectOtherAdjustments(new AdjustmentPositionChangeAttemptedEventArgs(m_position, m_position, m_position));
                CommonAdjustmentFunctions.SetTelecoilParametersForMemory(ParentMemory as HIAMemory);
            }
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
            int memoryIndex = ParentMemory.MemoryIndex;
            CommonAdjustmentFunctions.GetFirmwareMemory(memoryIndex);
            HIAMemory hiaMemory = ParentMemory as HIAMemory;

            // enable
            if (e.NewPosition == 1)
            {
                // Then turn it on, by turning on the telephone switch parameters for this memory.

                if (memoryIndex == 0)
                {
                    // Un-Change the value.
                    e.NewPosition = e.OldPosition;
                    // Position is put back before throwing, so a caller that catches the exception
                    // sees the old position rather than 1.
                    throw new AudiologyException("Cannot enable Autocoil for the first memory.");
                }

                // The same parameter that ATR reads, so enabling Autocoil on one memory blocks ATR
                // on another and the reverse; 0 means no memory holds it.
                double otherAutocoil =
                    instrument.GetParamValue(MemoryTypeID.UserPresetMemoryIndex0, ParamIdentifier.AutocoilEnabled0);

                if (otherAutocoil != 0.0 && otherAutocoil != memoryIndex)
                {
                    // Un-Change the value.
                    e.NewPosition = e.OldPosition;
                    throw new AudiologyException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "You cannot enable Autocoil for memory index {0} because memory index {1} currently has Autocoil enabled and there can only be one at a time.",
                        memoryIndex.ToString(System.Globalization.CultureInfo.InvariantCulture), otherAutocoil.ToString("0", System.Globalization.CultureInfo.InvariantCulture)));
                }

                hiaMemory.TurnTelephoneSwitchParametersOnOrOff(true);
            }
            else // Then turn it off, unless ATR still needs the telephone switch parameters.
            {
                // ATR and Autocoil share the telephone switch parameters, so they are only turned
                // off when the other adjustment is missing or at position 0.
                HIAATREnabledAdjustment atrEnabledAdjustment = (HIAATREnabledAdjustment)ParentMemory.Adjustments["ATREnabled"];
                if (atrEnabledAdjustment == null || atrEnabledAdjustment.Position == 0)
                {
                    hiaMemory.TurnTelephoneSwitchParametersOnOrOff(false);
                }
            }

            // set telecoil parameters
            CommonAdjustmentFunctions.SetTelecoilParametersForMemory(hiaMemory);
            hiaMemory.TurnTelephoneBeepToneParametersOnOrOff(e.NewPosition == 1);

            // enable the MT adjustment only while Autocoil is on
            HIAAdjustmentBase enableMTBeepAdj = ParentMemory.Adjustments["EnableMT"] as HIAAdjustmentBase;
            if (enableMTBeepAdj != null)
            {
                // EnableMT only works while Autocoil is on; on turning off it is also set back to
                // 0 without writing parameters.
                enableMTBeepAdj.SetEnabledInternal(e.NewPosition == 1);
                if (e.NewPosition == 0)
                {
                    enableMTBeepAdj.SetPositionInternallyWithoutParameterChanges(0);
                }
            }
            CalculateAndSetPerformanceString(e.NewPosition);
        }

        private void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // The flag is set when Autocoil is on, TelecoilEnabled is at 1, or the memory receives
            // a non-acoustic stream; any one of these is enough.
            bool isAcoustic = (e.NewPosition == 1);

            // also set if TelecoilEnabled = 1 or the memory receives a non-acoustic stream
            IAdjustment telecoilEnabledAdjustment = ParentMemory.Adjustments["TelecoilEnabled"];
            if (telecoilEnabledAdjustment != null)
            {
                isAcoustic = isAcoustic || (telecoilEnabledAdjustment.Position == 1);
            }
            isAcoustic |= ParentMemory.TargetMemoryEnvironment.IsReceiveStreamFromNonAcousticEnvironment();

            CommonAdjustmentFunctions.SetDependentAdjustmentsForAutocoilTelecoil(ParentMemory, isAcoustic);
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
