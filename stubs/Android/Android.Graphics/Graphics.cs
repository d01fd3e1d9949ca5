// Stands in for Android.Graphics: Color, geometry (Point, PointF, Rect, RectF), Paint, Canvas (drawing is
// not rendered), Typeface, PorterDuff, Matrix, and Bitmap/BitmapFactory: a bitmap keeps the bytes of the
// image file it was read from (PNG and JPEG sizes read from their headers) and writes them back.
using System;
using System.Globalization;
using System.IO;
using Android.Runtime;

namespace Android.Graphics
{
	public struct Color
	{
		readonly uint _argb;

		public Color(int argb) { _argb = unchecked((uint)argb); }
		public Color(byte r, byte g, byte b) : this(r, g, b, (byte)255) { }
		public Color(byte r, byte g, byte b, byte a) { _argb = ((uint)a << 24) | ((uint)r << 16) | ((uint)g << 8) | b; }
		public Color(int r, int g, int b) : this((byte)r, (byte)g, (byte)b, (byte)255) { }
		public Color(int r, int g, int b, int a) : this((byte)r, (byte)g, (byte)b, (byte)a) { }

		public byte A { get { return (byte)(_argb >> 24); } }
		public byte R { get { return (byte)(_argb >> 16); } }
		public byte G { get { return (byte)(_argb >> 8); } }
		public byte B { get { return (byte)_argb; } }

		public int ToArgb() { return unchecked((int)_argb); }

		public static implicit operator int(Color color) { return color.ToArgb(); }

		public static Color Argb(int alpha, int red, int green, int blue) { return new Color(red, green, blue, alpha); }
		public static Color Rgb(int red, int green, int blue) { return new Color(red, green, blue); }

		/// <summary>#RGB, #ARGB, #RRGGBB or #AARRGGBB, or a color name Android knows.</summary>
		public static Color ParseColor(string colorString)
		{
			var s = colorString?.Trim();
			if (string.IsNullOrEmpty(s))
				throw new Java.Lang.IllegalArgumentException("Unknown color");
			if (s[0] == '#')
			{
				var hex = s.Substring(1);
				// Three- and four-digit forms are expanded here by doubling each digit, so #f00
				// becomes #ff0000; Android accepts only six or eight digits.
				if (hex.Length == 3 || hex.Length == 4)
				{
					var expanded = "";
					foreach (var c in hex)
						expanded += new string(c, 2);
					hex = expanded;
				}
				var v = uint.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
				if (hex.Length == 6)
					v |= 0xff000000;
				else if (hex.Length != 8)
					throw new Java.Lang.IllegalArgumentException("Unknown color");
				return new Color(unchecked((int)v));
			}
			switch (s.ToLowerInvariant())
			{
				case "black": return Black;
				case "white": return White;
				case "red": return Red;
				case "green": return Green;
				case "blue": return Blue;
				case "gray": case "grey": return Gray;
				case "yellow": return Yellow;
				case "transparent": return Transparent;
				default: throw new Java.Lang.IllegalArgumentException("Unknown color");
			}
		}

		public static int GetAlphaComponent(int color) { return (color >> 24) & 0xff; }
		public static int GetRedComponent(int color) { return (color >> 16) & 0xff; }
		public static int GetGreenComponent(int color) { return (color >> 8) & 0xff; }
		public static int GetBlueComponent(int color) { return color & 0xff; }

		public static Color Transparent { get { return new Color(0); } }
		public static Color Black { get { return new Color(unchecked((int)0xff000000)); } }
		public static Color White { get { return new Color(unchecked((int)0xffffffff)); } }
		public static Color Red { get { return new Color(unchecked((int)0xffff0000)); } }
		public static Color Green { get { return new Color(unchecked((int)0xff008000)); } }
		public static Color Blue { get { return new Color(unchecked((int)0xff0000ff)); } }
		public static Color Gray { get { return new Color(unchecked((int)0xff808080)); } }
		public static Color Yellow { get { return new Color(unchecked((int)0xffffff00)); } }
		public static Color DarkRed { get { return new Color(unchecked((int)0xff8b0000)); } }
		public static Color Orange { get { return new Color(unchecked((int)0xffffa500)); } }
		public static Color GhostWhite { get { return new Color(unchecked((int)0xfff8f8ff)); } }

