/*
 * Keeps the editable profile fields of an existing account in one AccountInfos object and exposes
 * them as bindable properties that raise change notifications. Zip and birth year pass through
 * SyntaxValidators, and EvalValidity turns those validators' results into IsValid. Country and
 * language are each offered three ways: display name, code and picker index. All three read and
 * write the same stored code. The country list is loaded lazily and cached, and the language map
 * is read once at construction. ProfileEditingViewModel fills CountryCode, Zip, BirthYear and
 * LanguageCode right after construction, and it calls EvaluateFields each time it checks whether
 * an update may run.
 */
using App.Core.Comm;
using App.Core.Model;
using Ixsavik;
using Ixsavik.DataValidation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace App.Core.ViewModel
{
    /// <summary>
    /// A plain holder for the editable profile fields. Email is kept here too, but no validator
    /// checks it.
    /// </summary>
    public class AccountInfos : OptionalAccountInfos
    {
        public string Email { get; set; }
    }

    /// <summary>
    /// The profile-edit counterpart of the sign-up view model. Only zip and birth year are
    /// validated, and IsValid starts out false until a setter runs EvalValidity.
    /// </summary>
    public class AccountUpdateInfoViewModel : ViewModelBase
    {
        /// <summary>
        /// The single backing store. Country and Language hold codes, not display names.
        /// </summary>
        private AccountInfos _accountInfos;

        /// <summary>
        /// Only EvalValidity changes this. It runs from the Email, Zip, Country, CountryCode and
        /// BirthYear setters, but the language setters never reach it.
        /// </summary>
        private bool _isValid;

        private SyntaxValidator _zipValidator;
        private SyntaxValidator _birthyearValidator;

        private Dictionary<string, string> _countries;
        /// <summary>
        /// Keys are display names and values are codes, as the Language getter and setter show by
        /// mapping one to the other.
        /// </summary>
        private Dictionary<string, string> _supportedLanguages;

        public AccountUpdateInfoViewModel()
        {
            _supportedLanguages = Ixsavik.Config.Instance<ISupportedLanguages>().SupportedLanguages;

            _accountInfos = new AccountInfos();

            _zipValidator = new SyntaxValidator();
            // An empty zip passes. A non-empty one must be exactly four characters from digits,
            // '.' and '_'. For example, "8001" passes, "80a1" fails the first rule and "800" fails
            // the second.
            _zipValidator.CanBeEmpty = true;
            _zipValidator.AddRule(new SyntaxRule("^[0-9._]*$", TogetherStrings.Localize("ErrorOnlyNumber")));
            _zipValidator.AddRule(new SyntaxRule("^.{4}$", TogetherStrings.Localize("ErrorInvalidZipCode")));
            // The validator starts with an empty input while the Zip property itself is still null
            // until a setter runs.
            _zipValidator.Input = string.Empty;

            _birthyearValidator = new SyntaxValidator();
            _birthyearValidator.CanBeEmpty = true;
            _birthyearValidator.AddRule(new SyntaxRule("^[0-9._]*$", TogetherStrings.Localize("ErrorOnlyNumber")));
            _birthyearValidator.AddRule(new SyntaxRule("^.{4}$", TogetherStrings.Localize("Error4Digits")));
            // For example, "2005" passes all three rules, "2105" fails only this one, and "19a5"
            // already fails the first rule.
            _birthyearValidator.AddRule(new SyntaxRule("^(19|20)\\d{2}$", TogetherStrings.Localize("ErrorBirthyearNotValid")));
            _birthyearValidator.Input = string.Empty;
        }

        public string Email
        {
            get { return _accountInfos.Email; }
            set
            {
                if (value == _accountInfos.Email) return;
                // A null e-mail throws here, because Trim is called on it.
                var newEmail = value.Trim();
                _accountInfos.Email = newEmail;
                // The e-mail has no validator, so this recomputes validity from zip and birth year
                // only.
                EvalValidity();
                RaisePropertyChanged("Email");
            }
        }

        public string Zip
        {
            get { return _accountInfos.Zip; }
            set
            {
                if (value == _accountInfos.Zip) return;
                // Unlike Email, the zip is stored and validated untrimmed, so " 800" fails the
                // character rule.
                _accountInfos.Zip = value;
                _zipValidator.Input = value;
                EvalValidity();
                RaisePropertyChanged("Zip");
            }
        }

        public ISyntaxValidator ZipValidator
        {
            get { return _zipValidator; }
        }

        private Dictionary<string, string> SupportedCountryCodes
        {
            get
            {
                // The list is fetched on first access and reused afterwards. Every country getter
                // and setter goes through this cache.
                if (_countries == null)
                    _countries = Model.Country.GetList("");
                return _countries;
            }
        }

        public string[] SupportedCountries
        {
            get
            {
                // The order of these names follows the Keys order that CountryIndex uses, so a
                // picker position means the same entry in both.
                return SupportedCountryCodes.Values.ToArray();
            }
        }

        public string Country
        {
            get
            {
                // If Country is still null, ContainsKey throws. The country code must be set
                // first, as ProfileEditingViewModel does in its constructor.
                if (!SupportedCountryCodes.ContainsKey(_accountInfos.Country))
                    return null;

                return SupportedCountryCodes[_accountInfos.Country];
            }
            set
            {
                if (!SupportedCountryCodes.ContainsValue(value))
                    throw new ArgumentOutOfRangeException();

                // The ContainsValue check above guarantees a match, so Key is never the default
                // null. If two names are equal, the first key wins.
                var newValue = SupportedCountryCodes.FirstOrDefault(x => x.Value == value).Key;
                if (newValue == _accountInfos.Country)
                    return;

                _accountInfos.Country = newValue;
                // Validity does not depend on country, but it is recomputed here all the same.
                EvalValidity();
                RaisePropertyChanged("Country");
                RaisePropertyChanged("CountryCode");
            }
        }

        public string CountryCode
        {
            get
            {
                // Unlike the sign-up view model, there is no null check here, so a null country
                // throws instead of returning null.
                if (!SupportedCountryCodes.ContainsKey(_accountInfos.Country))
                    return null;
                return _accountInfos.Country;
            }
            set
            {
                if (!SupportedCountryCodes.ContainsKey(value))
                    throw new ArgumentOutOfRangeException();
                if (value == _accountInfos.Country)
                    return;

                _accountInfos.Country = value;
                EvalValidity();
                RaisePropertyChanged("CountryCode");
                RaisePropertyChanged("Country");
            }
        }

        public int CountryIndex
        {
            get
            {
                // A null stored code throws from ContainsKey, and an unlisted code returns 0, the
                // same index as the first country.
                if (!SupportedCountryCodes.ContainsKey(_accountInfos.Country))
                    return 0;
                // For example, with keys [A, B, C] and stored code B, this returns 1.
                return SupportedCountryCodes.Keys.ToList().IndexOf(_accountInfos.Country);
            }

            set
            {
                // ElementAt throws for a position outside the list. A valid position is passed on
                // to the CountryCode setter, which does the key check and raises both
                // notifications.
                CountryCode = SupportedCountryCodes.Keys.ToList().ElementAt(value);
            }
        }

        public bool IsValid
        {
            get { return _isValid; }
            private set
            {
                if (value == _isValid) return;
                _isValid = value;
                RaisePropertyChanged("IsValid");
            }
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
                if (!_supportedLanguages.ContainsValue(_accountInfos.Language))
                    return null;

                // A linear scan that returns the first display name mapped to the stored code.
                foreach (var language in _supportedLanguages)
                {
                    if (language.Value == _accountInfos.Language)
                        return language.Key;
                }
                return null;
            }
            set
            {
                // A null key throws ArgumentNullException from the dictionary rather than
                // ArgumentOutOfRangeException.
                if (!_supportedLanguages.ContainsKey(value))
                    throw new ArgumentOutOfRangeException();

                if (_supportedLanguages[value] == _accountInfos.Language)
                    return;

                // The code is stored, not the display name the caller passed in.
                _accountInfos.Language = _supportedLanguages[value];
                RaisePropertyChanged("Language");
                RaisePropertyChanged("LanguageCode");
            }
        }

        public string LanguageCode
        {
            get
            {
                if (!_supportedLanguages.ContainsValue(_accountInfos.Language))
                    return null;
                return _accountInfos.Language;
            }
            set
            {
                if (!_supportedLanguages.ContainsValue(value))
                    throw new ArgumentOutOfRangeException();
                if (value == _accountInfos.Language)
                    return;

                _accountInfos.Language = value;
                RaisePropertyChanged("Language");
                RaisePropertyChanged("LanguageCode");
            }
        }

        public int SelectedLanguageIndex
        {
            get
            {
                if (!_supportedLanguages.ContainsValue(_accountInfos.Language))
                    return 0;

                // Values and Keys enumerate in the same order, so this index matches a position in
                // SupportedLanguages.
                return _supportedLanguages.Values.ToList().IndexOf(_accountInfos.Language);
            }

            set
            {
                // This goes through the LanguageCode setter, so its membership check and both
                // notifications apply.
                LanguageCode = _supportedLanguages.Values.ToList().ElementAt(value);
            }
        }

        public string BirthYear
        {
            get { return _accountInfos.BirthYear; }
            set
            {
                // The birth year is not trimmed, and a null value is accepted and passed on to the
                // validator.
                if (_accountInfos.BirthYear == value) return;
                _accountInfos.BirthYear = value;
                _birthyearValidator.Input = value;
                EvalValidity();
                RaisePropertyChanged("BirthYear");
            }
        }

        public SyntaxValidator BirthyearValidator
        {
            get { return _birthyearValidator; }
        }

        /// <summary>
        /// Country and language do not count toward validity here. Only the zip and birth-year
        /// validator results decide it.
        /// </summary>
        private void EvalValidity()
        {
            // This reads the validators' current results and does not call Evaluate on them.
            if (!ZipValidator.IsValid)
            {
                IsValid = false;
                return;
            }
            if (!BirthyearValidator.IsValid)
            {
                IsValid = false;
                return;
            }

            IsValid = true;
        }

        /// <summary>
        /// This refreshes the two validators, but it does not call EvalValidity, so IsValid keeps
        /// the value from the last setter that ran.
        /// </summary>
        public void EvaluateFields()
        {
            _birthyearValidator.Evaluate();
            _zipValidator.Evaluate();
        }

        /// <summary>
        /// Always returns true.
        /// </summary>
        public bool OptionalInfosFilled
        {
            get
            {
                return true;
            }
        }
    }
}
