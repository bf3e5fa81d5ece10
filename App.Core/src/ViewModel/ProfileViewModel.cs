/*
 * Backs the profile page: the load command fetches the current user from the server again and
 * stores it in CurrentUser. Every content property reads from that user and falls back to the dash
 * when the user or the field is missing. Captions come only from localized string keys and do not
 * depend on the load. A failed load leaves the previous user in place and offers this same command
 * as the retry.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using App.Core.Comm;
using App.Core.Model;

namespace App.Core.ViewModel
{
    /// <summary>
    /// The member's profile overview: the username, four boxes (birth year, language, nationality,
    /// zip) and the e-mail. Loading fetches the user from the server again.
    /// </summary>
    public class ProfileViewModel : ViewModelBase
    {
        /// <summary>
        /// Shown for a missing user or field; ValueOrEmpty maps both null and empty strings to it.
        /// </summary>
        private const string Empty = "-";

        public override RelayCommand LoadDataCommand
        {
            get { return _loadDataCommand ?? (_loadDataCommand = new RelayCommand(async () => await ExecuteLoadProfileAsync())); }
        }

        async Task ExecuteLoadProfileAsync()
        {
            // A second tap while a load is running is ignored, so no parallel reload starts.
            if (IsBusy)
                return;

            // Clears the error of an earlier attempt before this one starts.
            ErrorMessage = null;
            IsBusy = true;

            try
            {
                CurrentUser = await User.ReloadUser();
                IsReady = true;
            }
            catch (Exception ex)
            {
                // Pointing RetryCommand at the load command makes a retry run this same reload.
                RetryCommand = LoadDataCommand;
                HandleException(ex);
            }

            // Reset after success and after failure, since the catch absorbs the exception;
            // otherwise the IsBusy guard would block every later load.
            IsBusy = false;
        }

        public string OverviewUsername
        {
            get { return CurrentUser == null ? Empty : CurrentUser.Username; }
        }

        public string OverviewBoxOneCaption
        {
            get { return TogetherStrings.Localize("FormLabelBirthyear"); }
        }

        public string OverviewBoxOneContent
        {
            get { return ValueOrEmpty(CurrentUser == null ? null : CurrentUser.Birthyear); }
        }

        public string OverviewBoxTwoCaption
        {
            get { return TogetherStrings.Localize("FormLabelLanguage"); }
        }

        /// <summary>
        /// The language's name in its own language, e.g. "Deutsch".
        /// </summary>
        public string OverviewBoxTwoContent
        {
            get
            {
                var code = CurrentUser == null ? null : CurrentUser.Language;
                // SupportedLanguages pairs names (keys) with codes (values), and the first pair
                // whose value equals the user's code gives the name. With no match, FirstOrDefault
                // yields a default pair whose null Key becomes the dash.
                return ValueOrEmpty(Ixsavik.Config.Instance<ISupportedLanguages>().SupportedLanguages.FirstOrDefault(l => l.Value == code).Key);
            }
        }

        public string OverviewBoxThreeCaption
        {
            get { return TogetherStrings.Localize("FormLabelNationality"); }
        }

        /// <summary>
        /// The country's name; no country, or the "XX" placeholder, shows as empty.
        /// </summary>
        public string OverviewBoxThreeContent
        {
            get
            {
                string name = null;
                // TryGetValue leaves name null for a code missing from the list, so an unknown
                // country also shows the dash.
                if (CurrentUser != null && !string.IsNullOrEmpty(CurrentUser.Country) && CurrentUser.Country != "XX")
                    Country.GetList().TryGetValue(CurrentUser.Country, out name);
                return ValueOrEmpty(name);
            }
        }

        public string OverviewBoxFourCaption
        {
            get { return TogetherStrings.Localize("FormLabelZip"); }
        }

        public string OverviewBoxFourContent
        {
            get { return ValueOrEmpty(CurrentUser == null ? null : CurrentUser.Zipcode); }
        }

        public string OverviewEmailCaption
        {
            get { return TogetherStrings.Localize("FormLabelEmail"); }
        }

        public string OverviewEmail
        {
            // HasEmail already checks for a null user, so reading CurrentUser.Email cannot throw
            // here.
            get { return HasEmail ? CurrentUser.Email : Empty; }
        }

        public bool HasEmail
        {
            get { return CurrentUser != null && !string.IsNullOrEmpty(CurrentUser.Email); }
        }

        static string ValueOrEmpty(string value)
        {
            return string.IsNullOrEmpty(value) ? Empty : value;
        }
    }
}
