/*
 * Runs a hearing aid's self-diagnostics on one side as three tasks: capture a baseline, run a
 * test, and clear the data. The baseline and test tasks take the same path. On the comm thread,
 * under the task's lock, a pending cancel is checked and the run is started on the device. The
 * task then waits for the duration the device reports and until the aid is no longer busy, reads
 * SelfDiagnosisData into the model, writes it back except on Ha3 firmware, and checks that it is
 * consistent. PostProcessOnMainThread then syncs adjustments from that read, so it depends on a
 * completed ExecuteBodyOnCommThread. The clear task empties the data in the model on the main
 * thread, writes it on the comm thread, and has the service resync adjustments afterwards.
 */
using System;
using System.Reflection;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Framework.Logging;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using System.Threading;
using Zenrovio.Framework;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;

namespace Zenrovio.Dormerex.Audiology.Communications
{
    public partial class CommunicationAgent : ICommunicationAgent
    {
        #region TaskSelfDiagnosticsBaseline

        internal partial class TaskSelfDiagnosticsBaseline : Task
        {
            //--------------------------------------------------------------------------

            public override void ExecuteBodyOnCommThread()
            {
                // Receives the duration that InitiateSelfDiagnosticsBaseline reports; it is the
                // upper bound of the cancellable wait.
                TimeSpan WaitForBaselineToComplete;

                IProgrammingService programmingService = this.CommunicationAgent.GetInitializedProgrammingService();
                Instrument instrument = this.CommunicationAgent._instruments[this.Side];
                IAudiologyInstrument audiologyInstrument = instrument.AudiologyInstrument;
                IAudiologyInstrumentHandle audiologyInstrumentHandle = instrument.HiaAudiologyInstrumentHandle;

                //Need to capture this locally since other references are valid only while the comms agent is locked
                lock (this)
                {
                    // A cancel that arrived before the body ran is reported here, before anything
                    // is sent to the device.
                    if (m_SelfDiagnosticsBaselineCancelled)
                    {
                        throw new SelfDiagnosticsCancelException(this.Side, "Self Diagnostics Baseline cancelled before starting execution.", null);
                    }

                    // The started flag is set inside the same lock as the cancelled check, right
                    // after the device run begins.
                    WaitForBaselineToComplete = programmingService.InitiateSelfDiagnosticsBaseline(Side, audiologyInstrumentHandle);
                    m_SelfDiagnosticsBaselineStarted = true;
                }

                // Returns normally once the reported duration passes; throws if the cancel event
                // is signalled first.
                WaitForADuration(WaitForBaselineToComplete);
                // The reported duration only bounds the wait; the read below happens once the aid
                // also reports it is not busy.
                programmingService.WaitForInstrumentNotBusy(audiologyInstrumentHandle);

                ReadTransactionInstructions readInstructions = new ReadTransactionInstructions(
                    this.Side, _commAgent.ProgrammerHandle, InstrumentContentTypes.SelfDiagnosisData, false);
                // Kept in a field because PostProcessOnMainThread syncs adjustments for this
                // read's content types.
                this.m_readTransaction = programmingService.ReadAndCreateTransaction(audiologyInstrumentHandle, readInstructions);

                // Updates the instrument model from the self-diagnosis data just read.
                instrument.FirmwareDefinitionSupport.ApplyReadTransaction(audiologyInstrumentHandle, audiologyInstrument, this.m_readTransaction, false);
                // On firmware other than Ha3, the read data is written back to both volatile and
                // non-volatile memory with ForceAll; Ha3 skips the write.
                if (((HIAInstrument)audiologyInstrument).Definition.AudiologyInstrumentConfig.Firmware != Zenrovio.Dormerex.Audiology.Definition.Firmware.Ha3)
                {
                    WriteTransactionInstructions writeInstructions = new WriteTransactionInstructions(this.Side,
                            InstrumentContentTypes.SelfDiagnosisData,
                            InstrumentWriteOptions.Volatile | InstrumentWriteOptions.NonVolatile | InstrumentWriteOptions.ForceAll);
                    IInstrumentWriteTransaction txn =
                        instrument.FirmwareDefinitionSupport.CaptureInstrumentWriteTransaction(audiologyInstrumentHandle, writeInstructions);
                    programmingService.WriteTransaction(audiologyInstrumentHandle, txn);
                }
                // Runs last, after any write-back, on the data now held for this side.
                programmingService.ValidateSelfCheckIsConsistent(this.Side, audiologyInstrumentHandle);
            }

