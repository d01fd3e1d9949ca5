/*
 * Reads the USB wireless programmer's configuration as an XML document on the comm thread and
 * exposes it through USBWirelessProgrammerConfiguration. The service call is made before the lock
 * is taken, so only the replacement of the stored reference happens inside it.
 */
using System.Reflection;
using System.Xml;

namespace Zenrovio.Dormerex.Audiology.Communications.Tasks
{
    /// <summary>
    /// Task to read the wireless programmer configuration.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class TaskGetUSBWirelesssProgrammerConfiguration : CommunicationAgent.Task
    {
        /// <summary>
        /// Starts as an empty document, so before the task runs readers get an empty XmlDocument
        /// rather than null.
        /// </summary>
        private XmlDocument _usbWirelessProgrammerConfig = new XmlDocument();

        public TaskGetUSBWirelesssProgrammerConfiguration(System.AsyncCallback userCallback, object stateObject, CommunicationAgent commAgent)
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
            XmlDocument UsbWirelessProgrammerConfig = programmingService.GetUSBWirelesssProgrammerConfiguration();
            lock (_usbWirelessProgrammerConfig)
            {
                _usbWirelessProgrammerConfig = UsbWirelessProgrammerConfig;
            }
        }

        /// <summary>
        /// Gets the wireless programmer configuration.
        /// </summary>
        public XmlDocument USBWirelessProgrammerConfiguration
        {
            get
            {
                lock (_usbWirelessProgrammerConfig)
                {
                    // The stored document object itself is returned, not a copy, so changes made
                    // by the caller are visible to later readers.
                    return _usbWirelessProgrammerConfig;
                }
            }
        }
    }
}
