/*
 * Signs a user in either with a username and password or through the Facebook login button,
 * driving a LoginViewModel. The text fields copy their contents into the view model on focus
 * change, and the sign-in button clears focus before running LoginCommand so the last field is
 * included. The LoginButton's activity result comes back through this fragment to a callback
 * manager, which calls OnSuccess, OnCancel or OnError. OnSuccess checks the granted permissions,
 * then runs FacebookLoginCommand with the token and user id. LoginSucceed broadcasts a
 * RegistrationInfo message, LoginFail fills the error label, and IsBusy drives an inline progress
 * bar or a modal dialog.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.App;
using System.ComponentModel;
using App.Core;
using Xamarin.Facebook;
using Xamarin.Facebook.Login;
using Xamarin.Facebook.Login.Widget;
using Ixsavik.Threading;
using GalaSoft.MvvmLight.Ioc;
using Ixsavik.Language;
using System.Linq;
using App.Core.Debug;
using App.Core.Styles;
using GalaSoft.MvvmLight.Views;
using App.Core.ViewModel;
using GalaSoft.MvvmLight.Messaging;
using App.Views;
namespace App.Fragments
{
    /// <summary>
    /// Implements IFacebookCallback so it can register itself on its own LoginButton as the
    /// receiver of login outcomes.
    /// </summary>
    public class LoginFragment : BaseFragment, IFacebookCallback
    {

        #region XML Object
        LinearLayout _linearLayout;
        BaseTextView _usernameTitle;
        BaseEditText _usernameTextField;
        BaseTextView _passwordTitle;
        BaseEditText _passwordTextField;
        BaseTextView _validationError;
        Button _signinButton;
        Button _forgotPasswordButton;
        ProgressBar _progressBar;
        ProgressDialog _progressDialog;
        /// <summary>
        /// Starts false, so busy state shows the inline progress bar; OnSuccess sets it to true so
        /// the Facebook login shows the modal dialog instead.
        /// </summary>
        bool _displayProgressDialog;
        LoginButton _facebookSigninButton;
        /// <summary>
        /// Created in OnCreateView; the Facebook SDK hands the login outcome to this fragment's
        /// callbacks through it.
        /// </summary>
        ICallbackManager _callbackManager;
        #endregion
        #region Getters & Setters
        public LoginViewModel LoginViewModel
        {
            get
            {
                return _viewModelBase as LoginViewModel;
            }
        }

        protected override int LayoutResource => Resource.Layout.login;

        #endregion

        /// <summary>
        /// Each instance creates its own LoginViewModel and uses the yellow and blue style schema.
        /// </summary>
        public LoginFragment()
        {
            _viewModelBase = new LoginViewModel();
            _baseStyles = BaseStyles.GetSchema(ColorName.Yellow, ColorName.Blue);
        }

        #region LifeCycle
        /// <summary>
        /// Field titles are upper-cased after localization. The Facebook button requests
        /// public_profile, email and user_friends, the same three that OnSuccess later requires.
        /// Setting its Fragment to this makes the login activity report back to this fragment's
        /// OnActivityResult.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = base.OnCreateView(inflater, container, savedInstanceState);

            _linearLayout = view.FindViewById<LinearLayout>(Resource.Id.linearLayout);

            _signinButton = view.FindViewById<Button>(Resource.Id.loginButton);
            _signinButton.Text = TogetherStrings.Localize("LoginButtonLogin");

            _usernameTitle = view.FindViewById<BaseTextView>(Resource.Id.usernameTitle);
            _usernameTitle.Text = TogetherStrings.Localize("FormLabelUsername").ToUpper();

            _passwordTitle = view.FindViewById<BaseTextView>(Resource.Id.passwordTitle);
            _passwordTitle.Text = TogetherStrings.Localize("FormLabelPassword").ToUpper();

            _usernameTextField = view.FindViewById<BaseEditText>(Resource.Id.usernameTextField);
            _passwordTextField = view.FindViewById<BaseEditText>(Resource.Id.passwordTextField);

            _validationError = view.FindViewById<BaseTextView>(Resource.Id.loginErrorLabel);
            _forgotPasswordButton = view.FindViewById<Button>(Resource.Id.forgotPasswordButton);
            _forgotPasswordButton.Text = TogetherStrings.Localize("LoginButtonPasswordForgotten");

            _facebookSigninButton = view.FindViewById<LoginButton>(Resource.Id.facebookSigninButton);
            _facebookSigninButton.Text = TogetherStrings.Localize("FacebookRequiredAlertButtonFacebook");
            _facebookSigninButton.SetReadPermissions(new string[]
                { "public_profile", "email", "user_friends" });
            _facebookSigninButton.Fragment = this;
            _callbackManager = CallbackManagerFactory.Create();
            _facebookSigninButton.RegisterCallback(_callbackManager, this);

            // The progress dialog is built once here, and later busy changes only show or dismiss
            // this same instance.
            _progressDialog = ProgressDialogFactory.CreateProgressDialog(Activity);
            _progressBar = view.FindViewById<ProgressBar>(Resource.Id.progressBar);

            InitBaseStyles();

            return view;

        }

        /// <summary>
        /// Passes every result on to the callback manager, which picks out the Facebook login
        /// request and invokes OnSuccess, OnCancel or OnError.
        /// </summary>
        public override void OnActivityResult(int requestCode, int resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            _callbackManager.OnActivityResult(requestCode, resultCode, data);
        }
        #endregion

        #region MVVM

        /// <summary>
        /// Besides widget events this also subscribes to the view model's LoginSucceed and
        /// LoginFail; UnRegisterUIEventListeners removes exactly the same set.
        /// </summary>
        public override void RegisterUIEventListeners()
        {
            base.RegisterUIEventListeners();
            _signinButton.Click += HandleSignInButtonClick;
            _forgotPasswordButton.Click += _forgotPasswordButton_Click;
            _usernameTextField.FocusChange += HandleUserNameTextChanged;
            _passwordTextField.FocusChange += HandlePasswordTextChanged;
            LoginViewModel.LoginSucceed += LoginViewModel_LoginSucceed;
            LoginViewModel.LoginFail += LoginViewModel_LoginFail;

        }

        public override void UnRegisterUIEventListeners()
        {
            base.UnRegisterUIEventListeners();
            _signinButton.Click -= HandleSignInButtonClick;
            _forgotPasswordButton.Click -= _forgotPasswordButton_Click;
            _usernameTextField.FocusChange -= HandleUserNameTextChanged;
            _passwordTextField.FocusChange -= HandlePasswordTextChanged;
            LoginViewModel.LoginSucceed -= LoginViewModel_LoginSucceed;
            LoginViewModel.LoginFail -= LoginViewModel_LoginFail;
        }
        #endregion
        #region EventListener

        /// <summary>
        /// Broadcasts a RegistrationInfo with IsRegistered true on the default MVVM Light
        /// messenger, leaving the reaction to whichever recipient is registered for that type.
        /// </summary>
        private void LoginViewModel_LoginSucceed(object sender, EventArgs e)
        {
            RegistrationInfo reg = new RegistrationInfo()
            {
                IsRegistered = true
            };
            Messenger.Default.Send(reg);
        }

        /// <summary>
        /// Shows the failure text supplied by the view model in the error label.
        /// </summary>
        private void LoginViewModel_LoginFail(object sender, string message)
        {
            _validationError.Visibility = ViewStates.Visible;
            _validationError.Text = message;
            _validationError.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// ClearFocus raises FocusChange on the field being edited, so its text reaches Username or
        /// Password before LoginCommand runs. The command is first recorded as the shared view
        /// model's LoadDataCommand.
        /// </summary>
        void HandleSignInButtonClick(object sender, EventArgs e)
        {
            View view = Activity.CurrentFocus;
            if (view != null) { view.ClearFocus(); }
            Keyboard.HideSoftKeyboard(Activity);

            _viewModelBase.LoadDataCommand = LoginViewModel.LoginCommand;
            LoginViewModel.LoginCommand.Execute(null);
        }
        /// <summary>
        /// Attaches the view model's username and password validators to the two text fields.
        /// </summary>
        protected override void ViewModelToView()
        {
            base.ViewModelToView();
            _usernameTextField.Validator = LoginViewModel.UsernameValidator;
            _passwordTextField.Validator = LoginViewModel.PasswordValidator;
        }

        void HandleUserNameTextChanged(object sender, View.FocusChangeEventArgs e)
        {
            if (LoginViewModel != null)
            {
                LoginViewModel.Username = _usernameTextField.Text;
            }

        }
        void HandlePasswordTextChanged(object sender, View.FocusChangeEventArgs e)
        {
            if (LoginViewModel != null)
            {
                LoginViewModel.Password = _passwordTextField.Text;
            }
        }

        /// <summary>
        /// Once _displayProgressDialog is set after a Facebook success, busy state shows or
        /// dismisses the modal dialog; before that it toggles the inline progress bar. An error
        /// disables only the root linear layout here, not the individual inputs.
        /// </summary>
        protected override void HandleViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.HandleViewModelPropertyChanged(sender, e);
            if (e.PropertyName == "IsBusy")
            {
                if (_displayProgressDialog)
                {
                    if (_viewModelBase.IsBusy)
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
                    _progressBar.Visibility = LoginViewModel.IsBusy ? ViewStates.Visible : ViewStates.Gone;
                }

            }

            if (e.PropertyName == "ErrorMessage")
            {
                _linearLayout.Enabled = _viewModelBase.ErrorMessage == null;
            }
        }
        /// <summary>
        /// Opens the view model's password-reset address through ExternalWebHelper.
        /// </summary>
        void _forgotPasswordButton_Click(object sender, EventArgs e)
        {
            ExternalWebHelper.OpenUrl(Activity, LoginViewModel.PasswordForgottenUrl);

        }
        #endregion

        #region Facebook

        public void OnCancel()
        {
            Console.WriteLine("OnCancel");
        }

        /// <summary>
        /// Only an error that carries a message is shown, through the dialog service from
        /// SimpleIoc, delayed 1000 ms on the main-thread dispatcher. IsBusy is reset in every case.
        /// </summary>
        public void OnError(FacebookException error)
        {
            Console.WriteLine("OnError");
            if (error != null && error.Message != null)
            {
                var dialogService = SimpleIoc.Default.GetInstance<IDialogService>();
                MainThreadHelper.Dispatcher.TimedInvoke(1000, () =>
                {
                    dialogService.ShowMessage(error.Message, TogetherStrings.Localize("Error"), TogetherStrings.Localize("Ok"), () => { });
                });
            }
            _viewModelBase.IsBusy = false;
        }

        /// <summary>
        /// If any of the three requested permissions is missing from RecentlyGrantedPermissions,
        /// the user is logged back out of Facebook and the method returns without running a login
        /// command. Otherwise the token string and user id are stored, each null when the result
        /// has no access token, and FacebookLoginCommand runs.
        /// </summary>
        public void OnSuccess(Java.Lang.Object result)
        {
            Console.WriteLine("OnSuccess");
            if (LoginViewModel != null)
            {
                var loginResult = result as LoginResult;
                if (loginResult != null)
                {
                    if (!loginResult.RecentlyGrantedPermissions.Contains("public_profile")
                        || !loginResult.RecentlyGrantedPermissions.Contains("email")
                        || !loginResult.RecentlyGrantedPermissions.Contains("user_friends"))
                    {
                        Log.Console("FacebookLogin", "Permissions wrong");
                        LoginManager.Instance.LogOut();
                        return;
                    }
                    _displayProgressDialog = true;
                    LoginViewModel.FacebookAccountInfoViewModel.AccessToken = loginResult.AccessToken != null ? loginResult.AccessToken.Token : null;
                    LoginViewModel.FacebookAccountInfoViewModel.UserId = loginResult.AccessToken != null ? loginResult.AccessToken.UserId : null;
                    _viewModelBase.LoadDataCommand = LoginViewModel.FacebookLoginCommand;
                    LoginViewModel.FacebookLoginCommand.Execute(null);
                }
            }

        }
        #endregion
    }

}
