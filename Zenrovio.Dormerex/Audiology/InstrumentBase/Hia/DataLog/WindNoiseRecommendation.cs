using System.Text;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.DataLog
{
	/// <summary>
	/// Generic base class for wind noise recommendations
	/// </summary>
	public abstract class WindNoiseRecommendation : EnvironmentDetectionMemoryRecommendation
	{
		/// <summary>
		/// Generic constructor for wind noise recommendation objects
		/// </summary>
		/// <param name="audiologyInstrument">The audiology instrument to be used for the recommendations.</param>
		/// <param name="dataLog">The data log to be used for recommendations.</param>
		/// <param name="memoryIndex">The memory index to be used for recommendations.</param>
		public WindNoiseRecommendation( IAudiologyInstrument audiologyInstrument, IDataLogV1 dataLog, int memoryIndex )
			: base( audiologyInstrument, dataLog, memoryIndex )
		{
			// Comfort is added only when the instrument definition supports comfort
			// recommendations, so the Comfort filter shows this recommendation only on those
			// instruments.
			_Category = RecommendationCategoryForMemoryIndex( memoryIndex ) | RecommendationCategory.Always | RecommendationCategory.Change;
			if( ( audiologyInstrument != null ) && audiologyInstrument.Definition.SupportsAudiologyFeature( AudiologyFeature.ComfortRecommendations ) )
			{
				_Category |= RecommendationCategory.Comfort;
			}

			// A memory without a wind-noise adjustment falls back to a translated undo text.
			_adjustment = AudiologyInstrument.GetMemory( MemoryIndex ).Adjustments["WindNoiseGainReduction"];
			_undoText = _adjustment == null ? AudiologyTranslator.GetString( AudiologyStringKeys.TAL_D_RECLOGSUMMARY_RECOMMENDATIONS_I_WINDNOISE ) : _adjustment.UndoText;
		}

		/// <summary>
		/// Determines whether [environmental percentage condition met].
		/// </summary>
		/// <returns>True if any wind environment has been logged</returns>
		protected override bool EnvPercentageConditionMet()
		{
			// Any logged wind time above zero meets the condition.
			return _dataLogMemory.EnvironmentPercentage[ EnvironmentType.WindNoise ] > 0;
		}
	}
}
