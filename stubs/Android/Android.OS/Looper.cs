// Stands in for Android.OS Looper, Handler, HandlerThread and Message: a message queue per looper
// thread; work posted to a handler runs in order (by due time) on its looper's thread. The main looper
// runs on one host thread, started the first time it is asked for; as on Xamarin.Android, that thread's
// SynchronizationContext posts to it.
using System;
using System.Collections.Generic;
using System.Threading;
using Android.Runtime;
using Java.Lang;

namespace Android.OS
{
	public sealed class Looper : Java.Lang.Object
	{
		[ThreadStatic] static Looper _current;
		static Looper _main;
		static readonly object _mainLock = new object();

		readonly List<Message> _queue = new List<Message>();
		long _sequence;
		bool _quitting;
		bool _busy;

		Looper()
		{
			HostThread = System.Threading.Thread.CurrentThread;
		}

		internal System.Threading.Thread HostThread { get; }

		/// <summary>Raised on the looper thread when posted work throws and no
		/// AndroidEnvironment.UnhandledExceptionRaiser handler handles it.</summary>
		internal static event Action<System.Exception> UncaughtException;

		/// <summary>The looper of the app's main (UI) thread.</summary>
		public static Looper MainLooper
		{
			get
			{
				lock (_mainLock)
				{
					if (_main == null)
					{
						var ready = new ManualResetEventSlim();
						var thread = new System.Threading.Thread(() =>
						{
							PrepareMainLooper();
							SynchronizationContext.SetSynchronizationContext(new LooperContext(new Handler(_main)));
							ready.Set();
							Loop();
						}) { Name = "main", IsBackground = true };
						thread.Start();
						ready.Wait();
					}
					return _main;
				}
			}
		}

		public static Looper MyLooper()
		{
			return _current;
		}

		public static void Prepare()
		{
			if (_current != null)
				throw new RuntimeException("Only one Looper may be created per thread");
			_current = new Looper();
		}

		public static void PrepareMainLooper()
		{
			Prepare();
			// On a second call this simply replaces the main looper. Android's PrepareMainLooper
			// throws when the main looper is already prepared, and its main looper cannot be quit,
			// whereas Quit here stops this one.
			_main = _current;
		}

		public bool IsCurrentThread { get { return _current == this; } }

		/// <summary>Runs the current thread's queue until Quit.</summary>
		public static void Loop()
		{
			var me = _current;
			if (me == null)
				throw new RuntimeException("No Looper; Looper.prepare() wasn't called on this thread.");
			while (true)
			{
				var message = me.Next();
				if (message == null)
					return;
				try
				{
					message.Target.DispatchMessage(message);
				}
				catch (System.Exception e)
				{
					// When no handler takes the exception, it is only logged or passed to
					// UncaughtException, and the loop goes on. On Android an uncaught exception
					// leaves Loop and by default ends the process.
					if (!AndroidEnvironment.RaiseUnhandled(e))
					{
						var handler = UncaughtException;
						if (handler != null)
							handler(e);
						else
							Android.Util.Log.Error("AndroidRuntime", "FATAL EXCEPTION: " + me.HostThread.Name + "\n" + e);
					}
				}
				finally
				{
					lock (me._queue)
					{
						me._busy = false;
						Monitor.PulseAll(me._queue);
					}
				}
			}
		}

		Message Next()
		{
			lock (_queue)
			{
				while (true)
				{
					if (_quitting)
						return null;
					if (_queue.Count == 0)
					{
						Monitor.Wait(_queue);
						continue;
					}
					var head = _queue[0];
					var wait = head.When - SystemClock.UptimeMillis();
					if (wait > 0)
					{
						Monitor.Wait(_queue, TimeSpan.FromMilliseconds(wait));
						continue;
					}
					_queue.RemoveAt(0);
					_busy = true;
					return head;
				}
			}
		}

		internal bool Enqueue(Message message, long when, bool atFront)
		{
			lock (_queue)
			{
				if (_quitting)
					return false;
				message.When = atFront ? long.MinValue : when;
				message.Sequence = ++_sequence;
				int i = 0;
				while (i < _queue.Count && (_queue[i].When < message.When || (_queue[i].When == message.When && !atFront)))
					i++;
				_queue.Insert(i, message);
				Monitor.PulseAll(_queue);
				return true;
			}
		}

