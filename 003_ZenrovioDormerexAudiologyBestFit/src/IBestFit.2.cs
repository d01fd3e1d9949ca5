using System;
using System.Xml.XPath;

// must be here for the [InterfaceType] attribute
using System.Runtime.InteropServices;
using Zenrovio.Dormerex.Data.Diagnostics;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.Instrument.PhysicalTypes;
using Zenrovio.Dormerex.Audiology.TargetGeneration;
using Zenrovio.Dormerex.Audiology.TargetMatch;
using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.BestFit
{
    ///<summary>
    /// Implements the interface for the best fit service
    /// </summary>
    public interface IBestFit
    {
        /// <summary>
        /// Fire off after gains are computed, before target matching is performed
        /// </summary>
        event ChangingReserveGain ChangingReserveGainEvent;

        /// <summary>
        /// Fire after best fit has made the determination of which target is used in target matching.
        /// </summary>
        event UseOptimizedTargetCurves UseOptimizedTargetCurvesEvent;

        /// <summary>
        /// Executes the best fit rules for the Instrument passed in.  Takes the next 
        /// best fit memory and loads its data with the right data from the instrument,
        /// </summary>
        /// <param name="instrument">Instrument for fitting</param>
        /// <param name="target">Target</param>
        /// <param name="memoryIndex">Target Memory</param>
        /// <param name="bestFitPref">the best fit preferences object to enable the control of best fit rules</param>
        /// <param name="otherSideACAudiogram">Audiogram for the contralateral side, if there is one.  If null, treated like a monaural fit.</param>
        void BestFitMemory(IAudiologyInstrument instrument, Target target, int memoryIndex, BestFitPreferences bestFitPref, AudiogramCurve otherSideACAudiogram = null);

        /// <summary>
        /// Executes the best fit rules for swapping a memory from one instrument to another.  Copies the computed memory
        /// from the source memory of the source instrument to the destination memory of the destination memory, and applies
        /// whatever best fit rules apply after that.
        /// </summary>
        /// <param name="sourceInstrument"></param>
        /// <param name="destinationInstrument"></param>
        /// <param name="sourceMemoryIndex"></param>
        /// <param name="destinationMemoryIndex"></param>
        void Swapfit(
            IAudiologyInstrument sourceInstrument,
            IAudiologyInstrument destinationInstrument,
            int sourceMemoryIndex,
            int destinationMemoryIndex);

        /// <summary>
        /// Executes the best fit rules for the Instrument passed in.  Takes the next
        /// best fit memory and loads its data with the right data from the instrument,
        /// and reflect parameters to instrument.
        /// </summary>
        /// <param name="instrument">Instrument for fitting.</param>
        /// <param name="memoryIndex">Target Memory.</param>
        void LoadBestFitParametersAndReflect(IAudiologyInstrument instrument, int memoryIndex);

        /// <summary>
        /// Executes the best fit rules for the Instrument passed in.  Takes the next
        /// best fit memory and loads its data with the right data from the instrument,
        /// </summary>
        /// <param name="instrument">Instrument for fitting.</param>
        /// <param name="memoryIndex">Target Memory.</param>
        /// <param name="suppressInstrumentAdjustmentReflection">Suppress the Reflection of instrument Adjustments.</param>
        void LoadBestFitParametersAndReflect(IAudiologyInstrument instrument, int memoryIndex, bool suppressInstrumentAdjustmentReflection);

        /// <summary>
        /// Prepares the memory for the environment set rules
        /// </summary>
        /// <param name="instrument">Instrument</param>
        /// <param name="memoryIndex">Memory</param>
        /// <param name="suppressInstrumentAdjustmentReflection">supress it</param>
        void PrepareMemoryForEnvironmentSet(IAudiologyInstrument instrument, int memoryIndex, bool suppressInstrumentAdjustmentReflection);

        /// <summary>
        /// Executes the best fit rules for determining how the response curve is calculated for the instrument passed in.
        /// </summary>
        /// <param name="instrument">Instrument for fitting</param>
        /// <param name="target">Target</param>
        /// <param name="pediatricGroup">The pediatrics group setting for the Patient AHA memory 9let gain offset).</param>
        void ExecuteBeepToneLevelBestFitRules(IAudiologyInstrument instrument, Target target, PediatricGroup pediatricGroup);

        /// <summary>
        /// Executes the best fit rules for determining how the response curve is calculated for the instrument passed in.
        /// </summary>
        /// <param name="instrument">Instrument for fitting</param>
        /// <param name="memoryindex">Memory index</param>
        /// <param name="target">Target</param>
        /// <param name="pediatricGroup">The pediatrics group setting for the Patient AHA memory 9let gain offset).</param>
        void ExecuteBeepToneLevelBestFitRules(IAudiologyInstrument instrument, int? memoryindex, Target target, PediatricGroup pediatricGroup);

        /// <summary>
        /// Executes the rules for setting instrument adjustments
        /// </summary>
        /// <param name="instrument">Instrument</param>
        /// <param name="pediatricGroup">The pediatrics group setting for the Patient AHA memory 9let gain offset).</param>
        /// <param name="bestFitFitting">The Best Fit Fitting object.</param>
        void ExecuteInstrumentAdjustmentBestFitRules(IAudiologyInstrument instrument, PediatricGroup pediatricGroup, BestFitFitting bestFitFitting);

        /// <summary>
        /// Executes the rules for setting instrument adjustments for wireless hearing aids.
        /// </summary>
        /// <param name="instrument">Instrument</param>
        /// <param name="bestFitFitting">The Best Fit Fitting object.</param>
        void ExecuteWirelessInstrumentAdjustmentBestFitRules(IAudiologyInstrument instrument, BestFitFitting bestFitFitting);

        /// <summary>
        /// Gets an array of curves given a Target and an instrument
        /// </summary>
        /// <param name="target">Target</param>
        /// <param name="useOptimizedTargetCurves">the optimized property in the best fit model.</param>
        Curve[] CustomizeTargetCurves(Target target, bool useOptimizedTargetCurves);

        /// <summary>
        /// Returns the response curve created at 70dB input level
        /// with 0 dB gain after best fit switches modes and the instrument is
        /// power cycled.
        /// </summary>
        /// <param name="audiologyInstrument"></param>
        /// <param name="Memory"></param>
        /// <returns></returns>
        Curve GetZeroGain70dBInputResponse(IAudiologyInstrument audiologyInstrument, int Memory);
        /// <summary>
        /// Invokes the out of manufacturing mode for all the adjustments, then applies the toggles and slider adjustments of the new adjustment.
        /// Aftewards, the memory is computed and sent to the instrument.
        /// </summary>
        /// <param name="ai"></param>
        /// <param name="memory"></param>
        void AdjustTKSToAfterBestFit(IAudiologyInstrument ai, int memory);

        /// <summary>
        /// The rules for setting all of the adjustment to OutOfManufacturingMode
        /// </summary>
        /// <param name="audiologyInstrument"></param>
        void TakeAidOutOfManufacturingMode(IAudiologyInstrument audiologyInstrument);

        /// <summary>
        /// Whether the instrument is of a type that needs non-acoustic best fit applied
        /// </summary>
        /// <param name="instrument"></param>
        /// <returns></returns>
        bool IsNonAcousticBestFitRequired(IAudiologyInstrument instrument);

        /// <summary>
        /// The rules for setting the star normal target
        /// </summary>
        /// <param name="instrument"></param>
        /// <returns></returns>
        Target GetStarNormalTarget(IAudiologyInstrument instrument);

        /// <summary>
        /// The rules for setting a formula specific target
        /// </summary>
        /// <param name="instrument"></param>
        /// <returns></returns>
        Target GetFormulaSpecificTarget(IAudiologyInstrument instrument, FittingFormula fittingFormula);

        /// <summary>
        /// Applies Feature based memory initialization rules to a memory.
        /// </summary>
        /// <param name="instrument"></param>
        /// <param name="memoryIndex"></param>
        void ExecuteFeatureBasedMemoryInitialization(IAudiologyInstrument instrument, int memoryIndex);

        /// <summary>
        /// Applies Invalid Audiogram memory initialization rules to a memory.
        /// </summary>
        /// <param name="instrument"></param>
        /// <param name="memoryIndex"></param>
        void ExecuteInvalidAudiogramInitialization(IAudiologyInstrument instrument, int memoryIndex);
    }
}
