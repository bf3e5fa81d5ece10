/*
 * Runs one quiz round for a level. The constructor wraps each of the level's questions in a
 * QuestionViewModel and loads two shuffled lists of feedback texts. StartQuiz sets the starting
 * index and score. After each answer, ShowFurtherInfoOrNextQuestion scores it and either shows
 * further-info content or schedules the next question through the main-thread dispatcher, and
 * ShowNextQuestionFromFurtherInfo continues from that content. When the last regular question is
 * done, one pending opinion question is appended. After the final question, EndQuiz builds the
 * results, updates the level achievement, saves the attempt in the background and navigates to the
 * result page.
 */
using GalaSoft.MvvmLight;
using Ixsavik.Language;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using App.Core.Debug;
using GalaSoft.MvvmLight.Ioc;
using Ixsavik.Threading;
using Ixsavik.Toolkit.Services;
using App.Core.Comm;
using App.Core.Model;
using App.Core.Config;

namespace App.Core.ViewModel
{
    public class QuizViewModel : ViewModelBase
    {

        /// <summary>
        /// Round-robin cursors into the two shuffled feedback lists.
        /// </summary>
        private int _feedbackTextPositivePosition = 0;
        private int _feedbackTextNegativePosition = 0;
        /// <summary>
        /// Set while a timed load of the next question is pending, so repeated requests cannot
        /// queue a second load.
        /// </summary>
        private bool _loadingNextQuestion = false;

        private readonly List<string> _feedbackTextPositive = new List<string>();
        private readonly List<string> _feedbackTextNegative = new List<string>();

        public TopicViewModel TopicViewModel { get; set; }
        public Level Model { get; set; }
        List<QuestionViewModel> _questions = null;
        QuestionViewModel _currentQuestion = null;
        /// <summary>
        /// Stays -1 until StartQuiz sets a real index.
        /// </summary>
        int _currentQuestionIndex = -1;
        bool _showFurtherInfoContent = false;
        private int _score = 0;
        public bool _success = false;
        bool _isFinished = false;
        bool _isPaused = false;
        /// <summary>
        /// The level's progress record. CurrentAnswerRatio and Status read it, and EndQuiz updates
        /// it once per finished round.
        /// </summary>
        private LevelAchievement CompletionState { get; set; }
        /// <summary>
        /// Pending opinion questions; the first one is appended after the last regular question of
        /// a round.
        /// </summary>
        public List<OpinionQuestion> OpinionQuestions { get; set; }
        public bool IsRunning { get; set; }

        public IConfigQuiz Config { get; set; }

        public QuizViewModel(Level level, TopicViewModel topicViewModel)
        {
            Config = Ixsavik.Config.Instance<IConfigQuiz>();

            // The achievement is initialised on the level before it is read into CompletionState.
            level.InitLevelAchievement();
            Model = level;
            CompletionState = level.Achievement;

            // A null question list becomes an empty one so BuildQuestions can iterate over it;
            // StartQuiz then refuses to run.
            level.Questions = level.Questions ?? new List<Question>();

            TopicViewModel = topicViewModel;
            _isFinished = false;

            BuildQuestions();

            OpinionQuestions = OpinionQuestion.List;

            InitFeedback();

            // IsReady is set last, so StartQuiz only proceeds once the questions and feedback
            // texts exist.
            IsReady = true;
        }

        void BuildQuestions()
        {
            var vms = new List<QuestionViewModel>();
            foreach (var question in Model.Questions)
            {
                // Each question is augmented before it is wrapped. A new list is built on every
                // call, so the previous round's answers are dropped.
                question.Augment();
                vms.Add(new QuestionViewModel(question));
            }
            Questions = vms;
        }

        void InitFeedback()
        {
            // Keys are numbered from 01, so i = 3 gives FurtherInfoFeedbackCorrect03.
            // GetFeedbackText needs at least one entry in each list.
            for (var i = 1; i <= Config.FeedbackTextListSize; i++)
            {
                var positive = TogetherStrings.Localize($"FurtherInfoFeedbackCorrect{i.ToString("D2")}");
                var negative = TogetherStrings.Localize($"FurtherInfoFeedbackIncorrect{i.ToString("D2")}");

                _feedbackTextPositive.Add(positive);
                _feedbackTextNegative.Add(negative);
            }
            var rnd = new Random();
            // Ordering by random keys shuffles each list independently, and the readonly lists are
            // then refilled in place.
            var shuffledPositive = _feedbackTextPositive.OrderBy(item => rnd.Next()).ToList();
            var shuffledNegative = _feedbackTextNegative.OrderBy(item => rnd.Next()).ToList();
            _feedbackTextPositive.Clear();
            _feedbackTextPositive.AddRange(shuffledPositive);
            _feedbackTextNegative.Clear();
            _feedbackTextNegative.AddRange(shuffledNegative);
        }

