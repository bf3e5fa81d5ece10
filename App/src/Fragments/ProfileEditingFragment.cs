/*
 * Edits optional profile data: nationality, zip, birth year and language. ViewModelToView copies
 * values from ProfileEditingViewModel into the view. Changes go back into its
 * AccountUpdateInfoViewModel when the user picks a spinner item or a text field changes focus.
 * Saving runs UpdateAccountCommand, and the view model's property changes then drive the progress
 * bar, the validation message and whether inputs are enabled. OptionalInfosSaved either restarts
 * at the root activity after a language change or finishes the activity.
 */
using System;
using App.Adapters;
using App.Core;
using App.Core.Debug;
using App.Core.Styles;
using App.Core.ViewModel;
using App.Views;
using Android.OS;
using Android.Support.V4.Content;
using Android.App;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.Content.Res;
using GalaSoft.MvvmLight.Messaging;
using Android.Webkit;

namespace App.Fragments
{
	public class ProfileEditingFragment : BaseFragment
    {
		private ScrollView _scrollView;

		private BaseTextView _validationError;

		private BaseTextView _countryTitle;
		private BaseTextView _zipTitle;
		private BaseTextView _birthYearTitle;
		private BaseTextView _languageTitle;

		private Spinner _languageSpinner;
		private Spinner _countrySpinner;

		private BaseEditText _zipTextField;
		private RelativeLayout _zipLayout;
		private BaseEditText _birthYearTextField;
		private Button _saveButton;
		private ProgressBar _progressBar;

		/// <summary>
		/// Direction of the app's current language, taken once at construction and used for the
		/// country spinner only.
		/// </summary>
		private bool _isRTL;

		public ProfileEditingViewModel ProfileEditingViewModel
		{
			// The view model created in the constructor, seen through its concrete type; null if
			// _viewModelBase holds another type.
			get { return _viewModelBase as ProfileEditingViewModel; }
		}

		public ProfileEditingFragment()
		{
			_viewModelBase = new ProfileEditingViewModel();
			_baseStyles = BaseStyles.GetSchema(ColorName.white, ColorName.black);

			_isRTL = LocalizationHelper.IsRTL();
		}

		protected override int LayoutResource
		{
			// Layout id handed to the base class; OnCreateView looks up its fields in the view the
			// base returns.
			get { return Resource.Layout.ProfileEdit; }
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			View view = base.OnCreateView(inflater, container, savedInstanceState);

			_validationError = view.FindViewById<BaseTextView>(Resource.Id.validationError);
			_scrollView = view.FindViewById<ScrollView>(Resource.Id.scrollView);

			_countryTitle = view.FindViewById<BaseTextView>(Resource.Id.profile_edit_country_title);
			_countryTitle.Text = TogetherStrings.Localize("FormLabelNationality");
			_zipTitle = view.FindViewById<BaseTextView>(Resource.Id.profile_edit_zip_title);
			_zipTitle.Text = TogetherStrings.Localize("FormLabelZip");
			_zipTextField = view.FindViewById<BaseEditText>(Resource.Id.profile_edit_zip);
			_countrySpinner = view.FindViewById<Spinner>(Resource.Id.profile_edit_country);
			_birthYearTitle = view.FindViewById<BaseTextView>(Resource.Id.profile_edit_birthyear_title);
			_birthYearTitle.Text = TogetherStrings.Localize("FormLabelBirthyear");
			_birthYearTextField = view.FindViewById<BaseEditText>(Resource.Id.profile_edit_birthyear);
			_languageTitle = view.FindViewById<BaseTextView>(Resource.Id.profile_edit_language_title);
			_languageTitle.Text = TogetherStrings.Localize("FormLabelLanguage");
			_languageSpinner = view.FindViewById<Spinner>(Resource.Id.profile_edit_language);

			_progressBar = view.FindViewById<ProgressBar>(Resource.Id.progressBar);

			_saveButton = view.FindViewById<Button>(Resource.Id.profile_edit_button);
			_saveButton.Text = TogetherStrings.Localize("ProfileEditingButtonSave");

			InitBaseStyles();

			// SetRtl needs the spinners found above, so it runs after the lookups.
			SetRtl();

            return view;
		}

