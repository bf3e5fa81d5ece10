// Stand-in for Android.Views.View: a plain object in a tree, holding what the code sets; no drawing.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;

namespace Android.Views
{
	public enum ViewStates
	{
		Visible = 0,
		Invisible = 4,
		Gone = 8
	}

	public enum TextDirection
	{
		Ltr = 3,
		Rtl = 4
	}

	public enum MeasureSpecMode
	{
		Unspecified = 0,
		Exactly = 0x40000000,
		AtMost = unchecked((int)0x80000000)
	}

	public interface IViewParent
	{
		IViewParent Parent { get; }
	}

	public class View : Java.Lang.Object
	{
		readonly List<IOnLayoutChangeListener> _layoutListeners = new List<IOnLayoutChangeListener> ();
		ViewStates _visibility;
		ViewGroup.LayoutParams _layoutParameters;

		public View (Context context) { Context = context; }
		public View (Context context, IAttributeSet attrs) : this (context) { }
		public View (Context context, IAttributeSet attrs, int defStyleAttr) : this (context) { }

		public Context Context { get; private set; }
		public Resources Resources { get { return Context.Resources; } }
		public int Id { get; set; }
		public Java.Lang.Object Tag { get; set; }
		public virtual bool Enabled { get; set; } = true;
		public float Alpha { get; set; } = 1;
		public Drawable Background { get; set; }
		public TextDirection TextDirection { get; set; }
		public bool ClipToOutline { get; set; }
		public IViewParent Parent { get; internal set; }
		public bool IsFocused { get; private set; }
		public Java.Lang.Object WindowToken { get { return RootView.AttachedWindow; } }
		public int Left { get; private set; }
		public int Top { get; private set; }
		public int Right { get; private set; }
		public int Bottom { get; private set; }
		public int Width { get { return Right - Left; } }
		public int Height { get { return Bottom - Top; } }
		public int MeasuredWidth { get; private set; }
		public int MeasuredHeight { get; private set; }
		public int PaddingLeft { get; private set; }
		public int PaddingTop { get; private set; }
		public int PaddingRight { get; private set; }
		public int PaddingBottom { get; private set; }
		public int MinimumWidth { get; private set; }

		public ViewStates Visibility {
			get { return _visibility; }
			set { _visibility = value; RequestLayout (); }
		}

		public ViewGroup.LayoutParams LayoutParameters {
			get { return _layoutParameters; }
			set { _layoutParameters = value; RequestLayout (); }
		}

		public bool IsShown {
			get {
				for (var v = this; v != null; v = v.Parent as View) {
					if (v.Visibility != ViewStates.Visible)
						return false;
					if (v.AttachedWindow != null)
						return true;
				}
				return false;
			}
		}

		internal Window AttachedWindow;
		internal View RootView { get { var v = this; while (v.Parent is View p) v = p; return v; } }

		public event EventHandler Click;
		public event EventHandler<FocusChangeEventArgs> FocusChange;

		public virtual bool PerformClick ()
		{
			if (Click == null)
				return false;
			Click (this, EventArgs.Empty);
			return true;
		}

		/// <summary>
		/// Unlike Android, which also requires the view to be focusable, this stub checks only
		/// visibility and Enabled, and it clears whichever view in the same tree held focus.
		/// </summary>
		public bool RequestFocus ()
		{
			if (IsFocused || Visibility != ViewStates.Visible || !Enabled)
				return IsFocused;
			RootView.FindFocus ()?.ClearFocus ();
			IsFocused = true;
			FocusChange?.Invoke (this, new FocusChangeEventArgs (true));
			return true;
		}

		public void ClearFocus ()
		{
			if (!IsFocused)
				return;
			IsFocused = false;
			FocusChange?.Invoke (this, new FocusChangeEventArgs (false));
		}

		public virtual View FindFocus () { return IsFocused ? this : null; }
		public virtual View FindViewById (int id) { return Id == id && id != 0 ? this : null; }
		public T FindViewById<T> (int id) where T : View { return (T)FindViewById (id); }

		public bool Post (Action action)
		{
			Looper.MainLooper.Enqueue (action);
			return true;
		}

