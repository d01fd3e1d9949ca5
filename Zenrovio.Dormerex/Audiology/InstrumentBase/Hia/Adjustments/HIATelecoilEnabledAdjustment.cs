/*
 * Turns the telecoil on (position 1) or off (position 0) for one memory and keeps dependent
 * adjustments in step. Each position change rewrites the memory's telecoil and telephone beep tone
 * parameters and ties the EnableMT adjustment to this position, then updates the performance
 * string. An external change also combines this position with the AutocoilEnabled adjustment and
 * the memory's target environment. That combination decides whether the dependent
 * autocoil/telecoil adjustments are on.
 */
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Engineering.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
	/// <summary>
	/// Telecoil feature enabling
	/// </summary>
	public class HIATelecoilEnabledAdjustment: HIAMemoryAdjustmentBase
	{
		public HIATelecoilEnabledAdjustment()
			: base()
		{
			m_name = "TelecoilEnabled";
			m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.TurnTelecoilOnOffToolTip);
			m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.TurnTelecoilOnOffToolTip);
		}


        public override AdjustmentType AdjustmentType { get { return AdjustmentType.Adaption; } }


		/// <summary>
		/// called after the parent has been successfully set
		/// </summary>
		protected override void OnParentSet()
		{
			// The taper is looked up by the plain adjustment name, with no device suffix.
			m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);
		}


		/// <summary>
		/// The position is not derived from firmware; m_position is kept as is. Dependent
		/// adjustments are recomputed only when the identity reports at least version 1.3 and the
		/// aid state is not Am. The telecoil parameters are rewritten only on an untrusted sync.
		/// </summary>
		protected override void OnSyncPositionWithParameters(bool trusted)
		{
			//set my HIA position
			CalculateAndSetPerformanceString(m_position);

			IAudiologyIdentityMdaV1 identityMDA = (IAudiologyIdentityMdaV1)((HIAInstrument)m_parentInstrument).IdentityMDA;

			bool hideIdState = identityMDA.IsMinimumVersion(1, 3);
			bool isIdMemory = identityMDA.AidState == AidStateEnum.Am;
			if (hideIdState && !isIdMemory)
			{
				AdjustmentPositionChangeAttemptedEventArgs e =
					new AdjustmentPositionChangeAttemptedEventArgs(m_position, m_position, m_position);
				ChangeThingsThatAffectOtherAdjustments(e);
			}

			if (!trusted)
			{
				CommonAdjustmentFunctions.SetTelecoilParametersForMemory((HIAMemory)ParentMemory);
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
			this.m_position = e.NewPosition;
			ChangeThingsThatAffectOtherAdjustments(e);
		}

		private void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
		{
			//adjust register 31
			CommonAdjustmentFunctions.SetTelecoilParametersForMemory((HIAMemory)ParentMemory);
                ((HIAMemory) ParentMemory).TurnTelephoneBeepToneParametersOnOrOff(e.NewPosition == 1);
            // When the lookup yields no HIAAdjustmentBase, nothing changes here. Otherwise
            // EnableMT is enabled only at position 1, and position 0 also forces it back to 0
            // without parameter writes.
            HIAAdjustmentBase otherAdjustment = ParentMemory.Adjustments["EnableMT"] as HIAAdjustmentBase;
            if (otherAdjustment != null)
            {
                otherAdjustment.SetEnabledInternal(e.NewPosition == 1);
                if (e.NewPosition == 0)
                {
                    otherAdjustment.SetPositionInternallyWithoutParameterChanges(0);
                }
            }

			//set my HIA position
			CalculateAndSetPerformanceString(e.NewPosition);
		}

		private void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
		{
			// Dependents count as telecoil-enabled if this position is 1, AutocoilEnabled is at 1,
			// or the target environment receives a stream from a non-acoustic source. For example,
			// position 0 with autocoil at 1 still enables them.
			bool computedTelecoilEnabled = (e.NewPosition == 1);

			//check to see if Autocoil has been set to on
			IAdjustment autocoilEnabledAdjustment = ParentMemory.Adjustments["AutocoilEnabled"];
			if (autocoilEnabledAdjustment != null)
			{
				computedTelecoilEnabled = (computedTelecoilEnabled || autocoilEnabledAdjustment.Position == 1);
			}
			computedTelecoilEnabled |= ParentMemory.TargetMemoryEnvironment.IsReceiveStreamFromNonAcousticEnvironment();


			CommonAdjustmentFunctions.SetDependentAdjustmentsForAutocoilTelecoil(ParentMemory, computedTelecoilEnabled);
		}

		private void CalculateAndSetPerformanceString(int position)
		{
			if (!m_performanceListFilled)
			{
				m_performanceStringList = ((HIAInstrument)m_parentInstrument).TaperLookup.FillPerformanceStringList(m_name, m_taper);
				m_performanceListFilled = true;
			}
			// position indexes the cached list directly, so it must be a valid taper position.
			SetPerformanceString(m_performanceStringList[position]);

		}

	}
}
