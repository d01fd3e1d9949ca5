using System;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.DataLog
{
	/// <summary>
	/// Abstract class that defines recommendation changing wind noise to max
	/// </summary>
	public abstract class WindNoiseToMaxRecommendation : MemoryRecommendationBase
	{
		/// <summary>
		/// Wind noise reduction adjustment object
		/// </summary>
		protected IAdjustment _windNoiseAdj;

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
		/// Any condition that must be met for "_windNoiseAdj.Position" to DE the recommendation.
		/// </summary>
		/// <returns>True if the adjustment position condition is met</returns>
		protected abstract bool AdjustmentPositionConditionMet();

		/// <summary>
		/// Construtor for the WindNoiseToMax Class
		/// </summary>
		/// <param name="audiologyInstrument">The audiology instrument to be used for the wind noise to max recommendation.</param>
		/// <param name="dataLog">The data log to be used for wind noise to max recommendation</param>
		/// <param name="memoryIndex">Memory index for the wind noise to max recommendation</param>
		public WindNoiseToMaxRecommendation( IAudiologyInstrument audiologyInstrument, IDataLogV1 dataLog, int memoryIndex )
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
			// The early return stops any adjustment access when the memory has no wind-noise
			// adjustment.
			if( _windNoiseAdj == null )
			{
				ConditionMet = false;
				return;
			}
			// The checks run in order and stop at the first false one. The memory must have logged
			// use and valid gain-reduction data, the adjustment and memory must be enabled, the
			// taper must have more than 2 positions, and coil, phone and pass-through memories are
			// excluded.
			ConditionMet = ( DataLog.GetMemoryPercentageValue( MemoryType ) > 0 )
				&& CollectedGainReductionDataIsValid()
				&& _windNoiseAdj != null
				&& _windNoiseAdj.Enabled
				&& AudiologyInstrument.Memories[MemoryIndex].Enabled
				&& AdjustmentPositionConditionMet()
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
			if( _windNoiseAdj != null && _windNoiseAdj.Taper.Count > 0 )
			{
				// The maximum is the last taper index. For example, with 4 taper positions the
				// position is set to 3.
				_windNoiseAdj.Position = _windNoiseAdj.Taper.Count - 1;
			}
		}
	}
}
