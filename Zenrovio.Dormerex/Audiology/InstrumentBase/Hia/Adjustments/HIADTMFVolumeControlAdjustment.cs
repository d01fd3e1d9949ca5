/*
 * Keeps a tone-controlled volume control adjustment in step with the ATVolumeControlDb parameter,
 * mapping between this adjustment's display taper (m_taper) and a firmware taper index.
 * OnParentSet must run first, because it loads the digital VC taper and picks the display taper by
 * circuit suffix. A sync reads the index from HearSmart memory, clamps it to the chosen firmware
 * taper, converts it to dB and snaps it to the nearest display position. Setting a position goes
 * the other way: it writes the nearest firmware index into every memory and asks the model adapter
 * to refresh each memory. External changes also push the new position to the cap-switch, digital
 * and physical VC adjustments, then refresh ranges, indicators and tones.
 */
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using System;
using System.Linq;
using System.Text;
using Zenrovio.Framework.Logging;
using System.ComponentModel;
using System.Globalization;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// HIADTMFVolumeControlAdjustment implements the DTMF version of volume control on the hia instruments.
    /// It is dependent on the firmware taper volume control in Evanston and later.
    /// </summary>

    [Category("Adjustments")]
    public class HIADTMFVolumeControlAdjustment : HIAPhysicalVolumeControlAdjustment
    {

        /// <summary>
        /// Appended to m_name in OnParentSet to form the taper lookup key for digital volume
        /// controls.
        /// </summary>
        internal const string SUFFIX_DIGITAL = "Digital";
        /// <summary>
        /// Added to the display taper value for the performance string; for example, a taper value
        /// of -10 is shown as "20" followed by the dB suffix.
        /// </summary>
        internal const int VC_LOWEST_TAPER_VALUE_IN_DB = 30;

        /// <summary>
        /// Firmware taper used to convert between stored indexes and dB on digital-style
        /// instruments; it is assigned only in OnParentSet, so sync, set and conversion need the
        /// parent set first.
        /// </summary>
        protected Taper _digitalVCTaper;

        /// <summary>
        /// Built once per instance as a space followed by the translated dB text.
        /// </summary>
        private readonly string _performanceStringSuffix = " " + AudiologyTranslator.GetString(AudiologyStringKeys.dB);

        /// <summary>
        /// Unlike the Style constructor, this one sets no name, tooltip or undo text here.
        /// </summary>
        public HIADTMFVolumeControlAdjustment()
            : base()
        {
        }

        public HIADTMFVolumeControlAdjustment(Style style)
            : base(style)
        {
            // Besides naming the adjustment, this value is the prefix of every taper lookup key
            // built in OnParentSet.
            m_name = "DTMFVolumeControl";

            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.SetDTMFVolumeControlTooltip);
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.SetDTMFVolumeControl);
        }

        public override int EarToEarPsuedoChildAdjustmentPosition()
        {
            // With no parent instrument there is no position to report, so -1 is returned.
            if (this.ParentInstrument != null)
            {
                return CommonAdjustmentFunctions.EarToEarVolumeControlEnablePsuedoChildAdjustmentPosition(this.ParentInstrument);
            }

            return -1;
        }

        protected override void OnParentSet()
        {
            _digitalVCTaper = CommonAdjustmentFunctions.GetDigitalVolumeControlTaper(m_parentInstrument);

            // True only when the fitting MDA implements IFittingMdaV2 and reports that it works
            // like a digital rotary VC.
            bool isDigitalRotary = this.m_parentInstrument.FittingMDA is IFittingMdaV2 && ((IFittingMdaV2)this.m_parentInstrument.FittingMDA).FunctionsLikeDigitalRotaryVC;
            string VCTaperCircuitSuffix = null;
            HIAInstrument hiaInstrument = (HIAInstrument)m_parentInstrument;
            // The cap-switch taper is picked when any of these holds and the VC is not digital
            // rotary; for example, an Evanston-or-later instrument without the VC circuit feature
            // gets "DTMFVolumeControlCapSwitch".
            if(hiaInstrument.Adjustments["CapSwitchVolumeControl"] != null ||
                hiaInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.DigitalVolumeControl) ||
                (hiaInstrument.Definition.AudiologyInstrumentConfig.Firmware.IsGreaterThanOrEqualTo(Firmware.Evanston) && !hiaInstrument.Definition.SupportsCircuitFeature(CircuitFeatures.VolumeControlFeatureMask)))
            {
                if (!isDigitalRotary)
                {
                    VCTaperCircuitSuffix = m_name + "CapSwitch";
                }
            }
            // Reached when no cap-switch key was picked; a digital rotary VC gets
            // "DTMFVolumeControlDigital" even if the cap-switch conditions held.
            if (VCTaperCircuitSuffix == null)
            {
                if (hiaInstrument.Adjustments["DigitalVolumeControl"] != null || isDigitalRotary)
                {
                    VCTaperCircuitSuffix = m_name + SUFFIX_DIGITAL;
                }
                else
                {
                    VCTaperCircuitSuffix = m_name + "Analog";
                }
            }
            // m_taper is the display taper whose positions this adjustment exposes.
            m_taper = hiaInstrument.TaperLookup.GetAdjustmentTaper(VCTaperCircuitSuffix);
        }

        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            // The DTMF VC uses the AT VC param
            HIAInstrument hiaInstrument = (HIAInstrument)ParentInstrument;
            // Position and display value are captured before any change so the end of the method
            // can tell whether anything moved.
            int position = m_position;
            double oldValue = this.Value;

            // The stored value is a firmware taper index, not dB.
            double value = hiaInstrument.GetParamValue(MemoryTypeID.HearSmart, ParamIdentifier.ATVolumeControlDb, 0);
            bool isDigitalRotary = this.m_parentInstrument.FittingMDA is IFittingMdaV2 && ((IFittingMdaV2)this.m_parentInstrument.FittingMDA).FunctionsLikeDigitalRotaryVC;
            // This picks the digital taper for the same cases as ChangeThingsThatAffectMyself,
            // plus instruments with the EastHills feature.
            if (hiaInstrument.Adjustments["DigitalVolumeControl"] != null ||
                isDigitalRotary ||
                hiaInstrument.Adjustments["CapSwitchVolumeControl"] != null ||
                (hiaInstrument.Adjustments["VolumeControlAttenuationLimit"] != null && !hiaInstrument.Definition.SupportsCircuitFeature(CircuitFeatures.VolumeControlFeatureMask)) ||// Tatra does not have a VolumeControlAttenuationLimit Param
                hiaInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.DigitalVolumeControl) ||
                hiaInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.EastHills))
            {
                // An over-range index is clamped to the last entry and written back; for example,
                // with 10 entries a stored 12 becomes 9.
                if (value >= _digitalVCTaper.Count)
                {
                    value = (_digitalVCTaper.Count - 1);
                    hiaInstrument.SetParamValue(MemoryTypeID.HearSmart, ParamIdentifier.ATVolumeControlDb, 0, value, false);
                }
                // value now holds the dB value from the firmware taper.
                value = _digitalVCTaper[(int)value];
            }
            else
            {
                // Instruments without a digital-style VC use the shared firmware taper, with the
                // same clamp and write-back.
                if (value >= CommonAdjustmentFunctions.firmwareVolumeControlTaper.Count)
                {
                    value = (CommonAdjustmentFunctions.firmwareVolumeControlTaper.Count - 1);
                    hiaInstrument.SetParamValue(MemoryTypeID.HearSmart, ParamIdentifier.ATVolumeControlDb, 0, value, false);
                }
                value = CommonAdjustmentFunctions.firmwareVolumeControlTaper[(int)value];
            }

            // The dB value is snapped to the closest display-taper position.
            int nearestPosition = this.Taper.FindNearestPositionForValue((int)value);

            if (position == nearestPosition)
            {
                // When the position is unchanged but an untrusted read gave a different value, the
                // internal set rewrites every memory from this position.
                if (!trusted && oldValue != value)
                {
                    OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(position, nearestPosition, nearestPosition));
                }
            }
            else
            {
                if (trusted)
                {
                    // A trusted sync moves the position without writing parameters and only
                    // refreshes the displayed text.
                    SetPositionInternallyWithoutParameterChanges(nearestPosition);
                    CalculateAndSetPerformanceString(nearestPosition);
                }
                else
                {
                    // An untrusted sync goes through the base class's internal set.
                    base.SetPositionInternally(nearestPosition);
                }
                //let the model know it needs to update all memories' tapers because there is a mode
                //dependence that does not go through the normal event system
                foreach (IMemory memory in (ParentInstrument.Memories))
                {
                    (m_parentInstrument.Model.ModelAdapter as HIAModelAdapter).ManuallyFireModelChangedEvent(memory.MemoryIndex);
                }
            }
            
            // The 2G tone index is recomputed only after untrusted syncs.
            if (!trusted)
            {
                CommonAdjustmentFunctions.SetDigitalVC2GToneIndex((HIAInstrument)m_parentInstrument);
            }

            //don't need to fire the events from here since the whole open editor get's deactivated during sync call
        }

        protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // Internal sets update only this adjustment's parameters and text, not the sibling VC
            // adjustments.
            ChangeThingsThatAffectMyself(e);
        }

        protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // External sets update this adjustment first, then push the new position to related
            // adjustments.
            ChangeThingsThatAffectMyself(e);
            ChangeThingsThatAffectOtherAdjustments(e);
        }

        protected override void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // Converts the display position to dB, then finds the nearest index in whichever
            // firmware taper applies.
            double value = this.Taper[e.NewPosition];
            int newFirmwarePositionBank21;
            bool isDigitalRotary = this.m_parentInstrument.FittingMDA is IFittingMdaV2 && ((IFittingMdaV2)this.m_parentInstrument.FittingMDA).FunctionsLikeDigitalRotaryVC;
            if (((HIAInstrument)m_parentInstrument).Adjustments["DigitalVolumeControl"] != null ||
                isDigitalRotary ||
                ((HIAInstrument)m_parentInstrument).Adjustments["CapSwitchVolumeControl"] != null ||
                (((HIAInstrument)m_parentInstrument).Adjustments["VolumeControlAttenuationLimit"] != null && !((HIAInstrument)m_parentInstrument).Definition.SupportsCircuitFeature(CircuitFeatures.VolumeControlFeatureMask)) ||// Tatra does not have a VolumeControlAttenuationLimit Param
                ((HIAInstrument)m_parentInstrument).Definition.SupportsAudiologyFeature(AudiologyFeature.DigitalVolumeControl)
                )
            {
                newFirmwarePositionBank21 = _digitalVCTaper.FindNearestPositionForValue(value);
            }
            else
            {
                newFirmwarePositionBank21 = CommonAdjustmentFunctions.firmwareVolumeControlTaper.FindNearestPositionForValue(value);
            }

            // The DTMF VC uses the AT VC param
            HIAInstrument hiaInstrument = GetHIAInstrument();
            // The same firmware index is written into every memory, so this VC setting is shared
            // across memories.
            foreach (IMemory memory in ParentInstrument.GetAllMemories())
            {
                MemoryTypeID memId = CommonAdjustmentFunctions.GetFirmwareMemory(memory.MemoryIndex);
                hiaInstrument.SetParamValue(memId, ParamIdentifier.ATVolumeControlDb, newFirmwarePositionBank21);
            }

            //let the model know it needs to update all memories' tapers because there is a mode
            //dependence that does not go through the normal event system
            foreach (IMemory memory in m_parentInstrument.GetAllMemories())
            {
                (m_parentInstrument.Model.ModelAdapter as HIAModelAdapter).ManuallyFireModelChangedEvent(memory.MemoryIndex);
            }

            // The performance string is refreshed from the display position, not from the firmware
            // index.
            CalculateAndSetPerformanceString(e.NewPosition);
        }

        private HIAInstrument GetHIAInstrument()
        {
            return (HIAInstrument)ParentInstrument;
        }

        protected override void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            HIAInstrument hiaInstrument = GetHIAInstrument();
            // Sibling VC adjustments are moved only if the instrument has them.
            if (hiaInstrument.Adjustments.ContainsKey("CapSwitchVolumeControl"))
            {
                ((HIAAdjustmentBase)hiaInstrument.Adjustments["CapSwitchVolumeControl"]).SetPositionInternally(e.NewPosition);
            }
            if (hiaInstrument.Adjustments.ContainsKey("DigitalVolumeControl"))
            {
                ((HIAAdjustmentBase)hiaInstrument.Adjustments["DigitalVolumeControl"]).SetPositionInternally(e.NewPosition);
            }
            if (hiaInstrument.Adjustments.ContainsKey("PhysicalVolumeControl"))
            {
                ((HIAAdjustmentBase)hiaInstrument.Adjustments["PhysicalVolumeControl"]).SetPositionInternally(e.NewPosition);
            }

            // Range, indicators and cap-switch tone are refreshed after the siblings have moved.
            CommonAdjustmentFunctions.SetDigitalVCRangeFromPosition(hiaInstrument, this, e);

            CommonAdjustmentFunctions.CalculateAvailableStateAndEnabledPositionForVolumeIndicators(ParentInstrument, true, false);

            CommonAdjustmentFunctions.SetCapSwitchVCToneIndex(hiaInstrument, e);
        }

        private void CalculateAndSetPerformanceString(int position)
        {
            // Adds the fixed offset and formats the number with the current culture.
            double value = this.Taper[position] + VC_LOWEST_TAPER_VALUE_IN_DB;
            base.SetPerformanceString(value.ToString(CultureInfo.CurrentCulture) + _performanceStringSuffix);
        }

        //Tatra: For DTMF VC use firmware taper and return position accordingly.
        public override int ConvertFirmwareTaperPositionToVolumeControlPosition(int firmwarePosition)
        {
            if (this.ParentInstrument != null)
            {
                // Applies only to instruments with digital VC, the ATVC feature, or an attenuation
                // limit without the VC circuit feature; any other instrument uses the base
                // conversion.
                if (this.ParentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.DigitalVolumeControl) || this.ParentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.ATVCFeature) || (this.ParentInstrument.Adjustments["VolumeControlAttenuationLimit"] != null && !ParentInstrument.Definition.SupportsCircuitFeature(CircuitFeatures.VolumeControlFeatureMask)))
                {
                    // Out-of-range positions are clamped at both ends and logged; for example,
                    // with 20 entries, 25 becomes 19 and -3 becomes 0.
                    if (firmwarePosition >= _digitalVCTaper.Count)
                    {
                        firmwarePosition = _digitalVCTaper.Count - 1;
                        BasicLogManager.GetLogger(typeof(HIADigitalVolumeControlAdjustment)).Warn(String.Format(System.Globalization.CultureInfo.InvariantCulture, "DigitalVC FirmwarePosition OverRange ({0}), setting to Max", firmwarePosition));
                    }
                    else if (firmwarePosition < 0)
                    {
                        firmwarePosition = 0;
                        BasicLogManager.GetLogger(typeof(HIADigitalVolumeControlAdjustment)).Warn(String.Format(System.Globalization.CultureInfo.InvariantCulture, "DigitalVC FirmwarePosition UnderRange ({0}), setting to Min", firmwarePosition));
                    }
                    // The firmware dB value is mapped to the nearest display position.
                    double value = _digitalVCTaper[firmwarePosition];
                    //find the effectivePosition
                    return Taper.FindNearestPositionForValue(value);
                }
            }
            return base.ConvertFirmwareTaperPositionToVolumeControlPosition(firmwarePosition);
        }
    }
}
