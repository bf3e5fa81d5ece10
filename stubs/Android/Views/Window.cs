// Stand-in for Android.Views.Window and the small types around it (flags, menu items, touch events).
using System;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Widget;

namespace Android.Views
{
	[Flags]
	public enum WindowManagerFlags
	{
		NotFocusable = 8
	}

	public enum WindowFeatures
	{
		NoTitle = 1
	}

	[Flags]
	public enum SoftInput
	{
		AdjustResize = 16
	}

	public enum FocusSearchDirection
	{
		Up = 33,
		Down = 130
	}

	public enum MotionEventActions
	{
		Down = 0,
		Up = 1,
		Move = 2
	}

	public interface IMenuItem
	{
		int ItemId { get; }
	}

	class MenuItem : Java.Lang.Object, IMenuItem
	{
		public MenuItem (int itemId) { ItemId = itemId; }
		public int ItemId { get; private set; }
	}

	public sealed class MotionEvent : Java.Lang.Object
	{
		readonly float _x, _y;

		public MotionEvent (MotionEventActions action, float x, float y)
		{
			Action = action;
			_x = x;
			_y = y;
		}

		public MotionEventActions Action { get; private set; }
		public float GetX () { return _x; }
		public float GetY () { return _y; }
	}

	public class Window : Java.Lang.Object
	{
		readonly FrameLayout _content;
		bool _layoutPending;

		internal Window (Context context)
		{
			Context = context;
			DecorView = new FrameLayout (context) { AttachedWindow = this };
			_content = new FrameLayout (context) { Id = Android.Resource.Id.Content, LayoutParameters = MatchParent () };
			((FrameLayout)DecorView).AddView (_content);
		}

		public Context Context { get; private set; }
		public View DecorView { get; private set; }
		public WindowManagerFlags Flags { get; private set; }
		public Drawable Background { get; private set; }
		public int WindowAnimations { get; private set; }
		internal int Width = ViewGroup.LayoutParams.MatchParent, Height = ViewGroup.LayoutParams.MatchParent;

		public void SetContentView (int layoutResID)
		{
			_content.RemoveAllViews ();
			LayoutInflater.From (Context).Inflate (layoutResID, _content, true);
		}

		public void SetContentView (View view)
		{
			_content.RemoveAllViews ();
			_content.AddView (view, view.LayoutParameters ?? MatchParent ());
		}

		static ViewGroup.LayoutParams MatchParent () { return new ViewGroup.LayoutParams (ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent); }

		public void SetFlags (WindowManagerFlags flags, WindowManagerFlags mask) { Flags = (Flags & ~mask) | (flags & mask); }
		public void ClearFlags (WindowManagerFlags flags) { Flags &= ~flags; }
		/// <summary>
		/// This returns true and records nothing, whereas Android throws if content has already
		/// been added.
		/// </summary>
		public bool RequestFeature (WindowFeatures featureId) { return true; }
		public void SetBackgroundDrawable (Drawable drawable) { Background = drawable; }
		public void SetWindowAnimations (int resId) { WindowAnimations = resId; }

		public void SetLayout (int width, int height)
		{
			Width = width;
			Height = height;
			RequestLayout ();
		}

		/// <summary>
		/// Repeated requests collapse into one queued layout of the decor view, sized to Width and
		/// Height, or to the full display when either is negative, so wrap-content fills the
		/// screen; Android measures the content instead.
		/// </summary>
		internal void RequestLayout ()
		{
			if (_layoutPending)
				return;
			_layoutPending = true;
			Looper.MainLooper.Enqueue (() => {
				_layoutPending = false;
				var m = Context.Resources.DisplayMetrics;
				DecorView.Layout (0, 0, Width >= 0 ? Width : m.WidthPixels, Height >= 0 ? Height : m.HeightPixels);
			});
		}
	}
}
