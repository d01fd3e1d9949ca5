/*
 * The static Logger writes timestamped debug and error lines to a lock-guarded list of TextWriter
 * sinks that starts with Console.Out, and forwards analytics events to AnalyticsWrapper.
 * LoggerController adds file sinks. StartRollingLog opens a file named for the current minute,
 * hour or day, registers it with Logger, and sets a timer that calls StartRollingLog again at the
 * next period boundary, where StopRollingLog first unregisters and closes the previous file. The
 * controller also deletes files in its log folder not accessed for seven days, zips the folder,
 * and reads back the newest file.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;

namespace evlaLio.Common
{
	public static class Logger
	{
		static List<TextWriter> _logSinks;
        static object _logSinksLock;
        static bool shouldStopLogging;

        static string _debug;
        static string _analytics;
        static string _error;

        /// <summary>
        /// Prefixes the key with DEMO_MODE_ when the persisted demo-mode flag is set, e.g. "Crash"
        /// becomes "DEMO_MODE_Crash"; otherwise the key is returned unchanged.
        /// </summary>
        internal static string GetKeyForLog(string key)
        {
            var isDemoMode = PersistentApplicationDefaults.GetBoolForKey(Constants.DemoModeKey);

            var addDemoModePrefix = isDemoMode ? "DEMO_MODE_" : "";
            return $"{addDemoModePrefix}{key}";
        }

        static Logger()
		{
            _logSinksLock = new object();
            shouldStopLogging = false;
            _debug = "[debug] ";
            _analytics = "[analytics] ";
            _error = "[***ERROR***] ";

            _logSinks = new List<TextWriter>();
			_logSinks.Add(Console.Out);
		}

		public static void AddLogSink(TextWriter sink)
		{
			lock (_logSinksLock)
			{
                _logSinks.Add(sink);
			}
		}

		public static void RemoveLogSink(TextWriter sink)
		{
			lock (_logSinksLock)
			{
                _logSinks.Remove(sink);
			}
		}

		/// <summary>
		/// Console.Out is added back after clearing, so console output survives a reset while every
		/// other sink is dropped.
		/// </summary>
		public static void RemoveAllLogSinks()
		{
            lock (_logSinksLock)
            {
                _logSinks.Clear();
                _logSinks.Add(Console.Out);
            }
		}

		static string GetTimeStampNow()
		{
            return "[" + DateTime.Now.ToString("o") + "]";
		}

		public static void EnterMethod()
		{
		}

		public static void ExitMethod()
		{
		}

		/// <summary>
		/// For a method Foo with parameters a and b this builds "Foo ( a,b )"; the Remove drops the
		/// comma after the last parameter.
		/// </summary>
		static string GetMethodSignature(MethodBase methodBase)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(methodBase.Name);
			sb.Append(" ( ");

			foreach (ParameterInfo pi in methodBase.GetParameters())
			{
				sb.Append(pi.Name + ",");
			}

			sb.Remove(sb.Length - 1, 1);
			sb.Append(" )");

			return sb.ToString();
		}
        			
		public static void Trace(string message)
		{
		}

		public static void Info(string message)
		{
		}

        public static void Debug(string message)
		{
            WriteLineToAllSinks(GetTimeStampNow() + " " + _debug + message);
		}

        public static void AnalyticsEvent(string eventName)
        {
            AnalyticsWrapper.Log(eventName);
        }

        public static void AnalyticsEvent(string category, string value)
        {
            AnalyticsWrapper.Log(category, value);
        }

        public static void AnalyticsEvent(string category, Dictionary<string, string> data)
        {
            AnalyticsWrapper.Log(category, data);
        }

        public static void AnalyticsScreenEvent(string screenName)
        {
            AnalyticsWrapper.LogScreen(screenName);
        }

        public static void Error(string message)
		{
            WriteLineToAllSinks(GetTimeStampNow() + " " + _error + message);
		}
        
		/// <summary>
		/// Holds the lock for the whole write so sinks can't be added or removed mid-loop. The
		/// first IOException from any sink sets shouldStopLogging, which nothing here clears, so
		/// every later Debug and Error call writes to no sink; sinks after the failing one also
		/// miss that line.
		/// </summary>
		static void WriteLineToAllSinks(string message)
		{  
			lock (_logSinksLock)
			{
				if (!shouldStopLogging)
				{
					try
					{
						foreach (TextWriter writer in _logSinks)
						{
							writer.WriteLine(message);
						}
					}
					catch (IOException)
					{
						shouldStopLogging = true;
					}
				}
			}
		}
	}

    public class LoggerController
    {
        private object _deleteLock = new object();

		private string _logFilePath;
        private StreamWriter _currentFile;
        private Timer _logTimer;
        private NewFilePeriod _currentFilePeriod;

        public LoggerController()
        {
			_logFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "logs");
        }

        public LoggerController(string logFilePath)
		{
			_logFilePath = logFilePath;
		}

        /// <summary>
        /// Names the file from local time at the period's granularity, so every restart within the
        /// same minute, hour or day reopens and appends to the same file.
        /// </summary>
        private string GetRollingLogFileName(NewFilePeriod period)
        {
            string logFileName = string.Empty;
            switch (period)
            {
                case NewFilePeriod.Minute:
                    logFileName = DateTime.Now.ToString("yyyy-M-dd-hh-mm") + ".log";
                    break;
                case NewFilePeriod.Hour:
                    logFileName = DateTime.Now.ToString("yyyy-M-dd-hh") + ".log";
                    break;
                default:
                    logFileName = DateTime.Now.ToString("yyyy-M-dd") + ".log";
                    break;
            }
            return logFileName;
        }

        /// <summary>
        /// Counts down from now to the next boundary. At 10:59:45 the Hour case gives 3600 - 59*60
        /// - 45 = 15 seconds and the Minute case 60 - 45 = 15 seconds; the Day case runs to the
        /// next midnight.
        /// </summary>
        private TimeSpan GetTimeUntilNextPeriod(NewFilePeriod period)
        {
            TimeSpan timeUntilNextPeriod = TimeSpan.Zero;
            switch (period)
            {
                case NewFilePeriod.Minute:
                    timeUntilNextPeriod = TimeSpan.FromSeconds(60 - DateTime.Now.Second);
                    break;
                case NewFilePeriod.Hour:
                    timeUntilNextPeriod = TimeSpan.FromSeconds(3600 - (DateTime.Now.Minute * 60) - DateTime.Now.Second); // 3600 = 60 minutes
                    break;
                default:
                    timeUntilNextPeriod = DateTime.Today.AddDays(1) - DateTime.Now;
                    break;
            }
            return timeUntilNextPeriod;
        }

        private TimeSpan GetTimeForPeriod(NewFilePeriod period)
        {
            TimeSpan timeForPeriod = TimeSpan.Zero;
            switch (period)
            {
                case NewFilePeriod.Minute:
                    timeForPeriod = TimeSpan.FromMinutes(1);
                    break;
                case NewFilePeriod.Hour:
                    timeForPeriod = TimeSpan.FromHours(1);
                    break;
                default:
                    timeForPeriod = TimeSpan.FromDays(1);
                    break;
            }
            return timeForPeriod;
        }

        /// <summary>
        /// Calling StopRollingLog first disposes any earlier timer and unregisters and closes the
        /// earlier file, so each controller has at most one file sink registered at a time.
        /// </summary>
        public void StartRollingLog(NewFilePeriod period = NewFilePeriod.Day, bool autoFlush = true)
        {
            //Close old file
            StopRollingLog();

            _currentFilePeriod = period;

            //Create/Append new file
            if (!Directory.Exists(_logFilePath))
            {
                Directory.CreateDirectory(_logFilePath);
            }

            string currentLogFilePath = Path.Combine(_logFilePath, this.GetRollingLogFileName(period));

            FileStream stream;
            // An existing file is opened for append so a restart in the same period keeps earlier
            // lines. FileShare.Read lets GetLatestLogFileData read the file while it is being
            // written.
            if (File.Exists(currentLogFilePath))
            {
                stream = File.Open(currentLogFilePath, FileMode.Append, FileAccess.Write, FileShare.Read);
            }
			else
			{
                stream = File.Open(currentLogFilePath, FileMode.OpenOrCreate, FileAccess.Write, FileShare.Read);
            }

            _currentFile = new StreamWriter(stream);
			// With autoFlush false, lines can stay buffered until the file is closed at the next
			// rollover or by StopRollingLog.
			_currentFile.AutoFlush = autoFlush;
			
			//Give it to the logger provider
			Logger.AddLogSink(_currentFile);
			
			//Set up timer to fire at the end of the period
			var dueTime= GetTimeUntilNextPeriod(period);

			//repeat once per period
			var repeatCycle = GetTimeForPeriod(period);

			// Each firing calls StartRollingLog, which disposes this timer and creates a fresh one
			// timed from the clock at that moment.
			_logTimer = new Timer((state) =>
									  {
										  StartRollingLog(period, autoFlush);
									  }, null, dueTime, repeatCycle);
		}

        /// <summary>
        /// Parts that are already null are skipped, so this can run before any start or twice. The
        /// sink leaves Logger before Close, so WriteLineToAllSinks, under the same lock, never
        /// writes to a closed writer.
        /// </summary>
        public void StopRollingLog()
        {
			if (_logTimer != null)
			{
				_logTimer.Dispose();
				_logTimer = null;
			}

			if(_currentFile != null)
			{
				Logger.RemoveLogSink(_currentFile);
				_currentFile.Close();
				_currentFile = null;
			}	
		}

		/// <summary>
		/// Deletes files whose last access time is more than seven days before now, compared in
		/// UTC. Any exception ends the loop, leaving later files for the next purge, and is
		/// reported through Logger.Error with its stack trace.
		/// </summary>
		public void PurgeLogs()
        {
			Logger.Info("Purging files older than 7 days");
			//Get all files in the directory that are older than 1 week
			//Remove them
			var thresholdDate = DateTime.UtcNow.AddDays(-7);

			Logger.Info($"Checking logdirectory {_logFilePath}");
            Logger.Debug($"Purge threshold time {thresholdDate.ToUniversalTime()}");

            try
			{
				var dir = new DirectoryInfo(_logFilePath);
				if (dir != null)
				{
					var files = dir.GetFiles();

					for (int i = 0, n = files.Length; i < n; i++)
					{
						var file = files[i];
						if (thresholdDate.ToUniversalTime() > file.LastAccessTimeUtc)
						{
                            Logger.Info($"Deleting file {file.Name}");
                            Logger.Debug($"File was last accessed at {file.LastAccessTimeUtc}");
                            lock(_deleteLock){
                                file.Delete();
                                Logger.Debug($"Deleted file {file.Name}");
                            }
						}
					}
				}
			}
			catch (Exception e)
			{
				Logger.Error($"Exception Occured while purging log files");
				Logger.Error(e.StackTrace);
			}
		}

		public string GetCompressedLogs()
		{
            return CompressLogDirectory();
		}
        
        /// <summary>
        /// Writes a zip named logs-Y-M-D from the UTC date, with unpadded month and day, to the
        /// Personal folder, outside the default logs folder. It follows IZipArchive's create, add
        /// each file, close order, and the returned path points to the finished archive.
        /// </summary>
        string CompressLogDirectory()
		{
			string zipFileName = $"logs-{DateTime.UtcNow.Year}-{DateTime.UtcNow.Month}-{DateTime.UtcNow.Day}.zip";

            string zipFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), zipFileName);

			IZipArchive zip = new ZipArchiveImpl();
			zip.CreateZipFileWithName(zipFilePath);

			var filePaths = Directory.GetFiles(_logFilePath);
            if (filePaths.Length > 0){
                foreach(string file in filePaths){
                    zip.AddToZipFile(file);
                }
            }

            zip.CloseZipFile();

			return zipFilePath;
		}

		/// <summary>
		/// Picks the file with the latest write time and returns its whole content decoded with
		/// Encoding.Default, or an empty string when the folder is missing or has no files.
		/// </summary>
		public string GetLatestLogFileData()
		{
			var directoryInfo = new DirectoryInfo(_logFilePath);
			if (!directoryInfo.Exists)
			{
				return string.Empty;
			}

			var latestFile = directoryInfo.GetFiles()
								 .OrderByDescending(fileInfo => fileInfo.LastWriteTime)
								 .FirstOrDefault();

            if (latestFile == null){
				return string.Empty;
			}
			
			// FileShare.ReadWrite is needed because the current log may still be open for writing
			// by the rolling StreamWriter.
			using (var stream = File.Open(latestFile.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			{
				byte[] bytesInFile = new byte[stream.Length];
				int length = (int)stream.Length;
				int currentRead = 0;
				// Read may return fewer bytes than asked, so the loop keeps reading at the
				// advancing offset and stops early on a 0 return, leaving any unread tail as zero
				// bytes.
				while (length > 0)
				{
					int thisRead = stream.Read(bytesInFile, currentRead, length);

					if (thisRead == 0)
						break;

                    currentRead += thisRead;
					length -= thisRead;
				}
				var stringOfFile = System.Text.Encoding.Default.GetString(bytesInFile);
				return stringOfFile;
			}
		}

    }
}
