// Stand-in for the Android.Widget adapter views (ListView, Spinner) and adapters: every item view is created and bound.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
	public interface IListAdapter
	{
		int Count { get; }
		Java.Lang.Object GetItem (int position);
		long GetItemId (int position);
		View GetView (int position, View convertView, ViewGroup parent);
	}

	public interface ISpinnerAdapter : IListAdapter
	{
		View GetDropDownView (int position, View convertView, ViewGroup parent);
	}

	public abstract class BaseAdapter : Java.Lang.Object, ISpinnerAdapter
	{
		internal event Action Changed;

		public abstract int Count { get; }
		public abstract Java.Lang.Object GetItem (int position);
		public abstract long GetItemId (int position);
		public abstract View GetView (int position, View convertView, ViewGroup parent);
		public virtual View GetDropDownView (int position, View convertView, ViewGroup parent) { return GetView (position, convertView, parent); }
		public virtual int GetItemViewType (int position) { return 0; }
		public virtual int ViewTypeCount { get { return 1; } }
		public virtual bool HasStableIds { get { return false; } }
		public virtual bool AreAllItemsEnabled () { return true; }
		public virtual bool IsEnabled (int position) { return true; }
		public void NotifyDataSetChanged () { Changed?.Invoke (); }
	}

	public class ArrayAdapter : BaseAdapter
	{
		readonly Context _context;
		readonly int _resource;
		internal readonly System.Collections.IList Items;

		internal ArrayAdapter (Context context, int resource, System.Collections.IList objects)
		{
			_context = context;
			_resource = resource;
			Items = objects;
		}

		public override int Count { get { return Items.Count; } }
		public override Java.Lang.Object GetItem (int position) { return Items [position]?.ToString (); }
		public override long GetItemId (int position) { return position; }
		public override View GetView (int position, View convertView, ViewGroup parent) { return Row (position, convertView, parent); }
		public override View GetDropDownView (int position, View convertView, ViewGroup parent) { return Row (position, convertView, parent); }

		View Row (int position, View convertView, ViewGroup parent)
		{
			// A zero resource makes a bare TextView here, where Android would fail to inflate
			// resource 0.
			var view = convertView ?? (_resource != 0 ? LayoutInflater.From (_context).Inflate (_resource, parent, false) : new TextView (_context));
			if (!(view is TextView text))
				throw new InvalidOperationException ("ArrayAdapter requires the resource ID to be a TextView");
			text.Text = Items [position]?.ToString ();
			return view;
		}
	}

	public class ArrayAdapter<T> : ArrayAdapter
	{
		public ArrayAdapter (Context context, int resource, T [] objects) : base (context, resource, objects.ToList ()) { }
		public ArrayAdapter (Context context, int resource, IList<T> objects) : base (context, resource, objects.ToList ()) { }

		public new T GetItem (int position) { return (T)Items [position]; }
	}

	public abstract class AdapterView : ViewGroup
	{
		protected AdapterView (Context context, IAttributeSet attrs) : base (context, attrs) { }

		internal IListAdapter ListAdapter;

		public int Count { get { return ListAdapter?.Count ?? 0; } }

		public event EventHandler<ItemClickEventArgs> ItemClick;

		public bool PerformItemClick (View view, int position, long id)
		{
			if (ItemClick == null)
				return false;
			ItemClick (this, new ItemClickEventArgs (this, view, position, id));
			return true;
		}

		internal void SetAdapter (IListAdapter adapter)
		{
			if (ListAdapter is BaseAdapter old)
				old.Changed -= Populate;
			ListAdapter = adapter;
			if (adapter is BaseAdapter b)
				b.Changed += Populate;
			Populate ();
		}

		internal abstract void Populate ();

		public class ItemClickEventArgs : EventArgs
		{
			public ItemClickEventArgs (AdapterView parent, View view, int position, long id)
			{
				Parent = parent;
				View = view;
				Position = position;
				Id = id;
			}

			public AdapterView Parent { get; private set; }
			public View View { get; private set; }
			public int Position { get; private set; }
			public long Id { get; private set; }
		}

		public class ItemSelectedEventArgs : ItemClickEventArgs
		{
			public ItemSelectedEventArgs (AdapterView parent, View view, int position, long id) : base (parent, view, position, id) { }
		}
	}

	public class ListView : AdapterView
	{
		public ListView (Context context) : base (context, null) { }
		public ListView (Context context, IAttributeSet attrs) : base (context, attrs) { }

		public IListAdapter Adapter { get { return ListAdapter; } set { SetAdapter (value); } }
		public Drawable Divider { get; set; }
		public int DividerHeight { get; set; } = 1;

		/// <summary>
		/// Every item gets a fresh view and none is recycled, whereas Android's ListView creates
		/// views only for visible rows and passes old ones back as convertView.
		/// </summary>
		internal override void Populate ()
		{
			RemoveAllViews ();
			for (var i = 0; i < Count; i++)
				AddView (ListAdapter.GetView (i, null, this));
		}
	}

	public class Spinner : AdapterView
	{
		int _notified = -1;

		public Spinner (Context context) : base (context, null) { }
		public Spinner (Context context, IAttributeSet attrs) : base (context, attrs) { }

		public ISpinnerAdapter Adapter { get { return (ISpinnerAdapter)ListAdapter; } set { SetAdapter (value); } }
		public int SelectedItemPosition { get; private set; } = -1;

		public event EventHandler<ItemSelectedEventArgs> ItemSelected;

		public void SetSelection (int position)
		{
			if (position < 0 || position >= Count)
				return;
			SelectedItemPosition = position;
			Populate ();
		}

		internal override void Populate ()
		{
			RemoveAllViews ();
			if (SelectedItemPosition >= Count || SelectedItemPosition < 0)
				SelectedItemPosition = Count > 0 ? 0 : -1;
			if (SelectedItemPosition < 0)
				return;
			AddView (ListAdapter.GetView (SelectedItemPosition, null, this));
			Post (() => {
				if (SelectedItemPosition < 0 || SelectedItemPosition == _notified)
					return;
				_notified = SelectedItemPosition;
				ItemSelected?.Invoke (this, new ItemSelectedEventArgs (this, GetChildAt (0), _notified, ListAdapter.GetItemId (_notified)));
			});
		}
	}
}
