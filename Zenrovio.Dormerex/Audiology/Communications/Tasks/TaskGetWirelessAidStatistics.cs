/*
 * Fetches wireless statistics for one instrument as an XML document. PreProcessOnMainThread
 * captures the instrument's address from the agent's instrument table. ExecuteBodyOnCommThread
 * then passes that address, the instrument and its handle to the programming service.
 * GetAidStatistics returns the document held in _aidStats.
 */
using System.Reflection;
using System.Xml;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;

namespace Zenrovio.Dormerex.Audiology.Communications.Tasks
{
    /// <summary>
    /// A task for a get wireless aid statistics request.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class TaskGetWirelessAidStatistics : CommunicationAgent.Task
    {
        private XmlDocument _aidStats = new XmlDocument();
        /// <summary>
        /// Set by PreProcessOnMainThread; the comm-thread call uses whatever value this field holds
        /// when the task runs.
        /// </summary>
        private string _aidAddress = string.Empty;

        public TaskGetWirelessAidStatistics(System.AsyncCallback userCallback, object stateObject, CommunicationAgent commAgent, Side side)
            : base(userCallback, stateObject, commAgent, side)
        {
        }

        public override bool IsWriteTask
        {
            get
            {
                // not perceived as a write task. No instrument data will be modified on the aid.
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
        /// Preprocesses the task on the main thread.
        /// </summary>
        public override void PreProcessOnMainThread()
        {
            // The instrument for Side must be an HIAInstrument. For any other type the as cast
            // yields null, and reading InstrumentAddress then throws.
            var instrument = CommunicationAgent._instruments[Side].AudiologyInstrument as HIAInstrument;
            _aidAddress = instrument.InstrumentAddress;
        }

        protected override void ExecuteBodyOnCommThread
            (IProgrammingService programmingService, IAudiologyInstrumentHandle rightInstrumentHandle, IAudiologyInstrumentHandle leftInstrumentHandle)
        {
            // The instrument is looked up again here rather than kept from pre-processing.
            IAudiologyInstrument instrument = CommunicationAgent._instruments[Side].AudiologyInstrument;
            IAudiologyInstrumentHandle handle = (leftInstrumentHandle != null) ? leftInstrumentHandle : rightInstrumentHandle;
            lock (_aidStats)
            {
               _aidStats = programmingService.GetWirelessAidStatistics(handle, instrument, _aidAddress);
            }
        }

        /// <summary>
        /// Gets the  wireless aid statistics.
        /// </summary>
        public XmlDocument GetAidStatistics()
        {
            // Returns the stored document itself; before the task runs it is an empty XmlDocument.
            lock (_aidStats)
            {
                return _aidStats;
            }
        }
    }
}
