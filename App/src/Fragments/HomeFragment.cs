/*
 * Runs a home screen with two tabs. A button bar swaps the two tab fragments into one container,
 * and the header buttons (profile, share, language, about, Facebook) open other screens. The
 * constructor creates the view model, styles and config. OnCreate builds the tab fragments and
 * restores the saved page. OnCreateView finds and styles the views, then shows that page.
 * RegisterUIEventListeners wires button clicks and the tab fragments' tap events to handlers,
 * which mostly run HomeViewModel navigation commands. _currentPage is the state these parts share:
 * the display methods set it, UpdateButtonState styles the tab buttons from it, and
 * OnSaveInstanceState stores it. OnCreate has to run before OnCreateView and listener
 * registration, because both use the tab fragments it creates.
 */
using System;
using App.Activities;
using App.Core;
using App.Core.Comm;
using App.Core.Debug;
using App.Core.Helpers;
using App.Core.Styles;
using App.Core.ViewModel;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using App.Views;

namespace App.Fragments
{
	public class HomeFragment : BaseFragment
	{
		/// <summary>
		/// Page keys are saved in the instance state bundle, so their values must stay stable.
		/// </summary>
		const int CURRENT_PAGE_FIRST_TAB_KEY = 0;
		const int CURRENT_PAGE_SECOND_TAB_KEY = 1;

		const string CURRENT_PAGE_KEY = "current_page";

		/// <summary>
		/// Holds one of the two page keys. Only DisplayFirstTabContent, DisplaySecondTabContent and
		/// the restore in OnCreate write it, and UpdateButtonState reads it.
		/// </summary>
		int _currentPage = 0;

		/// <summary>
		/// These instances are created in OnCreate and reused on every tab switch, so each keeps
		/// its own state while the other tab is showing.
		/// </summary>
		HomeFirstTabFragment _firstTabFragment;
		HomeSecondTabFragment _secondTabFragment;

		BaseButton _firstTabButton;
		BaseButton _secondTabButton;

		ImageButton _profileButton;
		ImageButton _shareButton;

		Button _changeLanguageButton;
		RelativeLayout _aboutButton;
		ImageView _footerArrow;
		ImageView _facebookButton;

		/// <summary>
		/// Read only by the Facebook handler, which opens its FacebookUrl.
		/// </summary>
		protected IConfigApi _config;

		/// <summary>
		/// The 'as' cast yields null if _viewModelBase holds another type. The handlers below call
		/// commands on the result without checking, so the cast must succeed.
		/// </summary>
		public HomeViewModel HomeViewModel
		{
			get { return _viewModelBase as HomeViewModel; }
		}

		protected override int LayoutResource
		{
			get
			{
				return Resource.Layout.home;
			}
		}

		/// <summary>
		/// The view model and styles are created here, before OnCreate, so they exist before any
		/// view code runs.
		/// </summary>
		public HomeFragment()
		{
			_viewModelBase = new HomeViewModel();
			_baseStyles = BaseStyles.GetHomeSchema();

			// The config is resolved once per fragment instance and kept for later clicks.
			this._config = Ixsavik.Config.Instance<IConfigApi>();
		}

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			// Tab fragments are rebuilt on every OnCreate, even after a restore, and Replace swaps
			// them into the container.
			_firstTabFragment = new HomeFirstTabFragment();
			_secondTabFragment = new HomeSecondTabFragment();

			// GetInt returns 0 for a missing key, which is the first tab.
			if (savedInstanceState != null)
				_currentPage = savedInstanceState.GetInt(CURRENT_PAGE_KEY);
			else
				_currentPage = CURRENT_PAGE_FIRST_TAB_KEY;
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// Every FindViewById below assumes this view contains the home layout ids. A missing
			// id gives null, and the setters that follow would then fail.
			var view = base.OnCreateView(inflater, container, savedInstanceState);

			_firstTabButton = view.FindViewById<BaseButton>(Resource.Id.homeFirstTabButton);
            _firstTabButton.Text = TogetherStrings.Localize("HomeFirstTab").ToUpper();
			
			_secondTabButton = view.FindViewById<BaseButton>(Resource.Id.homeSecondTabButton);
            _secondTabButton.Text = TogetherStrings.Localize("HomeSecondTab").ToUpper();
			
