// Stands in for Mono.Data.Sqlite (Xamarin's ADO.NET SQLite provider) as far as the app uses it: the
// library-wide threading mode, handed on to SQLite through SQLitePCL (the bundled e_sqlite3).
using System;

namespace Mono.Data.Sqlite
{
	public enum SQLiteConfig
	{
		SingleThread = 1,
		MultiThread = 2,
		Serialized = 3
	}

	public class SqliteException : Exception
	{
		public SqliteException(int errorCode, string message) : base(message) { ErrorCode = errorCode; }
		public int ErrorCode { get; }
	}

	public sealed class SqliteConnection
	{
		/// <summary>Sets a library-wide option; SQLite only takes it while the library is shut down.</summary>
		public static void SetConfig(SQLiteConfig option)
		{
			SQLitePCL.Batteries_V2.Init();
			var rc = SQLitePCL.raw.sqlite3_config((int)option);
			if (rc != SQLitePCL.raw.SQLITE_OK)
				throw new SqliteException(rc, "Failed to configure SQLite: " + SQLitePCL.raw.sqlite3_errstr(rc).utf8_to_string());
		}
	}
}
