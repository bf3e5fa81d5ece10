/*
 * Holds the outcome of a finished quiz round and offers the follow-up actions. The constructor
 * keeps the round's QuizViewModel and its TopicViewModel, and every command works from these two.
 * Replaying navigates to the same quiz, the next level asks the topic for a new quiz, the ranking
 * opens the topic's ranking page, and rating sends stars to the server. Navigation errors are
 * written to the log and swallowed, so the result page stays open.
 */
using System;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Views;
using Ixsavik.Toolkit.Services;
using App.Core.Comm;
using App.Core.Debug;
using App.Core.Model;

namespace App.Core.ViewModel
{
    /// <summary>
    /// The result of one quiz round. QuizViewModel.EndQuiz fills the numbers; from here the player
    /// rates the level, plays it again, plays the next level or looks at the topic's ranking.
    /// </summary>
    public class QuizResultViewModel : ViewModelBase
    {
        private LevelRating _levelRating;
        private RelayCommand _loadNextQuizCommand;
        private RelayCommand _loadSameQuizCommand;
        private RelayCommand _loadRankingCommand;
        private RelayCommand<int> _updateRatingCommand;

        public QuizResultViewModel(QuizViewModel quizViewModel)
        {
            QuizViewModel = quizViewModel;
            // Captured once at construction; the Can* properties only test this captured reference
            // for null.
            TopicViewModel = quizViewModel.TopicViewModel;
        }

        public QuizViewModel QuizViewModel { get; private set; }
        public TopicViewModel TopicViewModel { get; private set; }

        public int Score { get; set; }
        public int TotalQuizQuestions { get; set; }
        public int TotalCorrectAnswers { get; set; }
        public int SucceedPercentage { get; set; }
        public int SucceedPercentageBound { get; set; }
        public bool SuccessCurrentRound { get; set; }
        public bool Success { get; set; }

        /// <summary>
        /// The player's rating of the level, null until the level has been rated.
        /// </summary>
        public LevelRating LevelRating
        {
            get { return _levelRating; }
            set
            {
                // The equality check keeps a repeated assignment of the same rating from raising a
                // notification.
                if (_levelRating != value)
                {
                    _levelRating = value;
                    RaisePropertyChanged(() => LevelRating);
                }
            }
        }

        public bool HasRating
        {
            get { return LevelRating != null; }
        }

        public bool CanLoadRanking
        {
            get { return TopicViewModel != null; }
        }

        public bool CanLoadSameQuiz
        {
            get { return TopicViewModel != null; }
        }

        /// <summary>
        /// The next level opens once this one has been achieved.
        /// </summary>
        public bool CanLoadNextQuiz
        {
            get { return Success && TopicViewModel != null && TopicViewModel.HasNextLevel; }
        }

        public RelayCommand LoadSameQuizCommand
        {
            // Reuses the finished round's QuizViewModel, so the same quiz is played again.
            get { return _loadSameQuizCommand ?? (_loadSameQuizCommand = new RelayCommand(() => NavigateToQuiz(QuizViewModel))); }
        }

        public RelayCommand LoadNextQuizCommand
        {
            // AllowAndLoadNextLevel is called only when the command runs; if it returns null,
            // NavigateToQuiz does nothing.
            get { return _loadNextQuizCommand ?? (_loadNextQuizCommand = new RelayCommand(() => NavigateToQuiz(TopicViewModel.AllowAndLoadNextLevel()))); }
        }

        public RelayCommand LoadRankingCommand
        {
            get
            {
                return _loadRankingCommand ?? (_loadRankingCommand = new RelayCommand(() =>
                {
                    try
                    {
                        // The ranking page gets a new RankingViewModel in Individual mode for this
                        // topic's model; any failure, e.g. a missing topic, is logged instead of
                        // thrown.
                        SimpleIoc.Default.GetInstance<INavigationService>().NavigateTo(ViewModelLocator.RankingPageKey, new RankingViewModel(TopicViewModel.Model));
                    }
                    catch (Exception e)
                    {
                        Log.Report(e);
                    }
                }));
            }
        }

        public RelayCommand<int> UpdateRatingCommand
        {
            get { return _updateRatingCommand ?? (_updateRatingCommand = new RelayCommand<int>(async (int stars) => await ExecuteUpdateRatingAsync(stars))); }
        }

        /// <summary>
        /// The quiz page replaces this result page, so going back from the quiz leads to the topic.
        /// </summary>
        private void NavigateToQuiz(QuizViewModel quizViewModel)
        {
            // A null view model leaves nothing to show, so navigation is skipped.
            if (quizViewModel == null)
                return;
            try
            {
                (SimpleIoc.Default.GetInstance<INavigationService>() as NavigationService).NavigateTo(ViewModelLocator.QuizPageKey, quizViewModel, true);
            }
            catch (Exception e)
            {
                Log.Report(e);
            }
        }

        private async Task ExecuteUpdateRatingAsync(int stars)
        {
            // Taps are ignored while a rating request is in flight, so only one request runs at a
            // time.
            if (IsBusy)
                return;
            IsBusy = true;
            try
            {
                // The server's answer becomes the shown rating and is also stored on the quiz
                // model, which the replay command reuses.
                LevelRating = await Api.Instance.RateLevel(QuizViewModel.Model.Id, stars);
                QuizViewModel.Model.Rating = LevelRating;
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
            // Cleared on failure too, because the catch absorbs the error; otherwise later ratings
            // would be blocked.
            IsBusy = false;
        }
    }
}