			_profileButton = view.FindViewById<ImageButton>(Resource.Id.homeProfileButton);
			_shareButton = view.FindViewById<ImageButton>(Resource.Id.homeShareButton);
			_aboutButton = view.FindViewById<RelativeLayout>(Resource.Id.homeAboutContainerLayout);
			_changeLanguageButton = view.FindViewById<Button>(Resource.Id.homeChangeLanguageButton);
			_changeLanguageButton.SetBackgroundColor(_baseStyles.ColorHeaderBackground.GetValue());
			_changeLanguageButton.SetTextColor(_baseStyles.ColorHeaderText.GetValue());

			var aboutTextView = view.FindViewById<BaseTextView>(Resource.Id.homeAboutTextView);
			aboutTextView.SetTextColor(_baseStyles.ColorText.GetValue());
			aboutTextView.Text = TogetherStrings.Localize("HomeButtonAbout");

			_facebookButton = view.FindViewById<ImageView>(Resource.Id.homeFacebookImageView);

			// The arrow points in the reading direction: left in right-to-left locales, right
			// otherwise.
			int arrowResource = LocalizationHelper.IsRTL(null) ? Resource.Drawable.arrow_left_blue : Resource.Drawable.arrow_right_blue;
			
			_footerArrow = view.FindViewById<ImageView>(Resource.Id.homeAboutArrow);
			_footerArrow.SetImageResource(arrowResource);

			// Styles
			this.InitBaseStyles();

			// This runs after the tab buttons are looked up, because the display methods call
			// UpdateButtonState, which styles those buttons. Any saved value other than the first
			// key shows the second tab.
			if (_currentPage == CURRENT_PAGE_FIRST_TAB_KEY)
				DisplayFirstTabContent();
			else
				DisplaySecondTabContent();

			return view;
		}

		public override void OnSaveInstanceState(Bundle outState)
		{
			base.OnSaveInstanceState(outState);

			// OnCreate reads this value back under the same key.
			outState.PutInt(CURRENT_PAGE_KEY, _currentPage);
		}

		#region Listeners

		public override void RegisterUIEventListeners()
		{
			base.RegisterUIEventListeners();

			// Each subscription here has a matching removal in UnRegisterUIEventListeners. A
			// handler added twice without a removal would run twice per click.
			_firstTabButton.Click += this._firstTabButton_Click;
			_secondTabButton.Click += this._secondTabButton_Click;

			_profileButton.Click += this._profileButton_Click;
			_shareButton.Click += this._shareButton_Click;

			// The tab fragments outlive tab switches, so their events are unhooked in the same set
			// in UnRegisterUIEventListeners.
			this._firstTabFragment.TopicQuizButtonTapped += this._topicQuizButton_Click;
			this._firstTabFragment.BattleModeButtonTapped += this._battleModeButton_Click;
			this._firstTabFragment.ContributeButtonTapped += this._contributeButton_Click;
			this._firstTabFragment.FavoriteFurtherInfosButtonTapped += this._favoriteFurtherInfosButton_Click;
			this._firstTabFragment.RankingButtonTapped += this._rankingButton_Click;

			this._secondTabFragment.UsefulLinksButtonTapped += this._usefulLinksButton_Click;
			this._secondTabFragment.TamaVideoButtonTapped += this._tamaVideoButton_Click;
			this._secondTabFragment.NewsButtonTapped += this._newsButton_Click;

			// The language button's text is set in SetChangeLanguageText; this only wires its
			// click to the language command.
			_changeLanguageButton.Click += this._changeLanguageButton_Click;
			_aboutButton.Click += this._aboutButton_Click;

			_facebookButton.Click += this.facebookImageView_Click;
		}

		public override void UnRegisterUIEventListeners()
		{
			base.UnRegisterUIEventListeners();

			_firstTabButton.Click -= this._firstTabButton_Click;
			_secondTabButton.Click -= this._secondTabButton_Click;

			_profileButton.Click -= this._profileButton_Click;
			_shareButton.Click -= this._shareButton_Click;

			this._firstTabFragment.TopicQuizButtonTapped -= this._topicQuizButton_Click;
			this._firstTabFragment.BattleModeButtonTapped -= this._battleModeButton_Click;
			this._firstTabFragment.ContributeButtonTapped -= this._contributeButton_Click;
			this._firstTabFragment.FavoriteFurtherInfosButtonTapped -= this._favoriteFurtherInfosButton_Click;
			this._firstTabFragment.RankingButtonTapped -= this._rankingButton_Click;

			this._secondTabFragment.UsefulLinksButtonTapped -= this._usefulLinksButton_Click;
			this._secondTabFragment.TamaVideoButtonTapped -= this._tamaVideoButton_Click;
			this._secondTabFragment.NewsButtonTapped -= this._newsButton_Click;

			_changeLanguageButton.Click -= this._changeLanguageButton_Click;
			_aboutButton.Click -= this._aboutButton_Click;

			_facebookButton.Click -= this.facebookImageView_Click;
		}

