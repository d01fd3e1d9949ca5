using System;
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.Communications.Tasks
{
    /// <summary>
    /// A public class to stop a Wireless Session for a given side
    /// Only Left and Right are supported.
    /// </summary>
    [System.Reflection.ObfuscationAttribute(Exclude = true)]
    public class TaskWirelessStopSessionBySide : CommunicationAgent.Task
    {
        /// <summary>
        /// Internal constructor.
        /// </summary>
        /// <param name="userCallback">the user's call back method</param>
        /// <param name="stateObject">user's state object</param>
        /// <param name="commAgent">reference to the communication agent</param>
        /// <param name="side">Left Or Right Side</param>
        public TaskWirelessStopSessionBySide(AsyncCallback userCallback, object stateObject, CommunicationAgent commAgent, Side side) :
            base(userCallback, stateObject, commAgent)
        {
            // A session is stopped on a single channel, so Both and None are refused before the
            // task is queued.
            if (side != Side.Left && side != Side.Right)
            {
                throw new ArgumentException("Side must be Left or Right ONLY", "side");
            }

            this.Side = side;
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
            // A wired programmer has no wireless session, so the task does nothing there.
            if (CommunicationAgent.IsProgrammerWireless())
            {
                string address = programmingService.GetWirelessProtocolAddressFromChannel(Side);

                programmingService.StopOneConnection(address);

                // The stored connection status is reset only after StopOneConnection returns; if
                // that call throws, the instrument keeps its old status.
                CommunicationAgent._instruments[this.Side].ConnectionStatus = InstrumentConnectionStatus.NotConnected;
                CommunicationAgent._instruments[this.Side].InSharcSession = false;
            }
        }

        #endregion
    }
}
