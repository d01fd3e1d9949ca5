/*
 * Keeps the audiology PowerOn parameter and a taper-backed position in step. OnParentSet loads the
 * taper by name, marks only its first position enabled when the firmware version check fails, and
 * loads one tooltip per position. Syncing reads the parameter, takes the nearest enabled taper
 * position, and writes back only on untrusted reads. Internal and external sets both write the
 * parameter and refresh the performance string; the external path adds nothing for other
 * adjustments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
	public class HIAPowerOnAdjustment : HIAInstrumentAdjustmentBase, ICrosBiCrosAdjustment
	{
		public HIAPowerOnAdjustment()
		{
			m_name = "PowerOn";
			m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.ToolTips_Row1_PowerOnButton);
			m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.Undo_Text_Logic_Type_SPowerOn);
		}

		public override AdjustmentType AdjustmentType
		{
			get { return AdjustmentType.ProgrammingFitting; }
		}

		protected override void OnParentSet()
		{
			HIAInstrument hia = (HIAInstrument)m_parentInstrument;
			m_taper = hia.TaperLookup.GetAdjustmentTaper(m_name);


			// Older firmware allows only the first of three taper positions; the other two are
			// marked disabled.
			if (!ShouldUseAllTaperValues(hia))
			{
				m_taper.EnabledStates = new[] { true, false, false };
			}

			LoadToolTips();
		}

		/// <summary>
		/// A usable firmware version other than that of the TruLink Hearing Control App returns
		/// true. For that app the test is strict, so a version of exactly 1.15.0 returns false and
		/// 1.15.1 returns true.
		/// </summary>
		private bool ShouldUseAllTaperValues(IAudiologyInstrument hia)
		{
			Version firmwareVersion = hia.GetFirmwareVersion();
			var noFwVersion = new Version(0, 0, 0);
			var oldFwVersionFormat = new Version(0, 0);
			// A firmware version of 0.0.0 or 0.0 carries no usable version, so the firmware
			// definition version decides instead.
			if (firmwareVersion == noFwVersion || firmwareVersion == oldFwVersionFormat)
			{
                return ((HiaFirmwareConfiguration)m_parentInstrument.FirmwareConfig).FirmwareConfig.CompareFWDefVersion(FWDefVersion.FW_12_0_1_6_0) >= 0;
			}
			//ComPort not being used for TruLink Hearing Control App, mimic above senarios
			if(hia.Definition.AudiologyInstrumentConfig.ProductFamilyGroup == ProductFamilyGroup.TruLinkHearingControlApp)
			{
				var Fw_12010600 = new Version(1, 15, 0);
				return firmwareVersion > Fw_12010600;
			}

			return true;
		}

		protected virtual void LoadToolTips()
		{
			// One tooltip per taper position, three in total, matching the three enabled states.
			var toolTipList = new List<string>
			{
				
					AudiologyTranslator.GetString(AudiologyStringKeys.ToolTips_PowerOn_NoPowerToneTimeout_3_min),
				AudiologyTranslator.GetString(AudiologyStringKeys.ToolTips_PowerOn_NoPowerToneTimeout_6_min),
				AudiologyTranslator.GetString(AudiologyStringKeys.ToolTips_PowerOn_NoPowerToneTimeout_9_min)
			};
			m_ToolTipList = toolTipList.ToArray();
		}

		protected override void OnSyncPositionWithParameters(bool trusted)
		{
			HIAInstrument hia = (HIAInstrument)ParentInstrument;
			double prevValue = Value;
			// The value is read from the audiology memory only, not per memory.
			double value = hia.GetParamValue(MemoryTypeID.ZENROVIO_HA_MEM_TYPE_AUDIOLOGY, ParamIdentifier.PowerOn);
			int prevPosition = Position;

			// Example: with enabled states {true, false, false}, a stored value whose nearest
			// position is 2 leaves the position where it was.
			int newPosition = Taper.FindNearestPositionForValue(value);

			// If this is not a valid position, use the last saved position
			if (!Taper.EnabledStates[newPosition])
			{
				newPosition = prevPosition;
			}

			if (prevPosition == newPosition)
			{
				// The position matches but the firmware value differs, so the taper value is
				// written back unless the read is trusted.
				if (!trusted && prevValue != value)
				{
					OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(prevPosition, newPosition, newPosition));
				}
			}
			else
			{
				if (trusted)
				{
					// A trusted read moves the position and text without writing any parameter.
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
			this.ChangeThingsThatAffectMyself(e);
		}

		protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
		{
			this.ChangeThingsThatAffectMyself(e);
			this.ChangeThingsThatAffectOtherAdjustments(e);
		}

		public IEnumerable<CrosBiCrosDeviceType> SupportedCrosDeviceTypes
		{
			get { return new[] { CrosBiCrosDeviceType.CrosBiCros, CrosBiCrosDeviceType.None }; }
		}

		private void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
		{
			HIAInstrument hia = (HIAInstrument)ParentInstrument;

			// If the incoming value is not valid, use the last saved position
			if (!Taper.EnabledStates[e.NewPosition])
			{
				// Restoring the old position rejects the change, and the early return also leaves
				// the performance string unchanged.
				e.NewPosition = e.OldPosition;
				return;
			}
			else
			{
				// One value is written to the audiology memory; it is not repeated for each
				// memory.
				hia.SetParamValue(MemoryTypeID.ZENROVIO_HA_MEM_TYPE_AUDIOLOGY, ParamIdentifier.PowerOn, Taper[e.NewPosition]);
			}
			CalculateAndSetPerformanceString(e.NewPosition);
		}

		private void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
		{ }

		private void CalculateAndSetPerformanceString(int position)
		{
			// The string list is built from the taper on first use and reused afterwards, so a
			// later change of taper is not reflected.
			if (!m_performanceListFilled)
			{
				m_performanceStringList = ((HIAInstrument)m_parentInstrument).TaperLookup.FillPerformanceStringList(Name, Taper);
				m_performanceListFilled = true;
			}

			// The list is indexed by taper position, so the position must lie within the taper.
			this.SetPerformanceString(m_performanceStringList[position]);
		}
	}
}
