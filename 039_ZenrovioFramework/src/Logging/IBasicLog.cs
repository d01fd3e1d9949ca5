using System;

namespace Zenrovio.Framework.Logging
{
    /// <summary>
    /// The logger that BasicLogManager hands out; it is an ILog.
    /// </summary>
    public interface IBasicLog : ILog
    {
        /// <summary>
        /// Notes at debug level that the caller swallowed an exception.
        /// </summary>
        void SwallowedExceptionDebug();

        /// <summary>
        /// Notes at debug level the exception that the caller swallowed.
        /// </summary>
        void SwallowedExceptionDebug(Exception exception);
    }
}
