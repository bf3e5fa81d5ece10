// Stand-in for Android.Graphics.Drawables: drawables as plain objects, built from the app's drawable resources.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Runtime;

namespace Android.Graphics.Drawables
{
	public class Drawable : Java.Lang.Object
	{
		public int Alpha { get; set; } = 255;
		public int ResourceId { get; internal set; }

		// Each drawable the stand-in loads has a state of its own, so there is no shared state to copy.
		public Drawable Mutate () { return this; }

		internal static Drawable Load (int id)
		{
			var (_, name) = Platform.ResourceEntry (id);
			var file = Path.Combine (AppContext.BaseDirectory, "Resources", "drawable", name + ".xml");
			// An image drawable has no XML file, so it loads empty here.
			var d = File.Exists (file) ? FromXml (XElement.Load (file)) : new Drawable ();
			d.ResourceId = id;
			return d;
		}

		static Drawable FromXml (XElement e)
		{
			switch (e.Name.LocalName) {
			case "layer-list":
				var items = e.Elements ("item").ToArray ();
				var layers = new LayerDrawable (items.Select (i => i.Elements ().Select (FromXml).FirstOrDefault ()
					?? ((string)i.Attribute (Platform.AndroidNs + "drawable") is string r ? Load (Ref ("drawable", r)) : new Drawable ())).ToArray ());
				for (var i = 0; i < items.Length; i++)
					if ((string)items [i].Attribute (Platform.AndroidNs + "id") is string id)
						layers.SetId (i, Ref ("id", id));
				return layers;
			case "shape":
				var shape = new GradientDrawable ();
				var solid = (string)e.Element ("solid")?.Attribute (Platform.AndroidNs + "color");
				// Colour references are skipped here, unlike Android.
				if (solid != null && solid.StartsWith ("#"))
					shape.SetColor (Color.ParseColor (solid).ToArgb ());
				return shape;
			default:
				return new Drawable ();
			}
		}

		static int Ref (string kind, string reference) { return Platform.ResourceId (kind, reference.Substring (reference.IndexOf ('/') + 1)); }
	}

	public class ColorDrawable : Drawable
	{
		public ColorDrawable (Color color) { Color = color; }
		public Color Color { get; set; }
	}

	public class GradientDrawable : Drawable
	{
		public int Color { get; private set; }
		public int StrokeWidth { get; private set; }
		public Color StrokeColor { get; private set; }

		public float CornerRadius { get; private set; }

		public void SetColor (int argb) { Color = argb; }
		public void SetCornerRadius (float radius) { CornerRadius = radius; }

		public void SetStroke (int width, Color color)
		{
			StrokeWidth = width;
			StrokeColor = color;
		}
	}

	public class LayerDrawable : Drawable
	{
		readonly Drawable [] _layers;
		readonly int [] _ids;

		public LayerDrawable (Drawable [] layers)
		{
			_layers = layers;
			_ids = new int [layers.Length];
		}

		public void SetId (int index, int id) { _ids [index] = id; }

		public Drawable FindDrawableByLayerId (int id)
		{
			// Searches from the bottom layer, and unset layers count as id 0; Android searches
			// from the top and gives unset layers no id.
			var i = Array.IndexOf (_ids, id);
			return i < 0 ? null : _layers [i];
		}
	}
}
