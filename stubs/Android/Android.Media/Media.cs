// Stands in for Android.Media: MediaPlayer (nothing plays), ExifInterface (reads no EXIF data, so the
// orientation is the default given) and the EXIF Orientation values.
using System;
using Android.Runtime;

namespace Android.Media
{
	public enum Orientation
	{
		Undefined = 0,
		Normal = 1,
		FlipHorizontal = 2,
		Rotate180 = 3,
		FlipVertical = 4,
		Transpose = 5,
		Rotate90 = 6,
		Transverse = 7,
		Rotate270 = 8
	}

	public class MediaPlayer : Java.Lang.Object
	{
		public interface IOnPreparedListener : IJavaObject { void OnPrepared(MediaPlayer mp); }
		public interface IOnCompletionListener : IJavaObject { void OnCompletion(MediaPlayer mp); }

		public bool Looping { get; set; }
		public bool IsPlaying { get; private set; }
		public void SetVolume(float leftVolume, float rightVolume) { }
		public void SetScreenOnWhilePlaying(bool screenOn) { }
		public void Start() { IsPlaying = true; }
		public void Pause() { IsPlaying = false; }
		public void Stop() { IsPlaying = false; }
		public void Release() { IsPlaying = false; }
	}

	public class ExifInterface : Java.Lang.Object
	{
		public const string TagOrientation = "Orientation";

		readonly string _file;

		public ExifInterface(string filename)
		{
			if (!System.IO.File.Exists(filename))
				throw new Java.IO.FileNotFoundException(filename);
			_file = filename;
		}

		public string GetAttribute(string tag) { return null; }
		/// <summary>
		/// Every tag gives the default here, unlike Android, which returns the value stored in the
		/// file when it has one.
		/// </summary>
		public int GetAttributeInt(string tag, int defaultValue) { return defaultValue; }
	}
}
