using System;
using System.Globalization;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;

namespace Zenrovio.Dormerex.Audiology.Feature.Providers.Tatra.TinnitusUserControl.Adjustments
{
	/// <summary>
	/// How many steps of the tinnitus level step size the user control may raise the level above
	/// the use output. Its taper is the instrument's reserve taper for the current step size
	/// (position n is n steps, i.e. n times the step size in dB).
	/// </summary>
	public abstract class TinnitusLevelControlReserveOutput : HIAInstrumentAdjustmentBase
	{
		protected readonly TinnitusLevelControlStepSize _stepSizeAdjustment;

		protected TinnitusLevelControlReserveOutput(TinnitusLevelControlStepSize stepSizeAdjustment)
		{
			_stepSizeAdjustment = stepSizeAdjustment;
			m_name = InstrumentAdjustment.TinnitusLevelControlReserveOutput;
			m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_InstrumentBase_Hia_Adjustments_HIATinnitusLevelReserveOutputAdjustment_ToolTip);
			m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_InstrumentBase_Hia_Adjustments_HIATinnitusLevelReserveOutputAdjustment_Undo);
		}

		public override AdjustmentType AdjustmentType { get { return AdjustmentType.Firmware; } }

		/// <summary>
		/// Number of entries in the instrument's tinnitus level table.
		/// </summary>
		protected abstract int ParameterCount { get; }

		/// <summary>
		/// Writes the part of the level table above the use output for this position.
		/// </summary>
		protected abstract void SetParametersBasedOnPosition(int position);

		/// <summary>
		/// The instrument's reserve taper for the step size now chosen, e.g.
		/// "HIAReserveGainAdjustment_Step2dB" (0, 2, 4, 6) or "..._Step4dB" (0, 4, 8, 12).
		/// </summary>
		protected string AdjustmentTaperNameForStepSizeLevel
		{
			get
			{
				int stepSize = (int)_stepSizeAdjustment.Taper[_stepSizeAdjustment.Position];
				return string.Format(CultureInfo.InvariantCulture, "HIAReserveGainAdjustment_Step{0}dB", stepSize);
			}
		}

		protected override void OnParentSet()
		{
			m_taper = HIAParentInstrument.TaperLookup.GetAdjustmentTaper(AdjustmentTaperNameForStepSizeLevel);
			m_performanceListFilled = false;
			CalculateAndSetPerformanceString(m_position);
		}

		/// <summary>
		/// Takes the taper of the step size now chosen; a position beyond it is moved to its end.
		/// </summary>
		public virtual void UpdateTaper()
		{
			m_taper = HIAParentInstrument.TaperLookup.GetAdjustmentTaper(AdjustmentTaperNameForStepSizeLevel);
			if (m_position > MaxPosition)
				m_position = MaxPosition;

			m_performanceListFilled = false;
			CalculateAndSetPerformanceString(m_position);
			OnTaperChanged(EventArgs.Empty);
		}

		protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
		{
			CalculateAndSetPerformanceString(e.NewPosition);
			SetParametersBasedOnPosition(e.NewPosition);
		}

		protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
		{
			CalculateAndSetPerformanceString(e.NewPosition);
			SetParametersBasedOnPosition(e.NewPosition);
		}

		/// <summary>
		/// The strings are built once per taper; callers clear m_performanceListFilled after
		/// changing the taper.
		/// </summary>
		protected void CalculateAndSetPerformanceString(int position)
		{
			if (!m_performanceListFilled)
			{
				m_performanceStringList = HIAParentInstrument.TaperLookup.FillPerformanceStringList(AdjustmentTaperNameForStepSizeLevel, Taper);
				m_performanceListFilled = true;
			}

			SetPerformanceString(m_performanceStringList[position]);
		}
	}
}
