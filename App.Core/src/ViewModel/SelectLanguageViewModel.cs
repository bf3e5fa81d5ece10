/*
 * Lets the user pick the app language from the configured supported languages, which map a display
 * name (key) to a language code (value). LanguageCode holds the selection. Language and
 * SelectedLanguageIndex read it by name and by position in the map's value order, and their
 * setters go through LanguageCode, which rejects codes not in the map. UpdateLanguageCommand sends
 * the chosen code to the server, stores the returned user and raises LanguageIsSet. Two more
 * commands navigate to the profile or login page and to the about page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Views;
using Ixsavik.Language;
using App.Core.Model;

namespace App.Core.ViewModel
{
    public class SelectLanguageViewModel
        : ViewModelBase
    {
        #region Members

        public event EventHandler LanguageIsSet;

        Dictionary<string, string> _supportedLanguages;

        string _languageCode;

        GalaSoft.MvvmLight.Command.RelayCommand _updateLanguageCommand;

        GalaSoft.MvvmLight.Command.RelayCommand _navigateToProfileCommand;

        GalaSoft.MvvmLight.Command.RelayCommand _navigateToAboutCommand;

        #endregion

        #region Constructor

        public SelectLanguageViewModel()
        {
            _supportedLanguages = Ixsavik.Config.Instance<ISupportedLanguages>().SupportedLanguages;
            // The user's saved language is used when it is non-empty, otherwise the device culture
            // name; the value must be one of the supported codes, or the LanguageCode setter
            // throws ArgumentOutOfRangeException here.
            LanguageCode = (CurrentUser?.Language?.Length > 0) ? CurrentUser.Language : Locale.Instance.CultureInfo.Name;
        }

        #endregion

        #region Properties

        public string[] SupportedLanguagesStrings
        {
            get { return _supportedLanguages.Keys.ToArray(); }
        }

        public string Language
        {
            get
            {
                // Returns the first display name whose code matches, or null when no code is
                // selected.
                foreach (KeyValuePair<string, string> keyValuePair in _supportedLanguages)
                {
                    if (keyValuePair.Value == LanguageCode)
                        return keyValuePair.Key;
                }

                return null;
            }
            set
            {
                if (value == null || !_supportedLanguages.ContainsKey(value))
                    throw new ArgumentOutOfRangeException();

                LanguageCode = _supportedLanguages[value];
            }
        }

        public string LanguageCode
        {
            get
            {
                if (_languageCode == null || !_supportedLanguages.ContainsValue(_languageCode))
                    return null;

                return _languageCode;
            }
            set
            {
                // An unsupported code throws; the current code returns early without raising
                // change notifications.
                if (!_supportedLanguages.ContainsValue(value))
                    throw new ArgumentOutOfRangeException();

                if (value == _languageCode)
                    return;

                _languageCode = value;

                // Both names are raised because Language is derived from the same field.
                RaisePropertyChanged("Language");
                RaisePropertyChanged("LanguageCode");
            }
        }

        public int SelectedLanguageIndex
        {
            get
            {
                // An unset or unsupported code reports index 0; otherwise the index is the code's
                // position among the map's values, so the second value gives 1.
                if (_languageCode == null || !_supportedLanguages.ContainsValue(_languageCode))
                    return 0;

                return _supportedLanguages.Values.ToList().IndexOf(_languageCode);
            }
            set
            {
                // The index is turned back into a code using the same value order; an index
                // outside the map throws from ElementAt.
                LanguageCode = _supportedLanguages.Values.ToList().ElementAt(value);
            }
        }

        public GalaSoft.MvvmLight.Command.RelayCommand UpdateLanguageCommand
        {
            get
            {
                return
                    _updateLanguageCommand
                        ?? (_updateLanguageCommand
                            = new GalaSoft.MvvmLight.Command.RelayCommand(async () => await ExecuteUpdateLanguageAsync()));
            }
        }

        private async Task ExecuteUpdateLanguageAsync()
        {
            if (IsBusy)
                return;

            IsBusy = true;
            ErrorMessage = null;

            try
            {
                // Only the language is filled in on the update sent to the server, and CurrentUser
                // is replaced with what comes back; the local flag and LanguageIsSet follow only
                // if that call succeeds.
                CurrentUser = await User.UpdateUser(new User { Language = LanguageCode });

                Core.LocalStorageHelper.Instance.SetUserSelectedLanguage(true);

                if (LanguageIsSet != null)
                    LanguageIsSet(this, EventArgs.Empty);
            }
            catch (System.Exception e)
            {
                HandleException(e);
            }

            IsBusy = false;
        }

        public GalaSoft.MvvmLight.Command.RelayCommand NavigateToProfileCommand
        {
            get
            {
                return
                    _navigateToProfileCommand
                    ?? (_navigateToProfileCommand
                        = new GalaSoft.MvvmLight.Command.RelayCommand(async () => ExecuteNavigateToProfileAsync()));
            }
        }

        private async Task ExecuteNavigateToProfileAsync()
        {
            try
            {
                // Members go to their profile and everyone else to the login page; navigation
                // errors are logged rather than shown.
                if(CurrentUser.IsValidMember)
                    SimpleIoc.Default.GetInstance<INavigationService>().NavigateTo("ProfilePage");
                else
                    SimpleIoc.Default.GetInstance<INavigationService>().NavigateTo("PageLogin");
            }
            catch (Exception ex)
            {
                App.Core.Debug.Log.Report(ex);
            }
        }

        public GalaSoft.MvvmLight.Command.RelayCommand NavigateToAboutCommand
        {
            get
            {
                return
                    _navigateToAboutCommand
                    ?? (_navigateToAboutCommand = new GalaSoft.MvvmLight.Command.RelayCommand(async () => ExecuteNavigateToAboutAsync()));
            }
        }

        private async Task ExecuteNavigateToAboutAsync()
        {
            try
            {
                SimpleIoc.Default.GetInstance<INavigationService>().NavigateTo("PageAbout");
            }
            catch (Exception ex)
            {
                App.Core.Debug.Log.Report(ex);
            }
        }

        #endregion
    }
}
