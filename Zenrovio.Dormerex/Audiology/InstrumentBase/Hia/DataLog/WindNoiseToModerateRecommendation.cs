using System;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.DataLog
{
	/// <summary>
	/// Abstract class that defines recommendation changing wind noise to moderate
	/// </summary>
	public abstract class WindNoiseToModerateRecommendation : MemoryRecommendationBase
	{
		/// <summary>
		/// Wind noise reduction adjustment object
		/// </summary>
		private IAdjustment _windNoiseAdj;

		/// <summary>
		/// Datalog Memory object being used for recommendation logic
		/// </summary>
		protected IDataLogMemoryV1 _dataLogMemory;

		/// <summary>
		/// Any condition that must be met for gain reduction before recommending this change.
		/// </summary>
		/// <returns>True if the gain reduction condition is met</returns>
		protected abstract bool GainReductionConditionMet();

		/// <summary>
		/// Collecteds the gain reduction data is valid.
		/// </summary>
		/// <returns>True if the collected gain reduction data is valid</returns>
		protected abstract bool CollectedGainReductionDataIsValid();

		/// <summary>
		/// Construtor for the WindNoiseToModerate Class
		/// </summary>
		/// <param name="audiologyInstrument">The audiology instrument to be used for the recommendations.</param>
		/// <param name="dataLog">The data log to be used for recommendations.</param>
		/// <param name="memoryIndex">Memory index for the recommendations.</param>
		public WindNoiseToModerateRecommendation( IAudiologyInstrument audiologyInstrument, IDataLogV1 dataLog, int memoryIndex )
			: base( audiologyInstrument, dataLog, memoryIndex )
		{
			_Category = RecommendationCategoryForMemoryIndex( memoryIndex ) | RecommendationCategory.Always | RecommendationCategory.Change;

			_dataLogMemory = DataLog.GetDataLogMemory( MemoryType );
			_windNoiseAdj = AudiologyInstrument.Memories[MemoryIndex].Adjustments["WindNoiseGainReduction"];
		}

		/// <summary>
		/// Reevaluates the recommendation.
		/// </summary>
		public override void ReevaluateRecommendation()
		{
			if( _windNoiseAdj == null )
			{
				ConditionMet = false;
				return;
			}

			// The recommendation applies only when the adjustment is at position 1 and the taper
			// has at least 3 positions, so moving it to position 2 is always within range.
			ConditionMet = ( DataLog.GetMemoryPercentageValue( MemoryType ) > 0 )
				&& CollectedGainReductionDataIsValid()
				&& _windNoiseAdj != null
				&& _windNoiseAdj.Enabled
				&& AudiologyInstrument.Memories[MemoryIndex].Enabled
				&& _windNoiseAdj.Position == 1
				&& _windNoiseAdj.Taper.Count > 2
				&& AudiologyInstrument.Memories[MemoryIndex].MemoryEnvironment != MemoryEnvironment.CoilTMode
				&& AudiologyInstrument.Memories[MemoryIndex].MemoryEnvironment != MemoryEnvironment.CellPhone
				&& AudiologyInstrument.Memories[MemoryIndex].MemoryEnvironment != MemoryEnvironment.CoilTModeVC
				&& AudiologyInstrument.Memories[MemoryIndex].MemoryEnvironment != MemoryEnvironment.PassThrough
				&& GainReductionConditionMet();
		}


		/// <summary>
		/// Applies the recommendation.
		/// </summary>
		public override void ApplyRecommendation()
		{
			if( _windNoiseAdj != null )
			{
				_windNoiseAdj.Position = 2;
			}
		}
	}
}
