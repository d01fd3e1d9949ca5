/*
 * Switches the physical volume control on or off through a two-entry taper of 0 and 1, whose value
 * is written to the disable analog VC parameter of every memory. On sync, an installed Bud
 * accessory with T2 key mappings forces the value to 0 and causes the parameters to be rewritten
 * even when the position already matches. A position change also moves a gesture rotate adjustment
 * when one exists. An external change can turn off the DTMF volume control and widen the digital
 * VC range, then refreshes the attenuation limit and indicator states. Once its parent is set, the
 * adjustment registers itself with the volume control manager.
 */
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
	public class HIAPhysicalVolumeControlEnabledAdjustment : HIAInstrumentAdjustmentBase, IUserControlEnabledAdjustment
	{
		public HIAPhysicalVolumeControlEnabledAdjustment()
		{
			m_name = "PhysicalVolumeControlEnabled";
			m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.ToolTips_Row3_MasterAVCCheckbox);
			m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.Undo_Text_Logic_Type_Master_AVC_Enabled);
			m_undoTextType = UndoTextType.Logics;

			// The adjustment starts at position 1, whose taper value is 1; IsVolumeControlEnabled
			// reports true only at this position.
			m_position = 1;

			double[] taperValues = new double[] { 0, 1 };
			m_taper = new Taper(taperValues);
		}

		public override AdjustmentType AdjustmentType
		{
			get { return AdjustmentType.ProgrammingFitting; }
		}

		protected override void OnSyncPositionWithParameters(bool trusted)
		{
			HIAInstrument hia = (HIAInstrument)ParentInstrument;
			double currentValue = this.Value;
			int currentPosition = this.Position;
			int newPosition;

			bool BudAccessoryEnabled = false;
			bool BudAccessoryEnabledAndT2KeyConfigured = false;

			double firmwareValue = hia.GetParamValue(MemoryTypeID.ZENROVIO_HA_MEM_TYPE_USER_CONTROLS,
				ParamIdentifier.disable_analog_VC, 0);

			// Need to check if Bud is enabled explicitly set disable_analog_VC to true if it's the case 
			if (hia.GetParamDefinition(MemoryTypeID.ZENROVIO_HA_MEM_TYPE_AUDIOLOGY, ParamIdentifier.bud_accessory_installed, 0) != null)
			{
				// The Bud check runs only when the audiology memory defines the installed
				// parameter; otherwise both flags stay false and the firmware value is used as
				// read.
				BudAccessoryEnabled = (hia.GetParamValue(MemoryTypeID.ZENROVIO_HA_MEM_TYPE_AUDIOLOGY, ParamIdentifier.bud_accessory_installed, 0) == 1);
				BudAccessoryEnabledAndT2KeyConfigured = CommonAdjustmentFunctions.GetT2KeyMappingsState(hia);
			}

			if (BudAccessoryEnabled && BudAccessoryEnabledAndT2KeyConfigured) // Physical VC needs to be locked
			{
				firmwareValue = 0;
			}

			// Nearest-position matching maps the firmware value onto position 0 or 1.
			newPosition = this.Taper.FindNearestPositionForValue(firmwareValue);

			if (currentPosition == newPosition)
			{
				// Because && binds tighter than ||, the locked Bud case re-applies the position
				// regardless of trust or whether the value differs.
				if (!trusted && currentValue != firmwareValue || (BudAccessoryEnabled && BudAccessoryEnabledAndT2KeyConfigured))
				{
					OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(currentPosition, newPosition, newPosition));
				}
			}
			else
			{
				// When locked and the position differs, the position is set with parameter changes.
				if (trusted && !(BudAccessoryEnabled && BudAccessoryEnabledAndT2KeyConfigured))
				{
					this.SetPositionInternallyWithoutParameterChanges(newPosition);
					this.CalculateAndSetPerformanceString(newPosition);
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

		protected override void OnParentSet()
		{
			base.OnParentSet();
			// Registration uses m_parentInstrument, so it follows the base parent handling.
			m_parentInstrument.VolumeControlManager.RegisterVolumeControlEnabledAdjustment(this);
		}

		protected virtual void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
		{
			HIAInstrument hia = (HIAInstrument)ParentInstrument;
			foreach (IMemory memory in this.ParentInstrument.GetAllMemories())
			{
				MemoryTypeID memoryTypeId = CommonAdjustmentFunctions.GetFirmwareMemory(memory.MemoryIndex);
				// Each memory receives the taper value, 0 or 1, rather than the position index.
				hia.SetParamValue(memoryTypeId, ParamIdentifier.disable_analog_VC, Taper[e.NewPosition]);
			}

            IGestureAdjustment gestureVcOff = this.ParentInstrument.Adjustments["GestureRotate"] as IGestureAdjustment;
            if (gestureVcOff != null)
            {
                // A gesture rotate adjustment follows this control: position 2 when enabled, 0
                // otherwise. It reads e.NewPosition rather than the current Position.
                gestureVcOff.Position = (e.NewPosition == 1) ? 2 : 0;
            }

            CalculateAndSetPerformanceString(e.NewPosition);
		}

		protected virtual void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
		{
			HIAInstrument hia = (HIAInstrument)ParentInstrument;
			// Only a move to position 1 on devices with full-range DTMF volume control sets DTMF
			// VC enabled to position 0 and the digital VC range to its last taper position.
			if (hia.Definition.SupportsAudiologyFeature(AudiologyFeature.HasfullRangeDTMFVolumeControl) &&
				 e.NewPosition == 1)
			{
				IPositionAdjustment dtmfAdjustment = hia.Adjustments["DTMFVolumeControlEnabled"];
				dtmfAdjustment.Position = 0;

				HIAInstrumentAdjustmentBase digitalVolumeControlRange =
					(HIAInstrumentAdjustmentBase) hia.Adjustments["DigitalVCRange"];
				digitalVolumeControlRange.Position = digitalVolumeControlRange.Taper.Count - 1;
			}

			HIAVolumeControlAttenuationLimitAdjustment vcAttenuationLimitAdjustment =
				(HIAVolumeControlAttenuationLimitAdjustment) hia.Adjustments["VolumeControlAttenuationLimit"];

			// The attenuation limit adjustment may be absent, in which case only the indicator
			// states are recalculated.
			if (vcAttenuationLimitAdjustment != null)
			{
				vcAttenuationLimitAdjustment.RefreshEnabledState();
			}

			CommonAdjustmentFunctions.CalculateAvailableStateAndEnabledPositionForIndicators(ParentInstrument);
		}

		protected virtual void CalculateAndSetPerformanceString(int position)
		{
			// The performance strings are built from the taper once and cached; later calls only
			// index the cached list by position.
			if (!m_performanceListFilled)
			{
				m_performanceStringList = ((HIAInstrument)m_parentInstrument).TaperLookup.FillPerformanceStringList(Name, Taper);
				m_performanceListFilled = true;
			}

			this.SetPerformanceString(m_performanceStringList[position]);
		}

		public bool IsVolumeControlEnabled
		{
			get { return m_position == 1; }
		}

		public bool IsMemoryEnabled
		{
			get { return false; }
		}

		public virtual bool IsEarLevelControl
		{
			get { return true; }
		}
	}
}
