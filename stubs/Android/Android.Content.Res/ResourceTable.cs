// Part of the Android.Content.Res stand-in: the resource table. Resource ids and names come from the
// app's Resource designer class (its numeric values kept) and from the stand-in's Android.Resource class
// for the platform's own ("android:") resources; values come from the app's Resources/values/*.xml and
// layouts from Resources/layout/<name>.xml.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Android.Content.Res
{
	internal static class ResourceTable
	{
		internal struct Entry
		{
			public string Type;
			public string Name;
			public bool Platform;
		}

		static readonly object _lock = new object();
		static Type _appResource;
		static string _directory;
		static Dictionary<int, Entry> _byId;
		static Dictionary<string, int> _byName;
		static Dictionary<string, XElement> _values;
		static int _nextGeneratedId = 0x7f3f0000;

		static readonly Dictionary<string, string> _kinds = new Dictionary<string, string>
		{
			{ "Animation", "anim" }, { "Animator", "animator" }, { "Array", "array" }, { "Attribute", "attr" },
			{ "Boolean", "bool" }, { "Color", "color" }, { "Dimension", "dimen" }, { "Drawable", "drawable" },
			{ "Font", "font" }, { "Id", "id" }, { "Integer", "integer" }, { "Interpolator", "interpolator" },
			{ "Layout", "layout" }, { "Menu", "menu" }, { "Mipmap", "mipmap" }, { "Plurals", "plurals" },
			{ "Raw", "raw" }, { "String", "string" }, { "Style", "style" }, { "Transition", "transition" },
			{ "Xml", "xml" }
		};

		/// <summary>Sets the app's Resource class and its Resources folder.</summary>
		internal static void Configure(Type appResource, string directory)
		{
			lock (_lock)
			{
				_appResource = appResource;
				_directory = directory;
				_byId = null;
				_values = null;
			}
		}

		internal static string Directory { get { return _directory; } }

		static void EnsureTable()
		{
			if (_byId != null)
				return;
			var byId = new Dictionary<int, Entry>();
			var byName = new Dictionary<string, int>(StringComparer.Ordinal);
			Add(typeof(Android.Resource), true, byId, byName);
			if (_appResource != null)
				Add(_appResource, false, byId, byName);
			_byName = byName;
			_byId = byId;
		}

		static void Add(Type resource, bool platform, Dictionary<int, Entry> byId, Dictionary<string, int> byName)
		{
			foreach (var nested in resource.GetNestedTypes(BindingFlags.Public))
			{
				string kind;
				if (!_kinds.TryGetValue(nested.Name, out kind))
					continue;
				foreach (var field in nested.GetFields(BindingFlags.Public | BindingFlags.Static))
				{
					if (field.FieldType != typeof(int))
						continue;
					var id = (int)field.GetValue(null);
					var entry = new Entry { Type = kind, Name = field.Name, Platform = platform };
					byId[id] = entry;
					byName[Key(kind, field.Name, platform)] = id;
				}
			}
		}

		/// <summary>Platform names are matched without case or underscores ("simple_list_item_1" is
		/// Xamarin's SimpleListItem1); the app's names as written.</summary>
		static string Key(string kind, string name, bool platform)
		{
			return (platform ? "android:" + name.Replace("_", "").ToLowerInvariant() : name) + "/" + kind;
		}

		internal static bool TryGetEntry(int id, out Entry entry)
		{
			lock (_lock)
			{
				EnsureTable();
				return _byId.TryGetValue(id, out entry);
			}
		}

		internal static Entry GetEntry(int id)
		{
			Entry entry;
			if (!TryGetEntry(id, out entry))
				throw new Resources.NotFoundException("Resource ID #0x" + id.ToString("x"));
			return entry;
		}

		/// <summary>The id of a resource by kind and name (0 when there is none).</summary>
		internal static int GetId(string kind, string name, bool platform)
		{
			lock (_lock)
			{
				EnsureTable();
				int id;
				if (_byName.TryGetValue(Key(kind, name, platform), out id))
					return id;
				if (!platform)
				{
					// A name written in another case (a file "Foo.xml" for the field "foo").
					foreach (var kv in _byName)
						if (!kv.Key.StartsWith("android:", StringComparison.Ordinal) && string.Equals(kv.Key, Key(kind, name, false), StringComparison.OrdinalIgnoreCase))
							return kv.Value;
				}
				return 0;
			}
		}

		/// <summary>An id for a "@+id/name" that the Resource class lacks, kept for the process.</summary>
		internal static int GetOrCreateId(string name)
		{
			var id = GetId("id", name, false);
			if (id != 0)
				return id;
			lock (_lock)
			{
				id = ++_nextGeneratedId;
				_byId[id] = new Entry { Type = "id", Name = name };
				_byName[Key("id", name, false)] = id;
				return id;
			}
		}

		/// <summary>Resolves "@[+][android:]kind/name" to an id; 0 for other text.</summary>
		internal static int ParseReference(string text)
		{
			if (string.IsNullOrEmpty(text) || (text[0] != '@' && text[0] != '?'))
				return 0;
			var body = text.Substring(1);
			if (body.StartsWith("+", StringComparison.Ordinal))
				body = body.Substring(1);
			bool platform = body.StartsWith("android:", StringComparison.Ordinal);
			if (platform)
				body = body.Substring("android:".Length);
			else if (body.Contains(":"))
				body = body.Substring(body.IndexOf(':') + 1);
			var slash = body.IndexOf('/');
			if (slash < 0)
				return 0;
			var kind = body.Substring(0, slash);
			var name = body.Substring(slash + 1);
			if (text[0] == '?')
				kind = "attr";
			if (kind == "id" && !platform)
				return GetOrCreateId(name);
			return GetId(kind, name, platform);
		}

		/// <summary>The app's Resources folder, or a clear error when the host did not set one.</summary>
		static string RequireDirectory()
		{
			if (_directory == null)
				throw new Resources.NotFoundException("The app's Resources folder is not set (Android.StandIn.Device.ResourceDirectory)");
			return _directory;
		}

		/// <summary>The file of a file-based resource (layout, menu, xml, raw, drawable) by id.</summary>
		internal static string FindFile(int id)
		{
			var entry = GetEntry(id);
			var dir = RequireDirectory();
			var folders = System.IO.Directory.Exists(dir)
				? System.IO.Directory.GetDirectories(dir).Where(d => { var n = Path.GetFileName(d); return n == entry.Type || n.StartsWith(entry.Type + "-", StringComparison.Ordinal); })
				: Enumerable.Empty<string>();
			foreach (var folder in folders.OrderBy(f => f.Length))
				foreach (var file in System.IO.Directory.GetFiles(folder))
					if (string.Equals(Path.GetFileNameWithoutExtension(file), entry.Name, StringComparison.OrdinalIgnoreCase))
						return file;
			throw new Resources.NotFoundException("No file for resource " + entry.Type + "/" + entry.Name + " (#0x" + id.ToString("x")
				+ ") under " + Path.Combine(dir, entry.Type) + "; the app's " + entry.Type + " resources are not there");
		}

		internal static XDocument LoadXml(int id)
		{
			return XDocument.Load(FindFile(id), LoadOptions.SetLineInfo);
		}

		/// <summary>The &lt;string&gt;, &lt;color&gt;, &lt;dimen&gt;... element of a value resource.</summary>
		internal static XElement FindValue(string kind, string name)
		{
			lock (_lock)
			{
				if (_values == null)
					LoadValues();
				XElement e;
				if (_values.TryGetValue(kind + "/" + name, out e))
					return e;
			}
			throw new Resources.NotFoundException("No " + kind + " named '" + name + "' in " + Path.Combine(RequireDirectory(), "values"));
		}

		static void LoadValues()
		{
			var values = new Dictionary<string, XElement>(StringComparer.Ordinal);
			var folder = Path.Combine(RequireDirectory(), "values");
			if (!System.IO.Directory.Exists(folder))
				throw new Resources.NotFoundException("The app's value resources are missing: no folder " + folder);
			foreach (var file in System.IO.Directory.GetFiles(folder, "*.xml").OrderBy(f => f, StringComparer.Ordinal))
			{
				var root = XDocument.Load(file).Root;
				if (root == null || root.Name.LocalName != "resources")
					continue;
				foreach (var e in root.Elements())
				{
					var name = (string)e.Attribute("name");
					if (name == null)
						continue;
					var kind = e.Name.LocalName;
					if (kind == "item")
						kind = (string)e.Attribute("type") ?? "item";
					else if (kind == "string-array" || kind == "integer-array")
						kind = "array";
					else if (kind == "declare-styleable")
						continue;
					values[kind + "/" + name] = e;
				}
			}
			_values = values;
		}
	}
}
