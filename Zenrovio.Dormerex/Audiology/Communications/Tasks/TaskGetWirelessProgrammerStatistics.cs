/*
 * Reads the wireless programmer's statistics as an XML document on the comm thread and returns it
 * through GetProgrammerStatistics. The service call is made while the lock is held.
 */
using System;
using System.Reflection;
using System.Xml;

namespace Zenrovio.Dormerex.Audiology.Communications.Tasks
{
    [Obfuscation(Exclude = true)]
    public class TaskGetWirelessProgrammerStatistics : CommunicationAgent.Task
    {
        /// <summary>
        /// An empty document until the first run replaces this reference with the service's
        /// document.
        /// </summary>
        private XmlDocument _programmerStats = new XmlDocument();

        public TaskGetWirelessProgrammerStatistics(System.AsyncCallback userCallback, object stateObject, CommunicationAgent commAgent)
            : base(userCallback, stateObject, commAgent)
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

        protected override void ExecuteBodyOnCommThread
            (IProgrammingService programmingService, IAudiologyInstrumentHandle rightInstrumentHandle, IAudiologyInstrumentHandle leftInstrumentHandle)
        {
            lock (_programmerStats)
            {
                _programmerStats = programmingService.GetWirelessProgrammerStatistics();
            }
        }

        /// <summary>
        /// Gets the programmer wireless statistics.
        /// </summary>
        public XmlDocument GetProgrammerStatistics()
        {
            lock (_programmerStats)
            {
                // Returns the stored document itself; before any run it has no content.
                return _programmerStats;
            }
        }
    }
}
