/*
 * Recovers the programming service by closing the current one, running the agent's cleanup, and
 * then requesting an initialized service. In multi-threaded mode it first parses the agent's
 * programmer handle and clears the task executive's failure mode for that programmer's serial
 * number.
 */
using System;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;

namespace Zenrovio.Dormerex.Audiology.Communications.Tasks
{
    [System.Reflection.Obfuscation(Exclude=true)]
    public class TaskProgrammerRecovery : CommunicationAgent.Task
    {
        public TaskProgrammerRecovery(System.AsyncCallback userCallback, 
                                      object stateObject, 
                                      CommunicationAgent commAgent)
            : base(userCallback, stateObject, commAgent)
        {
        }

        public override bool IsWriteTask
        {
            get { return false; }
        }

        public override bool AbortOnWriteFailure
        {
            get { return false; }
        }

        public override void ExecuteBodyOnCommThread()
        {
            IProgrammingService programmingService = CommunicationAgent.GetCurrentProgrammingService();
         
            if (CommunicationAgent.IsMultiThreaded)
            {
                // The handle is parsed only in multi-threaded mode, so a handle that fails to
                // parse affects only that mode.
                var handle = ProgrammerHandleParser.ParseHandle(CommunicationAgent.ProgrammerHandle, false);
                TaskExecutive.Instance.ClearProgrammerFailureMode(handle.SerialNumber);
            }

            //
            // Close and Reinit the Programming Service
            // 
            if (programmingService != null)
            {
                // Close and cleanup run only when a current service exists. With none, control
                // goes straight to initialization.
                programmingService.Close();
                CommunicationAgent.CloseProgrammingServiceCleanup();
            }
            // The returned service is discarded; the call is made so that an initialized service
            // exists afterwards.
            CommunicationAgent.GetInitializedProgrammingService();
        }
    }
}
