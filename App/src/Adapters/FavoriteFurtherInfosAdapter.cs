/*
 * Flattens grouped favorite further-info entries into a single list view of header rows and entry
 * rows. The constructor builds the flat item list once, so later additions or removals in the
 * passed groups do not change the rows. Each group contributes its header, uppercased, followed by
 * its entries. Two view types keep header rows and entry rows from being recycled into one
 * another.
 */
using Android.App;
using Android.Widget;
using System.Collections.Generic;
using Android.Views;
using System.Linq;
using App.Core.ViewModel;
using App.Views;
using Java.Lang;

namespace App.Adapters
{
	class FavoriteFurtherInfosAdapter : BaseAdapter
	{
		public const int TYPE_FAVORITE_FURTHER_INFO = 0;
		public const int TYPE_HEADER = 1;

		Activity _context;
		IEnumerable<IEnumerable<FavoriteFurtherInfoViewModel>> _favoriteFurtherInfos;
		IEnumerable<string> _headers;
		IEnumerable<FavoriteFurtherInfosAdapterItem> _items;


		public FavoriteFurtherInfosAdapter (Activity context, IEnumerable<IEnumerable<FavoriteFurtherInfoViewModel>> favoriteFurtherInfos, IEnumerable<string> headers)
		{
			_context = context;
			_favoriteFurtherInfos = favoriteFurtherInfos;
			_headers = headers;

			_items = GetItems();
		}


		/// <summary>
		/// Must equal the number of distinct values GetItemViewType returns: 0 for entries and 1
		/// for headers.
		/// </summary>
		public override int ViewTypeCount {
			get {
				return 2;
			}
		}


		public override int GetItemViewType (int position)
		{
			return _items.ElementAt(position).Type;
		}


		public override View GetView (int position, View convertView, ViewGroup parent)
		{
			FavoriteFurtherInfoViewHolder holder;

			var item = _items.ElementAt (position);
			var viewType = GetItemViewType (position);

			// Because the adapter declares view types, a non-null convertView comes from a row of
			// the same type, so the holder in its tag matches the layout.
			if (convertView == null) {
				holder = new FavoriteFurtherInfoViewHolder ();

				switch (viewType) {
				case TYPE_FAVORITE_FURTHER_INFO:
					convertView = _context.LayoutInflater.Inflate (Resource.Layout.AdapterFavoriteFurtherInfoView, parent, false);
					break;
				case TYPE_HEADER:
					convertView = _context.LayoutInflater.Inflate (Resource.Layout.AdapterFavoriteFurtherInfoHeaderView, parent, false);
					break;
				}

				holder.View = convertView.FindViewById<View> (Resource.Id.favorite_further_info_item);
				holder.LabelTextView = convertView.FindViewById<BaseTextView> (Resource.Id.favorite_further_info_question_display_name);

				convertView.Tag = holder;
			} else {
				holder = (FavoriteFurtherInfoViewHolder)convertView.Tag;
			}

			// Only entry rows get the alternating background; header rows keep the background from
			// their own layout.
			holder.UpdateContent (position, item.Label, viewType == TYPE_HEADER);

			return convertView;
		}


		public override int Count {
			get {
				return _items.Count ();
			}
		}


		public override Java.Lang.Object GetItem (int position)
		{
			return _items.ElementAt (position);
		}


		public override long GetItemId (int position)
		{
			return position;
		}


		protected IEnumerable<FavoriteFurtherInfosAdapterItem> GetItems ()
		{
			var items = new List<FavoriteFurtherInfosAdapterItem> ();

			if (_favoriteFurtherInfos != null)
			{
				// Headers are paired with groups by index, so _headers needs at least as many
				// elements as there are groups. For example, groups [[a, b], [c]] with headers [x,
				// y] yield X, a, b, Y, c at positions 0 to 4.
				for (var i = 0; i < _favoriteFurtherInfos.Count (); i++)
				{
					items.Add (new FavoriteFurtherInfosAdapterItem (_headers.ElementAt (i)));

					foreach (var favoriteFurtherInfo in _favoriteFurtherInfos.ElementAt (i))
					{
						items.Add (new FavoriteFurtherInfosAdapterItem (favoriteFurtherInfo));
					}
				}
			}

			return items;
		}


		public class FavoriteFurtherInfosAdapterItem : Java.Lang.Object
		{
			string _header;
			FavoriteFurtherInfoViewModel _favoriteFurtherInfo;


			public int Type {
				get;
				private set;
			}


			public string Label {
				get {
					// Entries read QuestionDisplayName at bind time, while headers return the text
					// uppercased once in the constructor.
					return Type == TYPE_FAVORITE_FURTHER_INFO ? _favoriteFurtherInfo.QuestionDisplayName : _header;
				}
			}


			public FavoriteFurtherInfosAdapterItem (FavoriteFurtherInfoViewModel favoriteFurtherInfo)
			{
				Type = TYPE_FAVORITE_FURTHER_INFO;
				_favoriteFurtherInfo = favoriteFurtherInfo;
			}


			public FavoriteFurtherInfosAdapterItem (string header)
			{
				Type = TYPE_HEADER;
				_header = header.ToUpper ();
			}


			public FavoriteFurtherInfoViewModel GetFavoriteFurtherInfo ()
			{
				return _favoriteFurtherInfo;
			}
		}


		protected class FavoriteFurtherInfoViewHolder : Java.Lang.Object
		{
			public View View {
				get;
				set;
			}


			public BaseTextView LabelTextView {
				get;
				set;
			}


			public void UpdateContent (int position, string label, bool isHeader = false)
			{
				LabelTextView.Text = label;

				if (!isHeader)
				{
					// The position counts header rows too, so the alternation runs across groups.
					// In the example above, a at position 1 gets color_background_rss_even and b
					// at position 2 gets color_background_rss_odd.
					var colorResource = position % 2 == 0
											? Resource.Color.color_background_rss_odd
											: Resource.Color.color_background_rss_even;
					View.SetBackgroundResource (colorResource);
				}
			}
		}
	}
}
