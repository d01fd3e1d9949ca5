/*
 * Models a discrete, instrument-level adjustment that is held at position zero. Every position
 * change, whether it comes from the UI or from syncing with the device, writes zero to the toolbox
 * transmit-enabled parameter, disables the adjustment and refreshes its performance string. A sync
 * also asks each memory's directionality adjustment to recheck its taper enabled states. The taper
 * is looked up by name once the parent instrument is set. Performance strings are built from that
 * taper once and then picked by position.
 */
#region Using Directives

using System.Text;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Instrument;

#endregion

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
	public class HIAAADAvailable : HIAInstrumentAdjustmentBase, ISetEnablePropertyExternally
	{
		#region Constructors

		public HIAAADAvailable()
		{
			m_name = "AADAvailable";
			m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.AADAvailableToolTip);
			m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.AADAvailableToolTip);
		}

		#endregion 

		#region Overridable Methods

		public override AdjustmentType AdjustmentType
		{
			get { return AdjustmentType.Discrete; }
		}

		protected override void OnParentSet()
		{
			// The taper must be assigned before CalculateAndSetPerformanceString runs, because
			// that method fills its string list from this.Taper.
			this.m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);
			CalculateAndSetPerformanceString(m_position);
		}

		protected override void OnSyncPositionWithParameters(bool trusted)
		{
			double value = this.Value;

			int newPosition = 0;
			int currentPosition = Position;
			HIAInstrument instrument = (HIAInstrument)this.ParentInstrument;
            var parmDef = instrument.GetParamDefinition(MemoryTypeID.Toolbox, ParamIdentifier.InstrumentTransmitEnabled, 0);
			
            if (parmDef != null)
            {
                instrument.GetParamValue(MemoryTypeID.Toolbox, ParamIdentifier.InstrumentTransmitEnabled);
            }
            
            //always no matter what
            newPosition = 0;

			// Goes through the internal path, so only this adjustment's own parameter, enabled
			// state and performance string are updated.
			OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(currentPosition, newPosition, newPosition));

			// We've read in the hardware... even if the effect is to turn OFF
			// directionality at the Instrument level, we still need to 
			// manipulate the feature's smoothing feature.

			foreach (IMemory memory in this.ParentInstrument.GetAllMemories())
			{
				// If the indexer yields null for a memory without a directionality adjustment, the
				// cast keeps null and the check below skips that memory.
				HIADirectionalityAdjustment directionalityAdjustment = (HIADirectionalityAdjustment)memory.Adjustments["Directionality"];

				if (directionalityAdjustment != null)
				{
					directionalityAdjustment.RefreshTaperEnabledStates();
				}
			}

		}

		protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
		{
			ChangeThingsThatAffectMyself(e);
		}

		protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
		{
			// The self step runs first and overwrites e.NewPosition, which the following step then
			// reads.
			ChangeThingsThatAffectMyself(e);
			ChangeThingsThatAffectOtherAdjustments(e);
		}

		public void Enable(bool enable)
		{
			// Lets other code set the enabled state through ISetEnablePropertyExternally. Any
			// later position change disables the adjustment again.
			this.SetEnabled(enable);
		}

		#endregion 

		#region Private Methods

		private void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
		{
			// Forces the accepted position to 0, whatever position was requested. Later readers of
			// e see 0, and the performance string comes from index 0.
			e.NewPosition = 0;
			((HIAInstrument)this.ParentInstrument).SetParamValue(MemoryTypeID.Toolbox, ParamIdentifier.InstrumentTransmitEnabled, 0);
			Enable(false);
			CalculateAndSetPerformanceString(e.NewPosition);
			
		}

		private void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
		{
			//order appears to be irrelevant. the firmware always sets the directionality mode to speech focus, and the feedback cancellation to all strategy 1 (2.0)
			if (e.NewPosition == 1)
			{

				foreach (IMemory memory in ParentInstrument.GetAllMemories())
				{
					HIADirectionalityAdjustment directionalityAdjustment =
						(HIADirectionalityAdjustment)memory.Adjustments["Directionality"];
					if (directionalityAdjustment != null)
					{
						directionalityAdjustment.RefreshTaperEnabledStates();
					}
				}
				foreach (IMemory memory in ParentInstrument.GetAllMemories())
				{
					HIAFeedbackCancellationAdjustment feedbackCancellationAdjustment = (HIAFeedbackCancellationAdjustment)memory.Adjustments["FeedbackCancellation"];
					if (feedbackCancellationAdjustment != null)
					{
						feedbackCancellationAdjustment.RefreshTaperEnabledStates();
					}
				}

			}

		}

		protected void CalculateAndSetPerformanceString(int position)
		{
			//We should not recalculate all of the performance strings after the taper is calculated once
			if (!this.m_performanceListFilled)
			{
				this.m_performanceStringList = ((HIAInstrument)m_parentInstrument).TaperLookup.FillPerformanceStringList(Name, this.Taper);
				this.m_performanceListFilled = true;
			}
			// position must be a valid index into the list. For example, position 0 selects the
			// first string built from the taper.
			this.SetPerformanceString(this.m_performanceStringList[position]);
		}

		#endregion 
	}
}
