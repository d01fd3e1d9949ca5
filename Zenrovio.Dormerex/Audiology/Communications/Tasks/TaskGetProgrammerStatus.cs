/*
 * Polls whether the programmer is connected and reports the result to the communication agent. A
 * nonzero poll frequency sets UseAutoResetEvent, and the frequency in milliseconds becomes the
 * repeat duration. Each run sets ProgrammerStatus to Connected, NotConnected or Error. It fetches
 * the programmer firmware version while the agent has none, then hands the status and any
 * exception to the agent.
 */
using System.Reflection;
using System;

namespace Zenrovio.Dormerex.Audiology.Communications.Tasks
{
    [Obfuscation(Exclude = true)]
    public class TaskGetProgrammerStatus : CommunicationAgent.Task
    {
        /// <summary>
        /// Starts as Error, so a task that has not run reports Error rather than Connected.
        /// </summary>
        private ProgrammerStatus _programmerStatus = ProgrammerStatus.Error;

        public TaskGetProgrammerStatus(System.AsyncCallback userCallback, object stateObject, CommunicationAgent commAgent, TimeSpan pollFrequency)
            : base(userCallback, stateObject, commAgent)
        {
            // With TimeSpan.Zero, UseAutoResetEvent keeps its base value, while the repeat
            // duration is still set to 0 ms.
            if (pollFrequency != TimeSpan.Zero)
            {
                UseAutoResetEvent = true;
            }
            _repeatDuration = TaskExecutive.TimeDiff.FromMilliseconds(pollFrequency.TotalMilliseconds);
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

        public ProgrammerStatus ProgrammerStatus
        {
            get { return _programmerStatus; }
        }

        protected override void ExecuteBodyOnCommThread
            (IProgrammingService programmingService, IAudiologyInstrumentHandle rightInstrumentHandle, IAudiologyInstrumentHandle leftInstrumentHandle)
        {
            Exception err = null;
            try
            {
                if (programmingService.IsProgrammerConnected())
                {
                    _programmerStatus = ProgrammerStatus.Connected;
                    if (this.CommunicationAgent != null)
                    {
                        // The version is fetched only while the agent's copy is empty, so later
                        // polls do not read it again once it is set.
                        if (this.CommunicationAgent.ProgrammerFirmwareVersion == string.Empty)
                        {
                            // The service lock is held only around the version read and is
                            // released when the using block ends.
                            using (programmingService.CreateLock())
                            {
                                this.CommunicationAgent.SetProgrammerFirmwareVersion(programmingService.GetProgrammerFirmwareVersion());
                            }
                        }
                    }
                }
                else
                {
                    _programmerStatus = ProgrammerStatus.NotConnected;
                }
            }
            catch (Exception ex)
            {
                // The exception is recorded for the agent and still rethrown to the caller.
                _programmerStatus = ProgrammerStatus.Error;
                err = ex;
                throw;
            }
            finally
            {
                // Runs on every outcome, including the rethrow, so the agent always receives the
                // status from this run; err is null on success.
                CommunicationAgent.SetProgrammerStatusIfNecessary(_programmerStatus, err);
            }
        }

    }
}