        #region Properties

        public string CurrentAnswerRatio
        {
            get
            {
                // Shows the best result from earlier attempts over the number of regular
                // questions, so a best of 7 with 10 questions gives "7/10". With no attempts the
                // left side is 0.
                var correctAnswers = CompletionState.Attempts > 0 ? CompletionState.MaxCorrectAnswers.ToString() : "0";
                return $"{correctAnswers}/{TotalQuizQuestions}";
            }
        }

        public List<QuestionViewModel> Questions
        {
            get { return _questions; }
            set
            {
                if (_questions != value)
                {
                    _questions = value;
                    RaisePropertyChanged(() => Questions);
                }
            }
        }

        public QuestionViewModel CurrentQuestion
        {
            get { return _currentQuestion; }
            set
            {
                if (_currentQuestion != value)
                {
                    _currentQuestion = value;
                    RaisePropertyChanged(() => CurrentQuestion);
                }
            }
        }

        public int CurrentQuestionIndex
        {
            get { return _currentQuestionIndex; }
            protected set
            {
                if (_currentQuestionIndex != value)
                {
                    _currentQuestionIndex = value;
                    RaisePropertyChanged(() => CurrentQuestionIndex);
                }
            }
        }

        public bool HasMoreQuestions
        {
            // Before the first question (index -1) this is true whenever there is at least one
            // question, and at the last index it is false.
            get { return _currentQuestionIndex < Questions.Count - 1; }
        }

        public bool ShowFurtherInfoContent
        {
            get { return _showFurtherInfoContent; }
            protected set
            {
                if (_showFurtherInfoContent != value)
                {
                    _showFurtherInfoContent = value;
                    RaisePropertyChanged(() => ShowFurtherInfoContent);
                }
            }
        }

        public int TotalNumberOfQuestion
        {
            get
            {
                // Counts every loaded question, including an appended opinion question. Only when
                // none are loaded does it fall back to the level's NQuestions, reading negative
                // values as 0.
                if (Questions != null && Questions.Count > 0)
                {
                    return Questions.Count();
                }
                return Model.NQuestions > 0 ? Model.NQuestions : 0;
            }
        }

        public int TotalQuizQuestions
        {
            get
            {
                if (Questions != null)
                {
                    return (from q in Questions where !q.IsOpinionQuestion select q).Count(); //Not counting opinion questions 
                }
                return 0;
            }
        }

        public QuizStatus Status
        {
            get
            {
                // No attempts, or attempts with a best of 0, count as NOT_STARTED. Otherwise a
                // best below TotalNumberOfQuestion is ATTEMPTED, as with 7 of 10, and 10 of 10 is
                // COMPLETED.
                if (CompletionState.Attempts == 0 || (CompletionState.Attempts > 0 && CompletionState.MaxCorrectAnswers == 0))
                {
                    return QuizStatus.NOT_STARTED;
                }
                if (CompletionState.Attempts > 0 && TotalNumberOfQuestion > CompletionState.MaxCorrectAnswers)
                {
                    return QuizStatus.ATTEMPTED;
                }
                return QuizStatus.COMPLETED;
            }
        }

        public int Score
        {
            get { return _score; }
            set
            {
                if (_score != value)
                {
                    _score = value;
                    RaisePropertyChanged(() => Score);
                }
            }
        }

        public bool Success
        {
            get { return _success; }
            set
            {
                if (_success != value)
                {
                    _success = value;
                    RaisePropertyChanged(() => Success);
                }
            }
        }

