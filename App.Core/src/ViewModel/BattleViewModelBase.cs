/*
 * Holds the colour schema and the navigation commands shared by the battle screens. Each public
 * command is built once on first read and cached in its field, and it calls a private method that
 * resolves the navigation service from SimpleIoc and opens a named page. The commands that load
 * data read a property that the caller sets first (NavigateToBattleId, NavigateToNewChallengeUser,
 * NavigateBattleResultId) and clear it only after the page opens. A command that changes colours
 * writes the static CurrentBattleSchema before it navigates. A failure stores a command in
 * RetryCommand and passes the exception to HandleException.
 */
using System;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using App.Core.Debug;
using Ixsavik.Toolkit.Services;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Views;
using App.Core.Comm;
using App.Core.Model;

namespace App.Core.ViewModel
{
    /// <summary>
    /// Shared base for the battle screens: it holds the colour schema and the navigation commands
    /// between challenge, search, friends, history, match and result pages.
    /// </summary>
    public class BattleViewModelBase : ViewModelBase
    {
        /// <summary>
        /// The setter is protected, so only this class and its subclasses can swap the schema;
        /// views that bind to Styles read the value picked when the view model was built.
        /// </summary>
        public App.Core.Styles.BaseStyles Styles { get; protected set; }

        /// <summary>
        /// The schema is read once here, so a later change to CurrentBattleSchema affects only view
        /// models built after it, such as the one created by the next navigation.
        /// </summary>
        public BattleViewModelBase() : base()
        {
            // Falls back to the home schema when no battle schema has been picked yet.
            Styles = App.Core.Styles.BaseStyles.CurrentBattleSchema ?? App.Core.Styles.BaseStyles.GetHomeSchema();
        }

        /// <summary>
        /// A listed player's own commands show their errors, and retry, on the screen that lists it.
        /// </summary>
        protected BattlePlayerViewModel Listed(BattlePlayerViewModel row)
        {
            // The handler captures both the row and this view model, so an error raised by the row
            // is copied onto this screen for as long as the row lives.
            row.PropertyChanged += (sender, e) =>
            {
                // A row that clears its error by setting ErrorMessage to null is ignored, so the
                // screen's own message is not cleared with it.
                if (e.PropertyName == "ErrorMessage" && row.ErrorMessage != null)
                {
                    // RetryCommand is set before ErrorMessage, so when the error appears the retry
                    // already points at the row's command rather than at this screen's previous
                    // one.
                    RetryCommand = row.RetryCommand;
                    ErrorMessage = row.ErrorMessage;
                }
            };
            // The same row is returned so a caller can wrap each row inline while building its
            // list.
            return row;
        }

        // Battle/Global Cross
        // ===================

        private RelayCommand _navigateToFacebookCommand;
        /// <summary>
        /// RelayCommand runs the async lambda without awaiting it, so Execute returns before the
        /// navigation finishes; errors are handled inside the Execute method and do not reach the
        /// caller.
        /// </summary>
        public RelayCommand NavigateToFacebookCommand
        {
            get
            {
                return _navigateToFacebookCommand
                        ?? (_navigateToFacebookCommand = new RelayCommand(
                                              async () =>
                                              {
                            await ExecuteNavigateToFacebookAsync();
                                              }));
            }
        }

        private RelayCommand _navigateToSearchCommand;
        /// <summary>
        /// Opens the search page with no parameter and no loading step.
        /// </summary>
        public RelayCommand NavigateToSearchCommand
        {
            get
            {
                return _navigateToSearchCommand
                        ?? (_navigateToSearchCommand = new RelayCommand(
                                              async () =>
                                              {
                            await ExecuteNavigateToSearchAsync();
                                              }));
            }
        }

        private RelayCommand _navigateToHistoryCommand;
        /// <summary>
        /// Opens the history page, built the same way as the search command.
        /// </summary>
        public RelayCommand NavigateToHistoryCommand
        {
            get
            {
                return _navigateToHistoryCommand
                        ?? (_navigateToHistoryCommand = new RelayCommand(
                                              async () =>
                                              {
                                                  await ExecuteNavigateToHistoryAsync();
                                              }));
            }
        }

