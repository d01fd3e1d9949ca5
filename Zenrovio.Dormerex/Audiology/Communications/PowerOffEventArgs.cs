using System;

namespace Zenrovio.Dormerex.Audiology.Communications
{
    /// <summary>
    /// Event data raised when the power is switched off.
    /// </summary>
    public class PowerOffEventArgs : EventArgs
    {
        private string Message_;
        private PowerOffReason Reason_;

        /// <summary>
        /// Creates the event data with the given message and reason.
        /// </summary>
        public PowerOffEventArgs(string Message, PowerOffReason Reason)
        {
            // Both values are stored as given; the message is not checked for null and the reason
            // is not checked against the defined values.
            Message_ = Message;
            Reason_ = Reason;
        }

        /// <summary>
        /// Gets the message.
        /// </summary>
        public string Message { get { return Message_; } }

        /// <summary>
        /// Gets the reason for the power off.
        /// </summary>
        public PowerOffReason Reason { get { return Reason_; } }
    }
}
