using System;
using System.Globalization;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.DataLog;
using Zenrovio.Dormerex.Engineering.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Datalog
{
	/// <summary>
	/// This class is used to define a Recommendation that can act on the
	/// data sent from the hearing instrument to suggest a cure for too
	/// log of time spent in Speech in Noise.
	/// </summary>
    public class TatraSpeechInNoiseToLevel2Recommendation : OtherSoundsRecommendation
	{
		/// <summary>
		/// constructor for the speech in noise level 2 recommendation
		/// </summary>
		/// <param name="audiologyInstrument">the audiology instrument object</param>
		/// <param name="dataLog">the reference DataLog for which this applies to</param>
		/// <param name="memoryIndex">the memory index for this data log memory</param>
		public TatraSpeechInNoiseToLevel2Recommendation(IAudiologyInstrument audiologyInstrument,
											   IDataLogV1 dataLog,
											   int memoryIndex)
			: base(audiologyInstrument, dataLog, memoryIndex)
		{
			// The memory index is zero-based, so one is added to show it in the message.
			_displayText = String.Format(CultureInfo.CurrentCulture, AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_InstrumentBase_Tatra100_Datalog_TatraSpeechInNoiseToLevel2Recommendation), memoryIndex + 1);
			_newPositionForTheApply = 2;
		}
        
        /// <summary>
        /// see base class
        /// </summary>
        /// <returns></returns>
        protected override bool GainReductionConditionMet()
        {
            // Stops at the first channel whose noise gain reduction falls in the band; one
            // matching channel is enough.
            int channelCount = AudiologyInstrument.GetMemory(MemoryIndex).Channels.Count;
            bool conditionMet = false;
            for (int i = 0; (i < channelCount) && !conditionMet; i++)
            {
                // The band covers -3 down to but not including -6, so a -6 falls in no level 2
                // band and would need another rule to match.
                const double maxGainReduction = -3;
                const double minGainReduction = -6;
                //between -3 and -6
                conditionMet = (_dataLogMemory.NoiseManagementGainReductionPerChannel[i] <= maxGainReduction && 
                                _dataLogMemory.NoiseManagementGainReductionPerChannel[i] > minGainReduction);
            }
            // The gain data only counts when the logged reduction count for other sounds is valid.
            return conditionMet && ( (TatraDataLogMemoryV1) _dataLogMemory).HasValidAGRCount(EnvironmentType.NoiseManagement);
        } // GainReductionConditionMet

        /// <summary>
        /// see base class
        /// </summary>
        /// <returns></returns>
        protected override bool AdjPositionConditionMet()
        {   // if the position is 1, this condition is met
            // This only moves the setting from position 1 to 2; the other levels handle positions
            // 2 and 3.
            return _adjustment.Position == 1;
        }

        /// <summary>
        /// This routine will compare this recommendation to another to assign
        /// priority order based on the implemented logic.
        /// </summary>
        /// <param name="recommendationObject">the other recommendation to compare</param>
        /// <param name="type">the type of recommendation</param>
        protected override int GetPriority( object recommendationObject, Type type)
        {
            if (type == typeof(TatraSpeechInNoiseToLevel2Recommendation))
            {
                // Level 2, 3 and 4 use bases of 405, 410 and 415, so a higher target level ranks
                // above a lower one, with the memory factor added on top.
                return 405 + GetMemoryFactor(recommendationObject, type);
            }
            return base.GetPriority(recommendationObject, type);
        }
    }


	/// <summary>
	/// This class is used to define a Recommendation that can act on the
	/// data sent from the hearing instrument to suggest a cure for too
	/// log of time spent in Speech in Noise.
	/// </summary>
    public class TatraSpeechInNoiseToLevel3Recommendation : OtherSoundsRecommendation
	{
		/// <summary>
		/// constructor for the speech in noise level 3 recommendation
		/// </summary>
		/// <param name="audiologyInstrument">the audiology instrument object</param>
		/// <param name="dataLog">the reference DataLog for which this applies to</param>
		/// <param name="memoryIndex">the memory index for this data log memory</param>
		public TatraSpeechInNoiseToLevel3Recommendation(IAudiologyInstrument audiologyInstrument,
											   IDataLogV1 dataLog,
											   int memoryIndex)
			: base(audiologyInstrument, dataLog, memoryIndex)
		{
			_displayText = String.Format(CultureInfo.CurrentCulture, AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_InstrumentBase_Tatra100_Datalog_TatraSpeechInNoiseToLevel3Recommendation), memoryIndex + 1);
			_newPositionForTheApply = 3;
		}
        
        /// <summary>
        /// see base class
        /// </summary>
        /// <returns></returns>
        protected override bool GainReductionConditionMet()
        {
            int channelCount = AudiologyInstrument.GetMemory(MemoryIndex).Channels.Count;
            bool conditionMet = false;
            for (int i = 0; (i < channelCount) && !conditionMet; i++)
            {
                // The band covers -8 down to but not including -11; values between -6 and -8, or
                // between -11 and -13, match no level.
                const double maxGainReduction = -8;
                const double minGainReduction = -11;
                //between -8 and -11
                conditionMet = (_dataLogMemory.NoiseManagementGainReductionPerChannel[i] <= maxGainReduction && 
                                _dataLogMemory.NoiseManagementGainReductionPerChannel[i] > minGainReduction);
            }
            return conditionMet && ((TatraDataLogMemoryV1)_dataLogMemory).HasValidAGRCount(EnvironmentType.NoiseManagement);
        } // GainReductionConditionMet

        /// <summary>
        /// see base class
        /// </summary>
        /// <returns></returns>
        protected override bool AdjPositionConditionMet()
        {   // if the position is 2, this condition is met
            // This only applies when the current position is 2, so each step raises the setting by
            // exactly one level.
            return _adjustment.Position == 2;
        }

        /// <summary>
        /// This routine will compare this recommendation to another to assign
        /// priority order based on the implemented logic.
        /// </summary>
        /// <param name="recommendationObject">the other recommendation to compare</param>
        /// <param name="type">the type of recommendation</param>
        protected override int GetPriority( object recommendationObject, Type type)
        {
            if (type == typeof(TatraSpeechInNoiseToLevel3Recommendation))
            {
                // 410 sits between the level 2 and level 4 priorities.
                return 410 + GetMemoryFactor(recommendationObject, type);
            }
            return base.GetPriority(recommendationObject, type);
        }
    }
		    

	/// <summary>
	/// This class is used to define a Recommendation that can act on the
	/// data sent from the hearing instrument to suggest a cure for too
	/// log of time spent in Speech in Noise.
	/// </summary>
    public class TatraSpeechInNoiseToLevel4Recommendation : OtherSoundsRecommendation
	{
		/// <summary>
		/// constructor for the speech in noise level 4 recommendation
		/// </summary>
		/// <param name="audiologyInstrument">the audiology instrument object</param>
		/// <param name="dataLog">the reference DataLog for which this applies to</param>
		/// <param name="memoryIndex">the memory index for this data log memory</param>
		public TatraSpeechInNoiseToLevel4Recommendation(IAudiologyInstrument audiologyInstrument,
											   IDataLogV1 dataLog,
											   int memoryIndex)
			: base(audiologyInstrument, dataLog, memoryIndex)
		{
			_displayText = String.Format(CultureInfo.CurrentCulture, AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_InstrumentBase_Tatra100_Datalog_TatraSpeechInNoiseToLevel4Recommendation), memoryIndex + 1);
			_newPositionForTheApply = 4;
		}
        
        /// <summary>
        /// see base class
        /// </summary>
        /// <returns></returns>
        protected override bool GainReductionConditionMet()
        {
            int channelCount = AudiologyInstrument.GetMemory(MemoryIndex).Channels.Count;
            bool conditionMet = false;
            for (int i = 0; (i < channelCount) && !conditionMet; i++)
            {
                // No lower limit, so any reduction of -13 or more matches.
                const double maxGainReduction = -13;
                conditionMet = (_dataLogMemory.NoiseManagementGainReductionPerChannel[i] <= maxGainReduction);
            }
            return conditionMet && ((TatraDataLogMemoryV1)_dataLogMemory).HasValidAGRCount(EnvironmentType.NoiseManagement);
        } // GainReductionConditionMet

        /// <summary>
        /// see base class
        /// </summary>
        /// <returns></returns>
        protected override bool AdjPositionConditionMet()
        {   // if the position is 3, this condition is met
            return _adjustment.Position == 3;
        }

        /// <summary>
        /// This routine will compare this recommendation to another to assign
        /// priority order based on the implemented logic.
        /// </summary>
        /// <param name="recommendationObject">the other recommendation to compare</param>
        /// <param name="type">the type of recommendation</param>
        protected override int GetPriority( object recommendationObject, Type type)
        {
            if (type == typeof(TatraSpeechInNoiseToLevel4Recommendation))
            {
                return 415 + GetMemoryFactor(recommendationObject, type);
            }
            return base.GetPriority(recommendationObject, type);
        }
    }
}
