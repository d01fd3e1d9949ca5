/*
 * Sends every log call to the trace listeners: each public method passes a level label, the
 * message and any exception to Write, which builds one line and calls Trace.WriteLine. No level is
 * filtered. The SwallowedExceptionDebug overloads first find, from the call stack, the method that
 * swallowed the exception and put its type and name before the message.
 */
using System;
using System.Diagnostics;

namespace Zenrovio.Framework.Logging
{
    /// <summary>
    /// Writes each message to the trace listeners as "LEVEL name: message", with the exception
    /// after it when there is one.
    /// </summary>
    public class BasicLog : IBasicLog
    {
        private readonly string _name;

        public BasicLog(string name)
        {
            _name = name;
        }

        /// <summary>
        /// These return true unconditionally, so callers that check them always build their
        /// messages.
        /// </summary>
        public bool IsDebugEnabled { get { return true; } }
        public bool IsInfoEnabled { get { return true; } }
        public bool IsErrorEnabled { get { return true; } }

        public void Debug(object message) { Write("DEBUG", message, null); }
        public void Debug(object message, Exception t) { Write("DEBUG", message, t); }
        public void Info(object message) { Write("INFO", message, null); }
        public void Info(object message, Exception t) { Write("INFO", message, t); }
        public void Warn(object message) { Write("WARN", message, null); }
        public void Warn(object obj, Exception exc) { Write("WARN", obj, exc); }
        public void Error(object message) { Write("ERROR", message, null); }
        public void Error(object message, Exception t) { Write("ERROR", message, t); }

        public void SwallowedExceptionDebug()
        {
            SwallowedExceptionDebug(1, "Exception swallowed", null);
        }

        public void SwallowedExceptionDebug(object message)
        {
            // When the message is itself an Exception, it is passed on as the exception too, so
            // its text is logged after the message.
            SwallowedExceptionDebug(1, message, message as Exception);
        }

        public void SwallowedExceptionDebug(int whichFrame, object message)
        {
            // Adding 1 skips this overload's own frame, so whichFrame still counts from this
            // method's caller.
            SwallowedExceptionDebug(whichFrame + 1, message, null);
        }

        /// <summary>
        /// Logs at debug level against the method whichFrame frames above the caller (0 is the caller).
        /// </summary>
        public void SwallowedExceptionDebug(int whichFrame, object message, Exception t)
        {
            // The extra 1 skips this method's own frame. Example: the parameterless overload
            // passes 1, so StackFrame(2) is the method that called that overload.
            var method = new StackFrame(whichFrame + 1).GetMethod();
            // When no method is found, the message is logged with no prefix.
            string where = method == null ? string.Empty : method.DeclaringType + "." + method.Name + ": ";
            Write("DEBUG", where + message, t);
        }

        private void Write(string level, object message, Exception exception)
        {
            string line = level + " " + _name + ": " + message;
            if (exception != null)
                line += Environment.NewLine + exception;
            Trace.WriteLine(line);
        }
    }
}
