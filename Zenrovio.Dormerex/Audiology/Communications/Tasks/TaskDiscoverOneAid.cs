/*
 * Asks the programming service, on the comm thread, for discovery information about the single
 * wireless aid at the address given at construction. It stores the result for callers on other
 * threads. The result is written and read under the same lock. It stays null until the body has
 * run.
 */
using Zenrovio.Dormerex.Audiology.Instrument;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Zenrovio.Dormerex.Audiology.Communications.Tasks
{
    /// <summary>
    /// Implements a task that discovers a single wireless aid at the given connection address.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class TaskDiscoverOneAid : CommunicationAgent.Task
    {
        #region Constructor

        public TaskDiscoverOneAid(AsyncCallback userCallback, object stateObject,
            CommunicationAgent commAgent, string connectionAddr)
            : base(userCallback, stateObject, commAgent)
        {
            // Fixed at construction, so ConnectionAddress returns it without locking.
            _connectionAddr = connectionAddr;
        }
        #endregion
        #region Protected and Internal Methods

        protected override void ExecuteBodyOnCommThread(IProgrammingService programmingService, IAudiologyInstrumentHandle rightInstrumentHandle, IAudiologyInstrumentHandle leftInstrumentHandle)
        {
            // The service call runs outside the lock, so readers of WirelessAidDiscoveryInfo are
            // not blocked while discovery is in progress; only the assignment is guarded.
            WirelessAidDiscoveryInfo nodes = programmingService.DiscoverOneAid(_connectionAddr);
            lock (lockObject)
            {
                _wirelessAidDiscoveryInfo = nodes;
            }
        }
        /// <summary>
        /// Returns null until ExecuteBodyOnCommThread has stored a result, and whatever the service
        /// returned after that.
        /// </summary>
        public WirelessAidDiscoveryInfo WirelessAidDiscoveryInfo
        {
            get
            {
                lock (lockObject)
                {
                    return _wirelessAidDiscoveryInfo;
                }
            }
        }
        public string ConnectionAddress
        {
            get
            {
                return _connectionAddr;
            }
        }
        #endregion
        #region Public Properties

        /// <summary>
        /// Indicates whether the task encapsulates and commits a write transaction.
        /// </summary>
        /// <value>false</value>
        public override bool IsWriteTask
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Indicates that the task should abort if a write transaction fails.
        /// </summary>
        /// <value>false</value>
        public override bool AbortOnWriteFailure
        {
            get
            {
                return false;
            }
        }


        #endregion
        #region Member Variables
        private readonly string _connectionAddr;

        WirelessAidDiscoveryInfo _wirelessAidDiscoveryInfo;
        List<string> _addresses = new List<string>();
        object _addressesLock = new object();
        /// <summary>
        /// Guards _wirelessAidDiscoveryInfo between the comm-thread writer and the property
        /// readers.
        /// </summary>
        readonly object lockObject = new object();
        #endregion
    }
}
