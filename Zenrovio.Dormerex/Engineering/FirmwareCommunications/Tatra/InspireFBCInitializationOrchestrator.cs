/*
 * Drives the feedback-path initialization of up to two hearing aids, left and right, each wrapped
 * in an FBCInitializationImpl kept in a shared list. Run validates the inputs into that list,
 * prepares every aid once (noise level read, firmware extension and object file loaded, aids
 * muted, second-attempt flag cleared, global params written), then loops through download, start,
 * wait, idle check, result read and PC validation, retrying once with a raised noise level when
 * any aid's calculations are invalid. CancelOperation signals a manual-reset event that
 * CheckForCancel polls between steps and WaitForADuration blocks on; either one throws
 * FBCInitCancelException. Run's finally block resets the noise level when a retry raised it,
 * unmutes the aids, restarts their DSP and turns protocol optimization back on. Progress goes out
 * through ProgressEvent tagged with a programmer channel.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Threading;

using Zenrovio.Framework.Logging;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Interfaces;
using Zenrovio.Dormerex.Engineering.Firmware.Data;
using Zenrovio.Dormerex.HardwareProgrammer;
using Memory = Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Engineering.FirmwareCommunications.Tatra
{
    /// <summary>
    /// Holds per-run state that the private steps share: the instrument list, the cancel event and
    /// flag, and m_CaptureInit, which records whether the retry path changed noise levels. It
    /// serves the orchestrator interface through Run, CancelOperation and ProgressEvent, and the
    /// parameter interface through BulkDelay and TapToUpdate.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    public class InspireFBCInitializationOrchestrator : IFBCInitializationOrchestrator, IFBCInitializationParameters
    {

        #region Private Members

        //--------------------------------------------------------------------------------
        //
        //  Private Members
        //
        //--------------------------------------------------------------------------------
        private static readonly ILog m_log = BasicLogManager.GetLogger(
                                                 MethodBase.GetCurrentMethod().DeclaringType);

        private System.Diagnostics.Stopwatch m_Timer = new System.Diagnostics.Stopwatch();
        /// <summary>
        /// Holds zero, one or two aids, with left added before right, and is filled only by
        /// ValidateInputParms. Every per-aid step iterates it in that order, so left is always
        /// handled first.
        /// </summary>
        private List<FBCInitializationImpl> m_Instruments;
        /// <summary>
        /// Set by CancelOperation, which may be called from a thread other than Run's.
        /// CheckForCancel polls it with a zero timeout, and WaitForADuration blocks on it. Only Set
        /// is called on it in this class, so once signalled it stays signalled for this instance.
        /// </summary>
        private ManualResetEvent m_CancelEvent = new ManualResetEvent(false);
        /// <summary>
        /// Set just before each cancel exception is thrown. The Run loop condition also reads it,
        /// but because detection always throws, the loop is in practice left through the exception.
        /// </summary>
        private bool m_CancelFlag = false;

        /// <summary>
        /// Added to every aid's noise level before the single retry, through IncrementInitialValues
        /// and IncrementNoiseLevel.
        /// </summary>
        private const double m_NoiseLevelIncrement = 5;
        private const double m_DurationIncrement = 2000; //2 second - masking duration
        /// <summary>
        /// Reset to false at the start of each Run and set to true only at the end of
        /// IncrementInitialValues. While true, SaveResults resets an aid's noise level before
        /// saving, and RestoreInitialValues resets noise levels and writes the global params with
        /// commit.
        /// </summary>
        private bool m_CaptureInit = false;

        /// <summary>
        /// Counts extra attempts after the first. With 1, the calculation loop runs at most twice:
        /// the first failure retries and the second failure falls into the exhausted branch.
        /// </summary>
        private const int m_NumberOfRetries = 1;

        /// <summary>
        /// Backing store for BulkDelay. It starts at 0 and is only stored and returned here.
        /// </summary>
        private uint _nBulkDelay = 0;
        /// <summary>
        /// Backing store for TapToUpdate. It starts at DEFAULT_TapToUpdate (100) until a caller
        /// sets it.
        /// </summary>
        private uint _nTapToUpdate = DEFAULT_TapToUpdate;
        private const uint DEFAULT_TapToUpdate = 100;
        #endregion Private Members

        #region Constructor

        /// <summary>
        /// Starts with an empty list. Aids are added only when Run calls ValidateInputParms.
        /// </summary>
        public InspireFBCInitializationOrchestrator()
        {
            m_Instruments = new List<FBCInitializationImpl>();
        }

        #endregion Constructor

        #region Logging Helper Methods

        /// <summary>
        /// Returns null for an unnamed thread. getPreamble's concatenation turns that into just the
        /// " - " separator.
        /// </summary>
        private string getThreadName()
        {
            return System.Threading.Thread.CurrentThread.Name;
        }

        /// <summary>
        /// The thread-name prefix lets log lines from concurrent runs on different threads be told
        /// apart. Only the level-checked helpers below add it.
        /// </summary>
        private string getPreamble()
        {
            return getThreadName() + " - ";
        }

        private void LogInfoEntry(string message)
        {
            //Always check if level is logged
            if (m_log.IsInfoEnabled)
            {
                m_log.Info(getPreamble() + message);
            }
        }

        private void LogInfoEntry(string message, Exception e)
        {
            //Always check if level is logged
            if (m_log.IsInfoEnabled)
            {
                m_log.Info(getPreamble() + message, e);
            }
        }

        /// <summary>
        /// Unlike the other helpers, this does not check IsInfoEnabled itself. Every caller that
        /// dumps result arrays checks m_log.IsInfoEnabled before calling the routine that uses it.
        /// </summary>
        private void LogInfoEntryNoPreamble(string message)
        {
            m_log.Info(message);
        }

        private void LogDebugEntry(string message)
        {
            //Always check if level is logged
            if (m_log.IsDebugEnabled)
            {
                m_log.Debug(getPreamble() + message);
            }
        }

        private void LogDebugEntry(string message, Exception e)
        {
            //Always check if level is logged
            if (m_log.IsDebugEnabled)
            {
                m_log.Debug(getPreamble() + message, e);
            }
        }

        private void LogErrorEntry(string message)
        {
            //Always check if level is logged
            if (m_log.IsErrorEnabled)
            {
                m_log.Error(getPreamble() + message);
            }
        }

        private void LogErrorEntry(string message, Exception e)
        {
            //Always check if level is logged
            if (m_log.IsErrorEnabled)
            {
                m_log.Error(getPreamble() + message, e);
            }
        }

        #endregion Logging Helper Methods

        #region IFBCInitializationOrchestrator Members
        /// <summary>
        ///   Runs a Fortissimo FBC init.
        /// </summary>
        /// <param name="leftInstrumentHandle">Left Aid Instrument Handle Object</param>
        /// <param name="leftFirmwareDefinition">Left Aid Firmware Definition Object</param>
        /// <param name="rightInstrumentHandle">Right Aid Instrument Handle Object</param>
        /// <param name="rightFirmwareDefinition">Right Aid Firmware Definition Object</param>
        public void Run(InstrumentHandle leftInstrumentHandle, IFirmwareData leftFirmwareDefinition,
            InstrumentHandle rightInstrumentHandle, IFirmwareData rightFirmwareDefinition, IFirmwareProtocol firmwareProtocolx,
            double[] frontMicResponseOverride = null, double[] rearMicResponseOverride = null)
        {
            // bExit ends the loop after a success or once retries are exhausted. retryCount counts
            // attempts beyond the first.
            bool bExit = false;
            int retryCount = 0;
            // Cleared on every call so that only a retry in this run makes the finally block and
            // SaveResults reset noise levels.
            m_CaptureInit = false;

            try
            {
                // Optimization stays off for the whole run. The finally block turns it back on
                // after RestoreInitialValues has finished.
                LogInfoEntry("Turning off protocol optimizations");
                firmwareProtocolx.Optimize = false;

                LogInfoEntry("FBCInit::Run - ENTER");

                LogInfoEntry("FBCInit::Run - Validate the input parameters");
                // Fills m_Instruments. It throws before Initialization runs when a side is only
                // half specified, has no protocol, or has firmware that does not support the
                // process.
                ValidateInputParms(leftInstrumentHandle, leftFirmwareDefinition, rightInstrumentHandle, rightFirmwareDefinition);

                LogInfoEntry("FBCInit::Run - Perform FBC Initialization on the aid(s)");
                // Runs once per call, outside the retry loop. Loading the object file, muting and
                // capturing the noise level are therefore not repeated on a retry.
                Initialization(frontMicResponseOverride, rearMicResponseOverride); 
                    
                // Each pass is one attempt. Results are read only after the shared wait and the
                // idle check, and the validity decision is made only after the PC-side validation
                // has run for every aid.
                while (bExit == false && m_CancelFlag == false)
                {
                    LogInfoEntry("FBCInit::Run - Download FBC Init firmware object file to the aid(s)");
                    DownloadFBCInitProgram();

                    LogInfoEntry("FBCInit::Run - Start FBC Init process on the aid(s)");
                    StartFBCInitialization();

                    LogInfoEntry("FBCInit::Run - Wait for aid(s) FBC Init process calculations");
                    WaitForCalculations();

                    LogInfoEntry("FBCInit::Run - Verify the aid(s) have completed the processing");
                    VerifyAidsAreIdle();

                    LogInfoEntry("FBCInit::Run - Read FBC Init data calculations from the aid(s)");
                    ReadCalculationResults();

                    //Compute on the PC
                    LogInfoEntry("FBCInit::Run - Post process the FBC Init data calculations on the PC");
                    PerformFBCDataValidation();

                    LogInfoEntry("FBCInit::Run - Determine if FBC Init process was successful");
                    // True only when every aid reports valid calculations. One failing aid fails
                    // the attempt for all aids, so all of them are retried together.
                    if (FBCCalculationsValid())
                    {
                        LogInfoEntry("FBCInit::Run - FBC Init process was successful");

                        // save all MSG results including the DSP ones
                        foreach (var instrument in m_Instruments)
                            SaveResults(instrument);

                        bExit = true;
                    }
                    else
                    {
                        LogInfoEntry("FBCInit::Run - FBC Init process failed");

                        // With m_NumberOfRetries at 1, retryCount is 0 on the first failure, so
                        // this branch runs once. On the second failure retryCount is 1 and the
                        // else branch ends the loop.
                        if (retryCount < m_NumberOfRetries)
                        {
                            retryCount++;

                            LogInfoEntry("FBCInit::Run - Incrementing initial values");
                            // Raises the noise level, sets the second-attempt flag, writes the
                            // global params without commit, and then sets m_CaptureInit so the
                            // finally block resets the noise level.
                            IncrementInitialValues();

                            // Passes the attempt number (1 on the only retry) to each aid before
                            // the loop downloads and starts the program again.
                            PrepareForRetry(retryCount);

                            LogInfoEntry("FBCInit::Run - Retrying FBC Init process");
                        }
                        else
                        {
                            LogInfoEntry("FBCInit::Run - FBC Init process retries exhausted");

                            // After the last failed attempt, each aid is judged on its own. An aid
                            // whose MSG results validated is still saved; any other aid has its
                            // parameters reset and its digital MSG curves cleared.
                            foreach (var instrument in m_Instruments)
                            {
                                // if MSG results are good, save it
                                if (MaxStableGainValidity.Validated == instrument.MSGResults.Validity)
                                    SaveResults(instrument);
                                else
                                {
                                    // LogMSGResultsFailure also calls SaveMSGInputsResults on the
                                    // aid, so on this path that call happens only when Info
                                    // logging is enabled.
                                    if (m_log.IsInfoEnabled)
                                        LogMSGResultsFailure(instrument);

                                    instrument.ResetParameters();
                                    instrument.FirmwareData.MSGData.ClearDigitalMSGCurves();
                                }
                            }

                            bExit = true;
                        }
                    }
                }

            }
            catch (Exception exception)
            {
                // A bare throw rethrows the original exception with its stack, including
                // FBCInitCancelException, after logging it as an error.
                LogErrorEntry("The FBC Initialization process has encountered the following exception - ", exception);
                throw;
            }
            finally
            {

                LogInfoEntry("FBCInit::Run - Restoring the initial noise level, duration and mute state");
                // Runs after success, exhaustion, cancel or any exception. It resets the noise
                // level (only after a retry), then unmutes, then restarts the DSP, in that order.
                RestoreInitialValues();

LogInfoEntry("Turning protocol optimizations back on");
firmwareProtocolx.Optimize = true;

                LogInfoEntry("FBCInit::Run - EXIT");
            }
        }

        // saves MSG results
        private void SaveResults(FBCInitializationImpl instrument)
        {
            // Success logging is skipped entirely when Info is off, because it writes one line per
            // curve point.
            if (m_log.IsInfoEnabled)
                LogMSGResultsSuccess(instrument);

            // m_CaptureInit is true only if IncrementInitialValues ran in this Run. The aid's
            // noise level is then reset before SaveFBCInitResults is called.
            if (m_CaptureInit)
                instrument.ResetNoiseLevel();

            instrument.SaveFBCInitResults();
        }

        /// <summary>
        ///   Cancels the current FBC Initialization operation.
        /// </summary>
        public void CancelOperation()
        {
            // Only signals the event and returns. The running Run notices it at its next
            // CheckForCancel, or at once while it is blocked in WaitForADuration, which also stops
            // FBC processing on the aids.
            m_CancelEvent.Set();
            LogInfoEntry("FBCInit::CancelOperation - FBC Init operation is being cancelled");
        }

        #endregion IFBCInitializationOrchestrator Members

        #region Private Auxiliary Methods

        /// <summary>
        ///   Validate the passed in parameters.
        /// </summary>
        /// <param name="leftInstrumentHandle">Left Aid Instrument Handle Object</param>
        /// <param name="leftFirmwareDefinition">Left Aid Firmware Definition Object</param>
        /// <param name="rightInstrumentHandle">Right Aid Instrument Handle Object</param>
        /// <param name="rightFirmwareDefinition">Right Aid Firmware Definition Object</param>
        /// <exception cref="FBCInitInputInvalidException">An invalid input exception was encountered.</exception>
        /// <exception cref="FBCInitFirmVersionInvalidException">A invalid firmware version exception was encountered.</exception>
        private void ValidateInputParms(InstrumentHandle leftInstrumentHandle, IFirmwareData leftFirmwareDefinition,
            InstrumentHandle rightInstrumentHandle, IFirmwareData rightFirmwareDefinition)
        {
            // A null result means there is no aid on that side. Either side may be absent, and if
            // both are absent the list stays empty.
            FBCInitializationImpl leftInstrument = ValidateInstrument(leftInstrumentHandle, leftFirmwareDefinition);

            if (leftInstrument == null)
            {
                LogInfoEntry("FBCInit::ValidateInputParms - No left aid");
            }
            else
            {
                LogInfoEntry("FBCInit::ValidateInputParms - Add left aid to the collection");
                m_Instruments.Add(leftInstrument);
            }

            // The right side is validated after the left aid has already been added. If this
            // throws, m_Instruments still holds the left entry.
            FBCInitializationImpl rightInstrument = ValidateInstrument(rightInstrumentHandle, rightFirmwareDefinition);
            if (rightInstrument == null)
            {
                LogInfoEntry("FBCInit::ValidateInputParms - No right aid");
            }
            else
            {
                LogInfoEntry("FBCInit::ValidateInputParms - Add right aid to the collection");
                m_Instruments.Add(rightInstrument);
            }
        }

        /// <summary>
        ///   Validate the instrument handle and firmware definition.
        /// </summary>
        /// <param name="handle">Instrument Handle Object</param>
        /// <param name="firmwareDef">Firmware Definition Object</param>
        /// <exception cref="FBCInitInputInvalidException">An invalid input exception was encountered.</exception>
        /// <exception cref="FBCInitFirmVersionInvalidException">A invalid firmware version exception was encountered.</exception>
        private FBCInitializationImpl ValidateInstrument(InstrumentHandle handle, IFirmwareData firmwareDef)
        {
            // Three outcomes. Handle and definition both null returns null. Both present with a
            // protocol either creates the instance or throws FBCInitFirmVersionInvalidException.
            // Any other mix, such as a handle without a definition or a handle whose
            // FirmwareProtocol is null, throws FBCInitInputInvalidException.
            FBCInitializationImpl fbcInit = null;

            if (handle == null && firmwareDef == null)
                return fbcInit;
            
            // A non-null handle with a null FirmwareProtocol is treated as invalid input, the same
            // as a missing definition.
            if (handle != null && firmwareDef != null && handle.FirmwareProtocol != null)
            {
                if (ValidateFirmwareConfiguration(firmwareDef))
                {
                    string txString = string.Format(CultureInfo.InvariantCulture,
                        "FBCInit.ValidateInstrument() - Add Ch. {0} aid to the collection", handle.ProgrammerChannel);
                    LogInfoEntry(txString);

                    // Creation goes through the virtual factory, so a subclass can return a
                    // derived implementation without changing the validation path.
                    fbcInit = CreateFBCInitializationImpl(handle, firmwareDef);
                }
                else
                {
                    string message = string.Format(CultureInfo.InvariantCulture,
                        "FBCInit.ValidateInstrument() - Ch. {0} Aid firmware does not support FBC Initialization",
                        handle.ProgrammerChannel);

                    LogErrorEntry(message);
                    throw new FBCInitFirmVersionInvalidException(message);
                }
            }
            else
            {
                string message = string.Format(CultureInfo.InvariantCulture,
                    "FBCInit.ValidateInstrument() - Invalid Instrument Handle or Firmware Definition Handle");

                LogErrorEntry(message);
                throw new FBCInitInputInvalidException(message);
            }

            return fbcInit;
        }

        /// <summary>
        /// This may be overridden to provide a subclass implementation if required.
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="firmwareDef"></param>
        /// <returns></returns>
        protected virtual FBCInitializationImpl CreateFBCInitializationImpl(InstrumentHandle handle, IFirmwareData firmwareDef)
        {
            return new FBCInitializationImpl(handle, firmwareDef);
        }

        /// <summary>
        ///   Validate if the firmware definition version support the FBC Initialization process.
        /// </summary>
        /// <param name="firmwareDef">Firmware Data Object</param>
        /// <returns>
        ///   A value of <b>true</b> is returned when the firmware version supports the
        ///   FBC Initialization process. Otherwise, a value of <b>false</b> is returned.
        /// </returns>
        private bool ValidateFirmwareConfiguration(IFirmwareData firmwareData)
        {
            // Starts false. Only the platform ID and version combinations below set it to true.
            bool validFirmware = false;

            FirmwareConfig firmwareConfig = firmwareData.FirmwareConfig;

            // A definition with no firmware filename is rejected whatever its platform.
            if (firmwareData.FirmwareSpecification.FirmwareConfigFileEntry.FirmwareFilename == null)
                return validFirmware;

            // For platform 5 version 1, breaking version 0 accepts only compatible versions 0 or
            // 1, while any breaking version above 0 is accepted. For example, breaking 0 with
            // compatible 2 gives false, and breaking 3 with any compatible version gives true.
            if (firmwareConfig.PlatformID == 5 && firmwareConfig.PlatformVersion == 1)
            {
                /********************************  Wireless Tesla  ********************************/
                if (firmwareConfig.FittingBreakingVersion == 0)
                {
                    if (firmwareConfig.FittingCompatibleVersion == 0 || firmwareConfig.FittingCompatibleVersion == 1)
                    {
                        validFirmware = true;
                    }
                }
                if (firmwareConfig.FittingBreakingVersion > 0)
                {
                    validFirmware = true;
                }
            }
            else if ((firmwareConfig.PlatformID == 6) &&
                (firmwareConfig.PlatformVersion == 1 || firmwareConfig.PlatformVersion == 2))
            {
                /********************************  Tatra  ************************************/
                validFirmware = true;
            }
            else if (firmwareConfig.PlatformID == 7)
            {
                /********************************  Inspire  ********************************/
                validFirmware = true;
            }
            else if (firmwareConfig.PlatformID == 8)
            {
                /********************************  Tatra 2  ********************************/
                validFirmware = true;
            }
            else if (firmwareConfig.PlatformID == 9)
            {
                /********************************  Deco  ********************************/
                validFirmware = true;
            }
            else if (firmwareConfig.PlatformID == 10) // Hydra
            {
                validFirmware = true;
            }

            // Platform 6 needs version 1 or 2, and platforms 7 to 10 accept any version. Any other
            // ID, or platform 5 with a version other than 1, returns false, and ValidateInstrument
            // turns that into an exception.
            return validFirmware;
        }

        /// <summary>
        ///   Performs the required initialization before commencing the 
        ///   FBC Initialization process.
        /// </summary>
        private void Initialization(double[] frontMicResponseOverride, double[] rearMicResponseOverride)
        {
            // Overrides are applied before the noise level is read and the firmware loaded. The
            // CheckForCancel between stages lets a cancel stop the run before the next device
            // step.
            LogDebugEntry("FBCInit::Initialization - Capture initial values");
            SetMicrophoneResponse(frontMicResponseOverride, rearMicResponseOverride); 
            CaptureInitialValues();
            CheckForCancel();

            LogDebugEntry("FBCInit::Initialization - Load FBC Init firmware object file");
            LoadFirmwareDefinitionExtension();
            LoadFirmwareObjectFile();

            CheckForCancel();
            // Muting comes after the object files load and before the first global params write. A
            // mute failure is not filtered and ends Run, but the finally block still tries to
            // unmute every aid.
            MuteTheAids();

            CheckForCancel();
            // Every run starts its first attempt with the second-attempt flag cleared, written
            // through the global params with neither commit nor verify.
            UpdateFBCInitSecondAttemptFlag(false);
            WriteGlobalParamsRegion(false, false);

            CheckForCancel();
        }

        private void SetMicrophoneResponse(double[] frontMicResponseOverride, double[] rearMicResponseOverride)
        {
            // if overrides are specified, set them
            foreach (var instrument in m_Instruments)
            {
                // The same override arrays are given to every aid. A null override leaves that
                // aid's existing measured response in place.
                if (frontMicResponseOverride != null)
                    instrument.MSGInputs.MeasuredFrontDipoleResponse = frontMicResponseOverride;

                if (rearMicResponseOverride != null)
                    instrument.MSGInputs.MeasuredRearDipoleResponse = rearMicResponseOverride;
            }
        }

        /// <summary>
        /// If this is a HydraFirmwareDefinition, LoadFirmwareObjectFile already appended the extension to the fw in HydraSetup.
        /// </summary>
        private void LoadFirmwareDefinitionExtension()
        {
            // Only definitions of type FirmwareDefinition are checked for an existing FBCInitData
            // block. Any other IFirmwareData always has the extension appended.
            foreach (var instrument in m_Instruments)
            {
                IFirmwareData definition = instrument.FirmwareData;

                if (definition is FirmwareDefinition)
                {
                    // This skips only this aid. If its definition already has the FBCInitData
                    // block, the extension is not appended again, and later aids are still handled.
                    if (definition.MemoryBlockCollection.CreateOrFind(Memory.MemoryTypeID.FBCInitData) != null)
                        continue;
                }

                // The extension to append is named by the firmware specification's config file
                // entry of the same definition.
                FirmwareDataBuilder.AppendToFirmwareDefinition(definition,
                                                               definition.FirmwareSpecification.FirmwareConfigFileEntry.
                                                                   FirmwareDefinitionExtension);
            }
        }

        /// <summary>
        ///   Check for a cancel request.
        /// </summary>
        /// <exception cref="FBCInitCancelException">A <see cref="FBCInitCancelException">FBC Init cancel exception</see> is thrown.</exception>
        private void CheckForCancel()
        {
            // A zero timeout makes this a poll that returns at once when the event is not set.
            // When it is set, this sets m_CancelFlag and throws, which unwinds to Run's catch and
            // finally.
            if (m_CancelEvent.WaitOne(TimeSpan.Zero, false))
            {
                LogInfoEntry("FBCInit::CheckForCancel - Detected a cancel indication");

                m_CancelFlag = true;

                throw new FBCInitCancelException("FBC Init process cancelled");
            }
        }

        /// <summary>
        ///   Captures aid's initial values.
        /// </summary>
        private void CaptureInitialValues()
        {
            // Reads each aid's noise level before any increment is applied, then reports
            // InitializingAid with that aid's programmer channel.
            foreach (FBCInitializationImpl instrument in m_Instruments)
            {
                LogDebugEntry("FBCInit::ReadNoiseLevel - Read the noise level");
                instrument.ReadNoiseLevel();

                PublishProgressEvent(FBCInitProgressIDs.InitializingAid, instrument.InstrumentHandle.ProgrammerChannel);
            }
        }

        /// <summary>
        ///   Restores aid's initial values.
        /// </summary>
        private void RestoreInitialValues()
        {
            // Only when the retry path raised the noise levels are they reset and the global
            // params written with commit true and verify false. Unmuting and the DSP restart run
            // in every case.
            if (m_CaptureInit)
            {
                ResetNoiseLevel();
                WriteGlobalParamsRegion(true, false);
            }
            // UnMuteTheAids and RestartDSP log and skip a ProtocolException per aid, so one aid
            // that fails at the protocol level does not prevent the other from being unmuted and
            // restarted.
            UnMuteTheAids();
            RestartDSP();
        }

        /// <summary>
        ///   Instruct the device to restart processing.
        /// </summary>
        private void RestartDSP()
        {

            // Called from Run's finally block. Any exception other than ProtocolException escapes
            // from that block and replaces whatever exception Run was already propagating.
            foreach (FBCInitializationImpl instrument in m_Instruments)
            {
                try
                {
                    instrument.RestartDSP();
                    LogInfoEntry("FBCInit::RestartDSP - Enable the aid to process audio");
                }
                catch (Exception ex)
                {
                    // A ProtocolException is logged at debug level and the loop continues with the
                    // next aid.
                    if (ex is ProtocolException)
                    {
                        // don't propegate this exception to the top for now
                        LogDebugEntry("FBCInit::RestartDSP - Eating the exception -> " + ex.ToString());
                    }
                    else
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        ///   Instruct the device to write to the MT_GLOBAL_PARAMS region.
        /// </summary>
        /// <param name="commit">Specifies if Global Parameters region data should be saved to nvm</param>
        /// <param name="verify">Specifies if Global Parameters region written data should be verified.</param>
        private void WriteGlobalParamsRegion(bool commit, bool verify)
        {

            // Called with (false, false) during setup and before the retry, and with (true, false)
            // on restore. In every case a ProtocolException is logged and skipped per aid, and
            // other exceptions propagate.
            foreach (var instrument in m_Instruments)
            {
                try
                {
                    instrument.WriteGlobalParamsRegion(commit, verify);
                    LogDebugEntry("FBCInit::WriteGlobalParamsRegion - Write of Global params memory region");
                }
                catch (Exception ex)
                {
                    if (ex is ProtocolException)
                    {
                        // don't propegate this exception to the top for now
                        LogDebugEntry("FBCInit::WriteGlobalParamsRegion - Eating the exception -> " + ex.ToString());
                    }
                    else
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        ///   Increment the aid's initial values.
        /// </summary>
        private void IncrementInitialValues()
        {
            // m_CaptureInit is set only after all three steps finish. If one of them throws,
            // RestoreInitialValues skips the noise reset for this run.
            IncrementNoiseLevel(m_NoiseLevelIncrement);
            UpdateFBCInitSecondAttemptFlag(true);
            WriteGlobalParamsRegion(false, false);
            m_CaptureInit = true;
        }

        /// <summary>
        ///   Resets the aid's noise level.
        /// </summary>
        private void ResetNoiseLevel()
        {
            // No exception filtering here: an exception from any aid leaves RestoreInitialValues
            // before the unmute and the DSP restart.
            foreach (FBCInitializationImpl instrument in m_Instruments)
            {
                LogDebugEntry("FBCInit::ResetNoiseLevel - Reset noise level");
                instrument.ResetNoiseLevel();
            }
        }

        /// <summary>
        ///   Increments the aid's noise level.
        /// </summary>
        /// <param name="increment">The noise level increment.</param>
        private void IncrementNoiseLevel(double increment)
        {

            // Every aid gets the same increment, for example 5 from m_NoiseLevelIncrement on the
            // retry.
            foreach (FBCInitializationImpl instrument in m_Instruments)
            {
                LogDebugEntry("FBCInit::IncrementNoiseLevel - Update the noise level");
                instrument.IncrementNoiseLevel(increment);
            }
        }

        /// <summary>
        ///   Prepares the aid(s) for a retry.
        /// </summary>
        private void PrepareForRetry(int retryCount)
        {
            // Called after the retry's global params write and before the loop downloads the
            // program again.
            foreach (FBCInitializationImpl instrument in m_Instruments)
            {
                LogDebugEntry("FBCInit::PrepareForRetry - Prepare to initiate the retry loop");
                instrument.PrepareForRetry(retryCount);
            }
        }

        /// <summary>
        ///   Loads the FBC initialization object file.
        /// </summary>
        private void LoadFirmwareObjectFile()
        {
            // Checks for cancel before the first aid and after each one. A cancel between aids can
            // therefore leave the left aid loaded and the right aid not loaded.
            CheckForCancel();

            foreach (FBCInitializationImpl instrument in m_Instruments)
            {
                LogDebugEntry("FBCInit::LoadFirmwareObjectFile - Load FBC Init firmware");

                LogDebugEntry("FBCInit::LoadFirmwareObjectFile - Load this aids FBC Init firmware");

                // The aid's firmware filename is resolved through FirmwareConfigLoader to the
                // definition file that is then loaded.
                string objectFile =
                    FirmwareConfigLoader.GetFWDefFile(instrument.FirmwareFilename);

                //Use the Utility to load the exe object file and fw def data
                // This function returns you the Fitting definition file name, 
                // if you passed in the downloadable object file.
                LogInfoEntry("FBCInit::LoadFirmwareObjectFile - Firmware file -> " + objectFile);
                instrument.LoadFirmwareObjectFile(objectFile);
                
                CheckForCancel();
            }
        }

        /// <summary>
        ///   Downloads the FBC initialization firmware program.
        /// </summary>
        private void DownloadFBCInitProgram()
        {
            // Runs on every attempt, so a retry downloads the program again after the
            // second-attempt flag has been written.
            CheckForCancel();

            
            foreach (FBCInitializationImpl instrument in m_Instruments)
            {
                LogDebugEntry("FBCInit::DownloadFBCInitProgram - Download FBC Init firmware");
                instrument.DownloadFBCInitProgram();

                
                CheckForCancel();
            }
        }

        /// <summary>
        ///   Update the FBC Init Second Attempt Flag.
        /// </summary>
        /// <param name="bFlag">Flag value to update.</param>
        private void UpdateFBCInitSecondAttemptFlag(bool bFlag)
        {
           // Called with false from Initialization and with true from IncrementInitialValues. Each
           // caller follows it with WriteGlobalParamsRegion(false, false).
           CheckForCancel();

           foreach (FBCInitializationImpl instrument in m_Instruments)
           {
               LogDebugEntry("FBCInit::UpdateFBCInitSecondAttemptFlag - Set the FBC Init Second Attempt Flag");
               instrument.UpdateFBCInitSecondAttemptFlag(bFlag);

              
               CheckForCancel();
           }
        }

        /// <summary>
        ///   Mute the aid.
        /// </summary>
        private void MuteTheAids()
        {

            foreach (FBCInitializationImpl instrument in m_Instruments)
            {
                LogInfoEntry("FBCInit::MuteTheAids - Mute the aid");
                instrument.MuteTheAid();
            }
        }

        /// <summary>
        ///   Un Mute the aid.
        /// </summary>
        private void UnMuteTheAids()
        {
            foreach (FBCInitializationImpl instrument in m_Instruments)
            {
                try
                {
                    instrument.UnMuteTheAid();
                }
                catch (Exception ex)
                {
                    if (ex is ProtocolException)
                    {
                        // don't propegate this exception to the top for now
                        LogDebugEntry("FBCInit::UnMuteTheAids - Eating the  exception -> " + ex.ToString());
                    }
                    else
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        ///   Instruct the device to start the FBC Initialization process.
        /// </summary>
        private void StartFBCInitialization()
        {

            // All aids are started before the single shared wait in WaitForCalculations, so their
            // processing times overlap within that one wait.
            foreach (FBCInitializationImpl instrument in m_Instruments)
            {
                LogInfoEntry("FBCInit::StartFBCInitialization - Start the FBC Init firmware");
                instrument.StartFBCInitialization();
            }

            // With two aids, the event is sent with the literal 2 as its channel argument.
            // Otherwise it carries the first aid's programmer channel.
            if (m_Instruments.Count == 2)
            {
                PublishProgressEvent(FBCInitProgressIDs.PerformingFBCInitialization, 2);
            }
            else
            {
                FBCInitializationImpl instrument = m_Instruments[0];
                PublishProgressEvent(FBCInitProgressIDs.PerformingFBCInitialization,
                    instrument.InstrumentHandle.ProgrammerChannel);
            }
        }

        /// <summary>
        ///   Instruct the device to stop the FBC Initialization process.
        /// </summary>
        private void StopFBCInitialization()
        {
            // Called only from WaitForADuration when a cancel arrives during the wait.
            foreach (FBCInitializationImpl instrument in m_Instruments)
            {
                LogInfoEntry("FBCInit::StopFBCInitialization - Stop the FBC Init firmware");
                instrument.StopFBCInitialization();
            }
        }

        /// <summary>
        ///   Waits the required amount of time for the FBC calculations to complete processing.
        /// </summary>
        private void WaitForCalculations()
        {
            // Waits once for the longest per-aid delay. For example, one aid at 3 s and the other
            // at 2 s gives a single 3 s wait.
            TimeSpan waitTime = TimeSpan.Zero;
            TimeSpan maxWaitTime = TimeSpan.Zero;
            LogDebugEntry("FBCInit::WaitForCalculations - ENTER");

            foreach (FBCInitializationImpl instrument in m_Instruments)
            {
                waitTime = DetermineInstrumentsFBCDelay(instrument);

                if (maxWaitTime < waitTime)
                {
                    maxWaitTime = waitTime;
                }
            }

            LogInfoEntry("FBCInit::WaitForCalculations - Wait time -> " + maxWaitTime.ToString());
            LogInfoEntry("FBCInit::WaitForCalculations - Begin waiting...");

            WaitForADuration(maxWaitTime);
            LogInfoEntry("FBCInit::WaitForCalculations - Done waiting...");

            LogDebugEntry("FBCInit::WaitForCalculations - EXIT");
        }


        /// <summary>
        /// Chosen by the aid's protocol identifier. IDs matched by IsWirelessHydraAppID give zero,
        /// the ID matched by IsWirelessTeslaAppID gives 2 s, and any other ID keeps the 3 s
        /// default.
        /// </summary>
        private TimeSpan DetermineInstrumentsFBCDelay(FBCInitializationImpl instrument)
        {
            // Set our base delay to avoid overhead of waiting unnecessarily
            TimeSpan waitTime = TimeSpan.FromSeconds(3.0);
            int appID = instrument.InstrumentHandle.FirmwareProtocol.ProtocolIdentifier;

            if (IsWirelessHydraAppID(appID))
            {
                // Removed wait time for hydra FW since host does NOT force the aids into an inactive state for FBC Init
                waitTime = TimeSpan.Zero;
            }
            else if (IsWirelessTeslaAppID(appID))
            {
                waitTime = TimeSpan.FromSeconds(2.0);
            }
            return waitTime;
        }

        /// <summary>
        /// Matches exactly two identifiers, 113 and 115.
        /// </summary>
        private bool IsWirelessHydraAppID(int appID)
        {
            if (appID == 113 || appID == 115)
            {
                return true;
            }
            return false;
        }

        private bool IsWirelessTeslaAppID(int appID)
        {
            return appID == 71;
        }


        /// <summary>
        ///   Wait for a specified duration.
        /// </summary>
        /// <param name="timeInterval">The time to wait</param>
        private void WaitForADuration(TimeSpan timeInterval)
        {
            // Blocks until the interval passes or the cancel event is set. With a zero interval,
            // WaitAny returns at once and reports the event only if it is already set.
            WaitHandle[] waitHandles = new WaitHandle[]{
                m_CancelEvent
				};

            int waitIndex = WaitHandle.WaitAny(waitHandles, timeInterval, false);

            // WaitAny returns WaitTimeout on timeout, and otherwise index 0, since the array holds
            // only the cancel event.
            if (waitIndex != WaitHandle.WaitTimeout && waitHandles[waitIndex] == m_CancelEvent)
            {
                m_CancelFlag = true;
                // FBC processing is stopped on every aid before throwing, so no aid is left
                // running its process after a cancel during the wait.
                StopFBCInitialization();

                LogInfoEntry("FBCInit::WaitForADuration - FBC Init cancelled while waiting");

                throw new FBCInitCancelException("FBC Init process cancelled");
            }

            LogInfoEntry("FBCInit::WaitForADuration - Waited for the entire duration");

        }

        /// <summary>
        ///   Verifies that the aid(s) are indeed idle.
        /// </summary>
        private void VerifyAidsAreIdle()
        {
            // Checks for cancel before the first aid and after each aid confirms it is not busy.
            CheckForCancel();

            foreach (FBCInitializationImpl instrument in m_Instruments)
            {
                LogDebugEntry("FBCInit::VerifyAidsAreIdle - Verify aid is not busy");
                instrument.VerifyAidsAreIdle();
                CheckForCancel();
            }
        }

        /// <summary>
        ///   Reads the FBC initialization calculations from the aid(s).
        /// </summary>
        private void ReadCalculationResults()
        {
            CheckForCancel();

            // For each aid: report progress, make sure the global parameters are present in the
            // firmware data, then read that aid's calculation results and poll for cancel.
            foreach (FBCInitializationImpl instrument in m_Instruments)
            {
                LogDebugEntry("FBCInit::ReadCalculationResults - Read data calculations");

                PublishProgressEvent(FBCInitProgressIDs.ReadingFBCInitResults, instrument.InstrumentHandle.ProgrammerChannel);

                // If the MCL INS file did not supply the Global Parameters region, we must to read it here.
                if (instrument.FirmwareData.GetParameterCollection(Memory.MemoryTypeID.GlobalParamsMemory) == null)
                {
                    instrument.InstrumentHandle.FirmwareProtocol.Read(instrument.InstrumentHandle,
                        instrument.FirmwareData, Memory.MemoryTypeID.GlobalParamsMemory, true);
                }

                // Always passes false here. Results are read only after the aid has been confirmed
                // idle in the previous step.
                instrument.ReadCalculationResult(false);

                CheckForCancel();
            }

            CheckForCancel();
        }

        /// <summary>
        ///   Performs the calculations needed for the FBC Initialization process.
        /// </summary>
        private void PerformFBCDataValidation()
        {
            // Runs on the PC for each aid in turn, reporting GeneratingFBCInitFilter with that
            // aid's channel before validating it.
            CheckForCancel();

            foreach (FBCInitializationImpl instrument in m_Instruments)
            {
                LogDebugEntry("FBCInit::PerformFBCDataValidation - Performing PC calculations");
                PublishProgressEvent(FBCInitProgressIDs.GeneratingFBCInitFilter, instrument.InstrumentHandle.ProgrammerChannel);

                PerformFBCDataValidation(instrument);
            }
        }

        /// <summary>
        /// Performs PC based calculations for the FBC Initialization process.
        /// </summary>
        /// <param name="instrument">FBCInitialization Data Object</param>
        private void PerformFBCDataValidation(FBCInitializationImpl instrument)
        {
            // Only FBCInitErrorException is caught, logged at debug level and thrown again; other
            // exceptions pass through untouched. Whenever validation throws, the time-domain dump
            // is skipped.
            LogDebugEntry("FBCInit::PerformFBCDataValidation - ENTER");

            try
            {
                LogDebugEntry("FBCInit::PerformFBCDataValidation - Starting Generate curves, filters and bulk delay");

                instrument.PerformFBCDataValidation();

                LogDebugEntry("FBCInit::PerformFBCDataValidation - Completed Generate curves, filters and bulk delay");
            }
            catch (FBCInitErrorException ex)
            {
                LogDebugEntry(ex.Message);
                throw ex;
            }

            // Dumps the MSG input arrays only when Info is enabled, since each array element
            // becomes a separate log line.
            if (m_log.IsInfoEnabled)
                LogTimeDomainResults(instrument);

            LogDebugEntry("FBCInit::PerformFBCDataValidation - EXIT");
        }

        /// <summary>
        ///   Determines if the FBC calculation can be validated.
        /// </summary>
        /// <returns>
        ///   A value of <b>true</b> is returned if the FBC valid flag bit is
        ///   set or <b>false</b> if the valid flag bit is not set.
        /// </returns>
        private bool FBCCalculationsValid()
        {
            // Stops at the first aid whose calculations are invalid. With an empty list this
            // returns true.
            foreach (FBCInitializationImpl instrument in m_Instruments)
            {
                if (!instrument.FBCCalculationsValid())
                {
                    LogInfoEntry("FBCInit::FBCCalculationsValid - PC calculations NOT valid");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        ///   Report the time domain results to the log.
        /// </summary>
        private void LogTimeDomainResults(FBCInitializationImpl instrument)
        {
            // Logs the five time-domain input arrays. Each array is skipped when it is null.
            LogInfoEntryNoPreamble("Time Domain Results provided as input to the MSG code");
            LogDataArray("Stimulus - Index: ", instrument.MSGInputs.Stimulus);
            LogDataArray("OmniData - Index: ", instrument.MSGInputs.MeasuredOmniResponse);
            LogDataArray("DrctData - Index: ", instrument.MSGInputs.MeasuredDirResponse);
            LogDataArray("Front Dipole - Index: ", instrument.MSGInputs.MeasuredFrontDipoleResponse);
            LogDataArray("Rear Dipole - Index: ", instrument.MSGInputs.MeasuredRearDipoleResponse);
        }

        /// <summary>
        ///   Report data arrays to the log.
        /// </summary>
        private void LogDataArray(string dataHeader, double [] dataArray)
        {
            // Null arrays produce no output. Indices are zero-padded to three digits and values
            // use the invariant culture, so index 7 holding 0.5 logs as "...Index: 007,
            // Value:\t0.5".
            if (dataArray != null)
            {
                for (int i = 0; i < dataArray.Length; ++i)
                {
                    LogInfoEntryNoPreamble(string.Format(CultureInfo.InvariantCulture,"{0}{1:D3}, Value:\t{2}",
                        dataHeader, i, dataArray[i].ToString(CultureInfo.InvariantCulture)));
                }
            }
        }

        /// <summary>
        /// Report data arrays to the log when MSG results are good.
        /// </summary>
        /// <param name="instrument">FBCInitialization Data Object</param>
        private void LogMSGResultsSuccess(FBCInitializationImpl instrument)
        {
            // Logs the full result set: channel, bulk delay, success flags, ErledB, frequencies
            // and every curve. The two HF directional curves are skipped when null.
            LogInfoEntryNoPreamble("Aid Side via Programmer Channel -> " +
                instrument.InstrumentHandle.ProgrammerChannel.ToString(CultureInfo.InvariantCulture));

            LogInfoEntryNoPreamble("LogMSGResults - Bulk Delay - Value - " +
                instrument.MSGResults.BulkDelay.ToString(CultureInfo.InvariantCulture));

            LogSuccessValues(instrument);

            LogErledBValues(instrument);

            LogFrequencyHzValues(instrument);

            LogFbcOffDirectionalCurveValues(instrument);

            LogFbcOnDirectionalCurveValues(instrument);

            LogFbcOffOmniCurveValues(instrument);

            LogFbcOnOmniCurveValues(instrument);

            LogFbcOffHFDirectionalCurveValues(instrument);

            LogFbcOnHFDirectionalCurveValues(instrument);
        }

        /// <summary>
        /// Report data arrays to the log when MSG results are bad.
        /// </summary>
        /// <param name="instrument">FBCInitialization Data Object</param>
        private void LogMSGResultsFailure(FBCInitializationImpl instrument)
        {
            // Stores the MSG inputs first, then logs only channel, bulk delay, success flags and
            // ErledB. Curves are not logged for an aid whose results failed.
            instrument.SaveMSGInputsResults();

            LogInfoEntryNoPreamble("Aid Side via Programmer Channel -> " + instrument.InstrumentHandle.ProgrammerChannel.ToString(CultureInfo.InvariantCulture));

            LogInfoEntryNoPreamble("LogMSGResults - Bulk Delay - Value - " + instrument.MSGResults.BulkDelay.ToString(CultureInfo.InvariantCulture));

            LogSuccessValues(instrument);

            LogErledBValues(instrument);
        }

        private void LogSuccessValues(FBCInitializationImpl instrument)
        {
            // Labels come from SuccessFlagNames by index. The loop runs over SuccessValue's
            // length, so that array must not be longer than the 17 names, or the label lookup
            // throws IndexOutOfRangeException.
            string[] flagNames = SuccessFlagNames;

            LogInfoEntryNoPreamble("LogSuccessValues - SuccessValues...");
            for (int i = 0; i < instrument.MSGResults.SuccessValue.Length; i++)
            {
                LogInfoEntryNoPreamble("LogSuccessValues - Index - " + flagNames[i] + " - Value - " 
                    + instrument.MSGResults.SuccessValue[i]);
            }
        }

        private void LogErledBValues(FBCInitializationImpl instrument)
        {
            LogInfoEntryNoPreamble("LogErledBValues - ErledB values...");

            for (int i = 0; i < instrument.MSGResults.ErledB.Length; i++)
            {
                LogInfoEntryNoPreamble("LogErledBValues - Index - " + i.ToString(CultureInfo.InvariantCulture) 
                    + " - Value - " + instrument.MSGResults.ErledB[i].ToString(CultureInfo.InvariantCulture));
            }
        }

        private void LogFrequencyHzValues(FBCInitializationImpl instrument)
        {
            LogInfoEntryNoPreamble("LogFrequencyHzValues - FrequencyHz values...");

            for (int i = 0; i < instrument.MSGResults.FrequencyHz.Length; i++)
            {
                LogInfoEntryNoPreamble("LogFrequencyHzValues - Index - " + i.ToString(CultureInfo.InvariantCulture) 
                    + " - Value - " + instrument.MSGResults.FrequencyHz[i].ToString(CultureInfo.InvariantCulture));
            }
        }

        private void LogFbcOffDirectionalCurveValues(FBCInitializationImpl instrument)
        {
            LogInfoEntryNoPreamble("LogFbcOffDirectionalCurveValues - FbcOffDirectionalCurve values...");

            for (int i = 0; i < instrument.MSGResults.FbcOffDirectionalCurve.Length; i++)
            {
                LogInfoEntryNoPreamble("LogFbcOffDirectionalCurveValues - Index - " + i.ToString(CultureInfo.InvariantCulture) 
                    + " - Value - " + instrument.MSGResults.FbcOffDirectionalCurve[i].ToString(CultureInfo.InvariantCulture));
            }
        }

        private void LogFbcOnDirectionalCurveValues(FBCInitializationImpl instrument)
        {
            LogInfoEntryNoPreamble("LogFbcOnDirectionalCurveValues - FbcOnDirectionalCurve values...");

            for (int i = 0; i < instrument.MSGResults.FbcOnDirectionalCurve.Length; i++)
            {
                LogInfoEntryNoPreamble("LogFbcOnDirectionalCurveValues - Index - " + i.ToString(CultureInfo.InvariantCulture) 
                    + " - Value - " + instrument.MSGResults.FbcOnDirectionalCurve[i].ToString(CultureInfo.InvariantCulture));
            }
        }

        private void LogFbcOffOmniCurveValues(FBCInitializationImpl instrument)
        {
            LogInfoEntryNoPreamble("LogFbcOffOmniCurveValues - FbcOffOmniCurve values...");

            for (int i = 0; i < instrument.MSGResults.FbcOffOmniCurve.Length; i++)
            {
                LogInfoEntryNoPreamble("LogFbcOffOmniCurveValues - Index - " + i.ToString(CultureInfo.InvariantCulture) 
                    + " - Value - " + instrument.MSGResults.FbcOffOmniCurve[i].ToString(CultureInfo.InvariantCulture));
            }
        }

        private void LogFbcOnOmniCurveValues(FBCInitializationImpl instrument)
        {
            LogInfoEntryNoPreamble("LogFbcOnOmniCurveValues - FbcOnOmniCurve values...");

            for (int i = 0; i < instrument.MSGResults.FbcOnOmniCurve.Length; i++)
            {
                LogInfoEntryNoPreamble("LogFbcOnOmniCurveValues - Index - " + i.ToString(CultureInfo.InvariantCulture) 
                    + " - Value - " + instrument.MSGResults.FbcOnOmniCurve[i].ToString(CultureInfo.InvariantCulture));
            }
        }

        private void LogFbcOffHFDirectionalCurveValues(FBCInitializationImpl instrument)
        {
            // The HF directional curves may be absent, and null means there is nothing to log. The
            // other curves are indexed without a null check.
            if (instrument.MSGResults.FbcOffHFDirectionalCurve == null)
                return;


            LogInfoEntryNoPreamble("LogFbcOffHFDirectionalCurveValues - FbcOffHFDirectionalCurve values...");

            for (int i = 0; i < instrument.MSGResults.FbcOffHFDirectionalCurve.Length; i++)
            {
                LogInfoEntryNoPreamble("LogFbcOffHFDirectionalCurveValues - Index - " + i.ToString(CultureInfo.InvariantCulture) 
                    + " - Value - " + instrument.MSGResults.FbcOffHFDirectionalCurve[i].ToString(CultureInfo.InvariantCulture));
            }
        }

        private void LogFbcOnHFDirectionalCurveValues(FBCInitializationImpl instrument)
        {
            // Same null rule as the OFF HF curve: an absent curve logs nothing, not even the
            // header line.
            if (instrument.MSGResults.FbcOnHFDirectionalCurve == null)
                return;

            LogInfoEntryNoPreamble("LogFbcOnHFDirectionalCurveValues - FbcOnHFDirectionalCurve values...");

            for (int i = 0; i < instrument.MSGResults.FbcOnHFDirectionalCurve.Length; i++)
            {
                LogInfoEntryNoPreamble("LogFbcOnHFDirectionalCurveValues - Index - " + i.ToString(CultureInfo.InvariantCulture) 
                    + " - Value - " + instrument.MSGResults.FbcOnHFDirectionalCurve[i].ToString(CultureInfo.InvariantCulture));
            }
        }

        #endregion Private Auxiliary Methods

        #region Progress Event Notification


        /// <summary>
        ///   Provides progress information to the calling application.
        /// </summary>
        /// <param name="Id">Progress Event ID</param>
        /// <param name="ProgrammerChannel">Progress Event Programmer Channel where the operation is taking place.</param>
        private void PublishProgressEvent(FBCInitProgressIDs Id, ulong ProgrammerChannel)
        {
            // Does nothing when there are no subscribers. Handlers run synchronously on Run's
            // thread, so a handler that throws ends Run through its catch and finally blocks.
            if (ProgressEvent != null)
            {
                FBCInitProgressEventArgs Args = new FBCInitProgressEventArgs(Id, ProgrammerChannel);
                ProgressEvent.Invoke(this, Args);
            }
        }

        /// <summary>
        /// Virtual so that a subclass can relabel the success flags. A new array is built on each
        /// access, and entry i labels SuccessValue[i].
        /// </summary>
        protected virtual string[] SuccessFlagNames
        {
            get
            {
                return new string[]
                          {
                              "Stimulus Valid"
                              , "Omni Measurement Valid"
                              , "Directional Measurement Valid"
                              , "Calibration Data Valid"
                              , "Stimulus Level Valid"
                              , "Undefined"
                              , "Omni Feedback Path Valid"
                              , "Directional Feedback Path Valid"
                              , "Bulk Delay Valid"
                              , "Wola OMNI FDAF Valid"
                              , "Wola Dir  FDAF Valid"
                              , "MSG wFBC OFF OMNI Valid"
                              , "MSG wFBC ON OMNI Valid"
                              , "MSG wFBC OFF DIR Valid"
                              , "MSG wFBC ON DIR Valid"
                              , "Frequency Valid"
                              , "undefined"
                          };
            }
        }

        /// <summary>
        ///   A FBC Initialization Orchestrator Progress Event
        ///   is raised whenever a notable event occurs.
        /// </summary>
        public event FBCInitProgressEventHandler ProgressEvent; 

        #endregion Progress Event Notification

        #region FBCInitializationImpl Required Parameters
        /// <summary>
        ///   Gets and sets the value used for the FBCInitializationImpl
        ///   storage location in the Memory Access Controller Memory Map.
        /// </summary>
        public uint BulkDelay
        {
            // Stored and returned only; nothing else in this class reads it.
            get { return _nBulkDelay; }
            set { _nBulkDelay = value; }
        }
        
        /// <summary>
        /// Gets and sets the TapToUpdate value reserved for FBCMSG Code to compile
        /// </summary>
        public uint TapToUpdate
        {
            // Defaults to 100 through DEFAULT_TapToUpdate. Like BulkDelay, it is only stored and
            // returned here.
            get { return _nTapToUpdate; }
            set { _nTapToUpdate = value; }
        }
        #endregion
    }
}
