using System;
using Android.Content;
using Android.Util;
using Android.Views;

namespace App.Views
{
	/// <summary>
	/// A circle filled to a percentage, with an outline of the given width and colour.
	/// </summary>
	public class CircleFillView : View
	{
		public CircleFillView(Context context) : base(context)
		{
		}

		public CircleFillView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public CircleFillView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
		}

		public int StrokeWidth { get; set; }

		public Android.Graphics.Color StrokeColor { get; set; }

		public Android.Graphics.Color FillColor { get; set; }

		/// <summary>
		/// The filled part, 0 to 100.
		/// </summary>
		public int Value { get; private set; }

		/// <summary>
		/// Nothing is drawn here, so an animated fill ends at once at the new value.
		/// </summary>
		public void SetValue(int percent, bool animated)
		{
			Value = Math.Max(0, Math.Min(100, percent));
		}
	}
}
