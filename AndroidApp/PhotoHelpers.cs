using System;
using Java.IO;
using System.IO;
using evlaLio.Common;
using Android.Content;
using Android.App;
using File = Java.IO.File;
using Environment = Android.OS.Environment;
using Uri = Android.Net.Uri;
using Java.Lang;
using Android.OS;
using System.Collections.Generic;
using Android.Graphics;
using Android.Provider;
using Android.Media;

namespace AndroidApp
{
    /// <summary>
    /// Keeps the photo file for each saved sound program under the app's public Pictures folder,
    /// named after the program's memory index. Init must run before any other member, since the
    /// path template is built there.
    /// </summary>
    public static class PhotoHelpers
    {
		private static File _dir;
        private static File _file;
        public const int TAKE_IMAGE_RESULT_CODE = 996;
        public const int SELECT_FROM_GALLERY_CODE = 997;
		private const string SP_FILENAME = "com.zenrovio.xf.images";
		private const string SP_PENDINGIMAGE_KEY = "com.zenrovio.xf.images.pending";
		static string _path;

        public static void Init()
        {
            CreateDirectoryForPictures();
			// Path template with one placeholder for the memory index, so program "3" maps to
			// "<dir>/3.png". Both camera and gallery flows write to this same name.
			_path = System.IO.Path.Combine(_dir.AbsolutePath, "{0}.png");
        }

		/// <summary>
		/// Remembers which program is waiting for a photo, in preferences rather than memory, so it
		/// can still be found when the result comes back after the activity was recreated.
		/// </summary>
		private static void SavePendingImage(string memoryIndex)
		{
			using(var ed = Android.App.Application.Context.GetSharedPreferences(SP_FILENAME, FileCreationMode.Private).Edit())
			{
				ed.PutString(SP_PENDINGIMAGE_KEY, memoryIndex);
				// Commit writes synchronously, so the index is stored before the camera or picker
				// activity starts.
				ed.Commit();
			}
		}

		public static string GetPendingImagePath()
		{
			var idx = Android.App.Application.Context.GetSharedPreferences(SP_FILENAME, FileCreationMode.Private).GetString(SP_PENDINGIMAGE_KEY, null);
			// Null when nothing is pending or the stored index is empty, so callers can skip any
			// image work.
			return !string.IsNullOrEmpty(idx) ? string.Format(_path, idx) : null;
		}

		public static void RemovePendingImage()
		{
			using (var ed = Android.App.Application.Context.GetSharedPreferences(SP_FILENAME, FileCreationMode.Private).Edit())
			{
				ed.Remove(SP_PENDINGIMAGE_KEY);
				ed.Commit();
			}
		}

		public static void TakeAPicture(Activity activity, string memoryIndex)
        {
			var intent = new Intent(MediaStore.ActionImageCapture);
			_file = new File(string.Format(_path, memoryIndex));
			// Stored before the camera starts so the result handler can find the target path.
			SavePendingImage(memoryIndex);
			// The camera app writes the full-size image straight to this file, so the result
			// intent carries no image data.
			intent.PutExtra(MediaStore.ExtraOutput, Uri.FromFile(_file));
			activity.StartActivityForResult(intent, TAKE_IMAGE_RESULT_CODE);
        }

		public static void SelectFromGallery(Activity activity, string memoryIndex)
		{
			// The picker returns a content Uri rather than a file; the caller is expected to copy
			// it to the pending path with SaveGalleryImage.
			SavePendingImage(memoryIndex);
			Intent intent = new Intent(Intent.ActionPick);
			intent.SetType("image/*");
			activity.StartActivityForResult(intent, SELECT_FROM_GALLERY_CODE);
		}

		public static bool IsThereAnAppToTakePictures()
        {
			Intent intent = new Intent(MediaStore.ActionImageCapture);
			IList<Android.Content.PM.ResolveInfo> availableActivities = Android.App.Application.Context.PackageManager.QueryIntentActivities(intent, Android.Content.PM.PackageInfoFlags.MatchDefaultOnly);
			// False when no camera app is installed; starting the capture intent without one would
			// fail.
			return availableActivities != null && availableActivities.Count > 0;
        }

		private static void CreateDirectoryForPictures()
		{
			// Folder name follows the localized application name, so a different name would give a
			// different folder.
			_dir = new File( Environment.GetExternalStoragePublicDirectory( Environment.DirectoryPictures), StringProvider.GetString("ApplicationName"));
			if (!_dir.Exists())
			{
				_dir.Mkdirs();
			}
		}
		
		public static void MakeAvailableInGallery(Activity activity)
		{
			// Tell the media scanner about the new file so that it is immediately available to the user.
			var mediaScanIntent = new Intent (Intent.ActionMediaScannerScanFile);
			var pendingImagePath = GetPendingImagePath();
			// Without a pending program there is no file to announce to the scanner.
			if (pendingImagePath == null)
				return;
			Android.Net.Uri contentUri = Android.Net.Uri.FromFile(new Java.IO.File(pendingImagePath));
			mediaScanIntent.SetData(contentUri);
			activity.SendBroadcast(mediaScanIntent);
		}

