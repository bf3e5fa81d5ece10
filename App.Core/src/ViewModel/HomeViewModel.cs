/*
 * Backs the home screen by exposing the current language's display key, the count of new
 * challenges and one command per destination the screen can open. Each command is built the first
 * time its property is read and kept in a matching field, and running it calls a private Execute
 * method. Each Execute method gets INavigationService from SimpleIoc.Default and navigates with a
 * page key constant from ViewModelLocator, sometimes passing a newly built view model as the
 * parameter. Any exception thrown while navigating is reported through Log.Report and goes no
 * further.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Views;

using Ixsavik;
using Ixsavik.Language;

using App.Core.Debug;

namespace App.Core.ViewModel
{
    public class HomeViewModel : ViewModelBase
    {
        #region Fields
        /// <summary>
        /// Backing fields for the command properties below. Each one stays null until its property
        /// is first read, and after that it holds the one instance that every later read returns.
        /// </summary>
        private RelayCommand _navigateToTopicsCommand;

        private RelayCommand _navigateToMultiPlayerCommand;

        private RelayCommand _navigateToNewsCommand;

        private RelayCommand _navigateToUsefulLinksCommand;

        private RelayCommand _navigateToFavoriteFurtherInfosCommand;

        private RelayCommand _navigateToTamaVideosCommand;

        private RelayCommand _navigateToChallengesCommand;

        /// <summary>
        /// This is the only command here that takes a parameter: a battle result id.
        /// </summary>
        private RelayCommand<int> _navigateToBattleResultCommand;

        private RelayCommand _navigateToContributeCommand;

        private RelayCommand _navigateToRankingCommand;

        private RelayCommand _navigateToProfileCommand;

        private RelayCommand _navigateToChangeLanguageCommand;

        private RelayCommand _navigateToAboutCommand;
        #endregion

        public HomeViewModel()
        {
            // IsReady is set straight away because nothing is loaded here. The properties below
            // fetch their data each time they are read.
            IsReady = true;
        }

        /// <summary>
        /// Looks up the supported-languages map in reverse: each value is compared with the current
        /// culture name, and the key of the first match is returned. With an entry "A" -&gt;
        /// "en-US" and current culture en-US, the result is "A". Returns null when no value
        /// matches, which includes an empty map. The map and the culture are fetched again on every
        /// read, so nothing is cached.
        /// </summary>
        public string LanguageStr
        {
            get
            {
                Dictionary<string, string> languages = Ixsavik.Config.Instance<ISupportedLanguages>().SupportedLanguages;
                string currentCulture = Locale.Instance.CultureInfo.Name;

                foreach (var language in languages)
                {
                    // String == compares ordinally and is case-sensitive, so a stored "en-us"
                    // would not match a culture name of "en-US".
                    if (currentCulture == language.Value)
                    {
                        return language.Key;
                    }
                }

                return null;
            }
        }

        public int NewChallengeCount
        {
            get
            {
                // Asks local storage on every read; this class keeps no copy of the count.
                return LocalStorageHelper.Instance.GetNewChallengesCount();
            }
        }

        public RelayCommand NavigateToTopicsCommand
        {
            get
            {
                // The ?? assignment creates the command only on the first read, so a view that
                // reads the property many times always gets the same instance. Every command
                // property below follows this pattern.
                return _navigateToTopicsCommand
                       ?? (_navigateToTopicsCommand = new RelayCommand(async () =>
                       {
                           ExecuteNavigateToTopicsAsync();
                       }));
            }
        }

        public RelayCommand NavigateToMultiPlayerCommand
        {
            get
            {
                return _navigateToMultiPlayerCommand
                       ?? (_navigateToMultiPlayerCommand = new RelayCommand(async () =>
                       {
                           // false leaves both ScrollToChallenges and IsChallengeView off on the
                           // battle home view model.
                           ExecuteNavigateToMultiPlayerAsync(false);
                       }));
            }
        }

        public RelayCommand NavigateToNewsCommand
        {
            get
            {
                return _navigateToNewsCommand
                       ?? (_navigateToNewsCommand = new RelayCommand(async () =>
                       {
                           ExecuteNavigateToNewsAsync();
                       }));
            }
        }

        public RelayCommand NavigateToUsefulLinksCommand
        {
            get
            {
                return _navigateToUsefulLinksCommand
                       ?? (_navigateToUsefulLinksCommand = new RelayCommand(async () =>
                       {
                           ExecuteNavigateToUsefulLinksAsync();
                       }));
            }
        }

        public RelayCommand NavigateToFavoriteFurtherInfosCommand
        {
            get
            {
                return _navigateToFavoriteFurtherInfosCommand ?? (_navigateToFavoriteFurtherInfosCommand = new RelayCommand(async () =>
                {
                    ExecuteNavigateToFavoriteFurtherInfosAsync();
                }));
            }
        }

        public RelayCommand NavigateToTamaVideosCommand
        {
            get
            {
                return _navigateToTamaVideosCommand
                       ?? (_navigateToTamaVideosCommand = new RelayCommand(async () =>
                       {
                           ExecuteNavigateToTamaVideosAsync();
                       }));
            }
        }

        public RelayCommand NavigateToChallengesCommand
        {
            get
            {
                return _navigateToChallengesCommand
                       ?? (_navigateToChallengesCommand = new RelayCommand(async () =>
                       {
                           // Reuses the multiplayer path, but true turns on both
                           // ScrollToChallenges and IsChallengeView.
                           ExecuteNavigateToMultiPlayerAsync(true);
                       }));
            }
        }

        /// <summary>
        /// Generic command: the bound command parameter must convert to an int, and that int is
        /// passed on as the battle result id.
        /// </summary>
        public RelayCommand<int> NavigateToBattleResultCommand
        {
            get
            {
                return _navigateToBattleResultCommand
                       ?? (_navigateToBattleResultCommand = new RelayCommand<int>(async (id) =>
                       {
                           ExecuteNavigateToBattleResultAsync(id);
                       }));
            }
        }

        public RelayCommand NavigateToContributeCommand
        {
            get
            {
                return _navigateToContributeCommand ?? (_navigateToContributeCommand = new RelayCommand(async () =>
                       {
                           ExecuteNavigateToContributeAsync();
                       }));
            }
        }

        public RelayCommand NavigateToRankingCommand
        {
            get
            {
                return _navigateToRankingCommand
                       ?? (_navigateToRankingCommand = new RelayCommand(async () =>
                       {
                           ExecuteNavigateToRankingAsync();
                       }));
            }
        }

        public RelayCommand NavigateToProfileCommand
        {
            get
            {
                return _navigateToProfileCommand
                       ?? (_navigateToProfileCommand = new RelayCommand(async () =>
                       {
                           ExecuteNavigateToProfileAsync();
                       }));
            }
        }

        public RelayCommand NavigateToChangeLanguageCommand
        {
            get
            {
                return _navigateToChangeLanguageCommand
                       ?? (_navigateToChangeLanguageCommand = new RelayCommand(async () =>
                       {
                           ExecuteNavigateToChangeLanguageAsync();
                       }));
            }
        }

        public RelayCommand NavigateToAboutCommand
        {
            get
            {
                return _navigateToAboutCommand
                       ?? (_navigateToAboutCommand = new RelayCommand(async () =>
                       {
                           ExecuteNavigateToAboutAsync();
                       }));
            }
        }

        private async Task ExecuteNavigateToTopicsAsync()
        {
            try
            {
                // Every Execute method has this shape: it resolves the navigation service on each
                // call, navigates, and catches any exception so it never leaves the command.
                SimpleIoc.Default.GetInstance<INavigationService>().NavigateTo(ViewModelLocator.TopicsPageKey);
            }
            catch (System.Exception ex)
            {
                Log.Report(ex);
            }
        }

        private async Task ExecuteNavigateToNewsAsync()
        {
            try
            {
                // News and the video list share one page key. The feed type set on the view model
                // passed as the navigation parameter decides what that page shows.
                RSSFeedItemsViewModel vm = new RSSFeedItemsViewModel(RSSFeedItemsViewModel.RSSFeedType.NewsFeedItem);
                SimpleIoc.Default.GetInstance<INavigationService>().NavigateTo(ViewModelLocator.RSSFeedItemsPageKey, vm);
            }
            catch (System.Exception ex)
            {
                Log.Report(ex);
            }
        }

        private async Task ExecuteNavigateToUsefulLinksAsync()
        {
            try
            {
                SimpleIoc.Default.GetInstance<INavigationService>().NavigateTo(ViewModelLocator.UsefulLinksPageKey);
            }
            catch (System.Exception ex)
            {
                Log.Report(ex);
            }
        }

        private async Task ExecuteNavigateToFavoriteFurtherInfosAsync()
        {
            try
            {
                SimpleIoc.Default.GetInstance<INavigationService>().NavigateTo(ViewModelLocator.FavoriteFurtherInfosPageKey);
            }
            catch (System.Exception ex)
            {
                Log.Report(ex);
            }
        }

        private async Task ExecuteNavigateToTamaVideosAsync()
        {
            try
            {
                // Same page key as news, with a different feed type on the parameter view model.
                RSSFeedItemsViewModel vm = new RSSFeedItemsViewModel(RSSFeedItemsViewModel.RSSFeedType.TamaVideo);
                SimpleIoc.Default.GetInstance<INavigationService>().NavigateTo(ViewModelLocator.RSSFeedItemsPageKey, vm);
            }
            catch (System.Exception ex)
            {
                Log.Report(ex);
            }
        }

        private async Task ExecuteNavigateToMultiPlayerAsync(bool isChallengeView)
        {
            try
            {
                // A new BattleHomeViewModel is built for each navigation and carries the flags to
                // the page as its parameter.
                SimpleIoc.Default.GetInstance<INavigationService>().NavigateTo(ViewModelLocator.BattleHomePageKey, new BattleHomeViewModel { ScrollToChallenges = isChallengeView, IsChallengeView = isChallengeView });
            }
            catch (System.Exception ex)
            {
                Log.Report(ex);
            }
        }

        private async Task ExecuteNavigateToBattleResultAsync(int id)
        {
            try
            {
                // Opens the battle home page rather than BattleResultPageKey. The id travels in
                // JumpToResult on the parameter view model.
                SimpleIoc.Default.GetInstance<INavigationService>().NavigateTo(ViewModelLocator.BattleHomePageKey, new BattleHomeViewModel { JumpToResult = id });
            }
            catch (System.Exception ex)
            {
                Log.Report(ex);
            }
        }

        private async Task ExecuteNavigateToContributeAsync()
        {
            try
            {
                SimpleIoc.Default.GetInstance<INavigationService>().NavigateTo(ViewModelLocator.ContributePageKey);
            }
            catch (System.Exception ex)
            {
                Log.Report(ex);
            }
        }

        private async Task ExecuteNavigateToRankingAsync()
        {
            try
            {
                // Uses the ranking topics key, not RankingPageKey.
                SimpleIoc.Default.GetInstance<INavigationService>().NavigateTo(ViewModelLocator.RankingTopicsPageKey);
            }
            catch (System.Exception ex)
            {
                Log.Report(ex);
            }
        }

        private async Task ExecuteNavigateToProfileAsync()
        {
            try
            {
                // Valid members are sent to their profile page; anyone else is sent to the login
                // page.
                if (CurrentUser.IsValidMember)
                {
                    SimpleIoc.Default.GetInstance<INavigationService>().NavigateTo(ViewModelLocator.ProfilePageKey);
                }
                else
                {
                    SimpleIoc.Default.GetInstance<INavigationService>().NavigateTo(ViewModelLocator.LoginPageKey);
                }
            }
            catch (System.Exception ex)
            {
                Log.Report(ex);
            }
        }

        private async Task ExecuteNavigateToChangeLanguageAsync()
        {
            try
            {
                SimpleIoc.Default.GetInstance<INavigationService>().NavigateTo(ViewModelLocator.ChangeLanguagePageKey);
            }
            catch (System.Exception ex)
            {
                Log.Report(ex);
            }
        }

        private async Task ExecuteNavigateToAboutAsync()
        {
            try
            {
                SimpleIoc.Default.GetInstance<INavigationService>().NavigateTo(ViewModelLocator.AboutPageKey);
            }
            catch (System.Exception ex)
            {
                Log.Report(ex);
            }
        }
    }
}
