/*
 * Carries the details of a programmer failure as event data: a message, the failure type, the
 * remote programmer error and the exception, all fixed at construction because every setter is
 * private.
 */
using System;

namespace Zenrovio.Dormerex.Audiology.Communications
{
    public class ProgrammerFailureEventArgs : EventArgs    
    {
        public ProgrammerFailureEventArgs(string message, ProgrammerFailureType failureType, RemoteProgrammerError remoteProgrammerError, Exception ex)
        {
            this.Message = message;
            this.FailureType = failureType;
            this.RemoteProgrammerError = remoteProgrammerError;
            // Stored as given with no checks, so any argument, including the exception, may be
            // null.
            this.Ex = ex;
        }

        public string Message { get; private set; }

        public ProgrammerFailureType FailureType { get; private set; }

        public RemoteProgrammerError RemoteProgrammerError { get; private set; }

        public Exception Ex { get; private set; }
    }
}
