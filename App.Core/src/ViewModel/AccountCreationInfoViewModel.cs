/*
 * Backs an account sign-up form: mandatory fields (username, email, password) and optional fields
 * (zip, country, birth year, language) are stored in two plain holder objects, and each property
 * setter pushes the new text into a matching validator. After each mandatory or country, zip or
 * birth-year edit, the setter recomputes an aggregate flag (IsMandoryInfosValid or
 * IsOptionalInfosValid) from the validators' current IsValid values and raises change
 * notifications. Validators are only re-run when EvaluateFields or EvaluateOptionalFields is
 * called, so those calls decide what the aggregate checks see. Country and language are each
 * exposed three ways (display text, code, list index), all backed by one stored code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Core.Comm;
using App.Core.Model;
using Ixsavik;
using Ixsavik.DataValidation;

namespace App.Core.ViewModel
{
    public class MandatoryAccountInfos
    {
        public string Username { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
    }

    public class OptionalAccountInfos
    {
        public string Zip { get; set; }
        public string Country { get; set; }
        public string BirthYear { get; set; }
        public string Language { get; set; }
    }

    /// <summary>
    /// Starts with mandatory info invalid and optional info valid, because every optional field may
    /// be left empty.
    /// </summary>
    public class AccountCreationInfoViewModel : ViewModelBase
    {
        private MandatoryAccountInfos _mandatoryAccountInfos;
        private OptionalAccountInfos _optionalAccountInfos;
        private bool _isMandatoryInfosValid;
        private bool _isOptionalInfosValid = true;

        private SyntaxValidator _usernameValidator;
        private SyntaxValidator _emailValidator;
        private PasswordValidator _passwordValidator;

        private SyntaxValidator _zipValidator;
        private SyntaxValidator _birthyearValidator;

        private Dictionary<string, string> _countries;
        private Dictionary<string, string> _supportedLanguages;

        public AccountCreationInfoViewModel()
        {
            // Language map used by Language, LanguageCode and SelectedLanguageIndex: the getters
            // return its keys as Language and its values as LanguageCode.
            _supportedLanguages = Ixsavik.Config.Instance<ISupportedLanguages>().SupportedLanguages;

            _mandatoryAccountInfos = new MandatoryAccountInfos();
            _optionalAccountInfos = new OptionalAccountInfos();
            // The country code starts as "XX" rather than null, so CountryCode and CountryIndex
            // work before the user picks a country.
            _optionalAccountInfos.Country = "XX";
            
            _usernameValidator = new SyntaxValidator();
            // Rules are checked as a whole string: "ab" fails the 3–30 length rule, and "ab!" also
            // fails the character rule.
            _usernameValidator.AddRule(new SyntaxRule("^.{3,30}$", TogetherStrings.Localize("ErrorWrongUsername")));
            _usernameValidator.AddRule(new SyntaxRule("^[a-zA-Z0-9 ._@+-]*$", TogetherStrings.Localize("ErrorOnlyAlphaNumericChars")));
            _usernameValidator.Input = string.Empty;

            _emailValidator = new SyntaxValidator();
            _emailValidator.AddRule(new SyntaxRule(SyntaxRule.EMAIL_PATTERN_NAMEATSUBDOMAINDOTDOMAIN, TogetherStrings.Localize("ErrorBadEmailSyntax")));
            _emailValidator.Input = string.Empty;

            _passwordValidator = new PasswordValidator(TogetherStrings.Localize("ErrorWrongPassword"));
            _passwordValidator.Input = string.Empty;

            _zipValidator = new SyntaxValidator();
            // Empty zip is accepted; otherwise it must be exactly four characters from digits, '.'
            // or '_', so "1234" passes and "12345" fails the length rule.
            _zipValidator.CanBeEmpty = true;
            _zipValidator.AddRule(new SyntaxRule("^[0-9._]*$", TogetherStrings.Localize("ErrorOnlyNumber")));
            _zipValidator.AddRule(new SyntaxRule("^.{4}$", TogetherStrings.Localize("ErrorInvalidZipCode")));
            _zipValidator.Input = string.Empty;

            _birthyearValidator = new SyntaxValidator();
            _birthyearValidator.CanBeEmpty = true;
            _birthyearValidator.AddRule(new SyntaxRule("^[0-9._]*$", TogetherStrings.Localize("ErrorOnlyNumber")));
            _birthyearValidator.AddRule(new SyntaxRule("^.{4}$", TogetherStrings.Localize("Error4Digits")));
            // "1985" passes all three birth-year rules, "85" fails the four-character rule, and
            // "2100" passes the first two but fails the 19xx/20xx rule.
            _birthyearValidator.AddRule(new SyntaxRule("^(19|20)\\d{2}$", TogetherStrings.Localize("ErrorBirthyearNotValid")));
            _birthyearValidator.Input = string.Empty;
        }

        public string Username
        {
            get { return _mandatoryAccountInfos.Username; }
            // Equality is tested on the untrimmed value, so setting " bob" while "bob" is stored
            // still stores "bob" again and raises a notification; a null value that differs from
            // the stored one makes Trim throw.
            set
            {
                if (value == _mandatoryAccountInfos.Username) return;
                var newUsername = value.Trim();
                _mandatoryAccountInfos.Username = newUsername;
                // Only the trimmed text reaches the validator, so leading or trailing spaces never
                // cause a rule failure. Email and Password follow the same pattern.
                _usernameValidator.Input = newUsername;
                EvalMandatoryInfosValidity();
                RaisePropertyChanged("Username");
            }
        }

        public ISyntaxValidator UserNameValidator
        {
            get { return _usernameValidator; }
        }

        public string Email
        {
            get { return _mandatoryAccountInfos.Email; }
            set
            {
                if (value == _mandatoryAccountInfos.Email) return;
                var newEmail = value.Trim();
                _mandatoryAccountInfos.Email = newEmail;
                _emailValidator.Input = newEmail;
                EvalMandatoryInfosValidity();
                RaisePropertyChanged("Email");
            }
        }

        public ISyntaxValidator EmailValidator
        {
            get { return _emailValidator; }
        }

        public string Password
        {
            get { return _mandatoryAccountInfos.Password; }
            set
            {
                if (value == _mandatoryAccountInfos.Password) return;
                var newPassword = value.Trim();
                _mandatoryAccountInfos.Password = newPassword;
                _passwordValidator.Input = newPassword;
                EvalMandatoryInfosValidity();
                RaisePropertyChanged("Password");
            }
        }

        public ISyntaxValidator PasswordValidator
        {
            get { return _passwordValidator; }
        }

        public string TermsAndConditionUrl
        {
            get { return "http://www.community-terms.example/page/terms/"; }
        }

        public bool IsMandoryInfosValid
        {
            get { return _isMandatoryInfosValid; }
            // Notifies only on an actual change, so bindings don't refresh on every keystroke that
            // leaves the result unchanged.
            private set
            {
                if (value == _isMandatoryInfosValid) return;
                _isMandatoryInfosValid = value;
                RaisePropertyChanged("IsMandoryInfosValid");
            }
        }

        /// <summary>
        /// Runs the rules on the current inputs; passing true re-checks username and zip but leaves
        /// email and password results as they were. Birth year is checked only by
        /// EvaluateOptionalFields.
        /// </summary>
        public void EvaluateFields(bool ignoreEmailPassword = false)
        {
            _usernameValidator.Evaluate();

            if (!ignoreEmailPassword)
            {
                _emailValidator.Evaluate();
                _passwordValidator.Evaluate();
            }

            _zipValidator.Evaluate();
        }

        public void EvaluateOptionalFields()
        {
            _birthyearValidator.Evaluate();
        }

        /// <summary>
        /// Checks stop at the first failure: empty fields are caught first, then each validator's
        /// last IsValid in turn; all six must pass to set the flag true.
        /// </summary>
        private void EvalMandatoryInfosValidity()
        {
            if (string.IsNullOrEmpty(Username))
            {
                IsMandoryInfosValid = false;
                return;
            }
            if (string.IsNullOrEmpty(Email))
            {
                IsMandoryInfosValid = false;
                return;
            }
            if (string.IsNullOrEmpty(Password))
            {
                IsMandoryInfosValid = false;
                return;
            }

            if (!UserNameValidator.IsValid)
            {
                IsMandoryInfosValid = false;
                return;
            }

            if (!EmailValidator.IsValid)
            {
                IsMandoryInfosValid = false;
                return;
            }

            if (!PasswordValidator.IsValid)
            {
                IsMandoryInfosValid = false;
                return;
            }

            IsMandoryInfosValid = true;
        }

        /// <summary>
        /// Loaded on first access and then cached; keys are country codes and values are the
        /// display names returned by Country.
        /// </summary>
        private Dictionary<string, string> SupportedCountryCodes
        {
            get
            {
                if (_countries == null)
                    _countries = Model.Country.GetList("");
                return _countries;
            }
        }

        public string[] SupportedCountries
        {
            get
            {
                // Keys and Values of one dictionary enumerate in matching order, so an index in
                // this array lines up with CountryIndex.
                return SupportedCountryCodes.Values.ToArray();
            }
        }

        public string Country
        {
            get
            {
                // A stored code missing from the list reads as null here, which
                // EvalOptionalInfosValidity treats as invalid.
                if (!SupportedCountryCodes.ContainsKey(_optionalAccountInfos.Country))
                    return null;

                return SupportedCountryCodes[_optionalAccountInfos.Country];
            }
            set
            {
                // Accepts a display name, not a code; an unknown name throws
                // ArgumentOutOfRangeException.
                if (!SupportedCountryCodes.ContainsValue(value))
                    throw new ArgumentOutOfRangeException();

                // If two codes share a name, the first one in enumeration order is stored.
                var newValue = SupportedCountryCodes.FirstOrDefault(x => x.Value == value).Key;
                if (newValue == _optionalAccountInfos.Country)
                    return;

                _optionalAccountInfos.Country = newValue;
                EvalOptionalInfosValidity();
                // Both views of the country change together, so both are notified.
                RaisePropertyChanged("Country");
                RaisePropertyChanged("CountryCode");
            }
        }

        public string CountryCode
        {
            get
            {
                if (_optionalAccountInfos.Country == null || !SupportedCountryCodes.ContainsKey(_optionalAccountInfos.Country))
                    return null;
                return _optionalAccountInfos.Country;
            }
            set
            {
                if (!SupportedCountryCodes.ContainsKey(value))
                    throw new ArgumentOutOfRangeException();
                if (value == _optionalAccountInfos.Country)
                    return;

                _optionalAccountInfos.Country = value;
                EvalOptionalInfosValidity();
                RaisePropertyChanged("CountryCode");
                RaisePropertyChanged("Country");
            }
        }

        /// <summary>
        /// Returns 0 when the stored code isn't in the list, the same index as the first entry, so
        /// a bound picker shows the first country in that case.
        /// </summary>
        public int CountryIndex
        {
            get
            {
                if (_optionalAccountInfos.Country == null || !SupportedCountryCodes.ContainsKey(_optionalAccountInfos.Country))
                    return 0;
                return SupportedCountryCodes.Keys.ToList().IndexOf(_optionalAccountInfos.Country);
            }

            set
            {
                // An out-of-range index throws from ElementAt; routing through CountryCode reuses
                // its range check and its notifications.
                CountryCode = SupportedCountryCodes.Keys.ToList().ElementAt(value);
            }
        }

        public string Zip
        {
            get { return _optionalAccountInfos.Zip; }
            // Unlike the mandatory fields, the zip is stored untrimmed and a null value is
            // accepted.
            set
            {
                if (value == _optionalAccountInfos.Zip) return;
                _optionalAccountInfos.Zip = value;
                _zipValidator.Input = value;
                EvalOptionalInfosValidity();
                RaisePropertyChanged("Zip");
            }
        }

        public ISyntaxValidator ZipValidator
        {
            get { return _zipValidator; }
        }

        public string[] SupportedLanguages
        {
            get
            {
                return _supportedLanguages.Keys.ToArray();
            }
        }

        public string Language
        {
            get
            {
                // Reverse lookup from the stored code to its key; returns null when no key maps to
                // that code.
                if (!_supportedLanguages.ContainsValue(_optionalAccountInfos.Language))
                    return null;

                foreach (var language in _supportedLanguages)
                {
                    if (language.Value == _optionalAccountInfos.Language)
                        return language.Key;
                }
                return null;
            }
            set
            {
                // Language changes don't call EvalOptionalInfosValidity, so the choice of language
                // never affects IsOptionalInfosValid.
                if (value == null || !_supportedLanguages.ContainsKey(value))
                    throw new ArgumentOutOfRangeException();

                if (_supportedLanguages[value] == _optionalAccountInfos.Language)
                    return;

                _optionalAccountInfos.Language = _supportedLanguages[value];
                RaisePropertyChanged("Language");
                RaisePropertyChanged("LanguageCode");
            }
        }

        public string LanguageCode
        {
            get
            {
                if (_optionalAccountInfos.Language == null || !_supportedLanguages.ContainsValue(_optionalAccountInfos.Language))
                    return null;
                return _optionalAccountInfos.Language;
            }
            set
            {
                if (!_supportedLanguages.ContainsValue(value))
                    throw new ArgumentOutOfRangeException();
                if (value == _optionalAccountInfos.Language)
                    return;

                _optionalAccountInfos.Language = value;
                RaisePropertyChanged("Language");
                RaisePropertyChanged("LanguageCode");
            }
        }

        public int SelectedLanguageIndex
        {
            get
            {
                if (_optionalAccountInfos.Language == null || !_supportedLanguages.ContainsValue(_optionalAccountInfos.Language))
                    return 0;

                // Uses the order of Values, the same order in which SupportedLanguages lists the
                // keys.
                return _supportedLanguages.Values.ToList().IndexOf(_optionalAccountInfos.Language);
            }

            set
            {
                // An index past the end throws from ElementAt before LanguageCode is touched.
                LanguageCode = _supportedLanguages.Values.ToList().ElementAt(value);
            }
        }

        public string BirthYear
        {
            get { return _optionalAccountInfos.BirthYear; }
            set
            {
                if (_optionalAccountInfos.BirthYear == value) return;
                _optionalAccountInfos.BirthYear = value;
                _birthyearValidator.Input = value;
                EvalOptionalInfosValidity();
                RaisePropertyChanged("BirthYear");
            }
        }

        public SyntaxValidator BirthyearValidator
        {
            get { return _birthyearValidator; }
        }

        public bool IsOptionalInfosValid
        {
            get { return _isOptionalInfosValid; }
            private set
            {
                if (value == _isOptionalInfosValid) return;
                _isOptionalInfosValid = value;
                RaisePropertyChanged("IsOptionalInfosValid");
            }
        }

        /// <summary>
        /// Country must resolve to a known code, and zip and birth year must currently pass their
        /// validators; language is not checked.
        /// </summary>
        private void EvalOptionalInfosValidity()
        {
            if (string.IsNullOrEmpty(CountryCode))
            {
                IsOptionalInfosValid = false;
                return;
            }
            if (!ZipValidator.IsValid)
            {
                IsOptionalInfosValid = false;
                return;
            }
            if (!BirthyearValidator.IsValid)
            {
                IsOptionalInfosValid = false;
                return;
            }

            IsOptionalInfosValid = true;
        }
    }
}
