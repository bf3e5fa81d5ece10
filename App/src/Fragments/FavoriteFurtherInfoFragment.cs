/*
 * Shows a favorited question with its topic, answer and further-info text, plus a row of action
 * buttons: open the source link (only when the view model allows it), share as plain text, and
 * toggle the favorite. The view model is not passed in the arguments bundle. NewInstance stores it
 * in FragmentCache, the constructor reads it back, and the constructor throws if nothing of the
 * right type is stored. OnCreateView fills the labels and builds the buttons, the listener methods
 * then attach clicks to those buttons, and an IsFavorite change reported by the view model redraws
 * the toggle button's icon and text.
 */
using System;
using System.ComponentModel;
using App.Core;
using App.Core.Styles;
using App.Core.ViewModel;
using Android.OS;
using Android.Views;
using Android.Widget;
using App.Views;
using Android.Support.V4.Content;
using Android.Graphics.Drawables;
using Android.Content;
using Ixsavik.Toolkit;

namespace App.Fragments
{

    public class FavoriteFurtherInfoFragment : BaseFragment
    {
        private BaseTextView _topicLabelTextView;
        private BaseTextView _questionNameTextView;
        private BaseTextView _questionAnswerTextView;
        private BaseTextView _furtherInfoTextView;
        private LinearLayout _furtherInfoButtonsView;

        private FurtherInfoButton _sourceButton;
        private FurtherInfoButton _shareButton;
        private FurtherInfoButton _toggleFavoriteButton;

        /// <summary>
        /// Applied to both the left and right of each button, so two neighbouring buttons are
        /// separated by twice this value.
        /// </summary>
        protected const int BUTTONS_INTER_MARGIN = 10;

        /// <summary>
        /// Casts the base field with 'as', so it yields null if _viewModelBase holds some other
        /// type.
        /// </summary>
        private FavoriteFurtherInfoViewModel FavoriteFurtherInfoViewModel { get { return _viewModelBase as FavoriteFurtherInfoViewModel; } }

        public static FavoriteFurtherInfoFragment NewInstance(ViewModelBase viewModel)
        {
            // The constructor reads this entry, so it has to be saved before the fragment is
            // constructed. Any constructor call, including one not made through NewInstance, picks
            // up whatever object is stored under this key at that moment.
            FragmentCache.Instance.SaveFragmentParameter("FavoriteFurtherInfoViewModel", viewModel);
            return new FavoriteFurtherInfoFragment { Arguments = new Bundle() };
        }

        public FavoriteFurtherInfoFragment()
        {
            _viewModelBase = FragmentCache.Instance.GetFragmentParameter("FavoriteFurtherInfoViewModel") as FavoriteFurtherInfoViewModel;
            _baseStyles = BaseStyles.GetSchema (ColorName.gradient0First, ColorName.gradient1First);

            // Because the cast uses 'as', both a missing entry and an entry of the wrong type end
            // up here.
            if (_viewModelBase == null)
            {
                throw new FragmentsViewModelException(typeof(FavoriteFurtherInfoFragment).Name);
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);

            // Views
            _topicLabelTextView = view.FindViewById<BaseTextView>(Resource.Id.fragment_favorite_further_info_topic_label);
            _questionNameTextView = view.FindViewById<BaseTextView>(Resource.Id.fragment_favorite_further_info_question_name);
            _questionAnswerTextView = view.FindViewById<BaseTextView>(Resource.Id.fragment_favorite_further_info_question_answer);
            _furtherInfoTextView = view.FindViewById<BaseTextView>(Resource.Id.fragment_favorite_further_info_further_info);
            _furtherInfoButtonsView = view.FindViewById<LinearLayout>(Resource.Id.fragment_favorite_further_info_buttons);

            // View Content
            _topicLabelTextView.Text = FavoriteFurtherInfoViewModel.QuestionTopicName.ToUpper();
            _questionNameTextView.Text = FavoriteFurtherInfoViewModel.QuestionDisplayName;
            _questionAnswerTextView.Text = FavoriteFurtherInfoViewModel.QuestionAnswer;
            _furtherInfoTextView.Text = FavoriteFurtherInfoViewModel.FurtherInfoText;

            SetupFurtherInfoButtonsView();

            InitBaseStyles();

            return view;
        }

        protected void SetupFurtherInfoButtonsView()
        {
            // Icon Drawables
            var sourceIconDrawable = ContextCompat.GetDrawable(Activity, Resource.Drawable.icon_web_bubble);
            var shareIconDrawable = ContextCompat.GetDrawable(Activity, Resource.Drawable.icon_share_iconless);
            var toggleFavoriteIconDrawable = ContextCompat.GetDrawable(Activity, Resource.Drawable.icon_star);

            // Button parameters
            var buttonDrawablePosition = FavoriteFurtherInfoViewModel.ShowLinkButton ? FurtherInfoButton.FurtherInfoButtonDrawablePosition.Top : FurtherInfoButton.FurtherInfoButtonDrawablePosition.Start;
            // Width 0 with weight 1 splits the row equally: a third each for three buttons, or
            // half each for two. This one params object is shared by every button.
            var furtherInfoButtonsViewParams = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.MatchParent, 1.0f);
            furtherInfoButtonsViewParams.SetMargins(BUTTONS_INTER_MARGIN, 0, BUTTONS_INTER_MARGIN, 0);

