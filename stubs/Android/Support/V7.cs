// Stand-in for the support library v7 (Android.Support.V7.App, .Widget): compat activity and action bar, toolbar, recycler view, switch, alert dialog.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Support.V7.Widget;

namespace Android.Support.V7.App
{
	public class AppCompatActivity : Android.Support.V4.App.FragmentActivity
	{
		public ActionBar SupportActionBar { get; private set; }

		public void SetSupportActionBar (Toolbar toolbar)
		{
			SupportActionBar = toolbar == null ? null : new ActionBar (this, toolbar);
		}
	}

	public class ActionBar : Java.Lang.Object
	{
		readonly Android.App.Activity _activity;
		readonly Toolbar _toolbar;

		internal ActionBar (Android.App.Activity activity, Toolbar toolbar)
		{
			_activity = activity;
			_toolbar = toolbar;
			toolbar.NavigationClick += (s, e) => activity.OnOptionsItemSelected (new MenuItem (Android.Resource.Id.Home));
			Title = activity.GetType ().GetCustomAttributes (typeof (Android.App.ActivityAttribute), false).Cast<Android.App.ActivityAttribute> ().FirstOrDefault ()?.Label;
		}

		public string Title { get { return _toolbar.Title; } set { _toolbar.Title = value; } }

		/// <summary>
		/// Only shows or hides the button and sets no up-arrow icon, which AppCompat supplies by
		/// default.
		/// </summary>
		public void SetDisplayHomeAsUpEnabled (bool showHomeAsUp) { _toolbar.NavigationButton.Visibility = showHomeAsUp ? ViewStates.Visible : ViewStates.Gone; }
		public void SetHomeButtonEnabled (bool enabled) { _toolbar.NavigationButton.Enabled = enabled; }
	}

	public class AlertDialog : Android.App.AlertDialog
	{
		AlertDialog (Context context) : base (context) { }

		public new class Builder : Android.App.AlertDialog.Builder
		{
			public Builder (Context context) : base (context) { }
		}
	}
}

namespace Android.Support.V7.Widget
{
	public class Toolbar : ViewGroup
	{
		public Toolbar (Context context) : this (context, null) { }
		public Toolbar (Context context, IAttributeSet attrs) : base (context, attrs)
		{
			NavigationButton = new ImageButton (context) { Id = Android.Resource.Id.Home, Visibility = ViewStates.Gone };
			NavigationButton.Click += (s, e) => NavigationClick?.Invoke (this, EventArgs.Empty);
			AddView (NavigationButton);
			_title = new TextView (context) { Visibility = ViewStates.Gone };
			AddView (_title);
		}

		readonly TextView _title;

		public string Title {
			get { return _title.Text; }
			set {
				_title.Text = value;
				_title.Visibility = string.IsNullOrEmpty (value) ? ViewStates.Gone : ViewStates.Visible;
			}
		}
		internal ImageButton NavigationButton { get; private set; }

		public event EventHandler NavigationClick;

		public void SetNavigationIcon (int resId) { NavigationButton.SetImageResource (resId); }
		public void SetNavigationIcon (Drawable icon) { NavigationButton.SetImageDrawable (icon); }
	}

	public class SwitchCompat : CompoundButton
	{
		public SwitchCompat (Context context) : base (context) { }
		public SwitchCompat (Context context, IAttributeSet attrs) : base (context, attrs) { }
		public SwitchCompat (Context context, IAttributeSet attrs, int defStyleAttr) : base (context, attrs, defStyleAttr) { }
	}

	public class LinearLayoutManager : RecyclerView.LayoutManager
	{
		public const int Horizontal = 0;
		public const int Vertical = 1;

		public LinearLayoutManager (Context context) : this (context, Vertical, false) { }
		public LinearLayoutManager (Context context, int orientation, bool reverseLayout)
		{
			Orientation = orientation;
			ReverseLayout = reverseLayout;
		}

		public int Orientation { get; set; }
		public bool ReverseLayout { get; set; }

		/// <summary>
		/// Always gives the last adapter index, or -1 for an empty or missing adapter, whatever is
		/// on screen, while RecyclerView's layout manager reports the last visible item.
		/// </summary>
		public int FindLastVisibleItemPosition () { return (RecyclerView?.GetAdapter ()?.ItemCount ?? 0) - 1; }
	}

	public class RecyclerView : ViewGroup
	{
		Adapter _adapter;
		LayoutManager _layout;
		readonly List<OnScrollListener> _scrollListeners = new List<OnScrollListener> ();

		public RecyclerView (Context context) : base (context) { }
		public RecyclerView (Context context, IAttributeSet attrs) : base (context, attrs) { }
		public RecyclerView (Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle) { }

		public Adapter GetAdapter () { return _adapter; }

		public void SetAdapter (Adapter adapter)
		{
			if (_adapter != null)
				_adapter.Owner = null;
			_adapter = adapter;
			if (adapter != null)
				adapter.Owner = this;
			Populate ();
		}

		public void SetLayoutManager (LayoutManager layout)
		{
			_layout = layout;
			if (layout != null)
				layout.RecyclerView = this;
			Populate ();
		}

		/// <summary>
		/// Creates and binds a view for every item, with no recycling, while RecyclerView builds
		/// only the items in view and reuses holders.
		/// </summary>
		internal void Populate ()
		{
			RemoveAllViews ();
			if (_adapter == null || _layout == null)
				return;
			for (var i = 0; i < _adapter.ItemCount; i++) {
				var type = _adapter.GetItemViewType (i);
				var holder = _adapter.OnCreateViewHolder (this, type);
				holder.ItemViewType = type;
				holder.AdapterPosition = i;
				_adapter.OnBindViewHolder (holder, i);
				AddView (holder.ItemView);
			}
		}

		/// <summary>
		/// Nothing moves here; the listeners are only told of a zero scroll, while RecyclerView
		/// moves the list and reports the distance moved.
		/// </summary>
		public void ScrollToPosition (int position) { Scrolled (); }
		public void SmoothScrollToPosition (int position) { Scrolled (); }
		public void StopScroll () { }
		public void AddOnScrollListener (OnScrollListener listener) { _scrollListeners.Add (listener); }
		public void ClearOnScrollListeners () { _scrollListeners.Clear (); }

		void Scrolled ()
		{
			foreach (var l in _scrollListeners.ToList ())
				l.OnScrolled (this, 0, 0);
		}

		public abstract class Adapter : Java.Lang.Object
		{
			internal RecyclerView Owner;

			public abstract int ItemCount { get; }
			public abstract ViewHolder OnCreateViewHolder (ViewGroup parent, int viewType);
			public abstract void OnBindViewHolder (ViewHolder holder, int position);
			public virtual int GetItemViewType (int position) { return 0; }
			public virtual long GetItemId (int position) { return -1; }
			public void NotifyDataSetChanged () { Owner?.Populate (); }
		}

		public abstract class ViewHolder : Java.Lang.Object
		{
			protected ViewHolder (View itemView) { ItemView = itemView ?? throw new ArgumentNullException (nameof (itemView)); }

			public View ItemView { get; private set; }
			public int AdapterPosition { get; internal set; } = -1;
			public int LayoutPosition { get { return AdapterPosition; } }
			public int ItemViewType { get; internal set; }
		}

		public abstract class LayoutManager : Java.Lang.Object
		{
			internal RecyclerView RecyclerView;
		}

		public abstract class OnScrollListener : Java.Lang.Object
		{
			public virtual void OnScrolled (RecyclerView recyclerView, int dx, int dy) { }
		}
	}
}
