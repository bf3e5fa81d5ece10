// Stand-in for Android.Views.ViewGroup: a view holding child views, with their layout params and a plain layout pass.
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Util;

namespace Android.Views
{
	public class ViewGroup : View, IViewParent
	{
		readonly List<View> _children = new List<View> ();

		public ViewGroup (Context context) : base (context) { }
		public ViewGroup (Context context, IAttributeSet attrs) : base (context, attrs) { }
		public ViewGroup (Context context, IAttributeSet attrs, int defStyleAttr) : base (context, attrs, defStyleAttr) { }

		public int ChildCount { get { return _children.Count; } }
		public View GetChildAt (int index) { return index >= 0 && index < _children.Count ? _children [index] : null; }
		public int IndexOfChild (View child) { return _children.IndexOf (child); }

		public void AddView (View child) { AddView (child, -1, child.LayoutParameters); }
		public void AddView (View child, int index) { AddView (child, index, child.LayoutParameters); }
		public void AddView (View child, LayoutParams @params) { AddView (child, -1, @params); }

		public virtual void AddView (View child, int index, LayoutParams @params)
		{
			if (child.Parent != null)
				throw new System.InvalidOperationException ("The specified child already has a parent. You must call removeView() on the child's parent first.");
			child.LayoutParameters = @params ?? GenerateLayoutParams (LayoutParams.WrapContent, LayoutParams.WrapContent);
			child.Parent = this;
			_children.Insert (index < 0 ? _children.Count : index, child);
			RequestLayout ();
		}

		public void RemoveView (View view)
		{
			if (_children.Remove (view)) {
				view.Parent = null;
				RequestLayout ();
			}
		}

		public void RemoveAllViews ()
		{
			foreach (var c in _children)
				c.Parent = null;
			_children.Clear ();
			RequestLayout ();
		}

		internal virtual LayoutParams GenerateLayoutParams (int width, int height) { return new MarginLayoutParams (width, height); }

		public override View FindViewById (int id)
		{
			return base.FindViewById (id) ?? _children.Select (c => c.FindViewById (id)).FirstOrDefault (v => v != null);
		}

		public override View FindFocus ()
		{
			return base.FindFocus () ?? _children.Select (c => c.FindFocus ()).FirstOrDefault (v => v != null);
		}

		/// <summary>
		/// Every child is laid at 0,0 with no padding, margin offset or gravity, whereas Android's
		/// ViewGroup leaves child placement to each layout subclass.
		/// </summary>
		internal override void OnLayout (bool changed, int l, int t, int r, int b)
		{
			foreach (var c in _children) {
				int w = ChildSize (c, true, r - l), h = ChildSize (c, false, b - t);
				c.Layout (0, 0, w, h);
			}
		}

		/// <summary>
		/// Wrap-content takes MeasuredWidth or MeasuredHeight as they stand, and a wrap-content
		/// ViewGroup fills the space, whereas Android measures each child first.
		/// </summary>
		internal static int ChildSize (View c, bool width, int available)
		{
			if (c.Visibility == ViewStates.Gone)
				return 0;
			var lp = c.LayoutParameters;
			var size = lp == null ? LayoutParams.MatchParent : width ? lp.Width : lp.Height;
			var m = lp as MarginLayoutParams;
			var margins = m == null ? 0 : width ? m.LeftMargin + m.RightMargin + m.MarginStart + m.MarginEnd : m.TopMargin + m.BottomMargin;
			return size >= 0 ? size : size == LayoutParams.MatchParent || c is ViewGroup ? System.Math.Max (0, available - margins) : (width ? c.MeasuredWidth : c.MeasuredHeight);
		}

		public class LayoutParams : Java.Lang.Object
		{
			public const int MatchParent = -1;
			public const int FillParent = -1;
			public const int WrapContent = -2;

			public LayoutParams (int width, int height)
			{
				Width = width;
				Height = height;
			}

			public int Width { get; set; }
			public int Height { get; set; }
		}

		public class MarginLayoutParams : LayoutParams
		{
			public MarginLayoutParams (int width, int height) : base (width, height) { }

			public int LeftMargin { get; set; }
			public int TopMargin { get; set; }
			public int RightMargin { get; set; }
			public int BottomMargin { get; set; }
			public int MarginStart { get; set; }
			public int MarginEnd { get; set; }

			public void SetMargins (int left, int top, int right, int bottom)
			{
				LeftMargin = left;
				TopMargin = top;
				RightMargin = right;
				BottomMargin = bottom;
			}
		}
	}
}