            // Link Button
            if (FavoriteFurtherInfoViewModel.ShowLinkButton)
            {
                // _sourceButton stays null when the link button is hidden, and both listener
                // methods check for that.
                _sourceButton = new FurtherInfoButton(Activity, buttonDrawablePosition);
                _sourceButton.LayoutParameters = furtherInfoButtonsViewParams;
                _sourceButton.SetupContent(_baseStyles, FavoriteFurtherInfoViewModel.SourceButtonText, sourceIconDrawable);
                _furtherInfoButtonsView.AddView(_sourceButton);
            }

            // Share Button
            _shareButton = new FurtherInfoButton(Activity, buttonDrawablePosition);
            _shareButton.LayoutParameters = furtherInfoButtonsViewParams;
            _shareButton.SetupContent(_baseStyles, FavoriteFurtherInfoViewModel.ShareButtonText, shareIconDrawable);
            _furtherInfoButtonsView.AddView(_shareButton);

            // Toggle Favorite Button
            _toggleFavoriteButton = new FurtherInfoButton(Activity, buttonDrawablePosition);
            _toggleFavoriteButton.LayoutParameters = furtherInfoButtonsViewParams;
            _toggleFavoriteButton.SetupContent(_baseStyles, FavoriteFurtherInfoViewModel.ToggleFavoriteButtonText, toggleFavoriteIconDrawable);
            _furtherInfoButtonsView.AddView(_toggleFavoriteButton);
        }

        public override void RegisterUIEventListeners()
        {
            base.RegisterUIEventListeners();

            // These buttons exist only after SetupFurtherInfoButtonsView has run. Registering
            // before that would dereference null fields.
            _shareButton.Click += OnClickShare;
            _toggleFavoriteButton.Click += OnClickToggleFavorite;

            if (_sourceButton != null)
            {
                _sourceButton.Click += OnClickSource;
            }
        }

        public override void UnRegisterUIEventListeners()
        {
            base.UnRegisterUIEventListeners();

            _shareButton.Click -= OnClickShare;
            _toggleFavoriteButton.Click -= OnClickToggleFavorite;

            if (_sourceButton != null)
            {
                _sourceButton.Click -= OnClickSource;
            }
        }

        protected override void ViewModelToView()
        {
            base.ViewModelToView();
            UpdateIsFavorite();
        }

        public override void OnResume()
        {
            base.OnResume();
            AnalyticsHelper.Instance.SendView("FavoriteFurtherInfo", FavoriteFurtherInfoViewModel.QuestionDisplayName);
        }
        protected override void HandleViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.HandleViewModelPropertyChanged(sender, e);

            switch (e.PropertyName)
            {
                // Only IsFavorite is handled here. Every other property name is left to the base
                // handler.
                case "IsFavorite":
                    UpdateIsFavorite();
                    break;
            }
        }

        private void UpdateIsFavorite()
        {
            // Both drawables are loaded on every update: icon_star when the question is a
            // favorite, and icon_star_iconless when it is not.
            var unfavoriteIconDrawable = ContextCompat.GetDrawable(Activity, Resource.Drawable.icon_star_iconless);
            var favoriteIconDrawable = ContextCompat.GetDrawable(Activity, Resource.Drawable.icon_star);

            _toggleFavoriteButton.SetDrawable(FavoriteFurtherInfoViewModel.IsFavorite ? favoriteIconDrawable : unfavoriteIconDrawable);
            // The label is read again from the view model, so any change to it shows up together
            // with the new icon.
            _toggleFavoriteButton.Text = FavoriteFurtherInfoViewModel.ToggleFavoriteButtonText;
        }

        private void OnClickShare(object sender, EventArgs e)
        {
            // Builds a send intent of type text/plain, with the share text as the body and the
            // question name as the subject. CreateChooser wraps it in a picker titled with the
            // share button text.
            var intent = new Intent(Intent.ActionSend);
            intent.SetType("text/plain");
            intent.PutExtra(Intent.ExtraText, FavoriteFurtherInfoViewModel.ShareContentText);
            intent.PutExtra(Intent.ExtraSubject, FavoriteFurtherInfoViewModel.QuestionDisplayName);
            var shareIntent = Intent.CreateChooser(intent, FavoriteFurtherInfoViewModel.ShareButtonText);
            StartActivity(shareIntent);
        }

        private void OnClickSource(object sender, EventArgs e)
        {
            // A new helper is created on every click, using this fragment's colour schema.
            var webBrowserHelper = new WebBrowserHelper(Activity, _baseStyles);
            webBrowserHelper.OpenUrl(FavoriteFurtherInfoViewModel.FurtherInfoLink);
        }

        private void OnClickToggleFavorite(object sender, EventArgs e)
        {
            // Any change to IsFavorite that results reaches the button through
            // HandleViewModelPropertyChanged, not through this method.
            FavoriteFurtherInfoViewModel.ToggleFavoriteCommand.Execute(null);
        }

        protected override int LayoutResource
        {
            get { return Resource.Layout.fragment_favorite_further_info; }
        }
    }
}
