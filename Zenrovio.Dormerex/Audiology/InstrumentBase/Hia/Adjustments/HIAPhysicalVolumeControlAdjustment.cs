/*
 * Maps a physical volume control between its own taper, chosen by shell style, and the firmware
 * volume control taper, and keeps the VC session level parameter in step. On sync, the session
 * level stored in the firmware is read as an index into the firmware taper, and the resulting
 * value is matched to the nearest position of this control's taper. On a position change, the
 * reverse lookup writes a firmware taper index into every memory. Both paths raise model-changed
 * events for the memories so listeners refresh. An external change also moves the DTMF volume
 * control, when present, and recalculates volume indicator availability.
 */
using System;
using System.Linq;
using System.Text;

using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Framework.Logging;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
	public class HIAPhysicalVolumeControlAdjustment : HIAInstrumentAdjustmentBase
	{
		/// <summary>
		/// Offset added to a taper value for the displayed level: a taper value of 10 is shown as
		/// 40 followed by the translated dB unit.
		/// </summary>
		internal const int VC_LOWEST_TAPER_VALUE_IN_DB = 30;

		protected virtual Taper FirmwareVolumeControlTaper
		{
			get
			{
				return CommonAdjustmentFunctions.firmwareVolumeControlTaper;
			}
		}

		/// <summary>
		/// Style used to choose the taper once a parent is set; the parameterless constructor keeps
		/// ITE_1, which falls to the default branch of the style switch.
		/// </summary>
		private readonly Style initialStyle = Style.ITE_1;

		public HIAPhysicalVolumeControlAdjustment()
			: base()
		{
		}

		public HIAPhysicalVolumeControlAdjustment(Style style)
			: base()
		{
			this.initialStyle = style;

			m_name = "PhysicalVolumeControl";
			m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.All_Controls_PhysicalVolumeControl);
			m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.ToolTips_Row3_AVCButton);
		}

		public override AdjustmentType AdjustmentType
		{
			get { return AdjustmentType.ProgrammingFitting; }
		}

		protected override void OnParentSet()
		{
			// Taper selection needs the parent's taper lookup, so it has to wait until the parent
			// is set.
			this.LookUpTaperBasedOnAidType(this.initialStyle);
		}

		protected override void OnSyncPositionWithParameters(bool trusted)
		{
			HIAInstrument HIAInstrument = (HIAInstrument)this.ParentInstrument;
			int currentPosition = m_position;
			double currentValue = this.Value;

			double firmwareValue = HIAInstrument.GetParamValue(MemoryTypeID.ZENROVIO_HA_MEM_TYPE_USER_CONTROLS,
				ParamIdentifier.VC_session_level, 0);
			// The stored parameter is an index into the firmware taper, so it is turned into a
			// taper value before being matched against this control's taper.
			firmwareValue = FirmwareVolumeControlTaper[(int)firmwareValue];

			int newPosition = this.Taper.FindNearestPositionForValue((int)firmwareValue);

			// When the position is unchanged, an untrusted sync still re-applies the position if
			// the stored value differs from the current taper value, so the firmware ends up on an
			// exact taper entry.
			if (currentPosition == newPosition)
			{
				if (!trusted && currentValue != firmwareValue)
				{
					OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(currentPosition, newPosition, newPosition));
				}
			}
			else
			{
				// Trusted data only moves the position and the display text; untrusted data goes
				// through the base position setter instead of the no-parameter path.
				if (trusted)
				{
					this.SetPositionInternallyWithoutParameterChanges(newPosition);
					this.CalculateAndSetPerformanceString(newPosition);
				}
				else
				{
					base.SetPositionInternally(newPosition);
				}

				foreach (IMemory memory in ParentInstrument.Memories)
				{
					(m_parentInstrument.Model.ModelAdapter as HIAModelAdapter).ManuallyFireModelChangedEvent(memory.MemoryIndex);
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

		private void LookUpTaperBasedOnAidType(Style eStyle)
		{
			switch (eStyle)
			{
				case Style.S_1:
				case Style.SM_1:
				case Style.ML_1:
				case Style.CIC_1:
					{
						// The S, SM, ML and CIC styles start at position 2 with the standard
						// taper; every other style starts at position 5 with the custom taper.
						m_position = 2;
						base.OnRecalculateIsMax();
						m_taper = ((HIAInstrument)this.m_parentInstrument).TaperLookup.GetAdjustmentTaper(
							"PhysicalVolumeControl");
					}
					break;
				default:
					{
						m_position = 5;
						base.OnRecalculateIsMax();
						m_taper =
							((HIAInstrument)this.m_parentInstrument).TaperLookup.GetAdjustmentTaper(
							"PhysicalVolumeControlCustom");
					}
					break;
			}
		}

		protected virtual void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
		{
			double value = Taper[e.NewPosition];
            // The value is matched to the nearest entry of the firmware taper, and that index, not
            // the value itself, is written to each memory's session level.
            int newPosition = FirmwareVolumeControlTaper.FindNearestPositionForValue(value);
            HIAInstrument hia = GetHIAInstrument();
            foreach (IMemory memory in ParentInstrument.GetAllMemories())
			{
				MemoryTypeID memoryTypeId = CommonAdjustmentFunctions.GetFirmwareMemory(memory.MemoryIndex);
				hia.SetParamValue(memoryTypeId, ParamIdentifier.VC_session_level, newPosition);
			}

			foreach (IMemory memory in m_parentInstrument.GetAllMemories())
			{
				(m_parentInstrument.Model.ModelAdapter as HIAModelAdapter).ManuallyFireModelChangedEvent(memory.MemoryIndex);
			}

            CalculateAndSetPerformanceString(e.NewPosition);
		}

		private HIAInstrument GetHIAInstrument()
		{
			return (HIAInstrument)ParentInstrument;
		}

		protected virtual void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
		{
			HIAInstrument hia = GetHIAInstrument();
			// full range keep vc levels syncronized
			if (hia.Adjustments["DTMFVolumeControl"] != null)
			{
				((HIAAdjustmentBase) hia.Adjustments["DTMFVolumeControl"]).SetPositionInternally(e.NewPosition);
			}

			CommonAdjustmentFunctions.CalculateAvailableStateAndEnabledPositionForVolumeIndicators(ParentInstrument,
				true, false);
		}

		private void CalculateAndSetPerformanceString(int position)
		{
			double value = this.Taper[position] + VC_LOWEST_TAPER_VALUE_IN_DB;

			this.SetPerformanceString(value.ToString(System.Globalization.CultureInfo.CurrentCulture) + " " +
				AudiologyTranslator.GetString(AudiologyStringKeys.Performance_String_Physical_VC_dB));
		}

		/// convert firmware taper position to VolumeControl taper position
		public virtual int ConvertFirmwareTaperPositionToVolumeControlPosition(int firmwarePosition)
		{
			// Out-of-range firmware positions are clamped and a warning is logged: with a 20-entry
			// firmware taper, 25 becomes 19 and -3 becomes 0.
			if (firmwarePosition >= this.FirmwareVolumeControlTaper.Count)
			{
				firmwarePosition = this.FirmwareVolumeControlTaper.Count - 1;
				BasicLogManager.GetLogger(this.GetType()).Warn(string.Format(System.Globalization.CultureInfo.InvariantCulture, "VC FirmwarePosition OverRange ({0}), setting to Max", firmwarePosition));
			}
			else if (firmwarePosition < 0)
			{
				firmwarePosition = 0;
				BasicLogManager.GetLogger(this.GetType()).Warn(string.Format(System.Globalization.CultureInfo.InvariantCulture, "VC FirmwarePosition UnderRange ({0}), setting to Min", firmwarePosition));
			}

			double taperVolume = this.FirmwareVolumeControlTaper[firmwarePosition];
			return this.Taper.FindNearestPositionForValue(taperVolume);
		}

		/// convert VolumeControl taper position to firmware taper position
		public virtual int ConvertVolumeControlPositionToFirmwareTaperPosition(int volumeControlPosition)
		{
			// A position outside this taper yields -1; otherwise the value is looked up in the
			// firmware taper by exact match, with no nearest-value search.
			if (volumeControlPosition > Taper.Count - 1 || volumeControlPosition < 0)
			{
				return -1; // invalid
			}

			double taperVolume = Taper[volumeControlPosition];
			return FirmwareVolumeControlTaper.IndexOf(taperVolume);
		}
	}
}
