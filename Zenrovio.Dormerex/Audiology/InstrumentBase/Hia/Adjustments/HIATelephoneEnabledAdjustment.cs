/*
 * Tracks whether telephone mode applies to one memory. The adjustment is created disabled, and a
 * sync sets its position from the memory's target environment rather than from firmware. On the
 * hardwired telephone firmware memory, position 1 is always turned back to 0. External changes and
 * untrusted syncs recompute the dependent autocoil/telecoil adjustments from AutocoilEnabled,
 * TelecoilEnabled and the environment.
 */
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
	/// <summary>
	/// Telephone feature enabling
	/// </summary>
	public class HIATelephoneEnabledAdjustment : HIAMemoryAdjustmentBase, ICrosBiCrosAdjustment
	{
		public HIATelephoneEnabledAdjustment()
			: base()
		{
			m_name = "TelephoneEnabled";
			m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.TelephoneEnabled);
			m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.TelephoneEnabled);
			SetEnabled(false);
		}


		public override AdjustmentType AdjustmentType { get { return AdjustmentType.Adaption; } }

		/// <summary>
		/// called after the parent has been successfully set
		/// </summary>
		protected override void OnParentSet()
		{
			m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);
		}


        protected override void OnSyncPositionWithParameters(bool trusted)
		{
			int posValue = 0;
			int posRecalc = Position;

				// Position 1 applies only for the ConstantCurrentOutput and TelephoneStreaming
				// environments; any other environment gives 0.
				if (ParentMemory.TargetMemoryEnvironment == MemoryEnvironment.ConstantCurrentOutput 
					|| ParentMemory.TargetMemoryEnvironment == MemoryEnvironment.TelephoneStreaming)
				{
					posValue = 1;
				}

			// The current Position is passed as the old value and the environment result as the
			// new one, then clamped by ChangeThingsThatAffectMyself.
			OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(posRecalc, posValue, posValue));

			// Dependents are recomputed from the position just set, and only on an untrusted sync.
			if (!trusted)
			{
				ChangeThingsThatAffectOtherAdjustments(new AdjustmentPositionChangeAttemptedEventArgs(m_position, m_position, m_position));
			}
		}



		//change things that have to do with me but not other adjustments
		protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
		{
			ChangeThingsThatAffectMyself(e);
		}

		//change things that have to do with me and other adjustments
		protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
		{
			ChangeThingsThatAffectMyself(e);
			ChangeThingsThatAffectOtherAdjustments(e);
		}

		private void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
		{
			// On the telephoneHardwired firmware memory, a request for 1 is turned into 0 by
			// writing back into e, so callers see the corrected position. For example, a sync in
			// TelephoneStreaming on that memory still ends at 0.
			if(CommonAdjustmentFunctions.GetFirmwareMemory(ParentMemory.MemoryIndex) == MemoryTypeID.telephoneHardwired && e.NewPosition==1)
			{
				e.NewPosition = 0;
			}
			m_position = e.NewPosition;
		}

		private void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
		{
			IAdjustment autocoilEnabledAdjustment = ParentMemory.Adjustments["AutocoilEnabled"];
			IAdjustment telecoilEnabledAdjustment = ParentMemory.Adjustments["TelecoilEnabled"];

			// This adjustment's own position does not count here; only AutocoilEnabled or
			// TelecoilEnabled at 1, or a non-acoustic stream environment, enables the dependents.
			bool computedTelecoilEnabled = (autocoilEnabledAdjustment != null && autocoilEnabledAdjustment.Position == 1)
				|| (telecoilEnabledAdjustment != null && telecoilEnabledAdjustment.Position == 1);
			computedTelecoilEnabled |= ParentMemory.TargetMemoryEnvironment.IsReceiveStreamFromNonAcousticEnvironment();


			CommonAdjustmentFunctions.SetDependentAdjustmentsForAutocoilTelecoil(ParentMemory, computedTelecoilEnabled);
		}

        /// <summary>
        /// provides accessor to supported cros bi-cros device types for the adjustment
        /// </summary>
        public System.Collections.Generic.IEnumerable<CrosBiCrosDeviceType> SupportedCrosDeviceTypes
        {
            get
            {
                // Covers memories with no CROS/BiCROS device and the TelecoilStreaming type; a new
                // array is returned on each read.
                return new CrosBiCrosDeviceType[] { CrosBiCrosDeviceType.None, CrosBiCrosDeviceType.TelecoilStreaming };
            }
        }
	}
}
