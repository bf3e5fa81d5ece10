/*
 * Drives the two sign-up forms on top of the current device user. Both commands read the fields of
 * one AccountCreationInfoViewModel, send only the fields that step sets through User.UpdateUser,
 * and put the returned user into CurrentUser before raising AccountCreated or OptionalInfosSaved.
 * Whether a command may run is decided by asking the info view model to evaluate its mandatory or
 * optional validators. A 400 answer is split into per-field messages on the matching validators
 * plus one joined text in ValidationError; other failures go to the base HandleException. IsBusy
 * keeps a second run from starting while one is in flight.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using Ixsavik.DataValidation;
using App.Core.Comm;
using App.Core.Model;

namespace App.Core.ViewModel
{
    /// <summary>
    /// Sign-up in two steps on the current device user: first username, e-mail and password, then
    /// the optional infos. Each step has its own instance, so the state between them lives in
    /// User.CurrentUser. Facebook sign-in comes from LoginBaseViewModel.
    /// </summary>
    public class CreateAccountViewModel : LoginBaseViewModel
    {
        /// <summary>
        /// Created once per instance and holds both the form values and their validators for both
        /// steps.
        /// </summary>
        private AccountCreationInfoViewModel _accountCreationInfoViewModel;
        private string _validationError;
        private RelayCommand _createAccountCommand;
        private RelayCommand _saveOptionInfosCommand;

        public event EventHandler AccountCreated;
        public event EventHandler OptionalInfosSaved;

        public CreateAccountViewModel()
        {
            _accountCreationInfoViewModel = new AccountCreationInfoViewModel();
        }

        public AccountCreationInfoViewModel AccountCreationInfoViewModel
        {
            get { return _accountCreationInfoViewModel; }
        }

        public string ValidationError
        {
            get { return _validationError; }
            set
            {
                // PropertyChanged is raised only on a real change, so repeated identical messages
                // do not notify.
                if (_validationError != value)
                {
                    _validationError = value;
                    RaisePropertyChanged(() => ValidationError);
                }
            }
        }

        public bool CurrentUserEmailIsInvalid
        {
            // CurrentUser is the base view model's user and may be null, which reads as false
            // here.
            get { return CurrentUser != null && CurrentUser.EmailIsInvalid; }
        }

        /// <summary>
        /// The sign-up was sent (the user has an e-mail) but the account is not an active member yet.
        /// </summary>
        public bool CurrentUserAccountIsIncomplete
        {
            get { return CurrentUser != null && !CurrentUser.IsValidMember && !string.IsNullOrEmpty(CurrentUser.Email); }
        }

        public RelayCommand CreateAccountCommand
        {
            get
            {
                // Created on first use; its can-execute check evaluates the mandatory validators
                // on every query.
                return _createAccountCommand ?? (_createAccountCommand = new RelayCommand(
                    async () => await ExecuteCreateAccountAsync(),
                    () => CanCreateAccount));
            }
        }

        /// <summary>
        /// Asking also evaluates the validators, so their messages show.
        /// </summary>
        public bool CanCreateAccount
        {
            get
            {
                _accountCreationInfoViewModel.EvaluateFields();
                // Mandatory validity is read right after evaluation, so it reflects the current
                // field values.
                return _accountCreationInfoViewModel.IsMandoryInfosValid;
            }
        }

        public RelayCommand SaveOptionInfosCommand
        {
            get
            {
                return _saveOptionInfosCommand ?? (_saveOptionInfosCommand = new RelayCommand(
                    async () => await ExecuteSaveOptionInfosAsync(),
                    () => CanSaveOptionInfos));
            }
        }

        public bool CanSaveOptionInfos
        {
            get
            {
                // Same pattern as CanCreateAccount, but for the optional fields only.
                _accountCreationInfoViewModel.EvaluateOptionalFields();
                return _accountCreationInfoViewModel.IsOptionalInfosValid;
            }
        }

        private async Task ExecuteCreateAccountAsync()
        {
            // A second run while one is in flight returns at once without touching the error
            // state.
            if (IsBusy) return;
            IsBusy = true;
            ErrorMessage = null;
            // Cleared to an empty string, not null, before each attempt.
            ValidationError = string.Empty;
            try
            {
                var info = _accountCreationInfoViewModel;
                // Only username, e-mail and password are set, so the other fields are null and
                // left out of the PATCH; the stored password becomes the new one since the account
                // stays the same.
                CurrentUser = await User.UpdateUser(new User { Username = info.Username, Email = info.Email, Password = info.Password });

                if (AccountCreated != null)
                    AccountCreated(this, new EventArgs());
            }
            catch (Exception ex)
            {
                // Validation failures go to the field validators; any other exception is handled
                // by the base class.
                if (ex is ApiValidationException)
                    HandleDataValidationError((ApiValidationException)ex);
                else
                    HandleException(ex);
            }

            // Reached after both success and a handled failure, since every exception is caught
            // above.
            IsBusy = false;
        }

        /// <summary>
        /// "XX" (no country) is sent as "", like on the profile editing page.
        /// </summary>
        private async Task ExecuteSaveOptionInfosAsync()
        {
            if (IsBusy) return;
            IsBusy = true;
            ErrorMessage = null;
            ValidationError = string.Empty;
            try
            {
                var info = _accountCreationInfoViewModel;
                string countryCode = info.CountryCode;
                // Null or "XX" country and a blank zip both go out as "", while a null Birthyear
                // is left out of the PATCH.
                var changes = new User
                {
                    Country = countryCode == null || countryCode == "XX" ? "" : countryCode,
                    Zipcode = string.IsNullOrWhiteSpace(info.Zip) ? "" : info.Zip,
                    Birthyear = info.BirthYear,
                    Language = info.LanguageCode != CurrentUser.Language ? info.LanguageCode : null
                };
                CurrentUser = await User.UpdateUser(changes);

                if (OptionalInfosSaved != null)
                    OptionalInfosSaved(this, new EventArgs());
            }
            catch (Exception ex)
            {
                if (ex is ApiValidationException)
                    HandleDataValidationError((ApiValidationException)ex);
                else
                    HandleException(ex);
            }

            IsBusy = false;
        }

        /// <summary>
        /// Server field errors go to the matching validator, and all of them to ValidationError.
        /// </summary>
        private void HandleDataValidationError(ApiValidationException ex)
        {
            var info = _accountCreationInfoViewModel;
            foreach (var fieldException in ex.FieldExceptions)
            {
                ISyntaxValidator validator = null;
                // Field names arrive Pascal-cased by Api.FieldErrors; unmatched names such as
                // Country or NonFieldErrors get no validator but still reach ValidationError.
                switch (fieldException.Field)
                {
                    case "Username": validator = info.UserNameValidator; break;
                    case "Email": validator = info.EmailValidator; break;
                    case "Password": validator = info.PasswordValidator; break;
                    case "Zipcode": validator = info.ZipValidator; break;
                    case "Birthyear": validator = info.BirthyearValidator; break;
                }
                if (validator != null)
                {
                    // Replaces the validator's messages with the server's and marks it invalid so
                    // the form shows them.
                    validator.ViolationsMessages = fieldException.Errors.ToArray();
                    validator.IsValid = false;
                }
            }
            // All messages joined by newlines; e.g. Username ["a"] and Password ["b","c"] give
            // "a\nb\nc".
            ValidationError = string.Join("\n", ex.FieldExceptions.SelectMany(f => f.Errors));
        }
    }
}
