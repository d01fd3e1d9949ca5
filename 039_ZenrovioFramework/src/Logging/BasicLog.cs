using System;
using System.Diagnostics;

namespace Zenrovio.Framework.Logging
{
    /// <summary>
    /// A logger that writes each message, with its level and the logger's name, to the trace
    /// listeners. Every level is enabled.
    /// </summary>
    public class BasicLog : ILog
    {
        private readonly string _name;

        public BasicLog(string name)
        {
            _name = name;
        }

        public bool IsDebugEnabled { get { return true; } }
        public bool IsInfoEnabled { get { return true; } }
        public bool IsErrorEnabled { get { return true; } }

        public void Debug(object message) { Write("DEBUG", message, null); }
        public void Debug(object message, Exception t) { Write("DEBUG", message, t); }
        public void SwallowedExceptionDebug(int whichFrame, object message, Exception t) { Write("DEBUG", message, t); }
        public void SwallowedExceptionDebug(int whichFrame, object message) { Write("DEBUG", message, null); }
        public void Info(object message) { Write("INFO", message, null); }
        public void Info(object message, Exception t) { Write("INFO", message, t); }
        public void Warn(object message) { Write("WARN", message, null); }
        public void Warn(object obj, Exception exc) { Write("WARN", obj, exc); }
        public void Error(object message) { Write("ERROR", message, null); }
        public void Error(object message, Exception t) { Write("ERROR", message, t); }

        private void Write(string level, object message, Exception exception)
        {
            Trace.WriteLine(level + " " + _name + ": " + message + (exception == null ? string.Empty : " " + exception));
        }
    }
}
