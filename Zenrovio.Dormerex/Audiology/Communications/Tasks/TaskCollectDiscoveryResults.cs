using Zenrovio.Dormerex.Audiology.Instrument;
using System;
using System.Reflection;

namespace Zenrovio.Dormerex.Audiology.Communications.Tasks
{
    /// <summary>
    /// Implements a task that opens a wireless communication channel without automatically completing it.
    /// Application code must explicitly complete the channel either with a pairing code or without a pairing code.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class TaskCollectDiscoveryResults : CommunicationAgent.Task
    {

        #region Constructor

        public TaskCollectDiscoveryResults(AsyncCallback userCallback, object stateObject,
            CommunicationAgent commAgent, TimeSpan pollFrequency, bool flushDiscoveryInfoOnFirstCollection, Func<bool> proceedWithDiscovery=null)
            : base(userCallback, stateObject, commAgent)
        {
            // A zero poll frequency means the task runs only once. Any other value repeats it at
            // that frequency.
            UseAutoResetEvent = (pollFrequency != TimeSpan.Zero);
            _flushDiscoveryInfoOnCollection = flushDiscoveryInfoOnFirstCollection;
            _repeatDuration = TaskExecutive.TimeDiff.FromMilliseconds(pollFrequency.TotalMilliseconds);
            _proceedWithDiscovery = proceedWithDiscovery;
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

        protected override void ExecuteBodyOnCommThread(IProgrammingService programmingService, IAudiologyInstrumentHandle rightInstrumentHandle, IAudiologyInstrumentHandle leftInstrumentHandle)
        {
            lock (_nodesLock)
            {
                // The optional predicate is checked on every poll. When it returns false, the
                // previous node array is kept.
                if ((_proceedWithDiscovery == null) || (_proceedWithDiscovery()))
                {
                    _nodes = programmingService.DiscoverWirelessAids(_flushDiscoveryInfoOnCollection);
                }
            }
            // A flush happens only on the first collection, because later polls clear the flag.
            _flushDiscoveryInfoOnCollection = false;
        }

        /// <summary>
        /// Never null. The getter returns an empty array until the first discovery finishes.
        /// </summary>
        public WirelessAidDiscoveryInfo[] Nodes
        {
            get
            {
                lock (_nodesLock)
                {
                    return _nodes;
                }
            }
        }
        #endregion

        #region Member Variables

        /// <summary>
        /// Starts empty so readers can enumerate the array before any poll completes.
        /// </summary>
        WirelessAidDiscoveryInfo[] _nodes = new WirelessAidDiscoveryInfo[0];
        object _nodesLock = new object();
        bool _flushDiscoveryInfoOnCollection;
        Func<bool> _proceedWithDiscovery;

        #endregion
    }
}
