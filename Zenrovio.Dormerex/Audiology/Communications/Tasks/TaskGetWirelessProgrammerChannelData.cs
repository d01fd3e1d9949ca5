/*
 * Reads the wireless programmer's channel capture data as an XML document on the comm thread and
 * returns it through GetProgrammerChannelData. The service call happens before the lock is taken,
 * so only the replacement of the stored reference happens inside it.
 */
using System.Reflection;
using System.Xml;

namespace Zenrovio.Dormerex.Audiology.Communications.Tasks
{
    /// <summary>
    /// Task to read progammer wireless capture data.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class TaskGetWirelessProgrammerChannelData : CommunicationAgent.Task
    {
        /// <summary>
        /// Before the task runs, the getter returns this empty document rather than null.
        /// </summary>
        private XmlDocument _programmerChannelData = new XmlDocument();

        public TaskGetWirelessProgrammerChannelData(System.AsyncCallback userCallback, object stateObject, CommunicationAgent commAgent)
            : base(userCallback, stateObject, commAgent)
        {
        }

        /// <summary>
        /// Not perceived as a write task.
        /// </summary>
        public override bool IsWriteTask
        {
            get
            {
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

        protected override void ExecuteBodyOnCommThread
            (IProgrammingService programmingService, IAudiologyInstrumentHandle rightInstrumentHandle, IAudiologyInstrumentHandle leftInstrumentHandle)
        {
            XmlDocument ProgrammerChannelData = programmingService.GetWirelessProgrammerChannelData();
            lock (_programmerChannelData)
            {
                _programmerChannelData = ProgrammerChannelData;
            }
        }

        /// <summary>
        /// Gets the programmer capture data.
        /// </summary>
        public XmlDocument GetProgrammerChannelData()
        {
            lock (_programmerChannelData)
            {
                // The caller receives the stored document itself, not a copy.
                return _programmerChannelData;
            }
        }
    }
}
