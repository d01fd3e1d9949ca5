/*
 * Pings one side's instrument over a wired link, keeps the instrument's ConnectionStatus current,
 * and detects the hardware when it first appears. It acts only when the agent's last programmer
 * status is Connected. A failed ping becomes Error. A change from NotConnected to Connected
 * triggers Detect, which stores the firmware definition handle and any HybridIdNotFoundException
 * on the instrument. The instrument's status is written before any captured exception is rethrown,
 * and the task's own result is set only on success.
 */
using System.Reflection;
using Zenrovio.Framework.Logging;
using System;
using Zenrovio.Dormerex.Audiology.Instrument;
namespace Zenrovio.Dormerex.Audiology.Communications.Tasks
{
    /// <summary>
    /// A task that determines the status of the instrument for wire based discovery.  This task detects the instrument.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class TaskGetInstrumentConnectionStatusForWiredDiscovery : CommunicationAgent.Task
    {
        private static IBasicLog Log { get; } = BasicLogManager.GetLogger(typeof(TaskGetInstrumentConnectionStatusForWiredDiscovery));

        /// <summary>
        /// Stays Error unless the comm-thread run completes without an exception.
        /// </summary>
        private InstrumentConnectionStatus _InstrumentConnectionStatus;

        public TaskGetInstrumentConnectionStatusForWiredDiscovery(System.AsyncCallback userCallback, object stateObject, CommunicationAgent commAgent, Side side)
            : base(userCallback, stateObject, commAgent, side)
        {
        }

        public override bool IsWriteTask
        {
            get
            {
                // not perceived as a write task. No instrument data will be modified on the hearing aid.
                return false;
            }
        }

        public override bool AbortOnWriteFailure
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Instrument connection status for wired use.
        /// </summary>
        public InstrumentConnectionStatus InstrumentConnectionStatus
        {
            get { return _InstrumentConnectionStatus; }
        }

        /// <summary>
        /// Determines whether the instrument is connected or not on the comm thread.
        /// </summary>
        public override void ExecuteBodyOnCommThread()
        {
            // Reset on every run, so a run that is skipped because the programmer is not
            // connected, or a run that fails, reports Error.
            _InstrumentConnectionStatus = InstrumentConnectionStatus.Error;
            if (CommunicationAgent.GetLastProgrammerStatus() == ProgrammerStatus.Connected)
            {
                IProgrammingService programmingService = CommunicationAgent.GetInitializedProgrammingService();
                var instrument = CommunicationAgent.GetInstrument(this.Side);
                // Snapshot of the status before this ping; it is compared with the new status to
                // spot a fresh connection.
                InstrumentConnectionStatus currentInstrumentConnectionStatus = instrument.ConnectionStatus;
                bool isInstrumentConnected = false;
                Exception ex = null;

                try
                {
                    // An exception here is kept in ex rather than thrown, so the instrument's
                    // status can still be updated first.
                    isInstrumentConnected = programmingService.IsInstrumentConnected(Side);
                }
                catch (Exception e)
                {
                    Log.SwallowedExceptionDebug();
                    ex = e;
                    isInstrumentConnected = false;
                }

                InstrumentConnectionStatus newInstrumentConnectionStatus;

                if (ex != null)
                {
                    newInstrumentConnectionStatus = InstrumentConnectionStatus.Error;
                }
                else
                {
                    newInstrumentConnectionStatus = (isInstrumentConnected) ? InstrumentConnectionStatus.Connected : InstrumentConnectionStatus.NotConnected;
                }
                // Detection runs only on a change from NotConnected to Connected. For example,
                // NotConnected followed by a successful ping runs Detect, but Error followed by a
                // successful ping goes straight to Connected with no detection.
                if (ex == null && currentInstrumentConnectionStatus == InstrumentConnectionStatus.NotConnected && newInstrumentConnectionStatus == InstrumentConnectionStatus.Connected)
                {
                    // newly detected by programmer so detect hardware
                    try
                    {
                        HybridIdNotFoundException hybridIdNotFoundEx;
                        // A HybridIdNotFoundException may come back through the out parameter or
                        // be thrown. Both paths record it on the instrument and leave the new
                        // status Connected.
                        instrument.FirmwareDefinitionHandle = programmingService.Detect(Side, null, out hybridIdNotFoundEx);
                        Log.Info("Detect succeeded. FirwareDefinitionHandle is " + instrument.FirmwareDefinitionHandle);
                        instrument.ExceptionDuringDetect = hybridIdNotFoundEx; // Non-null if HybridIdNotFoundException was raised.
                    }
                    catch (HybridIdNotFoundException hybridIdNotFoundEx)
                    {
                        Log.Info("Detect succeeded. FirwareDefinitionHandle is " + instrument.FirmwareDefinitionHandle);
                        instrument.ExceptionDuringDetect = hybridIdNotFoundEx;
                    }
                    catch (Exception e)
                    {
                        // Set exception locally; will be thrown below.
                        Log.SwallowedExceptionDebug();
                        ex = e;
                        // Any other detect failure lowers the result to NotConnected, so a later
                        // successful ping sees NotConnected again and runs Detect again.
                        newInstrumentConnectionStatus = InstrumentConnectionStatus.NotConnected;
                    }
                }

                Log.Info("Ping - OrigConnectionStatus = " + currentInstrumentConnectionStatus +
                ": NewConnectionStatus = " + newInstrumentConnectionStatus + ":" + this.Side);

                // Written even when an exception is about to be rethrown, so the instrument
                // reflects this ping's outcome.
                instrument.ConnectionStatus = newInstrumentConnectionStatus;

                // Rethrowing here leaves _InstrumentConnectionStatus at the Error value set at the
                // start of the run.
                if (ex != null)
                {
                    // Previously swallowed exception attached to task so it can be thrown on calling thread
                    throw ex;
                }
                else
                {
                    _InstrumentConnectionStatus = newInstrumentConnectionStatus;
                }
            }
        }
    }
}
