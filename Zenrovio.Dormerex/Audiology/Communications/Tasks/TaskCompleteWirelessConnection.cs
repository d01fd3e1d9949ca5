/*
 * Finishes a wireless connection for one side once the programming service reports that side as
 * connected. It detects the firmware definition, records the result on that side's Instrument and
 * marks the instrument connected. HasConnectionBeenCompleted tells callers whether this happened.
 * On any failure it stops the connection at the stored address and rethrows the error, wrapped in
 * InitiateWirelessConnectionTimeoutException unless it is a HybridIdNotFoundException.
 */
using Zenrovio.Framework.Logging;
using Zenrovio.Dormerex.Audiology.Instrument;
using System;

namespace Zenrovio.Dormerex.Audiology.Communications.Tasks
{
    /// <summary>
    /// Completes a wireless connection. Designed for the integration with the Connect Service, where some record of the connection process
    /// must be maintained.
    /// </summary>
    public class TaskCompleteWirelessConnection : CommunicationAgent.Task
    {

        public TaskCompleteWirelessConnection(AsyncCallback callback, object stateObject, CommunicationAgent commAgent, 
            Side side, string address)
            : base(callback, stateObject, commAgent, side)
        {
            // This address is used only to tear down the link when completion fails; the success
            // path never reads it.
            _Address = address;
        }

        protected override void ExecuteBodyOnCommThread(IProgrammingService programmingService, IAudiologyInstrumentHandle rightInstrumentHandle, IAudiologyInstrumentHandle leftInstrumentHandle)
        {
            // Only a side the service already reports as connected is completed. Otherwise nothing
            // is sent and the flag is set false, so callers must read HasConnectionBeenCompleted
            // rather than treat a finished task as a completed connection.
            if (programmingService.IsInstrumentConnected(_side))
            {
                BasicLogManager.GetLogger(GetType()).Info("TaskInitiateWirelessConnection is completing wireless connection");
                CompleteWirelessConnection(programmingService);
                // This is reached only after CompleteWirelessConnection returns. If it throws, the
                // flag keeps its previous value.
                HasConnectionBeenCompleted = true;
            }
            else
            {
                HasConnectionBeenCompleted = false;
            }
        }

        /// <summary>
        /// Written on the comm thread by ExecuteBodyOnCommThread. It is true only when the side was
        /// connected and completion did not throw.
        /// </summary>
        public bool HasConnectionBeenCompleted { get; private set; }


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

        #region Private Methods
        private void CompleteWirelessConnection(IProgrammingService programmingService)
        {
            try
            {
                Instrument instrument = CommunicationAgent._instruments[_side];
                InstrumentConnectionStatus connectionstatus = instrument.ConnectionStatus;
                // A discovered AppId of 0 counts as unknown, so Detect then receives null. For
                // example, AppId 0 or no discovery info for the side gives appId = null, while
                // AppId 5 gives 5.
                int? appId = null;
                WirelessAidDiscoveryInfo discoveryInfo = CommunicationAgent.WirelessAidDiscoveryInfos.GetValue(_side);
                if (discoveryInfo != null && discoveryInfo.AppId != 0)
                    appId = discoveryInfo.AppId;
                HybridIdNotFoundException HyId;
                // Detect can report a HybridIdNotFoundException through the out parameter while
                // still returning a handle. Only a null handle turns it into a thrown error.
                IFirmwareDefinitionHandle firmwareDefinitionHandle = programmingService.Detect(_side, appId, out HyId);
                if (firmwareDefinitionHandle == null)
                {
                    if (HyId != null)
                    {
                        throw HyId;
                    }
                    else
                    {
                        throw new InstrumentHandleNullException("Detect() returned a null handle");
                    }
                }

                instrument.FirmwareDefinitionHandle = firmwareDefinitionHandle;
                // Stored even when non-null, so a detect that returned a handle despite a hybrid
                // ID problem stays visible on the instrument.
                instrument.ExceptionDuringDetect = HyId;
                CommunicationAgent.TaskImplGetWirelessAidLevels(_side);
                // The connection status is set only after Detect and the aid-level read succeed,
                // so a failure leaves this method without having changed the status.
                instrument.ConnectionStatus = InstrumentConnectionStatus.Connected;
                instrument.ForceDisconnectOnWirelessIfProtocolException = false;
                instrument.InSharcSession = true;
            }
            catch (System.Exception error)
            {
                BasicLogManager.GetLogger(GetType()).Info("Failure in CompleteWirelessConnection", error); // messages captured when expection is thrown below
                try
                {
                    // Tear down the partial link at the stored address. A failure here is only
                    // logged, so the caller still sees the original error.
                    programmingService.StopOneConnection(_Address);
                }
                catch (System.Exception stopOneException)
                {
                    BasicLogManager.GetLogger(GetType()).Info("Unable to StopOneConnection on Sharc after failure in CompleteWirelessConnection", stopOneException);
                }
                // Rethrown unchanged, keeping its type and stack, so the UI can tell a negotiation
                // problem from a true failure. Every other error is wrapped together with the
                // side.
                if (error is HybridIdNotFoundException)
                {
                    throw;  //This is a special exception that lets the uI know the difference in negotiation issue and a true failure
                }
		        throw new InitiateWirelessConnectionTimeoutException(_side, "Unable to complete wireless connection", error);
	        }          
        }
        #endregion

        private readonly string _Address;
    }
}