		internal void RemoveWhere(Predicate<Message> match)
		{
			lock (_queue)
			{
				_queue.RemoveAll(match);
				Monitor.PulseAll(_queue);
			}
		}

		internal bool HasWhere(Predicate<Message> match)
		{
			lock (_queue)
				return _queue.Exists(match);
		}

		/// <summary>Waits until no message is running and none falls due within the settle time (posted
		/// work and the work it posts has run); false when that does not happen before the timeout.</summary>
		internal bool WaitIdle(TimeSpan settle, TimeSpan timeout)
		{
			var end = DateTime.UtcNow + timeout;
			lock (_queue)
			{
				while (true)
				{
					var dueLimit = SystemClock.UptimeMillis() + (long)settle.TotalMilliseconds;
					if (!_busy && (_queue.Count == 0 || _queue[0].When > dueLimit))
						return true;
					var left = end - DateTime.UtcNow;
					if (left <= TimeSpan.Zero)
						return false;
					Monitor.Wait(_queue, left < TimeSpan.FromMilliseconds(50) ? left : TimeSpan.FromMilliseconds(50));
				}
			}
		}

		public void Quit()
		{
			lock (_queue)
			{
				_quitting = true;
				_queue.Clear();
				Monitor.PulseAll(_queue);
			}
		}

		/// <summary>
		/// This does the same as Quit, so messages already due are dropped too. Android's
		/// QuitSafely still runs those and drops only later ones.
		/// </summary>
		public void QuitSafely()
		{
			Quit();
		}
	}

	/// <summary>The main thread's SynchronizationContext: posted work runs on the looper.</summary>
	sealed class LooperContext : SynchronizationContext
	{
		readonly Handler _handler;

		public LooperContext(Handler handler) { _handler = handler; }

		public override void Post(SendOrPostCallback d, object state) { _handler.Post(() => d(state)); }
	}

	public sealed class Message : Java.Lang.Object
	{
		public int What;
		public int Arg1;
		public int Arg2;
		public Java.Lang.Object Obj;
		Bundle _data;

		internal long When;
		internal long Sequence;
		internal Action Callback;
		internal IRunnable Runnable;
		internal object Token;

		public Handler Target { get; set; }

		public Bundle Data
		{
			get { return _data ?? (_data = new Bundle()); }
			set { _data = value; }
		}

		public static Message Obtain() { return new Message(); }
		public static Message Obtain(Handler h) { return new Message { Target = h }; }
		public static Message Obtain(Handler h, int what) { return new Message { Target = h, What = what }; }
		public static Message Obtain(Handler h, int what, Java.Lang.Object obj) { return new Message { Target = h, What = what, Obj = obj }; }
		public static Message Obtain(Handler h, int what, int arg1, int arg2) { return new Message { Target = h, What = what, Arg1 = arg1, Arg2 = arg2 }; }

		public void SendToTarget() { Target.SendMessage(this); }
	}

	public class Handler : Java.Lang.Object
	{
		readonly Action<Message> _handler;

		public Handler() : this(CurrentLooper()) { }

		public Handler(Looper looper)
		{
			if (looper == null)
				throw new ArgumentNullException(nameof(looper));
			Looper = looper;
		}

		public Handler(Action<Message> handler) : this()
		{
			_handler = handler;
		}

		public Handler(Looper looper, Action<Message> handler) : this(looper)
		{
			_handler = handler;
		}

		/// <summary>
		/// Both arguments are ignored, and the constructor needs a looper on the calling thread,
		/// throwing without one. Xamarin.Android's constructor only wraps the given Java handle.
		/// </summary>
		protected Handler(IntPtr javaReference, JniHandleOwnership transfer) : this() { }

		static Looper CurrentLooper()
		{
			var looper = Looper.MyLooper();
			if (looper == null)
				throw new RuntimeException("Can't create handler inside thread that has not called Looper.prepare()");
			return looper;
		}

		public Looper Looper { get; }

		public virtual void HandleMessage(Message msg)
		{
			if (_handler != null)
				_handler(msg);
		}

		public virtual void DispatchMessage(Message msg)
		{
			if (msg.Callback != null)
				msg.Callback();
			else if (msg.Runnable != null)
				msg.Runnable.Run();
			else
				HandleMessage(msg);
		}

		long Now() { return SystemClock.UptimeMillis(); }

