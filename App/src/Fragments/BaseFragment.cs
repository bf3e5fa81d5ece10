/*
 * Base class for the app's view-model-backed fragments, pairing each one with a ViewModelBase and
 * a shared error view. A subclass constructor must set _viewModelBase, and optionally _baseStyles,
 * before OnCreate subscribes to PropertyChanged. OnResume then activates the view model, pushes
 * state through ViewModelToView and attaches listeners, and OnPause undoes activation and
 * listeners. ErrorMessage changes show or hide the error view, whose buttons route by the
 * message's action type to login, profile, retry or create-user commands. The fragment is also the
 * Facebook callback for both the error view's login button and the invite dialog, and
 * _isInvitingFriends tells the two results apart.
 */
using System;
using System.Linq;
using System.Runtime;
using Android.OS;
using Android.Content;

using Android.Views;
using Android.Widget;

using Android.Support.V4.App;

using GalaSoft.MvvmLight.Messaging;

using GalaSoft.MvvmLight.Views;

using Xamarin.Facebook;
using Xamarin.Facebook.Login;
using Xamarin.Facebook.Share.Model;
using Xamarin.Facebook.Share.Widget;
using Android.Runtime;

using Ixsavik;
using Ixsavik.Threading;
using App.Core;
using App.Core.ViewModel;
using App.Core.Styles;

using App.Views;
using Android.Graphics;
using Android.Graphics.Drawables;

using System.ComponentModel;
using App.Core.Debug;
using App.Core.Model;
using App.Core.Comm;

namespace App.Fragments
{
    public abstract class BaseFragment : Fragment, IFacebookCallback
    {
        protected ViewModelBase _viewModelBase;
        protected BaseStyles _baseStyles = null;
        /// <summary>
        /// True from opening the invite dialog until its callback; OnSuccess uses it to treat a
        /// result as an invite rather than a login.
        /// </summary>
        protected bool _isInvitingFriends;

        /// <summary>
        /// Created when the error view's login button or the invite dialog is set up, and cleared
        /// when the error view hides; activity results are forwarded only while it exists.
        /// </summary>
        private ICallbackManager _facebookCallbackManager;

        /// <summary>
        /// Taken from the inflated layout and null when the layout has no errorMessage view; every
        /// use in this class checks for that.
        /// </summary>
        public ErrorView ErrorView { get; set; }

        /// <summary>
        /// Layout id that OnCreateView inflates; each subclass returns its own.
        /// </summary>
        protected abstract int LayoutResource { get; }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // A fragment without a view model gets no property callbacks.
            if (_viewModelBase != null)
            {
                _viewModelBase.PropertyChanged += HandleViewModelPropertyChanged;
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // attachToRoot is false because the fragment manager adds the returned view to the
            // container itself.
            View view = inflater.Inflate(LayoutResource, container, false);

            ErrorView = view.FindViewById<ErrorView>(Resource.Id.errorMessage);

            return view;
        }

        public override void OnActivityResult(int requestCode, int resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            if (_facebookCallbackManager != null)
            {
                // Passes results of the Facebook login or invite activity on, so the callback
                // manager can call OnSuccess, OnCancel or OnError.
                _facebookCallbackManager.OnActivityResult(requestCode, resultCode, data);
            }
        }

        public override void OnResume()
        {
            base.OnResume();

            if(_viewModelBase != null) {
                // Order: the view model is activated first, then ViewModelToView copies its
                // current values into the views, and listeners are attached last.
                _viewModelBase.Activate();
            }

            ViewModelToView();
            RegisterUIEventListeners();
        }

        public override void OnPause()
        {
            base.OnPause();

            if (_viewModelBase != null)
            {
                _viewModelBase.Deactivate();
            }

            UnRegisterUIEventListeners();
        }

        public virtual void RegisterUIEventListeners()
        {
            if (ErrorView != null)
            {
                ErrorView.ActionButton.Click += ErrorView_RetryButton_Click;
                ErrorView.ContinueButton.Click += ErrorView_ContinueButton_Click;
                ErrorView.CancelButton.Click += ErrorView_CancelButton_Click;
            }
        }