        private RelayCommand _navigateToBattleCommand;
        /// <summary>
        /// Loads the battle whose id is in NavigateToBattleId, so the caller must set that id
        /// before calling Execute.
        /// </summary>
        public RelayCommand NavigateToBattleCommand
        {
            get
            {
                return _navigateToBattleCommand
                        ?? (_navigateToBattleCommand = new RelayCommand(
                                              async () =>
                                              {
                                                  // The schema is set on the shared static before
                                                  // navigation, so the page that opens reads the new
                                                  // colours.
                                                  App.Core.Styles.BaseStyles.CurrentBattleSchema = App.Core.Styles.BaseStyles.GetSchema(App.Core.Styles.ColorName.Blue, App.Core.Styles.ColorName.Yellow);
                                                  await ExecuteNavigateToBattleAsync();
                                              }));
            }
        }

        private RelayCommand _navigateToBattleFromResultCommand;
        /// <summary>
        /// Follows the same loading path but calls the NavigationService overload with a third
        /// argument of true.
        /// </summary>
        public RelayCommand NavigateToBattleFromResultCommand
        {
            get
            {
                return _navigateToBattleFromResultCommand
                       ?? (_navigateToBattleFromResultCommand = new RelayCommand(
                           async () =>
                           {
                               App.Core.Styles.BaseStyles.CurrentBattleSchema = App.Core.Styles.BaseStyles.GetSchema(App.Core.Styles.ColorName.Blue, App.Core.Styles.ColorName.Yellow);
                               await ExecuteNavigateToBattleFromResultAsync();
                           }));
            }
        }

        private RelayCommand _navigateToBattleRandomCommand;
        /// <summary>
        /// Uses the red and beige schema, unlike the other battle commands, which use blue and
        /// yellow.
        /// </summary>
        public RelayCommand NavigateToBattleRandomCommand
        {
            get
            {
                return _navigateToBattleRandomCommand
                        ?? (_navigateToBattleRandomCommand = new RelayCommand(
                                              async () =>
                                              {
                                                  App.Core.Styles.BaseStyles.CurrentBattleSchema = App.Core.Styles.BaseStyles.GetSchema(App.Core.Styles.ColorName.Red, App.Core.Styles.ColorName.Beige);
                                                  // Id 0 is sent to GetBattle here instead of a chosen
                                                  // battle id.
                                                  NavigateToBattleId = 0;
                                                  await ExecuteNavigateToBattleAsync();
                                              }));

            }
        }

        private RelayCommand _navigateToBattleNewChallengeCommand;
        /// <summary>
        /// Challenges the user named in NavigateToNewChallengeUser, which must be set before
        /// Execute; an empty name is logged and skipped.
        /// </summary>
        public RelayCommand NavigateToBattleNewChallengeCommand
        {
            get
            {
                return _navigateToBattleNewChallengeCommand
                        ?? (_navigateToBattleNewChallengeCommand = new RelayCommand(
                                              async () =>
                                              {
                                                  App.Core.Styles.BaseStyles.CurrentBattleSchema = App.Core.Styles.BaseStyles.GetSchema(App.Core.Styles.ColorName.Blue, App.Core.Styles.ColorName.Yellow);
                                                  await ExecuteNavigateToNewChallengeAsync();
                                              }));
            }
        }

        /// <summary>
        /// This is the variant for the result page: it sets the same schema but opens the match
        /// page through the NavigationService overload.
        /// </summary>
        private RelayCommand _navigateToBattleNewChallengeFromResultCommand;
        public RelayCommand NavigateToBattleNewChallengeFromResultCommand
        {
            get
            {
                return _navigateToBattleNewChallengeFromResultCommand
                        ?? (_navigateToBattleNewChallengeFromResultCommand = new RelayCommand(
                                              async () =>
                                              {
                                                  App.Core.Styles.BaseStyles.CurrentBattleSchema = App.Core.Styles.BaseStyles.GetSchema(App.Core.Styles.ColorName.Blue, App.Core.Styles.ColorName.Yellow);
                                                  await ExecuteNavigateToNewChallengeFromResultAsync();
                                              }));
            }
        }

