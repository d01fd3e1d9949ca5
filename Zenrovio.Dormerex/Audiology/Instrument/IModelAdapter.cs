using System;
using System.Collections.Generic;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Model adapter interface
    /// </summary>
    public interface IModelAdapter:  IDisposable
    {
        /// <summary>
        /// Gets the transformation for the gain model
        /// </summary>
        TransformationBase Transformation { get; }
        #region Events

        /// <summary>
        /// Raised before and after a model change.
        /// </summary>
        event ModelChangedEventHandler ModelChanging;

        event ModelChangedEventHandler ModelChanged;

        #endregion


        #region IAudiologyModel Members

        /// <summary>
        /// Acoustic levels that the open-ear adjustments below start from.
        /// </summary>
        double GetAcousticNoiseGeneratorLevel();
        
        double GetAcousticSelfDiagStimuliLevel();

        /// <summary>
        /// Adjust the noise generator level for an open ear situation
        /// </summary>
        void AdjustNoiseGeneratorLevelForOpenEar(double acousticStartingLevel, double adjustment);

        /// <summary>
        /// Adjust the self diagnostic stimulus level for an open ear situation
        /// </summary>
        void AdjustSelfDiagnosticsLevelForOpenEar(double acousticStartingLevel, double adjustment);

        /// <summary>
        /// Gets or sets the model's acoustic plumbing configuration.
        /// </summary>
        AcousticPlumbingItems GetAvailableAcousticPlumbingItems(bool refresh = false);
        
		/// <summary>
		/// Acoustic options available for the current model.
		/// </summary>
		IList<IAcousticOption> GetAvailableAcousticOptions();

        /// <summary>
        /// Options for another instrument id and receiver, rather than the current one.
        /// </summary>
        IList<IAcousticOption> GetAvailableAcousticOptionsForEngineeringInstrumentIDWithReceiver(int engineeringInstrumentID, RICReceiverTypeEnum receiver);

        /// <summary>
        /// Vents available for a related instrument id.
        /// </summary>
        List<ModelingVent> GetAvailableVentsForARelatedInstrument(int iEngineegingInstrumentId);

        /// <summary>
        /// bHandleChanges and bLoadParameters control whether change handling runs and whether
        /// parameters are loaded.
        /// </summary>
        void SetAcousticPlumbingItem(int acousticPlumbingItemId, bool bHandleChanges, bool bLoadParameters);

        /// <summary>
        /// Adjust the Low Frequency Rolloff value for Occluded/Open fitting soft sound condition
        /// </summary>
        void AdjustLFROForOpenClosedFitting(bool bIsOccluded);

        /// <summary>
        /// Set the fit type parameter for Occluded/Open fitting options
        /// </summary>
        void SetFitTypeParameter(bool bIsOccluded);

        /// <summary>
        /// Writes the maximum gain for the memory into the caller's curve.
        /// </summary>
        void GetMaxAcousticGain(int memoryIndex, Curve curve);

        /// <summary>
        /// Gets the MSG stimulus frequencies.
        /// </summary>
        int[] MSGFrequencies { get; }
        /// <summary>
        /// Fill the caller's array; the second reads from the memory region.
        /// </summary>
        void GetMSGCurves(Curve[] MSGCurves);
        void GetMSGCurvesFromMemoryRegion(Curve[] MSGCurves);

        /// <summary>
        /// Tracking data for feedback cancellation, as a string.
        /// </summary>
        string GetFBCDataTrackingData();

        /// <summary>
        /// FBCData (version 2.0)
        /// Used to read the serialized Feedback Cancellation data from AR
        /// </summary>
        /// <returns>XML string of FBCData</returns>
        string GetSerializedDigitalGain();

        /// <summary>
        /// True when feedback cancellation has already been run.
        /// </summary>
        bool HasFBCBeenRun();

        /// <summary>
        /// Processes the file describing the desired REM response quality.
        /// </summary>
        void ProcessDesiredREMResponseQualityFile();

        /// <summary>
        /// Check IsRECDMeasuredCurveDataAvailable before reading the measured curve.
        /// </summary>
        Curve GetRECDMeasuredCurve();

        bool IsRECDMeasuredCurveDataAvailable();

        /// <summary>
        /// Push the measured RECD curve into the model
        /// </summary>
        void PushRECDMeasuredCurveIntoEngineering(Curve RECDCurve);

        /// <summary>
        /// Clear measured RECD data
        /// </summary>
        void ClearRECDAvailableFlag();

        /// <summary>
        /// The curveTracker dictionary is shared with the matching Push and Get calls.
        /// </summary>
        IDictionary<InputLevel, Curve> GetAdvancedRealEarResponsesFromAREDataManager(bool useModelInputLevels, Dictionary<string, Curve> curveTracker);

        Curve GetAdvancedRealEarModelErrorFromAREDataManager(Dictionary<string, Curve> curveTracker);

        /// <summary>
        /// Clears the AR data before a fresh set is pushed.
        /// </summary>
        void ClearAdvancedRealEarDataFromAREDataManager();

        /// <summary>
        /// Push the advanced real ear response curves into the model's AREDataManager
        /// </summary>
        void PushAdvancedRealEarResponsesIntoAREDataManager(IEnumerable<KeyValuePair<InputLevel, Curve>> ARECurves, Dictionary<string, Curve> curveTracker);

        /// <summary>
        /// Push the advanced real ear model error into the model's AREDataManager
        /// </summary>
        void PushAdvancedRealEarModelErrorIntoAREDataManager(Curve modelError, Dictionary<string, Curve> curveTracker);

        /// <summary>
        /// Sends the AR data manager's contents to firmware; push the curves first.
        /// </summary>
        void PushAREDataManagerIntoFirmware();

        /// <summary>
        /// Resets the AR data manager to its starting state.
        /// </summary>
        void ReInitializeAREDataManager();

        /// <summary>
        /// Curve for the OCL max output display of a memory.
        /// </summary>
        Curve GetMaxOutputOCLDisplayCurve(int memoryIndex);

        /// <summary>
        /// At the adapter level, set the birth date -- cascades this down to the
        /// acoustic plumbing items.
        /// </summary>
        void SetBirthdate(DateTime birthDate);

        /// <summary>
        /// Raises ModelChanged for a given memory without a real change.
        /// </summary>
        void ManuallyFireModelChangedEvent(int memoryIndexAffected);

        /// <summary>
        /// Results are keyed by an int, alongside the memory indexes used elsewhere.
        /// </summary>
        Dictionary<int, CurveCalculation> PerformModelCalculation(ModelCalculation modelCalculation, AudiologyMetadata metadata);

        /// <summary>
        /// The second overload is specific to one memory; the first takes no memory index.
        /// </summary>
        double[] ApplyCorrectionsForRealTimeData(AudiologyMetadata metadata, double[] inputLevels, double[] outputLevels);
        double[] ApplyCorrectionsForRealTimeData(AudiologyMetadata metadata, int memoryIndex, double[] inputLevels, double[] outputLevels);


        /// <summary>
        /// Id for the current matrix, or for the matrix given.
        /// </summary>
        int GetEngineeringInstrumentId();
        int GetEngineeringInstrumentId(Matrix matrix);
        #endregion
    }
}