		public override string ToString() { return "#" + _argb.ToString("X8"); }
		public override bool Equals(object obj) { return obj is Color c && c._argb == _argb; }
		public override int GetHashCode() { return (int)_argb; }
		public static bool operator ==(Color a, Color b) { return a._argb == b._argb; }
		public static bool operator !=(Color a, Color b) { return a._argb != b._argb; }
	}

	public class Point : Java.Lang.Object
	{
		public int X;
		public int Y;
		public Point() { }
		public Point(int x, int y) { X = x; Y = y; }
		public void Set(int x, int y) { X = x; Y = y; }
	}

	public class PointF : Java.Lang.Object
	{
		public float X;
		public float Y;
		public PointF() { }
		public PointF(float x, float y) { X = x; Y = y; }
		public void Set(float x, float y) { X = x; Y = y; }
	}

	public sealed class Rect : Java.Lang.Object
	{
		public int Left, Top, Right, Bottom;
		public Rect() { }
		public Rect(int left, int top, int right, int bottom) { Set(left, top, right, bottom); }
		public Rect(Rect r) { Set(r.Left, r.Top, r.Right, r.Bottom); }
		public void Set(int left, int top, int right, int bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
		public int Width() { return Right - Left; }
		public int Height() { return Bottom - Top; }
		public int CenterX() { return (Left + Right) / 2; }
		public int CenterY() { return (Top + Bottom) / 2; }
		public bool Contains(int x, int y) { return x >= Left && x < Right && y >= Top && y < Bottom; }
		public void Offset(int dx, int dy) { Left += dx; Right += dx; Top += dy; Bottom += dy; }
		public override string ToString() { return "Rect(" + Left + ", " + Top + " - " + Right + ", " + Bottom + ")"; }
	}

	public class RectF : Java.Lang.Object
	{
		public float Left, Top, Right, Bottom;
		public RectF() { }
		public RectF(float left, float top, float right, float bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
		public float Width() { return Right - Left; }
		public float Height() { return Bottom - Top; }
		public float CenterX() { return (Left + Right) / 2; }
		public float CenterY() { return (Top + Bottom) / 2; }
	}

	public enum TypefaceStyle
	{
		Normal = 0,
		Bold = 1,
		Italic = 2,
		BoldItalic = 3
	}

	public class Typeface : Java.Lang.Object
	{
		public static readonly Typeface Default = new Typeface();
		public static readonly Typeface DefaultBold = new Typeface { Style = TypefaceStyle.Bold };
		public TypefaceStyle Style { get; private set; }
		/// <summary>
		/// The family argument is ignored in this stub and only the style is kept; Android builds
		/// the new typeface from the given family.
		/// </summary>
		public static Typeface Create(Typeface family, TypefaceStyle style) { return new Typeface { Style = style }; }
		public static Typeface CreateFromAsset(Android.Content.Res.AssetManager mgr, string path) { mgr.Open(path).Dispose(); return new Typeface(); }
	}

	[Flags]
	public enum PaintFlags
	{
		AntiAlias = 1,
		UnderlineText = 8,
		StrikeThruText = 16
	}

	public class Paint : Java.Lang.Object
	{
		public enum Style { Fill, Stroke, FillAndStroke }
		public enum Align { Left, Center, Right }

		public Paint() { }
		public Paint(PaintFlags flags) { Flags = flags; }

		public Color Color { get; set; }
		public float StrokeWidth { get; set; }
		public float TextSize { get; set; } = 12f;
		public PaintFlags Flags { get; set; }
		public bool AntiAlias { get; set; }
		public int Alpha { get; set; } = 255;
		public Typeface Typeface { get; set; }
		internal Style PaintStyle;