        private RelayCommand<BattleResultViewModel> _navigateToHistoryResultCommand;
        /// <summary>
        /// The result view model comes in as the command parameter and is handed to the page as it
        /// is; nothing is loaded.
        /// </summary>
        public RelayCommand<BattleResultViewModel> NavigateToHistoryResultCommand
        {
            get
            {
                return _navigateToHistoryResultCommand
                        ?? (_navigateToHistoryResultCommand = new RelayCommand<BattleResultViewModel>(
                                              async (BattleResultViewModel resultViewModel) =>
                                              {
                                                  await ExecuteNavigateToHistoryResultAsync(resultViewModel);
                                              }));
            }
        }

        private RelayCommand<BattleResultViewModel> _navigateToResultCommand;
        /// <summary>
        /// Used by BattleViewModel after it reloads the battle, so the page gets a result that
        /// already includes the fight just sent.
        /// </summary>
        public RelayCommand<BattleResultViewModel> NavigateToResultCommand
        {
            get
            {
                return _navigateToResultCommand
                        ?? (_navigateToResultCommand = new RelayCommand<BattleResultViewModel>(
                                              async (BattleResultViewModel resultViewModel) =>
            {
                await ExecuteNavigateToResultAsync(resultViewModel);
            }));
            }
        }

        private RelayCommand _navigateToBattleResultByIdCommand;
        /// <summary>
        /// Loads the result named by NavigateBattleResultId; with the id at 0 it returns at once.
        /// </summary>
        public RelayCommand NavigateToBattleResultByIdCommand
        {
            get
            {
                return _navigateToBattleResultByIdCommand
                        ?? (_navigateToBattleResultByIdCommand = new RelayCommand(async () =>
                        {
                            await ExecuteNavigateToBattleResultByIdAsync();
                        }));
            }
        }

