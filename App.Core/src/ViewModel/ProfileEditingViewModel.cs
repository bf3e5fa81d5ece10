/*
 * Edits the optional profile fields of CurrentUser through an AccountUpdateInfoViewModel that is
 * seeded from the user when constructed. The update command gathers only the fields that differ
 * from CurrentUser into a fresh User, sends it through User.UpdateUser, replaces CurrentUser with
 * the result and raises OptionalInfosSaved. API validation errors are pushed back onto the zip and
 * birth-year validators, and any other error goes to HandleException.
 */
using System;
using System.Threading.Tasks;
using App.Core.Model;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Ixsavik;

namespace App.Core.ViewModel
{
    public class ProfileEditingViewModel : ViewModelBase
    {
        private AccountUpdateInfoViewModel _accountUpdateInfoViewModel;
        private string _validationError;

        public event EventHandler OptionalInfosSaved;

        public ProfileEditingViewModel()
        {
            _accountUpdateInfoViewModel = new AccountUpdateInfoViewModel();
            // Falls back to "XX" for a missing country, and to the current locale's culture name
            // for a missing language.
            _accountUpdateInfoViewModel.CountryCode = string.IsNullOrEmpty(CurrentUser.Country) ? "XX" : CurrentUser.Country;
            _accountUpdateInfoViewModel.Zip = CurrentUser.Zipcode;
            _accountUpdateInfoViewModel.BirthYear = CurrentUser.Birthyear;
            _accountUpdateInfoViewModel.LanguageCode = string.IsNullOrEmpty(CurrentUser.Language) ? Ixsavik.Language.Locale.Instance.CultureInfo.Name : CurrentUser.Language;
            IsReady = true;
        }

        public string ValidationError
        {
            get { return _validationError; }
            set
            {
                if (_validationError != value)
                {
                    _validationError = value;
                    RaisePropertyChanged(() => ValidationError);
                }
            }
        }

        private RelayCommand _updateAccountCommand;

        public RelayCommand UpdateAccountCommand
        {
            get
            {
                // The command is created once; its can-execute check re-runs field evaluation each
                // time it is queried.
                return _updateAccountCommand
                    ?? (_updateAccountCommand = new RelayCommand(
                                                  async ( ) => { await ExecuteUpdateAccountAsync(); },
                                                  () => CanUpdateAccount));
            }
        }

        private async Task ExecuteUpdateAccountAsync()
        {
            // IsBusy guards against a second run starting while an update is awaiting.
            if (IsBusy) return;
            IsBusy = true;
            ErrorMessage = null;
            ValidationError = string.Empty;
            try
            {
                var modifiedUser = new User();
                bool modified = false;
                // string.Equals treats null and "" as different, so a null Zip against a stored ""
                // counts as modified and sends "".
                if (!string.Equals(_accountUpdateInfoViewModel.Zip, CurrentUser.Zipcode))
                {
                    modified = true;
                    string zipCode = _accountUpdateInfoViewModel.Zip;
                    if (string.IsNullOrWhiteSpace(zipCode)) zipCode = "";
                    modifiedUser.Zipcode = zipCode;
                }
                if (!string.Equals(_accountUpdateInfoViewModel.CountryCode, CurrentUser.Country))
                {
                    modified = true;
                    string countryCode = _accountUpdateInfoViewModel.CountryCode;
                    // "XX" is sent to the API as an empty country.
                    if (countryCode.Equals("XX"))
                        countryCode = "";
                    modifiedUser.Country = countryCode;
                    // Any country change also sends the zip, even if the zip itself is unchanged.
                    string zipCode = _accountUpdateInfoViewModel.Zip;
                    if (string.IsNullOrWhiteSpace(_accountUpdateInfoViewModel.Zip))
                        zipCode = "";
                    modifiedUser.Zipcode = zipCode;
                }
                if (!string.Equals(_accountUpdateInfoViewModel.BirthYear, CurrentUser.Birthyear))
                {
                    modified = true;
                    modifiedUser.Birthyear = _accountUpdateInfoViewModel.BirthYear;
                }
                if (!string.Equals(_accountUpdateInfoViewModel.LanguageCode, CurrentUser.Language))
                {
                    modified = true;
                    modifiedUser.Language = _accountUpdateInfoViewModel.LanguageCode;
                }
                // Without changes no request is made, but OptionalInfosSaved is still raised
                // below.
                if (modified)
                {
                    CurrentUser = await User.UpdateUser(modifiedUser);
                }

                if (OptionalInfosSaved != null)
                    OptionalInfosSaved(this, new EventArgs());
            }
            catch (Exception ex)
            {
                // Field-level API errors become validator messages; any other exception goes to
                // the base handler.
                if (ex is Comm.ApiValidationException)
                {
                    HandleDataValidationError((Comm.ApiValidationException) ex);
                }
                else
                    HandleException(ex);
            }

            // Runs after both success and handled failure, so the command can be executed again.
            IsBusy = false;
        }

        public bool CanUpdateAccount
        {
            get
            {
                _accountUpdateInfoViewModel.EvaluateFields();
                return _accountUpdateInfoViewModel.IsValid;
            }
        }

        public AccountUpdateInfoViewModel AccountUpdateInfoViewModel
        {
            get { return _accountUpdateInfoViewModel; }
        }

        private void HandleDataValidationError(Comm.ApiValidationException ex)
        {
            // Only "Birthyear" and "Zipcode" are mapped (case-sensitive); errors for other fields
            // are dropped, though the general message below is still set.
            foreach (var fieldException in ex.FieldExceptions)
            {
                if (string.Equals(fieldException.Field, "Birthyear"))
                {
                    _accountUpdateInfoViewModel.BirthyearValidator.ViolationsMessages = fieldException.Errors.ToArray();
                    _accountUpdateInfoViewModel.BirthyearValidator.IsValid = false;
                }
                if (string.Equals(fieldException.Field, "Zipcode"))
                {
                    _accountUpdateInfoViewModel.ZipValidator.ViolationsMessages = fieldException.Errors.ToArray();
                    _accountUpdateInfoViewModel.ZipValidator.IsValid = false;
                }
            }
            ValidationError = TogetherStrings.Localize("ProfileEditingError");
        }
    }

    /// <summary>
    /// Carries no message or data beyond what the parameterless Exception constructor sets.
    /// </summary>
    public class ProfileOptionalFieldRequiredException : Exception
    {
        public ProfileOptionalFieldRequiredException()
            : base()
        {
        }
    }
}