        public virtual void UnRegisterUIEventListeners()
        {
            if (ErrorView != null)
            {
                ErrorView.ActionButton.Click -= ErrorView_RetryButton_Click;
                ErrorView.ContinueButton.Click -= ErrorView_ContinueButton_Click;
                ErrorView.CancelButton.Click -= ErrorView_CancelButton_Click;
            }
        }

        /// <summary>
        /// Returns early when no style schema was set; it only colours the error view, so
        /// subclasses call it after base.OnCreateView has found that view.
        /// </summary>
        public virtual void InitBaseStyles()
        {
            if(_baseStyles == null) {
                return;
            }

            if (ErrorView != null)
            {
                ErrorView.ActionButton.SetColors(_baseStyles);
                ErrorView.ContinueButton.SetColors(_baseStyles);
                ErrorView.CancelButton.SetColors(_baseStyles);

                ErrorView.SetBackgroundColor(this.Resources.GetColor(Resource.Color.error_message_background_color));
				ErrorView.Title.SetTextColor (this.Resources.GetColor (Resource.Color.error_message_font_color));
				ErrorView.Text.SetTextColor (this.Resources.GetColor (Resource.Color.error_message_font_color));
            }
        }

         /// <summary>
         /// Empty hook run on every resume; subclasses copy view-model state into their views here.
         /// </summary>
         protected virtual void ViewModelToView()
        {
        }

        protected virtual void HandleViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ErrorMessage")
            {
                if (_viewModelBase.ErrorMessage != null)
                {
                    // Hiding first drops any earlier callback manager and login click handler
                    // before ShowErrorMessage may add them again, so the click handler is never
                    // attached twice.
                    HideErrorMessage();
                    ShowErrorMessage(_viewModelBase.ErrorMessage);
                    
                }
                else
                {
                    HideErrorMessage();
                }
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            if (_viewModelBase != null)
            {
                _viewModelBase.PropertyChanged -= HandleViewModelPropertyChanged;
                _viewModelBase.Deactivate();
            }
        }

        public virtual void ShowErrorMessage(StatusMessage message)
        {
            if (ErrorView == null) {
                return;
            }

            ErrorView.ErrorMessage = message;

            // Only messages flagged for Facebook wire up the login button; it requests three read
            // permissions, and HandleLoginSuccess later requires all three to have been granted.
            if (message.ShowFacebook)
            {
                _facebookCallbackManager = CallbackManagerFactory.Create();

                ErrorView.LoginButton.SetReadPermissions("public_profile", "email", "user_friends");
                ErrorView.LoginButton.Fragment = this;
                ErrorView.LoginButton.RegisterCallback(_facebookCallbackManager, this);
                ErrorView.LoginButton.Click += ErrorView_LoginButton_Click;
            }

            // For the Login, LoginWithNewAccount and Facebook action types any current Facebook
            // session is logged out before the error shows.
            if (_viewModelBase.ErrorMessage != null && 
				(_viewModelBase.ErrorMessage.ActionType == StatusMessage.Type.Login 
				    || _viewModelBase.ErrorMessage.ActionType == StatusMessage.Type.LoginWithNewAccount 
					|| _viewModelBase.ErrorMessage.ActionType == StatusMessage.Type.Facebook))
            {
                LoginManager.Instance.LogOut();
            }

            ErrorView.Visibility = ViewStates.Visible;
            // Alpha is reset to zero so FadeIn starts from invisible; otherwise the view would
            // appear at once.
            ErrorView.Alpha = 0.0f;
            new AnimationHelper().FadeIn(ErrorView, null);
        }

        private void HideErrorMessage()
        {
            if (ErrorView == null) {
                return;
            }

            // Without a callback manager, later activity results are no longer forwarded to
            // Facebook.
            _facebookCallbackManager = null;

            ErrorView.LoginButton.Click -= ErrorView_LoginButton_Click;
            ErrorView.Visibility = ViewStates.Gone;  
        }

        protected void ErrorView_RetryButton_Click(object sender, EventArgs e)
        {
            HandleErrorAction();
        }

