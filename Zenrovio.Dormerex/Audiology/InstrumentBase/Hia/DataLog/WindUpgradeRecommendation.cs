using System;
using System.Globalization;
using System.Text;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.DataLog
{
	/// <summary>
	/// Class that defines recommendation for upgrading wind noise reduction or adding it if it doesn't exist
	/// </summary>
	public class WindUpgradeRecommendation : MemoryRecommendationBase
	{
		/// <summary>
		/// Wind noise reduction adjustment object
		/// </summary>
		private IAdjustment _windNoiseAdj;

		/// <summary>
		/// Dtalog memory object being used for recommendation logic
		/// </summary>
		private IDataLogMemoryV1 _dataLogMemory;

		/// <summary>
		/// Construtor for the WindUpgradeRecommendation class.
		/// </summary>
		/// <param name="audiologyInstrument">The audiology instrument to be used for the recommendations.</param>
		/// <param name="dataLog">The data log to be used for recommendations.</param>
		/// <param name="memoryIndex">Memory index for the recommendations.</param>
		public WindUpgradeRecommendation( IAudiologyInstrument audiologyInstrument, IDataLogV1 dataLog, int memoryIndex )
			: base( audiologyInstrument, dataLog, memoryIndex )
		{

			//set category
			_Category = RecommendationCategoryForMemoryIndex( memoryIndex ) | RecommendationCategory.Always | RecommendationCategory.Counseling;

			//set memory index datalog object
			_dataLogMemory = DataLog.GetDataLogMemory( MemoryType );

			//set gain reduction adjustment
			_windNoiseAdj = AudiologyInstrument.GetMemory( MemoryIndex ).Adjustments["WindNoiseGainReduction"];

			_Counseling = true;
		}

		/// <summary>
		/// Determines if the memory has no wind noise reduction while wind has been logged and the memory is not a telephone, coil or pass-through memory.
		/// </summary>
		public override void ReevaluateRecommendation()
		{
			IMemory memory = AudiologyInstrument.GetMemory(MemoryIndex);

			// This is a counselling recommendation for memories that have no wind-noise adjustment
			// but have logged more than 0.01 of their time in wind. Telephone, coil and
			// pass-through memories are excluded.
			bool condition =
				_windNoiseAdj == null &&
				memory.MemoryEnvironment != MemoryEnvironment.Telephone &&
				memory.MemoryEnvironment != MemoryEnvironment.CoilTMode &&
				!CommonAdjustmentFunctions.IsCoilMemoryEnvironment( memory.MemoryEnvironment ) &&
				memory.MemoryEnvironment != MemoryEnvironment.PassThrough &&
				_dataLogMemory.EnvironmentPercentage[EnvironmentType.WindNoise] > 0.01; //any usage in wind

			ConditionMet = condition;
		}

		/// <summary>
		/// Applies the recommendation.
		/// </summary>
		public override void ApplyRecommendation()
		{
			//This is an upgrade recommendation that does not apply any changes.
		}

		public override string DisplayText
		{
			get
			{
				// The text shows a 1-based memory number, so index 0 is shown as memory 1.
				return String.Format( CultureInfo.CurrentCulture, AudiologyTranslator.GetString( AudiologyStringKeys.TAL_S_RECLOGSUMMARY_RECOMMENDATIONS_I_WNRUPGRADE_ADDEHP_1 ), MemoryIndex + 1 );
			}
		}
	}
}