		/// <summary>
		/// Loads a file scaled down by a whole-number factor. For example, a 4000x3000 image with a
		/// 400x400 request is landscape, so the factor is 3000/400 = 7 (integer division).
		/// </summary>
		public static Bitmap LoadAndResizeBitmap(this string fileName, int width, int height)
		{
			// First we get the the dimensions of the file on disk
			BitmapFactory.Options options = new BitmapFactory.Options { InJustDecodeBounds = true };
			BitmapFactory.DecodeFile(fileName, options);

			// Next we calculate the ratio that we need to resize the image by
			// in order to fit the requested dimensions.
			int outHeight = options.OutHeight;
			int outWidth = options.OutWidth;
			int inSampleSize = 1;

			// Images already within the requested size are decoded at full size.
			if (outHeight > height || outWidth > width)
			{
				// Uses the shorter side's ratio so both sides stay at least the requested size. A
				// result of 0 is treated by BitmapFactory like 1.
				inSampleSize = outWidth > outHeight
					? outHeight / height
					: outWidth / width;
			}

			// Now we will load the image and have BitmapFactory resize it for us.
			options.InSampleSize = inSampleSize;
			options.InJustDecodeBounds = false;
			Bitmap resizedBitmap = BitmapFactory.DecodeFile(fileName, options);

			return resizedBitmap;
		}

		/// <summary>
		/// Copies a picked image into filepath as a PNG, downscaled to about 400 pixels per side.
		/// Returns early if there is no Uri or the image cannot be decoded.
		/// </summary>
		public static void SaveGalleryImage(Context context, Uri uri, string filepath)
		{
			// Check if there is a valid data path
			if (uri == null)
				return;

			// Create an input stream to the originally selected Uri
			using (var stream = context.ContentResolver.OpenInputStream(uri))
			{
				// Decode the dimensions for later calculations
				var options = new BitmapFactory.Options();
				options.InJustDecodeBounds = true;
				// A bounds-only decode consumes the stream, so the Uri is opened a second time for
				// the real decode.
				BitmapFactory.DecodeStream(stream, null, options);
				stream.Close();

				// Calculate a decent sample size for the image
				options.InSampleSize = CalculateInSampleSize(options, 400, 400);
				options.InJustDecodeBounds = false;

				// Decode again
				using (var decodeStream = context.ContentResolver.OpenInputStream(uri))
				using (var resultBitmap = BitmapFactory.DecodeStream(decodeStream, null, options))
				using (var localStream = new MemoryStream())
				{

					decodeStream.Close();
					if (resultBitmap == null)
						return;

					// Save it locally as ByteArray
					resultBitmap.Compress(Bitmap.CompressFormat.Png, 100, localStream);

					using (var saveLocationStream = new FileOutputStream(filepath))
					{
						var data = localStream.ToArray();
						saveLocationStream.Write(data);
						saveLocationStream.Flush();
						saveLocationStream.Close();
						data = null;
					}
				}
			}
		}

		/// <summary>
		/// Picks the smaller of the rounded height and width ratios. For example, 3000x2000 with a
		/// 400x400 request: the width target becomes 390, height ratio round(5.0)=5, width ratio
		/// round(7.69)=8, result 5.
		/// </summary>
		public static int CalculateInSampleSize(BitmapFactory.Options options, int reqWidth, int reqHeight)
		{
			// Only the width target is reduced; the height target stays as passed.
			reqWidth -= 10; // Subtract a little to account for rounding
			// Decode image size
			int outHeight = options.OutHeight;
			int outWidth = options.OutWidth; ;


			int sampleSize = 1;
			// If we want the image smaller than we have...
			if (outHeight > reqHeight || outWidth > reqWidth)
			{
				// Calcuate how big a number we can divide by and still have a big enough image
				int heightRatio = (int)System.Math.Round((float)outHeight / (float)reqHeight);
				int widthRatio = (int)System.Math.Round((float)outWidth / (float)reqWidth);
				sampleSize = heightRatio < widthRatio ? heightRatio : widthRatio;
			}
			return sampleSize;
		}

		/// <summary>
		/// Returns the clockwise rotation in degrees (0, 90, 180 or 270) recorded in EXIF. Any
		/// other tag value, or a read error, gives 0.
		/// </summary>
		public static int GetImageOrientation(string imagePath)
		{
			int rotate = 0;
			try
			{
				Java.IO.File imageFile = new Java.IO.File(imagePath);
				ExifInterface exif = new ExifInterface(imageFile.AbsolutePath);
				int orientation = exif.GetAttributeInt(ExifInterface.TagOrientation, (int)Android.Media.Orientation.Normal);
				switch (orientation)
				{
					case (int)Android.Media.Orientation.Rotate90:
						rotate = 90;
						break;
					case (int)Android.Media.Orientation.Rotate180:
						rotate = 180;
						break;
					case (int)Android.Media.Orientation.Rotate270:
						rotate = 270;
						break;
				}
			}
			catch (Java.IO.IOException e)
			{
				e.PrintStackTrace();
			}
			return rotate;
		}
    }
}