        /// <summary>
        /// Branches are tested in order: LoginWithNewAccount, Login, Profile, then null or Retry,
        /// then None, and any other type is logged silently. The three command branches leave the
        /// error view visible and report, rather than rethrow, any exception from the command.
        /// </summary>
        private void HandleErrorAction()
        {
			if (_viewModelBase.ErrorMessage != null 
                && _viewModelBase.ErrorMessage.ActionType == StatusMessage.Type.LoginWithNewAccount)
			{
				try 
				{
					_viewModelBase.ShowLoginDialogWithNewAccountCommand.Execute(null);
				} 
				catch (Exception e)
				{
					Log.Report (e);
				}
            }

			else if (_viewModelBase.ErrorMessage != null 
                && _viewModelBase.ErrorMessage.ActionType == StatusMessage.Type.Login)
			{
				try 
				{
					_viewModelBase.ShowLoginDialogCommand.Execute(null);
				} 
				catch (Exception e)
				{
					Log.Report (e);
				}
			} 

			else if (_viewModelBase.ErrorMessage != null 
                && _viewModelBase.ErrorMessage.ActionType == StatusMessage.Type.Profile)
			{
				try 
				{
					_viewModelBase.ShowProfileEditingCommand.Execute(null);
				}
				catch (Exception e)
				{
					Log.Report(e);
				}
			}

			else if (_viewModelBase.ErrorMessage == null 
				|| _viewModelBase.ErrorMessage.ActionType == StatusMessage.Type.Retry)
			{
				// Hidden before the retry so that an error raised by the retry can be shown
				// afresh.
				HideErrorMessage();
				HandleErrorButtonRetry();
			} 

			else if (_viewModelBase.ErrorMessage == null 
				|| _viewModelBase.ErrorMessage.ActionType == StatusMessage.Type.None)
			{
                HideErrorMessage();
			}

			else
			{
				HideErrorMessage();
				Log.Report(new Exception("Unhandled error action in ViewModel"), Log.Severity.ExceptionSilent);
			}
        }

        private void HandleErrorButtonRetry()
        {
            if (_viewModelBase != null)
            {
                // RetryCommand is used when set; otherwise the data load is simply repeated.
                if(_viewModelBase.RetryCommand != null) {
                    _viewModelBase.RetryCommand.Execute(null);
                } else {
                    _viewModelBase.LoadDataCommand.Execute(null);
                }
            }
        }

        protected void HandleButtonInviteFriends() {
            // Does nothing when AppInviteDialog.CanShow is false.
            if(!AppInviteDialog.CanShow()) {
                return;
            }

			AnalyticsHelper.Instance.SendView("Share", "InviteFriends", "");

            _isInvitingFriends = true;

            IConfigApi configApi = Config.Instance<IConfigApi>();

            string language = _viewModelBase.CurrentUser.GetLanguage().ToLower();
            // Example: language "DE" gives images/logos/app_preview_de.jpg appended to
            // StaticBackendUrl.
            string imageUrl = string.Format("{0}images/logos/app_preview_{1}.jpg", configApi.StaticBackendUrl, language);

            AppInviteContent content = new AppInviteContent.Builder()
                .SetApplinkUrl(configApi.BaseUrl)
                .SetPreviewImageUrl(imageUrl)
                .Build() as AppInviteContent;

            AppInviteDialog inviteFriendsDialog = new AppInviteDialog(this);

            // A fresh callback manager for each invite; the flag set above makes OnSuccess route
            // the result to HandleInviteFriendsSuccess.
            _facebookCallbackManager = CallbackManagerFactory.Create();
            inviteFriendsDialog.RegisterCallback(_facebookCallbackManager, this);
            inviteFriendsDialog.Show(content);
        }

        protected void ErrorView_CancelButton_Click(object sender, EventArgs e)
        {
            HandleErrorButtonCancel();
        }

        protected virtual void HandleErrorButtonCancel()
        {
            HideErrorMessage();
        }

