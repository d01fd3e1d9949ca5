// Stands in for Mono.Android's Java.Lang binding (java.lang): the peer base class Java.Lang.Object,
// char sequences, boxed values, Runnable, Thread.Sleep, Class and the Java exceptions the app catches.
using System;
using System.Collections.Generic;
using System.Threading;
using Android.Runtime;

namespace Java.Lang
{
	public interface IRunnable : IJavaObject
	{
		void Run();
	}

	public interface ICharSequence : IJavaObject, IEnumerable<char>
	{
		char CharAt(int index);
		int Length();
		ICharSequence SubSequenceFormatted(int start, int end);
		string ToString();
	}

	/// <summary>Base of every Java peer. A peer has a non-zero Handle until it is disposed.</summary>
	public class Object : IJavaObject, IDisposable
	{
		static long _nextHandle;
		IntPtr _handle;

		public Object()
		{
			_handle = new IntPtr(Interlocked.Increment(ref _nextHandle));
		}

		/// <summary>
		/// The handle and ownership passed in are ignored, and the peer gets a fresh counter value
		/// as its Handle, unlike Mono.Android, which wraps the given JNI reference.
		/// </summary>
		public Object(IntPtr handle, JniHandleOwnership transfer) : this()
		{
		}

		public IntPtr Handle { get { return _handle; } }

		public virtual Class Class { get { return Class.FromType(GetType()); } }

		public void Dispose()
		{
			if (_handle == IntPtr.Zero)
				return;
			Dispose(true);
			_handle = IntPtr.Zero;
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
		}

		public static implicit operator Object(string value) { return value == null ? null : new String(value); }
		public static implicit operator Object(bool value) { return new Boolean(value); }
		public static implicit operator Object(int value) { return new Integer(value); }
		public static implicit operator Object(long value) { return new Long(value); }
		public static implicit operator Object(float value) { return new Float(value); }
		public static implicit operator Object(double value) { return new Double(value); }

		public static explicit operator string(Object value) { return value == null ? null : value.ToString(); }
		public static explicit operator bool(Object value) { return ((Boolean)value).BooleanValue(); }
		public static explicit operator int(Object value) { return ((Integer)value).IntValue(); }
		public static explicit operator long(Object value) { return ((Long)value).LongValue(); }
		public static explicit operator float(Object value) { return ((Float)value).FloatValue(); }
		public static explicit operator double(Object value) { return ((Double)value).DoubleValue(); }

		/// <summary>Wraps a .NET value the way Xamarin hands .NET objects to Java.</summary>
		internal static Object Wrap(object value)
		{
			switch (value)
			{
				case null: return null;
				case Object o: return o;
				case string s: return new String(s);
				case bool b: return new Boolean(b);
				case int i: return new Integer(i);
				case long l: return new Long(l);
				case float f: return new Float(f);
				case double d: return new Double(d);
				default: return new JavaObjectWrapper(value);
			}
		}

		/// <summary>The .NET value a wrapper carries (the object itself for other peers).</summary>
		internal static object Unwrap(Object value)
		{
			switch (value)
			{
				case String s: return s.ToString();
				case Boolean b: return b.BooleanValue();
				case Integer i: return i.IntValue();
				case Long l: return l.LongValue();
				case Float f: return f.FloatValue();
				case Double d: return d.DoubleValue();
				case JavaObjectWrapper w: return w.Instance;
				default: return value;
			}
		}
	}

	/// <summary>Holds a plain .NET object where Java wants a java.lang.Object.</summary>
	internal sealed class JavaObjectWrapper : Object
	{
		public JavaObjectWrapper(object instance) { Instance = instance; }
		public object Instance { get; }
		public override string ToString() { return Instance.ToString(); }
		public override bool Equals(object obj) { return obj is JavaObjectWrapper w && Equals(w.Instance, Instance); }
		public override int GetHashCode() { return Instance.GetHashCode(); }
	}

	public sealed class Class : Object
	{
		static readonly Dictionary<Type, Class> _classes = new Dictionary<Type, Class>();

		Class(Type type) { Type = type; }

		/// <summary>The .NET type this class stands for.</summary>
		public Type Type { get; }

		/// <summary>
		/// Name and CanonicalName give the .NET full name, not the Java class name that
		/// java.lang.Class reports.
		/// </summary>
		public string Name { get { return Type.FullName; } }
		public string SimpleName { get { return Type.Name; } }
		public string CanonicalName { get { return Type.FullName; } }

		public static Class FromType(Type type)
		{
			lock (_classes)
			{
				Class c;
				if (!_classes.TryGetValue(type, out c))
				{
					c = new Class(type);
					_classes[type] = c;
				}
				return c;
			}
		}

		public override string ToString() { return "class " + Name; }
	}

	public sealed class String : Object, ICharSequence
	{
		readonly string _value;

		public String(string value) { _value = value ?? ""; }

		/// <summary>
		/// Out-of-range indexes throw .NET exceptions (IndexOutOfRangeException, or
		/// ArgumentOutOfRangeException from Substring), not Java's StringIndexOutOfBoundsException.
		/// </summary>
		public char CharAt(int index) { return _value[index]; }
		public int Length() { return _value.Length; }
		public ICharSequence SubSequenceFormatted(int start, int end) { return new String(_value.Substring(start, end - start)); }
		public override string ToString() { return _value; }
		public override bool Equals(object obj) { return obj is String s && s._value == _value; }
		public override int GetHashCode() { return _value.GetHashCode(); }
		public IEnumerator<char> GetEnumerator() { return _value.GetEnumerator(); }
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	public sealed class Boolean : Object
	{
		public static readonly Boolean True = new Boolean(true);
		public static readonly Boolean False = new Boolean(false);
		readonly bool _value;
		public Boolean(bool value) { _value = value; }
		public bool BooleanValue() { return _value; }
		public override string ToString() { return _value ? "true" : "false"; }
		public override bool Equals(object obj) { return obj is Boolean b && b._value == _value; }
		public override int GetHashCode() { return _value.GetHashCode(); }
	}

