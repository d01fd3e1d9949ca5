using System;

#if !NET35
#endif

using Zenrovio.Dormerex.Audiology;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.TargetGeneration;

//
//History:
// May 07, 2014:                Influenced Gestures are taking on the default value
//                              from Style setting not from BestFit rules.
// September 16, 2014:          Stimulus Tone Volume & Frequency are not being
//                              stored in the wireless instrument's memory.
// January 13, 2015:            Introduced the variable bSuppressInstrumentAdjustment to
//                              Loadbestfitparmeters. If this flag is true, the BF should not suppress the summit constrained load of 
//                              the instrument adjustments. On all other code paths this flag would be false.
//

namespace Zenrovio.Dormerex.Audiology.BestFit
{
    //our Class Interface
    public partial interface IBestFit
    {
        /// <summary>
        /// This event is fired whenever BestFit calculations are made and
        /// new gain values are recommended for an audiologyInstrument, based on 
        /// best fit rules.  This returns the recommended gain values before applying
        /// them to the hearing instrument.  This event is useful for applications that
        /// need to see the actual recommended gains before applying the gain to the
        /// hearing instrument memory.  
        /// </summary>
        event BestFitDiagnosticEvent DiagnosticEvent;

        #region Interface - that support BestFit calclulations.

        event ChangingReserveGain ChangingReserveGainEvent;
        event UseOptimizedTargetCurves UseOptimizedTargetCurvesEvent;

        /// <summary>
        /// Target uses the pREARtarget object to extract a target for a legacy audiogram.  BestFit performs this funciton
        /// after an custom target is generated in the following manner. 
        /// 1. Load a Base Target
        /// 2. Modify the Base Target with user preferences
        /// 
        /// This method is the second half of part 2 above, the execute BestFit rules.  This method 
        /// is called from 
        /// 
        /// 1. CalcTargetAndExecBestFitRules(IAudiologyInstrument, PediatricGroup, bool)
        /// 2. CalcTargetAndExecBestFitRules(IAudiologyInstrument ai, TargetTypeList targetList, PediatricGroup pediatricGroup, bool bEncode)
        /// 3. ExecuteBestFitRules(IAudiologyInstrument instrument,Target target, bool bEncode)
        /// 4. ExecuteBestFitRulesForMemory((IAudiologyInstrument, int, PediatricGroup)
        /// 
        /// Each of the above will lead to a render, or a re-render of the target curves.  Occasionally, a pediatric
        /// who's ears are not fully developed needs a frequency manufactured for their audiogram.  It is important, especially
        /// after any type of interaction in which the audiological information changes, for the software to reconsider 
        /// whether the audiogram requires non-real frequencies.  In this method you typically call optimized target curves
        /// and pass in a flag decided upon by your own business logic.
        /// </summary>
        /// <param name="target">the target object to modify</param>
        /// <param name="useOptimizedTargetCurves">flag used to determine whether or not to call for optimized target curves</param>
        /// <returns>The collection of modified base target curves optimized for this instruments new audiological information</returns>
        Curve[] CustomizeTargetCurves(Target target, bool useOptimizedTargetCurves);

        /// <summary>
        /// Determines whether the IAudiologyInstrument needs Non-Acoustic BestFit
        /// </summary>
        /// <param name="instrument"></param>
        /// <returns>boolean value</returns>
        bool IsNonAcousticBestFitRequired(IAudiologyInstrument instrument);

        /// <summary>
        /// Calculates a StarNormal target
        /// </summary>
        /// <param name="instrument"></param>
        /// <returns>StarNormal target</returns>
        Target GetStarNormalTarget(IAudiologyInstrument instrument);

        /// <summary>
        /// This method is used to determine the after BestFit target, input response
        /// to use the correct REAG, and ORE calculation.
        /// It is valid until start of use for Non-Acoustic BestFit.
        /// </summary>
        /// <param name="audiologyInstrument">
        /// Instrument 
        /// </param>
        /// <param name="Memory">
        /// Memory 
        /// </param>
        /// <returns>Gain</returns>
        Curve GetZeroGain70dBInputResponse(IAudiologyInstrument audiologyInstrument,int Memory);
#endregion


        /// <summary>
        /// Best fits for each MemoryPosition that the instrument supports.
        /// </summary>
        /// <param name="instrument">Instrument to apply the BestFit to</param>
        /// <param name="target">Target to use</param>
        /// <param name="bestFitPreferences">BestFitPreferences to use for BestFit.</param>
        /// <param name="otherSideAcAudiogram">Audiogram of the other side of the BiCros, can be null if this is not BiCros</param>
        void BestFitMemory(IAudiologyInstrument instrument, Target target, int memoryIndex, BestFitPreferences bestFitPref, AudiogramCurve otherSideACAudiogram = null);

        /// <summary>
        /// Executes Instrument Adjustment Best Fit Rules
        /// </summary>
        /// <param name="instrument">Instrument</param>
        /// <param name="pediatricGroup">Pediatric Group</param>
        /// <param name="bestFitFitting">BestFit Fitting</param>
        void ExecuteInstrumentAdjustmentBestFitRules(IAudiologyInstrument instrument, PediatricGroup pediatricGroup, BestFitFitting bestFitFitting);

