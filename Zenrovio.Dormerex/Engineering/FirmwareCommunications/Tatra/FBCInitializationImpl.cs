/*
 * Drives a feedback-cancellation initialization on a DSP instrument and stores its outcome back in
 * the instrument. A caller loads an object file, downloads its ranges into instrument memory and
 * runs its entry point as a sub-program. It then reads the measured responses and calibration
 * values back into a shared max-stable-gain inputs object, and the max-stable-gain calculation
 * turns those inputs into results. The results are written back as bulk delay, sub-band filters,
 * gain curves and status flags. Every instrument access goes through the handle's protocol and
 * command objects, while parameter values are cached in the firmware data and moved to or from the
 * instrument one memory block at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Zenrovio.Dormerex.HardwareProgrammer;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Interfaces;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Firmware.Memory.Interfaces;
using Zenrovio.Dormerex.Engineering.Firmware.Data;
using Zenrovio.Dormerex.Engineering.IO;


namespace Zenrovio.Dormerex.Engineering.FirmwareCommunications.Tatra
{
        /// <summary>
        /// This class performs the steps necessary for DSP based firmware FBC initialization.  The implementation
        /// in this class assumes that the firmware uses the Tatra class of DSP firmware signal processing.
        /// </summary>
        [System.Reflection.ObfuscationAttribute(Exclude = true, ApplyToMembers = false)]
        public class FBCInitializationImpl
        {

            #region Private Data Members

            #region File Writer Data Members

            /// <summary>
            /// All of the data needed to write the FBC Initialization data files necessary for feedback cancellation testing algorithm verification.
            /// </summary>
            public const bool Write_Debug_Files = false;

            /// <summary>
            /// Sizes used by the readers and savers below: 320 is only the starting capacity of
            /// each response list, 16 sizes the calibration and gain-compensation arrays indexed by
            /// parameter channel, indexes 0 and 1 pick the two rows of the sub-band filter results,
            /// and 96 is how many sub-band filter channels are tried when saving.
            /// </summary>
            private const int c_NumberOfSamples = 320;
            private const int c_NumberOfChannels = 16;
            private const int c_OmniVectorIndex = 0;
            private const int c_DirectionalVectorIndex = 1;
            private const int c_SubbandChannelMax = 96;

            /// <summary>
            /// Baseline noise level captured by ReadNoiseLevel; ResetNoiseLevel and
            /// IncrementNoiseLevel both work from this stored value rather than from the current
            /// setting.
            /// </summary>
            private double m_NoiseLevel;

            #endregion File Writer Data Members

            /// <summary>
            /// Set by LoadFirmwareObjectFile; DownloadFBCInitProgram and StartFBCInitialization
            /// dereference it, so the object file has to be loaded before either runs.
            /// </summary>
            private CFXObjectFile m_ObjectFile;
            /// <summary>
            /// True when the output was already muted before MuteTheAid ran, so UnMuteTheAid leaves
            /// a mute in place that this class did not set.
            /// </summary>
            private bool m_Muted;
            private InstrumentHandle m_InstrumentHandle;
            private IFirmwareData m_FirmwareData;
            /// <summary>
            /// Stays null until PerformFBCDataValidation fills it; the validity check and all save
            /// methods read it.
            /// </summary>
            private Zenrovio.Dormerex.Engineering.Firmware.MaxStableGainResults m_MSGResults;
            /// <summary>
            /// Filled in place by the ReadCalculationResult readers and consumed by
            /// PerformFBCDataValidation; fields a reader does not set keep whatever an earlier pass
            /// or a caller put there.
            /// </summary>
            private Zenrovio.Dormerex.Engineering.Firmware.MaxStableGainInputs m_MSGInputs;
            private List<int> m_MSGFrequencies;
            /// <summary>
            /// The same instance is handed to the calculation, which can fill it, and is later
            /// attached to the firmware MSG data by SaveMSGCurvesData.
            /// </summary>
            private Zenrovio.Dormerex.Engineering.Firmware.FBCDiagnosticData diagnosticsData;
            /// <summary>
            /// Zero unless a caller sets BulkDelay; the readers copy it into the inputs as
            /// nBulkDelay.
            /// </summary>
            uint m_BulkDelay;
            /// <summary>
            /// Extra allowance and poll period passed to WaitForNotBusy by VerifyAidsAreIdle: 5
            /// seconds and 500 milliseconds.
            /// </summary>
            TimeSpan m_AdditionalProcessingTime = TimeSpan.FromSeconds(5);
            TimeSpan m_PollingInterval = new TimeSpan(0, 0, 0, 0, 500);

            //this is used as a flag to indicate setting parameter
            const uint DEFAULT_TapToUpdate = 100;
            /// <summary>
            /// Holds the value 100 until a caller sets TapToUpdate; while it still equals 100 the
            /// readers derive the value from AdaptationSpeed instead, so an explicit 100 cannot be
            /// requested.
            /// </summary>
            uint m_TapToUpdate = DEFAULT_TapToUpdate;

            /// <summary>
            /// Both values are 1; SaveInitializationFlags writes the first to FBCInitComplete and
            /// the second to MSGValid.
            /// </summary>
            const double c_FBCInitializationComplete = 1;
            const double c_FBCInitializationAttempted = 1;

            /// <summary>
            /// Expected values of the GlobalParams AidType parameter, kept as doubles because
            /// parameter values come back as doubles and are compared with exact equality.
            /// </summary>
            const double c_AidTypeOmni = 1;
            const double c_AidTypeDirectional = 2;
            const double c_AidTypeDirectionalOnly = 3;

            /// <summary>
            /// Values written to or compared with the GlobalParams IFBD_Enabled parameter.
            /// </summary>
            const double c_IFBD_Enabled = 1;
            const double c_IFBD_Disabled = 0;

            #endregion Private Data Members

            #region Constructors
            /// <summary>
            /// Keeps the handle and firmware data for every later call; results stay null until the
            /// calculation runs, while the inputs and diagnostics start as fresh empty objects.
            /// </summary>
            public FBCInitializationImpl(InstrumentHandle instrumentHandle, IFirmwareData firmwareDefinition)
            {
                m_InstrumentHandle = instrumentHandle;
                m_FirmwareData = firmwareDefinition;
                m_MSGResults = null;
                this.m_MSGInputs = new Zenrovio.Dormerex.Engineering.Firmware.MaxStableGainInputs();

                diagnosticsData = new Zenrovio.Dormerex.Engineering.Firmware.FBCDiagnosticData();
            }
            #endregion Constructors

            #region Public Methods
            /// <summary>
            /// Restarts the dsp, if it is not already started.
            /// </summary>
            public void RestartDSP()
            {
                // StartDSP is called only when the DspIdle status reads true.
                if (FirmwareProtocol.GetStatus(this.InstrumentHandle.ProgrammerChannel, InstrumentStatus.DspIdle))
                {
                    FirmwareProtocol.StartDSP();
                }
            }

            public void WriteGlobalParamsRegion(bool commit, bool verify)
            {
                // Writes the cached GlobalParams block with the caller's commit and verify
                // choices, then refreshes so the instrument runs with the new values.
                this.FirmwareProtocol.Write(this.InstrumentHandle, m_FirmwareData, MemoryTypeID.GlobalParams, commit, verify, false);
                this.FirmwareCommands.RefreshActive();
            }

            /// <summary>
            /// Reads the Noise Level out of the instrument, and saves it to a local variable
            /// this local variable is then used for reseting the noise level variable.
            /// </summary>
            public void ReadNoiseLevel()
            {
                // Reads the cached parameter, not the instrument; when the wrapper is null the
                // baseline keeps its previous value, which is 0 on a new object.
                if (this.NoiseLevelSetting != null)
                {
                    m_NoiseLevel = this.NoiseLevelSetting.Value;
                }
            }

            /// <summary>
            /// For reseting the noise level variable to its initial state. To be used after
            /// a change in noise level.
            /// </summary>
            public void ResetNoiseLevel()
            {
                if (this.NoiseLevelSetting != null)
                {
                    // Restores the baseline only in the cached parameter values; a block write
                    // such as WriteGlobalParamsRegion is needed for the instrument to see it.
                    this.NoiseLevelSetting.Value = m_NoiseLevel;
                }
            }

            public void IncrementNoiseLevel(double increment)
            {
                if (this.NoiseLevelSetting != null)
                {
                    // Since the sum always starts from the saved baseline, repeated calls do not
                    // accumulate: with a baseline of -30, increments of 5 and then 10 write -25
                    // and then -20. A sum of zero or more writes the parameter's MaxValue instead,
                    // for example a baseline of -30 with an increment of 35.
                    if (m_NoiseLevel + increment < 0)
                    {
                        this.NoiseLevelSetting.Value = (m_NoiseLevel + increment);
                    }
                    else
                    {
                        this.NoiseLevelSetting.Value = this.NoiseLevelSetting.MaxValue;
                    }
                }
            }

            /// <summary>
            /// Loads the firmware object file from the specified path. This file is required by the 
            /// <see cref="Zenrovio.Hia.Engineering.Firmware.CFXObjectFile"/> class.
            /// </summary>
            /// <param name="path">Path to firmware object file(.cfx file).</param>
            public void LoadFirmwareObjectFile(string path)
            {
                // Replaces any earlier object file; Load supplies the ranges and the entry point
                // that the download and start steps use.
                m_ObjectFile = new CFXObjectFile(path);
                m_ObjectFile.Load();
            }

            /// <summary>
            /// Download FBC Initialization program into instrument
            /// </summary>
            public virtual void DownloadFBCInitProgram()
            {

                // The DSP is stopped before its memory is overwritten; nothing in this method
                // starts it again, RestartDSP does that.
                this.FirmwareProtocol.StopDSP();
                for (int i = 0; i < m_ObjectFile.RangeCollection.Count; i++)
                {

                    ObjectFileRange range = m_ObjectFile.RangeCollection[i];
                    // The cached memory block for the range's memory type is found or created, so
                    // each downloaded range also updates the local image of that block.
                    IMemoryBlockData block = m_FirmwareData.MemoryBlockCollection.CreateOrFind(range.MemoryTypeID);

                    // Object-file addresses are absolute while blocks are indexed from their base:
                    // a range starting at 4200 in a block whose base instrument address is 4096
                    // fills block offsets 104, 105 and onward.
                    uint instrumentBlockAddress = range.StartAddress - block.MemoryBlockSpecification.BaseInstrumentAddress;

                    MemoryRange instrumentRange = new MemoryRange();
                    instrumentRange.MemoryTypeID = range.Range.MemoryTypeID;
                    instrumentRange.Length = range.Range.Length;
                    instrumentRange.StartAddress = instrumentBlockAddress;

                    // Copies each word into the cached block at consecutive offsets; LengthInWords
                    // decides how many words are taken from range.Data.
                    for (uint data = 0; data < range.LengthInWords; data++)
                    {
                        block.Data(instrumentBlockAddress, range.Data[data]);
                        instrumentBlockAddress++;
                    }

                    
                    // Each range is written separately, right after its words are cached, using
                    // the translated range rather than the whole block.
                    FirmwareProtocol.Write(this.InstrumentHandle, m_FirmwareData, instrumentRange, true);
                }
            }

            /// <summary>
            /// Mutes the Hearing Aid.
            /// </summary>
            public void MuteTheAid()
            {
                
                // The mute flag is read before acting so that the earlier state is remembered for
                // UnMuteTheAid.
                if (!this.FirmwareCommands.ReadStatusFlag(FirmwareStatusFlag.MuteStatus))
                {
                    m_Muted = false;
                    this.FirmwareCommands.MuteOutput(true);
                }
                else
                {
                    m_Muted = true;
                }
                
            }

            /// <summary>
            /// Unmutes the Hearing Aid if it was not muted before and refreshes the active state.
            /// </summary>
            public void UnMuteTheAid()
            {
                // Unmutes only when MuteTheAid found the output unmuted; m_Muted starts false, so
                // calling this without MuteTheAid first always unmutes. RefreshActive runs in both
                // cases.
                if (!m_Muted)
                {
                    this.FirmwareCommands.MuteOutput(false);
                }
                this.FirmwareCommands.RefreshActive();
            }

            /// <summary>
            /// Executes the FBC Initialization in DSP.
            /// </summary>
            public void StartFBCInitialization()
            {
                // Runs the sub-program at the loaded object file's entry point, so
                // DownloadFBCInitProgram must already have placed that code in the instrument.
                FirmwareProtocol.ExecuteSubProgram(this.m_ObjectFile.SubProgramEntryPoint);
            }

            /// <summary>
            /// Aborts the FBC initialization DSP process.
            /// </summary>
            public void StopFBCInitialization()
            {
                // Only asks the command layer to abort; waiting for the instrument to settle is
                // done separately, for example with VerifyAidsAreIdle.
                this.FirmwareCommands.AbortFBCInitialization();
            }

            /// <summary>
            /// This method will not return until the aid state is not busy.  It uses the additional processing time and polling interval to determine
            /// what timeout to apply and how often to check the state of the aid.
            /// </summary>
            public void VerifyAidsAreIdle()
            {
                // Blocks until the command layer reports not busy, polling every 500 ms with 5 s
                // of extra allowance.
                FirmwareCommands.WaitForNotBusy(this.m_AdditionalProcessingTime, this.m_PollingInterval);
            }

            /// <summary>
            /// Determines whether the currently open firmware definition is of type directional.
            /// </summary>
            /// <returns>True for firmware definitions of type directional.  False otherwise.</returns>
            public bool AidTypeIsDirectional()
            {
                bool returnValue = false;

                // Reads the cached AidType at channel 0 and compares it exactly with 2; no
                // instrument read happens here, so the block must already be current.
                if (m_FirmwareData.ParameterValues.GetParamValue(MemoryTypeID.GlobalParams, ParamIdentifier.AidType, 0) == c_AidTypeDirectional)
                {
                    returnValue = true;
                }

                return returnValue;
            }

            /// <summary>
            /// Determines whether the currently open firmware definition is of type omni.
            /// </summary>
            /// <returns>True for firmware definitions of type omni.  False otherwise.</returns>
            public bool AidTypeIsOmni()
            {
                bool returnValue = false;

                // Same cached AidType test, against the omni value 1.
                if (m_FirmwareData.ParameterValues.GetParamValue(MemoryTypeID.GlobalParams, ParamIdentifier.AidType, 0) == c_AidTypeOmni)
                {
                    returnValue = true;
                }

                return returnValue;
            }
            /// <summary>
            /// Same cached AidType test as the two methods above, against the value 3.
            /// </summary>
            public bool AidTypeIsDirectionalOnly()
            {
                bool returnValue = false;

                if (m_FirmwareData.ParameterValues.GetParamValue(MemoryTypeID.GlobalParams, ParamIdentifier.AidType, 0) == c_AidTypeDirectionalOnly)
                {
                    returnValue = true;
                }

                return returnValue;
            }


			public bool AidTypeIsHighFrequencyDirectional()
			{
				// Detected by whether the firmware defines GeneralMax in the AdaptivityVals block,
				// not by AidType, so it can be true alongside any AidType value; SaveMSGCurvesData
				// tests it first.
				return m_FirmwareData.GetParamDefinition(MemoryTypeID.AdaptivityVals, ParamIdentifier.GeneralMax, 0) != null;
			}



            private void ReadCalculationResult_AAD(bool bReadRcvMicCalData)
            {
                // The AAD variant shares the reader used by the transparent time-domain path.
                ReadCalculationResult_TD_Dir(bReadRcvMicCalData);
            }

            /// <summary>
            /// This method was copied from the base class HiProFBCInitialization
            /// Reads the FBC initialization measurements and calibration data from the instrument
            /// and prepares the Max Stable Gain calculation inputs.
            /// </summary>
            private void ReadCalculationResult_TD_Dir(bool bReadRcvMicCalData)
            {

                // The lists fill in the order the FBCInit definitions are enumerated, so that
                // order sets the sample order of each array. The exponents start at
                // Double.MaxValue; if none is found, 2 to the minus that value is 0 and every
                // scaled sample becomes 0.
                List<double> omniStim = new List<double>(c_NumberOfSamples);
                List<double> dirStim = new List<double>(c_NumberOfSamples);
                List<double> stim = new List<double>(c_NumberOfSamples);
                double omniExponent = Double.MaxValue;
                double dirExponent = Double.MaxValue;
                double[] RcvCal_dBFS = new double[c_NumberOfChannels];
                double[] MicCal_dF = new double[c_NumberOfChannels];
                double[] steerVector = new double[32]; // This must be 32 to sync with FBC_SteeringVector[32]
                double[] gainCompVector = new double[c_NumberOfChannels];
                double feedbackSpeed = 0;
                double betaInit = 0;

                // The whole FBCInit block is read from the instrument into the cached values
                // before anything is collected from it.
                FirmwareProtocol.Read(this.InstrumentHandle, m_FirmwareData, MemoryTypeID.FBCInit, false);  // import all FBCInit parameters

                foreach (IParamDefinition def in m_FirmwareData.GetParameterCollection(MemoryTypeID.FBCInit).ParameterDefinitionList)
                {
                    double value = m_FirmwareData.ParameterValues.GetParamValue(MemoryTypeID.FBCInit, def.ParameterIdentifier, (int)def.Channel);

                    // Each case pairs two identifiers that feed the same list or exponent, so
                    // either parameter layout fills the same inputs; when both exponents of a pair
                    // exist, the one enumerated last wins.
                    switch (def.ParameterIdentifier)
                    {

                        case ParamIdentifier.OmniStim:
                            stim.Add(value);
                            break;
                        case ParamIdentifier.MeasOmniResponse:
                        case ParamIdentifier.MeasOmniResponseIFBD:
                            omniStim.Add(value);
                            break;
                        case ParamIdentifier.DirStim:
                        case ParamIdentifier.MeasDirResponseIFBD:
                            dirStim.Add(value);
                            break;
                        case ParamIdentifier.Tot_Fdbk_Est_Exponent:
                        case ParamIdentifier.MeasOmniSTExponentIFBD:
                            omniExponent = value;
                            break;
                        case ParamIdentifier.SigSourceExponent:
                        case ParamIdentifier.MeasDirSTExponentIFBD:
                            dirExponent = value;
                            break;
                    }
                }

                IParameterCollection FBC_SteeringVector_InitValues = m_FirmwareData.GetParameterCollection(MemoryTypeID.FBC_SteeringVector);
                // Without a steering-vector block both arrays become null, and the assignment at
                // the end is skipped, leaving the steering, gain-compensation and beta inputs as
                // they were.
                if (FBC_SteeringVector_InitValues == null)
                {
                    steerVector = null;
                    gainCompVector = null;
                }
                else
                {
                    FirmwareProtocol.Read(this.InstrumentHandle, m_FirmwareData, MemoryTypeID.FBC_SteeringVector, false);  // Read FBC_SteeringVector values

                    // If the block exists but lacks the steering parameter, both arrays stay
                    // zero-filled yet non-null, so zeros and a beta of 0 are still assigned at the
                    // end.
                    if (m_FirmwareData.ParamExists(MemoryTypeID.FBC_SteeringVector, ParamIdentifier.FBC_SteeringVector, 0))
                    {
                        for (int i = 0; i < 32; i++)
                        {
                            steerVector[i] = m_FirmwareData.ParameterValues.GetParamValue(MemoryTypeID.FBC_SteeringVector, ParamIdentifier.FBC_SteeringVector, i);
                        }

                        for (int i = 0; i < c_NumberOfChannels; i++)  //  Read Gain_Comp_LMS_Vector
                        {
                            gainCompVector[i] = m_FirmwareData.ParameterValues.GetParamValue(MemoryTypeID.FBC_SteeringVector, ParamIdentifier.Gain_Comp_LMS_Vector, i);
                        }

                        feedbackSpeed = m_FirmwareData.ParameterValues.GetParamValue(MemoryTypeID.FBC_SteeringVector, ParamIdentifier.FDBK_SPEED_L, 0);
                        // Adds 6.02 dB per unit of feedback speed to every entry: a speed of 2
                        // raises each gain-compensation value by 12.04.
                        for(int j=0; j<gainCompVector.Length; j++)
                             gainCompVector[j] = gainCompVector[j] + 6.02 * feedbackSpeed;

                        betaInit = m_FirmwareData.ParameterValues.GetParamValue(MemoryTypeID.FBC_SteeringVector, ParamIdentifier.FDBK_BETA_INIT, 0);
                    }
                }

                // Samples are mantissas sharing one exponent: an exponent of 3 gives a scale of
                // 2^-3 = 0.125, so a raw value of 8 becomes 1.
                double omniScale = Math.Pow(2, -omniExponent);

                for (int i = 0; i < omniStim.Count; i++)
                {
                    omniStim[i] = omniStim[i] * omniScale;
                }
                double dirScale = Math.Pow(2, -dirExponent);

                for (int i = 0; i < dirStim.Count; i++)
                {
                    dirStim[i] = dirStim[i] * dirScale;
                    
                }

                // Fills the two 16-entry arrays in place from the calibration block, reading that
                // block from the instrument only when the flag is true.
                ReadReceiverAndMicrophoneCalibrationData(bReadRcvMicCalData, ref RcvCal_dBFS, ref MicCal_dF);

                //assign the NoiseLevelSetting into the inputs
                this.MSGInputs.StimulusLeveldBFS = NoiseLevelSetting.Value;

                //this statement is critical for correct desired feedback cancelation character.
                this.MSGInputs.OutputCalibrationdB = RcvCal_dBFS;           
                this.MSGInputs.MicrophoneFrequencyResponseCalibrationdB = MicCal_dF;

                //bulk & tapToUpdate copied from HiProFBCInitialization--no differ between existing instruments.
                if (BulkDelay != 0)
                {
                    // Both branches end with BulkDelay in the inputs; a zero delay is stored as 0
                    // either way.
                    this.MSGInputs.nBulkDelay = BulkDelay;
                }
                else
                {
                    this.MSGInputs.nBulkDelay = 0;
                }


                // While the sentinel is unchanged, AdaptationSpeed 1 gives 2 and any other value
                // gives 3, through GetTapToUpdateValue.
                if (TapToUpdate == DEFAULT_TapToUpdate)
                {
                    this.MSGInputs.nTapToUpdate = GetTapToUpdateValue();
                }
                else
                {
                    this.MSGInputs.nTapToUpdate = TapToUpdate;
                }

                // ToArray copies the scaled lists into new arrays, so later changes to the lists
                // would not reach the inputs.
                this.MSGInputs.MeasuredOmniResponse = omniStim.ToArray();
                this.MSGInputs.MeasuredDirResponse = dirStim.ToArray();
                this.MSGInputs.Stimulus = stim.ToArray();

                if (steerVector != null)
                {
                    this.MSGInputs.SteeringVector = steerVector;
                    this.MSGInputs.GainCompVector = gainCompVector;
                    this.MSGInputs.BetaInit = betaInit;
                }
            }

            /// <summary>
            /// Fills the same inputs as the time-domain reader, but splits the directional response
            /// into front and rear dipole parts and also collects the three JMA weight sets, scaled
            /// by a power of two derived from MaxProcessGain.
            /// </summary>
            private void ReadCalculationResult_JMA(bool bReadRcvMicCalData)
            {

                   List<double> omniStim = new List<double>(c_NumberOfSamples);
                   List<double> frontStim = new List<double>(c_NumberOfSamples);
                   List<double> rearStim = new List<double>(c_NumberOfSamples);
                   List<double> stim = new List<double>(c_NumberOfSamples);

                   List<double> omniWeights = new List<double>(c_NumberOfChannels);
                   List<double> frontDipoleWeights = new List<double>(32);
                   List<double> rearDipoleWeights = new List<double>(32);

                   double omniExponent = Double.MaxValue;
                   double frontExponent = Double.MaxValue;
                   double rearExponent = Double.MaxValue;
                   double[] RcvCal_dBFS = new double[c_NumberOfChannels];
                   double[] MicCal_dF = new double[c_NumberOfChannels];

                    IParameterCollection paramCollection = m_FirmwareData.GetParameterCollection(MemoryTypeID.FBCInit);
                   FirmwareProtocol.Read(this.InstrumentHandle, m_FirmwareData, MemoryTypeID.FBCInit, false);  // import all FBCInit parameters

                   foreach (IParamDefinition def in paramCollection.ParameterDefinitionList)
                   {
                       double value = m_FirmwareData.ParameterValues.GetParamValue(MemoryTypeID.FBCInit, def.ParameterIdentifier, (int)def.Channel);

                       switch (def.ParameterIdentifier)
                       {

                           case ParamIdentifier.OmniStim:
                               stim.Add(value);
                               break;
                           case ParamIdentifier.MeasOmniResponse:
                           case ParamIdentifier.MeasOmniResponseIFBD:
                               omniStim.Add(value);
                               break;
                           case ParamIdentifier.DirStim:
                           case ParamIdentifier.MeasDirResponseIFBD:
                               frontStim.Add(value);
                               break;
                           // The rear dipole samples and their exponent exist only in this layout;
                           // each response list gets its own exponent-based scale, as in the
                           // time-domain reader.
                           case ParamIdentifier.JMA_DipoleRearStim:
                           case ParamIdentifier.MeasRearResponseIFBD:
                               rearStim.Add(value);
                               break;
                           case ParamIdentifier.Tot_Fdbk_Est_Exponent:  // MeasOmniSTExponentIFBD
                           case ParamIdentifier.MeasOmniSTExponentIFBD:
                               omniExponent = value;
                               break;
                           case ParamIdentifier.SigSourceExponent:  // MeasDirSTExponentIFBD
                           case ParamIdentifier.MeasDirSTExponentIFBD:
                               frontExponent = value;
                               break;
                           case ParamIdentifier.JMA_DipoleRearStimExp: // MeasRearSTExponentIFBD
                           case ParamIdentifier.MeasRearSTExponentIFBD:
                               rearExponent = value;
                               break;

                       }
                   }

                   double omniScale = Math.Pow(2, -omniExponent);

                   for (int i = 0; i < omniStim.Count; i++)
                   {
                       omniStim[i] = omniStim[i] * omniScale;

                   }
                   // For example, a front exponent of 2 and a rear exponent of 4 scale raw samples
                   // by 0.25 and 0.0625.
                   double frontScale = Math.Pow(2, -frontExponent);
                   double rearScale = Math.Pow(2, -rearExponent);


                   for (int i = 0; i < frontStim.Count; i++)
                   {
                       frontStim[i] = frontStim[i] * frontScale;
                       rearStim[i] = rearStim[i] * rearScale;

                   }



                   ReadReceiverAndMicrophoneCalibrationData(bReadRcvMicCalData, ref RcvCal_dBFS, ref MicCal_dF);

                   //assign the NoiseLevelSetting into the inputs
                   this.MSGInputs.StimulusLeveldBFS = this.NoiseLevelSetting.Value;

                   //this statement is critical for correct desired feedback cancelation character.
                   this.MSGInputs.OutputCalibrationdB = RcvCal_dBFS;
                   this.MSGInputs.MicrophoneFrequencyResponseCalibrationdB = MicCal_dF;

                   //bulk & tapToUpdate copied from HiProFBCInitialization--no differ between existing instruments.
                   if (BulkDelay != 0)
                   {
                       this.MSGInputs.nBulkDelay = BulkDelay;
                   }
                   else
                   {
                       this.MSGInputs.nBulkDelay = 0;
                   }


                   if (TapToUpdate == DEFAULT_TapToUpdate)
                   {
                       this.MSGInputs.nTapToUpdate = GetTapToUpdateValue();
                   }
                   else
                   {
                       this.MSGInputs.nTapToUpdate = TapToUpdate;
                   }

                   // JMA Algorithm -- Extraction of Firmware Weights

                   IParameterCollection JMA_Weights_InitValues = m_FirmwareData.GetParameterCollection(MemoryTypeID.JMA_Weights);

                   // Stays 1 when MaxProcessGain is absent from the JMA_Weights block, leaving the
                   // weights unscaled.
                   double scaleValues1 = 1.0;
                   // Values come from the cache; this method does not read the JMA_Weights block
                   // from the instrument.
                   foreach (IParamDefinition def in JMA_Weights_InitValues.ParameterDefinitionList)
                   {
                       double value = m_FirmwareData.ParameterValues.GetParamValue(MemoryTypeID.JMA_Weights, def.ParameterIdentifier, (int)def.Channel);

                       switch (def.ParameterIdentifier)
                       {

                           case ParamIdentifier.JMA_OmniWeight:
                               omniWeights.Add(value);
                               break;
                           case ParamIdentifier.JMA_DipoleFrontWeight:
                               frontDipoleWeights.Add(value);
                               break;
                           case ParamIdentifier.JMA_DipoleRearWeight:
                               rearDipoleWeights.Add(value);
                               break;
                           case ParamIdentifier.MaxProcessGain:
                               scaleValues1 = value;
                               // Turns dB into a power of two, rounding down: 13 dB gives 13 /
                               // 6.02 ≈ 2.16, floor 2, scale 4; 5 dB gives 0.83, floor 0, scale 1;
                               // -3 dB gives -0.50, floor -1, scale 0.5.
                               scaleValues1 = scaleValues1 / 6.02;  // Convert dB into bits
                               scaleValues1 = Math.Floor(scaleValues1);
                               scaleValues1 = Math.Pow(2, scaleValues1);
                               break;
                       }
                   }

                  // These arrays replace earlier values in the inputs; MeasuredDirResponse, which
                  // only the time-domain reader sets, keeps its earlier content.
                  MSGInputs.MeasuredOmniResponse = omniStim.ToArray();
                  MSGInputs.MeasuredFrontDipoleResponse = frontStim.ToArray();
                  MSGInputs.MeasuredRearDipoleResponse = rearStim.ToArray();
                  MSGInputs.Stimulus = stim.ToArray();
                   MSGInputs.JMA_Omni_Weights = omniWeights.ToArray();
                   MSGInputs.JMA_Front_Dipole_Weights = frontDipoleWeights.ToArray();
                   MSGInputs.JMA_Rear_Dipole_Weights = rearDipoleWeights.ToArray();

                   // Each of the first 32 entries of the three weight arrays is multiplied by the
                   // same power-of-two scale.
                   for (int i = 0; i < 32; i++)
                   {
                       MSGInputs.JMA_Omni_Weights[i] = MSGInputs.JMA_Omni_Weights[i] * scaleValues1;
                       MSGInputs.JMA_Front_Dipole_Weights[i] = MSGInputs.JMA_Front_Dipole_Weights[i] * scaleValues1;
                       MSGInputs.JMA_Rear_Dipole_Weights[i] = MSGInputs.JMA_Rear_Dipole_Weights[i] * scaleValues1;

                   }
            }

        
            public virtual void ReadCalculationResult(bool bReadRcvMicCalData)
            {
                // Starts as disabled; a present FBC_TapLength block promotes it to omni
                // adaptivity, and that block's ISKAN_Flags_FBC_Type value, when defined, overrides
                // both once the block has been read from the instrument.
                uint iFBCType = (uint)AidType.AdaptivityDisabled;

                if (m_FirmwareData.GetParameterCollection(MemoryTypeID.FBC_TapLength) != null)  
                {
                    iFBCType = (uint)AidType.OmniAdaptivity;
                    FirmwareProtocol.Read(this.InstrumentHandle, m_FirmwareData, MemoryTypeID.FBC_TapLength, false);

                    if (m_FirmwareData.GetParamDefinition(MemoryTypeID.FBC_TapLength, ParamIdentifier.ISKAN_Flags_FBC_Type, 0) != null)
                    {
                        iFBCType = (uint)m_FirmwareData.ParameterValues.GetParamValue(MemoryTypeID.FBC_TapLength, ParamIdentifier.ISKAN_Flags_FBC_Type, 0);
                    }
                }

                // Only JMA gets its own reader; omni adaptivity, disabled and any unrecognized
                // type all end in ReadCalculationResult_TD_Dir.
                switch (iFBCType)
                {
                    case (uint)AidType.OmniAdaptivity:      // Time-Domain version of DD FBC
                        ReadCalculationResult_AAD(bReadRcvMicCalData);
                        break;
                    case (uint)AidType.JMA:    // JMA Expert 
                        ReadCalculationResult_JMA(bReadRcvMicCalData);
                        break;
                    default:
                    case (uint)AidType.AdaptivityDisabled:  //  FBC_DISABLED -- Trans-parent mode
                        ReadCalculationResult_TD_Dir(bReadRcvMicCalData); 
                        break;
                }
            }

            /// <summary>
            /// This method was copied from the base class HiProFBCInitialization
            /// This method performs the FBC Data Validation Check
            /// It uses the FBC-Initialization filter coefficients performs a calculation
            /// of the Max Stable Gain
            /// </summary>
            public void PerformFBCDataValidation()
            {
                // The specification's calculation object must implement IFBCInitAndMSGCalculation;
                // otherwise FBCInitErrorException is thrown before MSGResults changes.
                IFBCInitAndMSGCalculation msgCalculations = m_FirmwareData.FirmwareSpecification.MaxStableGainCalculations as IFBCInitAndMSGCalculation;

                if (msgCalculations == null)
                {
                    throw new FBCInitErrorException("FBCInit::PerformFBCDataValidation - MaxStableGainCalculations not available.");
                }
                // Consumes MSGInputs as filled by ReadCalculationResult and replaces MSGResults;
                // diagnosticsData is passed so the same object can later be saved with the curves.
                MSGResults = msgCalculations.GenerateCurvesFiltersAndBulkDelay(MSGInputs, this.diagnosticsData);

                // Bias headroom below Unity Gain Boundary
                double dHeadRoom = 1.0;
                // Headroom is subtracted only when JMA_Weights defines MaxProcessGain; the initial
                // 1.0 is never applied. With MaxProcessGain 6, a curve point of 30 dB becomes 24
                // dB.
                if (m_FirmwareData.GetParameterCollection(MemoryTypeID.JMA_Weights) != null)
                {
                    if (m_FirmwareData.GetParamDefinition(MemoryTypeID.JMA_Weights, ParamIdentifier.MaxProcessGain, 0) != null)
                    {
                        dHeadRoom = m_FirmwareData.ParameterValues.GetParamValue(MemoryTypeID.JMA_Weights, ParamIdentifier.MaxProcessGain, 0);
                        for (int i = 0; i < MSGResults.FbcOffOmniCurve.Length; i++)
                        {
                            MSGResults.FbcOffOmniCurve[i] -= dHeadRoom;
                            MSGResults.FbcOnOmniCurve[i] -= dHeadRoom;
                        }
                        for (int i = 0; i < MSGResults.FbcOffDirectionalCurve.Length; i++)
                        {
                            MSGResults.FbcOffDirectionalCurve[i] -= dHeadRoom;
                            MSGResults.FbcOnDirectionalCurve[i] -= dHeadRoom;
                        }
						// The high-frequency directional curves are optional in the results and
						// are shifted only when present.
						if (MSGResults.FbcOffHFDirectionalCurve != null)
						{
							for (int i = 0; i < MSGResults.FbcOffHFDirectionalCurve.Length; i++)
							{
								MSGResults.FbcOffHFDirectionalCurve[i] -= dHeadRoom;
								MSGResults.FbcOnHFDirectionalCurve[i] -= dHeadRoom;
							}
						} 
                    }
                }
            }

            /// <summary>
            /// Indicates whether the the MSG Calculations produced valid results.
            /// </summary>
            /// <returns></returns>
            public bool FBCCalculationsValid()
            {
                // Only the Invalid state fails; every other validity value counts as valid.
                // MSGResults must already be set by PerformFBCDataValidation or through the
                // property.
                if (MSGResults.Validity == MaxStableGainValidity.Invalid)
                {
                    return false;
                }
                else return true;
            }

            public void SaveMSGInputsResults()
            {
                // Attaches both objects to the firmware MSG data; nothing is written to the
                // instrument here.
                this.m_FirmwareData.MSGData.MaxStableGainResults = this.MSGResults;
                this.m_FirmwareData.MSGData.MaxStableGainInputs = this.MSGInputs;

            }
            /// <summary>
            /// This method was copied from the base class HiProFBCInitialization
            /// FBC Initialization Results are saved to a local memory memory buffers.
            /// It modifies the memory buffers for each memory type and sets up calls to 
            /// actually save the memory buffers into the instrument.
            /// 
            /// </summary>
            public void SaveFBCInitResults()
            {
                // The completion flag is cleared in the instrument first, so if a later step
                // throws, the instrument is not left marked complete over partial data;
                // SaveInitializationFlags sets it again at the end.
                ResetFBCInitCompleteFlag();

                // Bulk delay and sub-band filters reach the instrument before any curve or flag is
                // saved.
                SaveStaticFilters();
                SaveMSGCurvesData();
                // The MSGData parameter values are written after SaveMSGCurvesData has
                // attached the results to the firmware data; the initialization flags come last.
                SaveMsgDataToEEPROM();              
                SaveInitializationFlags();
            }

            /// <summary>
            /// This method was copied from the base class HiProFBCInitialization
            /// The MSG Curves save process
            /// </summary>
            private void SaveMsgDataToEEPROM()
            {
                //Table19: Max-Stable Gain Data: Curves Data (high and low frequencies) 
                if (m_FirmwareData.MemoryBlockCollection.CreateOrFind(MemoryTypeID.MSGData) != null)
                {
                    // For each stored frequency, the index of its point in the calculated curve is
                    // collected in FrequencyHz order, after casting to int: with FrequencyHz 100,
                    // 200, 300, 500 the indexes for 200 and 500 are 1 and 3.
                    int i;
                    List<int> msgFreqIndexes = new List<int>();

                    for (i = 0; i < MSGResults.FrequencyHz.Length; i++)
                    {
                        if (MSGFrequencies.Contains((int)MSGResults.FrequencyHz[i]))
                        {
                            msgFreqIndexes.Add(i);
                        }
                    }

                    // Slot i takes the i-th collected index, which matches MSGFrequencies[i] only
                    // when FrequencyHz lists each stored frequency once and in the same order; if
                    // a frequency is missing there are too few indexes and
                    // ArgumentOutOfRangeException is thrown.
                    for (i = 0; i < MSGFrequencies.Count; i++)
                    {
                        // Per slot, FBC-off omni, FBC-on omni, FBC-off directional and FBC-on
                        // directional points go to the four Ext_FDBK parameters in that order.
                        m_FirmwareData.ParameterValues.SetParamValue(MemoryTypeID.MSGData, ParamIdentifier.Ext_FDBK_VAR_OUT_Offset, i, MSGResults.FbcOffOmniCurve[msgFreqIndexes[i]]);
                        m_FirmwareData.ParameterValues.SetParamValue(MemoryTypeID.MSGData, ParamIdentifier.Ext_FDBK_VAR_IN_Offset, i, MSGResults.FbcOnOmniCurve[msgFreqIndexes[i]]);
                        m_FirmwareData.ParameterValues.SetParamValue(MemoryTypeID.MSGData, ParamIdentifier.Ext_FDBK_VAR_OUT_Addr, i, MSGResults.FbcOffDirectionalCurve[msgFreqIndexes[i]]);
                        m_FirmwareData.ParameterValues.SetParamValue(MemoryTypeID.MSGData, ParamIdentifier.Ext_FDBK_VAR_IN_Addr, i, MSGResults.FbcOnDirectionalCurve[msgFreqIndexes[i]]);

						// The high-frequency curves fill the ASIC_Initialized and MinFuncGain
						// slots only when the results carry them and the firmware defines those
						// parameters.
						if (MSGResults.FbcOffHFDirectionalCurve != null && m_FirmwareData.GetParamDefinition(MemoryTypeID.MSGData, ParamIdentifier.ASIC_Initialized, 0) != null)
						{
							m_FirmwareData.ParameterValues.SetParamValue(MemoryTypeID.MSGData, ParamIdentifier.ASIC_Initialized, i, MSGResults.FbcOffHFDirectionalCurve[msgFreqIndexes[i]]);
						}

						if (MSGResults.FbcOnHFDirectionalCurve != null && m_FirmwareData.GetParamDefinition(MemoryTypeID.MSGData, ParamIdentifier.MinFuncGain, 0) != null)
						{
							m_FirmwareData.ParameterValues.SetParamValue(MemoryTypeID.MSGData, ParamIdentifier.MinFuncGain, i, MSGResults.FbcOnHFDirectionalCurve[msgFreqIndexes[i]]);
						}
                    }

                    // With block version 3 the MSGData block is written with its first flag false
                    // and then burned by a separate command; otherwise one write with the first
                    // flag true and the second false is used.
                    if (FirmwareCommands.IsCommandSupported(FirmwareCommand.ReadWriteBlockVersion3))
                    {
                        FirmwareProtocol.Write(this.InstrumentHandle, m_FirmwareData.MemoryBlockCollection, this.InstrumentHandle.GetLiveInstrumentMemoryBlocks(m_FirmwareData),
                            MemoryTypeID.MSGData, m_FirmwareData.FirmwareSpecification.RamEepromSpecification, false, true, true);
                        FirmwareCommands.BurnRAMBlock(MemoryTypeID.MSGData);
                    }
                    else
                    {
                        FirmwareProtocol.Write(this.InstrumentHandle, m_FirmwareData.MemoryBlockCollection, this.InstrumentHandle.GetLiveInstrumentMemoryBlocks(m_FirmwareData),
                            MemoryTypeID.MSGData, m_FirmwareData.FirmwareSpecification.RamEepromSpecification, true, false, true);
                    }
                }
            }

            /// <summary>
            /// This method was copied from the base class HiProFBCInitialization
            /// Other Initialization data was saved to local memory buffers. This method saved the local memory buffers
            /// containing other Initialization data.
            /// 
            /// </summary>
            private void SaveInitializationFlags()
            {
                // 1. Table 
                //GlobalParams.FBCInitComplete - 1 
                ParameterWrapper fbcInitComplete = ParameterWrapper.Create(this.m_FirmwareData.ParameterValues, MemoryTypeID.GlobalParams, ParamIdentifier.FBCInitComplete, 0);
                        
                // Only the cached value changes here; the GlobalParams write at the end sends it
                // with the other flags.
                if (fbcInitComplete != null)
                    {
                        fbcInitComplete.Value = c_FBCInitializationComplete;
                    }

                // value from 1 to 0
                if (IFBDEstEnabled())
                {

                    // An enabled IFBD estimator is switched off in the cache once results are
                    // saved; a disabled one is left as it is.
                    ParameterWrapper iBfdEnabled = ParameterWrapper.Create(this.m_FirmwareData.ParameterValues, MemoryTypeID.GlobalParams, ParamIdentifier.IFBD_Enabled, 0);

                    if (iBfdEnabled != null)
                    {
                        iBfdEnabled.Value = c_IFBD_Disabled;
                    }
                }

                // MSGValid is set to 1 after every saved attempt, whatever the calculation's
                // validity.
                ParameterWrapper msgValid = ParameterWrapper.Create(this.m_FirmwareData.ParameterValues, MemoryTypeID.GlobalParams, ParamIdentifier.MSGValid, 0);
                if (msgValid != null)
                {
                    msgValid.Value = c_FBCInitializationAttempted;
                }
            
                // 2. FBC Init Information -> Commit to EEPROM

                if (FirmwareCommands.IsCommandSupported(FirmwareCommand.BurnRAMBlock))
                    {
                        // When BurnRAMBlock is supported, GlobalParams is written with its first
                        // flag false and then burned; otherwise a single write passes true for
                        // that flag.
                        FirmwareProtocol.Write(this.InstrumentHandle, m_FirmwareData, MemoryTypeID.GlobalParams, false, true, false);
                        FirmwareCommands.BurnRAMBlock(MemoryTypeID.GlobalParams);
                    }
                    else
                    {
                        FirmwareProtocol.Write(this.InstrumentHandle, m_FirmwareData, MemoryTypeID.GlobalParams, true, true, false);
                    }
                
            }

            /// <summary>
            /// This method was copied from the base class HiProFBCInitialization
            /// Other Static Filter Initialization data was saved to local memory buffers. 
            /// This method saved the local memory buffers
            /// containing other Static Filter data.
            /// 
            /// </summary>
            private void SaveStaticFilters()
            {

                m_FirmwareData.GetParameterCollection(MemoryTypeID.BulkDelay);

                // The calculated bulk delay goes into the cached BulkDelay block; firmware without
                // that parameter skips it.
                ParameterWrapper bulkDelay = ParameterWrapper.Create(this.m_FirmwareData.ParameterValues, MemoryTypeID.BulkDelay, ParamIdentifier.BulkDelay, 0);
                if (bulkDelay != null)
                    bulkDelay.Value = MSGResults.BulkDelay;

                // Up to 96 channels per filter: row 0 of SubBandFilters goes to SBFB_OUT_C and row
                // 1 to SBFB_IN_C, and channels the firmware does not define give a null wrapper
                // and are skipped.
                for (int i = 0; i < c_SubbandChannelMax; i++)
                {
                    bulkDelay = ParameterWrapper.Create(this.m_FirmwareData.ParameterValues, MemoryTypeID.BulkDelay, ParamIdentifier.SBFB_OUT_C, i);
                    if (bulkDelay != null)
                        bulkDelay.Value = MSGResults.SubBandFilters[c_OmniVectorIndex][i];

                    bulkDelay = ParameterWrapper.Create(this.m_FirmwareData.ParameterValues, MemoryTypeID.BulkDelay, ParamIdentifier.SBFB_IN_C, i);
                    if (bulkDelay != null)
                        bulkDelay.Value = MSGResults.SubBandFilters[c_DirectionalVectorIndex][i];
                }

                // Same two write paths as for MSGData, except that the write without block version
                // 3 passes true for its second flag as well.
                if (FirmwareCommands.IsCommandSupported(FirmwareCommand.ReadWriteBlockVersion3))
                {
                    FirmwareProtocol.Write(this.InstrumentHandle, m_FirmwareData.MemoryBlockCollection, this.InstrumentHandle.GetLiveInstrumentMemoryBlocks(m_FirmwareData), 
                        MemoryTypeID.BulkDelay, m_FirmwareData.FirmwareSpecification.RamEepromSpecification, false, true, true);
                    FirmwareCommands.BurnRAMBlock(MemoryTypeID.BulkDelay);
                }
                else
                {
                    FirmwareProtocol.Write(this.InstrumentHandle, m_FirmwareData.MemoryBlockCollection, this.InstrumentHandle.GetLiveInstrumentMemoryBlocks(m_FirmwareData),
                        MemoryTypeID.BulkDelay, m_FirmwareData.FirmwareSpecification.RamEepromSpecification, true, true, true);
                }
            }

            /// <summary>
            /// This method saves the MSG calculation results into the MSG data of the firmware
            /// since the GUI does not have the Useconds number defined for any of the used frequencies   
            /// </summary>
            private void SaveMSGCurvesData()
            {
                // Repeats SaveMSGInputsResults so the MSG data carries the results being saved
                // even if that method was never called.
                this.m_FirmwareData.MSGData.MaxStableGainResults = this.MSGResults;
                this.m_FirmwareData.MSGData.MaxStableGainInputs = this.MSGInputs;

                // The frequency axis is set before the curves that are plotted against it.
                m_FirmwareData.MSGData.SetDigitalFrequency(MSGResults.FrequencyHz);

                // The order of tests decides which curves are kept: high-frequency directional
                // wins over every AidType, omni keeps only omni curves, directional-only keeps
                // only directional curves, and directional keeps both. When none match, only the
                // frequency axis and diagnostics are set.
                if (AidTypeIsHighFrequencyDirectional())
                {
                    //Low-Freq Dir
                    m_FirmwareData.MSGData.SetOnOmniDigitalMSGCurve(MSGResults.FbcOnOmniCurve);
                    m_FirmwareData.MSGData.SetOffOmniDigitalMSGCurve(MSGResults.FbcOffOmniCurve);
                    m_FirmwareData.MSGData.SetOnDirectionalDigitalMSGCurve(MSGResults.FbcOnDirectionalCurve);
                    m_FirmwareData.MSGData.SetOffDirectionalDigitalMSGCurve(MSGResults.FbcOffDirectionalCurve);

                    //Highfrequency Dir
                    m_FirmwareData.MSGData.SetOnHFDirectionalDigitalMSGCurve(MSGResults.FbcOnHFDirectionalCurve);
                    m_FirmwareData.MSGData.SetOffHFDirectionalDigitalMSGCurve(MSGResults.FbcOffHFDirectionalCurve);

                }
				// Classic Omni 
                else if (AidTypeIsOmni())
                {
                    m_FirmwareData.MSGData.SetOnOmniDigitalMSGCurve(MSGResults.FbcOnOmniCurve);
                    m_FirmwareData.MSGData.SetOffOmniDigitalMSGCurve(MSGResults.FbcOffOmniCurve);
                }
                else if (AidTypeIsDirectionalOnly())
                {
                    m_FirmwareData.MSGData.SetOnDirectionalDigitalMSGCurve(MSGResults.FbcOnDirectionalCurve);
                    m_FirmwareData.MSGData.SetOffDirectionalDigitalMSGCurve(MSGResults.FbcOffDirectionalCurve);
                }
				else if (AidTypeIsDirectional())
                {
                    m_FirmwareData.MSGData.SetOnOmniDigitalMSGCurve(MSGResults.FbcOnOmniCurve);
                    m_FirmwareData.MSGData.SetOffOmniDigitalMSGCurve(MSGResults.FbcOffOmniCurve);
                    m_FirmwareData.MSGData.SetOnDirectionalDigitalMSGCurve(MSGResults.FbcOnDirectionalCurve);
                    m_FirmwareData.MSGData.SetOffDirectionalDigitalMSGCurve(MSGResults.FbcOffDirectionalCurve);
                }

                // The diagnostics filled during the calculation travel with the saved curves.
                m_FirmwareData.MSGData.FBCDiagnosticsData = this.diagnosticsData;
                return;

            }



            /// <summary>
            /// This method was copied from the base class HiProFBCInitialization
            /// 
            /// </summary>
            private bool IFBDEstEnabled()
            {
                // Check to see whether the IFBD estimatore is enabled in DSP

                bool ifbdEnabled = false;
                // A missing parameter leaves 0 and gives false; only an exact cached value of 1
                // counts as enabled, and the instrument is not read.
                double dIFBDEnabled = 0;

                ParameterWrapper iBfdEnabled = ParameterWrapper.Create(this.m_FirmwareData.ParameterValues, MemoryTypeID.GlobalParams, ParamIdentifier.IFBD_Enabled, 0);
                if (iBfdEnabled != null)
                {
                    dIFBDEnabled = iBfdEnabled.Value;


                }


                if (dIFBDEnabled == c_IFBD_Enabled)
                {
                    ifbdEnabled = true;
                }

                return (ifbdEnabled);
            }

       
            /// <summary>
            /// Sets all the parameters involved in FBC initialization to its corrosponding default value.
            /// </summary>
            public void ResetParameters()
            {
                // The CalFBCBulkDelay block is read first so the later write of that block keeps
                // the values this method does not reset.
                this.ReadCalFBCBulkRegion();

                //Table6.	GlobalParams
                ParameterWrapper ifbdEnabled = ParameterWrapper.Create(this.m_FirmwareData.ParameterValues, MemoryTypeID.GlobalParams, ParamIdentifier.IFBD_Enabled, 0);
                // IFBD_Enabled is set to 1 while FBCInitComplete and IFBD_Alg_Control go back to
                // their defaults; MSGValid is set to 1.
                if (ifbdEnabled != null)
                {
                    ifbdEnabled.Value = c_IFBD_Enabled;
                }                                                                           

                ParameterWrapper fbcInitComplete = ParameterWrapper.Create(this.m_FirmwareData.ParameterValues, MemoryTypeID.GlobalParams, ParamIdentifier.FBCInitComplete, 0);
                if (fbcInitComplete != null)
                {
                    fbcInitComplete.Value = fbcInitComplete.Default;
                }

                ParameterWrapper ifbdAlgControl = ParameterWrapper.Create(this.m_FirmwareData.ParameterValues, MemoryTypeID.GlobalParams, ParamIdentifier.IFBD_Alg_Control, 0);
                if (ifbdAlgControl != null)
                {
                    ifbdAlgControl.Value = ifbdAlgControl.Default;
                }
                ParameterWrapper msgValid = ParameterWrapper.Create(this.m_FirmwareData.ParameterValues, MemoryTypeID.GlobalParams, ParamIdentifier.MSGValid, 0);
                if (msgValid != null)
                {
                    msgValid.Value = c_IFBD_Enabled;
                }

                // The four bulk-delay statistics in CalFBCBulkDelay return to their defaults; a
                // getter that yields null makes that value skipped.
                ParameterWrapper prevMeanSetting = this.CalFBCBulkDelayPrevMeanSetting;
                if(prevMeanSetting != null)
                {
                    prevMeanSetting.Value = prevMeanSetting.Default;
                }
                
                ParameterWrapper currentMeanSetting = this.CalFBCBulkDelayCurrentMeanSetting;
                if (currentMeanSetting != null)
                {
                    currentMeanSetting.Value = currentMeanSetting.Default;
                }

                ParameterWrapper inFieldCountSetting = this.CalFBCBulkDelayInFieldCountSetting;
                if (inFieldCountSetting != null)
                {
                    inFieldCountSetting.Value = inFieldCountSetting.Default;
                }

                ParameterWrapper overallFieldCountSetting = this.CalFBCBulkDelayOverallInFieldCountSetting;
                if (overallFieldCountSetting != null)
                {
                    overallFieldCountSetting.Value = overallFieldCountSetting.Default;

                }
                    // GlobalParams is written before the CalFBCBulkDelay block, both with their
                    // first flag true.
                    this.FirmwareProtocol.Write(this.InstrumentHandle, m_FirmwareData, MemoryTypeID.GlobalParams, true, false, false);

                this.WriteCalFBCBulkRegion();

                // Firmware that supports the command resets its static filters itself; otherwise
                // every BulkDelay parameter is set to its default and written from here.
                if (this.FirmwareProtocol.IsValidCommand(InstrumentCommand.GetFirmwareCommands))
                {
                    FirmwareProtocol.GetFirmwareCommands(this.InstrumentHandle).ResetFBCInitialization();
                }
                else
                {
                    this.ResetManuallyFBCStaticFilters();
                }
               
                // The MSGData block is reset last, on both paths.
                this.ResetFBCMSGData();

            }

            /// <summary>
            /// Sets the fbc complete flag to its corrosponding default value.
            /// </summary>
            private void ResetFBCInitCompleteFlag()
            {
                ParameterWrapper fbc_initialized = ParameterWrapper.Create(this.m_FirmwareData.ParameterValues, MemoryTypeID.GlobalParams, ParamIdentifier.FBCInitComplete, 0);
                // The write happens only when the cached flag differs from its default, so an
                // already-clear flag causes no instrument traffic.
                if ((fbc_initialized != null) && (fbc_initialized.Value != fbc_initialized.Default))
                {
                    fbc_initialized.Value = fbc_initialized.Default;

                    // Same burn-or-commit choice as in SaveInitializationFlags.
                    if (FirmwareCommands.IsCommandSupported(FirmwareCommand.BurnRAMBlock))
                    {
                        FirmwareProtocol.Write(this.InstrumentHandle, m_FirmwareData, MemoryTypeID.GlobalParams, false, true, false);
                        FirmwareCommands.BurnRAMBlock(MemoryTypeID.GlobalParams);
                    }
                    else
                    {
                        FirmwareProtocol.Write(this.InstrumentHandle, m_FirmwareData, MemoryTypeID.GlobalParams, true, true, false);
                    }
                    // Refresh makes the instrument run with the cleared flag before the filters
                    // and curves are written.
                    this.FirmwareCommands.RefreshActive();
                }
            }

            /// <summary>
            /// Updates the fbc second attempt flag. Specifically used to facilitate customers with
            /// the three attempt rule. The flag is read at boot up and the firmware locks out
            /// from programming if attempt count is greater than two.
            /// </summary>
            /// <param name="bFlag">if set to <c>true</c> [b flag].</param>
            public void UpdateFBCInitSecondAttemptFlag(bool bFlag)
            {
                // Only the cached value changes: false gives Default and true gives MaxValue, and
                // firmware without the parameter is skipped. The caller must write GlobalParams,
                // for example with WriteGlobalParamsRegion, for it to reach the instrument.
                ParameterWrapper fbcInitComplete = ParameterWrapper.Create(this.m_FirmwareData.ParameterValues, MemoryTypeID.GlobalParams, ParamIdentifier.FBCInitializationSecondAttemptFlag, 0);
                if (fbcInitComplete != null)
                {
                    if (bFlag == false)
                    {
                        fbcInitComplete.Value = fbcInitComplete.Default;
                    }
                    else
                    {
                        fbcInitComplete.Value = fbcInitComplete.MaxValue;
                    }                    
                }
            }



            private void ReadReceiverAndMicrophoneCalibrationData(bool bReadRcvMicCalData, ref double[] ReceiverData, ref double[] MicrophoneData)
            {
                // The CAL block is preferred; only then, and only when the flag is true, is it
                // read from the instrument, otherwise cached values are used. Firmware without CAL
                // takes the same parameters from the cached JMA_Weights block.
                IParameterCollection calParamCollection = this.m_FirmwareData.GetParameterCollection(MemoryTypeID.CAL);
                MemoryTypeID memoryTypeID = MemoryTypeID.CAL;

                if (calParamCollection != null)
                {
                    if (bReadRcvMicCalData == true)
                    {
                        FirmwareProtocol.Read(InstrumentHandle, this.m_FirmwareData, MemoryTypeID.CAL, false);
                    }
                }
                else
                {
                    calParamCollection = m_FirmwareData.GetParameterCollection(MemoryTypeID.JMA_Weights);
                    memoryTypeID = MemoryTypeID.JMA_Weights;
                }

                // Only RCVR_CALSPL and MIC_CAL_FAC are picked, each stored at its channel index,
                // so channels must lie in 0 to 15 for the caller's 16-entry arrays; channels with
                // no parameter keep 0.
                foreach (IParamDefinition def in calParamCollection.ParameterDefinitionList)
                {
                    double value = m_FirmwareData.ParameterValues.GetParamValue(memoryTypeID, def.ParameterIdentifier, (int)def.Channel);
                    switch (def.ParameterIdentifier)
                    {
                        case ParamIdentifier.RCVR_CALSPL:
                            ReceiverData[(int)def.Channel] = value;
                            break;
                        case ParamIdentifier.MIC_CAL_FAC:
                            MicrophoneData[(int)def.Channel] = value;
                            break;

                    }
                }                
            }

            /// <summary>
            /// Resets the manually FBC static filters.  This is used when the file transfer is not available in the instrument.
            /// </summary>
            private void ResetManuallyFBCStaticFilters()
            {
                // Every parameter of the cached BulkDelay block is set to its definition default,
                // then the block is written with its first flag true and its second false.
                foreach (IParamDefinition def in m_FirmwareData.GetParameterCollection(MemoryTypeID.BulkDelay).ParameterDefinitionList)
                {
                    m_FirmwareData.ParameterValues.SetParamValue(MemoryTypeID.BulkDelay, def.ParameterIdentifier, (int)def.Channel, def.Default);
                }

                FirmwareProtocol.Write(this.InstrumentHandle, m_FirmwareData.MemoryBlockCollection, this.InstrumentHandle.GetLiveInstrumentMemoryBlocks(m_FirmwareData),
                    MemoryTypeID.BulkDelay, m_FirmwareData.FirmwareSpecification.RamEepromSpecification, true, false, true);
            }

            /// <summary>
            /// Resets the FBC MSG data.
            /// Resets the parameters located in MSGData memory block
            /// </summary>
            private void ResetFBCMSGData()
            {
                // Firmware without an MSGData block skips the reset entirely.
                IParameterCollection paramCollection = m_FirmwareData.GetParameterCollection(MemoryTypeID.MSGData);

                if (paramCollection != null)
                {
                    foreach (IParamDefinition def in paramCollection.ParameterDefinitionList)
                    {
                        m_FirmwareData.ParameterValues.SetParamValue(MemoryTypeID.MSGData, def.ParameterIdentifier, (int)def.Channel, def.Default);
                    }

                    FirmwareProtocol.Write(this.InstrumentHandle, m_FirmwareData.MemoryBlockCollection, this.InstrumentHandle.GetLiveInstrumentMemoryBlocks(m_FirmwareData),
                        MemoryTypeID.MSGData, m_FirmwareData.FirmwareSpecification.RamEepromSpecification, true, false, true);
                }
            }

            #endregion

            #region Public Properties
            public uint BulkDelay
            {
                // Set by the caller before ReadCalculationResult; the readers copy it into the
                // inputs unchanged.
                get { return m_BulkDelay; }
                set { m_BulkDelay = value; }
            }

            /// <summary>
            /// Gets or sets the tap to update.
            /// </summary>
            /// <value>The tap to update.</value>
            public uint TapToUpdate
            {
                // Any value other than 100 makes the readers use it directly instead of deriving
                // it from AdaptationSpeed.
                get { return m_TapToUpdate; }
                set { m_TapToUpdate = value; }
            }

            /// <summary>
            /// Gets the instrument handle.
            /// </summary>
            /// <value>The instrument handle.</value>
            public InstrumentHandle InstrumentHandle
            {
                get { return m_InstrumentHandle; }
            }

            /// <summary>
            /// Gets the firmware protocol.
            /// </summary>
            /// <value>The firmware protocol.</value>
            protected IFirmwareProtocol FirmwareProtocol
            {
                // Resolved from the handle on each access.
                get { return m_InstrumentHandle.FirmwareProtocol; }
            }

            private IFirmwareCommands FirmwareCommands
            {
                // The command object is fetched anew through the protocol on every use.
                get { return FirmwareProtocol.GetFirmwareCommands(m_InstrumentHandle); }
            }

            /// <summary>
            /// Gets or sets the max stable gain calculation inputs.
            /// </summary>
            /// <value>The MSG inputs.</value>
            public Zenrovio.Dormerex.Engineering.Firmware.MaxStableGainInputs MSGInputs
            {
                get { return m_MSGInputs; }
                set { m_MSGInputs = value; }
            }

            /// <summary>
            /// Gets or sets the max stable gain calculation results.
            /// </summary>
            /// <value>The MSG results.</value>
            public Zenrovio.Dormerex.Engineering.Firmware.MaxStableGainResults MSGResults
            {
                get { return m_MSGResults; }
                set { m_MSGResults = value; }
            }

            /// <summary>
            /// Gets the currently open firmware definition.
            /// </summary>
            /// <value>The firmware definition.</value>
            public Zenrovio.Dormerex.Engineering.Firmware.FirmwareDefinition FirmwareDefinition
            {
                get
                {
                    // Throws InvalidOperationException when the firmware data is some other
                    // IFirmwareData implementation.
                    if (m_FirmwareData is Zenrovio.Dormerex.Engineering.Firmware.FirmwareDefinition)
                    {
                        return (Zenrovio.Dormerex.Engineering.Firmware.FirmwareDefinition)m_FirmwareData;
                    }
                    throw new InvalidOperationException("The firmware data is not a firmware definition.");
                }
            }

            public IFirmwareData FirmwareData
            {
                get {  return m_FirmwareData; }
            }

            /// <summary>
            /// Gets the filename for the currently open firmware.
            /// </summary>
            /// <value>The name of the firmware filename.</value>
            public string FirmwareFilename
            {
                get
                {
                    // Splits on backslashes and rejoins with Path.Combine, so the result uses the
                    // running platform's separator: fw\dsp\a.cfx becomes fw, dsp and a.cfx joined
                    // by it. A leading backslash yields an empty first token, which Path.Combine
                    // drops.
                    string[] tokens = m_FirmwareData.FirmwareSpecification.FirmwareConfigFileEntry.FirmwareFilename.Split('\\');
                    string combinedToken = tokens[0];
                    for (int i = 1; i < tokens.Length; i++)
                    {
                        combinedToken = Path.Combine(combinedToken, tokens[i]);
                    }
                    return combinedToken;
                }
            }

            #endregion Public Properties

            #region Public Methods
            /// <summary>
            /// Overridable hook; the base implementation ignores the count and does nothing.
            /// </summary>
            public virtual void PrepareForRetry( int retryCount )
            {
                // do nothing
            }
            #endregion Public Methods

            #region Protected Properties
            /// <summary>
            /// Gets the NoiseLevel setting.
            /// </summary>
            /// <value>The NoiseLevel setting.</value>
            protected virtual ParameterWrapper NoiseLevelSetting
            {
                get
                {
                    // Builds a new wrapper over GlobalParams NoiseLoc channel 0 on each access;
                    // the noise-level methods and both readers go through it.
                    return ParameterWrapper.Create(this.m_FirmwareData.ParameterValues, MemoryTypeID.GlobalParams, ParamIdentifier.NoiseLoc, 0);
                }
            }

            /// <summary>
            /// These four virtual accessors name the CalFBCBulkDelay counters that ResetParameters
            /// returns to default; a derived class can point them at other parameters.
            /// </summary>
            protected virtual ParameterWrapper CalFBCBulkDelayPrevMeanSetting
            {
                get
                {
                    return ParameterWrapper.Create(
                        this.m_FirmwareData.ParameterValues, MemoryTypeID.CalFBCBulkDelay, ParamIdentifier.FBCInitPrevMeanBlkDelay, 0);
                }
            }

            protected virtual ParameterWrapper CalFBCBulkDelayCurrentMeanSetting
            {
                get
                {
                    return ParameterWrapper.Create(
                        this.m_FirmwareData.ParameterValues, MemoryTypeID.CalFBCBulkDelay, ParamIdentifier.FBCCumAveBlkDelay, 0);
                }
            }

            protected virtual ParameterWrapper CalFBCBulkDelayInFieldCountSetting
            {
                get
                {
                    return ParameterWrapper.Create(
                        this.m_FirmwareData.ParameterValues, MemoryTypeID.CalFBCBulkDelay, ParamIdentifier.FBCNumberOfRoutineExecutions, 0);
                }
            }

            protected virtual ParameterWrapper CalFBCBulkDelayOverallInFieldCountSetting
            {
                get
                {
                    return ParameterWrapper.Create(
                        this.m_FirmwareData.ParameterValues, MemoryTypeID.CalFBCBulkDelay, ParamIdentifier.FBCOveralNumOfRoutineExecutions, 0);
                }
            }

            /// <summary>
            /// Reads the cal FBC bulk region.
            /// </summary>
            protected virtual void ReadCalFBCBulkRegion()
            {

                // Reads CalFBCBulkDelay with its last flag true, unlike the other block reads
                // here, which pass false.
                FirmwareProtocol.Read(this.InstrumentHandle, FirmwareData, MemoryTypeID.CalFBCBulkDelay, true);
            }

            /// <summary>
            /// Writes the cal FBC bulk region.
            /// </summary>
            protected virtual void WriteCalFBCBulkRegion()
            {

                // Writes the cached CalFBCBulkDelay block with its first flag true, as
                // ResetParameters needs after changing the counters.
                FirmwareProtocol.Write(this.InstrumentHandle, FirmwareData, MemoryTypeID.CalFBCBulkDelay, true, false, false);
            }
            #endregion Protected Properties

            #region Private Methods

            private uint GetTapToUpdateValue()
            {
                // An AdaptationSpeed of exactly 1 gives 2; any other value gives 3.
                if (m_FirmwareData.ParameterValues.GetParamValue(MemoryTypeID.GlobalParams, ParamIdentifier.AdaptationSpeed, 0) == 1)
                    return 2;
                else
                    return 3;
            }
            #endregion Private Methods

            #region Protected Properties

            /// <summary>
            /// Gets the frequencies at which the MSG curves are stored in the instrument.
            /// </summary>
            protected virtual List<int> MSGFrequencies
            {
                get
                {
                    // Built once on first use: 16 frequencies, 200 Hz and then 500 to 7500 Hz in
                    // 500 Hz steps; slot i of the MSGData curves holds the point for entry i, and
                    // derived classes may supply another list.
                    if (m_MSGFrequencies == null)
                    {
                        m_MSGFrequencies = new List<int>(new int[] { 200, 500, 1000, 1500, 2000, 2500, 3000, 3500, 4000, 4500, 5000, 5500, 6000, 6500, 7000, 7500 });
                    }
                    return m_MSGFrequencies;
                }
            }
            #endregion Protected Properties
        }
}
