using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;

namespace Zenrovio.Dormerex.Audiology.Feature.Providers.Tatra.Tinnitus
{
	/// <summary>
	/// Per-memory switch of the tinnitus stimulus, "TinnitusEnabled": position 0 is off, 1 is on.
	/// The instrument's tinnitus users (data log, streaming mic mute, ear-to-ear sync) read it by
	/// name; the tinnitus feature adds it to each memory that lacks it.
	/// </summary>
	public class TinnitusEnabledAdjustment : HIAMemoryAdjustmentBase
	{
		public const string AdjustmentName = "TinnitusEnabled";

		public TinnitusEnabledAdjustment()
		{
			m_name = AdjustmentName;
			m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.Zenrovio_Hia_Audiology_Feature_Providers_Tatra_Tinnitus_EnableTinnitus);
			m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.Zenrovio_Hia_Audiology_Feature_Providers_Tatra_Tinnitus_UndoEnableTinnitus);
		}

		public override AdjustmentType AdjustmentType
		{
			get { return AdjustmentType.Feature; }
		}

		protected override void OnParentSet()
		{
			m_taper = new Taper(new double[] { 0, 1 });
			m_performanceStringList = new[]
			{
				AudiologyTranslator.GetString(AudiologyStringKeys.Zenrovio_Hia_Audiology_Feature_Providers_Tatra_Tinnitus_TinnitusEnabledAdjustmentTaperLookup_Off),
				AudiologyTranslator.GetString(AudiologyStringKeys.Zenrovio_Hia_Audiology_Feature_Providers_Tatra_Tinnitus_TinnitusEnabledAdjustmentTaperLookup_On)
			};
			m_performanceListFilled = true;
			SetPerformanceString(m_performanceStringList[m_position]);
		}

		protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
		{
			SetPerformanceString(m_performanceStringList[e.NewPosition]);
		}

		protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
		{
			SetPerformanceString(m_performanceStringList[e.NewPosition]);
		}
	}
}
