/*
 * Logging contract with Debug, Info, Warn and Error levels, each taking a message and optionally
 * an exception, plus flags reporting whether some levels are enabled.
 */
using System;

namespace Zenrovio.Framework.Logging
{
    public interface ILog
    {
        void Debug(object message);
        void Debug(object message, Exception t);

        void SwallowedExceptionDebug(int whichFrame, object message, Exception t);
        void SwallowedExceptionDebug(int whichFrame, object message);

        void Info(object message);
        void Info(object message, Exception t);
        void Warn(object message);
        void Warn(object obj, Exception exc);
        void Error(object message);
        void Error(object message, Exception t);
        /// <summary>
        /// No IsWarnEnabled flag is declared, so callers cannot check the Warn level this way.
        /// </summary>
        bool IsDebugEnabled { get; }
        bool IsInfoEnabled { get; }
        bool IsErrorEnabled { get; }
    }
}
