/*
 * Shows the account-creation options step (nationality, zip code, birth year and language) and
 * keeps these inputs in sync with the AccountCreationInfoViewModel held by a
 * CreateAccountViewModel. OnCreateView finds and localizes the widgets, and ViewModelToView fills
 * the spinners and attaches validators. The registered handlers copy spinner positions on
 * selection, and text-field contents on focus change, back into the view model. The save handler
 * clears focus so the last edited field is copied, then runs SaveOptionInfosCommand. View-model
 * property changes drive the progress bar, the validation label, a messenger scroll request and
 * whether the inputs accept touch.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.App;
using System.ComponentModel;
using Ixsavik.Language;
using App.Core;
using App.Core.Styles;
using GalaSoft.MvvmLight.Messaging;
using App.Core.ViewModel;
using App.Views;

namespace App.Fragments
{

    public class CreateAccountOptionsFragment : BaseFragment
    {
        #region XML Object
        LinearLayout _linearLayout;
        BaseTextView _validationError;
        BaseTextView _hintOptionsDescription;
        BaseTextView _birthYearTitle;
        BaseTextView _languageTitle;
        BaseTextView _countryTitle;
        BaseTextView _zipTitle;
        Button _saveButton;
        Spinner _languageSpinner;
        BaseEditText _zipTextField;
        Spinner _countrySpinner;
        BaseEditText _birthYearTextField;
        ProgressBar _progressBar;

        #endregion
        #region Getters & Setters
        /// <summary>
        /// Typed view of the shared _viewModelBase; the as cast yields null for any other
        /// view-model type, which the input handlers test before writing.
        /// </summary>
        public CreateAccountViewModel CreateAccountViewModel
        {
            get
            {
                return _viewModelBase as CreateAccountViewModel;
            }
        }

        protected override int LayoutResource => Resource.Layout.create_account_options;

        #endregion

        /// <summary>
        /// Each instance creates its own CreateAccountViewModel, so it starts with fresh
        /// account-creation state, and picks the yellow and blue style schema.
        /// </summary>
        public CreateAccountOptionsFragment()
        {
            _viewModelBase = new CreateAccountViewModel();
            _baseStyles = BaseStyles.GetSchema(ColorName.Yellow, ColorName.Blue);
        }
        #region LifeCycle
        /// <summary>
        /// The base OnCreateView inflates LayoutResource, so every lookup below expects an id from
        /// create_account_options. Labels get localized strings here rather than text from the
        /// layout, and InitBaseStyles runs only after every field is assigned.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = base.OnCreateView(inflater, container, savedInstanceState);

            _linearLayout = view.FindViewById<LinearLayout>(Resource.Id.linearLayout);
            _hintOptionsDescription = view.FindViewById<BaseTextView>(Resource.Id.hintOptionsDescription);
            _hintOptionsDescription.Text = TogetherStrings.Localize("RegistrationHintOptionDescription");

            _validationError = view.FindViewById<BaseTextView>(Resource.Id.optionInfosErrorLabel);

            _countryTitle = view.FindViewById<BaseTextView>(Resource.Id.countryTitle);
            _countryTitle.Text = TogetherStrings.Localize("FormLabelNationality");
            _countrySpinner = view.FindViewById<Spinner>(Resource.Id.countrySpinner);

            _zipTitle = view.FindViewById<BaseTextView>(Resource.Id.zipTitle);
            _zipTitle.Text = TogetherStrings.Localize("FormLabelZip");
            _zipTextField = view.FindViewById<BaseEditText>(Resource.Id.zipTextField);

            _birthYearTitle = view.FindViewById<BaseTextView>(Resource.Id.birthYearTitle);
            _birthYearTitle.Text = TogetherStrings.Localize("FormLabelBirthyear");
            _birthYearTextField = view.FindViewById<BaseEditText>(Resource.Id.birthYearTextField);

            _languageTitle = view.FindViewById<BaseTextView>(Resource.Id.languageTitle);
            _languageTitle.Text = TogetherStrings.Localize("FormLabelLanguage");
            _languageSpinner = view.FindViewById<Spinner>(Resource.Id.languageSpinner);

            _progressBar = view.FindViewById<ProgressBar>(Resource.Id.progressBar);

            _saveButton = view.FindViewById<Button>(Resource.Id.optionInfosSaveButton);
            _saveButton.Text = TogetherStrings.Localize("RegistrationButtonContinue");

            InitBaseStyles();
            return view;
        }
        #endregion

        #region MVVM
        /// <summary>
        /// Each subscription has a matching removal in UnRegisterUIEventListeners, and the two
        /// lists must be kept in step.
        /// </summary>
        public override void RegisterUIEventListeners()
        {
            base.RegisterUIEventListeners();
            // Text fields push their value on focus change, whether focus arrives or leaves,
            // rather than on each keystroke, so the view model sees a field's text only after
            // focus moves.
            _birthYearTextField.FocusChange += HandleBirthYearTextChanged;
            _languageSpinner.ItemSelected += HandleLanguageItemSelected;
            _saveButton.Click += HandleSaveButtonClick;
            _zipTextField.FocusChange += HandleZipTextChanged;
            _countrySpinner.ItemSelected += HandleCountryItemSelected;


        }
        public override void UnRegisterUIEventListeners()
        {
            base.UnRegisterUIEventListeners();
            _birthYearTextField.FocusChange -= HandleBirthYearTextChanged;
            _languageSpinner.ItemSelected -= HandleLanguageItemSelected;
            _saveButton.Click -= HandleSaveButtonClick;
            _zipTextField.FocusChange -= HandleZipTextChanged;
            _countrySpinner.ItemSelected -= HandleCountryItemSelected;
        }
        /// <summary>
        /// Returns without touching the widgets when the view model is of another type. Each
        /// adapter is assigned before SetSelection because the index refers to a position in that
        /// adapter's list; a CountryIndex of 2 selects the third entry of SupportedCountries.
        /// </summary>
        protected override void ViewModelToView()
        {
            base.ViewModelToView();
            if (CreateAccountViewModel == null)
            {
                return;
            }

            _countrySpinner.Adapter = new ArrayAdapter<string>(Activity, Resource.Layout.spinner, CreateAccountViewModel.AccountCreationInfoViewModel.SupportedCountries);
            _countrySpinner.SetSelection(CreateAccountViewModel.AccountCreationInfoViewModel.CountryIndex);
            _zipTextField.Validator = CreateAccountViewModel.AccountCreationInfoViewModel.ZipValidator;

            // LanguageCode is set from the current locale's culture name before the language list
            // and its selected index are read.
            CreateAccountViewModel.AccountCreationInfoViewModel.LanguageCode = Locale.Instance.CultureInfo.ToString();
            _languageSpinner.Adapter = new ArrayAdapter<string>(Activity, Resource.Layout.spinner,CreateAccountViewModel.AccountCreationInfoViewModel.SupportedLanguages);
            _languageSpinner.SetSelection(CreateAccountViewModel.AccountCreationInfoViewModel.SelectedLanguageIndex);

            _birthYearTextField.Validator = CreateAccountViewModel.AccountCreationInfoViewModel.BirthyearValidator;

        }
        #endregion
        #region EventListener
        void HandleZipTextChanged(object sender, View.FocusChangeEventArgs e)
        {
            if (CreateAccountViewModel != null)
            {
                CreateAccountViewModel.AccountCreationInfoViewModel.Zip = _zipTextField.Text;
            }
        }

        /// <summary>
        /// e.Position is the zero-based index into the adapter's list and is stored unchanged.
        /// </summary>
        void HandleCountryItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            if (CreateAccountViewModel != null)
            {
                CreateAccountViewModel.AccountCreationInfoViewModel.CountryIndex = e.Position;
            }
        }

        void HandleBirthYearTextChanged(object sender, View.FocusChangeEventArgs e)
        {
            if (CreateAccountViewModel != null)
            {
                CreateAccountViewModel.AccountCreationInfoViewModel.BirthYear = _birthYearTextField.Text;
            }
        }

        void HandleLanguageItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            if (CreateAccountViewModel != null)
            {
                CreateAccountViewModel.AccountCreationInfoViewModel.SelectedLanguageIndex = e.Position;
            }
        }

        /// <summary>
        /// Clearing the current focus raises FocusChange on the focused text field, so a zip code
        /// or birth year still being typed reaches the view model before the command runs.
        /// LoadDataCommand on the shared view model is pointed at SaveOptionInfosCommand before
        /// execution.
        /// </summary>
        private void HandleSaveButtonClick(object sender, EventArgs e)
        {
            View view = Activity.CurrentFocus;
            if (view != null) { view.ClearFocus(); }
            Keyboard.HideSoftKeyboard(Activity);

            _viewModelBase.LoadDataCommand = CreateAccountViewModel.SaveOptionInfosCommand;
            CreateAccountViewModel.SaveOptionInfosCommand.Execute(null);
        }

        /// <summary>
        /// Each recognised property name is handled on its own and returns. IsBusy toggles the
        /// progress bar between visible and gone, and ValidationError refreshes the error label.
        /// </summary>
        protected override void HandleViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.HandleViewModelPropertyChanged(sender, e);
            if (e.PropertyName == "IsBusy")
            {
                _progressBar.Visibility = CreateAccountViewModel.IsBusy ? ViewStates.Visible : ViewStates.Gone;
                return;
            }

            if (e.PropertyName == "ValidationError")
            {
                UpdateValidationError();
                return;
            }

            // A non-null ErrorMessage sends a ScrollInfo on the default messenger and disables the
            // inputs. Once the message is cleared to null, the inputs are enabled again.
            if (e.PropertyName == "ErrorMessage")
            {
                if (_viewModelBase.ErrorMessage != null)
                {
                    var needScrollToInfoBox = new ScrollInfo()
                    {
                        NeedScroll = true
                    };
                    Messenger.Default.Send(needScrollToInfoBox);
                    EnableTouch(false);
                }
                else
                {
                    EnableTouch(true);
                }
            }
        }

        /// <summary>
        /// Switches the save button, both spinners and both text fields together; titles, hint and
        /// the validation label are left as they are.
        /// </summary>
        void EnableTouch(bool enabled)
        {
            _saveButton.Enabled = enabled;
            _languageSpinner.Enabled = enabled;
            _birthYearTextField.Enabled = enabled;
            _zipTextField.Enabled = enabled;
            _countrySpinner.Enabled = enabled;
			
        }
        /// <summary>
        /// Null and empty both hide the label, and any other text shows it and sends a scroll
        /// request. The text is assigned in both branches, so a cleared error also empties the
        /// label.
        /// </summary>
        void UpdateValidationError()
        {
            if (string.IsNullOrEmpty(CreateAccountViewModel.ValidationError))
            {
                _validationError.Visibility = ViewStates.Gone;
            }
            else
            {
                _validationError.Visibility = ViewStates.Visible;
                    
                var needScrollToInfoBox = new ScrollInfo()
                {
                    NeedScroll = true
                };
                Messenger.Default.Send(needScrollToInfoBox);

            }

            _validationError.Text = CreateAccountViewModel.ValidationError;
        }
        #endregion
    }
}
