/*
 * Lets the user pick the app language from a spinner and save it. The same screen offers a profile
 * button, sharing the app, an about page and a Facebook link. The spinner is filled from the view
 * model's supported languages in ViewModelToView, and each selection writes its index back to the
 * view model and refreshes the spinner's left-to-right or right-to-left background. Save runs the
 * view model's update command, and when the view model raises LanguageIsSet the fragment asks
 * AppController to show the root activity.
 */
using System;
using System.ComponentModel;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.Content;
using Android.Views;
using Android.Widget;
using App.Activities;
using App.Adapters;
using App.Core;
using App.Core.Comm;
using App.Core.Styles;
using App.Core.ViewModel;
using App.Views;
using GalaSoft.MvvmLight.Ioc;
using Ixsavik;
using Ixsavik.Language;

namespace App.Fragments
{
	public class SelectLanguageFragment : BaseFragment
  {
    ImageButton _profileButton;
    ImageButton _shareButton;

    private BaseTextView _languageTitle;
    private Spinner _languageSpinner;
    private NormalButton _saveButton;

    private ProgressBar _progressBar;

    private RelativeLayout _aboutButton;
    private ImageView _facebookButton;
    private ImageView _footerArrow;

    private SelectLanguageViewModel SelectLanguageViewModel
    {
      get { return _viewModelBase as SelectLanguageViewModel; }
    }

    /// <summary>
    /// Configuration source for the Facebook link, resolved once in the constructor.
    /// </summary>
    protected IConfigApi _config;

    public override void OnCreate(Bundle savedInstanceState)
    {
      // The view model is assigned before base.OnCreate, so it already exists when the base
      // class's creation logic runs.
      _viewModelBase = new SelectLanguageViewModel();
      base.OnCreate(savedInstanceState);
    }

    public static SelectLanguageFragment NewInstance()
    {
			return new SelectLanguageFragment(); 
    }

    public SelectLanguageFragment()
		{
			// Styles use a fixed schema; the view model is created in OnCreate, not here.
			_baseStyles = BaseStyles.GetSchema (ColorName.Expose1, ColorName.Primary);
      _config = Config.Instance<IConfigApi>();
    }

    /// <summary>
    /// The header is given the view model's current user. The footer arrow picks its RTL variant
    /// once, from the parameterless IsRTL check, while the spinner background comes from SetRtl
    /// using the view model's language code.
    /// </summary>
    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
      var view = base.OnCreateView(inflater, container, savedInstanceState);

      HomeHeader homeHeader = view.FindViewById<HomeHeader>(Resource.Id.TogetherHeaderFooterLayout);
      homeHeader.SetUser(this.SelectLanguageViewModel.CurrentUser);

      _profileButton = view.FindViewById<ImageButton>(Resource.Id.ProfileChangeButton);
      _shareButton = view.FindViewById<ImageButton>(Resource.Id.ShareButton);

      ViewGroup layout = view.FindViewById<ViewGroup>(Resource.Id.SelectLanguageViewLayout);
      layout.SetBackgroundColor(_baseStyles.ColorBackground.GetValue());

      _languageTitle = view.FindViewById<BaseTextView>(Resource.Id.SelectLanguagePrompt);
      _languageTitle.Text = TogetherStrings.Localize("LanguageSelectionPrompt").ToUpper();

      _languageSpinner = view.FindViewById<Spinner>(Resource.Id.LanguageSpinner);

      _progressBar = view.FindViewById<ProgressBar>(Resource.Id.ProgressBar);

      _saveButton = view.FindViewById<NormalButton>(Resource.Id.SubmitLanguage);
      _saveButton.Text = TogetherStrings.Localize("ProfileEditingButtonSave");
      _saveButton.SetColors(_baseStyles);

      _aboutButton = view.FindViewById<RelativeLayout>(Resource.Id.AboutButton);
      BaseTextView aboutText = view.FindViewById<BaseTextView>(Resource.Id.AboutText);
      aboutText.SetTextColor(_baseStyles.ColorText.GetValue());
      aboutText.Text = TogetherStrings.Localize("HomeButtonAbout");

      _facebookButton = view.FindViewById<ImageView>(Resource.Id.FacebookButton);

      int footerArrowResource = LocalizationHelper.IsRTL() ? Resource.Drawable.metagedecRTL : Resource.Drawable.metagedec;
      _footerArrow = view.FindViewById<ImageView>(Resource.Id.FooterArrow);
      _footerArrow.SetImageResource(footerArrowResource);
      
      SetRtl();
      
      InitBaseStyles();
      return view;
    }

    public override void RegisterUIEventListeners()
    {
      base.RegisterUIEventListeners();
      this._profileButton.Click += HandleProfileButtonClick;
      this._shareButton.Click += HandleShareButtonClick;
      this._languageSpinner.ItemSelected += HandleLanguageItemSelected;
      this._saveButton.Click += HandleSaveButtonClick;
      this._aboutButton.Click += HandleAboutButtonClick;
      this._facebookButton.Click += HandleFacebookClick;
      this.SelectLanguageViewModel.LanguageIsSet += HandleLanguageIsSet;
    }

