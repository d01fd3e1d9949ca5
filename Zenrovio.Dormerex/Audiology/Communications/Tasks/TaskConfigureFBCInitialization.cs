using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using System.Reflection;

namespace Zenrovio.Dormerex.Audiology.Communications.Tasks
{
    /// <summary>
    /// Intitalize FBC memory parameters and reset FBC static filters in Pediatric and HA2 instruments implimentation.
    /// Task is not designed to be issued directly. It is intended from ConfigureInstrument *only*, which invokes
    /// the necessary code to do this initialization.
    /// </summary>
    /// <remarks>
    /// This task may be issued to one or both sides.
    /// </remarks>
    [Obfuscation(Exclude = true)]
    public class TaskConfigureFBCInitialization : CommunicationAgent.Task
    {
        #region Constructor

        /// <summary>
        /// Constructor. Initializes the task.
        /// </summary>
        public TaskConfigureFBCInitialization(System.AsyncCallback userCallback, object stateObject, CommunicationAgent commAgent, Side side)
            : base(userCallback, stateObject, commAgent, side)
        {
        }

        #endregion
        #region Public Properties

        /// <summary>
        /// Indicates whether the task encapsulates and commits a write transaction.
        /// </summary>
        /// <value>false</value>
        public override bool IsWriteTask
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Indicates that the task should abort if a write transaction fails.
        /// </summary>
        /// <value>false</value>
        public override bool AbortOnWriteFailure
        {
            get
            {
                return false;
            }
        }

        #endregion
        #region Protected and Internal Methods

