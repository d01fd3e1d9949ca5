using System;

namespace Zenrovio.Dormerex.Audiology.Communications
{
    /// <summary>
    /// Event data raised when a system error occurs.
    /// </summary>
    public class SystemErrorEventArgs : EventArgs
    {
        private string Message_;

        /// <summary>
        /// Creates the event data with the given message.
        /// </summary>
        public SystemErrorEventArgs(string Message)
        {
            // The message is stored as given, with no null check.
            Message_ = Message;
        }

        /// <summary>
        /// Gets the message.
        /// </summary>
        public string Message { get { return Message_; } }
    }
}