	public sealed class Integer : Object
	{
		readonly int _value;
		public Integer(int value) { _value = value; }
		public int IntValue() { return _value; }
		public override string ToString() { return _value.ToString(); }
		public override bool Equals(object obj) { return obj is Integer i && i._value == _value; }
		public override int GetHashCode() { return _value; }
	}

	public sealed class Long : Object
	{
		readonly long _value;
		public Long(long value) { _value = value; }
		public long LongValue() { return _value; }
		public override string ToString() { return _value.ToString(); }
		public override bool Equals(object obj) { return obj is Long l && l._value == _value; }
		public override int GetHashCode() { return _value.GetHashCode(); }
	}

	public sealed class Float : Object
	{
		readonly float _value;
		public Float(float value) { _value = value; }
		public float FloatValue() { return _value; }
		/// <summary>
		/// .NET formatting drops Java's trailing ".0", so 1f gives "1" here and "1.0" in Java;
		/// Double does the same.
		/// </summary>
		public override string ToString() { return _value.ToString(System.Globalization.CultureInfo.InvariantCulture); }
		/// <summary>
		/// Equals follows .NET, so 0.0 equals -0.0 here while Java's equals tells them apart;
		/// Double does the same.
		/// </summary>
		public override bool Equals(object obj) { return obj is Float f && f._value.Equals(_value); }
		public override int GetHashCode() { return _value.GetHashCode(); }
	}

	public sealed class Double : Object
	{
		readonly double _value;
		public Double(double value) { _value = value; }
		public double DoubleValue() { return _value; }
		public override string ToString() { return _value.ToString(System.Globalization.CultureInfo.InvariantCulture); }
		public override bool Equals(object obj) { return obj is Double d && d._value.Equals(_value); }
		public override int GetHashCode() { return _value.GetHashCode(); }
	}

	/// <summary>A Runnable that runs a .NET delegate.</summary>
	public class Runnable : Object, IRunnable
	{
		readonly Action _handler;

		public Runnable(Action handler) { _handler = handler; }

		public virtual void Run()
		{
			if (_handler != null)
				_handler();
		}
	}

	/// <summary>A Java thread, run by a host thread.</summary>
	public class Thread : Object, IRunnable
	{
		readonly IRunnable _target;
		System.Threading.Thread _thread;

		public Thread() : this((IRunnable)null, null) { }
		public Thread(string threadName) : this((IRunnable)null, threadName) { }
		public Thread(IRunnable runnable) : this(runnable, null) { }
		public Thread(Action runHandler) : this(new Runnable(runHandler), null) { }

		public Thread(IRunnable runnable, string threadName)
		{
			_target = runnable;
			Name = threadName ?? "Thread-" + Handle;
		}

		public string Name { get; set; }

		public bool IsAlive { get { return _thread != null && _thread.IsAlive; } }

		public virtual void Start()
		{
			// Java throws IllegalThreadStateException, a subclass of IllegalArgumentException, for
			// a second start, so a catch for that type misses this.
			if (_thread != null)
				throw new IllegalStateException("Thread already started");
			// A background host thread lets the process end while it runs, unlike a Java thread,
			// which is non-daemon by default.
			_thread = new System.Threading.Thread(Run) { Name = Name, IsBackground = true };
			_thread.Start();
		}

		public virtual void Run()
		{
			if (_target != null)
				_target.Run();
		}

		public void Join() { if (_thread != null) _thread.Join(); }

		public static void Sleep(long millis)
		{
			// -1 becomes an infinite wait here and other negatives throw
			// ArgumentOutOfRangeException, while Java throws IllegalArgumentException for any
			// negative value.
			System.Threading.Thread.Sleep(TimeSpan.FromMilliseconds(millis));
		}
	}

	public class Throwable : System.Exception
	{
		public Throwable() { }
		public Throwable(string message) : base(message) { }
		public Throwable(string message, System.Exception inner) : base(message, inner) { }

		/// <summary>Writes the trace to the stand-in's log (System.err on Android).</summary>
		public void PrintStackTrace() { Android.Util.Log.Error("System.err", ToString()); }
	}

	public class Exception : Throwable
	{
		public Exception() { }
		public Exception(string message) : base(message) { }
		public Exception(string message, System.Exception inner) : base(message, inner) { }
	}

	public class RuntimeException : Exception
	{
		public RuntimeException() { }
		public RuntimeException(string message) : base(message) { }
		public RuntimeException(string message, System.Exception cause) : base(message, cause) { }
	}

	public class IllegalArgumentException : RuntimeException
	{
		public IllegalArgumentException() { }
		public IllegalArgumentException(string message) : base(message) { }
	}

	public class IllegalStateException : RuntimeException
	{
		public IllegalStateException() { }
		public IllegalStateException(string message) : base(message) { }
		public IllegalStateException(string message, System.Exception cause) : base(message, cause) { }
	}

	public class UnsupportedOperationException : RuntimeException
	{
		public UnsupportedOperationException() { }
		public UnsupportedOperationException(string message) : base(message) { }
	}

	public class SecurityException : RuntimeException
	{
		public SecurityException() { }
		public SecurityException(string message) : base(message) { }
	}
}
