// Stands in for Android.Content ISharedPreferences and ISharedPreferencesEditor: each preferences file
// is kept in memory and written, in Android's XML form, to shared_prefs/<name>.xml under the
// stand-in's data folder on Commit/Apply.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Runtime;

namespace Android.Content
{
	public interface ISharedPreferences : IJavaObject
	{
		IDictionary<string, object> All { get; }
		bool Contains(string key);
		ISharedPreferencesEditor Edit();
		bool GetBoolean(string key, bool defValue);
		float GetFloat(string key, float defValue);
		int GetInt(string key, int defValue);
		long GetLong(string key, long defValue);
		string GetString(string key, string defValue);
		ICollection<string> GetStringSet(string key, ICollection<string> defValues);
		void RegisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener);
		void UnregisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener);
	}

	public interface ISharedPreferencesEditor : IJavaObject
	{
		void Apply();
		ISharedPreferencesEditor Clear();
		bool Commit();
		ISharedPreferencesEditor PutBoolean(string key, bool value);
		ISharedPreferencesEditor PutFloat(string key, float value);
		ISharedPreferencesEditor PutInt(string key, int value);
		ISharedPreferencesEditor PutLong(string key, long value);
		ISharedPreferencesEditor PutString(string key, string value);
		ISharedPreferencesEditor PutStringSet(string key, ICollection<string> values);
		ISharedPreferencesEditor Remove(string key);
	}

	public interface ISharedPreferencesOnSharedPreferenceChangeListener : IJavaObject
	{
		void OnSharedPreferenceChanged(ISharedPreferences sharedPreferences, string key);
	}

	internal sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
	{
		static readonly Dictionary<string, SharedPreferences> _files = new Dictionary<string, SharedPreferences>();

		readonly string _path;
		readonly Dictionary<string, object> _values = new Dictionary<string, object>();
		readonly List<ISharedPreferencesOnSharedPreferenceChangeListener> _listeners = new List<ISharedPreferencesOnSharedPreferenceChangeListener>();

		SharedPreferences(string path)
		{
			_path = path;
			if (File.Exists(path))
				Load();
		}

		internal static SharedPreferences Get(string name)
		{
			lock (_files)
			{
				SharedPreferences prefs;
				if (!_files.TryGetValue(name ?? "null", out prefs))
				{
					var dir = Android.App.ActivityThread.Folder("shared_prefs");
					prefs = new SharedPreferences(Path.Combine(dir, (name ?? "null") + ".xml"));
					_files[name ?? "null"] = prefs;
				}
				return prefs;
			}
		}

		/// <summary>Forgets the loaded files (the host calls this when it changes the data folder).</summary>
		internal static void Reset()
		{
			lock (_files)
				_files.Clear();
		}

		void Load()
		{
			var map = XDocument.Load(_path).Root;
			foreach (var e in map.Elements())
			{
				var key = (string)e.Attribute("name");
				var value = (string)e.Attribute("value");
				switch (e.Name.LocalName)
				{
					case "string": _values[key] = e.Value; break;
					case "boolean": _values[key] = value == "true"; break;
					case "int": _values[key] = int.Parse(value, CultureInfo.InvariantCulture); break;
					case "long": _values[key] = long.Parse(value, CultureInfo.InvariantCulture); break;
					case "float": _values[key] = float.Parse(value, CultureInfo.InvariantCulture); break;
					case "set": _values[key] = e.Elements("string").Select(s => s.Value).ToList(); break;
				}
			}
		}

		void Save()
		{
			var map = new XElement("map");
			foreach (var kv in _values.OrderBy(kv => kv.Key, StringComparer.Ordinal))
			{
				var name = new XAttribute("name", kv.Key);
				switch (kv.Value)
				{
					case string s: map.Add(new XElement("string", name, s)); break;
					case bool b: map.Add(new XElement("boolean", name, new XAttribute("value", b ? "true" : "false"))); break;
					case int i: map.Add(new XElement("int", name, new XAttribute("value", i.ToString(CultureInfo.InvariantCulture)))); break;
					case long l: map.Add(new XElement("long", name, new XAttribute("value", l.ToString(CultureInfo.InvariantCulture)))); break;
					case float f: map.Add(new XElement("float", name, new XAttribute("value", f.ToString("R", CultureInfo.InvariantCulture)))); break;
					case ICollection<string> set: map.Add(new XElement("set", name, set.Select(v => new XElement("string", v)))); break;
				}
			}
			var tmp = _path + ".tmp";
			new XDocument(new XDeclaration("1.0", "utf-8", "yes"), map).Save(tmp);
			File.Move(tmp, _path, true);
		}

		T Read<T>(string key, T defValue)
		{
			lock (_values)
			{
				object v;
				if (key == null || !_values.TryGetValue(key, out v))
					return defValue;
				if (v is T t)
					return t;
				// Android throws ClassCastException when a key is read as another type.
				throw new InvalidCastException("Preference '" + key + "' is a " + v.GetType().Name + ", not a " + typeof(T).Name);
			}
		}

		public IDictionary<string, object> All { get { lock (_values) return new Dictionary<string, object>(_values); } }
		/// <summary>
		/// A null key throws ArgumentNullException here, from Dictionary; Android's map answers
		/// false.
		/// </summary>
		public bool Contains(string key) { lock (_values) return _values.ContainsKey(key); }
		public ISharedPreferencesEditor Edit() { return new Editor(this); }
		public bool GetBoolean(string key, bool defValue) { return Read(key, defValue); }
		public float GetFloat(string key, float defValue) { return Read(key, defValue); }
		public int GetInt(string key, int defValue) { return Read(key, defValue); }
		public long GetLong(string key, long defValue) { return Read(key, defValue); }
		public string GetString(string key, string defValue) { return Read(key, defValue); }
		public ICollection<string> GetStringSet(string key, ICollection<string> defValues) { return Read(key, defValues); }

		public void RegisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener)
		{
			// Listeners are held strongly here, so a listener stays alive until it is
			// unregistered; Android keeps them in a weak map and drops any no longer referenced.
			lock (_listeners) _listeners.Add(listener);
		}

		public void UnregisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener)
		{
			lock (_listeners) _listeners.Remove(listener);
		}

		void Apply(bool clear, Dictionary<string, object> changes)
		{
			var changed = new List<string>();
			lock (_values)
			{
				if (clear)
					_values.Clear();
				foreach (var kv in changes)
				{
					if (kv.Value == null)
						_values.Remove(kv.Key);
					else
						_values[kv.Key] = kv.Value;
					// Every key in the edit is reported, even when its value did not change;
					// Android notifies only keys whose value was altered.
					changed.Add(kv.Key);
				}
				Save();
			}
			ISharedPreferencesOnSharedPreferenceChangeListener[] listeners;
			lock (_listeners)
				listeners = _listeners.ToArray();
			if (listeners.Length > 0)
				Android.App.ActivityThread.RunOnMain(() =>
				{
					foreach (var key in changed)
						foreach (var l in listeners)
							l.OnSharedPreferenceChanged(this, key);
				});
		}

		sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
		{
			readonly SharedPreferences _prefs;
			readonly Dictionary<string, object> _changes = new Dictionary<string, object>();
			bool _clear;

			public Editor(SharedPreferences prefs) { _prefs = prefs; }

			ISharedPreferencesEditor Put(string key, object value) { _changes[key] = value; return this; }

			/// <summary>
			/// Writes the file at once on the calling thread; Android's apply updates memory at
			/// once and writes the file in the background.
			/// </summary>
			public void Apply() { Commit(); }

			public bool Commit()
			{
				_prefs.Apply(_clear, _changes);
				_changes.Clear();
				_clear = false;
				// Always true here; a failed write throws from Save instead, where Android's
				// commit returns false.
				return true;
			}

			public ISharedPreferencesEditor Clear() { _clear = true; return this; }
			public ISharedPreferencesEditor PutBoolean(string key, bool value) { return Put(key, value); }
			public ISharedPreferencesEditor PutFloat(string key, float value) { return Put(key, value); }
			public ISharedPreferencesEditor PutInt(string key, int value) { return Put(key, value); }
			public ISharedPreferencesEditor PutLong(string key, long value) { return Put(key, value); }
			public ISharedPreferencesEditor PutString(string key, string value) { return Put(key, value); }
			/// <summary>
			/// The copy is a list, so it keeps order and duplicates; Android copies into a HashSet.
			/// </summary>
			public ISharedPreferencesEditor PutStringSet(string key, ICollection<string> values) { return Put(key, values == null ? null : new List<string>(values)); }
			public ISharedPreferencesEditor Remove(string key) { return Put(key, null); }
		}
	}
}