        /// <summary>
        /// Pre-processing on the main thread before the asynchronous call.
        /// </summary>
        /// <param name="rightInstrument">Right instrument.</param>
        /// <param name="leftInstrument">Left instrument.</param>
        internal override void PreProcessOnMainThread(Instrument rightInstrument, Instrument leftInstrument)
        {
            // Call base class first
            base.PreProcessOnMainThread(rightInstrument, leftInstrument);

            // The left instrument is preferred. Configuration is read from one instrument even for
            // a binaural Side.
            Instrument instrument = leftInstrument ?? rightInstrument;
            HIAInstrument dormerexInstrument = (HIAInstrument)instrument.AudiologyInstrument;
            IFittingMdaV1 fittingMda = (IFittingMdaV1)instrument.AudiologyInstrument.FittingMDA;

            // Calibration FBC values are set only for the Fixed pediatric group or when firmware
            // support asks for it. Otherwise no transaction is captured and the comm thread writes
            // nothing.
            if (fittingMda.PediatricGroup == PediatricGroup.Fixed || instrument.FirmwareDefinitionSupport.IsFBCInitializationConfigurationNeeded())
            {
				// Initialize FBC on Pediatric instruments. Set FBC memory parameters.
                MemoryTypeID memoryType = (MemoryTypeID)(-1);
                InstrumentContentTypes instrumentContentTypes = InstrumentContentTypes.None;

                // The firmware family picks the memory that holds the calibration FBC parameters
                // and the content types written back.
                switch (instrument.AudiologyInstrument.Definition.AudiologyInstrumentConfig.Firmware)
                {
                    case Definition.Firmware.Agilis:
                        {
                            memoryType = MemoryTypeID.UserCalibration;
                            instrumentContentTypes = InstrumentContentTypes.UserCalibration2Parameters | InstrumentContentTypes.GlobalParameters;
                        }
                        break;
                    case Definition.Firmware.AO:
                        {
                            memoryType = MemoryTypeID.UserCalibrationRAM;
                            instrumentContentTypes = InstrumentContentTypes.UserCalibration2ParametersRAM | InstrumentContentTypes.GlobalParameters;
                        }
                        break;
                    case Definition.Firmware.Genesis:
                        {
                            memoryType = MemoryTypeID.CalibrationRAM;
                            instrumentContentTypes = InstrumentContentTypes.UserCalibration2ParametersRAM | InstrumentContentTypes.GlobalParameters;
                        }
                        break;
                    case Definition.Firmware.Titan:
                        {
                            memoryType = MemoryTypeID.CalibrationRAM;
                            instrumentContentTypes = InstrumentContentTypes.UserCalibration2ParametersRAM | InstrumentContentTypes.GlobalParameters;
                        }
                        break;
                    default:
                        throw new FBCInitializationException("ConfigureFBCInitialization: Invalid Firmware type encountered -> " + instrument.AudiologyInstrument.Definition.AudiologyInstrumentConfig.Firmware);
                }

                // These values go into the in-memory parameters before the capture below, so the
                // captured transaction includes them.
                dormerexInstrument.SetParamValue(memoryType, Zenrovio.Dormerex.Engineering.Firmware.ParamIdentifier.CalCsLowGain, 0, 0);
                dormerexInstrument.SetParamValue(memoryType, Zenrovio.Dormerex.Engineering.Firmware.ParamIdentifier.CalCsMidGain, 0, 2816);
                dormerexInstrument.SetParamValue(memoryType, Zenrovio.Dormerex.Engineering.Firmware.ParamIdentifier.CalCsHighGain, 0, 0);
                dormerexInstrument.SetParamValue(memoryType, Zenrovio.Dormerex.Engineering.Firmware.ParamIdentifier.CalCsValid, 0, 0);

                // Pediatrics
                if (fittingMda.PediatricGroup == PediatricGroup.Adaptive)
                {
                    dormerexInstrument.SetParamValue(MemoryTypeID.AudiologyPerformanceSettings, Zenrovio.Dormerex.Engineering.Firmware.ParamIdentifier.FbcPediatricMode, 0, 1);
                }
                else
                {
                    dormerexInstrument.SetParamValue(MemoryTypeID.AudiologyPerformanceSettings, Zenrovio.Dormerex.Engineering.Firmware.ParamIdentifier.FbcPediatricMode, 0, 0);
                }

                // Write data back
                WriteTransactionInstructions WriteTransactions = new WriteTransactionInstructions(Side, instrumentContentTypes, InstrumentWriteOptions.VolatileAndNonVolatile);
                // Captured only after all the SetParamValue calls above, so it reflects the final
                // values.
                _writeTransactionUserCalibrationData = instrument.FirmwareDefinitionSupport.CaptureInstrumentWriteTransaction(instrument.HiaAudiologyInstrumentHandle, WriteTransactions);

                // First reset the firmware FBC static filter parameters
                if (fittingMda.PediatricGroup == PediatricGroup.Fixed || fittingMda.PediatricGroup == PediatricGroup.FixedHA2)
                {

                    // The Fbc parameter collection may be absent. In that case the filter reset is
                    // skipped, but the write is still captured.
                    if (dormerexInstrument.EngineeringInstrument.FirmwareData.GetParameterCollection(MemoryTypeID.Fbc) != null)
                    {
                        dormerexInstrument.ResetFBCStaticFilters();

                        // Since the filters have not been programmed yet,
                        // we need to readjust the FbcGrpFilterDelay back to the 27
                        // default value in the static memory param so when transfer
                        // calls are used, the Fbc filters start off in the proper state.
                        dormerexInstrument.SetParamValue(MemoryTypeID.Fbc, Zenrovio.Dormerex.Engineering.Firmware.ParamIdentifier.GrpFilterDelay, 0, 27);
                    }

                    // Write FBC memory data
                    WriteTransactions = new WriteTransactionInstructions(Side, InstrumentContentTypes.UserCalibrationParameters, InstrumentWriteOptions.Volatile | InstrumentWriteOptions.NonVolatile | InstrumentWriteOptions.ForceAll);
                    // ForceAll together with volatile and non-volatile options rewrites the user
                    // calibration parameters to both memories.
                    _writeTransactionFBCFiltersData = instrument.FirmwareDefinitionSupport.CaptureInstrumentWriteTransaction(instrument.HiaAudiologyInstrumentHandle, WriteTransactions);
                }
            }
        }

        /// <summary>
        /// Change firmware FBC and Memory FBC configuration
        /// </summary>
        /// <param name="programmingService">programming service</param>
        /// <param name="rightInstrumentHandle">right instrument</param>
        /// <param name="leftInstrumentHandle">left instrument</param>
        protected override void ExecuteBodyOnCommThread(IProgrammingService programmingService, IAudiologyInstrumentHandle rightInstrumentHandle, IAudiologyInstrumentHandle leftInstrumentHandle)
        {
            // Left is preferred, matching the instrument used in PreProcessOnMainThread.
            IAudiologyInstrumentHandle instrumentHandle = leftInstrumentHandle ?? rightInstrumentHandle;

            // Write FBC filters
            if (_writeTransactionFBCFiltersData != null)
            {
                programmingService.WriteTransaction(instrumentHandle, _writeTransactionFBCFiltersData);
            }
            // Write user calibration data for Pediatric (i.e. because of 
            // FBC memory parameter changes in firmware cal memory)
            if (_writeTransactionUserCalibrationData != null)
            {
                programmingService.WriteTransaction(instrumentHandle, _writeTransactionUserCalibrationData);
            }
        }

        #endregion

        #region Member Variables

        IInstrumentWriteTransaction _writeTransactionUserCalibrationData;
        IInstrumentWriteTransaction _writeTransactionFBCFiltersData;

        #endregion
    }
}
