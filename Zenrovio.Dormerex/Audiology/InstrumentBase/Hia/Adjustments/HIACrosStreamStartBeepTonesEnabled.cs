using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using System.Collections.Generic;


namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// Start-of-stream beep on/off for a CROS receiver, stored in Cros memory.
    /// </summary>
    public class HIACrosStreamStartBeepTonesEnabled : HIABeepTonesEnabledAdjustmentBase, ICrosBiCrosAdjustment
    {
        #region Constructor
        public HIACrosStreamStartBeepTonesEnabled()
        {
            m_name = "CrosStreamStartBeepTonesEnabled";
            m_enabledFirmwareParameter = ParamIdentifier.CrosStreamStartTestBeepsEnabled;
            m_frequencyAdjustmentName = "CrosStreamStartBeepTonesFrequency";
            // The level name is set to the level adjustment's name, so the base class finds
            // the level adjustment by that name.
            m_levelAdjustmentName = "CrosStreamStartBeepTonesLevel";

            var toolTipText = AudiologyTranslator.GetString(AudiologyStringKeys.CrosStreamStartBeepTonesEnableToolTipText);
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
            // The taper is looked up by the adjustment name, so it must exist under
            // "CrosStreamStartBeepTonesEnabled".
            m_taper = ((HIAInstrument)((IAdjustmentBase)this).ParentInstrument).TaperLookup.GetAdjustmentTaper(m_name);
        }
        #region ICrosBiCrosAdjustment Members
        public IEnumerable<CrosBiCrosDeviceType> SupportedCrosDeviceTypes
        {
            get { return new[] { CrosBiCrosDeviceType.Receiver }; }
        }
        #endregion ICrosBiCrosAdjustment Members-----------------------------------
        #endregion // AdjustmentBase Members
    }
}
