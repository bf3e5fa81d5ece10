// Stand-in for the Android.Widget views and layouts: plain objects holding text, images, state and layout params.
using System;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Widget
{
	public enum Orientation
	{
		Horizontal = 0,
		Vertical = 1
	}

	public class TextView : View
	{
		string _text = "";

		public TextView (Context context) : base (context) { }
		public TextView (Context context, IAttributeSet attrs) : base (context, attrs) { }
		public TextView (Context context, IAttributeSet attrs, int defStyleAttr) : base (context, attrs, defStyleAttr) { }

		public string Text { get { return _text; } set { _text = value ?? ""; } }
		public Java.Lang.Object TextFormatted { get { return _text; } set { Text = value?.ToString (); } }
		public string Hint { get; set; }
		public string Error { get; set; }
		public Color TextColor { get; private set; }
		public Color HintTextColor { get; private set; }
		public float TextSize { get; set; } = 14;
		public Typeface Typeface { get; private set; }
		public TypefaceStyle TypefaceStyle { get; private set; }
		public bool SingleLine { get; private set; }
		public ImeAction ImeOptions { get; set; }
		public Drawable [] CompoundDrawablesRelative { get; private set; } = new Drawable [4];

		public void SetTextColor (Color color) { TextColor = color; }
		public void SetHintTextColor (Color color) { HintTextColor = color; }
		/// <summary>
		/// TextSize is kept in sp: sp is stored as given and every other unit is treated as pixels,
		/// so 42 at ScaledDensity 3 stores 14; Android converts each unit to pixels and reads
		/// TextSize back in pixels.
		/// </summary>
		public void SetTextSize (ComplexUnitType unit, float size) { TextSize = unit == ComplexUnitType.Sp ? size : size / Resources.DisplayMetrics.ScaledDensity; }
		public void SetSingleLine () { SingleLine = true; }

		public void SetTypeface (Typeface tf, TypefaceStyle style)
		{
			Typeface = tf;
			TypefaceStyle = style;
		}

		public void SetCompoundDrawablesRelativeWithIntrinsicBounds (Drawable start, Drawable top, Drawable end, Drawable bottom)
		{
			CompoundDrawablesRelative = new [] { start, top, end, bottom };
		}

		public event EventHandler<EditorActionEventArgs> EditorAction;

		/// <summary>
		/// This only raises EditorAction, whereas Android's TextView also runs its default action,
		/// such as moving focus, when no listener handles it.
		/// </summary>
		public void OnEditorAction (ImeAction actionCode)
		{
			EditorAction?.Invoke (this, new EditorActionEventArgs (false, actionCode));
		}

		public override string ToString () { return base.ToString () + " \"" + Text + "\""; }

		public class EditorActionEventArgs : EventArgs
		{
			public EditorActionEventArgs (bool handled, ImeAction actionId)
			{
				Handled = handled;
				ActionId = actionId;
			}

			public bool Handled { get; set; }
			public ImeAction ActionId { get; private set; }
		}
	}

	public class EditText : TextView
	{
		public EditText (Context context) : base (context) { }
		public EditText (Context context, IAttributeSet attrs) : base (context, attrs) { }
		public EditText (Context context, IAttributeSet attrs, int defStyleAttr) : base (context, attrs, defStyleAttr) { }
	}

	public class Button : TextView
	{
		public Button (Context context) : base (context) { }
		public Button (Context context, IAttributeSet attrs) : base (context, attrs) { }
		public Button (Context context, IAttributeSet attrs, int defStyleAttr) : base (context, attrs, defStyleAttr) { }
	}

	public class CompoundButton : Button
	{
		bool _checked;

		public CompoundButton (Context context) : base (context) { }
		public CompoundButton (Context context, IAttributeSet attrs) : base (context, attrs) { }
		public CompoundButton (Context context, IAttributeSet attrs, int defStyleAttr) : base (context, attrs, defStyleAttr) { }

		public bool Checked {
			get { return _checked; }
			set {
				if (_checked == value)
					return;
				_checked = value;
				CheckedChange?.Invoke (this, new CheckedChangeEventArgs (value));
			}
		}

		public event EventHandler<CheckedChangeEventArgs> CheckedChange;

		/// <summary>
		/// This returns true even with no Click handler, whereas Android returns what the base
		/// performClick returns.
		/// </summary>
		public override bool PerformClick ()
		{
			Checked = !Checked;
			base.PerformClick ();
			return true;
		}

		public class CheckedChangeEventArgs : EventArgs
		{
			public CheckedChangeEventArgs (bool isChecked) { IsChecked = isChecked; }
			public bool IsChecked { get; private set; }
		}
	}

	public class ImageView : View
	{
		public ImageView (Context context) : base (context) { }
		public ImageView (Context context, IAttributeSet attrs) : base (context, attrs) { }
		public ImageView (Context context, IAttributeSet attrs, int defStyleAttr) : base (context, attrs, defStyleAttr) { }

		public Drawable Drawable { get; private set; }
		public Bitmap Bitmap { get; private set; }
		public Color? ColorFilter { get; private set; }

		public void SetImageResource (int resId) { SetImageDrawable (resId == 0 ? null : Resources.GetDrawable (resId)); }
		public void SetImageDrawable (Drawable drawable) { Drawable = drawable; }
		/// <summary>
		/// Drawable becomes null here, while Android wraps the bitmap in a BitmapDrawable.
		/// </summary>
		public void SetImageBitmap (Bitmap bm) { Bitmap = bm; Drawable = null; }
		/// <summary>
		/// The mode is ignored and only the color is kept, whereas Android blends with that mode.
		/// </summary>
		public void SetColorFilter (Color color, PorterDuff.Mode mode) { ColorFilter = color; }
		public void ClearColorFilter () { ColorFilter = null; }
	}

	public class ImageButton : ImageView
	{
		public ImageButton (Context context) : base (context) { }
		public ImageButton (Context context, IAttributeSet attrs) : base (context, attrs) { }
		public ImageButton (Context context, IAttributeSet attrs, int defStyleAttr) : base (context, attrs, defStyleAttr) { }
	}

	public class ProgressBar : View
	{
		int _progress;

		public ProgressBar (Context context) : base (context) { }
		public ProgressBar (Context context, IAttributeSet attrs) : base (context, attrs) { }
		public ProgressBar (Context context, IAttributeSet attrs, int defStyleAttr) : base (context, attrs, defStyleAttr) { }

		public int Max { get; set; } = 100;

		public int Progress {
			get { return _progress; }
			set {
				var p = Math.Max (0, Math.Min (Max, value));
				if (p == _progress)
					return;
				_progress = p;
				ProgressSet ();
			}
		}

		internal virtual void ProgressSet () { }
	}

	public class SeekBar : ProgressBar
	{
		public SeekBar (Context context) : base (context) { }
		public SeekBar (Context context, IAttributeSet attrs) : base (context, attrs) { }

		public event EventHandler<ProgressChangedEventArgs> ProgressChanged;

		internal override void ProgressSet () { ProgressChanged?.Invoke (this, new ProgressChangedEventArgs (this, Progress, false)); }

		public class ProgressChangedEventArgs : EventArgs
		{
			public ProgressChangedEventArgs (SeekBar seekBar, int progress, bool fromUser)
			{
				SeekBar = seekBar;
				Progress = progress;
				FromUser = fromUser;
			}

			public SeekBar SeekBar { get; private set; }
			public int Progress { get; private set; }
			public bool FromUser { get; private set; }
		}
	}

	public class FrameLayout : ViewGroup
	{
		public FrameLayout (Context context) : base (context) { }
		public FrameLayout (Context context, IAttributeSet attrs) : base (context, attrs) { }
		public FrameLayout (Context context, IAttributeSet attrs, int defStyleAttr) : base (context, attrs, defStyleAttr) { }
	}

	public class RelativeLayout : ViewGroup
	{
		public RelativeLayout (Context context) : base (context) { }
		public RelativeLayout (Context context, IAttributeSet attrs) : base (context, attrs) { }
		public RelativeLayout (Context context, IAttributeSet attrs, int defStyleAttr) : base (context, attrs, defStyleAttr) { }

		internal override ViewGroup.LayoutParams GenerateLayoutParams (int width, int height) { return new LayoutParams (width, height); }

		public new class LayoutParams : MarginLayoutParams
		{
			public LayoutParams (int width, int height) : base (width, height) { }
		}
	}

	public class LinearLayout : ViewGroup
	{
		public LinearLayout (Context context) : base (context) { }
		public LinearLayout (Context context, IAttributeSet attrs) : base (context, attrs) { }
		public LinearLayout (Context context, IAttributeSet attrs, int defStyleAttr) : base (context, attrs, defStyleAttr) { }

		public Orientation Orientation { get; set; }

		internal override ViewGroup.LayoutParams GenerateLayoutParams (int width, int height) { return new LayoutParams (width, height); }

		/// <summary>
		/// Weighted children share what the fixed sizes leave, so 300 along with a fixed 100 child
		/// and weights 1 and 2 gives 66 and 133; unlike Android, nothing is measured, and padding,
		/// margin offsets and gravity are ignored.
		/// </summary>
		internal override void OnLayout (bool changed, int l, int t, int r, int b)
		{
			var horizontal = Orientation == Orientation.Horizontal;
			var along = horizontal ? r - l : b - t;
			var children = Enumerable.Range (0, ChildCount).Select (GetChildAt).ToList ();
			var weight = children.Sum (c => c.Visibility == ViewStates.Gone ? 0 : (c.LayoutParameters as LayoutParams)?.Weight ?? 0);
			var sizes = children.Select (c => (c.LayoutParameters as LayoutParams)?.Weight > 0 ? 0 : ChildSize (c, horizontal, along)).ToList ();
			var left = Math.Max (0, along - sizes.Sum ());
			var pos = 0;
			for (var i = 0; i < children.Count; i++) {
				var c = children [i];
				var w = (c.LayoutParameters as LayoutParams)?.Weight ?? 0;
				var size = w > 0 && c.Visibility != ViewStates.Gone ? (int)(left * w / weight) : sizes [i];
				var across = ChildSize (c, !horizontal, horizontal ? b - t : r - l);
				if (horizontal)
					c.Layout (pos, 0, pos + size, across);
				else
					c.Layout (0, pos, across, pos + size);
				pos += size;
			}
		}

		public new class LayoutParams : MarginLayoutParams
		{
			public LayoutParams (int width, int height) : base (width, height) { }
			public LayoutParams (int width, int height, float weight) : base (width, height) { Weight = weight; }

			public float Weight { get; set; }
		}
	}

	public class TableRow : LinearLayout
	{
		public TableRow (Context context) : base (context) { }
		public TableRow (Context context, IAttributeSet attrs) : base (context, attrs) { }

		internal override ViewGroup.LayoutParams GenerateLayoutParams (int width, int height) { return new LayoutParams (width, height); }

		public new class LayoutParams : LinearLayout.LayoutParams
		{
			public LayoutParams (int width, int height) : base (width, height) { }

			public int Column { get; set; } = -1;
		}
	}

	public class ScrollView : FrameLayout
	{
		public ScrollView (Context context) : base (context) { }
		public ScrollView (Context context, IAttributeSet attrs) : base (context, attrs) { }
		public ScrollView (Context context, IAttributeSet attrs, int defStyleAttr) : base (context, attrs, defStyleAttr) { }

		public bool SmoothScrollingEnabled { get; set; } = true;
		public int ScrollY { get; private set; }

		/// <summary>
		/// This jumps at once, ignores x and has no upper limit, whereas Android animates and
		/// clamps to the content.
		/// </summary>
		public void SmoothScrollTo (int x, int y) { ScrollY = Math.Max (0, y); }

		public bool FullScroll (FocusSearchDirection direction)
		{
			ScrollY = direction == FocusSearchDirection.Up ? 0 : Math.Max (0, (GetChildAt (0)?.Height ?? 0) - Height);
			return true;
		}
	}
}