        public bool IsFinished
        {
            get { return _isFinished; }
            set
            {
                if (_isFinished != value)
                {
                    _isFinished = value;
                    RaisePropertyChanged(() => IsFinished);
                }
            }
        }
        public bool IsPaused
        {
            get { return _isPaused; }
            set
            {
                if (_isPaused != value)
                {
                    _isPaused = value;
                    RaisePropertyChanged(() => IsPaused);
                }
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// index and score allow resuming mid-round. index is used without a bounds check, so it
        /// must be below Questions.Count.
        /// </summary>
        public void StartQuiz(int index = 0, int score = 0)
        {
            if (!IsReady)
            {
                Log.Console("Cannot start quiz: not ready");
                return;
            }


            if (Questions == null)
            {
                Log.Console("Cannot start quiz: not ready");
                return;
            }
            if (Questions.Count < 1)
            {
                Log.Console("Cannot start quiz: no questions");
                return;
            }
            IsRunning = true;

            CurrentQuestionIndex = index;
            Score = score;

            LoadCurrentQuestion();

            Log.Console("Start Quiz");
        }

        private void LoadCurrentQuestion()
        {
            CurrentQuestion = Questions[_currentQuestionIndex];
            if (CurrentQuestion.Model.QuestionTypeHelper == QuestionTypeEnum.MULTIPLE)
            {
                // Multiple-choice options are reshuffled every time the question is loaded,
                // including on a resume.
                CurrentQuestion.Model.ShuffleOptions();
            }
        }

        protected void EndQuiz(bool showResults = true)
        {
     
            // Only regular questions enter the counts and the percentage. The percentage
            // truncates, so 7 correct out of 9 gives 77, which is then compared with
            // Config.SuccessBound.
            var results = new QuizResultViewModel(this);
            results.Score = Score;
            results.TotalQuizQuestions = Questions.Count(q => !q.IsOpinionQuestion);
            results.TotalCorrectAnswers = Questions.Count(q => q.AnswerIsCorrect && !q.IsOpinionQuestion);

            results.SucceedPercentage = (int)((((float)results.TotalCorrectAnswers) / results.TotalQuizQuestions) * 100);
            results.SuccessCurrentRound = results.SucceedPercentage >= Config.SuccessBound;
            // A level achieved in an earlier round stays a success even if this round falls short.
            results.Success = Success = results.SuccessCurrentRound || CompletionState.Achieved;

            results.SucceedPercentageBound = Config.SuccessBound;
            results.LevelRating = Model.GetRating();

            // Progress is recorded on the achievement here, whatever happens with the server save
            // below.
            CompletionState.UpdateLevelCompletion(results.Score, results.TotalCorrectAnswers, results.Success);
    
            IsFinished = true;

            var attempt = new LevelAttempt();
            attempt.level = Model.Id;
            // Opinion answers go to a separate list on the attempt. Both kinds are built with
            // CreateAnswer, not CreateBattleAnswer.
            foreach (var q in Questions)
            {
                if (q.IsOpinionQuestion)
                    attempt.opinion_answers.Add(q.CreateAnswer());
                else
                    attempt.answers.Add(q.CreateAnswer());
            }

            attempt.score = results.Score;
            // Opinion questions are removed only after the attempt is built, so their answers are
            // still sent but Questions holds only regular questions afterwards.
            Questions.RemoveAll(q => q.IsOpinionQuestion);
            

            // The save runs on the thread pool without being awaited, so navigation does not wait
            // for it. Failures are reported here and never reach the caller.
            Task.Run(async () => {

                try
                { 
                    await attempt.Save();
                } catch (Exception ex)
                {
                    if (ex is ApiException)
                    {
                        (ex as ApiException).Report();
                    } else { 
                        Log.Report(ex, Log.Severity.Warning);
                    }
                }
            });
           
            // ResetQuiz passes false, which records the attempt without navigating to the results.
            if (showResults)
            {
                (SimpleIoc.Default.GetInstance<GalaSoft.MvvmLight.Views.INavigationService>() as NavigationService).NavigateTo("PageQuizResult", results, true);
            }

        }

        public FurtherInfoViewModel GetCurrentQuestionFurtherInfoViewModel()
        {
            // Each call advances a feedback cursor, so calling this twice for one question gives
            // two different texts when the list has more than one entry.
            var feedbackText = GetFeedbackText(CurrentQuestion.AnswerIsCorrect);
            return new FurtherInfoViewModel(CurrentQuestion.Model, CurrentQuestion.UserAnswer, CurrentQuestion.AnswerIsCorrect, HasMoreQuestions, TopicViewModel.Model.GetSchema(), feedbackText, null, null);
        }

        private string GetFeedbackText(bool answerIsCorrect)
        {
            string feedbackText;
            if (answerIsCorrect)
            {
                feedbackText = _feedbackTextPositive[_feedbackTextPositivePosition];
                _feedbackTextPositivePosition++;
                // The position wraps around, so with 3 texts it goes 0, 1, 2, 0.
                _feedbackTextPositivePosition %= _feedbackTextPositive.Count;
            }
            else
            {
                feedbackText = _feedbackTextNegative[_feedbackTextNegativePosition];
                _feedbackTextNegativePosition++;
                _feedbackTextNegativePosition %= _feedbackTextNegative.Count;
            }
            return feedbackText;
        }

        public void ShowFurtherInfoOrNextQuestion()
        {
            if (CurrentQuestion == null)
            {
                throw new Exception("ShowFurtherInfoOrNextQuestion: current question is not set");
            }
            // Each call adds to Score, so this must run once per answered question. Opinion
            // questions never score, even though AnswerIsCorrect returns true for them.
            if (CurrentQuestion.AnswerIsCorrect && !CurrentQuestion.IsOpinionQuestion)
            {
                Score += 1;
            }
            // With further info, the view shows that content and waits for
            // ShowNextQuestionFromFurtherInfo; otherwise the next question follows after a delay.
            if (CurrentQuestion.Model.HasFurtherInfoContent())
            {
                ShowFurtherInfoContent = true;
            }
            else
            {
                ShowNextQuestion(true);
            }
        }

        public void ShowNextQuestionFromFurtherInfo()
        {
            ShowFurtherInfoContent = false;
            // Loads immediately, unlike the 2000 ms delay used straight after an answer.
            ShowNextQuestion(false);
        }

        protected void ShowNextQuestion(bool withDelay)
        {
            // While paused, nothing is scheduled and the flag below stays clear, so a later call
            // can still schedule the load.
            if (IsPaused)
            {
                return;
            }
            if (_loadingNextQuestion)
            {
                return;
            }
            _loadingNextQuestion = true;
            var delay = withDelay ? 2000 : 0; //milliseconds
            // After the delay, the load runs on the main thread through the dispatcher.
            MainThreadHelper.Dispatcher.TimedInvoke(delay, InvokeNextQuestionLoad);
        }

        /// <summary>
        /// While paused, this clears the flag and returns, so ShowNextQuestion can ask for the
        /// next question again.
        /// </summary>
        protected void InvokeNextQuestionLoad()
        {
            _loadingNextQuestion = false;
            if (IsPaused)
            {
                return;
            }

            // Appends at most one opinion question per round: afterwards the current question is
            // an opinion question, so this test fails and the round ends. For example, with 5
            // regular questions, finishing index 4 adds a sixth question and moves to index 5.
            if (_currentQuestionIndex == Questions.Count - 1 && !CurrentQuestion.IsOpinionQuestion && (OpinionQuestions.Count > 0))
            {
                var opQ = OpinionQuestions[0];
                Questions.Add(new QuestionViewModel(opQ));
                // The pending list is replaced by what SetAnswered returns for the appended
                // question's Id.
                OpinionQuestions = OpinionQuestion.SetAnswered(opQ.Id);
            }
            if (HasMoreQuestions)
            {
                CurrentQuestionIndex += 1;
                LoadCurrentQuestion();
            }
            else
            {
                EndQuiz();
            }
        }

        /// <summary>
        /// By default, leaving an unfinished quiz still ends it, which records and saves the
        /// attempt but shows no results. A quiz that ends gets fresh questions, so the next round
        /// starts without answers; a recreated activity keeps them.
        /// </summary>
        public void ResetQuiz(bool isEndingQuiz = true)
        {
            // EndQuiz runs before BuildQuestions because it reads the current answers.
            if (isEndingQuiz && !IsFinished)
            {
                EndQuiz(false);
            }
            if (isEndingQuiz)
            {
                BuildQuestions();
            }

            Score = 0;
            // Resets to 0, not the -1 used before the first start.
            CurrentQuestionIndex = 0;
            // The field is set directly, so no change notification for CurrentQuestion is raised.
            _currentQuestion = null;
            IsFinished = false;
            IsRunning = false;
            Success = false;
        }

        /// <summary>
        /// Only raises QuizAborted; it neither ends the round nor saves an attempt.
        /// </summary>
        public void AbortQuiz()
        {
            if (QuizAborted != null)
            {
                QuizAborted(this, EventArgs.Empty);
            }
        }
        #endregion

        #region Events
        public event EventHandler QuizAborted;
        #endregion
    }
}
