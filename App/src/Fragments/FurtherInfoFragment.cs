/*
 * Shows the explanation for an answered question: the question, the correct answer, feedback with
 * a correct or wrong bullet, optional body text, and buttons for source, share, favourite toggle
 * and next question. It does not build its own view model. The constructor reads the view model
 * and styles from FragmentCache under keys defined on FurtherInfoDialogFragment, so they must be
 * saved there before construction, and a missing view model throws. Texts and visibility are set
 * once in OnCreateView, and colors and button icons are set in InitBaseStyles. Only the favourite
 * icon and label change afterwards, on IsFavorite notifications. Clicks are forwarded to view
 * model methods or its ToggleFavoriteCommand.
 */
using System;
using System.ComponentModel;

using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

using Ixsavik.Toolkit;
using Ixsavik.Language;


using App.Views;
using App.Core.ViewModel;
using Android.Support.V4.Content;

namespace App.Fragments
{
	public class FurtherInfoFragment: BaseFragment
	{
		private View _headerView;

		private ImageView _userAnswerIcon;
		private TextView _feedbackView;
		private TextView _questionView;
		private TextView _titleView;
		private TextView _bodyView;
		private View _bottomZoneSeparator;

		private NormalButton _sourceButton;
		private NormalButton _shareButton;
		private NormalButton _toggleFavoriteButton;

		private View _nextQuestionButtonTopLine;
		private NormalButton _nextQuestionButton;

		#region Constant
		protected const int BUTTONS_INTER_MARGIN = 10;
		#endregion

		#region Properties
		/// <summary>
		/// Returns null if _viewModelBase is not a FurtherInfoViewModel, but the constructor throws
		/// before that state can remain.
		/// </summary>
		public FurtherInfoViewModel FurtherInfoViewModel
		{
			get { return _viewModelBase as FurtherInfoViewModel; }
		}
		#endregion

		#region Factory methods
		public static FurtherInfoFragment NewInstance()
		{
			return new FurtherInfoFragment();
		}
		#endregion

		public FurtherInfoFragment()
		{
			// The as cast gives null both when nothing was stored under the key and when the
			// stored object is of another type; either case reaches the exception below.
			_viewModelBase = FragmentCache.Instance.GetFragmentParameter(FurtherInfoDialogFragment.FURTHER_INFO_VIEW_MODEL_KEY) as FurtherInfoViewModel;

			if (_viewModelBase == null)
			{
				throw new FragmentsViewModelException(typeof(FurtherInfoFragment).Name);
			}

			// The styles come from the same cache, and this value is not checked here.
			_baseStyles = FragmentCache.Instance.GetFragmentParameter(FurtherInfoDialogFragment.BASE_STYLES_KEY) as App.Core.Styles.BaseStyles;
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = base.OnCreateView(inflater, container, savedInstanceState);

			#region inflate xml UI

			_headerView = view.FindViewById<View>(Resource.Id.header);

			_userAnswerIcon = view.FindViewById<ImageView>(Resource.Id.bullet);
			_feedbackView = view.FindViewById<TextView>(Resource.Id.feedback);
			_questionView = view.FindViewById<TextView>(Resource.Id.question);
			_titleView = view.FindViewById<TextView>(Resource.Id.title);
			_bodyView = view.FindViewById<TextView>(Resource.Id.body);
			_bottomZoneSeparator = view.FindViewById<View>(Resource.Id.bottomZoneSeparator);

			_sourceButton = view.FindViewById<NormalButton>(Resource.Id.sourceButton);
			_shareButton = view.FindViewById<NormalButton>(Resource.Id.shareButton);
			_toggleFavoriteButton = view.FindViewById<NormalButton>(Resource.Id.toggleFavoriteButton);

			_nextQuestionButtonTopLine = view.FindViewById<View>(Resource.Id.nextQuestionButtonTopLine);
			_nextQuestionButton = view.FindViewById<NormalButton>(Resource.Id.nextQuestionButton);

			// These button texts are read once; only the favourite label is re-read later, in
			// UpdateIsFavorite.
			_sourceButton.Text = FurtherInfoViewModel.SourceButtonText;
			_shareButton.Text = FurtherInfoViewModel.ShareButtonText;
			_toggleFavoriteButton.Text = FurtherInfoViewModel.ToggleFavoriteButtonText;
			_nextQuestionButton.Text = FurtherInfoViewModel.MainButtonText;

			_questionView.Text = FurtherInfoViewModel.QuestionStr;
			_titleView.Text = FurtherInfoViewModel.CorrectAnswer;
			_bodyView.Text = FurtherInfoViewModel.FurtherInfoText;
			_feedbackView.Text = FurtherInfoViewModel.FeedbackText;

			// For example, UserAnswerIsCorrect true shows BulletCorrect and false shows
			// BulletWrong.
			var userAnswerBulletResourceId = FurtherInfoViewModel.UserAnswerIsCorrect ? Resource.Drawable.BulletCorrect : Resource.Drawable.BulletWrong;
			_userAnswerIcon.SetImageResource(userAnswerBulletResourceId);

			// Gone rather than Invisible, so a hidden body takes no space in the layout.
			_bodyView.Visibility = FurtherInfoViewModel.ShowText ? ViewStates.Visible : ViewStates.Gone;

			// When there is no link the source button is hidden, and InitBaseStyles then skips
			// giving it an icon.
			_sourceButton.Visibility = FurtherInfoViewModel.ShowLinkButton ? ViewStates.Visible : ViewStates.Gone;

			#endregion

			return view;
		}

		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnViewCreated (view, savedInstanceState);

