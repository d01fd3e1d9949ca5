/*
 * Adds level-named shortcuts to ICategorizedLogger. Debug, Fatal, Error, Warn and Info each come
 * in three overloads, and every overload ends in a call to LogMessage with the matching LogLevel.
 * The format overloads build the text with string.Format under the invariant culture and then hand
 * it to the single-message overload of the same level, so every path reaches LogMessage with a
 * finished string.
 */
using System;
using System.Globalization;
using System.Xml.Serialization;

namespace evlaLio.Logic
{
    public static class ExtendCategorizedLogger
    {
        /// <summary>
        /// Given a string and an Exception, the compiler picks this overload over the params one,
        /// so the exception goes to LogMessage rather than being used as a format argument. A
        /// second argument of any other type goes to the format overload.
        /// </summary>
        public static void Debug(this ICategorizedLogger logger, string message, Exception exceptionToLog)
        {
            logger.LogMessage(LogLevel.Debug, message, exceptionToLog);
        }

        public static void Debug(this ICategorizedLogger logger, string message)
        {
            logger.LogMessage(LogLevel.Debug, message);
        }

        /// <summary>
        /// Example: Debug("{0} of {1}", 3, 4) logs "3 of 4". A lone string with no further
        /// arguments picks the plain overload instead, so braces in it are not parsed. Here, a
        /// brace pattern that does not fit args throws a FormatException before anything is logged.
        /// </summary>
        public static void Debug(this ICategorizedLogger logger, string format, params object[] args)
        {
            logger.Debug(string.Format(CultureInfo.InvariantCulture, format, args));
        }

        public static void Fatal(this ICategorizedLogger logger, string message, Exception exceptionToLog)
        {
            logger.LogMessage(LogLevel.Fatal, message, exceptionToLog);
        }

        public static void Fatal(this ICategorizedLogger logger, string message)
        {
            logger.LogMessage(LogLevel.Fatal, message);
        }

        public static void Fatal(this ICategorizedLogger logger, string format, params object[] args)
        {
            logger.Fatal(string.Format(CultureInfo.InvariantCulture, format, args));
        }

        public static void Error(this ICategorizedLogger logger, string message, Exception exceptionToLog)
        {
            logger.LogMessage(LogLevel.Error, message, exceptionToLog);
        }

        public static void Error(this ICategorizedLogger logger, string message)
        {
            logger.LogMessage(LogLevel.Error, message);
        }

        public static void Error(this ICategorizedLogger logger, string format, params object[] args)
        {
            logger.Error(string.Format(CultureInfo.InvariantCulture, format, args));
        }

        /// <summary>
        /// Warn maps to LogLevel.Warning; it is the one level whose method name differs from its
        /// enum member name.
        /// </summary>
        public static void Warn(this ICategorizedLogger logger, string message, Exception exceptionToLog)
        {
            logger.LogMessage(LogLevel.Warning, message, exceptionToLog);
        }

        public static void Warn(this ICategorizedLogger logger, string message)
        {
            logger.LogMessage(LogLevel.Warning, message);
        }

        public static void Warn(this ICategorizedLogger logger, string format, params object[] args)
        {
            logger.Warn(string.Format(CultureInfo.InvariantCulture, format, args));
        }

        public static void Info(this ICategorizedLogger logger, string message, Exception exceptionToLog)
        {
            logger.LogMessage(LogLevel.Info, message, exceptionToLog);
        }

        public static void Info(this ICategorizedLogger logger, string message)
        {
            logger.LogMessage(LogLevel.Info, message);
        }

        public static void Info(this ICategorizedLogger logger, string format, params object[] args)
        {
            logger.Info(string.Format(CultureInfo.InvariantCulture, format, args));
        }
    }
}