		#endregion

		public override void OnResume()
		{
			base.OnResume();

			// Analytics track
			Core.AnalyticsHelper.Instance.SendView("Start");

			// Refreshed on every resume so the challenge count and header user follow changes made
			// elsewhere.
			_firstTabFragment.NewChallengeCount = HomeViewModel.NewChallengeCount;
			View.FindViewById<HomeHeader>(Resource.Id.HomeHeaderLayout).SetUser(this._viewModelBase.CurrentUser);
		}

		protected override void ViewModelToView()
		{
			// Without a view model there is no language string to show, so the button text is left
			// unchanged.
			if (_viewModelBase == null)
				return;

			SetChangeLanguageText();
		}

		void SetChangeLanguageText()
		{
			// Set change language text
			var languageStr = HomeViewModel.LanguageStr;
			var changeLanguageStr = TogetherStrings.Localize("LanguageSelectionButton");

			// For example, "ENGLISH - CHANGE" makes formatStart 10, so only "CHANGE" is bold. The
			// arithmetic assumes ToUpper keeps the string length the same.
			var fullString = string.Format("{0} - {1}", languageStr, changeLanguageStr).ToUpper();

			int fullStringLength = fullString.Length;
			// Uses the localized string's own length. The bold range therefore always ends at the
			// end of fullString, whatever the language label is.
			int changeStringLength = changeLanguageStr.Length;
			int formatStart = fullStringLength - changeStringLength;

			var spannableString = new SpannableStringBuilder(fullString);
			// ExclusiveExclusive stops the bold span from spreading to text inserted at its edges.
			spannableString.SetSpan(new StyleSpan(TypefaceStyle.Bold), formatStart, fullStringLength, SpanTypes.ExclusiveExclusive);
			_changeLanguageButton.TextFormatted = spannableString;
		}

		void DisplayFirstTabContent()
		{
			try
			{
				// Exceptions thrown by the fragment transaction are logged rather than thrown, and
				// the page and buttons then stay as they were.
				FragmentTransaction fragmentTransaction = this.ChildFragmentManager.BeginTransaction();
				// Replace removes whatever fragment is in the container and adds the first tab
				// fragment.
				fragmentTransaction.Replace(Resource.Id.homeTabContainerLayout, _firstTabFragment);
				// Commit schedules the transaction, so the new tab content appears after this
				// method returns. The button state below is updated at once.
				fragmentTransaction.Commit();

				// The page is saved only after the commit call returns, so a failed switch does
				// not change the saved tab.
				_currentPage = CURRENT_PAGE_FIRST_TAB_KEY;

				UpdateButtonState();
			}
			catch (Exception ex)
			{
				Log.Report(ex);
			}
		}

		void DisplaySecondTabContent()
		{
			try
			{
				FragmentTransaction fragmentTransaction = this.ChildFragmentManager.BeginTransaction();
				fragmentTransaction.Replace(Resource.Id.homeTabContainerLayout, _secondTabFragment);
				fragmentTransaction.Commit();

				_currentPage = CURRENT_PAGE_SECOND_TAB_KEY;

				UpdateButtonState();
			}
			catch (Exception ex)
			{
				Log.Report(ex);
			}
		}

		/// <summary>
		/// The selected tab gets a left or right selected drawable with white text. The other tab
		/// gets a flat light colour with dark gray text, so the pair looks like one segmented
		/// control.
		/// </summary>
		void UpdateButtonState()
		{
			// Any page value other than the two keys leaves both buttons unstyled.
			switch (_currentPage)
			{
				// First tab
				case CURRENT_PAGE_FIRST_TAB_KEY:

					_firstTabButton.SetBackgroundResource(Resource.Drawable.background_button_left_selected);
					_firstTabButton.SetTextColor(Android.Graphics.Color.White);

					// The unselected background is a plain colour rather than a drawable, which
					// replaces any selected drawable set earlier.
					_secondTabButton.SetBackgroundColor(Resources.GetColor(Resource.Color.common_app_bg_light_gradient));
					_secondTabButton.SetTextColor(Android.Graphics.Color.DarkGray);
					break;

				// Second tab
				case CURRENT_PAGE_SECOND_TAB_KEY:

					_firstTabButton.SetBackgroundColor(Resources.GetColor(Resource.Color.common_app_bg_light_gradient));
					_firstTabButton.SetTextColor(Android.Graphics.Color.DarkGray);

					_secondTabButton.SetBackgroundResource(Resource.Drawable.background_button_right_selected);
					_secondTabButton.SetTextColor(Android.Graphics.Color.White);
					break;
			}
		}

