/*
 * Configures whether power-on beep tones are enabled by binding the shared beep-tone enabled logic
 * to the power-on enabled parameter and to the names of the matching frequency and level
 * adjustments. The taper comes from the parent's taper lookup, keyed by this adjustment's name,
 * once the parent is set, because the lookup is reached through the parent instrument. The
 * adjustment applies to no CROS device or CrosBiCros.
 */
using System.Collections.Generic;
using System.Text;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
	public class HIAPowerOnBeepTonesEnabledAdjustment : HIABeepTonesEnabledAdjustmentBase, ICrosBiCrosAdjustment
	{
		public HIAPowerOnBeepTonesEnabledAdjustment()
			: base()
		{
			m_name = "PowerOnBeepTonesEnabled";
			m_enabledFirmwareParameter = ParamIdentifier.power_on_beep_enabled;
			m_frequencyAdjustmentName = "PowerOnBeepTonesFrequency";
			m_levelAdjustmentName = "PowerOnBeepTonesLevel";
			m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.ToolTips_PowerOn_BeepTonesEnabled);
		}

		protected override void OnParentSet()
		{
			m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);
		}

		public IEnumerable<CrosBiCrosDeviceType> SupportedCrosDeviceTypes
		{
			get
			{
				return new[]
					{
							CrosBiCrosDeviceType.None,
							CrosBiCrosDeviceType.CrosBiCros
						};
			}
		}
	}
}
