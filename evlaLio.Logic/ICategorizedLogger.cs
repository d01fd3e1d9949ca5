using System;
namespace evlaLio.Logic
{
	/// <summary>
	/// Interface ICategorizedLogger allows the creation of classes that
	/// can log messages based on the log levels in <see cref="LogLevel"/>
	/// </summary>
	public interface ICategorizedLogger
	{
		/// <summary>
		/// Logs a message for a specific LogLevel, with an optional exception to log
		/// </summary>
		/// <param name="level">The log level the message should be logged at.</param>
		/// <param name="message">The message to log.</param>
		/// <param name="exceptionToLog">(Optional) any exception to be logged.</param>
		void LogMessage (LogLevel level, string message, Exception exceptionToLog = null);
	}
}