        /// <summary>
        /// Load BestFit Parameters and Reflect in IAudiologyInstrument
        /// </summary>
        /// <param name="instrument">IAudiologyInstrument</param>
        /// <param name="memoryIndex">Memory Index</param>
        void LoadBestFitParametersAndReflect(IAudiologyInstrument instrument, int memoryIndex);

        /// <summary>
        /// Load BestFit Parameters and Reflect in IAudiologyInstrument
        /// </summary>
        /// <param name="instrument">IAudiologyInstrument</param>
        /// <param name="memoryIndex">Memory Index</param>
        /// <param name="suppressInstrumentAdjustmentReflection">Suppress Instrument Adjustment Reflection</param>
        void LoadBestFitParametersAndReflect(IAudiologyInstrument instrument, int memoryIndex, bool suppressInstrumentAdjustmentReflection);


        /// <summary>
        /// Executes Beep Tone Level Best Fit Rules
        /// </summary>
        /// <param name="instrument">Instrument</param>
        /// <param name="target">Target To Use</param>
        /// <param name="pediatricGroup">Pediatric Group</param>
        void ExecuteBeepToneLevelBestFitRules(IAudiologyInstrument instrument, Target target, PediatricGroup pediatricGroup);

        /// <summary>
        /// Executes Beep Tone Level Best Fit Rules
        /// </summary>
        /// <param name="instrument">Instrument</param>
        /// <param name="memoryIndex">Memory Index</param>
        /// <param name="target">Target To Use</param>
        /// <param name="pediatricGroup">Pediatric Group</param>
        void ExecuteBeepToneLevelBestFitRules(IAudiologyInstrument instrument, int? memoryIndex, Target target, PediatricGroup pediatricGroup);

        /// <summary>
        /// Executes Wireless Instrument Adjustment Best Fit Rules
        /// </summary>
        /// <param name="instrument">Instrument</param>
        /// <param name="bestFitFitting">BestFit Fitting</param>
        void ExecuteWirelessInstrumentAdjustmentBestFitRules(IAudiologyInstrument instrument, BestFitFitting bestFitFitting);

        /// <summary>
        /// Ensures that any BestFitAdjustment data comes in line with the adjustment limits after BestFit modified (or may have modified)
        /// a setting of the IAudiologyInstrument.
        /// </summary>
        /// <param name="ai">Audiology Instrument</param>
        /// <param name="memory">Memory Index</param>
        void AdjustTKSToAfterBestFit(IAudiologyInstrument ai, int memory);

        /// <summary>
        /// This method handles the entirety of the swap fitting process except for recalculating the final output curves.
        /// Swapfitting is defined as taking one instrument that is larger than your market, and swapping the 
        /// configuration and calinrvaltables with a smaller instrument.  This is often the result of 
        /// high output instruments (like Hainsworths, for example) being put onto the market in lower
        /// output configurations, like IIC or CIC.  The low-output versions of the instrument use the 
        /// configuration of the high output versions.
        /// </summary>
        /// <param name="sourceInstrument">The source instrument, our main config container</param>
        /// <param name="destinationInstrument">the destination, the thing we "paste" the instrument into</param>
        /// <param name="sourceMemoryIndex">The source index into the sourceInstrument</param>
        /// <param name="destinationMemoryIndex">the destination index into the destinationInstrument</param>
        void Swapfit(IAudiologyInstrument sourceInstrument, IAudiologyInstrument destinationInstrument, int sourceMemoryIndex, int destinationMemoryIndex);


        /// <summary>
        /// Syncs Self LEarning with the Memory mask, used by the SSLOCTL2 command
        /// </summary>
        /// <param name="instrument">IAudiologyInstrument</param>
        /// <param name="memoryIndex">Memory Index</param>
        void SyncSelfLearningWithMemory(IAudiologyInstrument instrument, int memoryIndex);

        /// <summary>
        /// Takes the aid out of manufacturing mode.
        /// </summary>
        /// <param name="audiologyInstrument">
        /// Instrument to configure.
        /// </param>
        void TakeAidOutOfManufacturingMode(IAudiologyInstrument audiologyInstrument);

        /// <summary>
        /// Execute the feature based memory initialization
        /// </summary>
        /// <param name="instrument"></param>
        /// <param name="memoryIndex"></param>
        void ExecuteFeatureBasedMemoryInitialization(IAudiologyInstrument instrument, int memoryIndex);

        /// <summary>
        /// Prepare Memory for Environment Set setting
        /// </summary>
        /// <param name="instrument">Audiology Instrument</param>
        /// <param name="memoryIndex">Memory Index</param>
        /// <param name="suppressInstrumentAdjustmentReflection">Suppress Instrument Adjustment Reflection</param>
        void PrepareMemoryForEnvironmentSet(IAudiologyInstrument instrument, int memoryIndex, bool suppressInstrumentAdjustmentReflection);

        /// <summary>
        /// Initialize a recreated memory when the audiogram has been invalidated
        /// </summary>
        /// <param name="instrument">Audiology instrument</param>
        /// <param name="memoryIndex">Index of the memory to be initialized</param>
        void ExecuteInvalidAudiogramInitialization(IAudiologyInstrument instrument, int memoryIndex);
    }
}
