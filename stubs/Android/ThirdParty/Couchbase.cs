// Stands in for Couchbase Lite 1.x (Couchbase.Lite) as far as the app uses it: a small working document
// store. Each database keeps its documents (JSON property maps with _id and _rev) in one JSON file in the
// manager's folder, rewritten on every change; views map the documents with the app's map function;
// revisions are checked as Couchbase does (a write must name the current revision). Replication to a
// server does not leave the process: it reports offline.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Couchbase.Lite
{
	public enum StatusCode
	{
		Ok = 200,
		Created = 201,
		BadRequest = 400,
		NotFound = 404,
		Conflict = 409
	}

	public class CouchbaseLiteException : Exception
	{
		public CouchbaseLiteException(string message, StatusCode code) : base(message) { Code = code; }
		public StatusCode Code { get; }
	}

	public sealed class ManagerOptions
	{
		public static ManagerOptions Default { get; } = new ManagerOptions();
		public bool ReadOnly { get; set; }
	}

	public sealed class Manager
	{
		readonly DirectoryInfo _directory;
		readonly Dictionary<string, Database> _databases = new Dictionary<string, Database>();

		public Manager(DirectoryInfo directoryFile, ManagerOptions options)
		{
			if (directoryFile == null)
				throw new ArgumentNullException(nameof(directoryFile));
			directoryFile.Create();
			_directory = directoryFile;
		}

		public DirectoryInfo Directory { get { return _directory; } }

		/// <summary>Opens the database, creating it when it does not exist.</summary>
		public Database GetDatabase(string name)
		{
			// Couchbase Lite also requires a leading lowercase letter and allows only a-z, digits
			// and _$()+-/. This stub checks only lowercase and file-name characters.
			if (string.IsNullOrEmpty(name) || name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || name != name.ToLowerInvariant())
				throw new CouchbaseLiteException("Invalid database name: " + name, StatusCode.BadRequest);
			lock (_databases)
			{
				Database db;
				if (!_databases.TryGetValue(name, out db) || !db.IsOpen)
				{
					db = new Database(this, name, Path.Combine(_directory.FullName, name + ".cblite.json"));
					_databases[name] = db;
				}
				return db;
			}
		}

		public void Close()
		{
			lock (_databases)
			{
				foreach (var db in _databases.Values)
					db.Close();
				_databases.Clear();
			}
		}
	}

	public delegate void EmitDelegate(object key, object value);
	public delegate void MapDelegate(IDictionary<string, object> document, EmitDelegate emit);

	public sealed class Database
	{
		readonly string _file;
		readonly Dictionary<string, Dictionary<string, object>> _docs = new Dictionary<string, Dictionary<string, object>>(StringComparer.Ordinal);
		readonly Dictionary<string, View> _views = new Dictionary<string, View>();
		readonly object _lock = new object();

		internal Database(Manager manager, string name, string file)
		{
			Manager = manager;
			Name = name;
			_file = file;
			IsOpen = true;
			if (File.Exists(file))
				Load();
		}

		public Manager Manager { get; }
		public string Name { get; }
		public bool IsOpen { get; private set; }
		public int DocumentCount { get { lock (_lock) return _docs.Count; } }

		void Load()
		{
			var root = JObject.Parse(File.ReadAllText(_file));
			foreach (var p in root.Properties())
				_docs[p.Name] = (Dictionary<string, object>)ToPlain(p.Value);
		}

		/// <summary>JSON to plain values: objects to dictionaries, arrays to lists, numbers to Int64 or
		/// Double, as the document store hands them out.</summary>
		internal static object ToPlain(JToken token)
		{
			switch (token.Type)
			{
				case JTokenType.Object:
					return ((JObject)token).Properties().ToDictionary(p => p.Name, p => ToPlain(p.Value));
				case JTokenType.Array:
					return token.Select(ToPlain).ToList();
				case JTokenType.Null:
				case JTokenType.Undefined:
					return null;
				default:
					return ((JValue)token).Value;
			}
		}

		void Save()
		{
			var tmp = _file + ".tmp";
			var settings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };
			File.WriteAllText(tmp, JsonConvert.SerializeObject(_docs, Formatting.Indented, settings));
			File.Move(tmp, _file, true);
		}

		/// <summary>Stored values go through JSON, so a read gives what a reopened database gives.</summary>
		static Dictionary<string, object> RoundTrip(IDictionary<string, object> properties)
		{
			var json = JsonConvert.SerializeObject(properties);
			var token = JsonConvert.DeserializeObject<JToken>(json, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
			return (Dictionary<string, object>)ToPlain(token);
		}

		void CheckOpen()
		{
			if (!IsOpen)
				throw new CouchbaseLiteException("Database " + Name + " is closed", StatusCode.BadRequest);
		}

		public Document CreateDocument()
		{
			CheckOpen();
			return new Document(this, Guid.NewGuid().ToString("N"));
		}

		/// <summary>The document with that id (a new, unsaved one when there is none).</summary>
		public Document GetDocument(string id)
		{
			CheckOpen();
			if (string.IsNullOrEmpty(id))
				return null;
			return new Document(this, id);
		}

		public Document GetExistingDocument(string id)
		{
			lock (_lock)
				return id != null && _docs.ContainsKey(id) ? new Document(this, id) : null;
		}

		internal Dictionary<string, object> Read(string id)
		{
			lock (_lock)
			{
				Dictionary<string, object> doc;
				return _docs.TryGetValue(id, out doc) ? new Dictionary<string, object>(doc) : null;
			}
		}

		internal IList<string> DocumentIds
		{
			get { lock (_lock) return _docs.Keys.OrderBy(k => k, StringComparer.Ordinal).ToList(); }
		}

		internal string Put(string id, IDictionary<string, object> properties)
		{
			CheckOpen();
			lock (_lock)
			{
				Dictionary<string, object> current;
				_docs.TryGetValue(id, out current);
				object given;
				properties.TryGetValue("_rev", out given);
				var currentRev = current == null ? null : (string)current["_rev"];
				if ((given as string) != currentRev)
					throw new CouchbaseLiteException("Document update conflict: " + id, StatusCode.Conflict);
				int generation = currentRev == null ? 1 : int.Parse(currentRev.Substring(0, currentRev.IndexOf('-'))) + 1;
				var rev = generation + "-" + Guid.NewGuid().ToString("N");
				var stored = RoundTrip(properties.Where(kv => !kv.Key.StartsWith("_", StringComparison.Ordinal)).ToDictionary(kv => kv.Key, kv => kv.Value));
				stored["_id"] = id;
				stored["_rev"] = rev;
				_docs[id] = stored;
				Save();
				return rev;
			}
		}

		/// <summary>
		/// The document is dropped outright, with no tombstone revision as in Couchbase Lite, so a
		/// later put starts again at generation 1.
		/// </summary>
		internal void Remove(string id)
		{
			CheckOpen();
			lock (_lock)
			{
				if (!_docs.Remove(id))
					throw new CouchbaseLiteException("Document not found: " + id, StatusCode.NotFound);
				Save();
			}
		}

		public View GetView(string name)
		{
			CheckOpen();
			lock (_views)
			{
				View v;
				if (!_views.TryGetValue(name, out v))
				{
					v = new View(this, name);
					_views[name] = v;
				}
				return v;
			}
		}

		/// <summary>Deletes the database and its file.</summary>
		public void Delete()
		{
			lock (_lock)
			{
				_docs.Clear();
				if (File.Exists(_file))
					File.Delete(_file);
				IsOpen = false;
			}
		}

		public void Close() { IsOpen = false; }

		public Replication CreatePushReplication(Uri url) { return new Replication(this, url, true); }
		public Replication CreatePullReplication(Uri url) { return new Replication(this, url, false); }
	}

	public sealed class SavedRevision
	{
		internal SavedRevision(Document document, string id) { Document = document; Id = id; }
		public Document Document { get; }
		public string Id { get; }
		public IDictionary<string, object> Properties { get { return Document.Database.Read(Document.Id); } }
	}

	public sealed class Document
	{
		internal Document(Database database, string id) { Database = database; Id = id; }

		public Database Database { get; }
		public string Id { get; }
		public string CurrentRevisionId { get { return Database.Read(Id)?["_rev"] as string; } }
		public bool Deleted { get { return Database.Read(Id) == null; } }

		/// <summary>The current properties (with _id and _rev), or null while the document is unsaved.</summary>
		public IDictionary<string, object> Properties { get { return Database.Read(Id); } }
		public IDictionary<string, object> UserProperties
		{
			get { return Database.Read(Id)?.Where(kv => !kv.Key.StartsWith("_", StringComparison.Ordinal)).ToDictionary(kv => kv.Key, kv => kv.Value); }
		}

		public object GetProperty(string key)
		{
			var props = Database.Read(Id);
			object v = null;
			if (props != null)
				props.TryGetValue(key, out v);
			return v;
		}

		/// <summary>Saves a new revision; the properties' _rev must be the current revision (none for a
		/// new document).</summary>
		public SavedRevision PutProperties(IDictionary<string, object> properties)
		{
			return new SavedRevision(this, Database.Put(Id, properties));
		}

		public void Delete() { Database.Remove(Id); }
	}

	public sealed class View
	{
		readonly Database _database;
		MapDelegate _map;

		internal View(Database database, string name) { _database = database; Name = name; }

		public string Name { get; }
		public MapDelegate Map { get { return _map; } }
		public string MapVersion { get; private set; }

		public bool SetMap(MapDelegate mapDelegate, string version)
		{
			bool changed = version != MapVersion;
			_map = mapDelegate;
			MapVersion = version;
			return changed;
		}

		public Query CreateQuery() { return new Query(_database, this); }

		internal List<QueryRow> Index()
		{
			var rows = new List<QueryRow>();
			if (_map == null)
				throw new CouchbaseLiteException("View " + Name + " has no map function", StatusCode.BadRequest);
			foreach (var id in _database.DocumentIds)
			{
				var doc = _database.Read(id);
				if (doc == null)
					continue;
				_map(doc, (key, value) => rows.Add(new QueryRow(_database, id, key, value)));
			}
			// Keys are ordered by their string form, not by Couchbase's JSON collation. Keys 9 and
			// 10 come out as 10 before 9.
			return rows.OrderBy(r => r.Key == null ? "" : r.Key.ToString(), StringComparer.Ordinal).ToList();
		}
	}

	public sealed class Query
	{
		readonly Database _database;
		readonly View _view;

		internal Query(Database database, View view) { _database = database; _view = view; }

		public Database Database { get { return _database; } }
		public int Limit { get; set; } = int.MaxValue;
		public int Skip { get; set; }

		public QueryEnumerator Run() { return new QueryEnumerator(_view.Index().Skip(Skip).Take(Limit).ToList()); }
	}

	public sealed class QueryEnumerator : IEnumerable<QueryRow>
	{
		readonly List<QueryRow> _rows;

		internal QueryEnumerator(List<QueryRow> rows) { _rows = rows; }

		/// <summary>Views are indexed when queried, so results are never stale.</summary>
		public bool Stale { get { return false; } }
		public int Count { get { return _rows.Count; } }
		public QueryRow GetRow(int index) { return _rows[index]; }
		public IEnumerator<QueryRow> GetEnumerator() { return _rows.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	public sealed class QueryRow
	{
		readonly Database _database;

		internal QueryRow(Database database, string documentId, object key, object value)
		{
			_database = database; DocumentId = documentId; Key = key; Value = value;
		}

		public string DocumentId { get; }
		public object Key { get; }
		public object Value { get; }
		public Document Document { get { return _database.GetDocument(DocumentId); } }
	}

	public enum ReplicationStatus
	{
		Stopped,
		Offline,
		Idle,
		Active
	}

	/// <summary>Replication would reach a server; the stand-in stays offline.</summary>
	public sealed class Replication
	{
		internal Replication(Database database, Uri remoteUrl, bool isPush)
		{
			LocalDatabase = database; RemoteUrl = remoteUrl; IsPull = !isPush;
		}

		public Database LocalDatabase { get; }
		public Uri RemoteUrl { get; }
		public bool IsPull { get; }
		public bool Continuous { get; set; }
		public ReplicationStatus Status { get; private set; } = ReplicationStatus.Stopped;
		public bool IsRunning { get { return Status != ReplicationStatus.Stopped; } }
		public Exception LastError { get; private set; }

		public void Start()
		{
			Status = Continuous ? ReplicationStatus.Offline : ReplicationStatus.Stopped;
			LastError = new IOException("No network on the stand-in: " + RemoteUrl + " not reached");
		}

		public void Stop() { Status = ReplicationStatus.Stopped; }
	}
}
