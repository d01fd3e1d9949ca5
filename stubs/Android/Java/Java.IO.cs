// Stands in for Mono.Android's Java.IO binding (java.io): File on the host file system, FileOutputStream
// and the IO exceptions the app catches.
using System;

namespace Java.IO
{
	public class IOException : Java.Lang.Exception
	{
		public IOException() { }
		public IOException(string message) : base(message) { }
		public IOException(string message, System.Exception inner) : base(message, inner) { }
	}

	public class FileNotFoundException : IOException
	{
		public FileNotFoundException() { }
		public FileNotFoundException(string message) : base(message) { }
	}

	public interface ISerializable : Android.Runtime.IJavaObject
	{
	}

	/// <summary>A path on the host file system.</summary>
	public class File : Java.Lang.Object, ISerializable
	{
		readonly string _path;

		public File(string path) { _path = path; }

		public File(File parent, string child) : this(System.IO.Path.Combine(parent.AbsolutePath, child)) { }

		public File(string parent, string child) : this(System.IO.Path.Combine(parent, child)) { }

		public string Path { get { return _path; } }
		public string AbsolutePath { get { return System.IO.Path.GetFullPath(_path); } }
		public string Name { get { return System.IO.Path.GetFileName(_path); } }
		public string Parent { get { return System.IO.Path.GetDirectoryName(AbsolutePath); } }
		public File ParentFile { get { var p = Parent; return p == null ? null : new File(p); } }
		public bool IsDirectory { get { return System.IO.Directory.Exists(_path); } }
		public bool IsFile { get { return System.IO.File.Exists(_path); } }

		public bool Exists() { return System.IO.File.Exists(_path) || System.IO.Directory.Exists(_path); }

		public bool Mkdirs()
		{
			if (Exists())
				return false;
			System.IO.Directory.CreateDirectory(_path);
			return true;
		}

		public bool Delete()
		{
			if (System.IO.File.Exists(_path)) { System.IO.File.Delete(_path); return true; }
			// A directory that still holds entries makes Directory.Delete throw an IOException
			// here, where Java's delete returns false.
			if (System.IO.Directory.Exists(_path)) { System.IO.Directory.Delete(_path); return true; }
			return false;
		}

		public long Length() { return IsFile ? new System.IO.FileInfo(_path).Length : 0; }

		public override string ToString() { return _path; }
	}

	/// <summary>Writes bytes to a host file.</summary>
	public class FileOutputStream : System.IO.FileStream
	{
		/// <summary>
		/// Failure to open throws System.IO exceptions such as DirectoryNotFoundException, not the
		/// Java.IO.FileNotFoundException Java's FileOutputStream throws.
		/// </summary>
		public FileOutputStream(string path) : base(path, System.IO.FileMode.Create, System.IO.FileAccess.Write) { }
		public FileOutputStream(File file) : this(file.AbsolutePath) { }

		public void Write(byte[] buffer) { Write(buffer, 0, buffer.Length); }
	}
}
