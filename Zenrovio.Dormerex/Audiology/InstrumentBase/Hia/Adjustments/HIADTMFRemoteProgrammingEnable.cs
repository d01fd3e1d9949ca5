/*
 * Provides three button adjustments for DTMF remote programming: an on/off switch and two
 * start-session key selectors. Each one reads its firmware parameter during sync, maps the value
 * to a position, and then either moves the position silently for trusted reads or routes through
 * the internal set path. Internal changes run ChangeThingsThatAffectMyself, which writes the
 * firmware parameters and refreshes the performance string; external changes also run
 * ChangeThingsThatAffectOtherAdjustments. The switch coordinates with a DTMFVolumeControlEnabled
 * adjustment, key mappings, mute time and indicators, while the key selectors translate positions
 * through fixed firmware value arrays.
 */
using System;
using System.Collections.Generic;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.TargetGeneration;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// Turns DTMF remote programming on or off. Positions are the integer values of
    /// DTMFRemoteProgrammingState, and these are written to parameter 1406 unchanged.
    /// </summary>
    public class HIADTMFRemoteProgrammingEnable : HIAInstrumentAdjustmentBase, IUserControlEnabledAdjustment
    {
        public HIADTMFRemoteProgrammingEnable()
        {
            m_name = "DTMFRemoteProgrammingEnable";

            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.AudiologyStringKeys_1296694);
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.AudiologyStringKeys_1296694);
        }

        public override AdjustmentType AdjustmentType
        {
            get
            {
                return AdjustmentType.AdjustmentType_Button;
            }
        }

        protected override void OnParentSet()
        {
            // The taper is looked up by adjustment name before the performance string is set,
            // because CalculateAndSetPerformanceString builds its list from that taper.
            this.m_taper = ((HIAInstrument)this.m_parentInstrument).TaperLookup.GetAdjustmentTaper(this.m_name);

            this.CalculateAndSetPerformanceString(this.m_position);
        }

        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            HIAInstrument hia = (HIAInstrument)ParentInstrument;
            double currentValue = Value;

            // The state is read from adaptive processing global memory, and the taper position
            // nearest to it becomes the new position.
            double iaFirmwareValue = hia.GetParamValue(MemoryTypeID.eMemoryTypeIdAdaptiveProcessingGlobal, ParamIdentifier.eParamID_1406);

            int oldPosition = Position;
            int newPosition = Taper.FindNearestPositionForValue(iaFirmwareValue);

            // If the firmware already corresponds to the current position, only an untrusted read
            // whose value differs from Value re-applies that position. That re-apply rewrites the
            // parameters through ChangeThingsThatAffectMyself.
            if (oldPosition == newPosition)
            {
                if (!trusted && currentValue != iaFirmwareValue)
                {
                    OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(oldPosition, newPosition, newPosition));
                }
            }
            else
            {
                // Trusted reads move the position without writing parameters; untrusted reads use
                // base.SetPositionInternally.
                if (trusted)
                {
                    SetPositionInternallyWithoutParameterChanges(newPosition);
                    CalculateAndSetPerformanceString(newPosition);
                }
                else
                {
                    base.SetPositionInternally(newPosition);
                }
            }
        }

        /// <summary>
        /// Internal changes update only this adjustment's own parameters and display, not
        /// indicators or other adjustments.
        /// </summary>
        protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
        }

        /// <summary>
        /// The self-update runs first, so a CrosMono override of e.NewPosition is already applied
        /// when ShouldUpdateEnableMTDueToDTMFChange reads it.
        /// </summary>
        protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
            ChangeThingsThatAffectOtherAdjustments(e);
        }

        private void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            HIAInstrument hia = (HIAInstrument)ParentInstrument;

            // On a CrosMono device the requested position is forced to Disable, and the caller
            // sees the altered NewPosition.
            if (hia.CrosBiCrosDeviceType == CrosBiCrosDeviceType.CrosBiCrosDeviceType_CrosMono)
            {
                e.NewPosition = (int)DTMFRemoteProgrammingState.DTMFRemoteProgrammingState_Disable;
            }

            // Enabling writes the state to 1406 and sets 1250 to 1. It then sets one more flag to
            // 1, in extended memory when UpDownBachHorn is supported and in regular global memory
            // otherwise.
            if (e.NewPosition == (int)DTMFRemoteProgrammingState.DTMFRemoteProgrammingState_Enable)
            {
                hia.SetParamValue(MemoryTypeID.eMemoryTypeIdAdaptiveProcessingGlobal, ParamIdentifier.eParamID_1406, Convert.ToDouble(e.NewPosition));

                hia.SetParamValue(MemoryTypeID.eMemoryTypeIdAdaptiveProcessingGlobal, ParamIdentifier.eParamID_1250, 1d);

                if (ParentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.AudiologyFeature_UpDownBachHorn))
                {
                    hia.SetParamValue(MemoryTypeID.eMemoryTypeIdAdaptiveProcessingGlobalExtended, ParamIdentifier.eParamID_10826, 1d);
                }
                else
                {
                    hia.SetParamValue(MemoryTypeID.eMemoryTypeIdAdaptiveProcessingGlobal, ParamIdentifier.eParamID_1312, 1d);
                }

                // T2 key mappings are set with false only when no DTMFVolumeControlEnabled
                // adjustment exists or its position is 0.
                IAdjustment dtmfVolumeControlEnabledAdjustment = ParentInstrument.Adjustments["DTMFVolumeControlEnabled"];
                if (dtmfVolumeControlEnabledAdjustment == null || dtmfVolumeControlEnabledAdjustment.Position == 0)
                {
                    CommonAdjustmentFunctions.SetT2KeyMappings(hia, false);
                }
            }
            else if (e.NewPosition == (int)DTMFRemoteProgrammingState.DTMFRemoteProgrammingState_Disable)
            {
                // Disabling writes the state to 1406 but clears 1250 only when
                // DTMFVolumeControlEnabled is missing or at position 0, so an enabled volume
                // control keeps 1250 set.
                hia.SetParamValue(MemoryTypeID.eMemoryTypeIdAdaptiveProcessingGlobal, ParamIdentifier.eParamID_1406, Convert.ToDouble(e.NewPosition));

                IAdjustment dtmfVolumeControlEnabledAdjustment = ParentInstrument.Adjustments["DTMFVolumeControlEnabled"];
                if (dtmfVolumeControlEnabledAdjustment == null || dtmfVolumeControlEnabledAdjustment.Position == 0)
                {
                    hia.SetParamValue(MemoryTypeID.eMemoryTypeIdAdaptiveProcessingGlobal, ParamIdentifier.eParamID_1250, 0);
                }
            }

            // A position that is neither Enable nor Disable writes no parameters but still updates
            // the performance string.
            CalculateAndSetPerformanceString(e.NewPosition);
        }

        private void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            HIAInstrument hia = (HIAInstrument)ParentInstrument;
            // Without ActiveTonal support, 1311 and 1490 are set to 1 on every external change,
            // enable or disable. These are the two parameters HIADTMFUnlockBeepToneEnabled writes
            // from its own position.
            if (!ParentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.AudiologyFeature_ActiveTonal))
            {
                hia.SetParamValue(MemoryTypeID.eMemoryTypeIdAdaptiveProcessingGlobal, ParamIdentifier.eParamID_1311, 0, 1d, false);
                hia.SetParamValue(MemoryTypeID.eMemoryTypeIdAdaptiveProcessingGlobal, ParamIdentifier.eParamID_1490, 0, 1d, false);
            }

            if (ShouldUpdateEnableMTDueToDTMFChange(e.NewPosition))
            {
                CommonAdjustmentFunctions.SetEnableMTWhenDTMFChanges((HIAInstrument)m_parentInstrument);
            }

            // Indicator availability and enabled positions are recalculated after every external
            // change, whatever the new state.
            CommonAdjustmentFunctions.CalculateAvailableStateAndEnabledPositionForVolumeIndicators(ParentInstrument, true, false);
            CommonAdjustmentFunctions.CalculateAvailableStateAndEnabledPositionForBalanceIndicators(ParentInstrument, true, false);
            CommonAdjustmentFunctions.CalculateAvailableStateAndEnabledPositionForMuteIndicator(ParentInstrument, true);
            CommonAdjustmentFunctions.CalculateAvailableStateAndEnabledPositionForTinnitusIndicators(ParentInstrument, true);
            CommonAdjustmentFunctions.CalculateAvailableStateAndEnabledPositionForMemoryChangeIndicators(ParentInstrument, true);
            CommonAdjustmentFunctions.CalculateAvailableStateAndEnabledPositionForT2WakeIndicator(ParentInstrument, true);
        }

        /// <summary>
        /// Returns false only on a Tesla-or-newer instrument when the new position is not Enable
        /// and a DTMFVolumeControlEnabled adjustment exists with a nonzero position. For example,
        /// disabling while volume control is at position 1 returns false; every case on older
        /// instruments returns true.
        /// </summary>
        private bool ShouldUpdateEnableMTDueToDTMFChange(int newPosition)
        {
            // For any device that is Tesla or newer
            if (ParentInstrument.IsTeslaOrNewer())
            {
                //  If told to enable the remote feature, we need to take care of MuteTime
                if (newPosition == (int)DTMFRemoteProgrammingState.DTMFRemoteProgrammingState_Enable)
                {
                    return true;
                }

                //  Otherwise, if Volume Control is also disabled, again - we need to take care of MuteTime
                IAdjustment dtmfVolumeControlEnabledAdjustment = ParentInstrument.Adjustments["DTMFVolumeControlEnabled"];
                if (dtmfVolumeControlEnabledAdjustment == null || dtmfVolumeControlEnabledAdjustment.Position == 0)
                {
                    return true;
                }

                // In all other situations, it is not desired for MuteTime to be updated at this time - thus return false.
                return false;
            }

            return true;
        }

        /// <summary>
        /// Fills the performance string list from the taper on first use, then indexes it by
        /// position; a position outside the list throws.
        /// </summary>
        private void CalculateAndSetPerformanceString(int position)
        {
            if (!m_performanceListFilled)
            {
                m_performanceStringList = ((HIAInstrument)m_parentInstrument).TaperLookup.FillPerformanceStringList(Name, Taper);
                m_performanceListFilled = true;
            }
            SetPerformanceString(m_performanceStringList[position]);
        }

        /// <summary>
        /// Both properties are true only while the position equals Enable.
        /// </summary>
        public bool IsVolumeControlEnabled { get { return m_position == (int)DTMFRemoteProgrammingState.DTMFRemoteProgrammingState_Enable; } }
        public bool IsMemoryEnabled { get { return m_position == (int)DTMFRemoteProgrammingState.DTMFRemoteProgrammingState_Enable; } }
        public bool IsEarLevelControl { get { return false; } }

        /// <summary>
        /// Returns a new array on each call listing None and BiCrosPocket. CrosMono, which
        /// ChangeThingsThatAffectMyself forces to Disable, is not included.
        /// </summary>
        public IEnumerable<CrosBiCrosDeviceType> SupportedCrosDeviceTypes
        {
            get
            {
                return new CrosBiCrosDeviceType[] { CrosBiCrosDeviceType.CrosBiCrosDeviceType_None, CrosBiCrosDeviceType.CrosBiCrosDeviceType_BiCrosPocket };
            }
        }
    }

    /// <summary>
    /// Selects the first start-session key. Position i writes m_firmwareValueTaper[i] to 1407, so
    /// the firmware values do not follow position order.
    /// </summary>
    public class HIADTMFRemoteProgrammingStartSessionFirstKey : HIAInstrumentAdjustmentBase
    {
        /// <summary>
        /// Maps positions to firmware values; it is assigned in OnParentSet, so it is null until a
        /// parent is set.
        /// </summary>
        private double[] m_firmwareValueTaper;

        public HIADTMFRemoteProgrammingStartSessionFirstKey()
        {
            m_name = "DTMFRemoteProgrammingStartSessionFirstKey";

            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.AudiologyStringKeys_1296694);
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.AudiologyStringKeys_1296694);
            m_undoTextType = UndoTextType.UndoTextType_Attack_Time;
        }

        public override AdjustmentType AdjustmentType
        {
            get
            {
                return AdjustmentType.AdjustmentType_Button;
            }
        }

        protected override void OnParentSet()
        {
            this.m_taper = ((HIAInstrument)this.m_parentInstrument).TaperLookup.GetAdjustmentTaper(this.m_name);
            // There are five positions: position 0 writes 5, position 2 writes 2 and position 4
            // writes 10. The lookup taper is indexed by the same positions for the performance
            // strings.
            m_firmwareValueTaper = new double[] { 5, 9, 2, 6, 10 };

            this.CalculateAndSetPerformanceString(this.m_position);
        }

        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            HIAInstrument hia = (HIAInstrument)ParentInstrument;
            double currentValue = Value;

            double iaFirmwareValue = hia.GetParamValue(MemoryTypeID.eMemoryTypeIdAdaptiveProcessingGlobal, ParamIdentifier.eParamID_1407);

            int oldPosition = Position;
            // Reverse lookup uses exact double equality. A firmware value of 6 gives position 3,
            // while a value such as 6.5 or 0 is not found and falls back to position 0.
            int newPosition = Array.IndexOf(m_firmwareValueTaper, iaFirmwareValue);
            if (newPosition == -1)
            {
                //If nothing is found in our taper, set to 0 the position.
                newPosition = 0;
            }

            // Same trusted and untrusted handling as the on/off switch, but Value is compared
            // against the raw key value from 1407.
            if (oldPosition == newPosition)
            {
                if (!trusted && currentValue != iaFirmwareValue)
                {
                    OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(oldPosition, newPosition, newPosition));
                }
            }
            else
            {
                if (trusted)
                {
                    SetPositionInternallyWithoutParameterChanges(newPosition);
                    CalculateAndSetPerformanceString(newPosition);
                }
                else
                {
                    base.SetPositionInternally(newPosition);
                }
            }
        }

        protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
        }

        /// <summary>
        /// The other-adjustments step is empty, so external changes only write 1407 and refresh the
        /// display.
        /// </summary>
        protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
            ChangeThingsThatAffectOtherAdjustments(e);
        }

        private void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            HIAInstrument hia = (HIAInstrument)ParentInstrument;

            // e.NewPosition must be 0 to 4; a larger position throws IndexOutOfRangeException
            // before anything is written.
            double newFirmwareValue = m_firmwareValueTaper[e.NewPosition];
            hia.SetParamValue(MemoryTypeID.eMemoryTypeIdAdaptiveProcessingGlobal, ParamIdentifier.eParamID_1407, newFirmwareValue);

            CalculateAndSetPerformanceString(e.NewPosition);
        }

        private void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
        }

        private void CalculateAndSetPerformanceString(int position)
        {
            if (!m_performanceListFilled)
            {
                m_performanceStringList = ((HIAInstrument)m_parentInstrument).TaperLookup.FillPerformanceStringList(Name, Taper);
                m_performanceListFilled = true;
            }
            SetPerformanceString(m_performanceStringList[position]);
        }
    }

    /// <summary>
    /// Selects the second start-session key, with the same flow as the first-key adjustment but ten
    /// positions and parameter 1408.
    /// </summary>
    public class HIADTMFRemoteProgrammingStartSessionSecondKey : HIAInstrumentAdjustmentBase
    {
        private double[] m_firmwareValueTaper;

        public HIADTMFRemoteProgrammingStartSessionSecondKey()
        {
            this.m_name = "DTMFRemoteProgrammingStartSessionSecondKey";

            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.AudiologyStringKeys_1296694);
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.AudiologyStringKeys_1296694);
            m_undoTextType = UndoTextType.UndoTextType_Attack_Time;
        }

        public override AdjustmentType AdjustmentType
        {
            get
            {
                return AdjustmentType.AdjustmentType_Button;
            }
        }

        protected override void OnParentSet()
        {
            this.m_taper = ((HIAInstrument)this.m_parentInstrument).TaperLookup.GetAdjustmentTaper(this.m_name);
            // There are ten positions: position 0 writes 7, position 1 writes 0 and position 9
            // writes 10. A firmware value of 8 reads back as position 3.
            m_firmwareValueTaper = new double[] { 7, 0, 4, 8, 1, 5, 9, 2, 6, 10 };

            this.CalculateAndSetPerformanceString(this.m_position);
        }

        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            HIAInstrument hia = (HIAInstrument)ParentInstrument;
            double currentValue = Value;

            double iaFirmwareValue = hia.GetParamValue(MemoryTypeID.eMemoryTypeIdAdaptiveProcessingGlobal, ParamIdentifier.eParamID_1408);
            
            int oldPosition = Position;
            // An unmatched firmware value such as 3 falls back to position 0. If that position is
            // re-applied, 7 is written.
            int newPosition = Array.IndexOf(m_firmwareValueTaper, iaFirmwareValue);
            if (newPosition == -1)
            {
                //If nothing is found in our taper, set to 0 the position.
                newPosition = 0;
            }

            if (oldPosition == newPosition)
            {
                if (!trusted && currentValue != iaFirmwareValue)
                {
                    OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(oldPosition, newPosition, newPosition));
                }
            }
            else
            {
                if (trusted)
                {
                    SetPositionInternallyWithoutParameterChanges(newPosition);
                    CalculateAndSetPerformanceString(newPosition);
                }
                else
                {
                    base.SetPositionInternally(newPosition);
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

        private void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            HIAInstrument hia = (HIAInstrument)ParentInstrument;

            // Valid positions are 0 to 9.
            double newFirmwareValue = m_firmwareValueTaper[e.NewPosition];
            hia.SetParamValue(MemoryTypeID.eMemoryTypeIdAdaptiveProcessingGlobal, ParamIdentifier.eParamID_1408, newFirmwareValue);

            CalculateAndSetPerformanceString(e.NewPosition);
        }

        private void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
        }

        private void CalculateAndSetPerformanceString(int position)
        {
            if (!m_performanceListFilled)
            {
                m_performanceStringList = ((HIAInstrument)m_parentInstrument).TaperLookup.FillPerformanceStringList(Name, Taper);
                m_performanceListFilled = true;
            }
            SetPerformanceString(m_performanceStringList[position]);
        }
    }
}
