/*
 * Completes with an empty body after tasks ahead of it, and is built without a side. Its overrides
 * report it as not a write task and as not aborting on write or programmer failure. It makes no
 * service or instrument calls.
 */
using System;

namespace Zenrovio.Dormerex.Audiology.Communications.Tasks
{
    [System.Reflection.Obfuscation(Exclude=true)]
    public class TaskNoOperationCompletionMarker : CommunicationAgent.Task
    {
        public TaskNoOperationCompletionMarker(System.AsyncCallback userCallback, object stateObject, CommunicationAgent commAgent)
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

        public override bool AbortOnProgrammerFailure
        {
            get { return false; }
        }

        public override void ExecuteBodyOnCommThread()
        {
            //Nothing to do, this is just a sentinel task
        }
    }
}
