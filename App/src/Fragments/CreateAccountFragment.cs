/*
 * Drives a sign-up screen where the user either fills in username, email and password or signs in
 * through Facebook. Form values go into CreateAccountViewModel, and changes on the view model come
 * back to update the screen. OnCreateView finds and localizes the widgets and registers this
 * fragment as the Facebook callback. Focus-change handlers copy field text into
 * AccountCreationInfoViewModel. The sign-up button, or an accepted Facebook login, stores the
 * matching command in LoadDataCommand and executes it. HandleViewModelPropertyChanged then
 * switches progress indicators, the validation label and whether the inputs accept touch, with
 * _displayProgressDialog deciding which progress indicator is used.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;

using Android.Views;
using Android.Widget;
using App.Core;
using App.Core.Debug;
using App.Core.Model;
using App.Core.Styles;
using App.Core.ViewModel;
using App.Views;
using LinearLayout = Android.Widget.LinearLayout;
using Xamarin.Facebook;
using Xamarin.Facebook.Login;
using Xamarin.Facebook.Login.Widget;

using Ixsavik.Threading;

namespace App.Fragments
{
    /// <summary>
    /// Implements IFacebookCallback so the Facebook login button reports its outcome through
    /// OnCancel, OnError and OnSuccess.
    /// </summary>
    public class CreateAccountFragment : BaseFragment, IFacebookCallback
    {
        /// <summary>
        /// Typed view of the shared _viewModelBase; the as cast gives null if the base field holds
        /// a different type, which is why several handlers check for null before use.
        /// </summary>
        public CreateAccountViewModel CreateAccountViewModel { get { return _viewModelBase as CreateAccountViewModel; } }

        Button _signupButton;
        ProgressBar _progressBar;
        LoginButton _facebookSignupButton;
        /// <summary>
        /// Created in OnCreateView and given every activity result, because the Facebook login flow
        /// returns its outcome through OnActivityResult.
        /// </summary>
        ICallbackManager _callbackManager;

        BaseTextView _registrationHintTitle;
        BaseTextView _registrationHintDescription;

        LinearLayout _linearLayout;

        BaseTextView _validationError;
        BaseTextView _signinTitle;
        BaseTextView _usernameTitle;
        BaseTextView _emailTitle;
        BaseTextView _passwordTitle;
        BaseTextView _agreeTermsTitle;

        Button _agreeTermsLink;

        BaseEditText _usernameTextField;
        BaseEditText _emailTextField;
        BaseEditText _passwordTextField;

        private ProgressDialog _progressDialog;
        /// <summary>
        /// Set to true only when a Facebook login is accepted in OnSuccess, and nothing here sets
        /// it back; from then on IsBusy changes show or dismiss _progressDialog instead of toggling
        /// _progressBar.
        /// </summary>
        private bool _displayProgressDialog;
        
        public CreateAccountFragment () : base()
        {
            // The view model exists from construction, so CreateAccountViewModel is already usable
            // when OnCreateView reads its flags.
            _viewModelBase = new CreateAccountViewModel ();

            _baseStyles = BaseStyles.GetSchema (ColorName.Blue, ColorName.Orange);
        }

        protected override int LayoutResource {
            get {
                return Resource.Layout.fragment_create_account;
            }
        }

        public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView (inflater, container, savedInstanceState);

            _linearLayout = view.FindViewById<LinearLayout> (Resource.Id.linearLayout);

            _registrationHintTitle = view.FindViewById<BaseTextView> (Resource.Id.registrationHintTitle);
            _registrationHintDescription = view.FindViewById<BaseTextView> (Resource.Id.registrationHintDescription);

            _registrationHintTitle.Text = TogetherStrings.Localize ("RegistrationHintTitle");
            _registrationHintDescription.Text = TogetherStrings.Localize ("RegistrationHintDescription");

            _signinTitle = view.FindViewById<BaseTextView> (Resource.Id.emailLoginTitle);
            _signinTitle.Text = TogetherStrings.Localize ("RegistrationEmailTitle");


            _facebookSignupButton = view.FindViewById<LoginButton>  (Resource.Id.facebookLoginButton);
            _facebookSignupButton.Text = TogetherStrings.Localize ("FacebookRequiredAlertButtonFacebook");
            // These three permissions are checked again in OnSuccess; a login that did not newly
            // grant all of them is logged out instead of being sent to the view model.
            _facebookSignupButton.SetReadPermissions ("public_profile", "email", "user_friends");
			// Ties the login button to this fragment, so the login result is delivered to this
			// fragment's OnActivityResult.
			_facebookSignupButton.Fragment = this;


            _callbackManager = CallbackManagerFactory.Create ();
            // Registers this fragment with the callback manager; OnActivityResult must forward
            // results to the same manager for the callbacks to fire.
            _facebookSignupButton.RegisterCallback (_callbackManager, this);



            _emailTitle = view.FindViewById<BaseTextView> (Resource.Id.emailTitle);
            _emailTitle.Text = TogetherStrings.Localize ("FormLabelEmail").ToUpper ();

            _passwordTitle = view.FindViewById<BaseTextView> (Resource.Id.passwordTitle);
            _passwordTitle.Text = TogetherStrings.Localize ("FormLabelPassword").ToUpper ();


            _emailTextField = view.FindViewById<BaseEditText> (Resource.Id.emailTextField);
            _passwordTextField = view.FindViewById<BaseEditText> (Resource.Id.passwordTextField);

            _validationError = view.FindViewById<BaseTextView> (Resource.Id.validationError);
            
            // The invalid-email message takes precedence, so if both flags are set only that one
            // is shown; if neither is set, the label keeps the visibility from the layout.
            if (CreateAccountViewModel.CurrentUserEmailIsInvalid)
            {
                _validationError.Visibility = ViewStates.Visible;
                _validationError.Text = TogetherStrings.Localize ("EmailInvalidAlertText");
            }
            else if (CreateAccountViewModel.CurrentUserAccountIsIncomplete)
            {
                _validationError.Visibility = ViewStates.Visible;
                _validationError.Text = TogetherStrings.Localize ("AccountIncompleteAlertText");
            }


            _usernameTitle = view.FindViewById<BaseTextView> (Resource.Id.usernameTitle);
            _usernameTitle.Text = TogetherStrings.Localize ("FormLabelUsername").ToUpper ();

            _agreeTermsTitle = view.FindViewById<BaseTextView> (Resource.Id.agreeTermsTitle);
            _agreeTermsTitle.Text = TogetherStrings.Localize ("RegistrationAgreeTermsText");

            _agreeTermsLink = view.FindViewById<Button> (Resource.Id.agreeTermsLink);
            _agreeTermsLink.Text = TogetherStrings.Localize ("RegistrationAgreeTermsLink");

            _signupButton = view.FindViewById<Button> (Resource.Id.signupButton);
            _signupButton.Text = TogetherStrings.Localize ("RegistrationButtonCreateAccount");

            _usernameTextField = view.FindViewById<BaseEditText> (Resource.Id.usernameTextField);
            _progressBar = view.FindViewById<ProgressBar> (Resource.Id.ProgressBarLoading);

            // Created here so HandleViewModelPropertyChanged can show or dismiss it whenever
            // IsBusy changes on the Facebook path.
            _progressDialog = ProgressDialogFactory.CreateProgressDialog(Activity);
            
            
            // Runs after every widget has been looked up, so styling can reach all of them.
            InitBaseStyles ();
            return view;
        }

        public override void OnActivityResult (int requestCode, int resultCode, Intent data)
        {
            base.OnActivityResult (requestCode, resultCode, data);
            // Passes the result to the Facebook callback manager so the pending login reaches
            // OnSuccess, OnError or OnCancel.
            _callbackManager.OnActivityResult (requestCode, resultCode, data);
        }

        /// <summary>
        /// Username is subscribed without a null check while email and password are guarded;
        /// UnRegisterUIEventListeners mirrors these steps exactly so each handler is attached at
        /// most once.
        /// </summary>
        public override void RegisterUIEventListeners ()
        {
            base.RegisterUIEventListeners ();

            _agreeTermsLink.Click += _agreeTermsLink_Click;

            _signupButton.Click += HandleSignUpButtonClick;

            // Text is copied into the view model when focus changes, whether it is gained or lost,
            // not on each keystroke.
            _usernameTextField.FocusChange += HandleUserNameTextChanged;

            if (_emailTextField != null)
            {
                _emailTextField.FocusChange += HandleEmailTextChanged;
            }

            if (_passwordTextField != null)
            {
                _passwordTextField.FocusChange += HandlePasswordTextChanged;
            }
        }

        public override void UnRegisterUIEventListeners ()
        {
            base.UnRegisterUIEventListeners ();

            _agreeTermsLink.Click -= _agreeTermsLink_Click;

            _signupButton.Click -= HandleSignUpButtonClick;

            _usernameTextField.FocusChange -= HandleUserNameTextChanged;

            if (_emailTextField != null)
            {
                _emailTextField.FocusChange -= HandleEmailTextChanged;
            }

            if (_passwordTextField != null)
            {
                _passwordTextField.FocusChange -= HandlePasswordTextChanged;
            }
        }

        /// <summary>
        /// Gives each edit field the validator from AccountCreationInfoViewModel, skipping
        /// everything when the view model is missing and skipping absent email or password fields.
        /// </summary>
        protected override void ViewModelToView ()
        {
            base.ViewModelToView ();

            if (CreateAccountViewModel == null)
            {
                return;
            }

            _usernameTextField.Validator = CreateAccountViewModel.AccountCreationInfoViewModel.UserNameValidator;

            if (_emailTextField != null)
            {
                _emailTextField.Validator = CreateAccountViewModel.AccountCreationInfoViewModel.EmailValidator;
            }

            if (_passwordTextField != null)
            {
                _passwordTextField.Validator = CreateAccountViewModel.AccountCreationInfoViewModel.PasswordValidator;
            }
        }

        private void HandleUserNameTextChanged (object sender, View.FocusChangeEventArgs e)
        {
            if (CreateAccountViewModel != null)
            {
                CreateAccountViewModel.AccountCreationInfoViewModel.Username = _usernameTextField.Text;
            }
        }

        private void HandleEmailTextChanged (object sender, View.FocusChangeEventArgs  e)
        {
            if (CreateAccountViewModel != null)
            {
                CreateAccountViewModel.AccountCreationInfoViewModel.Email = _emailTextField.Text;
            }
        }

        private void HandlePasswordTextChanged (object sender, View.FocusChangeEventArgs  e)
        {
            if (CreateAccountViewModel != null)
            {
                CreateAccountViewModel.AccountCreationInfoViewModel.Password = _passwordTextField.Text;
            }
        }

        private void HandleSignUpButtonClick (object sender, EventArgs e)
        {
            ClearFocus ();
            // Records on the base view model which command is running before executing it; the
            // Facebook path does the same with FacebookLoginCommand.
            _viewModelBase.LoadDataCommand = CreateAccountViewModel.CreateAccountCommand;
            CreateAccountViewModel.CreateAccountCommand.Execute (null);
        }
       
    
        public void OnCancel ()
        {
            // Cancelling only logs; unlike OnError it leaves IsBusy unchanged.
            System.Console.WriteLine ("OnCancel");
        }
    
        public void OnError (FacebookException error)
        {
            System.Console.WriteLine ("OnError");

            if (error != null && error.Message != null)
            {
                // The dialog service is resolved from the MvvmLight SimpleIoc default container.
                var dialogService = GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance<GalaSoft.MvvmLight.Views.IDialogService> ();

                // The error dialog is posted through MainThreadHelper.Dispatcher instead of being
                // shown directly from the Facebook callback.
                Ixsavik.Threading.MainThreadHelper.Dispatcher.TimedInvoke(1000, () =>
                {
                    dialogService.ShowMessage (error.Message, TogetherStrings.Localize ("Error"), TogetherStrings.Localize ("Ok"), () => { });
                });
                
            }
            
            // IsBusy is cleared even when the exception or its message is null and no dialog is
            // shown.
            _viewModelBase.IsBusy = false;
        }
    
        public void OnSuccess (Java.Lang.Object result)
        {
            System.Console.WriteLine ("OnSuccess");

            if (CreateAccountViewModel != null)
            {
                var loginResult = result as Xamarin.Facebook.Login.LoginResult;

                if (loginResult != null)
                {
                    // All three permissions requested in OnCreateView must appear in
                    // RecentlyGrantedPermissions. For example, if "user_friends" is declined, the
                    // user is logged out of Facebook and no command runs.
                    if (loginResult.RecentlyGrantedPermissions.Contains ("public_profile") == false ||
                        loginResult.RecentlyGrantedPermissions.Contains ("email") == false ||
                        loginResult.RecentlyGrantedPermissions.Contains ("user_friends") == false)
                    {
                        Log.Console ("FacebookLogin", "Permissions wrong");
                        LoginManager.Instance.LogOut ();

                    }
                    else
                    {
                        // Set before the command runs so that the IsBusy changes it causes drive
                        // the modal dialog rather than the inline progress bar.
                        _displayProgressDialog = true;
                        
                        // With no access token, both the token and the user id are left null.
                        CreateAccountViewModel.FacebookAccountInfoViewModel.AccessToken = (loginResult.AccessToken != null) ? loginResult.AccessToken.Token : null;
                        CreateAccountViewModel.FacebookAccountInfoViewModel.UserId = (loginResult.AccessToken != null) ? loginResult.AccessToken.UserId : null;

                        _viewModelBase.LoadDataCommand = CreateAccountViewModel.FacebookLoginCommand;
                        CreateAccountViewModel.FacebookLoginCommand.Execute (null);
                    }
                }
            }
        }

        void _agreeTermsLink_Click (object sender, EventArgs e)
        {
            ExternalWebHelper.OpenUrl(Activity, CreateAccountViewModel.AccountCreationInfoViewModel.TermsAndConditionUrl);
        }

        protected override void HandleViewModelPropertyChanged (object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.HandleViewModelPropertyChanged (sender, e);

            // On the Facebook path busy state drives the dialog; otherwise the inline progress bar
            // is shown while busy and removed from layout when idle.
            if (e.PropertyName == "IsBusy")
            {
                if (_displayProgressDialog)
                {
                     if(_viewModelBase.IsBusy)
                     {
                         _progressDialog.Show();
                     }
                     else
                     {
                        _progressDialog.Dismiss();
                     }
                }
                else
                {
                   _progressBar.Visibility = CreateAccountViewModel.IsBusy ? ViewStates.Visible : ViewStates.Gone;
                }
            }
            
            if (e.PropertyName == "ValidationError")
            {
                UpdateValidationError ();
            }
            
            if(e.PropertyName == "ErrorMessage")
            {
                // Any non-null ErrorMessage, even an empty one, sends a ScrollInfo request over
                // the MvvmLight Messenger and locks the form; only a null message unlocks it.
                if(_viewModelBase.ErrorMessage != null)
                {
                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new ScrollInfo() {NeedScroll = true});
                    EnableTouch(false);
                }
                else
                {
                    EnableTouch(true);
                }
            }
        }
        
        /// <summary>
        /// Covers the three text fields and the sign-up button only; the Facebook button and the
        /// terms link stay enabled.
        /// </summary>
        void EnableTouch(bool enabled)
        {
            _usernameTextField.Enabled = enabled;

            if (_emailTextField != null)
            {
                _emailTextField.Enabled = enabled;
            }

            if (_passwordTextField != null)
            {
                _passwordTextField.Enabled = enabled;
            }

            _signupButton.Enabled = enabled;
        }
        
        /// <summary>
        /// A null or empty error hides the label, and the text is still assigned afterwards, so the
        /// hidden label holds that empty value; a real error also requests a scroll through the
        /// Messenger.
        /// </summary>
        void UpdateValidationError()
        {
            if(string.IsNullOrEmpty (CreateAccountViewModel.ValidationError))
            {
                _validationError.Visibility = ViewStates.Gone;
            }
            else
            {
                _validationError.Visibility = ViewStates.Visible;
                
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new ScrollInfo() {NeedScroll = true});
            }
            
            _validationError.Text = CreateAccountViewModel.ValidationError;
        }
    
    }
}
