/*
 * Runs a social-network login. The command is enabled while the nested account-info view model
 * reports valid. Running it sends that view model's access token to the server, authorizes the API
 * with the same token, loads the user and then raises FacebookLoggedIn. IsBusy keeps a second run
 * from starting while one is in progress. A failure stores the login command as the retry action
 * and passes the exception to HandleException.
 */
using System;
using System.Threading.Tasks;
using App.Core.Comm;
using App.Core.Model;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace App.Core.ViewModel
{
    public class LoginBaseViewModel : ViewModelBase
    {
        /// <summary>
        /// This is created once in the constructor and never replaced, so the enable check and the
        /// token always come from the same instance.
        /// </summary>
        private FacebookAccountInfoViewModel _facebookAccountInfoViewModel;

        public event EventHandler FacebookLoggedIn;

        public LoginBaseViewModel()
        {
            _facebookAccountInfoViewModel = new FacebookAccountInfoViewModel();
        }

        private RelayCommand _facebookLoginCommand;

        public RelayCommand FacebookLoginCommand
        {
            get
            {
                // The command is created on first access and reused. RelayCommand does not await
                // the async lambda, so errors have to be caught inside ExecuteFacebookLoginAsync.
                return _facebookLoginCommand
                    ?? (_facebookLoginCommand = new RelayCommand(
                                                  async ( ) => { await ExecuteFacebookLoginAsync(); },
                                                  () => CanFacebookLogin));
            }
        }

        /// <summary>
        /// Sends the social-network access token to the server, then authorizes the API with that
        /// token and loads the user. The order matters: GetUser relies on the username in the
        /// CurrentUser returned by UpdateUser.
        /// </summary>
        protected virtual async Task ExecuteFacebookLoginAsync()
        {
            // Repeated taps are ignored while a login is still running.
            if (IsBusy) return;
            IsBusy = true;
            ErrorMessage = null;
            try
            {
                var token = _facebookAccountInfoViewModel.AccessToken;
                CurrentUser = await User.UpdateUser(new User() { FacebookAccessToken = token});
                Api.Instance.AuthorizeFacebook(token);
                await Api.Instance.GetUser(CurrentUser.Username);

                // The event fires only after the update, the authorization and the user load have
                // all succeeded.
                if (FacebookLoggedIn != null)
                    FacebookLoggedIn(this, new EventArgs());
            }
            catch (Exception ex)
            {
                // On failure, the retry action re-runs this same login command.
                RetryCommand = FacebookLoginCommand;
                HandleException(ex);
            }

            // This line is reached both on success and after a caught failure.
            IsBusy = false;
        }

        public bool CanFacebookLogin
        {
            get
            {
                return _facebookAccountInfoViewModel.IsValid;
            }
        }

        public FacebookAccountInfoViewModel FacebookAccountInfoViewModel
        {
            get { return _facebookAccountInfoViewModel; }
        }
    }

    public class FacebookRequiredException : Exception
    {
        public FacebookRequiredException()
            : base()
        {
        }
    }
}
