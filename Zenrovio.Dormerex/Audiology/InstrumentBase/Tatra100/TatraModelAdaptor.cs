/*
 * Adapts a Tatra-family hearing instrument to the audiology layer. It runs model calculations for
 * each input level, then limits them, smooths them and removes overlap between the resulting
 * curves. When the coupler is Zc it also applies real-ear corrections: RECD, REUG and vent-in. It
 * moves advanced real-ear measurement curves between display SPL and the dBFS values held by the
 * firmware's advanced REM data manager. That manager is loaded from the Mem87 calibration
 * parameters when it is empty and is written back to Mem87 on request. Acoustic options and vents
 * are chosen by shell code, product family and receiver type, and feedback-canceller tracking data
 * and per-memory digital gain are serialized to XML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml.Serialization;
using System.Globalization;

using Zenrovio.Framework;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering;
using Zenrovio.Dormerex.Engineering.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Data;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Data;
using Zenrovio.Dormerex.Audiology.Instrument.ProviderInterfaces;
using DORMEREXInstrument = Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.HIAInstrument;
using DORMEREXModelAdapter = Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.HIAModelAdapter;

using ShellCode = Zenrovio.Dormerex.Audiology.Definition.ShellCode;
using Zenrovio.Dormerex.Engineering.Instrument.Tatra;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.ModelCalculations;
using Zenrovio.Dormerex.Engineering.Instrument.FBC;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100
{
    using Constants = Zenrovio.Dormerex.Engineering.Instrument.Tatra.Accelerated.Constants;
    /// <summary>
    /// Specializes the HIA model adapter for Tatra instruments. Smoothing settings live in static
    /// fields that every instance shares, while the REUG and vent-in cache belongs to each
    /// instance.
    /// </summary>
    public class TatraModelAdaptor : DORMEREXModelAdapter
    {
        #region Public Methods and Constructors
        /// <summary>
        /// The base adapter receives a TatraTransformations built from the instrument's frequency
        /// set provider. TatraTransformationsInstance depends on this, because it casts the base
        /// Transformation back to that type.
        /// </summary>
        public TatraModelAdaptor(DORMEREXInstrument ai)
            : base(ai, new TatraTransformations(ai.Model.FrequencySetProvider))
        {
        }
        #endregion

        /// <summary>
        /// The instrument this adaptor models (the base class keeps it).
        /// </summary>
        private DORMEREXInstrument m_dormerexInstrument
        {
            get { return m_hiaInstrument; }
        }
        
        #region " main routines to get data from engineering to send to the mda "

        /// <summary>
        /// Fills the caller's curve in place with the model's maximum gain at each frequency the
        /// curve already holds. The calculation runs without feedback suppression and without
        /// softening, with the Bs stimulus, the O coupler and the instrument view.
        /// </summary>
        public override void GetMaxAcousticGain(
            int memoryIndex,
            Curve curve)
        {
            // Passed to the model calculation as its final argument, and held at zero for this
            // request.
            int overFOG = 0;
            Curve maxAOG = new ModelCalculation(this.m_dormerexInstrument.Model, AudiologyModelCalculationType.MaximumAcousticGainWithoutFeedbackSuppressionNotSoftened, ModelConsumerType.Storage, memoryIndex, overFOG)
            {
                Frequencies = curve.Keys.ToArray(),
                InputStimulus = InputStimulus.Bs,
                Coupler = Coupler.O,
                ViewMode = ViewMode.Instrument
            }.CalculateSingleResult().GetResult();

            // The keys are copied to an array first, so the loop writes values without enumerating
            // the live key collection at the same time.
            foreach (int keyToReplace in curve.Keys.ToArray())
            {
                curve[keyToReplace] = maxAOG[keyToReplace];
            }
        }

        /// <summary>
        /// Measured RECD curves are not held by this adaptor: the push and clear methods do
        /// nothing, and the getter below always returns null.
        /// </summary>
        public override void PushRECDMeasuredCurveIntoEngineering(Curve RECDCurve)
        {
        }

        public override void ClearRECDAvailableFlag()
        {
        }

        public override Curve GetRECDMeasuredCurve()
        {
            return null;
        }

        /// <summary>
        /// I pull the info from the engineering instrument, create the ARE response for each input level and create a dictionary<InputLevel, Curve> where Curve are the ARE response for each input level.
        /// The response is then converted from dBFS to SPL.
        /// </summary>
        public override IDictionary<InputLevel, Curve> GetAdvancedRealEarResponsesFromAREDataManager(bool useModelInputLevels, Dictionary<string, Curve> curveTracker)
        {
            // Each advanced real-ear accessor starts with the same two checks. It needs the
            // instrument as an EngineeringInstrument, and it needs that instrument's
            // AdvancedREMDataManager, and it throws NullReferenceException with a message when
            // either is null.
            EngineeringInstrument engInstrument = (EngineeringInstrument)m_dormerexInstrument;
            if (engInstrument == null)
            {
                throw new System.NullReferenceException("Casting the audiology instrument to an engineering instrument failed.");
            }

            IAdvancedREMDataManager AREMDataMgr = engInstrument.FirmwareData.AdvancedREMDataManager;
            if (AREMDataMgr == null)
            {
                throw new System.NullReferenceException("Getting the AdvancedREMDataManager failed.");
            }

            // When the manager reports no response data, it is loaded once from the Mem87
            // calibration parameter collection. This uses the instrument's current parameter
            // values, and the flag is checked again afterwards.
            if (!AREMDataMgr.AdvancedREMResponseDataAvailable)
            {
                var pc = engInstrument.FirmwareData.GetParameterCollection(MemoryTypeID.Mem87);
                AREMDataMgr.InitFromCalData(pc, MemoryTypeID.Mem87, engInstrument.ParamValues);
            }

            // The result stays null if the manager still has no response data after loading. With
            // data present, only the levels whose availability flags are set get an entry, so the
            // dictionary can be empty.
            Dictionary<InputLevel, Curve> result = null;
            if (AREMDataMgr.AdvancedREMResponseDataAvailable)
            {                    
                result = new Dictionary<InputLevel, Curve>();
                IFittingMdaV1 fm1 = (IFittingMdaV1)this.m_dormerexInstrument.FittingMDA;

                // Only the medium level writes into curveTracker. The conversion below also logs
                // every intermediate step into it, while the loud and soft conversions log into
                // throwaway dictionaries.
                if (AREMDataMgr.MediumLevelAvailableFlag)
                {
                    // The _Aid array is keyed by GetAidFrequencies, which puts 0 in front of the
                    // aid frequencies. Its length therefore has to be one more than
                    // AidFrequencies.
                    curveTracker["MeasuredResponse_MediumLevel_Aid"] = ConvertToCurve(GetAidFrequencies(AREMDataMgr), AREMDataMgr.MeasuredResponse_MediumLevel_Aid);

                    Curve medcurve = new Curve(AREMDataMgr.MeasuredResponse_MediumLevel.Length);
                    medcurve.TransferValuesIn(AREMDataMgr.Frequencies, AREMDataMgr.MeasuredResponse_MediumLevel);
                    curveTracker["MeasuredResponse_MediumLevel"] = medcurve.Clone() as Curve;

                    //when getting curve for display, use average input level for with and without model input level
                    int inputLevel = useModelInputLevels ?
                        this.m_dormerexInstrument.Model.AverageInputLevel
                        : fm1.AverageAREInputLevel;

                    // Turns the dBFS values into display SPL. The result is a new curve, and the
                    // clone stored in the tracker just above keeps the dBFS values.
                    medcurve = ConvertFromdBFStoDisplay(medcurve, inputLevel, curveTracker);

                    result.Add(InputLevel.Average, medcurve);
 
                }

                // Unlike soft and average, the loud level always takes its input level from the
                // fitting MDA, whatever useModelInputLevels is.
                if (AREMDataMgr.LoudLevelAvailableFlag)
                {
                    Curve loudcurve = new Curve(AREMDataMgr.MeasuredResponse_LoudLevel.Length);
                    loudcurve.TransferValuesIn(AREMDataMgr.Frequencies, AREMDataMgr.MeasuredResponse_LoudLevel);
                    int inputLevel = fm1.LoudAREInputLevel;
                    loudcurve = ConvertFromdBFStoDisplay(loudcurve, inputLevel);

                    result.Add(InputLevel.Loud, loudcurve);
                }

                // Either the model's soft input level or the fitting MDA's soft ARE level is used,
                // chosen by useModelInputLevels in the same way as for the average curve.
                if (AREMDataMgr.SoftLevelAvailableFlag)
                {
                    Curve softcurve = new Curve(AREMDataMgr.MeasuredResponse_SoftLevel.Length);
                    softcurve.TransferValuesIn(AREMDataMgr.Frequencies, AREMDataMgr.MeasuredResponse_SoftLevel);

                    //when getting curve for display, use average input level for when the model input level is not valid
                    int inputLevel = useModelInputLevels ?
                        this.m_dormerexInstrument.Model.SoftInputLevel
                        : fm1.SoftAREInputLevel;
                    softcurve = ConvertFromdBFStoDisplay(softcurve, inputLevel);

                    result.Add(InputLevel.Soft, softcurve);
                }
            }
                        
            return result;
        }        
        /// <summary>
        /// I pull the info from the engineering instrument, create the ARE model estimate, and create a Curve. 
        /// The response is then converted from dBFS to SPL.
        /// </summary>
        public override Curve GetAdvancedRealEarModelErrorFromAREDataManager(Dictionary<string, Curve> curveTracker)
        {
            // Returns the medium-level model error as it is stored, without any dBFS-to-SPL
            // conversion. The result is null when the medium level is not flagged available.
            EngineeringInstrument engInstrument = (EngineeringInstrument)m_dormerexInstrument;
            if (engInstrument == null)
            {
                throw new System.NullReferenceException("Casting the audiology instrument to an engineering instrument failed.");
            }

            IAdvancedREMDataManager AREMDataMgr = engInstrument.FirmwareData.AdvancedREMDataManager;
            if (AREMDataMgr == null)
            {
                throw new System.NullReferenceException("Getting the AdvancedREMDataManager failed.");
            }

            if (!AREMDataMgr.AdvancedREMResponseDataAvailable)
            {
                var pc = engInstrument.FirmwareData.GetParameterCollection(MemoryTypeID.Mem87);
                AREMDataMgr.InitFromCalData(pc, MemoryTypeID.Mem87, engInstrument.ParamValues);
            }

            Curve result = null;
            // Only the medium level carries a model error, so the soft and loud flags play no part
            // here.
            if (AREMDataMgr.MediumLevelAvailableFlag)
            {
                // These entries use Dictionary.Add, so curveTracker must not already hold these
                // two keys. Otherwise an ArgumentException is thrown before the result is built.
                curveTracker.Add("ModelErrorResponseMedium_Aid", ConvertToCurve(GetAidFrequencies(AREMDataMgr), AREMDataMgr.ModelErrorResponseMedium_Aid));
                curveTracker.Add("ModelErrorResponseMedium", ConvertToCurve(AREMDataMgr.Frequencies, AREMDataMgr.ModelErrorResponseMedium));

                result = new Curve(AREMDataMgr.ModelErrorResponseMedium.Length);
                result.TransferValuesIn(AREMDataMgr.Frequencies, AREMDataMgr.ModelErrorResponseMedium);                
            }
                
            return result;
        }

        /// <summary>
        /// I take the advanced rem data manager in the engineering instrument and clear all the arrays of their values, basically resetting the manager.
        /// </summary>
        public override void ClearAdvancedRealEarDataFromAREDataManager()
        {
            // Resets the measured state by reloading from calibration data without first checking
            // availability. It then replaces every _Aid array with zeros and clears all three
            // level flags.
            EngineeringInstrument engInstrument = (EngineeringInstrument)m_dormerexInstrument;
            if (engInstrument == null)
            {
                throw new System.NullReferenceException("Casting the audiology instrument to an engineering instrument failed.");
            }

            IAdvancedREMDataManager AREMDataMgr = engInstrument.FirmwareData.AdvancedREMDataManager;
            if (AREMDataMgr == null)
            {
                throw new System.NullReferenceException("Getting the AdvancedREMDataManager failed.");
            }
           
            // The reload always happens, so the non-_Aid arrays end up however InitFromCalData
            // leaves them.
            var pc = engInstrument.FirmwareData.GetParameterCollection(MemoryTypeID.Mem87);
            AREMDataMgr.InitFromCalData(pc, MemoryTypeID.Mem87, engInstrument.ParamValues);
                    
            // The extra slot matches the leading 0 that GetAidFrequencies adds. For example, 15
            // aid frequencies give 16 entries, so ConvertToCurve pairs the arrays one to one.
            int numFreq = AREMDataMgr.AidFrequencies.Length + 1;

            AREMDataMgr.ModelErrorResponseMedium_Aid = new double[numFreq];
            AREMDataMgr.MeasuredResponse_SoftLevel_Aid = new double[numFreq];
            AREMDataMgr.SoftLevelAvailableFlag = false;
            AREMDataMgr.MeasuredResponse_MediumLevel_Aid = new double[numFreq];
            AREMDataMgr.MediumLevelAvailableFlag = false;
            AREMDataMgr.MeasuredResponse_LoudLevel_Aid = new double[numFreq];
            AREMDataMgr.LoudLevelAvailableFlag = false;
        }

        /// <summary>
        /// Stores display-SPL curves in the manager as dBFS values, one curve per input level. It
        /// writes only to the manager and does not touch the firmware;
        /// PushAREDataManagerIntoFirmware does that separately.
        /// </summary>
        public override void PushAdvancedRealEarResponsesIntoAREDataManager(IEnumerable<KeyValuePair<InputLevel, Curve>> ARECurves, Dictionary<string, Curve> curveTracker)
        {
            if (ARECurves == null)
            {
                throw new System.ArgumentNullException("ARECurves");
            }

            IAdvancedREMDataManager mgr = this.GetInitializedAREMDataManager();

            int numFreq = mgr.Frequencies.Length;

            //start with initializing all available flags to false and create array with proper memory length.            
            mgr.MeasuredResponse_SoftLevel = new double[numFreq];
            // All three levels are cleared before the loop. A level missing from ARECurves
            // therefore ends up with a zero-filled array and its flag false, rather than keeping
            // older data.
            mgr.SoftLevelAvailableFlag = false;

            mgr.MeasuredResponse_MediumLevel = new double[numFreq];
            mgr.MediumLevelAvailableFlag = false;

            mgr.MeasuredResponse_LoudLevel = new double[numFreq];
            mgr.LoudLevelAvailableFlag = false;

            // Levels are processed in the order they are enumerated. If an unsupported level turns
            // up partway through, the levels already stored keep their data and flags when the
            // exception is thrown.
            foreach (var kvp in ARECurves)
            {
                // The fitting MDA turns the level enum into a numeric ARE input level, which is
                // then passed to the conversion.
                int inputLevel = ((IFittingMdaV1)this.m_dormerexInstrument.FittingMDA).GetAREInputLevelFromEnum(kvp.Key);

                //only want to keep track of the average tracker curve
                Dictionary<string, Curve> dummyTracker =
                    (kvp.Key == InputLevel.Average) ? curveTracker : new Dictionary<string, Curve>();                


                //fill in curve and convert input curve to dBFS.
                Curve temp = new Curve(kvp.Value.Values.Count());
                // The incoming curve is copied key by key, so the conversion never changes the
                // caller's curve.
                temp.TransferValuesIn(kvp.Value.Keys.ToArray(), kvp.Value.Values.ToArray());
                // For the average level the caller's tracker gets the conversion keys through Add,
                // so it must not already hold them. Other levels log into a new, discarded
                // dictionary.
                temp = ConvertFromDisplaytodBFS(temp, inputLevel, dummyTracker);

                // Only Soft, Average and Loud are accepted; any other InputLevel, such as
                // MaxOutput, raises ArgumentException.
                switch (kvp.Key)
                {
                    case InputLevel.Soft:
                        mgr.MeasuredResponse_SoftLevel = temp.Values.ToArray();
                        mgr.SoftLevelAvailableFlag = true;
                        break;
                    case InputLevel.Average:
                        mgr.MeasuredResponse_MediumLevel = temp.Values.ToArray();
                        mgr.MediumLevelAvailableFlag = true;

                        // These tracker writes use the indexer, so they overwrite earlier entries.
                        // The _Aid curve shows whatever the manager already holds, because this
                        // method never writes the _Aid arrays.
                        curveTracker["MeasuredResponse_MediumLevel"] = ConvertToCurve(mgr.Frequencies, mgr.MeasuredResponse_MediumLevel);
                        curveTracker["MeasuredResponse_MediumLevel_Aid"] = ConvertToCurve(GetAidFrequencies(mgr), mgr.MeasuredResponse_MediumLevel_Aid);

                        break;
                    case InputLevel.Loud:
                        mgr.MeasuredResponse_LoudLevel = temp.Values.ToArray();
                        mgr.LoudLevelAvailableFlag = true;
                        break;                    
                    default:
                        throw new System.ArgumentException("Invalid CurveInputLevel");             
                }
            }
        }

        /// <summary>
        /// Stores the model error values unchanged as the medium-level model error. No unit
        /// conversion is applied and no availability flag is changed.
        /// </summary>
        public override void PushAdvancedRealEarModelErrorIntoAREDataManager(Curve modelError, Dictionary<string, Curve> curveTracker)
        {
            if (modelError == null)
            {
                throw new System.ArgumentNullException("modelError");
            }

            IAdvancedREMDataManager mgr = this.GetInitializedAREMDataManager();

            // All three tracker writes here use Add. The tracker must not already hold "Model
            // Error", "ModelErrorResponseMedium" or "ModelErrorResponseMedium_Aid", for example
            // from an earlier GetAdvancedRealEarModelErrorFromAREDataManager on the same
            // dictionary.
            curveTracker.Add("Model Error", modelError.Clone() as Curve);

            // The values are taken in the curve's key order, and the keys are not checked against
            // mgr.Frequencies.
            mgr.ModelErrorResponseMedium = modelError.Values.ToArray();

            curveTracker.Add("ModelErrorResponseMedium", ConvertToCurve(mgr.Frequencies, mgr.ModelErrorResponseMedium));
            curveTracker.Add("ModelErrorResponseMedium_Aid", ConvertToCurve(GetAidFrequencies(mgr), mgr.ModelErrorResponseMedium_Aid));
        }

        #region Nothing should be called externally

        /// <summary>
        /// Function I use to push the ARE data manager into the firmware data. 
        /// I get the calibration parameter collection and push the data manager into it.
        /// </summary>
        public override void PushAREDataManagerIntoFirmware()
        {
            // Writes the manager's current contents into the Mem87 parameter collection, using the
            // instrument's parameter values. The push and modify methods above change only the
            // in-memory manager, so this call is needed for those changes to reach the firmware
            // data.
            IAdvancedREMDataManager mgr = this.GetInitializedAREMDataManager();

            EngineeringInstrument engInstrument = (EngineeringInstrument)m_dormerexInstrument;

            var prms = engInstrument.FirmwareData.GetParameterCollection(MemoryTypeID.Mem87);
            mgr.UpdateAdvancedREMData(prms, MemoryTypeID.Mem87, engInstrument.ParamValues);
        }

        /// <summary>
        /// Public function I use to overwrite the current advanced rem data manager in the engineering instrument.
        /// To use this function, one needs an instance of the AdvancedREMDataManager, manipulate it as seen fit, and then operate the function.
        /// </summary>
        public override void ReInitializeAREDataManager()
        {
            // Reloads the manager from the Mem87 calibration data every time it is called. Any
            // in-memory changes not yet pushed are replaced by what the parameters hold.
            IAdvancedREMDataManager mgr = this.GetInitializedAREMDataManager();

            EngineeringInstrument engInstrument = (EngineeringInstrument)m_dormerexInstrument;

            var prms = engInstrument.FirmwareData.GetParameterCollection(MemoryTypeID.Mem87);
            mgr.InitFromCalData(prms, MemoryTypeID.Mem87, engInstrument.ParamValues);
        }

        #endregion Nothing should be called externally

        /// <summary>
        /// Shared by the push and firmware methods. It runs the same two null checks as the
        /// accessors, and loads calibration data only when the medium-level response array is null.
        /// </summary>
        private IAdvancedREMDataManager GetInitializedAREMDataManager()
        {
            EngineeringInstrument ei = (EngineeringInstrument)this.m_dormerexInstrument;
            if (ei == null)
            {
                throw new System.NullReferenceException("Casting the audiology instrument to an engineering instrument failed.");
            }

            IAdvancedREMDataManager mgr = ei.FirmwareData.AdvancedREMDataManager;
            if (mgr == null)
            {
                throw new System.NullReferenceException("Getting the AdvancedREMDataManager failed.");
            }

            // This test differs from the AdvancedREMResponseDataAvailable flag used by the
            // getters. A manager whose medium array is already allocated is returned as it is.
            if (mgr.MeasuredResponse_MediumLevel == null)
            {
                var prms = ei.FirmwareData.GetParameterCollection(MemoryTypeID.Mem87);        
                mgr.InitFromCalData(prms, MemoryTypeID.Mem87, ei.ParamValues);
            }
            return mgr;
        }

        #endregion " main routines to get data from engineering to send to the mda "

        #region " helper functions "
        /// <summary>
        /// This will add the transformation for dBFS to take place of the Foundation Transform.
        /// </summary>
        /// <param name="inputCurve">The Curve being dealt with.</param>
        /// <param name="inputLevel">The input level that this curve has been generated at.</param>
        /// <returns>The Curve with the recently added transformation which will convert the curve from dBFS to SPL.</returns>
        private Curve ConvertFromdBFStoDisplay(Curve inputCurve, int inputLevel)
        {
            // Convenience overload that logs the conversion steps into a new dictionary the caller
            // never sees.
            return ConvertFromdBFStoDisplay(inputCurve, inputLevel, new Dictionary<string,Curve>());
        }

        /// <summary>
        /// Works on a copy of the input. It logs each intermediate curve into curveTracker with
        /// Add, so the tracker must start without any of these step keys.
        /// </summary>
        private Curve ConvertFromdBFStoDisplay(Curve inputCurve, int inputLevel, Dictionary<string,Curve> curveTracker)
        {
            Curve curveToWorkWith = new Curve(inputCurve.Keys);
            curveToWorkWith.Copy(inputCurve);

            Curve inputSensitivity = this.GetInputSensitivity();
            Curve tubeAttenuation = this.m_dormerexInstrument.Model.GetTubeAttenuationFactor();
            
            Curve hundredHzTransferFunction = TatraCorrections.Get100HzToThirdOctaveBandwidthConversionTransferFunction();

            curveTracker.Add("InputSensitivity", inputSensitivity.Clone() as Curve);
            curveTracker.Add("TubeAttenuationFactor", tubeAttenuation.Clone() as Curve);
            curveTracker.Add("100Hz->ThirdOctave", hundredHzTransferFunction.Clone() as Curve);
            curveTracker.Add("FS", curveToWorkWith.Clone() as Curve);

            // Worked example at one frequency: FS −40, input sensitivity −70, tube attenuation 2
            // and band conversion 5 give −40 + 70 − 2 + 5 = 33 dB SPL.
            curveToWorkWith.SubtractCurve(inputSensitivity);
            curveTracker.Add("FS - InputSensitivity", curveToWorkWith.Clone() as Curve);
            curveToWorkWith.SubtractCurve(tubeAttenuation);
            curveTracker.Add("FS - InputSensitivity - Tube Attenuation", curveToWorkWith.Clone() as Curve);

            curveToWorkWith.AddCurve(hundredHzTransferFunction);
            curveTracker.Add("SPL = FS - InputSensitivity - Tube Attenuation + 100Hz->ThirdOctave", curveToWorkWith.Clone() as Curve);

            return curveToWorkWith;
        }

        /// <summary>
        /// Exact inverse of ConvertFromdBFStoDisplay, using the same three correction curves with
        /// opposite signs. Continuing the example above, 33 − 70 + 2 − 5 returns −40 dBFS.
        /// </summary>
        private Curve ConvertFromDisplaytodBFS(Curve inputCurve, int inputLevel, Dictionary<string, Curve> curveTracker)
        {
            Curve curveToWorkWith = new Curve(inputCurve.Keys);
            curveToWorkWith.Copy(inputCurve);

            Curve inputSensitivity = this.GetInputSensitivity();
            Curve tubeAttenuation = this.m_dormerexInstrument.Model.GetTubeAttenuationFactor();

            Curve hundredHzTransferFunction = TatraCorrections.Get100HzToThirdOctaveBandwidthConversionTransferFunction();

            curveTracker.Add("InputSensitivity", inputSensitivity.Clone() as Curve);
            curveTracker.Add("TubeAttenuationFactor", tubeAttenuation.Clone() as Curve);
            curveTracker.Add("100Hz->ThirdOctave", hundredHzTransferFunction.Clone() as Curve);
            curveTracker.Add("SPL", curveToWorkWith.Clone() as Curve);

            // The order of steps mirrors the forward conversion backwards. Since each step is a
            // per-frequency add or subtract, the final values would be the same in any order, but
            // the logged intermediate curves would differ.
            curveToWorkWith.AddCurve(inputSensitivity);
            curveTracker.Add("SPL + InputSensitivity", curveToWorkWith.Clone() as Curve);
            curveToWorkWith.AddCurve(tubeAttenuation);
            curveTracker.Add("SPL + InputSensitivity + Tube Attenuation", curveToWorkWith.Clone() as Curve);

            curveToWorkWith.SubtractCurve(hundredHzTransferFunction);
            curveTracker.Add("FS = SPL + InputSensitivity + Tube Attenuation - 100Hz->ThirdOctave", curveToWorkWith.Clone() as Curve);

            return curveToWorkWith;
        }

        /// <summary>
        /// Builds the microphone input sensitivity at the manager's frequencies. It takes the
        /// model's expected 9 cc response to an 80 dB input, then subtracts the Mem86 MicResponse
        /// calibration value entry by entry.
        /// </summary>
        private Curve GetInputSensitivity()
        {
            EngineeringInstrument engInstrument = (EngineeringInstrument)this.m_dormerexInstrument;

            IAdvancedREMDataManager AREMDataMgr = engInstrument.FirmwareData.AdvancedREMDataManager;
            if (AREMDataMgr == null)
            {
                throw new System.NullReferenceException("Getting the AdvancedREMDataManager failed.");
            }

            Curve result = new Curve(AREMDataMgr.Frequencies.Length);

            // The SortedList returns values in ascending frequency order, so index i below lines
            // up with the i-th lowest frequency.
            SortedList<int, double> inputSensitivityCurve = engInstrument.Model.CalculateResponse(ModelCalculationType.ExpectedMeasured9ccInput, StimulisMode.OutputWithGain80dBInputLevel, 0, new Curve(AREMDataMgr.Frequencies));

            double[] inputSensitivityArray = inputSensitivityCurve.Values.ToArray();

            //Adjust 9cc stimulus responses so it looks spl-ish 
            for (int i = 0; i < inputSensitivityArray.Length; i++)
            {
                // MicResponse is read by position. Entry i of the Mem86 array is assumed to belong
                // to the i-th frequency of the manager.
                double correction = engInstrument.GetParamValue(MemoryTypeID.Mem86, ParamIdentifier.MicResponse, i);
                inputSensitivityArray[i] -= correction;
            }

            result.TransferValuesIn(inputSensitivityCurve.Keys.ToArray(), inputSensitivityArray);

            return result;
        }

        /// <summary>
        /// Example: aid frequencies [250, 500] become [0, 250, 500]. The _Aid arrays are sized to
        /// this longer list.
        /// </summary>
        private static int[] GetAidFrequencies(IAdvancedREMDataManager AREMDataMgr)
        {
            int[] freq = AREMDataMgr.AidFrequencies;
            int[] result = new int[freq.Length + 1];
            result[0] = 0;
            for (int i = 0; i < freq.Length; i++)
            {
                result[i + 1] = freq[i];
            }
            return result;
        }

        /// <summary>
        /// Pairs freqs[i] with values[i]. The curve is sized by values, so both arrays are expected
        /// to have the same length.
        /// </summary>
        private static Curve ConvertToCurve(int[] freqs, double[] values)
        {           
            Curve output = new Curve(values.Length);
            output.TransferValuesIn(freqs, values);
            return output;
        }
        #endregion " helper functions "

        #region GetMSGCurvesFromMemoryRegion
        /// <summary>
        /// Appropriate for when a call to the Engineering layer is responsible for fetching and writing the memory12 data to the instrument.
        /// </summary>
        /// <param name="MSGCurves">Output buffer passed into the function.</param>        
        public override void GetMSGCurvesFromMemoryRegion(Curve[] MSGCurves)
        {
            // Fills the first six slots of the caller's array, one curve per acoustic element the
            // instrument returns at the MSG frequencies. Both the array and the element list need
            // at least six entries.
            EngineeringInstrument engInstrument = (EngineeringInstrument)m_dormerexInstrument;

            if (engInstrument == null)
            {
                const string message =
                    "DORMEREXModelAdapter requires that the DORMEREXInstrument.EngineeringInstrument be set before passing the DORMEREXInstrument into the DORMEREXModelAdapter constructor.";
                throw new AudiologyException(message);
            }

            List<ModelElements> elements = engInstrument.GetAcousticCurvesFromMemoryRegion(this.MSGFrequencies);

            MSGCurves[0] = BuildMSGCurveFromModelElements(elements[0], null);
            MSGCurves[1] = BuildMSGCurveFromModelElements(elements[1], null);
            MSGCurves[2] = BuildMSGCurveFromModelElements(elements[2], null);
            MSGCurves[3] = BuildMSGCurveFromModelElements(elements[3], null);
            MSGCurves[4] = BuildMSGCurveFromModelElements(elements[4], null);
            MSGCurves[5] = BuildMSGCurveFromModelElements(elements[5], null);
        }

        /// <summary>
        /// Sixteen fixed frequencies from 200 to 7500 Hz. The array is created on the first read
        /// and the same instance is returned after that.
        /// </summary>
        public override int[] MSGFrequencies
        {
            get { return m_msgFrequencies ?? (m_msgFrequencies = new[] { 200, 500, 1000, 1500, 2000, 2500, 3000, 3500, 4000, 4500, 5000, 5500, 6000, 6500, 7000, 7500 }); }
        }
        #endregion GetMSGCurvesFromMemoryRegion

        #region PerformModelCalculation

        /// <summary>
        /// Runs each input level on its own, then post-processes all levels together. The order of
        /// those steps matters: smoothing replaces results, so the overlap correction has to come
        /// after it to compare the final curves.
        /// </summary>
        public override Dictionary<int, CurveCalculation> PerformModelCalculation(ModelCalculation modelCalculation, AudiologyMetadata metadata)
        {
            var inputCalculations = new Dictionary<int, CurveCalculation>();
            var resultCalculations = new Dictionary<int, CurveCalculation>();
            var canSoftLevelBeRaisedBy5AndStayBelowModerateLevel = true;
            // The soft-raise check uses the first two input levels in the order they are listed.
            // With one level or none, it stays true.
            if (modelCalculation.InputLevels.Count() > 1)
            {
                var lowerInputLevel = modelCalculation.InputLevels.First();
                var higherInputLevel = modelCalculation.InputLevels.ElementAt(1);
                canSoftLevelBeRaisedBy5AndStayBelowModerateLevel =
                    Corrections.CanSoftLevelBeRaisedBy5AndStayBelowModerateLevel(lowerInputLevel, higherInputLevel);
            }

            // Each level's pair is stored under its numeric input level. The input curves are only
            // used by LimitByMaxOutputAndConvertToGain.
            foreach (var inputLevel in modelCalculation.InputLevels)
            {
                var inputAndResultCurves =
                    PerformModelCalculation(modelCalculation, metadata, inputLevel, canSoftLevelBeRaisedBy5AndStayBelowModerateLevel);
                inputCalculations[inputLevel] = inputAndResultCurves.Input;
                resultCalculations[inputLevel] = inputAndResultCurves.Output;
            }

            //Ensure curve behaves monotonically.  
            this.LimitByMaxOutputAndConvertToGain(
                modelCalculation, metadata, inputCalculations, resultCalculations, this.TatraTransformationsInstance);

            //Smooth Curves if Necessary
            this.PerformModelSmoothing(resultCalculations, modelCalculation);

            //Check to ensure different inputLevels do not overlap
            CorrectAnyCurveOverlap(resultCalculations, modelCalculation);

            return resultCalculations;
        }

        /// <summary>
        /// Forces the level curves into order at every frequency. For Output calculations this
        /// means soft ≤ average ≤ loud; for other types it means loud ≤ average ≤ soft. A clipped
        /// curve replaces that level's result as a labelled calculation.
        /// </summary>
        private void CorrectAnyCurveOverlap(Dictionary<int, CurveCalculation> resultCalculations, ModelCalculation modelCalculation)
        {
            if (resultCalculations == null || resultCalculations.Count == 1)
            {
                //Nothing overlaps in a single curve.
                return;
            }

            if (!TatraModelAdaptor.UseReducedPointSmoothing || !modelCalculation.ApplyDisplaySmoothing 
                || !SDKAppSettings.AudiologyApplyModelDisplaySmoothing)
            {
                //If we are not using Reduced Point smoothing, the curves should be fine, so bail out of here.
                return;
            }

            // FirstOrDefault returns 0 when no input level maps to a category, and a 0 below means
            // that level is treated as absent.
            var softInputLevel = modelCalculation.InputLevels.Where(i => Corrections.DetermineInputLevel(i) == InputLevel.Soft).FirstOrDefault();
            var avgInputLevel = modelCalculation.InputLevels.Where(i => Corrections.DetermineInputLevel(i) == InputLevel.Average).FirstOrDefault();
            var loudInputLevel = modelCalculation.InputLevels.Where(i => Corrections.DetermineInputLevel(i) == InputLevel.Loud).FirstOrDefault();

            // If a level has a nonzero value but is missing from resultCalculations, the
            // dictionary lookup throws.
            var softCurve = softInputLevel == 0 ? null : resultCalculations[softInputLevel].GetResult();
            var avgCurve = avgInputLevel == 0 ? null : resultCalculations[avgInputLevel].GetResult();
            var loudCurve = loudInputLevel == 0 ? null : resultCalculations[loudInputLevel].GetResult();

            var sl5dBLimited = false;
            var avgSet5dBLimited = false;
            var loudLimited = false;        
            // For output, average is clipped to loud first and soft is clipped to the clipped
            // average. Example: at 1 kHz loud 92, average 95, soft 96 become average 92 and soft
            // 92.
            if (modelCalculation.CalculationType == AudiologyModelCalculationType.Output)
            {
                if (avgCurve != null && loudCurve != null && avgCurve.Keys.Count == loudCurve.Keys.Count)
                {
                    foreach (var k in avgCurve.Keys.ToArray().Where(k => avgCurve[k] > loudCurve[k]))
                    {
                        avgCurve[k] = loudCurve[k];
                        avgSet5dBLimited = true;
                    }
                }

                if (softCurve != null  && avgCurve != null && softCurve.Keys.Count == avgCurve.Keys.Count)
                {
                    foreach (var k in softCurve.Keys.ToArray().Where(k => softCurve[k] > avgCurve[k]))
                    {
                        softCurve[k] = avgCurve[k];
                        sl5dBLimited = true;
                    }
                }
            }
            else
            {
                // For gain-type results the order is reversed, because louder inputs should get no
                // more gain. Example: soft 30, average 33, loud 35 become average 30 and loud 30.
                if (avgCurve != null && softCurve != null && avgCurve.Keys.Count == softCurve.Keys.Count)
                {
                    foreach (var k in avgCurve.Keys.ToArray().Where(k => avgCurve[k] > softCurve[k]))
                    {
                        avgCurve[k] = softCurve[k];
                        avgSet5dBLimited = true;
                    }
                }

                if (loudCurve!= null && avgCurve != null && loudCurve.Keys.Count == avgCurve.Keys.Count)
                {
                    foreach (var k in loudCurve.Keys.ToArray().Where(k => loudCurve[k] > avgCurve[k]))
                    {
                        loudCurve[k] = avgCurve[k];
                        loudLimited = true;
                    }
                }
            }
            // A level's result is replaced only if at least one of its points was lowered.
            // Untouched levels keep their original calculation.
            if (loudLimited)
            {
                resultCalculations[loudInputLevel].SetResult(
                    new FixedFrequencySetCurveCalculation(loudCurve, "Loud Overlap limiting"));
            }
            if (avgSet5dBLimited)
            {
                resultCalculations[avgInputLevel].SetResult(
                    new FixedFrequencySetCurveCalculation(avgCurve, "Moderate Overlap limiting"));
            }
            if (sl5dBLimited)
            {
                resultCalculations[softInputLevel].SetResult(
                    new FixedFrequencySetCurveCalculation(softCurve, "Soft Overlap limiting"));
            }
        }

        /// <summary>
        /// Cached enum value, where 0 means it has not been read yet. It is loaded on the first
        /// access and kept for the life of the process; ResetSmoothingState leaves it alone.
        /// </summary>
        private static SmoothingAlgorithm _smoothingAlgorithmKey;
        public static SmoothingAlgorithm SmoothingAlgorithmKey
        {
            get
            {
                // A missing setting or one that does not parse falls back to Akima. The parse
                // ignores case, so "linear" selects Linear.
                if (_smoothingAlgorithmKey == 0)
                {
                    var setting = SDKAppSettings.GetAppSettingFromAnywhere("SmoothingAlgorithm");
                    if (string.IsNullOrEmpty(setting))
                    {
                        _smoothingAlgorithmKey = SmoothingAlgorithm.Akima;
                    }
                    else
                    {
                        SmoothingAlgorithm tmp;
                        _smoothingAlgorithmKey = Enum.TryParse(setting, true, out tmp) ? tmp : SmoothingAlgorithm.Akima;
                    }
                }
                return _smoothingAlgorithmKey;
            }
        }

        /// <summary>
        /// Null until the first read. A missing setting defaults to true.
        /// </summary>
        private static bool? _useReducedPointSmoothing = null;
        public static bool UseReducedPointSmoothing
        {
            get
            {
                if (_useReducedPointSmoothing == null)
                {
                    var setting = SDKAppSettings.GetAppSettingBool("UseReducedPointSmoothing");
                    _useReducedPointSmoothing = setting ?? true;
                }
                return _useReducedPointSmoothing.Value;
            }
        }

        /// <summary>
        /// Derived from a setting with the opposite meaning. Absent or false gives true, and only
        /// an explicit true for Disable3rdOctaveSmoothing gives false.
        /// </summary>
        private static bool? _use3rdOctaveSmoothing = null;
        public static bool Use3rdOctaveSmoothing
        {
            get
            {
                if (_use3rdOctaveSmoothing == null)
                {
                    var setting = SDKAppSettings.GetAppSettingBool("Disable3rdOctaveSmoothing");
                    _use3rdOctaveSmoothing = !setting.HasValue || !setting.Value;
                }
                return _use3rdOctaveSmoothing.Value;
            }
        }

        /// <summary>
        /// Clears the two cached booleans so the next read looks at the settings again; the
        /// smoothing algorithm stays cached.
        /// </summary>
        public static void ResetSmoothingState()
        {
            _useReducedPointSmoothing = null;
            _use3rdOctaveSmoothing = null;
        }

        /// <summary>
        /// Reduced-point smoothing samples each curve at a few firmware channel points and redraws
        /// it through them. It runs only when the global setting, the calculation's flag and the
        /// SDK display setting are all on.
        /// </summary>
        protected virtual void PerformModelSmoothing(Dictionary<int, CurveCalculation> resultCalculations, ModelCalculation modelCalculation)
        {
            if (!TatraModelAdaptor.UseReducedPointSmoothing || !modelCalculation.ApplyDisplaySmoothing || !SDKAppSettings.AudiologyApplyModelDisplaySmoothing)
            {
                return;
            }

            var frequencyCount = this.m_dormerexInstrument.Model.FrequencySetProvider.FrequencyCount;
            var standardCurveFrequenciesCount = this.m_dormerexInstrument.Model.FrequencySetProvider.ModeledResponseFrequencies.Count();
            // A full-resolution calculation that asks for caching stores a clone of every
            // non-MaxOutput result. Reduced-frequency calculations read these clones later, so the
            // full run has to happen first; otherwise the lookup further down throws.
            if (modelCalculation.CacheEngineeringResult && modelCalculation.Frequencies.Count() == frequencyCount)
            {
                var curves = resultCalculations.Where(calculation => Corrections.DetermineInputLevel(calculation.Key) != InputLevel.MaxOutput)
                    .ToDictionary(calculation => calculation.Key,
                    calculation => calculation.Value.GetResult().CloneCurve());

                // If every level is MaxOutput, nothing is cached and smoothing ends here.
                if (!curves.Any())
                {
                    return;
                }

                modelCalculation.CachedCalculationCurves = curves;
            }

            foreach (var inputLevel in modelCalculation.InputLevels)
            {
                // MaxOutput is skipped because its calculation already interpolates across all
                // frequencies.
                if (Corrections.DetermineInputLevel(inputLevel) == InputLevel.MaxOutput)
                {
                    continue;   //It is already smooth.  We are interpolating to all frequencies hence it is the same at the single measured freqeuncies.
                }

                var calculation = resultCalculations[inputLevel];

                var outputResponse = calculation.GetResult();
                // Full-resolution results are smoothed directly. Reduced ones are first spread
                // over the cached full curve so the smoothing has the whole frequency range to
                // work with.
                var usesAllFrequencies = modelCalculation.Frequencies.Count() >= frequencyCount;
                Curve outputResponsesReducedPointFrequencies;
                if (usesAllFrequencies)
                {
                    outputResponsesReducedPointFrequencies = outputResponse;
                }
                else
                {
                    // The calculated values are spread to the calculation's frequencies with
                    // constant extension and copied over the cached full curve. Frequencies not
                    // covered keep their cached values.
                    var cachedCurve = modelCalculation.CachedCalculationCurves[inputLevel];
                    var tmp = Curve.SpectralConvert(outputResponse, modelCalculation.Frequencies, Framework.ExtensionMethod.Constant);
                    cachedCurve.CopyValuesFrom(tmp);
                    outputResponsesReducedPointFrequencies = cachedCurve.CloneCurve();
                }

                var reducedPointFrequencies = this.GetReducedPointFrequencies(modelCalculation);
                // The curve is sampled at 100 Hz, the firmware channel centres and the product
                // bandwidth, with linear extension past the ends.
                var reducedValuesCurve = Curve.SpectralConvert(outputResponsesReducedPointFrequencies, reducedPointFrequencies, Framework.ExtensionMethod.Linear);
                
                var smoothingAlgorithm = SmoothingAlgorithmKey;
                
                // Any setting other than Linear, including the Akima default, uses the Akima path.
                var smoothed = 
                    smoothingAlgorithm == SmoothingAlgorithm.Linear
                    ? MakeLinearCurve(reducedValuesCurve, outputResponsesReducedPointFrequencies)
                    : MakeAkimaCurve(reducedValuesCurve, outputResponsesReducedPointFrequencies);

                Curve result;
                if (usesAllFrequencies)
                {
                    result = smoothed;
                }
                else
                {
                    // Reduced calculations copy the smoothed values back onto their requested
                    // output frequencies only.
                    result = new Curve(modelCalculation.OutputFrequencies);
                    result.CopyValuesFrom(smoothed);
                }

                calculation.SetResult(new FixedFrequencySetCurveCalculation(result, "Apply Reduced Point Smoothing"));
            }
        }

        /// <summary>
        /// Keeps the reduced points as they are and marks every other frequency of the target curve
        /// with −32767 before InteroplateMissing. The result covers both sets of keys.
        /// </summary>
        private static Curve MakeLinearCurve(Curve reducedValuesCurve, Curve smoothed)
        {
            var linear = new Curve(
                reducedValuesCurve.Keys.ToArray(),
                reducedValuesCurve.Values.ToArray());
            // The filter only adds frequencies that are not already present, so a reduced point
            // that also appears in the target set keeps its value.
            foreach (var f in smoothed.Keys.Where(f => !linear.ContainsKey(f)))
            {
                linear.Add(f, -32767);
            }
            linear.InteroplateMissing();

            return linear;
        }

        /// <summary>
        /// Interpolates the reduced points onto the target frequencies with Akima, with linear
        /// extension at both ends. It then fades into a plain linear interpolation at high
        /// frequencies.
        /// </summary>
        private static Curve MakeAkimaCurve(Curve reducedValuesCurve, Curve smoothed)
        {
            var akimaConversionResults = SpectralConverter.ConvertFrequencySet(
                reducedValuesCurve.Keys.ToArray(),
                reducedValuesCurve.Values.ToArray(),
                smoothed.Keys.ToArray(),
                InterpolationMethod.Akima,
                ExtensionMethod.Linear,
                ExtensionMethod.Linear);

            // This is the same linear curve MakeLinearCurve builds, used here as the
            // high-frequency reference.
            var linear = new Curve(reducedValuesCurve.Keys.ToArray(), reducedValuesCurve.Values.ToArray());
            foreach (var f in smoothed.Keys.Where(f => !linear.ContainsKey(f)))
            {
                linear.Add(f, -32767);
            }
            linear.InteroplateMissing();

            var frequencies = smoothed.Keys.ToArray();

            for (var index = 0; index < frequencies.Length; ++index)
            {
                var result = akimaConversionResults[index];
                // At or above 9400 Hz only the linear value is used; at 8100 Hz or below only
                // Akima is used.
                if (frequencies[index] >= 9400)
                {
                    result = linear[frequencies[index]];
                }
                else if (frequencies[index] > 8100)
                {
                    // Between 8100 and 9400 Hz the weights change linearly. For example, 8750 Hz
                    // gives 650 / 1300 = 0.5, so the result is half Akima and half linear.
                    var fractionalInterpolation = (frequencies[index] - 8100) / 1300.0;
                    var fractionalAkima = 1.0 - fractionalInterpolation;
                    result = result * fractionalAkima + linear[frequencies[index]] * fractionalInterpolation;
                }
                akimaConversionResults[index] = result;
            }

            return new Curve(smoothed.Keys.ToArray(), akimaConversionResults);
        }

        /// <summary>
        /// Example: channel centres 250, 500 and 1000 up to 7500 with an 8000 Hz bandwidth give
        /// [100, 250, 500, 1000, …, 7500, 8000]. Centres above the bandwidth are dropped.
        /// </summary>
        private int[] GetReducedPointFrequencies(ModelCalculation modelCalculation)
        {
            var freqSetProvider = this.m_dormerexInstrument.Model.FrequencySetProvider;
            var firmwareFrequencies = freqSetProvider.FirmwareChannelCenterFrequencies
                .Where(f => f <= freqSetProvider.ProductBandwidth)
                .OrderBy(f => f);
            
            var reducedPointFrequencies = new List<int>();
            reducedPointFrequencies.Add(100);
            reducedPointFrequencies.AddRange(firmwareFrequencies.ToList());
            reducedPointFrequencies.Add(freqSetProvider.ProductBandwidth);

            return reducedPointFrequencies.ToArray();
        }

        /// <summary>
        /// Handles one input level through these steps: instrument output, then all-frequency
        /// interpolation, then optional real-ear corrections, then model changes and display
        /// smoothing. Only after all of that is the result cut down to the output frequencies.
        /// </summary>
        private InputAndOutputCurveCalculation PerformModelCalculation(ModelCalculation modelCalculation, AudiologyMetadata metadata, int inputLevel, bool canSoftLevelBeRaisedBy5AndStayBelowModerateLevel)
        {
            CurveCalculation outputCalculation = FixedFrequencySetCurveCalculation.CreateResponseCalculation(inputLevel, modelCalculation.InputStimulus);

            ITatraModelCalculation calculation;
            // MaxOutput levels use the firmware-channel max-output model. Every other level uses
            // the non-max-output model, built with the soft-raise decision.
            if (Corrections.DetermineInputLevel(inputLevel) == InputLevel.MaxOutput)
            {
                calculation = this.GetMaxOutputTatraModelCalculation();
            }
            else
            {
                calculation = new NonMaxOutputTatraModelCalculation(this.m_dormerexInstrument, modelCalculation,
                    inputLevel, metadata, this.m_dormerexInstrument.Model.FrequencySetProvider, 
                    canSoftLevelBeRaisedBy5AndStayBelowModerateLevel);
            }

            //Calculate to instrument level.
            calculation.CalculateToInstrumentOutput(outputCalculation, modelCalculation, metadata);

            //Interpolate to all frequencies.
            calculation.InterpolateToAllFrequencies(outputCalculation, modelCalculation.Frequencies);

            if (modelCalculation.Coupler == Coupler.Zc) //Coupler is RealEar (ZC is a historical name for RECD measured at the plane of the occluded eardrum)
            {
                this.ApplyRealEarOutputCorrections(outputCalculation, modelCalculation, metadata, calculation.GetInputForDirectPath(modelCalculation.Frequencies));
            }

            // Smoothing runs on the full frequency set after any real-ear corrections, so those
            // corrections are smoothed as well.
            this.ApplyResponseSmoothing(calculation, outputCalculation, modelCalculation, metadata);

            //Reducing the Output Frequencies is the last thing we do. 
            //i.e. Everything else is done at the full set of frequencies
            //All calculations from this point on will have N=frequencies-used.
            outputCalculation.SetOutputFrequencies(modelCalculation.OutputFrequencies);
            return new InputAndOutputCurveCalculation()
            {
                    Input = calculation.CreateInputCalculationForConversionToGain(modelCalculation, metadata),
                    Output = outputCalculation
            };
        }
          
        /// <summary>
        /// Model changes are applied before display smoothing, so the smoothing works on the
        /// changed curve.
        /// </summary>
        protected virtual void ApplyResponseSmoothing(ITatraModelCalculation tatraModelCalculation,
            CurveCalculation outputCalculation,
            ModelCalculation modelCalculation,
            AudiologyMetadata metadata)
        {
            tatraModelCalculation.ApplyModelModifications(outputCalculation, modelCalculation, metadata);
            tatraModelCalculation.ApplyDisplaySmoothing(outputCalculation, modelCalculation);                
        }

        /// <summary>
        /// Model points span firmware channel centres with edge points at 100 and 8000 Hz.
        /// GetMaxOutputOCLDisplayCurve removes those edges again for display.
        /// </summary>
        protected virtual MaxOutputTatraModelCalculation GetMaxOutputTatraModelCalculation()
        {
                int[] maxOutputFrequencies = this.m_dormerexInstrument.Model.FrequencySetProvider.FirmwareChannelCenterFrequencies;
                return new MaxOutputTatraModelCalculation(this.m_dormerexInstrument, maxOutputFrequencies, 100, 8000);
        }

        #endregion PerformModelCalculation

        /// <summary>
        /// This cast is valid because the constructor always passes a TatraTransformations to the
        /// base class.
        /// </summary>
        private TatraTransformations TatraTransformationsInstance
        {
            get
            {
                return (TatraTransformations)this.Transformation;
            }
        }

        #region RealEarOutputCorrections
        /// <summary>
        /// Collects the RECD, REUG and vent-in corrections for the calculation's frequencies. The
        /// vent path is skipped when vent-in data is off or the memory's environment is
        /// non-acoustic.
        /// </summary>
        private void ApplyRealEarOutputCorrections(CurveCalculation outputCalculation, ModelCalculation modelCalculation, AudiologyMetadata metadata, FixedFrequencySetCurve directPathInput)
        {
            CurveCalculation recdCalculation = this.GetRealEarRECDCurveCalculation(metadata, modelCalculation,
                modelCalculation.VentOutDataOff, modelCalculation.Frequencies);

            var reugAndVentInCurves = this.GetReugAndVentInCurves(metadata, modelCalculation, modelCalculation.Frequencies);

            var reugCurve = reugAndVentInCurves.Item1;
            var ventIn = reugAndVentInCurves.Item2;

            ApplyRealEarOutputCorrections(outputCalculation, recdCalculation, directPathInput, reugCurve, ventIn,
                modelCalculation.VentInDataOff || this.IsNonAcousticMemoryEnvironment(modelCalculation.MemoryIndex));
        }

        /// <summary>
        /// Per-instance cache of REUG and vent-in curves; nothing in this class removes its
        /// entries.
        /// </summary>
        private Dictionary<string, Tuple<FixedFrequencySetCurve, FixedFrequencySetCurve>> _reugAndVentInCurveCache = new Dictionary<string, Tuple<FixedFrequencySetCurve, FixedFrequencySetCurve>>();
        private Tuple<FixedFrequencySetCurve, FixedFrequencySetCurve> GetReugAndVentInCurves(AudiologyMetadata metadata, ModelCalculation modelCalculation, int[] frequencies)
        {
            // The key joins the metadata text, the frequency count and the first and last
            // frequency. For example, 64 frequencies from 100 to 8000 Hz add "64_100_8000". The
            // frequencies array must not be empty.
            var key = string.Concat(metadata.ToString(), frequencies.Length, "_", frequencies[0], "_", frequencies[frequencies.Length - 1]);
            if (!_reugAndVentInCurveCache.ContainsKey(key))
            {
                var reugCurve = modelCalculation.GetAndCacheCorrectionCurve("reug", () => this.TatraTransformationsInstance.CorrectAudilogyCurveUsingREUG(metadata)).GetSubset(modelCalculation.Frequencies);
                var ventIn = modelCalculation.GetAndCacheCorrectionCurve("ventin", () => this.TatraTransformationsInstance.GetVentInData(metadata)).GetSubset(modelCalculation.Frequencies);
                var result = new Tuple<FixedFrequencySetCurve, FixedFrequencySetCurve>(reugCurve, ventIn);
                _reugAndVentInCurveCache.Add(key, result);
            }
            return _reugAndVentInCurveCache[key];
        }

        /// <summary>
        /// Builds the RECD calculation with vent-out data optionally disabled. The Velradex plugged
        /// override only affects this call.
        /// </summary>
        private CurveCalculation GetRealEarRECDCurveCalculation(AudiologyMetadata metadata, ModelCalculation modelCalculation, bool noVentOutData, int[] frequencies)
        {
            CurveCalculation result;
            var currentVent = metadata.Vent;
            // Velradex products are modelled as plugged while the RECD is computed. The finally
            // block restores the caller's vent category even if the call throws.
            try
            {
                if (metadata.ProductFamily.IsVelradexProductFamily())
                {
                    metadata.Vent = ModelingVent.Plugged;
                }

                result = this.TatraTransformationsInstance.GetRECD_HA_CurveCalculation(metadata, modelCalculation, noVentOutData, frequencies);
            }
            finally
            {
                metadata.Vent = currentVent;
            }

            return result;
        }

        /// <summary>
        /// The RECD is always added to the output. When vent data applies, a direct path made of
        /// input + REUG + vent-in is formed and combined with the output through AddLinear with 10,
        /// rather than added in dB like the RECD.
        /// </summary>
        protected static void ApplyRealEarOutputCorrections(CurveCalculation outputCalculation, CurveCalculation recdCalculation, FixedFrequencySetCurve directPathInput, FixedFrequencySetCurve reug, FixedFrequencySetCurve ventIn, bool noVentData)
        {
            outputCalculation.Add(recdCalculation);
            if (noVentData)
            {
                return;
            }
            
            // The direct path starts from the input curve and labels its result "Input Stimulus".
            // REUG and vent-in are then added to it before it is merged into the output.
            CurveCalculation directPathCalculation = new FixedFrequencySetCurveCalculation(directPathInput, "Direct Path Input", AnalysisBandwidth.ThirdOctave.ToString());
            directPathCalculation.SetResult(new FixedFrequencySetCurveCalculation(directPathInput, "Input Stimulus"));
            directPathCalculation.Add(new FixedFrequencySetCurveCalculation(reug, "REUG"));
            directPathCalculation.Add(new FixedFrequencySetCurveCalculation(ventIn, "Vent In"));
            outputCalculation.AddLinear(directPathCalculation, 10);
        }

        /// <summary>
        /// The feature check runs first, so GetMemory is not called on instruments without
        /// non-acoustic opaque receiver support.
        /// </summary>
        private bool IsNonAcousticMemoryEnvironment(int memoryIndex)
        {
            return this.m_dormerexInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.NonAcousticOpaqueReceiver) &&
                this.m_dormerexInstrument.GetMemory(memoryIndex).MemoryEnvironment.IsNonAcousticEnvironment();
        }

        /// <summary>
        /// Memory-aware version: the memory's environment decides whether the vent path is left
        /// out.
        /// </summary>
        public override double[] ApplyCorrectionsForRealTimeData(AudiologyMetadata metadata, int memoryIndex, double[] inputLevels, double[] outputLevels)
        {
            return this.ApplyCorrectionsForRealTimeDataInternal(
                metadata, this.IsNonAcousticMemoryEnvironment(memoryIndex), inputLevels, outputLevels);
        }

        /// <summary>
        /// Without a memory index the environment is treated as acoustic, so the vent path is
        /// applied.
        /// </summary>
        public override double[] ApplyCorrectionsForRealTimeData(AudiologyMetadata metadata, double[] inputLevels, double[] outputLevels)
        {
            return this.ApplyCorrectionsForRealTimeDataInternal(metadata, false, inputLevels, outputLevels);
        }

        private double[] ApplyCorrectionsForRealTimeDataInternal(AudiologyMetadata metadata, bool isNonAcousticMemoryEnvironment, double[] inputLevels, double[] outputLevels)
        {
            // Corrections apply only with the Zc coupler. For any other coupler the caller's
            // outputLevels array itself is returned.
            if (this.m_dormerexInstrument.Model.Coupler == Coupler.Zc)
            {
                // inputLevels and outputLevels are paired by position with these frequencies, so
                // each array should have one entry per RTD frequency.
                int[] frequencies = this.RTDFrequencies;
                var recdCalc = new FixedFrequencySetCurveCalculation(new FixedFrequencySetCurve(this.GetRECDCurve(metadata), frequencies), "RECD");
                var inputLevelCurve = new FixedFrequencySetCurve(frequencies, inputLevels);
                var reugCurve = new FixedFrequencySetCurve(this.TatraTransformationsInstance.CorrectAudilogyCurveUsingREUG(metadata), frequencies);
                var ventInCurve = new FixedFrequencySetCurve(this.TatraTransformationsInstance.GetVentInData(metadata), frequencies);
                CurveCalculation outputCalculation = new FixedFrequencySetCurveCalculation(new Curve(frequencies, outputLevels), "RTD Output");

                ApplyRealEarOutputCorrections(outputCalculation, recdCalc, inputLevelCurve, reugCurve, ventInCurve, isNonAcousticMemoryEnvironment);

                return outputCalculation.GetResult().Values.ToArray();
            }
            else
            {
                return outputLevels;
            }
        }

        /// <summary>
        /// Twelve fixed frequencies from 500 to 6000 Hz in 500 Hz steps. Each read creates a new
        /// array.
        /// </summary>
        protected virtual int[] RTDFrequencies
        {
            get { return new int[] { 500, 1000, 1500, 2000, 2500, 3000, 3500, 4000, 4500, 5000, 5500, 6000 }; }
        }

        /// <summary>
        /// Same Velradex plugged-vent override as the RECD calculation above, here for the plain
        /// RECD curve; the caller's vent is put back afterwards.
        /// </summary>
        protected Curve GetRECDCurve(AudiologyMetadata metadata)
        {
            Curve result;
            var currentVent = metadata.Vent;
            try
            {
                if (metadata.ProductFamily.IsVelradexProductFamily())
                {
                    metadata.Vent = ModelingVent.Plugged;
                }

                result = this.TatraTransformationsInstance.CorrectAudilogyCurveUsingRECD(metadata);
            }
            finally
            {
                metadata.Vent = currentVent;
            }

            return result;
        }
        #endregion RealEarOutputCorrections

        #region GetMaxOutputOCLDisplayCurve

        ///<summary>
        ///Returns the Max Output frequency set for display in the ReUG only case.
        /// 18 Frequencies, Edge Frequencies don't match.
        ///</summary>
        public override Curve GetMaxOutputOCLDisplayCurve(int currentMemoryIndex)
        {
            // Uses the same max-output model as the calculation path, with edge points at 100 and
            // 8000 Hz.
            int[] maxOutputFrequencies = this.m_dormerexInstrument.Model.FrequencySetProvider.FirmwareChannelCenterFrequencies;
            var maxOutputCalculation = new MaxOutputTatraModelCalculation(this.m_dormerexInstrument, maxOutputFrequencies, 100, 8000);

            CurveCalculation calculation = maxOutputCalculation.GetPointsForMaxOutputCurveSmoothing(currentMemoryIndex);
            // The RECD and REUG are sampled only at the valid points of the smoothing curve.
            var outputCurve = calculation.GetResult().ValidDataPointCurve();
            int[] frequencies = outputCurve.Keys.ToArray();
            CurveCalculation RECDCalc = new FixedFrequencySetCurveCalculation(
                new FixedFrequencySetCurve(this.GetRECDCurve(this.m_dormerexInstrument.Model.GetAudiologyMetadata()), frequencies), "RECD");
            // Real-ear corrections apply only with the Zc coupler, and they always include the
            // vent path, with noVentData false.
            if (this.m_dormerexInstrument.Model.Coupler == Coupler.Zc)
            {
                var directPathInput = maxOutputCalculation.GetInputForDirectPath(frequencies);

                ApplyRealEarOutputCorrections(calculation, RECDCalc, directPathInput, 
                    new FixedFrequencySetCurve(this.m_dormerexInstrument.Model.GetCurrentlyUsedReugCurve, frequencies), 
                    new FixedFrequencySetCurve(this.m_dormerexInstrument.Model.GetCurrentlyUsedVentInCurve, frequencies), false);
            }

            // The 100 and 8000 Hz edge points are removed so only the channel points remain.
            Curve result = new Curve(calculation.GetResult());
            result.Remove(100);
            result.Remove(8000);

            return result;
        }

        ///<summary>
        /// Vents per acoustic plumbing item tuple for the provided engineering instrument.
        ///</summary>
        public override List<ModelingVent> GetAvailableVentsForARelatedInstrument(int iEngineegingInstrumentId)
        {
            var ventsAvailable = new List<ModelingVent>();

            // Anything other than a Coburn shell throws before any plumbing items are read.
            if (this.m_dormerexInstrument.Definition.AudiologyInstrumentConfig.ShellCode != ShellCode.Coburn)
            {
                //Pls extend the ModelingVent Enum and this function as needed to support the development of this functionality on other devices.
                throw new AudiologyException("The GetAvailableVentsForARelatedInstrument method is only implemented for RICs at this time.");
            }

            // Open items add no vents. Each closed item adds every ModelingVent value except O, so
            // a vent appears once for each closed item.
            foreach (AcousticPlumbingItem acousticPlumbingItem in this.GetAvailableAcousticPlumbingItemsForARelatedInstrument(iEngineegingInstrumentId))
            {
                if(acousticPlumbingItem.IsOpen)
                {
                    continue;
                }  
                foreach (ModelingVent vent in Enum.GetValues(typeof(ModelingVent)))
                {
                    if (vent == ModelingVent.O) continue;
                    // Occluded is also left out for items whose occluded type is Modeled.
                    if (vent == ModelingVent.Occluded && acousticPlumbingItem.OccludedType == OccludedType.Modeled) continue; //leave it out
                    ventsAvailable.Add(vent);
                }
            }
             
            return ventsAvailable;
        }
        #endregion GetMaxOutputOCLDisplayCurve
        #region Acoustic Options

        ///<summary>
        ///This returns AcousticOptions that also have the correct Vent IDs in a given engineering instrument.
        ///</summary>
        public override System.Collections.Generic.IList<IAcousticOption> GetAvailableAcousticOptionsForEngineeringInstrumentIDWithReceiver(int engineeringInstrumentID, Zenrovio.Dormerex.Audiology.Definition.RICReceiverTypeEnum receiver)
        {
            AcousticPlumbingItems acousticPlumbingItems;
            // The current instrument uses its own plumbing items; any other ID uses the items of
            // that related instrument.
            if (this.GetEngineeringInstrumentId() == engineeringInstrumentID)
            {
                acousticPlumbingItems = this.GetAvailableAcousticPlumbingItems(false);
            }
            else
            {
                acousticPlumbingItems = this.GetAvailableAcousticPlumbingItemsForARelatedInstrument(engineeringInstrumentID);
            }

            return this.GetAvailableAcousticOptionsForAcousticPlumbingItemsAndReceiver(engineeringInstrumentID, acousticPlumbingItems, receiver);
        }
        /// <summary>
        /// Coburn RICs try the options of all affiliated RIC devices first and keep them only if
        /// some option belongs to this instrument's engineering ID. Otherwise, Pelvitix MedBone
        /// products use their own builder, and all other products go through the shell-code
        /// branching.
        /// </summary>
        public override System.Collections.Generic.IList<IAcousticOption> GetAvailableAcousticOptions()
        {
            //1.) Get the config
            AudiologyInstrumentConfig config = this.m_dormerexInstrument.Definition.AudiologyInstrumentConfig;

            //code for current EI.
            int eiId = this.GetEngineeringInstrumentId();

            bool canHaveRicCoburnElement = this.m_dormerexInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.RicwithCoburnElement);

            //1.5 if it's RIC we might have to get AcousticOptions for all affiliated devices to get the correct VentID.
            if (config.ShellCode == ShellCode.Coburn && canHaveRicCoburnElement)
            {
                var options = this.GetAvailableAcousticOptionsForAllAffiliatedRicDevices();

                // If none of the affiliated options has this instrument's engineering ID, they are
                // discarded and the normal single-instrument path runs.
                if (options.Any(o => o.EngineeringInstrumentId == eiId))
                {
                    return options;
                }
            }

            AcousticPlumbingItems acousticPlumbingItems = this.GetAvailableAcousticPlumbingItems(false);

            //2.) What RICReceiverType do we have for this instrument
            RICReceiverTypeEnum receiverType = this.m_dormerexInstrument.GetReceiverTypeForAcousticOptions();

            //In case of MedBone, RIC flow is complete different
            if (config.ProductFamily.IsPelvitixMedBoneProductFamily())
                return this.GetAcousticOptionsForPelvitixProduct(eiId, acousticPlumbingItems);

            //3.) Get the AcousticOptions off of things
            return this.GetAvailableAcousticOptionsForAcousticPlumbingItemsAndReceiver(eiId, acousticPlumbingItems, receiverType);
        }

        /// <summary>
        /// Gathers options for every RIC receiver matrix of this configuration by turning each
        /// matrix into an engineering instrument ID. Matrices whose receiver is neither Small nor
        /// Large add nothing.
        /// </summary>
        private IList<IAcousticOption> GetAvailableAcousticOptionsForAllAffiliatedRicDevices()
        {
            var config = this.m_dormerexInstrument.Definition.AudiologyInstrumentConfig;
            var ada = (IAudiologyAdapterData)new AudiologyDataFactory().Create("IAudiologyAdapterData");
            var catalog = ((IAudiologyInstrument)this.m_dormerexInstrument).Definition.Catalog;

            var matricies = AudiologyInstrumentBuilder.GetAvailableRICMatrices(config.ProductFamily, config.Style, (CircuitFeaturePackageID)config.CircuitFeaturePackageID, (int)catalog, null);
            // If a catalog yields no matrices, the next one is tried: first NonProductionData,
            // then the catalog ID from the identity MDA.
            if (matricies.Count == 0)
            {
                //actually for a RIC its important to get it from the NPD or AC catalog so lets try only one or the other
                catalog = Catalog.NonProductionData;
                matricies = AudiologyInstrumentBuilder.GetAvailableRICMatrices(config.ProductFamily, config.Style, (CircuitFeaturePackageID)config.CircuitFeaturePackageID, (int)catalog, null);
            }
            if (matricies.Count == 0)
            {
                //maybe its Mio?
                catalog = (Catalog)((IAudiologyIdentityMdaV1)this.m_dormerexInstrument.IdentityMDA).CatalogId;
                matricies = AudiologyInstrumentBuilder.GetAvailableRICMatrices(config.ProductFamily, config.Style, (CircuitFeaturePackageID)config.CircuitFeaturePackageID, (int)catalog, null);
            }

            List<IAcousticOption> temp = new List<IAcousticOption>();

            foreach (var matrix in matricies)
            {
                RICReceiverMatrix thisMatrix = matrix.Key;
                //make EI id
                int newEiId = ada.AudiologyConfigToEngineeringInstrumentID(
                    config.ProductFamilyID, config.StyleID,
                    thisMatrix.Output, thisMatrix.Gain, thisMatrix.Slope,
                    config.DesignGroupID, config.CircuitFeaturePackageID);

                //it's getting called for everygain etc. even though we might not have AcousticOptions for said gain (like Balanced in 3S).
                //so we need to only add it if the code is -1.
                if (newEiId != -1)
                {
                    // Matrices with the same receiver type can add overlapping options, since
                    // every option from each lookup is added.
                    if (matrix.Key.RICRcvrType == RICReceiverTypeEnum.Small)
                    {
                        var acousticOptions = this.GetAvailableAcousticOptionsForEngineeringInstrumentIDWithReceiver(newEiId, RICReceiverTypeEnum.Small);
                        temp.AddRange(acousticOptions); //add _all_ of them
                    }
                    else if (matrix.Key.RICRcvrType == RICReceiverTypeEnum.Large)
                    {
                        var acousticOptions = this.GetAvailableAcousticOptionsForEngineeringInstrumentIDWithReceiver(newEiId, RICReceiverTypeEnum.Large);
                        temp.AddRange(acousticOptions); //add _all_ of them
                    }
                }
            }

            return temp;
        }

        /// <summary>
        /// An ID of −1 means no engineering instrument exists, so the list comes back empty.
        /// Otherwise the first matching branch fills it: Velradex, then Custom, then Coburn RIC,
        /// then BTE.
        /// </summary>
        private IList<IAcousticOption> GetAvailableAcousticOptionsForAcousticPlumbingItemsAndReceiver(int eiId, AcousticPlumbingItems acousticPlumbingItems, RICReceiverTypeEnum receiverType)
        {
            List<IAcousticOption> list = new List<IAcousticOption>();

            if (eiId == -1)
            {
                return list;
            }

            // Right now we have the active eiId and we need everything available for it.
            var config = this.m_dormerexInstrument.Definition.AudiologyInstrumentConfig;

            bool canSupportCoburn = this.m_dormerexInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.Coburn);

            // The Velradex check runs before the custom and shell-code checks, so it takes
            // precedence over them.
            if (config.ProductFamily.IsVelradexProductFamily())
            {
                list.AddAcousticOptionsForMaxumProducts(eiId, config.ShellCode, acousticPlumbingItems);
                return list;
            }
            else if (config.ProductType == ProductType.Custom)
            {
                list.AddAcousticOptionsForACustomDevice(eiId);
            }
            else if (config.ShellCode == ShellCode.Coburn)
            {
                // Coburn-capable RICs pick the custom-AP builder for Large receivers and the stock
                // builder for Small ones. Any other receiver type throws.
                if (canSupportCoburn)
                {
                    if (receiverType == RICReceiverTypeEnum.Large)
                    {
                        list.AddCoburnAcousticOptionsForARicCustomAPDevice(eiId, acousticPlumbingItems);
                    }
                    else if (receiverType == RICReceiverTypeEnum.Small)
                    {
                        list.AddCoburnAcousticOptionsForARicStockDevice(eiId, acousticPlumbingItems);
                    }
                    else
                    {
                        //should never happen
                        throw new AudiologyException("RIC with an Unknown receiver type");
                    }
                }
                else
                {
                    list.AddAcousticOptionsForARicDevice(eiId, acousticPlumbingItems, receiverType);
                }
            }
            else
            {
                if (canSupportCoburn)
                {
                    list.AddCoburnAcousticOptionsForABteDevice(eiId, acousticPlumbingItems);
                }
                else
                {
                    list.AddAcousticOptionsForABteDevice(eiId, acousticPlumbingItems);
                }
            }

            return list;
        }
        
        //added to include the code for all Pelvitixs in one place for SDK
        private IList<IAcousticOption> GetAcousticOptionsForPelvitixProduct(int eiId, AcousticPlumbingItems acousticPlumbingItems)
        {
            List<IAcousticOption> list = new List<IAcousticOption>();

            // Pelvitix products always use the Coburn shell code here, whatever the configuration
            // holds.
            list.AddAcousticOptionsForPelvitixProducts(eiId, ShellCode.Coburn, acousticPlumbingItems);

            return list;
        }
        #endregion Acoustic Options

        /// <summary>
        /// Samples the REUG at the transformation's input frequencies and adds it to the result in
        /// dB.
        /// </summary>
        public override void AddReugForRealEarView(CurveCalculation result, Curve reug, TransformationBase transformationBase)
        {
            var frequencies = transformationBase.CreateCurveForInput().Keys;
            var reugCalculation = new FixedFrequencySetCurveCalculation(new FixedFrequencySetCurve(reug, frequencies.ToArray()), "REUG");
            result.Add(reugCalculation);
        }

        /// <summary>
        /// Both serializers cast the instrument to EngineeringInstrument before calling the private
        /// helpers.
        /// </summary>
        public override string GetFBCDataTrackingData()
        {
            EngineeringInstrument engInst = (EngineeringInstrument)this.m_dormerexInstrument;
            return GetDataTrackingDataForFBC(engInst);
        }

        public override string GetSerializedDigitalGain()
        {
            EngineeringInstrument engInst = (EngineeringInstrument)this.m_dormerexInstrument;
            return GetSerializedDigitalGainPerMemory(engInst);
        }

        private string GetDataTrackingDataForFBC(EngineeringInstrument engInst)
        {
            // An empty string is returned unless both the MSG inputs and the MSG results exist.
            if (engInst.FirmwareData.MSGData.MaxStableGainInputs != null
                && engInst.FirmwareData.MSGData.MaxStableGainResults != null)
            {
                FBCDataTrackingData FBCData = new FBCDataTrackingData();
                FBCData.BulkDelay = engInst.FirmwareData.MSGData.MaxStableGainResults.BulkDelay;
                FBCData.DirMSGOff = engInst.FirmwareData.MSGData.MaxStableGainResults.FbcOffDirectionalCurve;
                FBCData.DirMSGOn = engInst.FirmwareData.MSGData.MaxStableGainResults.FbcOnDirectionalCurve;
                FBCData.OmniMSGOff = engInst.FirmwareData.MSGData.MaxStableGainResults.FbcOffOmniCurve;
                FBCData.OmniMSGOn = engInst.FirmwareData.MSGData.MaxStableGainResults.FbcOnOmniCurve;
                FBCData.HFDirMSGOff = engInst.FirmwareData.MSGData.MaxStableGainResults?.FbcOffHFDirectionalCurve;
                FBCData.HFDirMSGOn = engInst.FirmwareData.MSGData.MaxStableGainResults?.FbcOnHFDirectionalCurve;

                // The model is briefly switched to the O coupler and the Bs stimulus to read the
                // soft FOG curve for memory zero. The caller's coupler and stimulus are restored
                // right after the read.
                Coupler currentCoupler = this.m_dormerexInstrument.Model.Coupler;
                InputStimulus currentStimulus = this.m_dormerexInstrument.Model.InputStimulus;
                this.m_dormerexInstrument.Model.Coupler = Coupler.O;
                this.m_dormerexInstrument.Model.InputStimulus = InputStimulus.Bs;
                Curve fogSoftCurve = this.m_dormerexInstrument.Model.GetFOGSoftCurveFromInstrumentForMemoryZero();
                this.m_dormerexInstrument.Model.Coupler = currentCoupler;
                this.m_dormerexInstrument.Model.InputStimulus = currentStimulus;
                // The FOG array is as long as the directional FBC-off curve and skips the curve's
                // first value. For example, a 15-entry MSG curve takes FOG values 1 to 15.
                double[] fogCurveArray = new double[FBCData.DirMSGOff.Length];
                for (int i = 0; i < fogCurveArray.Length; i++)
                {
                    fogCurveArray[i] = fogSoftCurve.Values[i + 1];
                }
                // Each MSG curve is cloned before limiting, so the unlimited curves stored above
                // stay unchanged. A null curve gives a null limited curve.
                FBCData.DirMSGOffFOGLimitOn = ApplyFOGLimit(fogCurveArray, (double[])FBCData.DirMSGOff?.Clone());
                FBCData.DirMSGOnFOGLimitOn = ApplyFOGLimit(fogCurveArray, (double[])FBCData.DirMSGOn?.Clone());
                FBCData.OmniMSGOffFOGLimitOn = ApplyFOGLimit(fogCurveArray, (double[])FBCData.OmniMSGOff?.Clone());
                FBCData.OmniMSGOnFOGLimitOn = ApplyFOGLimit(fogCurveArray, (double[])FBCData.OmniMSGOn?.Clone());
                FBCData.HFDirMSGOffFOGLimitOn = ApplyFOGLimit(fogCurveArray, (double[])FBCData.HFDirMSGOff?.Clone());
                FBCData.HFDirMSGOnFOGLimitOn = ApplyFOGLimit(fogCurveArray, (double[])FBCData.HFDirMSGOn?.Clone());

                FBCData.SubBandFilterCoefficients = engInst.FirmwareData.MSGData.MaxStableGainResults.SubBandFilters;
                // The mode is set to directional when the directional FBC-on curve has more
                // entries than the omni one, and to omni otherwise.
                FBCData.SubBandDirectionalityMode = FBCData.DirMSGOn.Length > FBCData.OmniMSGOn.Length ? FBCDataTrackingData.DirectionalityMode.DIRECTIONAL : FBCDataTrackingData.DirectionalityMode.OMNI;
                FBCData.NoiseGeneratorLevel = engInst.FirmwareData.MSGData.MaxStableGainInputs.StimulusLeveldBFS;
                FBCData.ValidityFlags = engInst.FirmwareData.MSGData.MaxStableGainResults.SuccessValue;

                // Impulse responses and digital gain are included only when diagnostics data
                // exists.
                if (engInst.FirmwareData.MSGData.FBCDiagnosticsData != null)
                {
                    FBCData.ImpulseResponseVectors = new float[engInst.FirmwareData.MSGData.FBCDiagnosticsData.ImpulseResponseVectors.Count][];
                    for (int i = 0; i < engInst.FirmwareData.MSGData.FBCDiagnosticsData.ImpulseResponseVectors.Count; i++)
                    {
                        FBCData.ImpulseResponseVectors[i] = engInst.FirmwareData.MSGData.FBCDiagnosticsData.ImpulseResponseVectors[i];
                    }
                    
                    FBCData.DigitalGainPerMemory = this.CalculateDigitalGainPerMemory(engInst);
                }

                // Serialized with the invariant culture, so decimal separators stay the same
                // across locales.
                StringBuilder builder = new StringBuilder();
                XmlSerializer fbcXmlSerializer = new XmlSerializer(typeof(FBCDataTrackingData));
                using (TextWriter writer = new StringWriter(builder, CultureInfo.InvariantCulture))
                {
                    fbcXmlSerializer.Serialize(writer, FBCData);
                }

                return builder.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Caps each entry at the FOG value, in place, and returns the same array. Example: MSG 40
        /// with FOG 35 gives 35. The FOG array must be at least as long as the curve.
        /// </summary>
        private double[] ApplyFOGLimit(double[] fogCurve, double[] curve)
        {
            if (fogCurve == null || curve == null)
                return null;

            for (int i = 0; i < curve.Length; i++)
            {
                curve[i] = Math.Min(curve[i], fogCurve[i]);
            }
            return curve;
        }

        /// <summary>
        /// Serializes the 4×16 per-memory digital gain as a jagged double array in XML with the
        /// invariant culture.
        /// </summary>
        private string GetSerializedDigitalGainPerMemory(EngineeringInstrument engInst)
        {
            StringBuilder builder = new StringBuilder();
            XmlSerializer fbcXmlSerializer = new XmlSerializer(typeof(double[][]));
            using (TextWriter writer = new StringWriter(builder, CultureInfo.InvariantCulture))
            {
                fbcXmlSerializer.Serialize(writer, CalculateDigitalGainPerMemory(engInst));
            }
            return builder.ToString();
        }
        /// <summary>
        /// Adds up, for each of memories 14 to 17 and each of 16 channels: the volume-control
        /// taper, the memory's FBC diagnostic channel gain, three shared channel arrays and a fixed
        /// channel constant. Any parameter that cannot be found counts as 0.
        /// </summary>
        protected virtual double[][] CalculateDigitalGainPerMemory(EngineeringInstrument engInst)
        {
            double[][] gainAssociatedWithMemorySlots = new double[4][];
            double[][] overallDigitalGainPerMemory = new double[4][];
            for (int i = 0; i < 4; i++)
            {
                gainAssociatedWithMemorySlots[i] = new double[16];
                overallDigitalGainPerMemory[i] = new double[16];
            }
            int[] vc = new int[4];
            double[] volumeControlTaper = new double[4];
            int volumeControlTable = 0;
            // Without the volume-control table parameter, all four tapers stay 0 and the
            // per-memory vc values are not read.
            var volumeControlTable_param = ParameterWrapper.Create(engInst.FirmwareData.ParameterValues, MemoryTypeID.VolumeControl551, ParamIdentifier.VolumeControlTable, 0);
            if (volumeControlTable_param != null)
            {
                volumeControlTable = (int)volumeControlTable_param.Value;

                var vc1_mem14_param = ParameterWrapper.Create(engInst.FirmwareData.ParameterValues, MemoryTypeID.Mem14, ParamIdentifier.Mem14_vol_ctrl_vc, 0);
                vc[0] = (int)vc1_mem14_param.Value;
                // The taper table has 42 entries per volume-control table. For example, table 1
                // with vc 10 reads index 1 × 42 + 10 = 52.
                volumeControlTaper[0] = Constants.VolumeControlTapers[volumeControlTable * 42 + vc[0]];

                var vc2_mem15_param = ParameterWrapper.Create(engInst.FirmwareData.ParameterValues, MemoryTypeID.Mem15, ParamIdentifier.Mem14_vol_ctrl_vc, 0);
                vc[1] = (int)vc2_mem15_param.Value;
                volumeControlTaper[1] = Constants.VolumeControlTapers[volumeControlTable * 42 + vc[1]];

                var vc3_mem16_param = ParameterWrapper.Create(engInst.FirmwareData.ParameterValues, MemoryTypeID.Mem16, ParamIdentifier.Mem14_vol_ctrl_vc, 0);
                vc[2] = (int)vc3_mem16_param.Value;
                volumeControlTaper[2] = Constants.VolumeControlTapers[volumeControlTable * 42 + vc[2]];

                var vc4_mem17_param = ParameterWrapper.Create(engInst.FirmwareData.ParameterValues, MemoryTypeID.Mem17, ParamIdentifier.Mem14_vol_ctrl_vc, 0);
                vc[3] = (int)vc4_mem17_param.Value;
                volumeControlTaper[3] = Constants.VolumeControlTapers[volumeControlTable * 42 + vc[3]];
            }

            // Each of the four memories reads its own copy of the same channel parameter, with 0
            // where the parameter is absent.
            for (int i = 0; i < 16; i++) //16 FBCDiagGainPerChannelZc248 Channels
            {
                var fbcDiagGainPerChannelZc248_mem14_param = ParameterWrapper.Create(engInst.FirmwareData.ParameterValues, MemoryTypeID.Mem14, ParamIdentifier.FBCDiagGainPerChannelZc248, i);
                if (fbcDiagGainPerChannelZc248_mem14_param != null)
                {
                    gainAssociatedWithMemorySlots[0][i] = fbcDiagGainPerChannelZc248_mem14_param.Value;
                }
                else
                {
                    gainAssociatedWithMemorySlots[0][i] = 0;
                }

                var fbcDiagGainPerChannelZc248_mem15_param = ParameterWrapper.Create(engInst.FirmwareData.ParameterValues, MemoryTypeID.Mem15, ParamIdentifier.FBCDiagGainPerChannelZc248, i);
                if (fbcDiagGainPerChannelZc248_mem15_param != null)
                {
                    gainAssociatedWithMemorySlots[1][i] = fbcDiagGainPerChannelZc248_mem15_param.Value;
                }
                else
                {
                    gainAssociatedWithMemorySlots[1][i] = 0;
                }

                var fbcDiagGainPerChannelZc248_mem16_param = ParameterWrapper.Create(engInst.FirmwareData.ParameterValues, MemoryTypeID.Mem16, ParamIdentifier.FBCDiagGainPerChannelZc248, i);
                if (fbcDiagGainPerChannelZc248_mem16_param != null)
                {
                    gainAssociatedWithMemorySlots[2][i] = fbcDiagGainPerChannelZc248_mem16_param.Value;
                }
                else
                {
                    gainAssociatedWithMemorySlots[2][i] = 0;
                }

                var fbcDiagGainPerChannelZc248_mem17_param = ParameterWrapper.Create(engInst.FirmwareData.ParameterValues, MemoryTypeID.Mem17, ParamIdentifier.FBCDiagGainPerChannelZc248, i);
                if (fbcDiagGainPerChannelZc248_mem17_param != null)
                {
                    gainAssociatedWithMemorySlots[3][i] = fbcDiagGainPerChannelZc248_mem17_param.Value;
                }
                else
                {
                    gainAssociatedWithMemorySlots[3][i] = 0;
                }
            }

            // Volume-control, switch-gain and ADVars arrays are shared by all four memories and
            // are indexed by channel.
            double[] volumeIZC = new double[16];
            for (int i = 0; i < 16; i++) //16 VolumeControlZc248 Array Entries
            {
                var volumeIZC_param = ParameterWrapper.Create(engInst.FirmwareData.ParameterValues, MemoryTypeID.ArrayBackCompatability501, ParamIdentifier.ArrayBackCompatability501_VolumeControlZc248, i);
                if (volumeIZC_param != null)
                {
                    volumeIZC[i] = volumeIZC_param.Value;
                }
                else
                {
                    volumeIZC[i] = 0;
                }
            }

            double[] sgzc = new double[16];
            for (int i = 0; i < 16; i++) //16 SwitchGainZc248 Array Entries
            {
                var sgzc_param = ParameterWrapper.Create(engInst.FirmwareData.ParameterValues, MemoryTypeID.VolumeControl551, ParamIdentifier.VolumeControl551_SwitchGainZc248, i);
                if (sgzc_param != null)
                {
                    sgzc[i] = sgzc_param.Value;
                }
                else
                {
                    sgzc[i] = 0;
                }
            }

            double[] advars16_zc248 = new double[16];
            for (int i = 0; i < 16; i++) //16 ADVars16Zc248 Array Entries
            {
                var advars16_zc248_param = ParameterWrapper.Create(engInst.FirmwareData.ParameterValues, MemoryTypeID.VolumeControl551, ParamIdentifier.VolumeControl551_ADVars16Zc248, i);
                if (advars16_zc248_param != null)
                {
                    advars16_zc248[i] = advars16_zc248_param.Value;
                }
                else
                {
                    advars16_zc248[i] = 0;
                }
            }

            // Fixed per-channel constants, added to every memory's channel gain in the sum below.
            double[] micSensCaldBest = new double[]
            {
                -0.7297,
                -0.7066,
                -0.6836,
                -0.7268,
                -0.7529,
                -0.7198,
                -0.6870,
                -0.6942,
                -0.7137,
                -0.7330,
                -0.7246,
                -0.7112,
                -0.7039,
                -0.7179,
                -0.7603,
                -2.1577
            };

            for (int i = 0; i < 4; i++)
            {
                for(int j = 0; j < 16; j++)
                {
                    // Example: taper −3, channel gain 10, volume 2, switch gain 0, ADVars 1 and
                    // constant −0.7 give 9.3 for that memory and channel.
                    overallDigitalGainPerMemory[i][j] =  volumeControlTaper[i] + gainAssociatedWithMemorySlots[i][j] + volumeIZC[j] + sgzc[j] + advars16_zc248[j] + micSensCaldBest[j];
                }
            }
            return overallDigitalGainPerMemory;
        }

        /// <summary>
        /// Carries one level's input calculation, used for gain conversion, together with its
        /// output calculation.
        /// </summary>
        private class InputAndOutputCurveCalculation
        {
            public CurveCalculation Input { get; set; }

            public CurveCalculation Output { get; set; }
        }    
    }
}
