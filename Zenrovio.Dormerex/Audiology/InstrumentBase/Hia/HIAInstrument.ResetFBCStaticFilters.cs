using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Interfaces;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia
{
	public abstract partial class HIAInstrument
	{
		/// <summary>
		/// Puts the feedback canceller's static filter parameters (the Fbc memory) back to their
		/// firmware defaults, as before an FBC initialization has programmed them. Only the
		/// instrument's data changes; the caller writes it to the aid.
		/// </summary>
		public void ResetFBCStaticFilters()
		{
			IFirmwareData firmwareData = EngineeringInstrument.FirmwareData;
			foreach (IParamDefinition def in firmwareData.GetParameterCollection(MemoryTypeID.Fbc).ParameterDefinitionList)
			{
				firmwareData.ParameterValues.SetParamValue(MemoryTypeID.Fbc, def.ParameterIdentifier, (int)def.Channel, def.Default);
			}
		}
	}
}
