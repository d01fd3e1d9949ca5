// Stands in for Mono.Android's Android.Runtime namespace: the peer interface, binding attributes,
// JavaCast, JavaDictionary, the unhandled-exception hook and the resource id updater; and for the Mono
// runtime's Mono.Runtime (its display name).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace Android.Runtime
{
	public interface IJavaObject : IDisposable
	{
		IntPtr Handle { get; }
	}

	public enum JniHandleOwnership
	{
		DoNotTransfer = 0,
		TransferLocalRef = 1,
		TransferGlobalRef = 2
	}

	[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.Property | AttributeTargets.Field)]
	public sealed class GeneratedEnumAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
	public sealed class RegisterAttribute : Attribute
	{
		public RegisterAttribute(string name) { Name = name; }
		public RegisterAttribute(string name, string signature, string connector) : this(name) { Signature = signature; Connector = connector; }
		public string Name { get; }
		public string Signature { get; set; }
		public string Connector { get; set; }
		public bool DoNotGenerateAcw { get; set; }
	}

	[AttributeUsage(AttributeTargets.All)]
	public sealed class PreserveAttribute : Attribute
	{
		public bool AllMembers;
		public bool Conditional;
	}

	[AttributeUsage(AttributeTargets.Assembly)]
	public sealed class ResourceDesignerAttribute : Attribute
	{
		public ResourceDesignerAttribute(string fullName) { FullName = fullName; }
		public string FullName { get; }
		public bool IsApplication { get; set; }
	}

	/// <summary>Library resource classes call this from their static constructors: as on Android, the
	/// app's resource class (the assembly's [ResourceDesigner(IsApplication = true)]) is asked once, by
	/// its static UpdateIdValues, to give the library classes the app's values; the app's own resource
	/// class keeps its values.</summary>
	public static class ResourceIdManager
	{
		static readonly object _lock = new object();
		static bool _updated;

		public static void UpdateIdValues()
		{
			lock (_lock)
			{
				if (_updated)
					return;
				foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
				{
					var designer = assembly.GetCustomAttribute<ResourceDesignerAttribute>();
					if (designer == null || !designer.IsApplication)
						continue;
					// Set first: the app's method touches the library classes, whose static
					// constructors call back here.
					_updated = true;
					var method = assembly.GetType(designer.FullName)?.GetMethod("UpdateIdValues", BindingFlags.Public | BindingFlags.Static, null, Type.EmptyTypes, null);
					if (method != null)
						method.Invoke(null, null);
					return;
				}
			}
		}
	}

	public class RaiseThrowableEventArgs : EventArgs
	{
		public RaiseThrowableEventArgs(Exception exception) { Exception = exception; }
		public Exception Exception { get; }
		public bool Handled { get; set; }
	}

	public static class AndroidEnvironment
	{
		/// <summary>Raised when work run by the main loop throws; a handler that sets Handled keeps the
		/// loop running.</summary>
		public static event EventHandler<RaiseThrowableEventArgs> UnhandledExceptionRaiser;

		/// <summary>Offers the exception to the handlers; true when one of them handled it.</summary>
		internal static bool RaiseUnhandled(Exception exception)
		{
			var handler = UnhandledExceptionRaiser;
			if (handler == null)
				return false;
			var args = new RaiseThrowableEventArgs(exception);
			handler(null, args);
			return args.Handled;
		}
	}

	public static class Extensions
	{
		/// <summary>Casts a peer to another of its interfaces or classes; throws as Java would when the
		/// object is not one.</summary>
		public static TResult JavaCast<TResult>(this IJavaObject instance) where TResult : class, IJavaObject
		{
			if (instance == null)
				return null;
			var result = instance as TResult;
			if (result == null)
				throw new InvalidCastException(instance.GetType().FullName + " is not a " + typeof(TResult).FullName);
			return result;
		}
	}

	/// <summary>A dictionary that can cross into Java; here a plain dictionary.</summary>
	public class JavaDictionary<K, V> : Java.Lang.Object, IDictionary<K, V>
	{
		readonly Dictionary<K, V> _items = new Dictionary<K, V>();

		public V this[K key] { get { return _items[key]; } set { _items[key] = value; } }
		public ICollection<K> Keys { get { return _items.Keys; } }
		public ICollection<V> Values { get { return _items.Values; } }
		public int Count { get { return _items.Count; } }
		public bool IsReadOnly { get { return false; } }
		public void Add(K key, V value) { _items.Add(key, value); }
		public void Add(KeyValuePair<K, V> item) { _items.Add(item.Key, item.Value); }
		public void Clear() { _items.Clear(); }
		public bool Contains(KeyValuePair<K, V> item) { return ((IDictionary<K, V>)_items).Contains(item); }
		public bool ContainsKey(K key) { return _items.ContainsKey(key); }
		public void CopyTo(KeyValuePair<K, V>[] array, int arrayIndex) { ((IDictionary<K, V>)_items).CopyTo(array, arrayIndex); }
		public IEnumerator<KeyValuePair<K, V>> GetEnumerator() { return _items.GetEnumerator(); }
		public bool Remove(K key) { return _items.Remove(key); }
		public bool Remove(KeyValuePair<K, V> item) { return ((IDictionary<K, V>)_items).Remove(item); }
		public bool TryGetValue(K key, out V value) { return _items.TryGetValue(key, out value); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}
}

namespace Mono
{
	/// <summary>The runtime the app runs on; here the .NET runtime this stand-in runs on.</summary>
	public static class Runtime
	{
		public static string GetDisplayName()
		{
			return System.Runtime.InteropServices.RuntimeInformation.FrameworkDescription;
		}
	}
}