        /// <summary>
        /// Each navigation is skipped while IsBusy is true, so a tap during a load does nothing.
        /// </summary>
        async Task ExecuteNavigateToHistoryAsync()
        {
            if (IsBusy)
                return;

            try
            {
                // The navigation service is resolved on each call rather than kept in a field.
                SimpleIoc.Default.GetInstance<INavigationService>().NavigateTo("BattleHistoryPage");
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        async Task ExecuteNavigateToFacebookAsync()
        {
            if (IsBusy)
                return;

            try
            {

                SimpleIoc.Default.GetInstance<INavigationService>().NavigateTo("BattleFacebookFriendsPage");
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        async Task ExecuteNavigateToSearchAsync()
        {
            if (IsBusy)
                return;

            try
            {
                SimpleIoc.Default.GetInstance<INavigationService>().NavigateTo("BattleSearchPage");
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// Stays 0 until a caller sets it, and is reset to 0 after each successful load.
        /// </summary>
        public int NavigateToBattleId { get; set; }
        async Task ExecuteNavigateToBattleFromResultAsync()
        {
            if (IsBusy)
                return;
            try
            {
                IsBusy = true;
                // Building a BattleViewModel saves a new Fight linked to the loaded battle in its
                // constructor, so a fight exists before the match page is shown.
                var battleViewModel = new BattleViewModel(await Api.Instance.GetBattle(NavigateToBattleId, ""));
                (SimpleIoc.Default.GetInstance<INavigationService>() as NavigationService).NavigateTo("BattleMatchPage", battleViewModel, true);
                // The id is cleared only after a successful navigation, so a retry uses the same
                // id.
                NavigateToBattleId = 0;
            }
            catch(Exception ex)
            {
                // A failed load sets the retry to NavigateToBattleCommand, which resets the colour
                // schema to blue and yellow before loading.
                RetryCommand = NavigateToBattleCommand;
                HandleException(ex);
            }
            finally
            {
                // The flag is cleared on success too, so the next tap is accepted once the page
                // has opened. Example: with NavigateToBattleId at 42 and GetBattle failing, the id
                // stays 42 and IsBusy goes back to false, so Retry reloads battle 42.
                IsBusy = false;
            }

        }

        async Task ExecuteNavigateToBattleAsync()
        {
            if (IsBusy)
                return;
            try
            {
                IsBusy = true;
                // The await is the only step that can take time, and any failure in it leaves
                // NavigateToBattleId as it was.
                var battleViewModel = new BattleViewModel(await Api.Instance.GetBattle(NavigateToBattleId, ""));

                SimpleIoc.Default.GetInstance<INavigationService>().NavigateTo("BattleMatchPage", battleViewModel);
                NavigateToBattleId = 0;
            }
            catch(Exception ex)
            {
                RetryCommand = NavigateToBattleCommand;
                HandleException(ex);
            }
            finally
            {
                IsBusy = false;
            }

        }

        /// <summary>
        /// Only the challenge commands read this name; it is reset to an empty string after a
        /// challenge succeeds.
        /// </summary>
        public string NavigateToNewChallengeUser { get; set; }
        async Task ExecuteNavigateToNewChallengeFromResultAsync()
        {
            if (IsBusy)
                return;
            try
            {
                // An empty or whitespace name is reported and skipped before IsBusy is set, so the
                // finally block only clears a flag that was never raised.
                if (string.IsNullOrWhiteSpace(NavigateToNewChallengeUser))
                {
                    Log.Report(new Exception("Username to challange is empty, ignoring command"));
                    return;
                }
                IsBusy = true;
                // The server creates the challenge before the view model is built, so a failure
                // after this line (for example, in navigation) still leaves a challenge on the
                // server when the retry runs.
                var battleViewModel = new BattleViewModel(await Api.Instance.CreateBattleChallenge(NavigateToNewChallengeUser));
                (SimpleIoc.Default.GetInstance<INavigationService>() as NavigationService).NavigateTo("BattleMatchPage", battleViewModel, true);
                // The user is cleared only after success, so a retry challenges the same user.
                NavigateToNewChallengeUser = "";
            }
            catch(Exception ex)
            {
                RetryCommand = NavigateToBattleNewChallengeCommand;
                HandleException(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        async Task ExecuteNavigateToNewChallengeAsync()
        {
            if (IsBusy)
                return;
            try
            {
                if (string.IsNullOrWhiteSpace(NavigateToNewChallengeUser))
                {
                    Log.Report(new Exception("Username to challange is empty, ignoring command"));
                    return;
                }
                IsBusy = true;
                // As in the from-result variant, the new BattleViewModel saves its Fight in its
                // constructor.
                var battleViewModel = new BattleViewModel(await Api.Instance.CreateBattleChallenge(NavigateToNewChallengeUser));

                SimpleIoc.Default.GetInstance<INavigationService>().NavigateTo("BattleMatchPage", battleViewModel);
                NavigateToNewChallengeUser = "";
            }
            catch(Exception ex)
            {
                // On a retry the challenge is created again with the stored username.
                RetryCommand = NavigateToBattleNewChallengeCommand;
                HandleException(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        async Task ExecuteNavigateToHistoryResultAsync(BattleResultViewModel resultViewModel)
        {
            if (IsBusy)
                return;

            try
            {
                // IsBusy is checked but never set here, because no data is loaded before the page
                // opens.
                SimpleIoc.Default.GetInstance<INavigationService>().NavigateTo("BattleHistoryResultPage", resultViewModel);
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        async Task ExecuteNavigateToResultAsync(BattleResultViewModel resultViewModel)
        {
            if (IsBusy)
                return;

            try
            {
                (SimpleIoc.Default.GetInstance<INavigationService>() as NavigationService).NavigateTo("BattleResultPage", resultViewModel, true);
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// Zero stands for no pending request here, and the command checks for it before doing
        /// anything.
        /// </summary>
        public int NavigateBattleResultId { get; set; }
        async Task ExecuteNavigateToBattleResultByIdAsync()
        {
            // Id 0 means no result was asked for, so the command returns without setting IsBusy
            // and without a request.
            if (NavigateBattleResultId == 0) {
                return;
            }
            try
            {
                IsBusy = true;
                // A BattleResultViewModel is built from the battle rather than a BattleViewModel,
                // so no Fight is created or saved on this path.
                var resultViewModel = new BattleResultViewModel(await Api.Instance.GetBattle(NavigateBattleResultId, ""));
                SimpleIoc.Default.GetInstance<INavigationService>().NavigateTo("BattleResultPage", resultViewModel);
                // The id is cleared only after a successful navigation, so a retry after a failure
                // asks for the same battle.
                NavigateBattleResultId = 0;
            }
            catch(Exception ex)
            {
                // The retry runs this same command with the id still set, because the id is
                // cleared only after navigation succeeds.
                RetryCommand = NavigateToBattleResultByIdCommand;
                HandleException(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