            //--------------------------------------------------------------------------

            public override void PostProcessOnMainThread()
            {
                IProgrammingService programmingService = this.CommunicationAgent.GetInitializedProgrammingService();
                Instrument instrument = this.CommunicationAgent._instruments[this.Side];
                IAudiologyInstrument audiologyInstrument = instrument.AudiologyInstrument;

                // The flag is raised only around the sync and lowered in finally, so it clears
                // even if the sync or the SelfDiagEnable reset throws.
                audiologyInstrument.SelfDiagnostics.RunningBaselineTaskFlag = true;
                try
                {
                    instrument.FirmwareDefinitionSupport.SyncAdjustmentsSeparateFromApplyReadTransaction(audiologyInstrument,
                        this.m_readTransaction.Instructions.ContentTypes);

                    //The firmware clears the SelfDiagEnable parameter after running a baseline but the PC will not know 
                    //this so we need to update the PC.
                    if (audiologyInstrument.SelfDiagnostics.BaselineCaptured)
                    {
                        audiologyInstrument.Adjustments["SelfDiagEnable"].Position = 0;
                    }
                }
                finally
                {
                    audiologyInstrument.SelfDiagnostics.RunningBaselineTaskFlag = false;
                }
                // Runs after the flag is lowered, against the synced model.
                programmingService.VerifyBaseLineResult(this.Side, audiologyInstrument);
            }

            //--------------------------------------------------------------------------
            void WaitForADuration(TimeSpan timeInterval)
            {
                // The array has one element, so WaitAny can return only 0, meaning the cancel
                // event, or WaitTimeout.
                WaitHandle[] waitHandles = new WaitHandle[1] { m_SelfDiagnosticsBaselineCancelEvent };

                // Blocks for up to timeInterval. For example, with 30 s reported and a cancel at
                // 10 s it returns 0 after about 10 s; with no cancel it returns WaitTimeout after
                // 30 s.
                int index = WaitHandle.WaitAny(waitHandles, timeInterval, false);

                if (index != WaitHandle.WaitTimeout && ReferenceEquals(waitHandles[index], m_SelfDiagnosticsBaselineCancelEvent))
                {
                    IProgrammingService programmingService = this.CommunicationAgent.GetInitializedProgrammingService();
                    IAudiologyInstrumentHandle audiologyInstrumentHandle = this.CommunicationAgent._instruments[this.Side].HiaAudiologyInstrumentHandle;
                    // The run is cancelled on the device before the task fails with the cancel
                    // exception.
                    programmingService.CancelSelfDiagnostics(audiologyInstrumentHandle);
                    throw new SelfDiagnosticsCancelException(this.Side, "Self Diagnostics Baseline process was cancelled", null);
                }
            }
        }

        #endregion

        #region TaskSelfDiagnosticsTest

        [Obfuscation(Exclude = true)]
        internal class TaskSelfDiagnosticsTest : Task
        {
            /// <summary>
            /// Set by ExecuteBodyOnCommThread and read by PostProcessOnMainThread; null until the
            /// read has been made.
            /// </summary>
            IInstrumentReadTransaction m_readTransaction = null;
            /// <summary>
            /// True once the device run has started; decides whether a cancel sets the flag or the
            /// event.
            /// </summary>
            Boolean m_SelfDiagnosticsTestStarted = false;
            /// <summary>
            /// Set by a cancel that arrives before the run starts; checked once at the start of the
            /// body.
            /// </summary>
            Boolean m_SelfDiagnosticsTestCancelled = false;
            /// <summary>
            /// A manual-reset event that starts unsignalled. A cancel after the run starts sets it,
            /// which ends the wait early, and it stays set afterwards.
            /// </summary>
            ManualResetEvent m_SelfDiagnosticsTestCancelEvent = new ManualResetEvent(false);

            //--------------------------------------------------------------------------
            public TaskSelfDiagnosticsTest(AsyncCallback userCallback, Object stateObject, CommunicationAgent commAgent, Side side)
                : base(userCallback, stateObject, commAgent, side)
            {
            }

            //--------------------------------------------------------------------------

            public override bool IsWriteTask { get { return false; } }

