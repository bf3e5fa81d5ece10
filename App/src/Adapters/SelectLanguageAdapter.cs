/*
 * Array adapter over language names that applies the given typeface to the collapsed view and to
 * each drop-down row. Both overrides let the base class inflate and fill the row, then cast the
 * result to TextView, so the layout resource must produce a TextView.
 */
using Android.Content;
using Android.Widget;
using Android.Graphics;
using Java.Lang;

namespace App.Adapters
{
	public class SelectLanguageAdapter : ArrayAdapter<string>
	{
		Typeface _font;

		public SelectLanguageAdapter(Context context, int res, string[] items, Typeface font) : base(context, res, items)
		{
			_font = font;
		}

		public override Android.Views.View GetView(int position, Android.Views.View convertView, Android.Views.ViewGroup parent)
		{
			var v = (TextView)base.GetView(position, convertView,parent);
			v.SetTypeface(_font, TypefaceStyle.Normal);
			return v;
		}


		public override Android.Views.View GetDropDownView(int position, Android.Views.View convertView, Android.Views.ViewGroup parent)
		{
			var v = (TextView)base.GetDropDownView(position, convertView, parent);
			v.SetTypeface(_font, TypefaceStyle.Normal);
			return v;
		}

	}
}
