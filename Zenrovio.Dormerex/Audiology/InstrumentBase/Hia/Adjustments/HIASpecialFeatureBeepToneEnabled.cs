/*
 * Configures the on/off adjustment for the special feature beep tone, which is offered only for
 * Cros and BiCros devices. The constructor names the enable parameter, the paired frequency and
 * level adjustments, and the memory type. OnParentSet loads the taper once the instrument is
 * known. SupportedCrosDeviceTypes reports the device types this adjustment applies to.
 */
using System.Collections.Generic;
using Zenrovio.Dormerex.Audiology.BestFit;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// Adjust SpecialFeatureBeepToneEnabled
    /// </summary>
    public class HIASpecialFeatureBeepToneEnabled: HIABeepTonesEnabledAdjustmentBase, ICrosBiCrosAdjustment
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public HIASpecialFeatureBeepToneEnabled()
        {
            m_name = "SpecialFeatureBeepToneEnabled";
            m_enabledFirmwareParameter = ParamIdentifier.SpecialToneEnabledMono;
            m_frequencyAdjustmentName = "SpecialFeatureBeepToneFrequency";
            m_levelAdjustmentName = "SpecialFeatureBeepToneLevel";
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.SpecialFeatureBeepToneEnabledToolTip);
            // Memory type is set explicitly to SignalProcessing here, whereas the shutdown and
            // telephone enable adjustments leave it at the base class value.
            m_memoryTypeID = MemoryTypeID.SignalProcessing;
        }

        /// <summary>
        /// Called when the parent object is set
        /// </summary>
        protected override void OnParentSet()
        {
            // Needs the parent instrument's taper lookup, so it can only run after the parent is
            // set.
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);
        }

        /// <summary>
        /// Gets the supported cros bi-cros device types
        /// </summary>
        public IEnumerable<CrosBiCrosDeviceType> SupportedCrosDeviceTypes
        {
            get 
            { 
                // A new array is returned on each read; only Cros and BiCros are listed.
                return new CrosBiCrosDeviceType[] { CrosBiCrosDeviceType.Cros, CrosBiCrosDeviceType.BiCros }; 
            }
        }
    }
}
