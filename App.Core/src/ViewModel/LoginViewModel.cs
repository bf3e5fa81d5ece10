/*
 * Holds the login form: the trimmed username and password each feed a syntax validator, and every
 * change recomputes an overall IsValid flag that the login command uses as its can-execute test.
 * Running the command calls User.LoginUser and reports the outcome only through the LoginSucceed
 * and LoginFail events. A user whose email was flagged invalid is refused, either after the server
 * responds or, when the same username is retried, before the server is contacted at all. Server
 * validation errors are pushed back into the matching field validator, and other failures go to
 * the inherited exception handler.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Ixsavik.DataValidation;
using App.Core.Comm;
using App.Core.Model;
using Ixsavik.Language;
using GalaSoft.MvvmLight.Command;

namespace App.Core.ViewModel
{
    public class LoginViewModel : LoginBaseViewModel
    {
        /// <summary>
        /// Hold the trimmed values, because the setters below store value.Trim() rather than the
        /// raw input.
        /// </summary>
        protected string _username;
        protected string _password;

        private bool _isValid;

        public event EventHandler LoginSucceed;
        public event EventHandler<string> LoginFail; 
        /// <summary>
        /// Each validator's Input mirrors the matching field, and EvalValidity reads the result
        /// through the validator's IsValid flag.
        /// </summary>
        private SyntaxValidator _usernameValidator;
        private SyntaxValidator _passwordValidator;


        public LoginViewModel()
        {
            _usernameValidator = new SyntaxValidator();
			// The first rule accepts 3 to 30 characters of any kind, and the second limits them to
			// letters, digits, space and . _ @ + -. For example, "ab" fails the first rule and
			// "a#b" fails the second.
			_usernameValidator.AddRule(new SyntaxRule(@"^.{3,30}$", TogetherStrings.Localize("ErrorWrongUsername")));
            _usernameValidator.AddRule(new SyntaxRule(@"^[a-zA-Z0-9 ._@+-]*$", TogetherStrings.Localize("ErrorOnlyAlphaNumericChars")));
            // Both inputs start empty, so the validators have a value to evaluate before Username
            // or Password is first assigned.
            _usernameValidator.Input = string.Empty;
            
            _passwordValidator = new PasswordValidator(TogetherStrings.Localize("ErrorWrongPassword"));
            _passwordValidator.Input = string.Empty;
        }

        public string Username  // make sure that mobile part also no spaces at beginning and end
        {
            get { return _username; }
            set
            {
                // The raw value is compared with the stored trimmed one. So assigning " bob" when
                // "bob" is stored passes this check, stores "bob" again, and still re-evaluates
                // and raises the change.
                if (value == _username)
                    return;    
                _username = value.Trim();
                _usernameValidator.Input = _username;
                // Validity is recomputed before the Username notification, so listeners of that
                // change already see the updated IsValid.
                EvalValidity();
                RaisePropertyChanged("Username");
            }
        }
        public SyntaxValidator UsernameValidator
        {
            get { return _usernameValidator; }
        }
        public string Password  // make sure that mobile part also no spaces at beginning and end
        {
            get { return _password; }
            set
            {
                if (value == _password)
                    return;
                _password = value.Trim();
                _passwordValidator.Input = _password;
                EvalValidity();
                RaisePropertyChanged("Password");
            }
        }
        public SyntaxValidator PasswordValidator
        {
            get { return _passwordValidator; }
        }
        public bool IsValid
        {
            get { return _isValid; }
            private set
            {
                if (value == _isValid)
                    return;
                _isValid = value;
                RaisePropertyChanged("IsValid");
            }
        }

        /// <summary>
        /// IsValid ends true only when both fields are non-empty and both validators report valid.
        /// The empty checks come first, so an empty field fails without its validator being
        /// consulted.
        /// </summary>
        private void EvalValidity()
        {
            if (string.IsNullOrEmpty(Username))
            {
                IsValid = false;
                return;
            }
            if (string.IsNullOrEmpty(Password))
            {
                IsValid = false;
                return;
            }
            if (!UsernameValidator.IsValid)
            {
                IsValid = false;
                return;
            }
            if (!PasswordValidator.IsValid)
            {
                IsValid = false;
                return;
            }
            IsValid = true;
        }

        RelayCommand _loginCommand;
        public RelayCommand LoginCommand
        {
            // The command is created once, on first read. RelayCommand calls CanLogin as its
            // can-execute test and runs the async login when executed.
            get { return _loginCommand ?? (_loginCommand = new RelayCommand(async () => await ExecuteLoginAsync(), () => CanLogin)); }
        }

        void EvaluateFields()
        {
            UsernameValidator.Evaluate();
            PasswordValidator.Evaluate();
        }

        private async Task ExecuteLoginAsync()
        {
            // A second execution while one is running returns at once. IsBusy is reset on every
            // path below, including both early returns and the path after the catch.
            if (IsBusy)
                return;
            ErrorMessage = null;
            IsBusy = true;
            try
            {
                // string.Equals compares ordinally and is case-sensitive, so a different username,
                // even one differing only in case, goes on to the server.
                if (CurrentUser != null && CurrentUser.EmailIsInvalid && string.Equals(CurrentUser.Username, _username))
                {
                    // Do not allow login, it was stopped on invalid email in the past, and previous and current username is identical
                   
                    if (LoginFail != null)
                    {
                        LoginFail(this, TogetherStrings.Localize("EmailInvalidAlertText"));
                    }
                    IsBusy = false;
                    return;
                }
                // CurrentUser keeps the returned user even when it is rejected just below. That is
                // what lets the check above refuse an identical retry without a server call.
                CurrentUser = await User.LoginUser(Username, Password);
                if (CurrentUser != null && CurrentUser.EmailIsInvalid)
                {
                    if (LoginFail != null)
                    {
                        LoginFail(this, TogetherStrings.Localize("EmailInvalidAlertText"));
                    }
                    IsBusy = false;
                    return;
                }
                if (LoginSucceed != null)
                {
                    LoginSucceed(this, new EventArgs());
                }
            }
            catch (Exception ex)
            {
                // Authentication failures get one generic localized message, validation errors go
                // to the field validators, and anything else goes to the inherited handler.
                if (ex is ApiOAuthException || ex is ApiAuthorisationException)
                {
                    if (LoginFail != null)
                    {
                        LoginFail(this, TogetherStrings.Localize("LoginErrorDefault"));
                    }
                }
                else if (ex is ApiValidationException)
                {
                    HandleDataValidationError(false, (ApiValidationException)ex);
                }
                else
                {
                    HandleException(ex);
                }
            }
            IsBusy = false;
        }
   
        /// <summary>
        /// Only entries whose Field is exactly "Password" or "Username" are applied, and other
        /// fields are ignored. Marking a validator invalid here does not change the view model's
        /// own IsValid, which only EvalValidity sets.
        /// </summary>
        void HandleDataValidationError(bool accountCreation, ApiValidationException ex)
        {
            foreach (var fex in ex.FieldExceptions)
            {
                if (string.Equals(fex.Field, "Password"))
                {
                    PasswordValidator.ViolationsMessages = fex.Errors.ToArray();
                    PasswordValidator.IsValid = false;
                }
                if (string.Equals(fex.Field, "Username"))
                {
                    UsernameValidator.ViolationsMessages = fex.Errors.ToArray();
                    UsernameValidator.IsValid = false;
                }
            }
        }

        public bool CanLogin
        {
            get {
                // Each query re-runs both validators on their current input and then returns the
                // flag the setters last computed.
                EvaluateFields();       
                return IsValid;
            }
        }

        public string PasswordForgottenUrl {
            get {
                return "http://www.civics-quiz.example/account/password_reset/";
            }
        }

    }
}
