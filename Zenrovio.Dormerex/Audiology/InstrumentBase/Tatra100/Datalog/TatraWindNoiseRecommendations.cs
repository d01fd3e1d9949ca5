using System;
using System.Globalization;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.DataLog;
using Zenrovio.Dormerex.Engineering.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Datalog
{
	/// <summary>
	/// This class is used to define a Recommendation that can act on the
	/// data sent from the hearing instrument to suggest a cure for too much time 
	/// spent in wind or very loud environments.
	/// </summary>
    public class TatraWindNoiseActivationRecommendation : WindNoiseRecommendation
	{
        /// <summary>
		/// Constructor 
		/// </summary>
		/// <param name="audiologyInstrument">the audiology instrument object</param>
		/// <param name="dataLog">the reference DataLog for which this applies to</param>
		/// <param name="memoryIndex">the memory index for this data log memory</param>
		public TatraWindNoiseActivationRecommendation(IAudiologyInstrument audiologyInstrument,
											   IDataLogV1 dataLog,
											   int memoryIndex)
            : base(audiologyInstrument, dataLog, memoryIndex)
		{
			_displayText = String.Format(CultureInfo.CurrentCulture, AudiologyTranslator.GetString(AudiologyStringKeys.WindNoiseActivationRecommendationMessage), memoryIndex + 1);
			_newPositionForTheApply = 1;

            // The target is raised to position 2 when the taper has more than two entries; without
            // an adjustment it stays at 1.
            if (_adjustment != null)
            {
                if (_adjustment.Taper.Count > 2)
                {   // set to position 2
                    _newPositionForTheApply = 2;
                }
            }
		}

        /// <summary>
        /// see base class
        /// </summary>
        public override void ApplyRecommendation()
        {
            // now see if it can be done using the static methods
            if (AudiologyInstrument != null && 
                AudiologyInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.WindNoiseControlAdjustment))
            {   // now apply the recommendation. 
                // With the wind noise control feature, the best-fit setting is applied directly
                // and the base apply is skipped, so _newPositionForTheApply is not used on this
                // path.
                var windNoiseGainReductionAdjustment = (HIAWindNoiseGainReductionAdjustment)_adjustment;
                {   // apply the recommendation
                    windNoiseGainReductionAdjustment.SetToBestFitSetting();
                }
                return;
            }
            // do it in the base class
            base.ApplyRecommendation();
        }

        /// <summary>
        /// see base class
        /// </summary>
        /// <returns></returns>
        protected override bool EnvPercentageConditionMet()
        {
            // Needs a wind share above 0.01, whatever scale EnvironmentPercentage uses.
            return _dataLogMemory.EnvironmentPercentage[EnvironmentType.WindNoise] > 0.01;
        }
        
        /// <summary>
        /// see base class
        /// </summary>
        /// <returns></returns>
        protected override bool AdjPositionConditionMet()
        {   // if the position is 0, this condition is met
            // Applies only while the wind setting is off at position 0, and not when the average
            // volume control was raised in wind.
            return _adjustment.Position == 0 && !WasAverageVcIncreasedInThisSoundClass(EnvironmentType.WindNoise);
        }
  
        /// <summary>
        /// This routine will compare this recommendation to another to assign
        /// priority order based on the implemented logic.
        /// </summary>
        /// <param name="recommendationObject">the other recommendation to compare</param>
        /// <param name="type">the type of recommendation</param>
        protected override int GetPriority( object recommendationObject, Type type)
        {
            if (type == typeof(TatraWindNoiseActivationRecommendation))
            {
                // Wind bases run from 370 to 385, so every wind suggestion ranks below the speech
                // in noise ones at 405 to 415.
                return 370 + GetMemoryFactor(recommendationObject, type);
            }
            return base.GetPriority(recommendationObject, type);
        }
    } // WindNoiseActivationRecommendation

	
    /// <summary>
	/// This class is used to define a Recommendation that can act on the
	/// data sent from the hearing instrument to suggest a cure for too much time 
	/// spent in wind or very loud environments.
	/// </summary>
    public class TatraWindNoiseToLevel2Recommendation : WindNoiseRecommendation
	{
        /// <summary>
		/// Constructor 
		/// </summary>
		/// <param name="audiologyInstrument">the audiology instrument object</param>
		/// <param name="dataLog">the reference DataLog for which this applies to</param>
		/// <param name="memoryIndex">the memory index for this data log memory</param>
		public TatraWindNoiseToLevel2Recommendation(IAudiologyInstrument audiologyInstrument,
											   IDataLogV1 dataLog,
											   int memoryIndex)
            : base(audiologyInstrument, dataLog, memoryIndex)
        {
            _displayText = String.Format(CultureInfo.CurrentCulture,
                                         AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_InstrumentBase_Tatra100_Datalog_TatraWindNoiseToLevel2Recommendation),
                               memoryIndex + 1);
            _newPositionForTheApply = 2;
        }

        /// <summary>
        /// see base class
        /// </summary>
        /// <returns></returns>
        protected override bool GainReductionConditionMet()
        {
            bool conditionMet = false;
            // Only the first three channels are checked, whatever the channel count. Because the
            // condition is set in the loop's step clause, the last channel checked is tested
            // before the loop exits.
            for (int i = 0;
                (i < 3) && !conditionMet;
                conditionMet = _dataLogMemory.WindNoiseGainReductionPerChannel[i] <= -3 && 
                               _dataLogMemory.WindNoiseGainReductionPerChannel[i] > -6, i++)
            {}
            return conditionMet && ((TatraDataLogMemoryV1) _dataLogMemory).HasValidAGRCount(EnvironmentType.WindNoise);
        } // GainReductionConditionMet

        /// <summary>
        /// see base class
        /// </summary>
        /// <returns></returns>
        protected override bool AdjPositionConditionMet()
        {   // if the position is not 1 continue
            // Applies only at position 1, and not when the average volume control was raised in
            // wind.
            return _adjustment.Position == 1 && !WasAverageVcIncreasedInThisSoundClass(EnvironmentType.WindNoise);
        }
  
        /// <summary>
        /// This routine will compare this recommendation to another to assign
        /// priority order based on the implemented logic.
        /// </summary>
        /// <param name="recommendationObject">the other recommendation to compare</param>
        /// <param name="type">the type of recommendation</param>
        protected override int GetPriority( object recommendationObject, Type type)
        {
            if (type == typeof(TatraWindNoiseToLevel2Recommendation))
            {
                return 375 + GetMemoryFactor(recommendationObject, type);
            }
            return base.GetPriority(recommendationObject, type);
        }
    } // WindNoiseToLevel2Recommendation
    
    /// <summary>
	/// This class is used to define a Recommendation that can act on the
	/// data sent from the hearing instrument to suggest a cure for too much time 
	/// spent in wind or very loud environments.
	/// </summary>
    public class TatraWindNoiseToLevel3Recommendation : WindNoiseRecommendation
	{
        /// <summary>
		/// Constructor 
		/// </summary>
		/// <param name="audiologyInstrument">the audiology instrument object</param>
		/// <param name="dataLog">the reference DataLog for which this applies to</param>
		/// <param name="memoryIndex">the memory index for this data log memory</param>
		public TatraWindNoiseToLevel3Recommendation(IAudiologyInstrument audiologyInstrument,
											   IDataLogV1 dataLog,
											   int memoryIndex)
            : base(audiologyInstrument, dataLog, memoryIndex)
        {
            _displayText = String.Format(CultureInfo.CurrentCulture,
                                         AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_InstrumentBase_Tatra100_Datalog_TatraWindNoiseToLevel3Recommendation),
                               memoryIndex + 1);
            _newPositionForTheApply = 3;
        }

        /// <summary>
        /// see base class
        /// </summary>
        /// <returns></returns>
        protected override bool GainReductionConditionMet()
        {
            bool conditionMet = false;
            for (int i = 0;
                (i < 3) && !conditionMet;
                conditionMet = _dataLogMemory.WindNoiseGainReductionPerChannel[i] <= -8 && 
                               _dataLogMemory.WindNoiseGainReductionPerChannel[i] > -11, i++)
            {}
            return conditionMet && ((TatraDataLogMemoryV1)_dataLogMemory).HasValidAGRCount(EnvironmentType.WindNoise);
        } // GainReductionConditionMet

        /// <summary>
        /// see base class
        /// </summary>
        /// <returns></returns>
        protected override bool AdjPositionConditionMet()
        {   // if the position is not 2 continue
            // Applies only at position 2, so the wind setting moves up one step at a time.
            return _adjustment.Position == 2 && !WasAverageVcIncreasedInThisSoundClass(EnvironmentType.WindNoise);
        }
  
        /// <summary>
        /// This routine will compare this recommendation to another to assign
        /// priority order based on the implemented logic.
        /// </summary>
        /// <param name="recommendationObject">the other recommendation to compare</param>
        /// <param name="type">the type of recommendation</param>
        protected override int GetPriority( object recommendationObject, Type type)
        {
            if (type == typeof(TatraWindNoiseToLevel3Recommendation))
            {
                return 380 + GetMemoryFactor(recommendationObject, type);
            }
            return base.GetPriority(recommendationObject, type);
        }
    } // WindNoiseToLevel3Recommendation
    
    
    /// <summary>
	/// This class is used to define a Recommendation that can act on the
	/// data sent from the hearing instrument to suggest a cure for too much time 
	/// spent in wind or very loud environments.
	/// </summary>
    public class TatraWindNoiseToLevel4Recommendation : WindNoiseRecommendation
	{
        /// <summary>
		/// Constructor 
		/// </summary>
		/// <param name="audiologyInstrument">the audiology instrument object</param>
		/// <param name="dataLog">the reference DataLog for which this applies to</param>
		/// <param name="memoryIndex">the memory index for this data log memory</param>
		public TatraWindNoiseToLevel4Recommendation(IAudiologyInstrument audiologyInstrument,
											   IDataLogV1 dataLog,
											   int memoryIndex)
            : base(audiologyInstrument, dataLog, memoryIndex)
        {
            _displayText = String.Format(CultureInfo.CurrentCulture, AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_InstrumentBase_Tatra100_Datalog_TatraWindNoiseToLevel4Recommendation),
                               memoryIndex + 1);
            _newPositionForTheApply = 4;
        }

        /// <summary>
        /// see base class
        /// </summary>
        /// <returns></returns>
        protected override bool GainReductionConditionMet()
        {
            bool conditionMet = false;
            for (int i = 0;
                (i < 3) && !conditionMet;
                conditionMet = _dataLogMemory.WindNoiseGainReductionPerChannel[i] <= -13, i++)
            {}
            return conditionMet && ((TatraDataLogMemoryV1)_dataLogMemory).HasValidAGRCount(EnvironmentType.WindNoise);
        } // GainReductionConditionMet

        /// <summary>
        /// see base class
        /// </summary>
        /// <returns></returns>
        protected override bool AdjPositionConditionMet()
        {   // if the position is not 3 continue
            // Applies only at position 3, the step before the top level.
            return _adjustment.Position == 3 && !WasAverageVcIncreasedInThisSoundClass(EnvironmentType.WindNoise);
        }
  
        /// <summary>
        /// This routine will compare this recommendation to another to assign
        /// priority order based on the implemented logic.
        /// </summary>
        /// <param name="recommendationObject">the other recommendation to compare</param>
        /// <param name="type">the type of recommendation</param>
        protected override int GetPriority( object recommendationObject, Type type)
        {
            if (type == typeof(TatraWindNoiseToLevel4Recommendation))
            {
                return 385 + GetMemoryFactor(recommendationObject, type);
            }
            return base.GetPriority(recommendationObject, type);
        }
    } // WindNoiseToLevel4Recommendation
}
