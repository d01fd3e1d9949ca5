/*
 * Pings one side's instrument through the programming service without recording any result. The
 * task holds no state. The return value of IsInstrumentConnected is discarded, and any exception
 * is logged at debug level and swallowed, so the run itself ends without throwing.
 */
using System.Reflection;
using Zenrovio.Framework.Logging;
using System;

namespace Zenrovio.Dormerex.Audiology.Communications.Tasks
{
    [Obfuscation(Exclude = true)]
    public class TastGetInstrumentConnectionStatusForStatsUpdate : CommunicationAgent.Task
    {
        private static IBasicLog Log { get; } = BasicLogManager.GetLogger(typeof(TastGetInstrumentConnectionStatusForStatsUpdate));

        public TastGetInstrumentConnectionStatusForStatsUpdate(System.AsyncCallback userCallback, object stateObject, CommunicationAgent commAgent, Side side)
            : base(userCallback, stateObject, commAgent, side)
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
            try
            {
                // Called with Side rather than with the left or right handle passed in.
                programmingService.IsInstrumentConnected(Side);
            }
            catch (Exception)
            {
                // The exception is only logged, so the caller sees no failure from this task.
                Log.SwallowedExceptionDebug();
            }
        }
    }
}
