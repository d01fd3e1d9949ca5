/*
 * Sets the phone alert indicator tone level by binding the shared beep-tone level logic of the
 * base class to the phone alert parameters in the audiology memory. A position change writes the
 * tapered level to the tone level parameter. When a speech level parameter is configured, the same
 * taper value is also written to the speech level, capped at a product-specific maximum. After a
 * position change, devices with alert beep profiles but no standby beep tones level adjustment get
 * their alert beep and speech levels seeded from the global indicator averages. The adjustment is
 * offered only for no CROS device or BiCros.
 */
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using System;
using System.Collections.Generic;
using System.Linq;

using Zenrovio.Dormerex.Audiology.Instrument;

using Zenrovio.Dormerex.Engineering.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
	public class HIAPhoneAlertIndicatorToneLevel : HIABeepTonesLevelAdjustmentBase, ICrosBiCrosAdjustment
	{
		public HIAPhoneAlertIndicatorToneLevel()
		{
			this.m_name = "PhoneAlertIndicatorToneLevel";
			this.m_acousticLevelFirmwareParameter = ParamIdentifierAcoustic.PhoneAlertToneLevel;
			this.m_acousticSpeechLevelFirmwareParameter = ParamIdentifierAcoustic.PhoneAlertLevel;
			this.m_speechLevelFirmwareParameter = ParamIdentifier.Acoustic_phone_alert_level;
			this.m_indicatorFrequencyAdjustmentName = "PhoneAlertIndicatorToneFrequency";
			this.m_memoryTypeID = MemoryTypeID.ZENROVIO_HA_MEM_TYPE_AUDIOLOGY;
		}

		protected override void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
		{
			HIAInstrument hia = (HIAInstrument)this.ParentInstrument;

			// Outside a sync, a move to a position the taper marks as disabled is rejected by
			// restoring the old position, and no parameter is written.
			if (!this.m_syncingAdjustment && !Taper.EnabledStates[e.NewPosition])
			{
				e.NewPosition = e.OldPosition;
				return;
			}

			hia.SetParamValue(m_memoryTypeID, m_acousticLevelFirmwareParameter, 0, m_taper[e.NewPosition]);

			if (m_speechLevelFirmwareParameter != ParamIdentifier.NOTAVAILABLE)
			{
				ProductType productType = ParentInstrument.Definition.AudiologyInstrumentConfig.ShellCode.ConvertToProductType();
				double maximumValue = hia.MaxIndicatorSpeechLevelIn_dB(productType);
				// The speech level is capped: a taper value of 12 with a maximum of 10 writes 10,
				// while a taper value of 8 is written unchanged.
				double valueInDegrees = Math.Min(Taper[e.NewPosition], maximumValue);
				hia.SetParamValue(m_memoryTypeID, m_acousticSpeechLevelFirmwareParameter, 0, valueInDegrees);
			}

			base.ChangeThingsThatAffectMyself(e);
		}

		protected override void AdditionalPositionChangeLogic()
		{
			HIAInstrument hia = (HIAInstrument)this.ParentInstrument;
			//Initialize the alert beep levels to match the global indicator levels
			if (ParentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.HasAlertBeepProfiles) &&
				(hia.Adjustments["StandbyBeepTonesLevel"] == null))
			{
				hia.SetParamValue(memoryTypeId: m_memoryTypeID, paramID: ParamIdentifierAcoustic.AlertBeepLevel,
					paramIndex: 0, paramValue: hia.IndicatorMgr.GlobalTones.CurrentAverageLevel());

				hia.SetParamValue(memoryTypeId: m_memoryTypeID, paramID: ParamIdentifierAcoustic.AlertSpeechLevel,
					paramIndex: 0, paramValue: hia.IndicatorMgr.GlobalSpeech.CurrentAverageLevel());
			}
		}

		public IEnumerable<CrosBiCrosDeviceType> SupportedCrosDeviceTypes
		{
			get { return new[] {CrosBiCrosDeviceType.None, CrosBiCrosDeviceType.BiCros}; }
		}
	}
}
