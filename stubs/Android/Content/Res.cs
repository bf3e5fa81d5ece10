// Stand-in for Android.Content.Res: assets, and resources read from the app's values files.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;

namespace Android.Content.Res
{
	public class AssetManager : Java.Lang.Object
	{
		public Stream Open (string fileName)
		{
			return File.OpenRead (System.IO.Path.Combine (AppContext.BaseDirectory, "Assets", fileName));
		}
	}

	public class Configuration : Java.Lang.Object
	{
		public Java.Util.Locale Locale { get; set; } = Java.Util.Locale.Default;
		public int LayoutDirection { get; private set; }

		public void SetLocale (Java.Util.Locale locale) { Locale = locale; }
		public void SetLayoutDirection (Java.Util.Locale locale)
		{
			try {
				LayoutDirection = new CultureInfo (locale.ToString ().Replace ('_', '-')).TextInfo.IsRightToLeft ? 1 : 0;
			} catch (CultureNotFoundException) {
				LayoutDirection = 0;
			}
		}
	}

	public class Resources : Java.Lang.Object
	{
		internal static readonly Resources Shared = new Resources ();
		Dictionary<string, string> _values;

		public Configuration Configuration { get; private set; } = new Configuration ();
		public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics ();

		/// <summary>
		/// Ignores the metrics, where Android applies them too.
		/// </summary>
		public void UpdateConfiguration (Configuration config, DisplayMetrics metrics)
		{
			Configuration = config;
		}

		string Value (string kind, int id)
		{
			if (_values == null) {
				_values = new Dictionary<string, string> ();
				var dir = System.IO.Path.Combine (AppContext.BaseDirectory, "Resources", "values");
				if (Directory.Exists (dir))
					foreach (var e in Directory.GetFiles (dir, "*.xml").SelectMany (f => XElement.Load (f).Elements ()))
						_values [e.Name.LocalName + "/" + (string)e.Attribute ("name")] = e.Value.Trim ();
			}
			var key = kind + "/" + Platform.ResourceName (id);
			while (_values.TryGetValue (key, out var v)) {
				if (!v.StartsWith ("@"))
					return v;
				key = v.Substring (1);
			}
			// A missing resource throws KeyNotFoundException here, where Android throws
			// Resources.NotFoundException.
			throw new KeyNotFoundException ("Resource ID #0x" + id.ToString ("x"));
		}

		public Color GetColor (int id) { return Color.ParseColor (Value ("color", id)); }

		public float GetDimension (int id)
		{
			var v = Value ("dimen", id);
			var unit = new string (v.Where (char.IsLetter).ToArray ());
			var n = float.Parse (v.Substring (0, v.Length - unit.Length), CultureInfo.InvariantCulture);
			return TypedValue.ApplyDimension (unit == "sp" ? ComplexUnitType.Sp : unit == "px" ? ComplexUnitType.Px : ComplexUnitType.Dip, n, DisplayMetrics);
		}

		/// <summary>
		/// Rounds half to even, so 2.5 gives 2 and 0.3 gives 0; Android gives 3 and 1, and never 0
		/// for a nonzero size.
		/// </summary>
		public int GetDimensionPixelSize (int id) { return (int)Math.Round (GetDimension (id)); }

		public Drawable GetDrawable (int id) { return Drawable.Load (id); }

		public int GetIdentifier (string name, string defType, string defPackage)
		{
			return Platform.ResourceId (defType, name);
		}
	}
}
