using Zenrovio.Dormerex.Audiology.Feature.Adjustment.Common;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;

namespace Zenrovio.Dormerex.Audiology.Feature.Providers.Tatra.TinnitusUserControl.Adjustments
{
	/// <summary>
	/// The dB per step of the tinnitus level user control. Its taper comes from the taper lookup
	/// given; a new step size moves the reserve output onto the taper of that step size and
	/// rewrites the level table of the instrument.
	/// </summary>
	public abstract class TinnitusLevelControlStepSize : HIAInstrumentAdjustmentBase, ISetEnablePropertyExternally
	{
		private readonly ITaperLookup<TinnitusLevelControlStepSize> _taperLookup;

		protected TinnitusLevelControlStepSize(ITaperLookup<TinnitusLevelControlStepSize> taperLookup)
		{
			_taperLookup = taperLookup;
			m_name = InstrumentAdjustment.TinnitusLevelControlStepSize;
			m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_InstrumentBase_Hia_Adjustments_HIATinnitusLevelStepSizeAdjustment_ToolTip);
			m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_InstrumentBase_Hia_Adjustments_HIATinnitusLevelStepSizeAdjustment_Undo);
		}

		public override AdjustmentType AdjustmentType { get { return AdjustmentType.Firmware; } }

		protected ITaperLookup<TinnitusLevelControlStepSize> TaperLookup
		{
			get { return _taperLookup; }
		}

		/// <summary>
		/// Number of entries in the instrument's tinnitus level table.
		/// </summary>
		protected abstract int ParameterCount { get; }

		protected virtual string AdjustmentTaperName
		{
			get { return m_name; }
		}

		/// <summary>
		/// Writes the whole tinnitus level table for this step size and the reserve output and
		/// attenuation limit positions.
		/// </summary>
		public abstract void SetTinnitusLevelControlRangeParameters();

		/// <summary>
		/// The step size in dB that the instrument's level table holds.
		/// </summary>
		protected abstract int CalculateMyValueBasedOnParameters();

		public abstract StepsUpAndDownBasedOnStepSizeAndReserveOutput GetStepUpAndDownForStepSizeAndReserveOutput(int stepSizePosition, int reserveOutputPosition);

		protected override void OnParentSet()
		{
			m_taper = TaperLookup.GetAdjustmentTaper(this);
			m_performanceListFilled = false;
			CalculateAndSetPerformanceString(m_position);
		}

		protected override void OnSyncPositionWithParameters(bool trusted)
		{
			m_position = Taper.FindNearestPositionForValue(CalculateMyValueBasedOnParameters());
			CalculateAndSetPerformanceString(m_position);
		}

		protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
		{
			ChangeStepSize(e);
		}

		protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
		{
			ChangeStepSize(e);
		}

		/// <summary>
		/// The reserve output takes the taper of the new step size first, so the table is
		/// written with its position on that taper.
		/// </summary>
		private void ChangeStepSize(AdjustmentPositionChangeAttemptedEventArgs e)
		{
			CalculateAndSetPerformanceString(e.NewPosition);

			var reserveOutput = ParentInstrument.Adjustments[InstrumentAdjustment.TinnitusLevelControlReserveOutput] as TinnitusLevelControlReserveOutput;
			if (reserveOutput != null)
			{
				reserveOutput.UpdateTaper();
			}

			SetTinnitusLevelControlRangeParameters();
		}

		/// <summary>
		/// The strings are built once per taper; callers clear m_performanceListFilled after
		/// changing the taper.
		/// </summary>
		protected void CalculateAndSetPerformanceString(int position)
		{
			if (!m_performanceListFilled)
			{
				m_performanceStringList = TaperLookup.FillPerformanceStringList(this, Taper);
				m_performanceListFilled = true;
			}

			SetPerformanceString(m_performanceStringList[position]);
		}

		public virtual void Enable(bool enable)
		{
			SetEnabled(enable);
		}
	}
}
