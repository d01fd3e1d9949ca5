/*
 * Writes each message to the console and ignores both the level and any exception passed.
 */
using System;
using evlaLio.Common;

namespace evlaLio.Logic
{
    public class MobileLogger : ICategorizedLogger
    {
        public MobileLogger()
        {
        }

        public void LogMessage(LogLevel level, String message, Exception exceptionToLog = null)
        {
            Console.WriteLine(message);
        }
    }
}
