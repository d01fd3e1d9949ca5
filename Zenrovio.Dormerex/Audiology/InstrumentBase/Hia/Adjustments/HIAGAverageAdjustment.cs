#region Using Directives

using System;
using System.Globalization;
using Zenrovio.Dormerex.Audiology.Instrument;

#endregion

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
	/// <summary>
	/// Represents the GAverage adjustment of one channel: the gain for average input, between
	/// GSoft and GLoud. Builders of dual compression ratio instruments create it; positions follow
	/// the GSoft/GLoud taper (0 is the most gain). This base keeps GAverage between GSoft and GLoud
	/// and writes no parameters of its own; derived classes write the parameters it controls.
	/// </summary>
	public class HIAGAverageAdjustment : HIAChannelAdjustmentBase, ICompressionRatioSupportingAdjustment
	{
		#region Constructors

		public HIAGAverageAdjustment()
		{
			m_name = "GAverage";
			m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_InstrumentBase_Hia_Adjustments_HIAGAverageAdjustment_UndoText);
			this.m_validForOneWayMemoryLinking = true;
		}

		#endregion

		#region Overridden Methods

		public override AdjustmentType AdjustmentType
		{
			get { return AdjustmentType.Continuous; }
		}

		protected override void OnParentSet()
		{
			InitializeTaper();
			m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_InstrumentBase_Hia_Adjustments_HIAGAverageAdjustment_ChannelToolTip) + " " +
				(ParentChannel.ChannelIndex + 1).ToString(CultureInfo.CurrentCulture) + " " +
				AudiologyTranslator.GetString(AudiologyStringKeys.AdjustmentToolTipClickAndDrag);
		}

		private void InitializeTaper()
		{
			HIAInstrument instrument = (HIAInstrument)m_parentInstrument;
			this.m_taper = instrument.TaperLookup.GetAdjustmentTaper(this.m_name + instrument.GainSliderRange);
		}

		public override void MatrixChangeRefresh()
		{
			base.MatrixChangeRefresh();
			InitializeTaper();
			if (this.m_position >= this.Taper.Count)
			{
				this.m_position = this.Taper.Count - 1;
			}
		}

		protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
		{
			ChangeThingsThatAffectMyself(e);
		}

		protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
		{
			ChangeThingsThatAffectMyself(e);
			this.m_position = e.NewPosition;
			ChangeThingsThatAffectOtherAdjustments(e);
		}

		/// <summary>
		/// The GAverage position is set by the GLoud adjustment's combined GSoft/GLoud sync, which
		/// reads the parameters of all three; there is nothing to read here.
		/// </summary>
		protected override void OnSyncPositionWithParameters(bool trusted)
		{
		}

		/// <summary>
		/// The digital gain at the current position.
		/// </summary>
		protected override double GetPerformanceValue()
		{
			return ((HIAChannel)ParentChannel).MaxChannelGain + Taper[Position];
		}

		#endregion

		#region Position changes

		/// <summary>
		/// Keeps the new position between GSoft (no more gain than GSoft) and GLoud (no less gain
		/// than GLoud).
		/// </summary>
		protected virtual void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
		{
			IChannelAdjustment gSoft = ParentChannel.Adjustments["GSoft"];
			IChannelAdjustment gLoud = ParentChannel.Adjustments["GLoud"];
			int newPosition = e.NewPosition;
			if (gLoud != null)
			{
				newPosition = Math.Min(newPosition, gLoud.Position);
			}
			if (gSoft != null)
			{
				newPosition = Math.Max(newPosition, gSoft.Position);
			}
			e.NewPosition = newPosition;
		}

		/// <summary>
		/// Override to move other adjustments with GAverage.
		/// </summary>
		protected virtual void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
		{
		}

		/// <summary>
		/// True when one more step toward less gain stays within GLoud.
		/// </summary>
		public virtual bool CanCompressFurther()
		{
			IChannelAdjustment gLoud = ParentChannel.Adjustments["GLoud"];
			return Position < Taper.Count - 1 && (gLoud == null || Position < gLoud.Position);
		}

		#endregion
	}
}