		/// <summary>
		/// The language spinner follows the direction of the language selected in the view model,
		/// so it flips as the user picks another language. The country spinner follows the app's
		/// current direction in _isRTL. Both use the same pair of focus drawables.
		/// </summary>
		private void SetRtl()
		{
			int spinnerLanguageBackgroundDrawable = Resource.Drawable.textbox_get_focus;
			int spinnerLanguageBackgroundDrawableRTL = Resource.Drawable.textbox_get_focus_rtl;

            if (LocalizationHelper.IsRTL(ProfileEditingViewModel.AccountUpdateInfoViewModel.LanguageCode))
            {
                _languageSpinner.Background = ContextCompat.GetDrawable(Activity, spinnerLanguageBackgroundDrawableRTL);
            }
			else
			{
				_languageSpinner.Background = ContextCompat.GetDrawable(Activity, spinnerLanguageBackgroundDrawable);
			}

			if (_isRTL)
			{
				_countrySpinner.Background = ContextCompat.GetDrawable(Activity, spinnerLanguageBackgroundDrawableRTL);
			}
			else
			{
				_countrySpinner.Background = ContextCompat.GetDrawable(Activity, spinnerLanguageBackgroundDrawable);
			}
		}

		public override void RegisterUIEventListeners()
		{
			base.RegisterUIEventListeners();

			// Text fields push their value on focus change rather than on each keystroke, so typed
			// text reaches the view model only when focus moves.
			_zipTextField.FocusChange += HandleZipTextChanged;
			_countrySpinner.ItemSelected += HandleCountryItemSelected;
			_birthYearTextField.FocusChange += HandleBirthYearTextChanged;
			_languageSpinner.ItemSelected += HandleLanguageItemSelected;
			_saveButton.Click += HandleSaveButtonClick;
			ProfileEditingViewModel.OptionalInfosSaved += ProfileEditingViewModel_OptionalInfosSaved;
		}

		public override void UnRegisterUIEventListeners()
		{
			base.UnRegisterUIEventListeners();

			_zipTextField.FocusChange -= HandleZipTextChanged;
			_countrySpinner.ItemSelected -= HandleCountryItemSelected;
			_birthYearTextField.FocusChange -= HandleBirthYearTextChanged;
			_languageSpinner.ItemSelected -= HandleLanguageItemSelected;
			_saveButton.Click -= HandleSaveButtonClick;
			ProfileEditingViewModel.OptionalInfosSaved -= ProfileEditingViewModel_OptionalInfosSaved;
		}

		public override void OnResume()
		{
			base.OnResume();

            AnalyticsHelper.Instance.SendView("Profile", "Edit");
		}

		protected override void ViewModelToView()
		{
			base.ViewModelToView();

			if (ProfileEditingViewModel == null)
			{
				return;
			}

			// Adapters are rebuilt from the view model's lists, and the selections are restored
			// from its indices, so the spinners show the stored profile values.
			_countrySpinner.Adapter = new ArrayAdapter<string>(Activity, Resource.Layout.SpinnerItem, ProfileEditingViewModel.AccountUpdateInfoViewModel.SupportedCountries);
			_countrySpinner.SetSelection(ProfileEditingViewModel.AccountUpdateInfoViewModel.CountryIndex);

			_zipTextField.Validator = ProfileEditingViewModel.AccountUpdateInfoViewModel.ZipValidator;

			_birthYearTextField.Validator = ProfileEditingViewModel.AccountUpdateInfoViewModel.BirthyearValidator;
				
			_languageSpinner.Adapter = new ArrayAdapter<string>(Activity, Resource.Layout.SpinnerItem, ProfileEditingViewModel.AccountUpdateInfoViewModel.SupportedLanguages);
			_languageSpinner.SetSelection(ProfileEditingViewModel.AccountUpdateInfoViewModel.SelectedLanguageIndex);
		}

