using System;

namespace AndroidApp
{
	/// <summary>
	/// Where exceptions of the app's background tasks that nobody awaits are reported; the crash
	/// reporter registers itself here (BaseActivity.RegisterCrashes).
	/// </summary>
	public static class ExceptionSupport
	{
		public static Action<Exception> UncaughtTaskExceptionHandler { get; set; }
	}
}
