/*
 * Reads the firmware version of the instrument on one side and writes it onto the shared
 * Instrument object in CommunicationAgent._instruments, keeping nothing on the task. It uses the
 * parameterless body override and fetches the initialized programming service itself instead of
 * receiving handles.
 */
using System;
using System.Linq;

namespace Zenrovio.Dormerex.Audiology.Communications.Tasks
{
    /// <summary>
    /// This task should be replaced with TaskReadInstrumentFirmwareVersionInfo.
    /// This is deprecated and is no longer used to read the firmware version from Instrument Memory.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude=true)]
    [Obsolete("Use TaskReadInstrumentFirmwareVersionInfo to get the firmware verson of the connected instrument.See Jordan Reyes for more details")]
    public class TaskReadFirmwareVersionInfo : CommunicationAgent.Task
    {
        public TaskReadFirmwareVersionInfo(System.AsyncCallback userCallback, object stateObject, CommunicationAgent commAgent, Side side, InstrumentOperationInitiator initiator)
            : base(userCallback, stateObject, commAgent, initiator, side, InstrumentOperation.Read)
        {
        }

        public override bool IsWriteTask
        {
            get { return true; }
        }

        public override bool AbortOnWriteFailure
        {
            get { return true; }
        }

        public override void ExecuteBodyOnCommThread()
        {
            Instrument instrument = CommunicationAgent._instruments[Side];

            // With no instrument handle, it throws InstrumentNotReadException before any service
            // call.
            if(instrument.HiaAudiologyInstrumentHandle == null)
                throw new InstrumentNotReadException();

            IProgrammingService programmingService = CommunicationAgent.GetInitializedProgrammingService();
            // Overwrites any FirmwareVersionInfo already on the instrument, such as the one
            // TaskIdentify stores.
            instrument.FirmwareVersionInfo = programmingService.GetInstrumentFirmwareVersion(instrument.HiaAudiologyInstrumentHandle);
        }
    }
}