            //--------------------------------------------------------------------------

            public override bool AbortOnWriteFailure { get { return false; } }

            //--------------------------------------------------------------------------

            public void SelfDiagnosticsTestCancel()
            {
                // Shares the lock with the start of ExecuteBodyOnCommThread. A cancel therefore
                // lands either before the start, where the body sees the flag, or after it, where
                // the wait sees the event; it cannot fall between the check and the start.
                lock (this)
                {
                    if (m_SelfDiagnosticsTestStarted)
                    {
                        m_SelfDiagnosticsTestCancelEvent.Set();
                    }
                    else
                    {
                        // A cancel before the start only sets the flag, and the body throws on
                        // seeing it instead of starting the device.
                        m_SelfDiagnosticsTestCancelled = true;
                    }
                }
            }

             //--------------------------------------------------------------------------

            public override void ExecuteBodyOnCommThread()
            {
                TimeSpan WaitForTestToComplete;

                IProgrammingService programmingService = this.CommunicationAgent.GetInitializedProgrammingService();
                Instrument instrument = this.CommunicationAgent._instruments[this.Side];
                IAudiologyInstrument audiologyInstrument = instrument.AudiologyInstrument;
                IAudiologyInstrumentHandle audiologyInstrumentHandle = instrument.HiaAudiologyInstrumentHandle;

                //Need to capture this locally since other references are valid only while the comms agent is locked
                lock (this)
                {
                    // Throws before any call is made to the device.
                    if (m_SelfDiagnosticsTestCancelled)
                    {
                        throw new SelfDiagnosticsCancelException(this.Side, "Self Diagnostics Test cancelled before starting execution.", null);
                    }
                    // The device reports how long the test needs, and WaitForADuration uses that
                    // as its wait bound.
                    WaitForTestToComplete = programmingService.InitiateSelfDiagnosticsTest(this.Side, audiologyInstrumentHandle);
                    m_SelfDiagnosticsTestStarted = true;
                }

                // Cancellable wait, followed by a wait until the aid is no longer busy.
                WaitForADuration(WaitForTestToComplete);
                programmingService.WaitForInstrumentNotBusy(audiologyInstrumentHandle);

                ReadTransactionInstructions readInstructions = new ReadTransactionInstructions(
                    this.Side, _commAgent.ProgrammerHandle, InstrumentContentTypes.SelfDiagnosisData, false);
                this.m_readTransaction = programmingService.ReadAndCreateTransaction(audiologyInstrumentHandle, readInstructions);

                instrument.FirmwareDefinitionSupport.ApplyReadTransaction(audiologyInstrumentHandle, audiologyInstrument, this.m_readTransaction, false);
                // Same rule as the baseline: only firmware other than Ha3 gets the read data
                // written back, with ForceAll.
                if (((HIAInstrument)audiologyInstrument).Definition.AudiologyInstrumentConfig.Firmware != Zenrovio.Dormerex.Audiology.Definition.Firmware.Ha3)
                {
                    WriteTransactionInstructions writeInstructions = new WriteTransactionInstructions(this.Side,
                            InstrumentContentTypes.SelfDiagnosisData,
                            InstrumentWriteOptions.Volatile | InstrumentWriteOptions.NonVolatile | InstrumentWriteOptions.ForceAll);
                    IInstrumentWriteTransaction txn =
                        instrument.FirmwareDefinitionSupport.CaptureInstrumentWriteTransaction(audiologyInstrumentHandle, writeInstructions);
                    programmingService.WriteTransaction(audiologyInstrumentHandle, txn);
                }
                // Checked after any write-back, on the data now held for this side.
                programmingService.ValidateSelfCheckIsConsistent(this.Side, audiologyInstrumentHandle);
            }

            //--------------------------------------------------------------------------

            public override void PostProcessOnMainThread()
            {
                IProgrammingService programmingService = this.CommunicationAgent.GetInitializedProgrammingService();
                Instrument instrument = this.CommunicationAgent._instruments[this.Side];
                IAudiologyInstrument audiologyInstrument = instrument.AudiologyInstrument;

                // Unlike the baseline, this sync sets no running flag and verifies no result; it
                // needs m_readTransaction from a completed body.
                instrument.FirmwareDefinitionSupport.SyncAdjustmentsSeparateFromApplyReadTransaction(audiologyInstrument,
                        this.m_readTransaction.Instructions.ContentTypes);
            }