		bool Enqueue(Message m, long delayMillis)
		{
			m.Target = this;
			return Looper.Enqueue(m, Now() + System.Math.Max(0, delayMillis), false);
		}

		public bool Post(Action action) { return Enqueue(new Message { Callback = action }, 0); }
		public bool Post(IRunnable r) { return Enqueue(new Message { Runnable = r }, 0); }
		public bool PostDelayed(Action action, long delayMillis) { return Enqueue(new Message { Callback = action }, delayMillis); }
		public bool PostDelayed(IRunnable r, long delayMillis) { return Enqueue(new Message { Runnable = r }, delayMillis); }

		public bool PostAtFrontOfQueue(Action action)
		{
			var m = new Message { Callback = action, Target = this };
			return Looper.Enqueue(m, 0, true);
		}

		public void RemoveCallbacks(Action action) { Looper.RemoveWhere(m => m.Target == this && m.Callback == action); }
		public void RemoveCallbacks(IRunnable r) { Looper.RemoveWhere(m => m.Target == this && m.Runnable == r); }

		/// <summary>A null token removes every callback and message of this handler.</summary>
		public void RemoveCallbacksAndMessages(Java.Lang.Object token)
		{
			Looper.RemoveWhere(m => m.Target == this && (token == null || m.Obj == token));
		}

		public void RemoveMessages(int what) { Looper.RemoveWhere(m => m.Target == this && m.Callback == null && m.Runnable == null && m.What == what); }
		public bool HasMessages(int what) { return Looper.HasWhere(m => m.Target == this && m.Callback == null && m.Runnable == null && m.What == what); }

		public bool SendMessage(Message msg) { return Enqueue(msg, 0); }
		public bool SendMessageDelayed(Message msg, long delayMillis) { return Enqueue(msg, delayMillis); }
		public bool SendEmptyMessage(int what) { return Enqueue(new Message { What = what }, 0); }
		public bool SendEmptyMessageDelayed(int what, long delayMillis) { return Enqueue(new Message { What = what }, delayMillis); }

		public Message ObtainMessage() { return Message.Obtain(this); }
		public Message ObtainMessage(int what) { return Message.Obtain(this, what); }
		public Message ObtainMessage(int what, Java.Lang.Object obj) { return Message.Obtain(this, what, obj); }
		public Message ObtainMessage(int what, int arg1, int arg2) { return Message.Obtain(this, what, arg1, arg2); }
	}

	/// <summary>A thread that runs its own looper.</summary>
	public class HandlerThread : Java.Lang.Thread
	{
		Looper _looper;
		readonly ManualResetEventSlim _ready = new ManualResetEventSlim();

		public HandlerThread(string name) : base(name) { }

		/// <summary>
		/// The priority is ignored here; Android applies it to the thread.
		/// </summary>
		public HandlerThread(string name, int priority) : base(name) { }

		/// <summary>Blocks until the thread has prepared its looper (null if it was never started).</summary>
		public Looper Looper
		{
			get
			{
				if (!IsAlive && _looper == null)
					return null;
				_ready.Wait();
				return _looper;
			}
		}

		protected virtual void OnLooperPrepared() { }

		public override void Run()
		{
			Looper.Prepare();
			_looper = Looper.MyLooper();
			_ready.Set();
			OnLooperPrepared();
			Looper.Loop();
		}

		public bool Quit()
		{
			var looper = Looper;
			if (looper == null)
				return false;
			looper.Quit();
			return true;
		}

		/// <summary>
		/// Like Looper.QuitSafely here, this clears every queued message, including those already
		/// due.
		/// </summary>
		public bool QuitSafely() { return Quit(); }
	}

	public static class SystemClock
	{
		/// <summary>
		/// All three clocks read this one stopwatch, so they count from the class's first use
		/// rather than from boot. CurrentThreadTimeMillis gives elapsed wall time, not the thread's
		/// CPU time as on Android.
		/// </summary>
		static readonly System.Diagnostics.Stopwatch _clock = System.Diagnostics.Stopwatch.StartNew();

		public static long UptimeMillis() { return _clock.ElapsedMilliseconds; }
		public static long ElapsedRealtime() { return _clock.ElapsedMilliseconds; }
		public static long CurrentThreadTimeMillis() { return _clock.ElapsedMilliseconds; }
		public static void Sleep(long ms) { System.Threading.Thread.Sleep(TimeSpan.FromMilliseconds(ms)); }
	}
}
