using System;

namespace Zenrovio.Framework.Logging
{
    /// <summary>
    /// The logger that BasicLogManager hands out: an ILog that can also note a swallowed exception
    /// against the method that swallowed it.
    /// </summary>
    public interface IBasicLog : ILog
    {
        void SwallowedExceptionDebug();
        void SwallowedExceptionDebug(object message);
    }
}