    public override void UnRegisterUIEventListeners()
    {
      base.UnRegisterUIEventListeners();
      this._profileButton.Click -= HandleProfileButtonClick;
      this._shareButton.Click -= HandleShareButtonClick;
      this._languageSpinner.ItemSelected -= HandleLanguageItemSelected;
      this._saveButton.Click -= HandleSaveButtonClick;
      this._aboutButton.Click -= HandleAboutButtonClick;
      this._facebookButton.Click -= HandleFacebookClick;
      this.SelectLanguageViewModel.LanguageIsSet -= HandleLanguageIsSet;
    }

    public override void OnResume()
    {
      base.OnResume();

      AnalyticsHelper.Instance.SendView("Profile", "SelectLanguage");
    }

    /// <summary>
    /// Builds the spinner adapter from the supported language names and a font loaded from the
    /// app's assets, then selects the view model's current index so the spinner opens on the active
    /// language.
    /// </summary>
    protected override void ViewModelToView()
    {
      base.ViewModelToView();

      var languageArrayAdapter = new SelectLanguageAdapter(
        this.Activity, 
        Resource.Layout.SelectLanguageSpinnerItem, 
        this.SelectLanguageViewModel.SupportedLanguagesStrings, 
        Typeface.CreateFromAsset(Context.Assets, "fonts/srgssrtype_rg.ttf"));

      this._languageSpinner.Adapter = languageArrayAdapter;
      this._languageSpinner.SetSelection(this.SelectLanguageViewModel.SelectedLanguageIndex);
    }

    protected override void HandleViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      base.HandleViewModelPropertyChanged(sender, e);

      // While busy the progress bar shows and the save button is disabled, so a second save cannot
      // start until IsBusy clears.
      if (e.PropertyName == "IsBusy")
      {
        this._progressBar.Visibility = this.SelectLanguageViewModel.IsBusy ? ViewStates.Visible : ViewStates.Gone;
        this._saveButton.Enabled = !this.SelectLanguageViewModel.IsBusy;
      }
    }

    private void HandleProfileButtonClick(object sender, EventArgs e)
    {
      Activity.StartActivity(typeof(ProfileActivity));
    }

    /// <summary>
    /// Logs the share and sends a plain-text share intent carrying the localized default message;
    /// any app that accepts text/plain sends can receive it.
    /// </summary>
    private void HandleShareButtonClick(object sender, EventArgs e)
    {
      AnalyticsHelper.Instance.SendView("Share", "ShareTheApp");

      Intent intent = new Intent(Intent.ActionSend);
      intent.SetType("text/plain");
      intent.PutExtra(Intent.ExtraText, TogetherStrings.Localize("SocialMessageDefault"));
      StartActivity(intent);
    }

    /// <summary>
    /// SetRtl runs after the new index is stored, so it reads the view model's state for the new
    /// selection.
    /// </summary>
    private void HandleLanguageItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
    {
      if (this.SelectLanguageViewModel != null)
      {
        this.SelectLanguageViewModel.SelectedLanguageIndex = e.Position;
        this.SetRtl();
      }
    }

    /// <summary>
    /// Focus is cleared and the keyboard hidden before saving. The update command is also stored as
    /// LoadDataCommand, so anything that later runs LoadDataCommand on this view model repeats the
    /// language update instead of the original load.
    /// </summary>
    private void HandleSaveButtonClick(object sender, EventArgs e)
    {
      View v = Activity.CurrentFocus;

      if (v != null)
      {
        v.ClearFocus();
      }

      Keyboard.HideSoftKeyboard(this.Activity);

      _viewModelBase.LoadDataCommand = SelectLanguageViewModel.UpdateLanguageCommand;
      SelectLanguageViewModel.UpdateLanguageCommand.Execute(null);
    }

    private void HandleAboutButtonClick(Object sender, EventArgs e)
    {
      this.SelectLanguageViewModel.NavigateToAboutCommand.Execute(null);
    }

    /// <summary>
    /// Logs a Facebook view and opens the configured Facebook URL through ExternalWebHelper.
    /// </summary>
    private void HandleFacebookClick(object sender, EventArgs e)
    {
      Locale locale = Ixsavik.Language.Locale.Instance;
      string language = locale.CultureInfo.Name;

      AnalyticsHelper.Instance.SendView("Facebook", null, null);
      ExternalWebHelper.OpenUrl(this.Activity, _config.FacebookUrl);
    }

    /// <summary>
    /// Raised by the view model when the language is set; the root activity is shown from this
    /// fragment's activity.
    /// </summary>
    private void HandleLanguageIsSet(object sender, EventArgs e)
    {
      AppController.Instance.ShowRootActivity(this.Activity);
    }

    protected override int LayoutResource
    {
      get { return Resource.Layout.Language; }
    }

    /// <summary>
    /// Uses the right-to-left spinner drawable when the view model's language code is
    /// right-to-left, and the default drawable otherwise.
    /// </summary>
    private void SetRtl()
    {
      int drawableResourceId = Resource.Drawable.LanguageSpinner;

      if (LocalizationHelper.IsRTL(this.SelectLanguageViewModel.LanguageCode))
      {
        drawableResourceId = Resource.Drawable.LanguageSpinnerRtl;
      }

      this._languageSpinner.Background = ContextCompat.GetDrawable(Activity, drawableResourceId);
    }
  }
}