		private void HandleCountryItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
		{
			if (ProfileEditingViewModel != null)
			{
				ProfileEditingViewModel.AccountUpdateInfoViewModel.CountryIndex = e.Position;
			}
		}

		private void HandleBirthYearTextChanged(object sender, View.FocusChangeEventArgs e)
		{
			if (ProfileEditingViewModel != null)
			{
				ProfileEditingViewModel.AccountUpdateInfoViewModel.BirthYear = _birthYearTextField.Text;
			}
		}

		private void HandleLanguageItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
		{
			if (ProfileEditingViewModel != null)
			{
				ProfileEditingViewModel.AccountUpdateInfoViewModel.SelectedLanguageIndex = e.Position;
				// Reapplies the backgrounds so the language spinner matches the newly chosen
				// language's direction.
				SetRtl();
			}
		}

		private void HandleZipTextChanged(object sender, View.FocusChangeEventArgs e)
		{
			if (ProfileEditingViewModel != null)
			{
				ProfileEditingViewModel.AccountUpdateInfoViewModel.Zip = _zipTextField.Text;
			}
		}

		private void HandleSaveButtonClick(object sender, EventArgs e)
		{
			// Clearing focus fires the focused field's FocusChange handler, which copies its
			// pending text into the view model before the update command reads it.
			Android.Views.View viewWithFocus = Activity.CurrentFocus;
			if(viewWithFocus != null)
			{
				viewWithFocus.ClearFocus();
			}
			Keyboard.HideSoftKeyboard(Activity);
			_viewModelBase.LoadDataCommand = ProfileEditingViewModel.UpdateAccountCommand;
			ProfileEditingViewModel.UpdateAccountCommand.Execute(null);
		}

		protected override void HandleViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			base.HandleViewModelPropertyChanged(sender, e);

			// Each handled property returns at once; any other property reaches only the base
			// handler.
			if ("IsBusy" == e.PropertyName)
			{
				_progressBar.Visibility = ProfileEditingViewModel.IsBusy ? ViewStates.Visible : ViewStates.Gone;
				return;
			}

			if ("ValidationError" == e.PropertyName)
			{
				UpdateValidationError();
				return;
			}

			if ("ErrorMessage" == e.PropertyName)
			{
				// While an error message is set, every input and the save button are disabled;
				// clearing the message enables them again.
				if (_viewModelBase.ErrorMessage != null)
				{
					EnableTouch(false);
				}
				else
				{
					EnableTouch(true);
				}
				return;
			}
		}

		private void EnableTouch(Boolean enabled)
		{
			_languageSpinner.Enabled = enabled;
			_countrySpinner.Enabled = enabled;
			_zipTextField.Enabled = enabled;
			_birthYearTextField.Enabled = enabled;
			_saveButton.Enabled = enabled;
		}

		private void UpdateValidationError()
		{
			// Null and empty both hide the message. A non-empty one is shown and the form is
			// scrolled to the top so it is visible. The text is set in both cases.
			if (string.IsNullOrEmpty(ProfileEditingViewModel.ValidationError))
	        {
                _validationError.Visibility = ViewStates.Gone;
            }
            else
            {
                _validationError.Visibility = ViewStates.Visible;
                _scrollView.FullScroll(FocusSearchDirection.Up);
            }

			_validationError.Text = ProfileEditingViewModel.ValidationError;
		}

		private void ProfileEditingViewModel_OptionalInfosSaved(object sender, EventArgs e)
		{
			// A language change restarts at the root activity and clears the flag so the restart
			// happens once; otherwise editing ends by finishing the activity.
			if (AppController.Instance.LanguageHasChanged)
			{
                AppController.Instance.ShowRootActivity(this.Activity);
                AppController.Instance.LanguageHasChanged = false;
            }
			else
			{
				Activity.Finish();
			}
		}
    }
}
