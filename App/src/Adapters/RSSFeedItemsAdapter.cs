/*
 * Shows RSS feed items in a RecyclerView using three row layouts: with an image, with a topic but
 * no image, and with neither. GetItemViewType picks the layout from the item's model,
 * OnCreateViewHolder inflates that layout into the matching holder, and OnBindViewHolder fills it;
 * image rows also hand their image to an ImageLoader. Every holder reports clicks through the
 * adapter's OnClick, which raises ItemClick with the clicked position. All three holders share the
 * date formatting and alternating background helpers.
 */
using System;
using System.Collections.Generic;
using Ixsavik.Toolkit;
using App.Core.ViewModel;
using App.Views;
using Android.App;
using Android.Support.V7.Widget;
using Android.Views;
using System.Linq;
using Android.Widget;

namespace App.Adapters
{
	public class RSSFeedItemsAdapter : RecyclerView.Adapter
	{
		/// <summary>
		/// Two-digit day, month and year separated by dots.
		/// </summary>
		const string PubDateFormat = "dd.MM.yy";

		ImageLoader _imageLoader;
		IEnumerable<RSSFeedItemViewModel> _rssFeedItems;

		public event EventHandler<int> ItemClick;

		public IEnumerable<RSSFeedItemViewModel> RSSFeedItems
		{
			get
			{
				return _rssFeedItems;
			}
			// The comparison is by reference: assigning the same collection instance again skips
			// NotifyDataSetChanged, so changes made inside it need their own notification. The
			// constructor sets the field directly without notifying.
			set
			{
				if (_rssFeedItems == value)
				{
					return;
				}
				_rssFeedItems = value;
				NotifyDataSetChanged();
			}
		}

		protected const int TYPE_WITH_IMAGE = 0;
		protected const int TYPE_WITHOUT_IMAGE_BUT_TOPIC = 1;
		protected const int TYPE_WITHOUT_IMAGE_AND_TOPIC = 2;

		public RSSFeedItemsAdapter(Activity context, IEnumerable<RSSFeedItemViewModel> rssFeedItems)
		{
			_imageLoader = new ImageLoader(context, 300);

			_rssFeedItems = rssFeedItems;
		}

		/// <summary>
		/// The image wins over the topic. An item with both an image and a topic gets
		/// TYPE_WITH_IMAGE (0), one with only a topic gets 1, and one with neither gets 2. This
		/// ordering is what guarantees a non-null topic for type 1 rows.
		/// </summary>
		public override int GetItemViewType(int position)
		{
			var rssFeedItem = _rssFeedItems.ElementAt(position);

			var type = TYPE_WITHOUT_IMAGE_AND_TOPIC;
			if (rssFeedItem.Model.Topic != null)
			{
				type = TYPE_WITHOUT_IMAGE_BUT_TOPIC;
			}
			if (rssFeedItem.Model.Image != null)
			{
				type = TYPE_WITH_IMAGE;
			}
			return type;
		}

