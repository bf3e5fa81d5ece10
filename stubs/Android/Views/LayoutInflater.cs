// Stand-in for Android.Views.LayoutInflater: builds view trees from the app's Resources/layout/*.axml files.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace Android.Views
{
	public class LayoutInflater : Java.Lang.Object
	{
		static readonly ConcurrentDictionary<string, Type> _types = new ConcurrentDictionary<string, Type> ();
		static readonly string [] _packages = { "Android.Widget.", "Android.Views.", "Android.Webkit." };

		LayoutInflater (Context context) { Context = context; }

		public Context Context { get; private set; }

		public static LayoutInflater From (Context context) { return new LayoutInflater (context); }

		public View Inflate (int resource, ViewGroup root) { return Inflate (resource, root, root != null); }

		public View Inflate (int resource, ViewGroup root, bool attachToRoot)
		{
			var e = Load (resource);
			if (e.Name.LocalName == "merge") {
				if (root == null || !attachToRoot)
					throw new InvalidOperationException ("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
				AddChildren (e, root);
				return root;
			}
			var view = Create (e, root);
			if (root != null && attachToRoot) {
				root.AddView (view);
				return root;
			}
			return view;
		}

		static XElement Load (int resource)
		{
			var (kind, name) = Platform.ResourceEntry (resource);
			if (kind != "layout")
				throw new ArgumentException ("Resource ID #0x" + resource.ToString ("x") + " is not a layout");
			// Reads the layout as plain XML from the app folder on disk, while Android reads
			// compiled layouts packaged with the app.
			return XElement.Load (Path.Combine (AppContext.BaseDirectory, "Resources", "layout", name + ".axml"));
		}

		View Create (XElement e, ViewGroup parent)
		{
			if (e.Name.LocalName == "include") {
				var layout = (string)e.Attribute ("layout");
				var included = Load (Reference ("layout", layout));
				var merged = new XElement (included.Name, included.Attributes ().Where (a => e.Attribute (a.Name) == null), e.Attributes ().Where (a => a.Name != "layout"), included.Elements ());
				return Create (merged, parent);
			}
			var attrs = new AttributeSet (e);
			var type = ViewType (e.Name.LocalName == "view" ? (string)e.Attribute ("class") : e.Name.LocalName);
			var view = (View)Activator.CreateInstance (type, Context, (IAttributeSet)attrs);
			var id = attrs.Android ("id");
			if (id != null)
				view.Id = Reference ("id", id);
			var lp = parent?.GenerateLayoutParams (Dimension (attrs.Android ("layout_width")) ?? ViewGroup.LayoutParams.WrapContent,
				Dimension (attrs.Android ("layout_height")) ?? ViewGroup.LayoutParams.WrapContent);
			if (lp is ViewGroup.MarginLayoutParams m) {
				var all = Dimension (attrs.Android ("layout_margin"));
				m.SetMargins (Dimension (attrs.Android ("layout_marginLeft")) ?? all ?? 0, Dimension (attrs.Android ("layout_marginTop")) ?? all ?? 0,
					Dimension (attrs.Android ("layout_marginRight")) ?? all ?? 0, Dimension (attrs.Android ("layout_marginBottom")) ?? all ?? 0);
			}
			if (lp is LinearLayout.LayoutParams ll && attrs.Android ("layout_weight") != null)
				ll.Weight = float.Parse (attrs.Android ("layout_weight"), CultureInfo.InvariantCulture);
			if (lp != null)
				view.LayoutParameters = lp;
			switch (attrs.Android ("visibility")) {
			case "gone": view.Visibility = ViewStates.Gone; break;
			case "invisible": view.Visibility = ViewStates.Invisible; break;
			}
			if (attrs.Android ("enabled") == "false")
				view.Enabled = false;
			var background = attrs.Android ("background");
			if (background != null && background.StartsWith ("#"))
				view.SetBackgroundColor (Color.ParseColor (background));
			else if (background != null && background.StartsWith ("@color/"))
				view.SetBackgroundColor (Context.Resources.GetColor (Reference ("color", background)));
			else if (background != null && background.StartsWith ("@drawable/"))
				view.SetBackgroundResource (Reference ("drawable", background));
			var src = attrs.Android ("src");
			if (view is ImageView image && src != null && src.StartsWith ("@drawable/"))
				image.SetImageResource (Reference ("drawable", src));
			if (view is TextView text) {
				var t = attrs.Android ("text");
				// Text or hint given as a resource reference (starting with @) is left unset here,
				// while Android resolves it to the string.
				if (t != null && !t.StartsWith ("@"))
					text.Text = t;
				var hint = attrs.Android ("hint");
				if (hint != null && !hint.StartsWith ("@"))
					text.Hint = hint;
				if (attrs.Android ("imeOptions") == "actionSearch")
					text.ImeOptions = Android.Views.InputMethods.ImeAction.Search;
			}
			if (view is LinearLayout linear && attrs.Android ("orientation") == "vertical")
				linear.Orientation = Orientation.Vertical;
			if (view is ViewGroup group)
				AddChildren (e, group);
			view.OnFinishInflate ();
			return view;
		}

		static int Reference (string kind, string value)
		{
			return Platform.ResourceId (kind, (value.Contains ("android:") ? "android:" : "") + value.Substring (value.IndexOf ('/') + 1));
		}

		void AddChildren (XElement e, ViewGroup group)
		{
			foreach (var c in e.Elements ()) {
				var child = Create (c, group);
				group.AddView (child, -1, child.LayoutParameters);
			}
		}

		int? Dimension (string value)
		{
			// References to dimension resources or theme attributes give null, so sizes fall back
			// to wrap_content and margins to zero, while Android resolves them.
			if (value == null || value.StartsWith ("@") || value.StartsWith ("?"))
				return null;
			if (value == "match_parent" || value == "fill_parent")
				return ViewGroup.LayoutParams.MatchParent;
			if (value == "wrap_content")
				return ViewGroup.LayoutParams.WrapContent;
			var unit = new string (value.Where (char.IsLetter).ToArray ());
			var n = float.Parse (value.Substring (0, value.Length - unit.Length), CultureInfo.InvariantCulture);
			return (int)TypedValue.ApplyDimension (unit == "sp" ? ComplexUnitType.Sp : unit == "px" ? ComplexUnitType.Px : ComplexUnitType.Dip,
				n, Context.Resources.DisplayMetrics);
		}

		static Type ViewType (string name)
		{
			return _types.GetOrAdd (name, n => {
				var app = Platform.ResourceClass?.Assembly;
				var assemblies = app == null ? new Assembly [0] : app.GetReferencedAssemblies ().Select (Assembly.Load).Append (app);
				var all = assemblies.Concat (AppDomain.CurrentDomain.GetAssemblies ()).Distinct ()
					.SelectMany (a => { try { return a.GetTypes (); } catch (ReflectionTypeLoadException x) { return x.Types.Where (t => t != null); } });
				var type = n.Contains ('.')
					? all.FirstOrDefault (t => string.Equals (t.FullName, n, StringComparison.OrdinalIgnoreCase) && typeof (View).IsAssignableFrom (t))
					: _packages.Select (p => typeof (View).Assembly.GetType (p + n)).FirstOrDefault (t => t != null);
				return type ?? throw new InvalidOperationException ("Binary XML file: Error inflating class " + n);
			});
		}

		class AttributeSet : Java.Lang.Object, IAttributeSet
		{
			readonly XElement _e;

			public AttributeSet (XElement e) { _e = e; }

			public string Android (string name) { return (string)_e.Attribute (Platform.AndroidNs + name); }
			public int AttributeCount { get { return _e.Attributes ().Count (); } }
			public string GetAttributeValue (string namespaceUri, string attribute) { return (string)_e.Attribute (XName.Get (attribute, namespaceUri ?? "")); }
		}
	}
}