		public void SetStyle(Style style) { PaintStyle = style; }
		public void SetTextAlign(Align align) { }
		public void SetARGB(int a, int r, int g, int b) { Color = Color.Argb(a, r, g, b); }
		public Typeface SetTypeface(Typeface typeface) { Typeface = typeface; return typeface; }

		/// <summary>Text bounds measured at half the text size per character (no fonts on the stand-in).</summary>
		public void GetTextBounds(string text, int start, int end, Rect bounds)
		{
			bounds.Set(0, (int)-TextSize, (int)((end - start) * TextSize / 2), 0);
		}

		/// <summary>
		/// The width is estimated at half the text size per character, so "abcd" at size 12
		/// measures 24; Android measures it with the font.
		/// </summary>
		public float MeasureText(string text) { return (text ?? "").Length * TextSize / 2; }
	}

	public class Matrix : Java.Lang.Object
	{
		public float Rotation { get; private set; }
		public bool PostRotate(float degrees) { Rotation += degrees; return true; }
		public bool PreRotate(float degrees) { Rotation += degrees; return true; }
		/// <summary>
		/// Scale is dropped in this stub, unlike Android's matrix, which composes it, so a matrix
		/// here carries only its summed rotation, which CreateBitmap reads.
		/// </summary>
		public bool PostScale(float sx, float sy) { return true; }
		public void Reset() { Rotation = 0; }
	}

	public class PorterDuff : Java.Lang.Object
	{
		public enum Mode { Clear, Src, Dst, SrcOver, DstOver, SrcIn, DstIn, SrcOut, DstOut, SrcAtop, DstAtop, Xor, Darken, Lighten, Multiply, Screen, Add, Overlay }
	}


	/// <summary>Drawing is not rendered on the stand-in: canvas calls do nothing.</summary>
	public class Canvas : Java.Lang.Object
	{
		public Canvas() { }
		public Canvas(Bitmap bitmap) { Width = bitmap.Width; Height = bitmap.Height; }

		public int Width { get; }
		public int Height { get; }

		public void DrawRect(RectF rect, Paint paint) { }
		public void DrawRect(Rect r, Paint paint) { }
		public void DrawRect(float left, float top, float right, float bottom, Paint paint) { }
		public void DrawCircle(float cx, float cy, float radius, Paint paint) { }
		public void DrawLine(float startX, float startY, float stopX, float stopY, Paint paint) { }
		public void DrawText(string text, float x, float y, Paint paint) { }
		public void DrawBitmap(Bitmap bitmap, float left, float top, Paint paint) { }
		public void DrawArc(RectF oval, float startAngle, float sweepAngle, bool useCenter, Paint paint) { }
		public void DrawColor(Color color) { }
		public int Save() { return 1; }
		public void Restore() { }
		public void Rotate(float degrees) { }
		public void Rotate(float degrees, float px, float py) { }
		public void Translate(float dx, float dy) { }
		public void Scale(float sx, float sy) { }
	}

	/// <summary>An image kept as the bytes of its file, with its size.</summary>
	public sealed class Bitmap : Java.Lang.Object
	{
		public enum CompressFormat { Jpeg, Png, Webp }

		public sealed class Config : Java.Lang.Object
		{
			public static readonly Config Argb8888 = new Config();
			public static readonly Config Rgb565 = new Config();
		}

		internal byte[] Data;

		public int Width { get; internal set; }
		public int Height { get; internal set; }
		public bool IsRecycled { get; private set; }

		/// <summary>
		/// A new bitmap holds no bytes in this stub, so Compress writes nothing, where Android
		/// would encode its pixels.
		/// </summary>
		public static Bitmap CreateBitmap(int width, int height, Config config) { return new Bitmap { Width = width, Height = height, Data = new byte[0] }; }

