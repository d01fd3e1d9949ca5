/*
 * Identifies the instrument on one side. It asks the initialized programming service for the
 * audiology identity, fitting data and firmware version, and stores them on the shared Instrument
 * object in CommunicationAgent._instruments. The identify and last-mute-state reads happen inside
 * the current service's lock. A product family id listed in NoLongerSupportedProductFamilyIDs
 * throws UnrecognizedCircuitException; by then only the identity and initial mute state have been
 * stored. A ProgrammerException marks this side NotConnected and is rethrown. After a run that
 * does not throw, MDA returns the stored identity.
 */
using System;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
namespace Zenrovio.Dormerex.Audiology.Communications.Tasks
{
    [System.Reflection.Obfuscation(Exclude=true)]
    internal class TaskIdentify : CommunicationAgent.Task
    {
        /// <summary>
        /// Null until the body completes without throwing. It then holds the same object written to
        /// instrument.AudiologyIdentity, which is null if the service returned null.
        /// </summary>
        private IAudiologyIdentityMda _MDA;

        public TaskIdentify(System.AsyncCallback userCallback, object stateObject, CommunicationAgent commAgent, Side side, InstrumentOperationInitiator initiator)
            : base(userCallback, stateObject, commAgent, initiator, side, InstrumentOperation.Identify)
        {
            _MDA = null;
        }

        public override bool IsWriteTask
        {
            get { return false; }
        }

        public override bool AbortOnWriteFailure
        {
            get { return true; }
        }

        public override void ExecuteBodyOnCommThread()
        {
            Instrument instrument = CommunicationAgent._instruments[Side];
            // A failure captured during detection is rethrown here, so identification does not
            // proceed for an instrument whose detect step failed.
            if (instrument.ExceptionDuringDetect != null)
                throw instrument.ExceptionDuringDetect;

            IFittingMda fittingMda = null;

            System.Version firmwareVersion = null;
            try
            {
                // The lock object from the current service is disposed when this block exits,
                // including when the unsupported-family exception is thrown inside it.
                using (CommunicationAgent.GetCurrentProgrammingService().CreateLock())
                {
                    IAudiologyIdentityMda identify = CommunicationAgent.GetInitializedProgrammingService().Identify(instrument.HiaAudiologyInstrumentHandle,
                                                                                                   out fittingMda,
                                                                                                   out firmwareVersion,
                                                                                                   CommunicationAgent.FirmwareDefinitionTypeToUse);
                    // The identity is stored before the family check, so an unsupported instrument
                    // still has AudiologyIdentity set when the exception propagates.
                    instrument.AudiologyIdentity = identify;

                    instrument.InitialMuteState = CommunicationAgent.GetInitializedProgrammingService().GetLastMuteState(instrument.HiaAudiologyInstrumentHandle);

                    if (identify != null)
                    {                        
                        // A returned identity that does not implement IAudiologyIdentityMdaV1
                        // makes this cast throw InvalidCastException. That exception is not a
                        // ProgrammerException, so it leaves the connection status untouched.
                        int productFamilyID = ((IAudiologyIdentityMdaV1)identify).ProductFamilyId;
                        // Each enum member is compared by its integer value. For example, if a
                        // member has value N and the instrument reports family id N, the loop
                        // throws on that match.
                        foreach (NoLongerSupportedProductFamilyIDs enummedNoLongerSupportedProductFamilyID in Enum.GetValues(typeof(NoLongerSupportedProductFamilyIDs)))
                        {
                            if (productFamilyID == ((int)enummedNoLongerSupportedProductFamilyID))
                            {
                                throw new UnrecognizedCircuitException("This is a ProductFamilyID that we no longer support.");
                            }
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                // Only a ProgrammerException changes state: the instrument for this task's Side
                // becomes NotConnected, and a Side that is neither Right nor Left changes nothing.
                // Every exception type is rethrown by the bare throw with its original stack.
                if(exp is ProgrammerException)
                {
                    Instrument rightInstrument = CommunicationAgent._instruments[Side.Right];
                    Instrument leftInstrument = CommunicationAgent._instruments[Side.Left];
                    if(Side.Right == this.Side)
                    {
                        rightInstrument.ConnectionStatus = InstrumentConnectionStatus.NotConnected;
                    }
                    else if(Side.Left == this.Side)
                    {
                        leftInstrument.ConnectionStatus = InstrumentConnectionStatus.NotConnected;
                    }
                }
                throw;
            }

            // Reached only when identification did not throw. The out values are stored here,
            // outside the lock.
            instrument.FittingMda = fittingMda;
            instrument.FirmwareVersionInfo = firmwareVersion;

            // The firmware configuration is fetched only while it is null, so a value from an
            // earlier identify is kept.
            if (instrument.FirmwareConfig == null)
                instrument.FirmwareConfig = CommunicationAgent.GetInitializedProgrammingService().GetFirmwareConfiguration(instrument.HiaAudiologyInstrumentHandle);

            _MDA = instrument.AudiologyIdentity;
        }

        public IAudiologyIdentityMda MDA
        {
            get { return _MDA; }
        }
     
    }	
}