			// Called here rather than in OnCreateView because InitBaseStyles uses the fragment's
			// View property, which Android sets only after OnCreateView has returned.
			InitBaseStyles();
		}

		public override void InitBaseStyles()
		{
			base.InitBaseStyles();

			// Layout background
			View.SetBackgroundColor (_baseStyles.Shade1.GetValue());
			// The header uses a different shade (Shade2) from the rest of the layout (Shade1) so
			// it stands out.
			_headerView.SetBackgroundColor (_baseStyles.Shade2.GetValue());

			// Main buttons
			_sourceButton.SetColors(_baseStyles);
			// All four buttons take their colors from the same style set, so the dark-text checks
			// below follow those colors.
			_shareButton.SetColors(_baseStyles);
			_toggleFavoriteButton.SetColors(_baseStyles);
			_nextQuestionButton.SetColors(_baseStyles);

			// Text colors
			_feedbackView.SetTextColor(_baseStyles.ColorTextOverDark.GetValue());
			// The question uses the Expose1 accent, while the feedback, title and body use the
			// color meant for text over a dark background.
			_questionView.SetTextColor(_baseStyles.Expose1.GetValue());
			_titleView.SetTextColor(_baseStyles.ColorTextOverDark.GetValue());
			_bodyView.SetTextColor(_baseStyles.ColorTextOverDark.GetValue());
			// The bottom separator and the line above the next-question button share the line
			// color.
			_bottomZoneSeparator.SetBackgroundColor (_baseStyles.ColorBackgroundLine.GetValue());
			_nextQuestionButtonTopLine.SetBackgroundColor (_baseStyles.ColorBackgroundLine.GetValue());

			//Icons
			if (FurtherInfoViewModel.ShowLinkButton) {
				// Each icon comes in two variants: the Dark drawable when the button draws dark
				// text, the Pure one otherwise, so the icon matches the label color.
				var linkButtonDrawableResId = _sourceButton.IsButtonDarkText(_baseStyles) ? Resource.Drawable.ButtonLinkDark : Resource.Drawable.ButtonLinkPure;
				// The Relative setter places the drawable in the start slot, which is the left
				// side in left-to-right layouts and the right side in right-to-left ones.
				_sourceButton.SetCompoundDrawablesRelativeWithIntrinsicBounds (ContextCompat.GetDrawable (Activity, linkButtonDrawableResId), null, null, null);
			}

			var shareButtonDrawableResId = _shareButton.IsButtonDarkText(_baseStyles) ? Resource.Drawable.ButtonCaptureDark : Resource.Drawable.ButtonCapturePure;
			_shareButton.SetCompoundDrawablesRelativeWithIntrinsicBounds (ContextCompat.GetDrawable (Activity, shareButtonDrawableResId), null, null, null);

			var toggleFavoriteButtonDrawableResId = _toggleFavoriteButton.IsButtonDarkText(_baseStyles) ? Resource.Drawable.ButtonFavoriteDark : Resource.Drawable.ButtonFavoritePure;
			// This always sets the favourite variant; UpdateIsFavorite is what switches between
			// the favourite and unfavourite icons according to IsFavorite.
			_toggleFavoriteButton.SetCompoundDrawablesRelativeWithIntrinsicBounds (ContextCompat.GetDrawable (Activity, toggleFavoriteButtonDrawableResId), null, null, null);

			var nextQuestionButtonDrawableResId = _nextQuestionButton.IsButtonDarkText(_baseStyles) ? Resource.Drawable.ButtonNextArrowDark : Resource.Drawable.ButtonNextArrowPure;
			// The next-question arrow goes in the end slot, so it follows the label text instead
			// of preceding it.
			_nextQuestionButton.SetCompoundDrawablesRelativeWithIntrinsicBounds (null, null, ContextCompat.GetDrawable (Activity, nextQuestionButtonDrawableResId), null);
		}

