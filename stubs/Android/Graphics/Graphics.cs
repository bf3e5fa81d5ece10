// Stand-in for Android.Graphics: colours, bitmaps (pixels kept, PNG written on Compress), typefaces; no drawing.
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Android.Content.Res;

namespace Android.Graphics
{
	public struct Color
	{
		public Color (int argb) : this ((byte)(argb >> 16), (byte)(argb >> 8), (byte)argb, (byte)(argb >> 24)) { }
		public Color (int r, int g, int b) : this (r, g, b, 255) { }
		public Color (int r, int g, int b, int a)
		{
			R = (byte)r;
			G = (byte)g;
			B = (byte)b;
			A = (byte)a;
		}

		public byte R { get; set; }
		public byte G { get; set; }
		public byte B { get; set; }
		public byte A { get; set; }

		public int ToArgb () { return A << 24 | R << 16 | G << 8 | B; }

		public static Color White { get { return new Color (255, 255, 255); } }
		public static Color Black { get { return new Color (0, 0, 0); } }
		public static Color DarkGray { get { return new Color (0x44, 0x44, 0x44); } }
		public static Color Transparent { get { return new Color (0); } }

		public static Color ParseColor (string colorString)
		{
			var h = colorString.TrimStart ('#');
			// Short forms such as "#abc" become "#aabbcc", and the "#" is optional here; Android
			// takes only #RRGGBB, #AARRGGBB or a colour name.
			if (h.Length <= 4)
				h = string.Concat (h.Select (c => new string (c, 2)));
			var v = uint.Parse (h, NumberStyles.HexNumber);
			return new Color ((int)(h.Length == 6 ? v | 0xff000000 : v));
		}

		public override string ToString () { return "#" + ToArgb ().ToString ("x8"); }
	}

	public enum TypefaceStyle
	{
		Normal = 0,
		Bold = 1
	}

	public class Typeface : Java.Lang.Object
	{
		public string Path { get; private set; }

		/// <summary>
		/// The asset is never opened, so a missing font goes unnoticed; Android throws.
		/// </summary>
		public static Typeface CreateFromAsset (AssetManager mgr, string path)
		{
			return new Typeface { Path = path };
		}
	}

	public static class PorterDuff
	{
		public enum Mode
		{
			SrcIn = 5
		}
	}

	public class Rect : Java.Lang.Object
	{
		public int Left, Top, Right, Bottom;

		public int Width () { return Right - Left; }
		public int Height () { return Bottom - Top; }

		public void Set (int left, int top, int right, int bottom)
		{
			Left = left;
			Top = top;
			Right = right;
			Bottom = bottom;
		}
	}

	public class RectF : Java.Lang.Object
	{
		public float Left, Top, Right, Bottom;
	}

	public sealed class Bitmap : Java.Lang.Object
	{
		Bitmap (int width, int height)
		{
			Width = width;
			Height = height;
			Pixels = new int [width * height];
		}

		public int Width { get; private set; }
		public int Height { get; private set; }
		internal int [] Pixels;

		public static Bitmap CreateBitmap (int width, int height, Config config)
		{
			if (width <= 0 || height <= 0)
				throw new ArgumentException ("width and height must be > 0");
			return new Bitmap (width, height);
		}

		/// <summary>
		/// Always writes a PNG; format and quality are ignored.
		/// </summary>
		public bool Compress (CompressFormat format, int quality, Stream stream)
		{
			var raw = new MemoryStream ();
			using (var z = new ZLibStream (raw, CompressionLevel.Fastest, true))
				for (var y = 0; y < Height; y++) {
					z.WriteByte (0);
					for (var x = 0; x < Width; x++) {
						var p = Pixels [y * Width + x];
						z.Write (new [] { (byte)(p >> 16), (byte)(p >> 8), (byte)p, (byte)(p >> 24) });
					}
				}
			stream.Write (new byte [] { 137, 80, 78, 71, 13, 10, 26, 10 });
			Chunk (stream, "IHDR", Be (Width).Concat (Be (Height)).Concat (new byte [] { 8, 6, 0, 0, 0 }).ToArray ());
			Chunk (stream, "IDAT", raw.ToArray ());
			Chunk (stream, "IEND", new byte [0]);
			return true;
		}

		static byte [] Be (int v) { return new [] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }; }

		static void Chunk (Stream s, string type, byte [] data)
		{
			var body = type.Select (c => (byte)c).Concat (data).ToArray ();
			uint crc = 0xffffffff;
			foreach (var b in body) {
				crc ^= b;
				for (var k = 0; k < 8; k++)
					crc = (crc & 1) != 0 ? 0xedb88320 ^ (crc >> 1) : crc >> 1;
			}
			s.Write (Be (data.Length));
			s.Write (body);
			s.Write (Be ((int)~crc));
		}

		public static Bitmap CreateScaledBitmap (Bitmap src, int dstWidth, int dstHeight, bool filter)
		{
			// Takes the nearest source pixel and ignores filter; Android smooths when filter is
			// true.
			var b = CreateBitmap (dstWidth, dstHeight, Config.Argb8888);
			for (var y = 0; y < dstHeight; y++)
				for (var x = 0; x < dstWidth; x++)
					b.Pixels [y * dstWidth + x] = src.Pixels [y * src.Height / dstHeight * src.Width + x * src.Width / dstWidth];
			return b;
		}

		public sealed class Config : Java.Lang.Object
		{
			public static readonly Config Argb8888 = new Config ();
		}

		public sealed class CompressFormat : Java.Lang.Object
		{
			public static readonly CompressFormat Png = new CompressFormat ();
		}
	}

	public static class BitmapFactory
	{
		/// <summary>
		/// Reads only the width and height from a PNG, GIF or JPEG header and returns a blank
		/// bitmap of that size; Android decodes the pixels.
		/// </summary>
		public static Bitmap DecodeByteArray (byte [] data, int offset, int length)
		{
			var d = new ArraySegment<byte> (data, offset, length);
			int Be (int i) { return d [i] << 8 | d [i + 1]; }
			if (length > 24 && d [0] == 137 && d [1] == 'P' && d [2] == 'N' && d [3] == 'G')
				return Make (Be (16) << 16 | Be (18), Be (20) << 16 | Be (22));
			if (length > 10 && d [0] == 'G' && d [1] == 'I' && d [2] == 'F')
				return Make (d [6] | d [7] << 8, d [8] | d [9] << 8);
			if (length > 4 && d [0] == 0xff && d [1] == 0xd8)
				for (var i = 2; i + 9 < length && d [i] == 0xff; i += 2 + Be (i + 2))
					if (d [i + 1] >= 0xc0 && d [i + 1] <= 0xcf && d [i + 1] != 0xc4 && d [i + 1] != 0xc8 && d [i + 1] != 0xcc)
						return Make (Be (i + 7), Be (i + 5));
			return null;
		}

		static Bitmap Make (int width, int height) { return width > 0 && height > 0 ? Bitmap.CreateBitmap (width, height, Bitmap.Config.Argb8888) : null; }
	}

	public class Canvas : Java.Lang.Object
	{
		public Canvas (Bitmap bitmap) { Bitmap = bitmap; }
		internal Bitmap Bitmap { get; private set; }
	}
}
