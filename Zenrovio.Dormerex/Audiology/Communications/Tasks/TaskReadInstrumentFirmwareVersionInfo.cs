/*
 * Reads the firmware version of one side's identified instrument through the initialized
 * programming service and stores it on that shared instrument object. It is a read task that
 * aborts on write failure, and it sets no result on itself, so callers read the version from the
 * instrument after completion.
 */
using System;

namespace Zenrovio.Dormerex.Audiology.Communications.Tasks
{
    [System.Reflection.Obfuscation(Exclude=true)]
    public class TaskReadInstrumentFirmwareVersionInfo : CommunicationAgent.Task
    {
        public TaskReadInstrumentFirmwareVersionInfo(System.AsyncCallback userCallback, object stateObject, CommunicationAgent commAgent, Side side, InstrumentOperationInitiator initiator)
            : base(userCallback, stateObject, commAgent, initiator, side, InstrumentOperation.Read)
        {
        }

        public override bool IsWriteTask
        {
            get { return false; }
        }

        public override bool AbortOnWriteFailure
        {
            get { return true; }
        }

        /// <summary>
        /// Needs an identified instrument. The version is stored on the shared instrument,
        /// overwriting what Identify set.
        /// </summary>
        public override void ExecuteBodyOnCommThread()
        {
            Instrument instrument = CommunicationAgent._instruments[Side];

            // A null handle means the side was not identified yet, so the read stops before the
            // programming service is fetched.
            if(instrument.HiaAudiologyInstrumentHandle == null)
                throw new InstrumentNotReadException();

            IProgrammingService programmingService = CommunicationAgent.GetInitializedProgrammingService();
            instrument.FirmwareVersionInfo = programmingService.GetInstrumentFirmwareVersion(instrument.HiaAudiologyInstrumentHandle);
        }
    }
}