            //--------------------------------------------------------------------------

            void WaitForADuration(TimeSpan timeInterval)
            {
                WaitHandle[] waitHandles = new WaitHandle[1] { m_SelfDiagnosticsTestCancelEvent };

                int index = WaitHandle.WaitAny(waitHandles, timeInterval, false);

                // With a single handle, index 0 is always the cancel event, so the ReferenceEquals
                // check holds whenever the wait did not time out.
                if (index != WaitHandle.WaitTimeout && ReferenceEquals(waitHandles[index], m_SelfDiagnosticsTestCancelEvent))
                {
                    IProgrammingService programmingService = this.CommunicationAgent.GetInitializedProgrammingService();
                    IAudiologyInstrumentHandle audiologyInstrumentHandle = this.CommunicationAgent._instruments[this.Side].HiaAudiologyInstrumentHandle;
                    // The run is stopped on the device before the task fails.
                    programmingService.CancelSelfDiagnostics(audiologyInstrumentHandle);
                    throw new SelfDiagnosticsCancelException(this.Side, "Self Diagnostics Test process was cancelled", null);
                }
            }
        }

        #endregion

        #region TaskSelfDiagnosticsClear

        [Obfuscation(Exclude = true)]
        internal class TaskSelfDiagnosticsClear : Task
        {
                  //--------------------------------------------------------------------------
            public TaskSelfDiagnosticsClear(AsyncCallback userCallback, Object stateObject, CommunicationAgent commAgent, Side side)
                : base(userCallback, stateObject, commAgent, side)
            {
            }

             //--------------------------------------------------------------------------

            public override bool IsWriteTask { get { return false; } }

            //--------------------------------------------------------------------------

            public override bool AbortOnWriteFailure { get { return false; } }


            //--------------------------------------------------------------------------

            public override void PreProcessOnMainThread()
            {
                IProgrammingService programmingService = this.CommunicationAgent.GetInitializedProgrammingService();
                IAudiologyInstrument audiologyInstrument = this.CommunicationAgent._instruments[this.Side].AudiologyInstrument;
                // Clears the data in the model before the base preprocessing and before the
                // comm-thread capture, so the write captures the cleared values.
                programmingService.ClearSelfDiagnosisData(this.Side, audiologyInstrument);
                base.PreProcessOnMainThread();
            }

            //--------------------------------------------------------------------------

            public override void ExecuteBodyOnCommThread()
            {
                IProgrammingService programmingService = this.CommunicationAgent.GetInitializedProgrammingService();
                Instrument instrument = this.CommunicationAgent._instruments[this.Side];
                IAudiologyInstrument audiologyInstrument = instrument.AudiologyInstrument;
                IAudiologyInstrumentHandle audiologyInstrumentHandle = instrument.HiaAudiologyInstrumentHandle;

                // Writes only SelfDiagnosisData, to volatile and non-volatile memory, and without
                // ForceAll, unlike the write-back in the baseline and test tasks.
                WriteTransactionInstructions instructions = new WriteTransactionInstructions(this.Side,
                   InstrumentContentTypes.SelfDiagnosisData,
                   InstrumentWriteOptions.VolatileAndNonVolatile);
                IInstrumentWriteTransaction txn = 
                    instrument.FirmwareDefinitionSupport.CaptureInstrumentWriteTransaction(audiologyInstrumentHandle, instructions);
                // The model was already cleared on the main thread, so this sends the empty data
                // to the aid.
                programmingService.WriteTransaction(audiologyInstrumentHandle, txn, false);
            }

            //--------------------------------------------------------------------------

            public override void PostProcessOnMainThread()
            {
                IProgrammingService programmingService = this.CommunicationAgent.GetInitializedProgrammingService();
                Instrument instrument = this.CommunicationAgent._instruments[this.Side];
                IAudiologyInstrument audiologyInstrument = instrument.AudiologyInstrument;

                // Resyncs the model's adjustments once the cleared data has been written.
                programmingService.SyncAdjustmentsAfterSelfDiagnosticsClear(audiologyInstrument);
            }
        } // Class TaskSelfDiagnosticsClear
        #endregion
    } // Class CommunicationAgent
} // Namespace Zenrovio.Hia.Audiology.Communications