		public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
		{
			switch (viewType)
			{
				case TYPE_WITH_IMAGE:
					// Every holder receives OnClick as its listener, so all three row kinds feed
					// the single ItemClick event.
					return new NewFeedItemWithImageViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.AdapterRSSFeedItemWithImage, parent, false), OnClick);
				case TYPE_WITHOUT_IMAGE_BUT_TOPIC:
					return new NewFeedItemWithoutImageButTopicViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.AdapterRSSFeedItemWithoutImageButTopic, parent, false), OnClick);
				case TYPE_WITHOUT_IMAGE_AND_TOPIC:
					return new NewFeedItemWithoutImageAndTopicViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.AdapterRSSFeedItemWithoutImageAndTopic, parent, false), OnClick);
			}
			return null;
		}

		public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
		{
			// ElementAt on an IEnumerable may walk the sequence from the start for each bind,
			// unless the sequence is a list.
			var rssFeedItem = _rssFeedItems.ElementAt(position);
			switch (holder.ItemViewType)
			{
				case TYPE_WITH_IMAGE:
					var withImagesHolder = (NewFeedItemWithImageViewHolder)holder;
					withImagesHolder.setupContent(rssFeedItem, position);
					// The placeholder drawable is shown in the holder's image view while the image
					// at that address is loaded.
					_imageLoader.DisplayImage(rssFeedItem.Model.Image, withImagesHolder.Image, Resource.Drawable.rss_item__image_placeholder);
					break;
				case TYPE_WITHOUT_IMAGE_BUT_TOPIC:
					var withoutImagesButTopicHolder = (NewFeedItemWithoutImageButTopicViewHolder)holder;
					withoutImagesButTopicHolder.setupContent(rssFeedItem, position);
					break;
				case TYPE_WITHOUT_IMAGE_AND_TOPIC:
					var withoutImagesAndTopicHolder = (NewFeedItemWithoutImageAndTopicViewHolder)holder;
					withoutImagesAndTopicHolder.setupContent(rssFeedItem, position);
					break;
			}
		}

		public override int ItemCount
		{
			// Count() enumerates the sequence, so the item count reflects its current contents
			// each time it is asked.
			get { return _rssFeedItems == null ? 0 : _rssFeedItems.Count(); }
		}

		void OnClick(int position)
		{
			// With no subscribers, a click is simply ignored.
			if (ItemClick != null)
			{
				ItemClick(this, position);
			}
		}


		static void ShowOrHideDate(DateTime? date, TextView textView)
		{
			if (date.HasValue)
			{
				textView.Text = date.Value.ToString(PubDateFormat);
				textView.Visibility = ViewStates.Visible;
			}
			else
			{
				// Invisible rather than Gone keeps the date's space, so rows without a date keep
				// the same layout.
				textView.Visibility = ViewStates.Invisible;
			}
		}

		static void SetNewsItemBackground(View mainView, int position)
		{
			// Position 0 gets color_background_rss_odd and position 1 gets
			// color_background_rss_even, alternating from there.
			var colorResource = position % 2 == 0 ? Resource.Color.color_background_rss_odd : Resource.Color.color_background_rss_even;
			mainView.SetBackgroundResource(colorResource);
		}

		/// <summary>
		/// New view holder with image.
		/// </summary>
		class NewFeedItemWithImageViewHolder : RecyclerView.ViewHolder
		{
			public View NewItemView { get; set; }

			public ImageView Image { get; set; }

			public BaseTextView Topic { get; set; }

			public BaseTextView Date { get; set; }

			public BaseTextView Title { get; set; }

			public NewFeedItemWithImageViewHolder(View itemView, Action<int> listener) : base(itemView)
			{
				NewItemView = itemView;

				Topic = itemView.FindViewById<BaseTextView>(Resource.Id.rss_feed_item_with_image_topic);
				Date = itemView.FindViewById<BaseTextView>(Resource.Id.rss_feed_item_with_image_date);
				Title = itemView.FindViewById<BaseTextView>(Resource.Id.rss_feed_item_title_textview);

				Image = itemView.FindViewById<ImageView>(Resource.Id.rss_feed_item__image_imageview);

				// AdapterPosition is read at click time, so after a holder is recycled or moved
				// the listener gets the position it currently shows.
				NewItemView.Click += delegate
				{
					listener(AdapterPosition);
				};
			}

			public void setupContent(RSSFeedItemViewModel rssFeedItemViewModel, int position)
			{
				ShowOrHideDate(rssFeedItemViewModel.Model.Date, Date);
				Title.Text = rssFeedItemViewModel.Model.Title;
				SetNewsItemBackground(NewItemView, position);
				// An image row may or may not have a topic, so the label is hidden with Gone when
				// the topic is null.
				if (rssFeedItemViewModel.Model.Topic != null)
				{
					Topic.Visibility = ViewStates.Visible;
					Topic.Text = rssFeedItemViewModel.Model.Topic.ToUpper();
				}
				else
				{
					Topic.Visibility = ViewStates.Gone;
				}
			}
		}

		/// <summary>
		/// New view holder without image but with a topic label.
		/// </summary>
		class NewFeedItemWithoutImageButTopicViewHolder : RecyclerView.ViewHolder
		{
			public View NewItemView { get; set; }

			public BaseTextView Topic { get; set; }

			public BaseTextView Date { get; set; }

			public BaseTextView Title { get; set; }

			public NewFeedItemWithoutImageButTopicViewHolder(View itemView, Action<int> listener) : base(itemView)
			{
				NewItemView = itemView;

				// This layout reuses the same view ids as the image layout for its topic, date and
				// title.
				Topic = itemView.FindViewById<BaseTextView>(Resource.Id.rss_feed_item_with_image_topic);
				Date = itemView.FindViewById<BaseTextView>(Resource.Id.rss_feed_item_with_image_date);
				Title = itemView.FindViewById<BaseTextView>(Resource.Id.rss_feed_item_title_textview);

				NewItemView.Click += delegate
				{
					listener(AdapterPosition);
				};
			}

			public void setupContent(RSSFeedItemViewModel rssFeedItemViewModel, int position)
			{
				ShowOrHideDate(rssFeedItemViewModel.Model.Date, Date);
				Title.Text = rssFeedItemViewModel.Model.Title;
				// ToUpper is called without a null check because GetItemViewType gives this holder
				// only to items whose topic is not null.
				Topic.Text = rssFeedItemViewModel.Model.Topic.ToUpper();
				SetNewsItemBackground(NewItemView, position);
			}
		}


		/// <summary>
		/// New view holder without both image and topic label.
		/// </summary>
		class NewFeedItemWithoutImageAndTopicViewHolder : RecyclerView.ViewHolder
		{
			public View NewItemView { get; set; }

			public BaseTextView Date { get; set; }

			public BaseTextView Title { get; set; }

			public NewFeedItemWithoutImageAndTopicViewHolder(View itemView, Action<int> listener) : base(itemView)
			{
				NewItemView = itemView;

				Date = itemView.FindViewById<BaseTextView>(Resource.Id.rss_feed_item_with_image_date);
				Title = itemView.FindViewById<BaseTextView>(Resource.Id.rss_feed_item_title_textview);

				NewItemView.Click += delegate
				{
					listener(AdapterPosition);
				};
			}

			public void setupContent(RSSFeedItemViewModel rssFeedItemViewModel, int position)
			{
				ShowOrHideDate(rssFeedItemViewModel.Model.Date, Date);
				Title.Text = rssFeedItemViewModel.Model.Title;
				SetNewsItemBackground(NewItemView, position);
			}
		}
	}
}
