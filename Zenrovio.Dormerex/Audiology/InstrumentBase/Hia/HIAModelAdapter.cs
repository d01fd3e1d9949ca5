using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;

using Zenrovio.Dormerex.Audiology.Data;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Engineering;
using Zenrovio.Dormerex.Engineering.Data;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Data;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Instrument;

using Legacy = Zenrovio.Dormerex.Engineering.Firmware;


namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia
{
    /// <summary>
    /// Base class for all Engineering Model Adapter classes
    /// </summary>
    /// <remarks>
    /// This class has been placed in its own deliverable so that it can be used in many
    /// different instrument targets to make the instrument easy to use outside the 
    /// application.
    /// </remarks>
    public abstract class HIAModelAdapter : IModelAdapter, IDisposable
    {
        #region Protected Fields

        /// <summary>
        /// Reference to the HIAInstrument that contains all high-level operations that Adapter
        /// classes may wish to use.
        /// </summary>
        protected readonly HIAInstrument m_hiaInstrument;

        /// <summary>
        /// The <see cref="Zenrovio.Hia.Engineering.Instrument.IModel"/> that will be used for all Firmware calculations
        /// </summary>
        /// <remarks>
        /// This will be passed to the HIAModelAdapter when loading, so do not change it after the fact.
        /// </remarks>
        protected Zenrovio.Dormerex.Engineering.Instrument.IModel m_engineeringModels;

        /// <summary>
        /// This is set to true when the m_engineeringModels.ModelChanged event fires. It gets reset when an 
        /// audiology model is sent.
        /// </summary>
        protected bool m_modelChangedHasFiredSinceSequenceStarted;

        /// <summary>
        /// This is the current upper bounds of the m_modelChangedHasFiredForThisMemoryIndexes array of booleans, tracking chnages for each adjustment.
        /// </summary>
        protected int m_currentUpperBoundsOfBooleanArray;

        /// <summary>
        /// This is an array of booleans, one for each MemoryIndex, indicating which memory have had an adjustment change
        /// </summary>
        protected bool[] m_modelChangedHasFiredForThisMemoryIndexes;

        /// <summary> THIS MUST BE SET TO >0 ANY TIME A CHANGE TO THE MODEL OR MODELDATA IS DONE TO ALLOW THE ADJUSTMENTS TO OPTOMIZE. ONCE THE CHANGES ARE FINISHED USE <seealso cref="ModelChangeSequenceFinished()"/> TO SEND ALL MODEL CHANGED EVENTS FOR THIS MEMORY INDEX. </summary>
        protected int m_countOfRequestsToQueueingModelChangedEvents;

        /// <summary>
        /// Array of frequency indices used to optimize calculation math
        /// </summary>
        /// <remarks>
        /// This should be standardized and set by the code base
        /// </remarks>
        protected int[] m_msgFrequencies;

        /// <summary>
        /// A cached copy of the Acoustic Plumbing Items available for this device.
        /// </summary>
        private AcousticPlumbingItems m_AvailableAcousticPlumbingItems;

        /// <summary>
        /// Level adjustment amount as specified in the standard for peds.
        /// </summary>
        /// <seealso cref="HIAInstrument.IsTestREMToneLevelSetToPediatric"/>
        private const int PediatricREMToneLevelCorrection = 20;

        #endregion Protected Fields

        #region Abstract Methods

        /// <summary>
        /// Gets the maximum acoustic gain for the given memory.
        /// </summary>
        /// <param name="memoryIndex">The memory index.</param>
        /// <param name="curve">The curve in which the result is placed.</param>
        public abstract void GetMaxAcousticGain(int memoryIndex, Curve curve);

        /// <summary>
        /// Gets the acoustic options available for this instrument.
        /// </summary>
        /// <returns>The available acoustic options.</returns>
        public abstract IList<IAcousticOption> GetAvailableAcousticOptions();

        /// <summary>
        /// Gets the acoustic options available for an engineering instrument with the given receiver.
        /// </summary>
        /// <param name="engineeringInstrumentID">The engineering instrument ID.</param>
        /// <param name="receiver">The receiver type.</param>
        /// <returns>The available acoustic options.</returns>
        public abstract IList<IAcousticOption> GetAvailableAcousticOptionsForEngineeringInstrumentIDWithReceiver(int engineeringInstrumentID, RICReceiverTypeEnum receiver);

        /// <summary>
        /// Gets the vents available for a related instrument.
        /// </summary>
        /// <param name="iEngineegingInstrumentId">The engineering instrument ID.</param>
        /// <returns>The available vents.</returns>
        public abstract List<ModelingVent> GetAvailableVentsForARelatedInstrument(int iEngineegingInstrumentId);

        /// <summary>
        /// Gets the measured RECD curve.
        /// </summary>
        /// <returns>The measured RECD curve.</returns>
        public abstract Curve GetRECDMeasuredCurve();

        /// <summary>
        /// Pushes a measured RECD curve into engineering.
        /// </summary>
        /// <param name="RECDCurve">The measured RECD curve.</param>
        public abstract void PushRECDMeasuredCurveIntoEngineering(Curve RECDCurve);

        /// <summary>
        /// Clears the RECD available flag.
        /// </summary>
        public abstract void ClearRECDAvailableFlag();

        /// <summary>
        /// Gets the advanced real ear responses from the ARE data manager.
        /// </summary>
        /// <param name="useModelInputLevels">True to use the model input levels.</param>
        /// <param name="curveTracker">Tracks the curves that have been handled.</param>
        /// <returns>The responses by input level.</returns>
        public abstract IDictionary<InputLevel, Curve> GetAdvancedRealEarResponsesFromAREDataManager(bool useModelInputLevels, Dictionary<string, Curve> curveTracker);

        /// <summary>
        /// Gets the advanced real ear model error from the ARE data manager.
        /// </summary>
        /// <param name="curveTracker">Tracks the curves that have been handled.</param>
        /// <returns>The model error curve.</returns>
        public abstract Curve GetAdvancedRealEarModelErrorFromAREDataManager(Dictionary<string, Curve> curveTracker);

        /// <summary>
        /// Clears the advanced real ear data from the ARE data manager.
        /// </summary>
        public abstract void ClearAdvancedRealEarDataFromAREDataManager();

        /// <summary>
        /// Pushes advanced real ear responses into the ARE data manager.
        /// </summary>
        /// <param name="ARECurves">The responses by input level.</param>
        /// <param name="curveTracker">Tracks the curves that have been handled.</param>
        public abstract void PushAdvancedRealEarResponsesIntoAREDataManager(IEnumerable<KeyValuePair<InputLevel, Curve>> ARECurves, Dictionary<string, Curve> curveTracker);

        /// <summary>
        /// Pushes the advanced real ear model error into the ARE data manager.
        /// </summary>
        /// <param name="modelError">The model error curve.</param>
        /// <param name="curveTracker">Tracks the curves that have been handled.</param>
        public abstract void PushAdvancedRealEarModelErrorIntoAREDataManager(Curve modelError, Dictionary<string, Curve> curveTracker);

        /// <summary>
        /// Pushes the ARE data manager contents into firmware.
        /// </summary>
        public abstract void PushAREDataManagerIntoFirmware();

        /// <summary>
        /// Re-initializes the ARE data manager.
        /// </summary>
        public abstract void ReInitializeAREDataManager();

        /// <summary>
        /// Performs a model calculation.
        /// </summary>
        /// <param name="modelCalculation">Describes the model calculation.</param>
        /// <param name="metadata">The Audiology metadata for the calculation.</param>
        /// <returns>The calculated curves by input level.</returns>
        public abstract Dictionary<int, CurveCalculation> PerformModelCalculation(ModelCalculation modelCalculation, AudiologyMetadata metadata);

        /// <summary>
        /// Applies corrections to real time data.
        /// </summary>
        /// <param name="metadata">The Audiology metadata.</param>
        /// <param name="inputLevels">The input levels.</param>
        /// <param name="outputLevels">The output levels.</param>
        /// <returns>The corrected values.</returns>
        public abstract double[] ApplyCorrectionsForRealTimeData(AudiologyMetadata metadata, double[] inputLevels, double[] outputLevels);

        /// <summary>
        /// Applies corrections to real time data for the given memory.
        /// </summary>
        /// <param name="metadata">The Audiology metadata.</param>
        /// <param name="memoryIndex">The memory index.</param>
        /// <param name="inputLevels">The input levels.</param>
        /// <param name="outputLevels">The output levels.</param>
        /// <returns>The corrected values.</returns>
        public abstract double[] ApplyCorrectionsForRealTimeData(AudiologyMetadata metadata, int memoryIndex, double[] inputLevels, double[] outputLevels);

        /// <summary>
        /// Adds the REUG to a result when displaying the real ear view.
        /// </summary>
        /// <param name="result">The result to modify.</param>
        /// <param name="reug">The REUG curve.</param>
        /// <param name="transformationBase">The transformation settings.</param>
        public abstract void AddReugForRealEarView(CurveCalculation result, Curve reug, TransformationBase transformationBase);

        #endregion Abstract Methods

        #region Protected Constructors

        /// <summary>
        /// Protected minimal HIAModelAdapter constructor.
        /// </summary>
        /// <param name="hiaInstument">The HIAInstrument for which this HIAModelAdapter will be used.</param>
        /// <param name="transformation">The TransformationBase for which this HIAModelAdapter will be derived from.</param>
        protected HIAModelAdapter(HIAInstrument hiaInstument, TransformationBase transformation)
        {
            m_hiaInstrument = hiaInstument;
            Transformation = transformation;

            // The array holds upper bound + 1 entries, indexes 0 to 5. The change handler grows it
            // when a larger memory index arrives.
            m_currentUpperBoundsOfBooleanArray = 5; // just initialize the array to hold 5 items
            m_modelChangedHasFiredForThisMemoryIndexes = new bool[m_currentUpperBoundsOfBooleanArray + 1];
        }

        #endregion Protected Constructors

        #region Internal Methods

        /// <summary>
        /// Called whenever we create a new engineering instrument, this function ensures 
        /// the <see cref="HIAModelAdapter"/> uses the new <see cref="Zenrovio.Hia.Engineering.Instrument.IModel"/> instead
        /// of the original.
        /// </summary>
        /// <param name="engInst">The new engineering instrument.</param>
        internal void UseNewEngineeringInstrument(EngineeringInstrument engInst)
        {
            // The old model is unhooked before the new one is assigned. Otherwise notices from a
            // replaced model would still reach this adapter and count as changes.
            if (engInst is null)
            {
                throw new ArgumentNullException(nameof(engInst), "Engineering instrument can not be null");
            }

            if (m_engineeringModels != null)
            {
                m_engineeringModels.ModelChanged -= m_engineeringModels_ModelChanged;
            }

            m_engineeringModels = engInst.Model;

            m_engineeringModels.ModelChanged += m_engineeringModels_ModelChanged;
        }

        #endregion Internal Methods

        #region Private Methods

        /// <summary>
        /// Sets the REM tone levels depending on the value of the blnIsThin flag.
        /// - If the AcousticPlumbing item is thin tube, then use -10 dBspl and 512Hz
        /// - Otherwise, use -20dBspl and 256Hz
        /// Then check the HIAInstrument.IsTestREMToneLevelSetToPediatric flag to see if
        /// the base of -20 dBspl should be lowered per the ANSI standard by 20 dBspl.
        /// </summary>
        /// <param name="itemIsThinTube">Thin tube or not.</param>
        private void SetREMParamsBasedOnAcousticPlumbingItemChangeK312(bool itemIsThinTube)
        {
            EngineeringInstrument engineeringInstrument = m_hiaInstrument.EngineeringInstrument;
            if (engineeringInstrument is null)
            {
                throw new AudiologyException("HIAModelAdapter requires that the HIAInstrument.EngineeringInstrument be set before passing the HIAInstrument into the HIAModelAdapter constructor.");
            }

            // This cast assumes the config is a manufacturable acoustic model; any other config
            // type throws InvalidCastException. Only instruments 931 and 932 get tone settings;
            // all others are left unchanged.
            int eiid = ((EngineeringInstrumentConfigManufacturableAcousticModel)engineeringInstrument.EngineeringInstrumentConfig).EngineeringInstrumentId;
            if (eiid == 931 || eiid == 932)
            {
                double dbSPL = -20;
                double Hz = 256;
                if (itemIsThinTube)
                {
                    dbSPL = -10;
                    Hz = 512;
                }

                // Example: a non-thin tube with the pediatric flag set gives -20 - 20 = -40 at 256
                // Hz.
                if (((IFittingMdaV1)m_hiaInstrument.FittingMDA).IsTestREMToneLevelSetToPediatric)
                {
                    dbSPL -= PediatricREMToneLevelCorrection;
                }

                // Code to set the REM parameters should be handled by the adaptee because setting the parameters without also updating the CalculationUnit 
                // (whic happens during BulkTransfer) can lead to cases when we lose sync.
                if (m_hiaInstrument.GetParamDefinition(MemoryTypeID.mt_Instrument, Legacy.ParamIdentifier.RECD_TONE_LEVEL, 0) != null)
                {
                    m_hiaInstrument.SetParamValue(MemoryTypeID.mt_Instrument, Legacy.ParamIdentifier.RECD_TONE_LEVEL, 0, dbSPL, false);
                }

                if (m_hiaInstrument.GetParamDefinition(MemoryTypeID.mt_Instrument, Legacy.ParamIdentifier.RECD_TONE_FREQ, 0) != null)
                {
                    m_hiaInstrument.SetParamValue(MemoryTypeID.mt_Instrument, Legacy.ParamIdentifier.RECD_TONE_FREQ, 0, Hz, false);
                }
            }
        }

        /// <summary>
        /// Sets the REM parameters based on acoustic plumbing item change (k312 thin-tube dependent).
        /// - If the <see cref="Zenrovio.Hia.Engineering.AcousticPlumbingItem"/> item is thin tube, then use -10 dBspd and 512 Hz
        /// - Otherwise, use -20 dBspl and 256Hz.
        /// Then check the HIAInstrument.IsTestREMToneLevelSetToPediatric flag to see if
        /// the base of -20 dBspl should be lowered per the ANSI standard by 20 dBspl.
        /// </summary>
        /// <param name="item">The item selected.</param>
        private void SetREMParamsBasedOnAcousticPlumbingItemChangeK312(Zenrovio.Dormerex.Engineering.AcousticPlumbingItem item)
        {
            EngineeringInstrument engInst = m_hiaInstrument.EngineeringInstrument;
            if (engInst is null)
            {
                throw new AudiologyException("HIAModelAdapter requires that the HIAInstrument.EngineeringInstrument be set before passing the HIAInstrument into the HIAModelAdapter constructor.");
            }

            int eiid = ((EngineeringInstrumentConfigManufacturableAcousticModel)engInst.EngineeringInstrumentConfig).EngineeringInstrumentId;
            if (eiid == 931 || eiid == 932)
            {
                double dbSPL = -20;
                double Hz = 256;
                // Example: a thin tube with the pediatric flag set gives -10 - 20 = -30 at 512 Hz.
                if (item.IsThinTube)
                {
                    dbSPL = -10;
                    Hz = 512;
                }

                if (((IFittingMdaV1)m_hiaInstrument.FittingMDA).IsTestREMToneLevelSetToPediatric)
                {
                    dbSPL -= PediatricREMToneLevelCorrection;
                }

                // Code to set the REM parameters should be handled by the adaptee because setting the parameters without also updating the CalculationUnit 
                // (which happens during BulkTransfer) can lead to cases when we lose sync.
                if (m_hiaInstrument.GetParamDefinition(MemoryTypeID.mt_Instrument, Legacy.ParamIdentifier.RECD_TONE_LEVEL, 0) != null)
                {
                    m_hiaInstrument.SetParamValue(MemoryTypeID.mt_Instrument, Legacy.ParamIdentifier.RECD_TONE_LEVEL, 0, dbSPL, false);
                }

                if (m_hiaInstrument.GetParamDefinition(MemoryTypeID.mt_Instrument, Legacy.ParamIdentifier.RECD_TONE_FREQ, 0) != null)
                {
                    m_hiaInstrument.SetParamValue(MemoryTypeID.mt_Instrument, Legacy.ParamIdentifier.RECD_TONE_FREQ, 0, Hz, false);
                }
            }
        }

        #endregion Private Methods

        #region Public Methods

        /// <summary>
        /// Adjust params that govern effect of open/closed on LFRO.
        /// </summary>
        /// <param name="bIsOccluded">True if closed fit.</param>
        public virtual void AdjustLFROForOpenClosedFitting(bool bIsOccluded)
        {
            if (m_hiaInstrument.Memories.Count > 0)
            {
                if (m_hiaInstrument.Memories[0].Adjustments["DirectionalLowFrequencyRollOff"] != null)
                {
                    foreach (IMemory memory in m_hiaInstrument.GetAllMemories())
                    {
                        ((HIADirectionalLowFrequencyRollOffAdjustment)memory.Adjustments["DirectionalLowFrequencyRollOff"]).SetEnabledInternal(bIsOccluded);
                    }
                }
            }
        }

        /// <summary>
        /// Builds an Audiology Curve from <see cref="Zenrovio.Hia.Engineering.ModelElements"/>
        /// </summary>
        /// <param name="Data">Modeling elements.</param>
        /// <param name="msgFrequencies">An array of the modeling frequencies being used.</param>
        /// <returns>a <see cref="Curve"/> calculated from the modeling elements</returns>
        protected static Curve BuildMSGCurveFromModelElements(ModelElements Data, int[] msgFrequencies)
        {
            Curve curve;

            // When either array is null, the result is an empty curve.
            if (Data.Frequencies != null && Data.MultipleInputs != null)
            {
                if (msgFrequencies == null)
                {
                    curve = new Curve(Data.Frequencies);
                    curve.TransferValuesIn(Data.Frequencies, Data.MultipleInputs);
                }
                else
                {
                    // Frequencies not in msgFrequencies are skipped. iInd still advances so that
                    // values stay aligned with their source frequency. For example, frequencies
                    // {250, 500, 1000} with msg {250, 1000} take values 0 and 2.
                    curve = new Curve(msgFrequencies.Length);
                    int iInd = 0;
                    foreach (int freq in Data.Frequencies)
                    {
                        if (msgFrequencies.Contains(freq))
                        {
                            double value = Data.MultipleInputs[iInd];
                            curve.Add(freq, value);
                        }

                        iInd++;
                    }
                }
            }
            else
            {
                curve = new Curve();
            }

            return curve;
        }

        /// <summary>
        /// Builds an Audiology Curve from a duple of dependent and independent data
        /// </summary>
        /// <param name="dataValues">"Vertical" data dimension of curve.</param>
        /// <param name="frequencies">"Horizontal" data dimension of curve.</param>
        /// <returns>a <see cref="Curve"/> built from the raw data</returns>
        protected static Curve BuildCurveFromRawData(double[] dataValues, int[] frequencies)
        {
            Curve curve;

            // Empty or mismatched-length input gives an empty curve rather than an exception.
            if (dataValues.Length != 0 && frequencies.Length != 0 && dataValues.Length == frequencies.Length)
            {
                curve = new Curve(frequencies.Length);
                curve.TransferValuesIn(frequencies, dataValues);
            }
            else
            {
                curve = new Curve();
            }

            return curve;
        }

        /// <summary>
        /// Parses the desired REM response quality document.
        /// We need to preserve this settings that has been contained within this file
        /// because REM's are not normally controlled through a parameter and this will 
        /// allow the user to control the display of a good measurement when we KNOW that
        /// quality plays no part in the models used for fitting.
        /// </summary>
        /// <param name="engInst">Engineering instrument.</param>
        /// <param name="side">Instrument side.</param>
        /// <param name="xmlDoc">Xml doc of file.</param>
        private static void ForceDesiredREMResponseQuality(EngineeringInstrument engInst, Side side, XmlNode xmlDoc)
        {
            try
            {
                string xpath = string.Format(
                    CultureInfo.InvariantCulture,
                    "DesiredREMResponseQuality/{0}",
                    side);

                // A missing node for this side makes SelectSingleNode return null. The resulting
                // exception falls to the catch, which resets the quality and availability to
                // defaults.
                XmlAttributeCollection attrColl = xmlDoc.SelectSingleNode(xpath).Attributes;

                XmlNode node;
                int? responseQuality = null;
                node = attrColl.GetNamedItem("response");
                string qualityString = node != null ? node.Value : string.Empty;

                // The string names are used for lookups
                foreach (Legacy.REMResponseQuality quality in Enum.GetValues(typeof(Legacy.REMResponseQuality)))
                {
                    // The match is exact and case-sensitive on the enum name. An unknown or
                    // missing response leaves the quality as null.
                    if (quality.ToString() == qualityString)
                    {
                        responseQuality = (int)quality;
                    }
                }

                bool? availableByDefault = null;
                node = attrColl.GetNamedItem("preventcurves");
                bool bDefault;
                if (node != null &&
                    bool.TryParse(node.Value, out bDefault))
                {
                    // The attribute value is inverted: preventcurves=true means the curves are not
                    // available by default. A missing or unparsable value stays null.
                    availableByDefault = !bDefault;
                }

                engInst.FirmwareData.REMDataManager.ForceResponseQualityAndAvailability(responseQuality, availableByDefault);
            }
            catch (Exception)
            {
                // Patient_Recordings has a spot to write this file but is not required to use it
                // this just means that the file is not there, thus let this behave like always
                engInst.FirmwareData.REMDataManager.ForceResponseQualityAndAvailability(null, null);
            }
        }

        private void m_engineeringModels_ModelChanged(object sender, Zenrovio.Dormerex.Engineering.Instrument.ModelChangedEventArgs e)
        {
            // determine if we just need to do recordkeeping for this memory
            if (m_countOfRequestsToQueueingModelChangedEvents > 0)
            {
                m_modelChangedHasFiredSinceSequenceStarted = true;

                // if firmware is calling us and the memoryIndex passed is bigger than the what we have cached, resize our bool array
                if (e.MemoryIndexAffected > m_currentUpperBoundsOfBooleanArray)
                {
                    m_currentUpperBoundsOfBooleanArray = e.MemoryIndexAffected;
                    bool[] tempArray = new bool[m_currentUpperBoundsOfBooleanArray + 1];

                    for (int i = 0; i <= m_modelChangedHasFiredForThisMemoryIndexes.GetUpperBound(0); i++)
                    {
                        tempArray[i] = m_modelChangedHasFiredForThisMemoryIndexes[i];
                    }

                    m_modelChangedHasFiredForThisMemoryIndexes = tempArray;
                }

                m_modelChangedHasFiredForThisMemoryIndexes[e.MemoryIndexAffected] = true;

                // ModelChanging still goes out right away for each notice. Only ModelChanged is
                // deferred until the sequence finishes.
                ModelChanging?.Invoke(this, new Zenrovio.Dormerex.Audiology.Instrument.ModelChangedEventArgs(e.MemoryIndexAffected));

                return;  // and return because we don't want it to fire the Adjustment.ModelChanged event because we are still in a Starting/Ending event Sequence
            }

            ModelChanging?.Invoke(this, new Zenrovio.Dormerex.Audiology.Instrument.ModelChangedEventArgs(e.MemoryIndexAffected));
            ModelChanged?.Invoke(this, new Zenrovio.Dormerex.Audiology.Instrument.ModelChangedEventArgs(e.MemoryIndexAffected));
        }

        /// <summary>
        /// This MUST BE CALLED ANY TIME A CHANGE TO THE MODELING ENGINE IS DONE TO ALLOW THE ADJUSTMENTS TO OPTIMIZE. ONCE THE CHANGES ARE FINISHED USE <seealso cref="ModelChangeSequenceFinished()"/> TO SEND ALL MODEL CHANGED EVENTS FOR THIS MEMORY INDEX.
        /// </summary>
        public virtual void ModelChangeSequenceStarting()
        {
            m_countOfRequestsToQueueingModelChangedEvents++;
        }

        /// <summary>
        /// MUST BE CALLED AFTER A CHANGE TO THE MODELING ENGINE IS
        /// DONE USING THE ModelChangeSequenceStarting FUNCTION TO 
        /// ALLOW THE ADJUSTMENTS TO OPTIMIZE. 
        /// </summary>
        /// <remarks>
        /// THIS MUST BE CALLED AFTER A CHANGE TO THE MODELING ENGINE IS DONE USING THE ModelChangeSequenceStarting FUNCTION TO ALLOW THE ADJUSTMENTS TO OPTIMIZE. WHEN THE CALLS TO ModelChangeSequenceStarting HAVE AS MANY ModelChangeSequenceFinished() CALLS AS THERE WHERE ModelChangeSequenceStarting() CALLS WILL THIS EVENT TRIGGER THE ACTUAL ModelChanged EVENT.
        /// </remarks>
        public virtual void ModelChangeSequenceFinished()
        {
            ModelChangeSequenceFinished(false, false);
        }

        /// <summary>
        /// This is called inside of in our own Adjustment's Model ModelChanged event handler. 
        /// This basically decrements the countOfRequestsToQueueingModelChangedEvents by 1 which will, when it gets to 0 again 
        /// broadcast the m_modelChangedHasFiredForThisMemoryIndex value to all the adjustments. It will then be reset to false. 
        /// This allows the Adjustments to optimize because a change in say, the HI Test, fires a change to almost all the adjustments, 
        /// but then it checks the memory indexes in between, by calling AddCurvesForCalculation which can cause a massive performance 
        /// hits. This now basically "batches" the ModelChanged events and allows the Adjustments to optimize.
        /// </summary>
        /// <param name="forceModelChangedEvent">Forces the Adjustment model change functions to be called for all memories that have changed</param>
        /// <param name="preventModelChangedEvent">Prevents the Adjustment model change functions from being called for all memories that have changed</param>
        /// <remarks>
        /// THIS MUST BE CALLED AFTER A CHANGE TO THE MODELING ENGINE IS DONE USING THE ModelChangeSequenceStarting FUNCTION TO ALLOW THE ADJUSTMENTS TO OPTIMIZE. WHEN THE CALLS TO ModelChangeSequenceStarting HAVE AS MANY ModelChangeSequenceFinished() CALLS AS THERE WHERE ModelChangeSequenceStarting() CALLS WILL THIS EVENT TRIGGER THE ACTUAL ModelChanged EVENT.
        /// </remarks>
        /// <exception cref="ArgumentException">Thrown if both ForceModelChangedEvent and PreventModelChangedEvent are both true</exception>
        public virtual void ModelChangeSequenceFinished(bool forceModelChangedEvent, bool preventModelChangedEvent)
        {
            if (forceModelChangedEvent && preventModelChangedEvent)
            {
                throw new ArgumentException("Cannot do force and prevent a ModelChanged event at the same time");
            }

            // Each ModelChangeSequenceStarting adds one to the nesting count and each Finished
            // removes one, so only the outermost Finished (count back to 0) flushes the queued
            // per-memory notices. A Finished with no matching Starting drives the count to -1,
            // which is only reported by the exception at the end, after this pass has already run.
            m_countOfRequestsToQueueingModelChangedEvents--;

            // The flush needs the count at 0 and either a queued change or a forced event. With
            // nothing queued and no force, the per-memory flags are left as they are.
            if (m_countOfRequestsToQueueingModelChangedEvents == 0 && (m_modelChangedHasFiredSinceSequenceStarted || forceModelChangedEvent))
            {
                // we are done with the sequence fire the event to trigger all the adjustments to run the model

                // if enabled send in the original memory index to the Adjustment so they can decide what to do with it (ignore/pass on the info)
                IEnumerable<IMemory> memories = m_hiaInstrument.Has(AudiologyFeature.ColdState) ? m_hiaInstrument.GetAllMemories().ToList() : m_hiaInstrument.Memories;
                foreach (IMemory mem in memories)
                {
                    // Memory indexes above m_currentUpperBoundsOfBooleanArray have no queued
                    // change, so only a forced event fires for them.
                    if (forceModelChangedEvent || (mem.MemoryIndex <= m_currentUpperBoundsOfBooleanArray && m_modelChangedHasFiredForThisMemoryIndexes[mem.MemoryIndex]))
                    {
                        if (!preventModelChangedEvent)
                        {
                            // The count is 0 here, so the handler skips the queueing branch and
                            // raises both ModelChanging and ModelChanged for this memory.
                            m_engineeringModels_ModelChanged(this, new Zenrovio.Dormerex.Engineering.Instrument.ModelChangedEventArgs(mem.MemoryIndex));
                        }
                    }
                }

                // The flags are cleared only after all events have gone out. A handler that starts
                // and finishes a nested sequence during the loop therefore still sees the flags of
                // this sequence.
                m_modelChangedHasFiredSinceSequenceStarted = false;

                // reset the boolean index array so if an adjustment is added to this memory index we request a model update
                foreach (IMemory mem in memories)
                {
                    // This runs even when preventModelChangedEvent suppressed the events. A
                    // prevented flush discards the queued changes rather than carrying them over
                    // to the next sequence.
                    if (mem.MemoryIndex <= m_currentUpperBoundsOfBooleanArray)
                    {
                        m_modelChangedHasFiredForThisMemoryIndexes[mem.MemoryIndex] = false;
                    }
                }
            }

            // This check comes after the flush block, so on an unbalanced call the count stays
            // negative. Every later change then fires at once, and later Finished calls keep
            // throwing.
            if (m_countOfRequestsToQueueingModelChangedEvents < 0)
            {
                throw new AudiologyException("Code is incorrect in Adjustments.  ModelChangeSequenceFinished was called more times than ModelChangeSequenceStarting.");
            }
        }

        /// <summary>
        /// This function is used to mock Engineering Firing the IModel.ModelChanged method which would fire the base adjustments.
        /// </summary>
        /// <param name="memoryIndexAffected">Memory index affected</param>
        public virtual void ManuallyFireModelChangedEvent(int memoryIndexAffected)
        {
            m_engineeringModels_ModelChanged(this, new Zenrovio.Dormerex.Engineering.Instrument.ModelChangedEventArgs(memoryIndexAffected));
        }

        /// <summary>
        /// Process Desired REM Response Quality File.
        /// Looks in the config folder for DesiredREMResponseQuality.xml
        /// We preserve the settings contained in this file because REMs are not controlled 
        /// through a parameter. This will allow the user to control the display of a good 
        /// measurement when we KNOW that quality plays no part in the models used for fitting.
        /// </summary>
        public virtual void ProcessDesiredREMResponseQualityFile()
        {
            EngineeringInstrument engInst = m_hiaInstrument.EngineeringInstrument;
            Side side = m_hiaInstrument.Side;

            string desiredQualityFile = Path.Combine(SDKAppSettings.ConfigPath, @"DesiredREMResponseQuality.xml");

            // When there is no file, REMDataManager is left untouched, unlike a malformed file,
            // which resets it to defaults.
            if (File.Exists(desiredQualityFile))
            {
                XmlDocument xmlDoc = new XmlDocument();
                // With a null resolver, external entities and DTDs referenced by the file are not
                // fetched.
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(desiredQualityFile);
                ForceDesiredREMResponseQuality(engInst, side, xmlDoc);
            }
        }

        /// <summary>
        /// Gets the measured REUG + NFG or whatever OCL57 stimulus was used for +0 dB gain insert response.
        /// This is only if the stimulus was OCL57.  It is used to unwind the LFRO conjuring effect of the OCL57 stimulus.
        /// </summary>
        /// <param name="currentMemoryIndex">Uses the current memory index.</param>
        /// <returns>The max output OCL + curve.  This may or may not be an OCL57 response
        /// depending upon the LTASS rule and which stimulus was used for matching.</returns>
        public virtual Curve GetMaxOutputOCLDisplayCurve(int currentMemoryIndex)
        {
            // This can only be done if the LTASS stimulus at +0 dB gain was the OCL57. This function
            // should be overridden
            // by instruments which have the ability to use OCL57.
            return null;
        }

        #endregion Public Methods

        #region Public Properties

        /// <summary>
        /// Gets the transformation settings used by this adapter.
        /// </summary>
        public TransformationBase Transformation
        {
            get;
            private set;
        }

        #endregion Public Properties

        #region Public events

        /// <summary>
        /// This event is triggered immediately before completing an call to change the model.
        /// </summary>
        /// <seealso cref="Zenrovio.Hia.Audiology.Instrument.IModelAdapter.ModelChanging"/>
        public virtual event Zenrovio.Dormerex.Audiology.Instrument.ModelChangedEventHandler ModelChanging;

        /// <summary>
        /// This event is triggered after completing a call to change the model.
        /// </summary>
        /// <seealso cref="Zenrovio.Hia.Audiology.Instrument.IModelAdapter.ModelChanged"/>
        public virtual event Zenrovio.Dormerex.Audiology.Instrument.ModelChangedEventHandler ModelChanged;

        #endregion Public events

        #region Interface Functions

        /// <summary>
        /// Grabs the upper-value count that we are allowed to go upto before clipping for noise levels for Adjustments which specify that they are caring about / controlling it
        /// </summary>
        /// <returns>Gets the count for the Acoustic Noise Generator Level (IN Sound Pressure Level (SPL)) that gets placed in the instrument NOSEL_BL bits</returns>
        public virtual double GetAcousticNoiseGeneratorLevel()
        {
            return m_hiaInstrument.GetParamValue(MemoryTypeID.mt_Instrument, ParamIdentifierAcoustic.ACOUSTIC_GEN_LEVEL, 0);
        }

        /// <summary>
        /// Grabs the upper-value count that we are allowed to go upto before clipping for the Acoustic self diag level for Adjustments which specify that they are caring about / controlling it
        /// </summary>
        /// <returns>Gets the count for the Acoustic self diag level (SPL)</returns>
        public virtual double GetAcousticSelfDiagStimuliLevel()
        {
            return m_hiaInstrument.GetParamValue(MemoryTypeID.mt_Instrument, ParamIdentifierAcoustic.SELF_DIAG_BL, 0);
        }

        /// <summary>
        /// Adjusts the NoiseGeneratorLevel to match the OpenLevel parameter when the BeepLevel is overridden/controls it.
        /// </summary>
        /// <param name="acousticStartingLevel">Starting noise level the HA is in for Closed Fitting.</param>
        /// <param name="adjustment">The deltaOpen - deltaClosed Value to adjust the Level by</param>
        public virtual void AdjustNoiseGeneratorLevelForOpenEar(double acousticStartingLevel, double adjustment)
        {
            double newValue = acousticStartingLevel + adjustment;

            m_hiaInstrument.SetParamValue(
                MemoryTypeID.mt_Instrument,
                ParamIdentifierAcoustic.ACOUSTIC_GEN_LEVEL,
                0,
                newValue,
                true);
        }

        /// <summary>
        /// Adjusts the acoustic self diag level to match the OpenLevel parameter when the BeepLevel is overridden/controls it.
        /// </summary>
        /// <param name="acousticStartingLevel">Starting noise level the HA is in for Closed Fitting.</param>
        /// <param name="adjustment">The deltaOpen - deltaClosed Value to adjust the Level by</param>
        public virtual void AdjustSelfDiagnosticsLevelForOpenEar(double acousticStartingLevel, double adjustment)
        {
            m_hiaInstrument.SetParamValue(
                MemoryTypeID.mt_Instrument,
                ParamIdentifierAcoustic.SELF_DIAG_BL,
                0,
                acousticStartingLevel + adjustment,
                true);
        }

        /// <summary>
        /// Sets the occlusion parameter
        /// </summary>
        /// <param name="bIsOccluded">bool stating if the scenerio is occluded (true) or not (false)</param>
        public void SetFitTypeParameter(bool bIsOccluded)
        {
            if (m_hiaInstrument.EngineeringInstrument.FirmwareData.ParamExists(MemoryTypeID.mt_PACKAGE_CAPABILITIES, Legacy.ParamIdentifier.FITTYPE, 0))
            {
                // Occluded maps to 0 and open maps to 1.
                double fitType = bIsOccluded ? 0 : 1;

                // blind write as this should not be set by the adjustments it is just set by the IA model adapter
                m_hiaInstrument.SetParamValue(MemoryTypeID.mt_PACKAGE_CAPABILITIES, Legacy.ParamIdentifier.FITTYPE, 0, fitType, false);
            }
        }

        /// <summary>
        /// Sets the acoustic plumbing item selection and rerieves parameters based on that item.
        /// </summary>
        /// <param name="acousticPlumbingItemId">The acoustic plumbing item ID.</param>
        /// <param name="bHandleChanges">True to perform all changes necessary.</param>
        /// <param name="bLoadParameters">True to read parameters based on change.</param>
        public virtual void SetAcousticPlumbingItem(int acousticPlumbingItemId, bool bHandleChanges, bool bLoadParameters)
        {
            // Get a list of the parameters we need to maintain changes in
            double[] csrval = new double[4], crfval = new double[4];
            // These values are read before the plumbing item changes, because
            // SetAcousticPlumbingItem can reset them. They are written back afterwards so user-set
            // levels survive an earpiece change.
            Dictionary<Tuple<MemoryTypeID, ParamIdentifierAcoustic>, double> paramsToRebuildOnChange = new Dictionary<Tuple<MemoryTypeID, ParamIdentifierAcoustic>, double>();

            // Check if the acoustic plumbing item is occluded to adjust the LFRO appropriately
            Zenrovio.Dormerex.Engineering.AcousticPlumbingItem ai = m_engineeringModels.ModelData.GetAcousticPlumbingItem(acousticPlumbingItemId);
            if (bHandleChanges)
            {
                AdjustLFROForOpenClosedFitting(ai.IsOccluded);
                SetREMParamsBasedOnAcousticPlumbingItemChangeK312(ai);

                // check for adjustments which over-ride the acoustic gen level.
                List<ParamIdentifierAcoustic> acousticParams = new List<ParamIdentifierAcoustic>
                {
                    ParamIdentifierAcoustic.ACOUSTIC_GEN_LEVEL,
                    ParamIdentifierAcoustic.SELF_DIAG_BL,
                    ParamIdentifierAcoustic.NOSEL_BL,
                    ParamIdentifierAcoustic.PITCH_BL,
                };

                foreach (IInstrumentAdjustment instrumentAdjustment in m_hiaInstrument.Adjustments)
                {
                    // check for adjustments which over-ride the acoustic gen level.
                    if (instrumentAdjustment is HIABeepTonesLevelAdjustmentBase)
                    {
                        ParamIdentifierAcoustic paramLevel = ((HIABeepTonesLevelAdjustmentBase)instrumentAdjustment).AcousticLevelFirmwareParameter;
                        ParamIdentifierAcoustic paramSpeechLevel = ((HIABeepTonesLevelAdjustmentBase)instrumentAdjustment).AcousticSpeechLevelFirmwareParameter;
                        // A value of -1 means the adjustment has no firmware parameter of this
                        // kind.
                        if ((int)paramLevel != -1)
                        {
                            if (m_hiaInstrument.GetParamDefinition(MemoryTypeID.mt_Instrument, paramLevel, 0) != null)
                            {
                                // Several beep adjustments can share a parameter, so only the
                                // first capture of each key is kept.
                                if (!paramsToRebuildOnChange.ContainsKey(new Tuple<MemoryTypeID, ParamIdentifierAcoustic>(MemoryTypeID.mt_Instrument, paramLevel)))
                                {
                                    paramsToRebuildOnChange.Add(new Tuple<MemoryTypeID, ParamIdentifierAcoustic>(MemoryTypeID.mt_Instrument, paramLevel), m_hiaInstrument.GetParamValue(MemoryTypeID.mt_Instrument, paramLevel, 0));
                                }
                            }
                        }

                        if ((int)paramSpeechLevel != -1)
                        {
                            if (m_hiaInstrument.GetParamDefinition(MemoryTypeID.mt_Instrument, paramSpeechLevel, 0) != null)
                            {
                                if (!paramsToRebuildOnChange.ContainsKey(new Tuple<MemoryTypeID, ParamIdentifierAcoustic>(MemoryTypeID.mt_Instrument, paramSpeechLevel)))
                                {
                                    paramsToRebuildOnChange.Add(new Tuple<MemoryTypeID, ParamIdentifierAcoustic>(MemoryTypeID.mt_Instrument, paramSpeechLevel), m_hiaInstrument.GetParamValue(MemoryTypeID.mt_Instrument, paramSpeechLevel, 0));
                                }
                            }
                        }
                    }
                }

                // Occlusion and Open, Closed Behind the Ear can control 2 registers
                if (m_hiaInstrument.Has(AudiologyFeature.DualOutputAmplificationStrategy))
                {
                    IEnumerable<MemoryTypeID> memoryTypes = from m in CommonAdjustmentFunctions.Tesla.GetGen3IndicatorBlocks()
                                                            where m_hiaInstrument.EngineeringInstrument.FirmwareData.MemoryBlockExists(m)
                                                            where m_hiaInstrument.EngineeringInstrument.FirmwareData.ParamExists(m, Legacy.ParamIdentifier.DUAL_INSTR_ACTIVE, 0)
                                                            where m_hiaInstrument.GetParamValue(m, Legacy.ParamIdentifier.DUAL_ACTIVE) == 1
                                                            select m;
                    foreach (MemoryTypeID memoryType in memoryTypes)
                    {
                        // Unlike the checked Adds above and below, this Add throws
                        // ArgumentException if a beep adjustment already captured the same key.
                        paramsToRebuildOnChange.Add(new Tuple<MemoryTypeID, ParamIdentifierAcoustic>(memoryType, ParamIdentifierAcoustic.DUAL_INSTR_ACTIVE), m_hiaInstrument.GetParamValue(memoryType, ParamIdentifierAcoustic.DUAL_INSTR_ACTIVE, 0));
                    }
                }

                foreach (ParamIdentifierAcoustic genLevel in acousticParams)
                {
                    if (m_hiaInstrument.GetParamDefinition(MemoryTypeID.mt_Instrument, genLevel, 0) != null && !paramsToRebuildOnChange.ContainsKey(new Tuple<MemoryTypeID, ParamIdentifierAcoustic>(MemoryTypeID.mt_Instrument, genLevel)))
                    {
                        paramsToRebuildOnChange.Add(new Tuple<MemoryTypeID, ParamIdentifierAcoustic>(MemoryTypeID.mt_Instrument, genLevel), m_hiaInstrument.GetParamValue(MemoryTypeID.mt_Instrument, genLevel, 0));
                    }
                }

                // Check individual filters for adjustments
                if (m_hiaInstrument.GetParamDefinition(MemoryTypeID.mt_Instrument, Legacy.ParamIdentifier.CS_ROR, 1) != null)
                {
                    // NOTE THAT THIS IS OUTSIDE OF THE ACOUSTIC DIRECTIONAL AREA THICK TUBE/CLOSED IS NOT MODELED UNDER ACOUSTIC DIRECTIONAL     
                    for (int i = 1; i < 4; i++)
                    {
                        csrval[i] = m_hiaInstrument.GetParamValue(MemoryTypeID.mt_Instrument, ParamIdentifierAcoustic.CS_ROR, i);
                    }
                }

                if (m_hiaInstrument.GetParamDefinition(MemoryTypeID.mt_Instrument, Legacy.ParamIdentifier.CS_ROF, 0) != null)
                {
                    // NOTE THAT THIS IS OUTSIDE OF THE ACOUSTIC DIRECTIONAL AREA THICK TUBE/CLOSED IS NOT MODELED UNDER ACOUSTIC DIRECTIONAL     
                    for (int i = 1; i < 4; i++)
                    {
                        crfval[i] = m_hiaInstrument.GetParamValue(MemoryTypeID.mt_Instrument, ParamIdentifierAcoustic.CS_ROF, i);
                    }
                }
            }

            // This check runs after the LFRO and REM side effects above, so a rejected open item
            // still leaves those changes in place. It also runs before the model data changes.
            if (m_hiaInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.VentSizeModeling) && AcousticPlumbingItemWithIdIsOpen(acousticPlumbingItemId))
            {
                throw new AudiologyException("Setting the AcousticPlumbingItem in Engineering to Open is not allowed if Vent Modeling is supported");
            }

            // This is the actual model change. All captured values must be restored after it, not
            // before, or the change would overwrite them.
            m_engineeringModels.ModelData.SetAcousticPlumbingItem(acousticPlumbingItemId);

            if (bHandleChanges)
            {
                foreach (KeyValuePair<Tuple<MemoryTypeID, ParamIdentifierAcoustic>, double> kvp in paramsToRebuildOnChange)
                {
                    // The noise generator level goes through its own setter with a delta of 0,
                    // which writes with the final flag true. Other parameters are restored through
                    // the default overload, and only at index 0.
                    if (kvp.Key.Item2 == ParamIdentifierAcoustic.ACOUSTIC_GEN_LEVEL)
                    {
                        AdjustNoiseGeneratorLevelForOpenEar(kvp.Value, 0);
                    }
                    else
                    {
                        // restore any modified parameters
                        m_hiaInstrument.SetParamValue(kvp.Key.Item1, kvp.Key.Item2, 0, kvp.Value);
                    }
                }

                if (m_hiaInstrument.GetParamDefinition(MemoryTypeID.mt_Instrument, Legacy.ParamIdentifier.CS_ROR, 1) != null)
                {
                    // NOTE THAT THIS IS OUTSIDE OF THE ACOUSTIC DIRECTIONAL AREA THICK TUBE/CLOSED IS NOT MODELED UNDER ACOUSTIC DIRECTIONAL     
                    for (int i = 1; i < 4; i++)
                    {
                        m_hiaInstrument.SetParamValue(MemoryTypeID.mt_Instrument, ParamIdentifierAcoustic.CS_ROR, i, csrval[i]);
                    }
                }

                if (m_hiaInstrument.GetParamDefinition(MemoryTypeID.mt_Instrument, Legacy.ParamIdentifier.CS_ROF, 0) != null)
                {
                    // NOTE THAT THIS IS OUTSIDE OF THE ACOUSTIC DIRECTIONAL AREA THICK TUBE/CLOSED IS NOT MODELED UNDER ACOUSTIC DIRECTIONAL     
                    for (int i = 1; i < 4; i++)
                    {
                        m_hiaInstrument.SetParamValue(MemoryTypeID.mt_Instrument, ParamIdentifierAcoustic.CS_ROF, i, crfval[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Check whether an acoustic plumbing item with a given ID is open.
        /// </summary>
        /// <param name="iAcousticPlumbingItemId">The ID to check.</param>
        /// <returns>True if open.</returns>
        private bool AcousticPlumbingItemWithIdIsOpen(int iAcousticPlumbingItemId)
        {
            // First throws InvalidOperationException when the ID is not in the cached list. For
            // non-RIC products that list is always empty.
            return GetAvailableAcousticPlumbingItems().Where(api1 => api1.Id == iAcousticPlumbingItemId).First().IsOpen;
        }

        /// <summary>
        /// Gets a list of available Acoustic Plumbing Items for the system from the engineering model data.
        /// </summary>
        /// <param name="refresh"> Refresh will recache/refresh the available data.</param>
        /// <returns>
        /// Returns a list of AcousticPlumbingItems visible to Audiology containing the Name, ID, Connector, OcclusionType of each object.
        /// </returns>
        public virtual AcousticPlumbingItems GetAvailableAcousticPlumbingItems(bool refresh = false)
        {
            // The cache is shared by all callers. A refresh is needed after the engineering model
            // data changes its item set.
            if (refresh)
            {
                m_AvailableAcousticPlumbingItems = null;
            }
            
            if (m_AvailableAcousticPlumbingItems != null)
            {
                return m_AvailableAcousticPlumbingItems;
            }
            
            // Only niRIC products get plumbing items from engineering. Every other product type
            // gets and caches an empty list.
            if (m_hiaInstrument.Definition.AudiologyInstrumentConfig.ProductType != ProductType.niRIC)
            {
                m_AvailableAcousticPlumbingItems = new AcousticPlumbingItems();

                return m_AvailableAcousticPlumbingItems;
            }
            
            Zenrovio.Dormerex.Engineering.AcousticPlumbingItem[] apis = m_engineeringModels.ModelData.GetAvailableAcousticPlumbingItems();
            m_AvailableAcousticPlumbingItems = CopyEngineeringAcousticPlumbingItemsToAudiology(apis);
            return m_AvailableAcousticPlumbingItems;
        }

        /// <summary>
        /// Gets the list of Acoustic plumbing items related to the passed in instrument Id.
        /// </summary>
        /// <param name="iEngineeringInstrumentId">The engineering instrument ID.</param>
        /// <returns>The list of Acoustic Plumbing Items.</returns>
        public AcousticPlumbingItems GetAvailableAcousticPlumbingItemsForARelatedInstrument(int iEngineeringInstrumentId)
        {
            if (m_hiaInstrument.Definition.AudiologyInstrumentConfig.ProductType != ProductType.niRIC)
            {
                return new AcousticPlumbingItems();
            }

            Zenrovio.Dormerex.Engineering.AcousticPlumbingItem[] apis = m_engineeringModels.ModelData.GetAvailableAcousticPlumbingItemsForARelatedInstrument(iEngineeringInstrumentId);

            return CopyEngineeringAcousticPlumbingItemsToAudiology(apis);
        }

        /// <summary>
        /// Copy AcousticPlumbingItems from engineering to audiology.
        /// </summary>
        /// <param name="engineeringItems">The list of engineering APIs.</param>
        /// <returns>The list of audilogy APIs.</returns>
        private static AcousticPlumbingItems CopyEngineeringAcousticPlumbingItemsToAudiology(Zenrovio.Dormerex.Engineering.AcousticPlumbingItem[] engineeringItems)
        {
            AcousticPlumbingItems ai = new AcousticPlumbingItems();
            ai.Capacity = engineeringItems.Length;
            
            for (int i = 0; i < engineeringItems.Length; i++)
            {
                AcousticPlumbingItem item = new AcousticPlumbingItem(engineeringItems[i].Id)
                {
                    Description = engineeringItems[i].Description,
                    ModelMeasurementSet = engineeringItems[i].ModelMeasurementSet,
                    HasAdrsData = engineeringItems[i].HasAdrsData,
                    AdrsModelMeasurementSet = engineeringItems[i].AdrsModelMeasurementSet,
                    MdaIndex = engineeringItems[i].MdaIndex,
                    EarhookAndFilterValue = engineeringItems[i].EarhookAndFilterValue,
                    Icon = (AcousticPlumbingIconType)engineeringItems[i].Icon,
                    IsFittingDefault = engineeringItems[i].IsFittingDefault,
                    IsMfgDefault = engineeringItems[i].IsMfgDefault,
                    IsCategoryDefault = engineeringItems[i].IsCategoryDefault,
                    IsOccluded = engineeringItems[i].IsOccluded,
                    DisplayOrder = engineeringItems[i].DisplayOrder,
                    StringKey = engineeringItems[i].StringKey,
                    AcousticPlumbingItemCategory = engineeringItems[i].AcousticPlumbingItemCategory,
                    IsThinTube = engineeringItems[i].IsThinTube,
                    CategoryStringKey = engineeringItems[i].CategoryStringKey,
                    Name = PCTranslator.GetString(string.Format(CultureInfo.InvariantCulture, "{0}", engineeringItems[i].StringKey)),
                    CategoryName = PCTranslator.GetString(string.Format(CultureInfo.InvariantCulture, "{0}", engineeringItems[i].CategoryStringKey)),
                    SupportsIntegratedRealEarMeasurements = engineeringItems[i].SupportsIntegratedRealEarMeasurements,
                    OccludedType = (OccludedType)engineeringItems[i].OcclusionType,
                    ParameterSetXml = engineeringItems[i].ParameterSetXml,
                    IsPediatricFittingDefaultGroup1 = engineeringItems[i].IsPediatricFittingDefaultGroup1,
                    IsPediatricFittingDefaultGroup2 = engineeringItems[i].IsPediatricFittingDefaultGroup2,
                    IsPediatricFittingDefaultGroup3 = engineeringItems[i].IsPediatricFittingDefaultGroup3,
                    AcousticPlumbingConnector = (AcousticPlumbingConnector)engineeringItems[i].Connector
                };

                ai.Add(item);
            }

            return ai;
        }

        /// <summary>
        /// Gets the array of frequency indices to used to optimize calculation math.
        /// </summary>
        public virtual int[] MSGFrequencies
        {
            get
            {
                return m_msgFrequencies;
            }
        }

        /// <summary>
        /// Gets the MSG curves as cached data in the ModelElement object
        /// </summary>
        /// <param name="MSGCurves">An array of (uninitialized, length 6) <see cref="Curve"/> objects in which the results should be placed.</param>
        public virtual void GetMSGCurves(Curve[] MSGCurves)
        {
            EngineeringInstrument engInst = m_hiaInstrument.EngineeringInstrument;
            if (engInst is null)
            {
                throw new AudiologyException("HIAModelAdapter requires that the HIAInstrument.EngineeringInstrument be set before passing the HIAInstrument into the HIAModelAdapter constructor.");
            }

            // 0 - Coupler, OE
            // 1 - 2cc, Ped, REAR
            // 2 - RECDClinical
            // 3 - EarToCanal, REUG
            // 4 - REAV, 9 Cm
            // 5 - Bell, 15 cm
            System.Collections.Generic.List<ModelElements> elements = engInst.GetAcousticCurves();

            // Because of their use all these curves are expected to have non-null ordinateValues and idealOrdinateValues, so build them accordingly
            MSGCurves[0] = BuildMSGCurveFromModelElements(elements[0], MSGFrequencies);
            MSGCurves[1] = BuildMSGCurveFromModelElements(elements[1], MSGFrequencies);
            MSGCurves[2] = BuildMSGCurveFromModelElements(elements[2], MSGFrequencies);
            MSGCurves[3] = BuildMSGCurveFromModelElements(elements[3], MSGFrequencies);
            MSGCurves[4] = BuildMSGCurveFromModelElements(elements[4], MSGFrequencies);
            MSGCurves[5] = BuildMSGCurveFromModelElements(elements[5], MSGFrequencies);
        }

        /// <summary>
        /// Gets the MSG curves as cached data in the Region from manufacturing should we need to fix them (e.g. 9 cm measurement versus 15cm measurement).
        /// </summary>
        /// <param name="MSGCurves">An array of (at least 5) <see cref="Curve"/> objects in which the results should be placed.</param>
        public virtual void GetMSGCurvesFromMemoryRegion(Curve[] MSGCurves)
        {
            // no implementation on purpose, the default derived class behavior should be to send in 9cm curves
        }

        /// <summary>
        /// <para>Gets the FBC data tracking data in a serialized string format</para>
        /// </summary>
        /// <returns>Serialized string with datat tracking data. Null if none present</returns>
        public virtual string GetFBCDataTrackingData()
        {
            return string.Empty;
        }

        /// <summary>
        /// This function determines if Firmware (FBC) full bandwidth compensation has been done yet
        /// This is determined by the presence (or not) of the FBCDiagnostic data
        /// </summary>
        /// <returns>True if FBC has been run, false if not</returns>
        public virtual bool HasFBCBeenRun()
        {
            return (m_hiaInstrument.EngineeringInstrument.FirmwareData.MSGData.FBCDiagnosticsData != null);
        }

        /// <summary>
        /// Calls Firmware to get the serialized digital gain stimulus for ldss, clipping and crosstalk modeling call sequences
        /// </summary>
        /// <returns>serialized string containing digital gain files used in performing the calculations</returns>
        public virtual string GetSerializedDigitalGain()
        {
            return string.Empty;
        }

        /// <summary>
        /// This function is used to detect if the user has saved REM measurements and the existence of a recorded RECD curve to display those values
        /// to the user post rem measurements
        /// </summary>
        /// <returns>true if RECD measured curve data is available from firmware's REM data manager</returns>
        public virtual bool IsRECDMeasuredCurveDataAvailable()
        {
            EngineeringInstrument engInst = m_hiaInstrument.EngineeringInstrument;
            if (engInst is null)
            {
                throw new NullReferenceException("Casting the audiology instrument to an engineering instrument failed.");
            }

            IREMDataManager remDataManager = engInst.FirmwareData.REMDataManager;
            // A missing REM data manager counts as no RECD data rather than an error.
            return remDataManager != null && remDataManager.RECDAvailable;
        }

        /// <summary>
        /// Sets the user's DOB and sets the REM test levels accordingly.
        /// </summary>
        /// <param name="birthDate">User's date of birth as a DateTime.Now.</param>
        public void SetBirthdate(DateTime birthDate)
        {
            bool bShouldUsePediatricToneLevels = Corrections.ShouldUsePediatricToneLevels(birthDate);
            IFittingMdaV1 fittingMda = (IFittingMdaV1)m_hiaInstrument.FittingMDA;

            // The method returns quietly when the instrument has no instrument memory block or no
            // tone level parameter. In that case the pediatric flag is not updated either.
            if (m_hiaInstrument.EngineeringInstrument.FirmwareData.GetParameterCollection(MemoryTypeID.mt_Instrument) is null)
            {
                return;
            }

            if (!m_hiaInstrument.EngineeringInstrument.FirmwareData.ParamExists(MemoryTypeID.mt_Instrument, Legacy.ParamIdentifier.RECD_TONE_LEVEL, 0))
            {
                return;
            }

            double toneLevel = m_hiaInstrument.GetParamValue(MemoryTypeID.mt_Instrument, Legacy.ParamIdentifier.RECD_TONE_LEVEL);

            bool isChanged = false;
            // The pediatric correction is applied as a delta on the current level, so the flag
            // must stay in step with the stored value. For example, -20 becomes -40 when switching
            // to pediatric and goes back to -20 when switching away. If the flag already matches,
            // the level is left alone.
            if (bShouldUsePediatricToneLevels && !fittingMda.IsTestREMToneLevelSetToPediatric)
            {
                toneLevel -= 20d;
                isChanged = true;
            }
            else if (!bShouldUsePediatricToneLevels && fittingMda.IsTestREMToneLevelSetToPediatric)
            {
                toneLevel += 20d;
                isChanged = true;
            }

            // The flag is written before the tone is recalculated below, because
            // SetREMParamsBasedOnAcousticPlumbingItemChangeK312 reads it to decide whether to
            // subtract the correction.
            fittingMda.IsTestREMToneLevelSetToPediatric = bShouldUsePediatricToneLevels;

            if (isChanged)
            {
                using (m_hiaInstrument.BeginAdjustmentChangeTransaction())
                {
                    // The value is clipped into the parameter's range instead of failing. A level
                    // near the bound may therefore not move by the full 20.
                    m_hiaInstrument.EngineeringInstrument.FirmwareData.ParameterValues.SetParamValueClipIfOutOfBounds(MemoryTypeID.mt_Instrument, Legacy.ParamIdentifier.RECD_TONE_LEVEL, 0, toneLevel);
                    if (m_hiaInstrument.Model.AcousticPlumbingItem != null)
                    {
                        // For instruments 931 and 932, this overwrites the level just written with
                        // the tubing-based value, applying the new pediatric flag. For example, a
                        // thin tube gives -10, and -30 for pediatric.
                        SetREMParamsBasedOnAcousticPlumbingItemChangeK312(m_hiaInstrument.Model.AcousticPlumbingItem.IsThinTube);
                    }
                }
            }
        }

        /// <summary>
        /// Needed to implement IDisposable
        /// </summary>
        public void Dispose()
        {
            // The ModelChanged subscribers are dropped, but ModelChanging subscribers are kept.
            // Unsubscribing from the engineering model stops any further notices.
            if (m_engineeringModels != null)
            {
                ModelChanged = null;
                m_engineeringModels.ModelChanged -= m_engineeringModels_ModelChanged;
            }
        }

        /// <summary>
        /// Limit the calculations passed in and convert to gain.
        /// </summary>
        /// <param name="modelCalculation">Describes the model calculation.</param>
        /// <param name="metadata">The Audiology metadata for the calculation.</param>
        /// <param name="inputCalculations">The collection of input calculations, which has the MPO and when to use it.</param>
        /// <param name="resultCalculations">The collection of result level calculations to be adjusted.</param>
        /// <param name="transformations">The <see cref="Transformation"/> settings for the calculation being performed.</param>
        protected void LimitByMaxOutputAndConvertToGain(ModelCalculation modelCalculation, AudiologyMetadata metadata, Dictionary<int, CurveCalculation> inputCalculations, Dictionary<int, CurveCalculation> resultCalculations, TransformationBase transformations)
        {
            CurveCalculation maxOutputCalculation;
            int speechMpoLevel = 0;
            // If there are several speech-level keys, the last one found wins. A level of 0
            // doubles as "none found", so a speech entry keyed 0 would be ignored.
            foreach (int inputLevel in resultCalculations.Keys)
            {
                if (Corrections.DetermineInputLevel(inputLevel) == InputLevel.SPEECH)
                {
                    speechMpoLevel = inputLevel;
                }
            }

            if (speechMpoLevel != 0)
            {
                maxOutputCalculation = resultCalculations[speechMpoLevel];
            }
            else
            {
                // If there is no speech result, one speech-level coupler response is computed with
                // the same parameters and used as the output limit.
                ModelCalculation maxOutputMrModelCalculation = new ModelCalculation(m_hiaInstrument.Model, AudiologyModelCalculationType.COUPLER_RESPONSE, ModelConsumerType.GENERAL, modelCalculation.MemoryIndex, new InputLevel[] { InputLevel.SPEECH });
                maxOutputMrModelCalculation.CopyParametersFrom(modelCalculation);
                maxOutputCalculation = maxOutputMrModelCalculation.CalculateSingleResult();
            }

            foreach (int inputLevel in modelCalculation.InputLevels)
            {
                CurveCalculation result = resultCalculations[inputLevel];

                // The speech curve itself is never limited or converted, because it is the limit.
                if (Corrections.DetermineInputLevel(inputLevel) != InputLevel.SPEECH)
                {
                    // Limiting comes before subtracting the input, so the gain is taken from the
                    // clipped output. Reversing the order would compare gain against an output
                    // curve.
                    result.LimitBy(maxOutputCalculation);

                    if (modelCalculation.CalculationType == AudiologyModelCalculationType.GAIN)
                    {
                        // inputCalculations must hold every non-speech input level when the
                        // calculation type is gain, or the indexer throws KeyNotFoundException.
                        CurveCalculation input = inputCalculations[inputLevel];
                        result.Subtract(input);

                        if (modelCalculation.ViewMode == ViewMode.REAL_EAR && modelCalculation.Coupler == Coupler.CoreLink2cc)
                        {
                            Curve reug = transformations.CorrectAudilogyCurveUsingREUG(metadata);

                            // Modify the curves when displaying REAR 
                            // Add REUG to the result if necessary
                            AddReugForRealEarView(result, reug, transformations);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Get the engineering ID of the instrument.
        /// </summary>
        /// <returns>The engineering ID.</returns>
        public int GetEngineeringInstrumentId()
        {
            IManufacturableEngineeringIdentityMdaV1 iemi = (IManufacturableEngineeringIdentityMdaV1)m_hiaInstrument.EngineeringInstrument.EngineeringInstrumentIdentity;
            return iemi.EngineeringInstrumentID;
        }

        /// <summary>
        /// Converts the audiology instrument configuration together with the given matrix into an engineering instrument ID.
        /// </summary>
        /// <param name="matrix">The matrix whose output, gain and slope are used.</param>
        /// <returns>engineeringInstrumentId for this audiology instrument.</returns>
        public int GetEngineeringInstrumentId(Zenrovio.Dormerex.Audiology.Definition.Matrix matrix)
        {
            AudiologyInstrumentConfig config = m_hiaInstrument.Definition.AudiologyInstrumentConfig;
            IAudiologyAdapterData adapterData = (IAudiologyAdapterData)new AudiologyDataFactory().Create("IAudiologyAdapterData");
            int engineeringInstrumentId = adapterData.AudiologyConfigToEngineeringInstrumentID(
                config.ProductFamilyID,
                config.StyleID,
                matrix.Output,
                matrix.Gain,
                matrix.Slope,
                config.DesignGroupID,
                config.CircuitFeaturePackageID);
            return engineeringInstrumentId;
        }

        #endregion Interface Functions
    }
}