		#region Actions

		void _firstTabButton_Click(object sender, EventArgs e)
		{
			DisplayFirstTabContent();
		}

		void _secondTabButton_Click(object sender, EventArgs e)
		{
			DisplaySecondTabContent();
		}

		void _aboutButton_Click(object sender, EventArgs e)
		{
			// Like most handlers here, navigation goes through a view model command, not a direct
			// activity start.
			HomeViewModel.NavigateToAboutCommand.Execute(null);
		}

		void _shareButton_Click(object sender, EventArgs e)
		{
			// Analytics track
			Core.AnalyticsHelper.Instance.SendView("Share", "ShareTheApp");

			// ActionSend with text/plain lets the system offer any app that accepts shared text.
			// The localized default message is the body.
			var intent = new Intent(Intent.ActionSend);
			intent.SetType("text/plain");
			intent.PutExtra(Intent.ExtraText, TogetherStrings.Localize("SocialMessageDefault"));
			StartActivity(intent);
		}

		// Access from first tab
		void _contributeButton_Click(object sender, EventArgs e)
		{
			HomeViewModel.NavigateToContributeCommand.Execute(null);
		}

		void _topicQuizButton_Click(object sender, EventArgs e)
		{
			HomeViewModel.NavigateToTopicsCommand.Execute(null);
		}

		void _battleModeButton_Click(object sender, EventArgs e)
		{
			// Battle mode opens its activity directly with an Intent, because it has to pass
			// extras.
			var intent = new Intent(this.Activity, typeof(BattleHomeActivity));
			// Both extras are read by BattleHomeActivity; the challenge entry sets both to true.
			intent.PutExtra("ShouldScrollToChallengesList", false);
			intent.PutExtra("BattleHomeIsChallenge", false);
			this.Activity.StartActivity(intent);
		}

		void _rankingButton_Click(object sender, EventArgs e)
		{
			HomeViewModel.NavigateToRankingCommand.Execute(null);
		}

		// Access from second tab
		void _newsButton_Click(object sender, EventArgs e)
		{
			HomeViewModel.NavigateToNewsCommand.Execute(null);
		}

		void _favoriteFurtherInfosButton_Click(object sender, EventArgs e)
		{
			HomeViewModel.NavigateToFavoriteFurtherInfosCommand.Execute(null);
		}

		void _usefulLinksButton_Click(object sender, EventArgs e)
		{
			HomeViewModel.NavigateToUsefulLinksCommand.Execute(null);
		}

		void _tamaVideoButton_Click(object sender, EventArgs e)
		{
			HomeViewModel.NavigateToTamaVideosCommand.Execute(null);
		}

		void _challengeModeButton_Click(object sender, EventArgs e)
		{
			// Same target as battle mode, but both flags are true, so the activity opens in
			// challenge mode scrolled to the challenges list.
			var intent = new Intent(this.Activity, typeof(BattleHomeActivity));
			intent.PutExtra("ShouldScrollToChallengesList", true);
			intent.PutExtra("BattleHomeIsChallenge", true);
			this.Activity.StartActivity(intent);
		}

		void _profileButton_Click(object sender, EventArgs e)
		{
			// Opens the profile by activity type, with no extras and no view model command.
			this.Activity.StartActivity(typeof(ProfileActivity));
		}

		void _changeLanguageButton_Click(object sender, EventArgs e)
		{
			// The chosen language comes back through the view model. ViewModelToView then rebuilds
			// the button text with SetChangeLanguageText.
			HomeViewModel.NavigateToChangeLanguageCommand.Execute(null);
		}

		#endregion

		private void facebookImageView_Click(object sender, EventArgs e)
		{
			var currentLanguage = Ixsavik.Language.Locale.Instance.CultureInfo.Name;

			// Analytics track
			Core.AnalyticsHelper.Instance.SendView("Facebook");

			// The link comes from configuration rather than from the current language read above.
			ExternalWebHelper.OpenUrl(this.Activity, this._config.FacebookUrl);
		}
	}
}
