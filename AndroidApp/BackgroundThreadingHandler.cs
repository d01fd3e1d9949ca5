/*
 * Provides one lazily created, app-wide Handler whose posted messages run on a dedicated
 * background HandlerThread, which starts the first time Instance is read.
 */
using Android.OS;
using Android.Runtime;

namespace AndroidApp
{
	public class BackgroundThreadingHandler
	{
		private Handler _communicationHandler;
		private static BackgroundThreadingHandler _instance;

		private BackgroundThreadingHandler ()
		{
			_communicationHandler = CreateHandler ("com.zenrovio.Trulink.GlobalCommHandler");
		}

		public static BackgroundThreadingHandler Instance 
		{ 
			get
			{
				if (_instance == null)
				{
					_instance = new BackgroundThreadingHandler ();
				}
				return _instance; 
			}
		}

		public Handler GetHandler 
		{
			get 
			{
				return _communicationHandler;
			}
		}

		/// <summary>
		/// Starts the thread before reading its Looper, since a HandlerThread only has a Looper
		/// once it is running; nothing here ever quits the thread.
		/// </summary>
		private Handler CreateHandler (string threadName)
		{
			HandlerThread handlerThread = new HandlerThread (threadName);
			handlerThread.Start ();
			return new Handler (handlerThread.Looper);
		}
	}
}
