/*
 * Defines the per-memory TinnitusModulationRate adjustment that TatraTinnitusFeatureDiscoverer
 * adds to memories lacking it and that TatraTinnitusFluctuationController offers as options. Its
 * four positions map one-to-one to translated performance strings. The strings are set when the
 * adjustment gets its parent and refreshed on every position change, internal or external.
 */
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;

namespace Zenrovio.Dormerex.Audiology.Feature.Providers.Tatra.Tinnitus
{
	/// <summary>
	/// Per-memory fluctuation (modulation rate) of the tinnitus stimulus, "TinnitusModulationRate":
	/// positions 0 to 3 are off, slow, medium and fast.
	/// </summary>
	public class TinnitusModulationRateAdjustment : HIAMemoryAdjustmentBase
	{
		/// <summary>
		/// Memories are searched by this name, so both the discoverer's null check and the
		/// feature's lookup depend on it.
		/// </summary>
		public const string AdjustmentName = "TinnitusModulationRate";

		public TinnitusModulationRateAdjustment()
		{
			m_name = AdjustmentName;
			m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.Zenrovio_Hia_Audiology_Feature_Providers_Tatra_Tinnitus_TinnitusModulationRate);
			m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.Zenrovio_Hia_Audiology_Feature_Providers_Tatra_Tinnitus_UndoTinnitusModulationRate);
		}

		public override AdjustmentType AdjustmentType
		{
			get { return AdjustmentType.Feature; }
		}

		protected override void OnParentSet()
		{
			// Taper values equal their positions, 0 to 3. The string list below must keep the same
			// order and length, since both are indexed by position.
			m_taper = new Taper(new double[] { 0, 1, 2, 3 });
			m_performanceStringList = new[]
			{
				AudiologyTranslator.GetString(AudiologyStringKeys.Zenrovio_Hia_Audiology_Feature_Providers_Tatra_Tinnitus_TinnitusModulationRateAdjustmentTaperLookup_Off),
				AudiologyTranslator.GetString(AudiologyStringKeys.Zenrovio_Hia_Audiology_Feature_Providers_Tatra_Tinnitus_TinnitusModulationRateAdjustmentTaperLookup_Slow),
				AudiologyTranslator.GetString(AudiologyStringKeys.Zenrovio_Hia_Audiology_Feature_Providers_Tatra_Tinnitus_TinnitusModulationRateAdjustmentTaperLookup_Medium),
				AudiologyTranslator.GetString(AudiologyStringKeys.Zenrovio_Hia_Audiology_Feature_Providers_Tatra_Tinnitus_TinnitusModulationRateAdjustmentTaperLookup_Fast)
			};
			m_performanceListFilled = true;
			// The current position indexes the list directly, so the list needs an entry for every
			// taper position.
			SetPerformanceString(m_performanceStringList[m_position]);
		}

		protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
		{
			// Uses the attempted new position, so the shown text matches the position being set.
			SetPerformanceString(m_performanceStringList[e.NewPosition]);
		}

		protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
		{
			SetPerformanceString(m_performanceStringList[e.NewPosition]);
		}
	}
}
