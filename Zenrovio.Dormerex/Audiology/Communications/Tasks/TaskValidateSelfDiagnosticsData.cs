using System;
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.Communications.Tasks
{
    /// <summary>
    /// Task that ensures self diagnostics information is valid.
    /// </summary>
    public class TaskValidateSelfDiagnosticsData : CommunicationAgent.Task
    {

        /// <summary>
        /// Internal constructor.
        /// </summary>
        /// <param name="userCallback">the user's call back method</param>
        /// <param name="stateObject">user's state object</param>
        /// <param name="commAgent">reference to the communication agent</param>
        /// <param name="side">Left, right or both</param>
        public TaskValidateSelfDiagnosticsData(AsyncCallback userCallback, object stateObject, CommunicationAgent commAgent, Side side) :
            base(userCallback, stateObject, commAgent, side)
        {
        }

        #region CommunicationAgent.Task method overrides

        /// <summary>
        /// Read topn,off only
        /// </summary>
        public override bool IsWriteTask
        {
            get
            {
                return false;
            }

        }

        /// <summary>
        /// This task, in and of itself, has no downstream negative consequences
        /// </summary>
        public override bool AbortOnWriteFailure
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Method to execute the main body. This method is executed on a non-ui thread.
        /// </summary>
        protected override void ExecuteBodyOnCommThread(IProgrammingService programmingService, IAudiologyInstrumentHandle rightInstrumentHandle, IAudiologyInstrumentHandle leftInstrumentHandle)
        {
            // The left handle is used when present, so with both ears connected only the left one
            // is checked.
            IAudiologyInstrumentHandle audiologyInstrumentHandle;
            if (leftInstrumentHandle != null)
            {
                audiologyInstrumentHandle = leftInstrumentHandle;
            }
            else //Only one ear or a docking station event. (Defaulting to right ear)
            {
                audiologyInstrumentHandle = rightInstrumentHandle;
            }
            programmingService.ValidateSelfCheckIsConsistent(this.Side, audiologyInstrumentHandle);
        }

        #endregion

    }
}
