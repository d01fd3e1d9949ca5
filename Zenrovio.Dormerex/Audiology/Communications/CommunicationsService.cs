using System;

namespace Zenrovio.Dormerex.Audiology.Communications
{
    /// <summary>
    /// Event Args for the System Failure event.
    /// </summary>
    public class CommunicationsSystemFailureEventArgs : EventArgs
    {
        private Exception _error;

        /// <summary>
        /// Access to the Exception that caused the System Failure.
        /// </summary>
        public Exception Error
        {
            get { return _error; }
        }

        /// <summary>
        /// Instantiate a new Communications System Failure Event
        /// </summary>
        /// <param name="error">The exception to report.</param>
        internal CommunicationsSystemFailureEventArgs(Exception error)
        {
            _error = error;
        }
    }

    /// <summary>
    /// Provides access to start and stop the Communications task executive.
    /// </summary>
    public sealed class CommunicationsService
    {
        /// <summary>
        /// This one lock serializes startup, shutdown and the IsRunning read. The reader therefore
        /// never sees a state that is partway through a start or stop. The event raise below does
        /// not take this lock.
        /// </summary>
        static object _syncRoot = new object();
        /// <summary>
        /// This is a public field, not an event, so any caller can replace or clear the whole
        /// handler list. Handlers receive a null sender because the service is static.
        /// </summary>
        public static EventHandler<CommunicationsSystemFailureEventArgs> SystemFailure;

        /// <summary>
        /// The private constructor stops instances being made. All members are static.
        /// </summary>
        private CommunicationsService() { }

        /// <summary>
        /// Indicates whether communications services are running or not.
        /// </summary>
        public static Boolean IsRunning
        {
            get
            {
                lock (_syncRoot)
                {
                    return TaskExecutive.Instance.IsRunning;
                }
            }
        }

        /// <summary>
        /// Explicitly startup communications task management.
        /// </summary>
        public static void StartupCommunications()
        {
            lock (_syncRoot)
                TaskExecutive.Instance.Startup();
        }

        /// <summary>
        /// Explicitly shutdown communications task management.
        /// </summary>
        public static void ShutdownCommunications()
        {
            lock (_syncRoot)
                TaskExecutive.Instance.Shutdown();
        }

        /// <summary>
        /// This method is intended to be used by components internal to communications
        /// once they discover that there has been a System Failure.
        /// 
        /// When invoked, it causes the System Failure event to be raised.
        /// </summary>
        internal static void FireSystemFailureEvent(Exception error)
        {
            // If no handler is attached, the failure is not reported here and no exception is
            // thrown.
            if (SystemFailure != null)
            {
                SystemFailure(null, new CommunicationsSystemFailureEventArgs(error));
            }
        }
    }
}