		public override void RegisterUIEventListeners()
		{
			base.RegisterUIEventListeners();

			_shareButton.Click += OnClickShare;
			_toggleFavoriteButton.Click += OnClickToggleFavorite;
			_nextQuestionButton.Click += OnClickNextQuestion;

			// The source button is subscribed only when it was found, and
			// UnRegisterUIEventListeners applies the same check so adds and removes stay paired.
			if (_sourceButton != null)
			{
				_sourceButton.Click += OnClickSource;
			}
		}

		protected override void ViewModelToView()
		{
			base.ViewModelToView();

			// After the base update, the favourite icon and label are brought in line with the
			// view model's current IsFavorite value.
			UpdateIsFavorite();
		}

		public override void UnRegisterUIEventListeners()
		{
			base.UnRegisterUIEventListeners();

			_shareButton.Click -= OnClickShare;
			_toggleFavoriteButton.Click -= OnClickToggleFavorite;
			_nextQuestionButton.Click -= OnClickNextQuestion;

			if (_sourceButton != null)
			{
				_sourceButton.Click -= OnClickSource;
			}
		}

		protected override void HandleViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			base.HandleViewModelPropertyChanged(sender, e);

			switch (e.PropertyName)
			{
				case "IsFavorite":
					UpdateIsFavorite();
					break;
			}
		}

		private void UpdateIsFavorite()
		{
			// IsFavorite true shows ButtonFavorite and false shows ButtonUnfavorite, each in its
			// dark or pure variant chosen as in InitBaseStyles.
			if (FurtherInfoViewModel.IsFavorite)
			{
				var toggleFavoriteButtonDrawableResId = _toggleFavoriteButton.IsButtonDarkText(_baseStyles) ? Resource.Drawable.ButtonFavoriteDark : Resource.Drawable.ButtonFavoritePure;
				_toggleFavoriteButton.SetCompoundDrawablesRelativeWithIntrinsicBounds (ContextCompat.GetDrawable (Activity, toggleFavoriteButtonDrawableResId), null, null, null);
			}
			else
			{
				var toggleFavoriteButtonDrawableResId = _toggleFavoriteButton.IsButtonDarkText(_baseStyles) ? Resource.Drawable.ButtonUnfavoriteDark : Resource.Drawable.ButtonUnfavoritePure;
				_toggleFavoriteButton.SetCompoundDrawablesRelativeWithIntrinsicBounds (ContextCompat.GetDrawable (Activity, toggleFavoriteButtonDrawableResId), null, null, null);
			}

			// The label is re-read because ToggleFavoriteButtonText is the only button text
			// refreshed after creation.
			_toggleFavoriteButton.Text = FurtherInfoViewModel.ToggleFavoriteButtonText;
		}

		#region Click event handlers

		private void OnClickShare(object sender, EventArgs e)
		{
			FurtherInfoViewModel.ShareClicked();
		}

		private void OnClickSource(object sender, EventArgs e)
		{
			FurtherInfoViewModel.SourceClicked();
		}

		private void OnClickToggleFavorite(object sender, EventArgs e)
		{
			// The toggle goes through the view model's command. The icon changes only when the
			// view model raises IsFavorite, not directly from this click.
			FurtherInfoViewModel.ToggleFavoriteCommand.Execute(null);
		}

		private void OnClickNextQuestion(object sender, EventArgs e)
		{
			FurtherInfoViewModel.NextQuestionClicked();
		}

		#endregion

		protected override int LayoutResource => Resource.Layout.FurtherInfo;
	}
}
