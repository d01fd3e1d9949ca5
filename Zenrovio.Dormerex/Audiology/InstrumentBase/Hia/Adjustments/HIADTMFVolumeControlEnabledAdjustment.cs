/*
 * Switches tone-controlled volume control on and off, stored as the KeyMappingsEnableP2 parameter
 * together with the T2 key mappings. A sync reads that parameter and the T2 state to pick position
 * 0 or 1, and setting a position writes them back. When turning off, a remote-programming
 * adjustment at position 1 keeps the parameter at 1. Turning it on externally switches off the
 * physical VC enable and gesture rotate and turns on VC beep tones, then related VC, indicator and
 * ear-to-ear adjustments are refreshed. DTMFChanged is raised with the current position after each
 * sync and each external change.
 */
using System.ComponentModel;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// HIADTMFVolumeControlEnabledAdjustment implements the adjustment to turn DTMF volume control On and Off.
    /// </summary>
    
    [Category("User Controls")]
    public class HIADTMFVolumeControlEnabledAdjustment : HIAPhysicalVolumeControlEnabledAdjustment, IExternalUserControl
    {
        public HIADTMFVolumeControlEnabledAdjustment()
        {
            m_name = "DTMFVolumeControlEnabled";

            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.ToggleDTMFVolumeControlTooltip);
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.ToggleDTMFVolumeControl);
            // The undo text carries an On/Off wording.
            this.m_undoTextType = UndoTextType.IncludesOnOff;

            // Starts on; with a {0, 1} taper, the position equals the parameter value.
            m_position = 1;
            double[] ubuntuTaper = new double[] { 0, 1 };
            m_taper = new Taper(ubuntuTaper);
        }

        public override AdjustmentType AdjustmentType
        {
            get { return AdjustmentType.Standard; }
        }


        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            HIAInstrument hiaInstrument = (HIAInstrument)ParentInstrument;
            double oldValue = this.Value;
            int position = this.Position;
            // The value is 1 only when KeyMappingsEnableP2 is 1 and the T2 key mappings report as
            // set; otherwise it stays 0.
            double value = 0;
            if (hiaInstrument.GetParamValue(MemoryTypeID.HardwareAbstraction, ParamIdentifier.KeyMappingsEnableP2) == 1 && CommonAdjustmentFunctions.GetT2KeyMappingsState(hiaInstrument))
            {
                value = 1; 
            }

            int nearestPosition = this.Taper.FindNearestPositionForValue(value);

            if (position == nearestPosition)
            {
                // When the position matches but an untrusted read changed the value, the internal
                // set rewrites the parameters.
                if (!trusted && oldValue != value)
                {
                    OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(position, nearestPosition, nearestPosition));
                }
            }
            else
            {
                if (trusted)
                {
                    // A trusted sync moves the position without writing parameters.
                    SetPositionInternallyWithoutParameterChanges(nearestPosition);
                    CalculateAndSetPerformanceString(nearestPosition);
                }
                else
                {
                    base.SetPositionInternally(nearestPosition);
                }
            }
            
            if (!trusted)
            {
                // The 2G tone index is recomputed only after untrusted syncs.
                CommonAdjustmentFunctions.SetDigitalVC2GToneIndex((HIAInstrument)m_parentInstrument);     
            }
            
            //the event needs to be fired manually because of the way the infrastructure propagates
            //parameter changes is bypassed here
            InvokeDtmfChanged(true);         
        }

        /// <summary>
        /// Subscribers receive whether the change came from a sync, and the current position.
        /// </summary>
        public event DTMFChangeEventHandler DTMFChanged;

        public void InvokeDtmfChanged(bool synch)
        {
            // The handler is copied to a local first, so an unsubscribe between the null check and
            // the call does not break the call.
            DTMFChangeEventHandler handler = this.DTMFChanged;
            if (handler != null)
            {
                handler(synch, this.Position);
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

        protected override void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            HIAInstrument hiaInstrument = (HIAInstrument)ParentInstrument;

            // Turning on writes 1 and enables the T2 mappings; KeyMappingEnableVC is also set for
            // pre-Evanston firmware or when a physical VC exists.
            if (e.NewPosition == 1)
            {
                hiaInstrument.SetParamValue(MemoryTypeID.HardwareAbstraction, ParamIdentifier.KeyMappingsEnableP2, this.Taper[e.NewPosition]);
                CommonAdjustmentFunctions.SetT2KeyMappings(hiaInstrument, true);
                if (!HIAInstrumentBuilder.IsEvanstonFirmwareVersionOrHigher(this.ParentInstrument) || hiaInstrument.Adjustments["PhysicalVolumeControl"] != null)
                {
                    hiaInstrument.SetParamValue(MemoryTypeID.HardwareAbstraction, ParamIdentifier.KeyMappingEnableVC, 0, 1, false);
                }
            }
            else if (e.NewPosition == 0)
            {
                //support DTMFRemoteProgrammingEnable which is dependent upon this adjustment
                IAdjustment dtmfRemoteEnabled = ParentInstrument.Adjustments["DTMFRemoteProgrammingEnable"];
                // When turning off with a remote-programming adjustment present that is on,
                // KeyMappingsEnableP2 stays 1 while the T2 mappings are turned off.
                if (dtmfRemoteEnabled != null)
                {
                    //dont restore what UI says if RemProg is enabled.
                    if (dtmfRemoteEnabled.Position == 1)
                    {
                        hiaInstrument.SetParamValue(MemoryTypeID.HardwareAbstraction, ParamIdentifier.KeyMappingsEnableP2, 1);
                        CommonAdjustmentFunctions.SetT2KeyMappings(hiaInstrument, false);
                    }
                    else
                    {
                        hiaInstrument.SetParamValue(MemoryTypeID.HardwareAbstraction, ParamIdentifier.KeyMappingsEnableP2, this.Taper[e.NewPosition]);
                    }
                }
                else
                {
                    // With no remote-programming adjustment, the parameter is simply cleared.
                    hiaInstrument.SetParamValue(MemoryTypeID.HardwareAbstraction, ParamIdentifier.KeyMappingsEnableP2, 0);
                }
                // KeyMappingEnableVC is cleared only when a physical VC exists.
                if (hiaInstrument.Adjustments["PhysicalVolumeControl"] != null)
                {
                    hiaInstrument.SetParamValue(MemoryTypeID.HardwareAbstraction, ParamIdentifier.KeyMappingEnableVC, 0, 0, false);
                }
            }
            CalculateAndSetPerformanceString(e.NewPosition);
        }

        protected override void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            HIAInstrument hiaInstrument = (HIAInstrument)ParentInstrument;

            // The VC range is refreshed first for both on and off.
            CommonAdjustmentFunctions.SetDigitalVCRangeFromPosition(hiaInstrument, this, e);

            // Turning on makes the physical VC and gesture rotate off and turns VC beep tones on.
            if (e.NewPosition == 1)
            {
                if (hiaInstrument.Adjustments["PhysicalVolumeControlEnabled"] != null)
                {
                    hiaInstrument.Adjustments["PhysicalVolumeControlEnabled"].Position = 0;
                }

                if (hiaInstrument.UserControlManager.IsAnalogRotaryVolumeControlEnabled)
                {
                    hiaInstrument.Adjustments["GestureRotate"].Position = 0;
                }
                if (hiaInstrument.Adjustments["VolumeControlBeepTonesEnabled"] != null)
                {
                    hiaInstrument.Adjustments["VolumeControlBeepTonesEnabled"].Position = 1;
                }
            }

            // Beep tones, multi-tone enable and indicators are refreshed for both positions.
            CommonAdjustmentFunctions.TatraSyncVCBeepToneAdjustments((HIAInstrument)m_parentInstrument);
            CommonAdjustmentFunctions.SetEnableMTWhenDTMFChanges((HIAInstrument)m_parentInstrument);
            CommonAdjustmentFunctions.CalculateAvailableStateAndEnabledPositionForIndicators(ParentInstrument);
            if (this.ParentInstrument != null)
            {
                CommonAdjustmentFunctions.UpdateEarToEarVolumeControlEnableAdjustment(this.ParentInstrument);
                CommonAdjustmentFunctions.UpdateEarToEarMemoriesEnableAdjustment(this.ParentInstrument);
            }

            //fire the event after the handling of other parameter changes
            InvokeDtmfChanged(false);
        }

        protected override void CalculateAndSetPerformanceString(int position)
        {
            // The performance strings are built once, from this adjustment's name and current
            // taper, and then indexed by position.
            if (!m_performanceListFilled)
            {
                //pass the actual Taper to override if Taper is calculated after Performance list is filled.
                m_performanceStringList = ((HIAInstrument)m_parentInstrument).TaperLookup.FillPerformanceStringList(this.Name, this.Taper);
                m_performanceListFilled = true;
            }
            base.SetPerformanceString(m_performanceStringList[position]);
        }

        #region IExternalUserControl Members
        
        public override bool IsEarLevelControl
        {
            get { return false; }
        }

        public virtual bool IsTinnitusLevelControlEnabled
        {
            // True only when the control is on and the instrument supports tinnitus level control.
            get { return this.Position == 1 && this.ParentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.TinnitusLevelControl); }
        }

        public bool IsBalanceControlEnabled
        {
            get { return false; }
        }

        /// <summary>
        /// Mute toggling follows the on/off state.
        /// </summary>
        public bool IsMuteToggleEnabled
        {
            get { return this.Position == 1; }
        }

        public bool CouldTinnitusLevelControlBeEnabled
        {
            // Depends only on the instrument feature, not on the current position.
            get { return this.ParentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.TinnitusLevelControl); }
        }

        public bool TriggersVolumeIndicators
        {
            get { return true; }
        }

        #endregion IExternalUserControl Members
    }
}
