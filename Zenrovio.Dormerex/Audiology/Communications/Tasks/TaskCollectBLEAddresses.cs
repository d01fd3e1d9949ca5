using Zenrovio.Dormerex.Audiology.Instrument;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Zenrovio.Dormerex.Audiology.Communications.Tasks
{
    /// <summary>
    /// Implements a task that collects all BLE addresses reported by the programming service.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class TaskCollectBLEAddresses : CommunicationAgent.Task
    {
        #region Constructor

        public TaskCollectBLEAddresses(AsyncCallback userCallback, object stateObject,
            CommunicationAgent commAgent)
            : base(userCallback, stateObject, commAgent)
        {
        }

        #endregion
        #region Protected and Internal Methods

        protected override void ExecuteBodyOnCommThread(IProgrammingService programmingService, IAudiologyInstrumentHandle rightInstrumentHandle, IAudiologyInstrumentHandle leftInstrumentHandle)
        {
            // Fetched outside the lock, so the Addresses getter is not blocked during the service
            // call.
            List<string> addresses = programmingService.GetAllBLEAddresses();
            lock (_addressesLock)
            {
                _addresses = addresses;
            }
        }
        /// <summary>
        /// Returns the stored list itself, which is the same instance the service returned.
        /// </summary>
        public List<string> Addresses
        {
            get
            {
                lock (_addressesLock)
                {
                    return _addresses;
                }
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

        List<string> _addresses = new List<string>();
        object _addressesLock = new object();

        #endregion
    }
}