        protected void ErrorView_ContinueButton_Click(object sender, EventArgs e)
        {
            HideErrorMessage();

			if (_viewModelBase != null)
			{
				// Continue hides the error and then runs CreateUserCommand on the view model.
				_viewModelBase.CreateUserCommand.Execute(null);
			}
        }

        void ErrorView_LoginButton_Click(object sender, EventArgs e)
        {
            // Marks the view model busy while the Facebook login runs; OnCancel, OnError and the
            // permission and success paths of HandleLoginSuccess reset it.
            _viewModelBase.IsBusy = true;
        }

        public void OnCancel()
        {
            System.Console.WriteLine("OnCancel");

            _isInvitingFriends = false;
            _viewModelBase.IsBusy = false;
        }

        public void OnError(FacebookException error)
        {
            System.Console.WriteLine("OnError");

            if (error != null && error.Message != null)
            {
                IDialogService dialogService = GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance<IDialogService>();

                // The dialog is shown on the main thread after a 1000 ms delay, and only when the
                // error carries a message.
                MainThreadHelper.Dispatcher.TimedInvoke(1000, () =>
                {
                    dialogService.ShowMessage(error.Message, TogetherStrings.Localize("Error"), TogetherStrings.Localize("Ok"), () =>
                    {
                        // ignore
                    });
                });
            }

            _isInvitingFriends = false;
            _viewModelBase.IsBusy = false;
        }

        public void OnSuccess(Java.Lang.Object result)
        {
            System.Console.WriteLine("OnSuccess");

            // The invite flag decides the route: an invite success shows a hint, and any other
            // success is handled as a login.
            if (_isInvitingFriends)
            {
                HandleInviteFriendsSuccess();
                return;
            }

            HandleLoginSuccess(result);
        }

        private void HandleLoginSuccess(Java.Lang.Object result)
        {
            if (_viewModelBase != null)
            {
                LoginResult loginResult = result as LoginResult;

                if (loginResult != null)
                {
                    // All three requested permissions must be among those just granted; if any is
                    // missing the session is logged out and authentication is skipped.
                    if (!loginResult.RecentlyGrantedPermissions.Contains("public_profile") ||
                        !loginResult.RecentlyGrantedPermissions.Contains("email") ||
                        !loginResult.RecentlyGrantedPermissions.Contains("user_friends"))
                    {
                        Log.Console("FacebookLogin", "Permissions wrong");

                        LoginManager.Instance.LogOut();
                        _viewModelBase.IsBusy = false;

                        return;
                    }

                    _viewModelBase.IsBusy = false;

                    // The access token is handed to the view model, then its Facebook
                    // authentication command runs.
                    _viewModelBase.FacebookToken = loginResult.AccessToken.Token; 
                    _viewModelBase.AuthenticateFacebookCommand.Execute(null);
                }
            }
        }

        private void HandleInviteFriendsSuccess()
        {
            // Cleared first so a later login result is not taken for an invite.
            _isInvitingFriends = false;

            IDialogService dialogService = GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance<IDialogService>();
            MainThreadHelper.Dispatcher.TimedInvoke(1000, () =>
            {
                dialogService.ShowMessage(TogetherStrings.Localize("BattleFacebookInviteHintText"), TogetherStrings.Localize("BattleFacebookInviteHintTitle"), TogetherStrings.Localize("Ok"), () =>
                {
                    // ignore
                });
            });
        }

        protected void SetUserInteraction(bool enabled)
        {
            if (enabled)
            {
                // The window's NotFocusable flag is cleared to allow input again, and set below to
                // block it.
                this.Activity.Window.ClearFlags(WindowManagerFlags.NotFocusable);
            }
            else
            {
                this.Activity.Window.SetFlags(WindowManagerFlags.NotFocusable, WindowManagerFlags.NotFocusable);
            }
        }

        protected void ClearFocus()
        {
            // Clears focus from the focused view, if there is one, and hides the soft keyboard in
            // either case.
            View view = Activity.CurrentFocus;

            if (view != null)
            {
                view.ClearFocus();
            }

            Keyboard.HideSoftKeyboard(Activity);
        }
    }
}
