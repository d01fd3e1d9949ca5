/*
 * The enable switch for the beep tones at CROS stream stop, listed for receivers only. The
 * constructor names the stop firmware enable parameter, the companion frequency and level
 * adjustments, the tooltip text and the Cros memory type, and the shared base works from these.
 * OnParentSet then loads the taper under this adjustment's name.
 */
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using System.Collections.Generic;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    public class HIACrosStreamStopBeepTonesEnabled : HIABeepTonesEnabledAdjustmentBase, ICrosBiCrosAdjustment
    {
        #region Constructor
        public HIACrosStreamStopBeepTonesEnabled()
        {
            m_name = "CrosStreamStopBeepTonesEnabled";
            m_enabledFirmwareParameter = ParamIdentifier.CrosStreamStopTestBeepsEnabled;
            // The base class finds its companions by these strings, so each must match the
            // companion class's m_name exactly.
            m_frequencyAdjustmentName = "CrosStreamStopBeepTonesFrequency";
            // As in the start version, the level name is the level adjustment's name.
            m_levelAdjustmentName = "CrosStreamStopBeepTonesLevel";

            var toolTipText = AudiologyTranslator.GetString(AudiologyStringKeys.CrosStreamStopBeepTonesEnableToolTipText);
            m_ToolTipTextBase = toolTipText;

            m_memoryTypeID = MemoryTypeID.Cros;
        }
        #endregion
        #region AdjustmentBase Members
        /// <summary>
        ///   Called when the parent object is set.  Sets the taper and positions based on ParentInstrument.Generation
        /// </summary>
        protected override void OnParentSet()
        {
            // The taper comes from the parent HIAInstrument, so it cannot be loaded before the
            // parent is set.
            m_taper = ((HIAInstrument)((IAdjustmentBase)this).ParentInstrument).TaperLookup.GetAdjustmentTaper(m_name);
        }
        #region ICrosBiCrosAdjustment Members
        public IEnumerable<CrosBiCrosDeviceType> SupportedCrosDeviceTypes
        {
            // Receiver is the only device type listed.
            get { return new[] { CrosBiCrosDeviceType.Receiver }; }
        }
        #endregion ICrosBiCrosAdjustment Members-----------------------------------
        #endregion // AdjustmentBase Members
    }
}