		public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
		{
			// Only a rotation that is an odd multiple of 90 degrees changes the size here, by
			// swapping the sides (-90 gives 90 after the remainder and absolute value); x and y
			// are ignored, while Android crops that area and sizes the result to its rotated
			// bounds.
			bool swap = m != null && Math.Abs(m.Rotation % 180) == 90;
			return new Bitmap { Data = source.Data, Width = swap ? height : width, Height = swap ? width : height };
		}

		public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter) { return new Bitmap { Data = src.Data, Width = dstWidth, Height = dstHeight }; }

		/// <summary>Writes the image's bytes as read (no re-encoding on the stand-in).</summary>
		public bool Compress(CompressFormat format, int quality, Stream stream)
		{
			stream.Write(Data, 0, Data.Length);
			return true;
		}

		public void Recycle() { IsRecycled = true; }
	}

	public static class BitmapFactory
	{
		public class Options : Java.Lang.Object
		{
			public bool InJustDecodeBounds;
			public int InSampleSize;
			public int OutWidth;
			public int OutHeight;
			public string OutMimeType;
			public Bitmap.Config InPreferredConfig;
		}

		public static Bitmap DecodeFile(string pathName) { return DecodeFile(pathName, null); }

		public static Bitmap DecodeFile(string pathName, Options opts)
		{
			if (!File.Exists(pathName))
				return null;
			return Decode(File.ReadAllBytes(pathName), opts);
		}

		public static Bitmap DecodeStream(Stream stream) { return DecodeStream(stream, null, null); }

		public static Bitmap DecodeStream(Stream stream, Rect outPadding, Options opts)
		{
			var ms = new MemoryStream();
			stream.CopyTo(ms);
			return Decode(ms.ToArray(), opts);
		}

		public static Bitmap DecodeResource(Android.Content.Res.Resources res, int id)
		{
			using (var s = res.OpenRawResource(id))
				return DecodeStream(s);
		}

		/// <summary>Reads the size from a PNG or JPEG header; other data is not an image (null).</summary>
		static Bitmap Decode(byte[] data, Options opts)
		{
			int w, h;
			string mime;
			// Only PNG and JPEG are recognised here; Android also decodes formats such as GIF,
			// WebP and BMP, which give null in this stub.
			if (!ReadSize(data, out w, out h, out mime))
				return null;
			// The sample size divides the sides exactly here, so 3 turns 3000 into 1000; Android
			// rounds it down to a power of two and would give 1500.
			int sample = opts != null && opts.InSampleSize > 1 ? opts.InSampleSize : 1;
			if (opts != null)
			{
				opts.OutWidth = w / sample;
				opts.OutHeight = h / sample;
				opts.OutMimeType = mime;
				if (opts.InJustDecodeBounds)
					return null;
			}
			return new Bitmap { Data = data, Width = w / sample, Height = h / sample };
		}

		static bool ReadSize(byte[] d, out int w, out int h, out string mime)
		{
			w = h = 0;
			mime = null;
			if (d.Length >= 24 && d[0] == 0x89 && d[1] == (byte)'P' && d[2] == (byte)'N' && d[3] == (byte)'G')
			{
				w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
				h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
				mime = "image/png";
				return true;
			}
			if (d.Length >= 4 && d[0] == 0xff && d[1] == 0xd8)
			{
				int i = 2;
				while (i + 9 < d.Length)
				{
					if (d[i] != 0xff) { i++; continue; }
					var marker = d[i + 1];
					var len = (d[i + 2] << 8) | d[i + 3];
					if (marker >= 0xc0 && marker <= 0xcf && marker != 0xc4 && marker != 0xc8 && marker != 0xcc)
					{
						h = (d[i + 5] << 8) | d[i + 6];
						w = (d[i + 7] << 8) | d[i + 8];
						mime = "image/jpeg";
						return true;
					}
					i += 2 + len;
				}
			}
			return false;
		}
	}
}
