/*
 * Configures the power-on beep tone alert by binding the shared beep-tone alert logic of the base
 * class to the power-on beep alert parameter and this adjustment's name. The taper is fetched by
 * that name from the parent's taper lookup once a parent instrument is set. The adjustment is
 * offered for no CROS device or CrosBiCros.
 */
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using System.Collections.Generic;
using System.Text;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
	public class HIAPowerOnBeepTonesAlert : HIABeepTonesAlertAdjustmentBase, ICrosBiCrosAdjustment
	{
		public HIAPowerOnBeepTonesAlert()
			: base()
		{
			this.m_name = "PowerOnBeepTonesAlert";
			this.m_alertFirmwareParameter = ParamIdentifier.power_on_beep_alert;
			this.m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.ToolTips_PowerOn_BeepTonesAlert);
		}

		protected override void OnParentSet()
		{
			this.m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(this.m_name);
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
