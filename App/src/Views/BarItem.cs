/*
 * A menu bar row that inflates the bar_item layout into itself and binds its child views once
 * inflation finishes. After that, UpdateViewContent and UpdateNewChallengeCount fill the row.
 * UpdateViewContent writes straight to the bound children, so it must run after binding. It sets
 * the background from the style's primary color, the title, the icons and an optional topic
 * completion bar.
 */
using Android.Content;
using Android.Util;
using Android.Widget;
using App.Core.Styles;
using App.Core.ViewModel;
using Android.Support.V4.Content;
using Android.Views;
using Android.Runtime;
using Android.Graphics.Drawables;

namespace App.Views
{
	public class BarItem : RelativeLayout
	{
		private BaseTextView _titleTextView;
		private ImageView _arrowIconImageView;
		private ImageView _newTopicIconImageView;
		private RelativeLayout _challengeCountView;
		private BaseTextView _challengeCountTextView;
		private TopicSetsCompletionBar _topicsCompletionBar;

		/// <summary>
		/// Public and settable, unlike the other child references; it is filled from iconImageView
		/// when inflation finishes.
		/// </summary>
		public ImageView IconImageView { get; set; }

		public BarItem(Context context) : base(context)
		{
			Initialize();
			// Created in code, the view is not inflated, so OnFinishInflate is called here.
			OnFinishInflate();
		}

		public BarItem(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Initialize();
		}

		/// <summary>
		/// Unlike the two-argument constructor, this one also binds the children itself by calling
		/// OnFinishInflate after inflating the layout.
		/// </summary>
		public BarItem(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
			Initialize();
			OnFinishInflate();
		}
		
		private void Initialize()
		{
			// The layout is inflated into this view itself, so the child lookups in
			// OnFinishInflate find its children; inflating into it does not call that method.
			Inflate(Context, Resource.Layout.bar_item, this);
		}

		protected override void OnFinishInflate()
		{
			base.OnFinishInflate();

			IconImageView = 			FindViewById<ImageView>(Resource.Id.iconImageView);
			_titleTextView = 			FindViewById<BaseTextView>(Resource.Id.titleTextView);
			_arrowIconImageView =		FindViewById<ImageView>(Resource.Id.arrowIconImageView);
			_newTopicIconImageView =	FindViewById<ImageView>(Resource.Id.newTopicIconImageView);
			_challengeCountView = 		FindViewById<RelativeLayout>(Resource.Id.challengeCountLayout);
			_challengeCountTextView = 	FindViewById<BaseTextView>(Resource.Id.challengeCountText);
			_topicsCompletionBar = 		FindViewById<TopicSetsCompletionBar>(Resource.Id.topicSetsCompletionBar);
		}

		/// <summary>
		/// Resets every part of the row on each call, so a reused row carries nothing over. The
		/// flags default to an icon, no arrow, no new-topic badge and no completion bar.
		/// </summary>
		public void UpdateViewContent(BaseStyles styles, string title, bool hasImage = true, bool hasArrow = false, bool hasNewTopicIcon = false, TopicCompletionViewModel topicCompletionVM = null)
		{
			UpdateBackgroundColor(styles);
			IconImageView.Visibility = 		(hasImage)			? ViewStates.Visible		: ViewStates.Gone;
			_titleTextView.Text = 			title;
			// The title grows from 20sp to 25sp when there is no icon.
			_titleTextView.SetTextSize(ComplexUnitType.Sp, hasImage ? 20 : 25);
			_titleTextView.SetTextColor(	styles.ColorMenuText.GetValue());
			_arrowIconImageView.Visibility=	(hasArrow)			? ViewStates.Visible		: ViewStates.Gone;

			// Hidden first so that a row which showed the badge before loses it when
			// hasNewTopicIcon is false.
			_newTopicIconImageView.Visibility = ViewStates.Gone;
			if (hasNewTopicIcon) 
			{
				_newTopicIconImageView.Visibility = ViewStates.Visible;
				int imageId = LocalizationHelper.GetNewTopicImageResourceId();
				_newTopicIconImageView.SetImageResource(imageId);
			}

			// The arrow image follows reading direction and points left for right-to-left
			// languages. It is set even when the arrow is hidden.
			int iconResId = Resource.Drawable.ic_arrow_right;

			if (LocalizationHelper.IsRTL(null))
			{
				iconResId = Resource.Drawable.ic_arrow_left;
			}

			_arrowIconImageView.SetImageResource(iconResId);

			// With a view model, the bar shows completed, attempted and not-started level counts;
			// without one, it is removed from layout.
			if (topicCompletionVM != null)
			{
				_topicsCompletionBar.Visibility = ViewStates.Visible;
				_topicsCompletionBar.InitCompletionView(topicCompletionVM.CompletedLevels, topicCompletionVM.AttemptedLevels, topicCompletionVM.NotStartedLevels);
			}
			else
			{
				_topicsCompletionBar.Visibility = ViewStates.Gone;
			}
		}

		public void UpdateNewChallengeCount(int challengeCount)
		{
			// The badge is shown only for a positive count. The text is still set, so a count of 0
			// hides the badge while it holds "0".
			_challengeCountView.Visibility = (challengeCount > 0) ? ViewStates.Visible : ViewStates.Gone;
			_challengeCountTextView.Text = challengeCount.ToString ();
		}

		/// <summary>
		/// Maps the style's primary color to a row background drawable. Accent1 and any color not
		/// listed both give the red background, so the starting -1 is never used.
		/// </summary>
		private void UpdateBackgroundColor(BaseStyles styles)
		{
			int backgroundId = -1;
			switch (styles.PrimaryName) {
			case ColorName.Accent1:
				backgroundId = Resource.Drawable.bk_settings_item_red;
				break;
			case ColorName.Extended1:
				backgroundId = Resource.Drawable.bk_settings_item_yellow;
				break;
			case ColorName.FAImportance1:
				backgroundId = Resource.Drawable.bk_settings_item_purple_lite;
				break;
			case ColorName.FAImportance2:
				backgroundId = Resource.Drawable.bk_settings_item_purple;
				break;
			case ColorName.Main1:
				backgroundId = Resource.Drawable.bk_settings_item_blue;
				break;
			default:
				backgroundId = Resource.Drawable.bk_settings_item_red;
				break;
			}
		
			this.SetBackgroundResource (backgroundId);
		}
	}
}