		public void SetBackgroundColor (Color color) { Background = new ColorDrawable (color); }
		public void SetBackgroundResource (int resid) { Background = resid == 0 ? null : Resources.GetDrawable (resid); }
		public void SetBackgroundDrawable (Drawable background) { Background = background; }
		public void SetPadding (int left, int top, int right, int bottom)
		{
			PaddingLeft = left;
			PaddingTop = top;
			PaddingRight = right;
			PaddingBottom = bottom;
		}
		public void SetMinimumWidth (int minWidth) { MinimumWidth = minWidth; }
		/// <summary>
		/// X and Y are stored apart from Left and Top and move nothing, whereas in Android getX
		/// returns Left plus the translation that setX sets.
		/// </summary>
		float _x, _y;
		public void SetX (float x) { _x = x; }
		public void SetY (float y) { _y = y; }
		public float GetX () { return _x; }
		public float GetY () { return _y; }

		/// <summary>
		/// Any mode other than Exactly keeps the current laid-out size here, while Android's
		/// default onMeasure takes the spec size for AtMost as well and the suggested minimum for
		/// Unspecified.
		/// </summary>
		public void Measure (int widthMeasureSpec, int heightMeasureSpec)
		{
			MeasuredWidth = MeasureSpec.GetMode (widthMeasureSpec) == MeasureSpecMode.Exactly ? MeasureSpec.GetSize (widthMeasureSpec) : Width;
			MeasuredHeight = MeasureSpec.GetMode (heightMeasureSpec) == MeasureSpecMode.Exactly ? MeasureSpec.GetSize (heightMeasureSpec) : Height;
		}

		public void Layout (int l, int t, int r, int b)
		{
			int ol = Left, ot = Top, or = Right, ob = Bottom;
			Left = l;
			Top = t;
			Right = r;
			Bottom = b;
			OnLayout (ol != l || ot != t || or != r || ob != b, l, t, r, b);
			if (ol != l || ot != t || or != r || ob != b)
				foreach (var listener in _layoutListeners.ToList ())
					listener.OnLayoutChange (this, l, t, r, b, ol, ot, or, ob);
		}

		internal virtual void OnLayout (bool changed, int l, int t, int r, int b) { }

		public void RequestLayout () { RootView.AttachedWindow?.RequestLayout (); }

		public void AddOnLayoutChangeListener (IOnLayoutChangeListener listener) { _layoutListeners.Add (listener); }
		public void RemoveOnLayoutChangeListener (IOnLayoutChangeListener listener) { _layoutListeners.Remove (listener); }

		public void GetLocationInWindow (int [] location)
		{
			location [0] = Left;
			location [1] = Top;
			for (var p = Parent as View; p != null; p = p.Parent as View) {
				location [0] += p.Left;
				location [1] += p.Top;
			}
		}

		/// <summary>
		/// This stub always gives the full display size, whereas Android leaves out system
		/// decorations such as the status bar.
		/// </summary>
		public void GetWindowVisibleDisplayFrame (Rect outRect)
		{
			var m = Resources.DisplayMetrics;
			outRect.Set (0, 0, m.WidthPixels, m.HeightPixels);
		}

		/// <summary>
		/// This stub draws nothing, unlike Android.
		/// </summary>
		public void Draw (Canvas canvas) { }

		protected internal virtual void OnFinishInflate () { }

		public static View Inflate (Context context, int resource, ViewGroup root)
		{
			return LayoutInflater.From (context).Inflate (resource, root);
		}

		public override string ToString ()
		{
			return GetType ().Name + "{" + (Runtime.Platform.ResourceName (Id) ?? Id.ToString ()) + "}";
		}

		public interface IOnLayoutChangeListener
		{
			void OnLayoutChange (View v, int left, int top, int right, int bottom, int oldLeft, int oldTop, int oldRight, int oldBottom);
		}

		public class FocusChangeEventArgs : EventArgs
		{
			public FocusChangeEventArgs (bool hasFocus) { HasFocus = hasFocus; }
			public bool HasFocus { get; private set; }
		}

		public static class MeasureSpec
		{
			public static int MakeMeasureSpec (int size, MeasureSpecMode mode) { return (size & 0x3fffffff) | (int)mode; }
			public static int GetSize (int measureSpec) { return measureSpec & 0x3fffffff; }
			public static MeasureSpecMode GetMode (int measureSpec) { return (MeasureSpecMode)(measureSpec & unchecked((int)0xc0000000)); }
		}
	}
}
