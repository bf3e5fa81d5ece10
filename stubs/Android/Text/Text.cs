// Stand-in for Android.Text and Android.Text.Style: styled text, kept as its plain characters and spans.
using System.Collections.Generic;

namespace Android.Text
{
	public enum SpanTypes
	{
		ExclusiveExclusive = 33
	}

	public class SpannableStringBuilder : Java.Lang.Object
	{
		readonly string _text;

		public SpannableStringBuilder (string text) { _text = text ?? ""; }

		public List<(Java.Lang.Object What, int Start, int End)> Spans { get; } = new List<(Java.Lang.Object, int, int)> ();

		/// <summary>
		/// Flags are ignored, and setting a span that is already attached adds a second entry,
		/// while Android moves it.
		/// </summary>
		public void SetSpan (Java.Lang.Object what, int start, int end, SpanTypes flags) { Spans.Add ((what, start, end)); }

		public override string ToString () { return _text; }
	}
}

namespace Android.Text.Style
{
	public class StyleSpan : Java.Lang.Object
	{
		public StyleSpan (Android.Graphics.TypefaceStyle style) { Style = style; }
		public Android.Graphics.TypefaceStyle Style { get; private set; }
	}
}
