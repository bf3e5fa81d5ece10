/*
 * Runs one player's side of a quiz battle. Question view models are built from the battle model,
 * each paired with the opponent's recorded answer delay and correctness, and then shown one at a
 * time under a one-second countdown timer. When time runs out or NextQuestion is called, the
 * question's score and delay are recorded and both players' totals are updated. The next question
 * loads after a 2000 delay. After the last quiz question one opinion question may be appended, and
 * once no questions remain EndQuiz copies the answers into the Fight, syncs it, refetches the
 * battle and navigates to the result view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using App.Core.Model;
using App.Core.Config;
using App.Core.Debug;
using System.Timers;
using GalaSoft.MvvmLight;
using App.Core.Comm;
using Ixsavik.Threading;

namespace App.Core.ViewModel
{
    public class BattleViewModel : BattleViewModelBase
    {
        /// <summary>
        /// True from the moment NextQuestion schedules the delayed load until
        /// InvokeNextQuestionLoad runs. While it is set, a second NextQuestion call (for example
        /// from the timer) schedules nothing more, and PauseQuiz and ResumeQuiz read it to tell
        /// whether a load is already pending.
        /// </summary>
        private bool _loadingNextQuestion = false;
        private List<QuestionViewModel> _questions;
        private QuestionViewModel _currentQuestion;
        /// <summary>
        /// -1 means no question has been shown yet; StartQuiz sets it to 0.
        /// </summary>
        private int _currentQuestionIndex = -1;

        private int _correctQuestionCount;
        private int _opponentCorrectQuestionCount;
        private int _score;
        private int _opponentScore;
        private int _countdown;
        private bool _isFinished;
        private bool _isPaused;

        public Battle Model { get; set; }
        public Fight Fight { get; set; }
        public List<OpinionQuestion> OpinionQuestions { get; set; }

        public bool IsRunning { get; set; }

        protected Timer _timer { get; set; }
        protected DateTime _timerStartedAt { get; set; }
        protected DateTime _timerStopedAt { get; set; }

        public IConfigQuiz Config { get; set; }

        public BattleViewModel(Battle model) : base()
        {
            // The Fight is created and saved, linked to the battle's Id, before the questions are
            // built. The timer is only created here and is not started. IsReady is set last, so
            // StartQuiz refuses to run until construction has completed.
            Config = Ixsavik.Config.Instance<IConfigQuiz>();

            Model = model;
            // OpponentUsername is derived from Model, so its change is raised once Model is
            // assigned.
            RaisePropertyChanged(() => OpponentUsername);
            Fight = new Fight();

            Fight.battle = Model.Id;
            Fight.Save();

            // The interval is one second, but HandleTimer derives the remaining time from
            // _timerStartedAt rather than counting ticks, so late ticks do not make the countdown
            // drift.
            _timer = new Timer(1000);
            _timer.Elapsed += HandleTimer;
            
            _isFinished = false;

            BuildQuestions();

            OpinionQuestions = OpinionQuestion.List;

            IsReady = true;
        }

        /// <summary>
        /// Each question is augmented before it is wrapped. The opponent answer is matched by
        /// question Id, and the first match wins. A question with no match keeps whatever opponent
        /// values QuestionViewModel starts with. Questions is assigned once at the end, so a single
        /// change notification is raised.
        /// </summary>
        private void BuildQuestions()
        {
            var questions = new List<QuestionViewModel>();
            var opponentResults = new List<FightAnswer>();
            // If OpponentResults is null or has no answers, the list stays empty and no question
            // receives opponent data.
            if(Model.OpponentResults != null && Model.OpponentResults.answers.Count > 0) {
                opponentResults = Model.OpponentResults.answers;
            }

            foreach (var question in Model.Questions) {
                question.Augment();

                var questionViewModel = new QuestionViewModel(question);
                questions.Add(questionViewModel);

                var opponentAnswer = opponentResults
                    .FirstOrDefault(a => a.question == question.Id);
                
                if(opponentAnswer != null) {
                    questionViewModel.OpponentAnswerDelay = opponentAnswer.delay_ms;
                    questionViewModel.OpponentAnswerCorrect = opponentAnswer.IsCorrect;
                }
            }
            Questions = questions;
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
            set
            {
                if (_currentQuestionIndex != value)
                {
                    _currentQuestionIndex = value;
                    RaisePropertyChanged(() => CurrentQuestionIndex);
                }
            }
        }

        public int TotalQuizQuestions
        {
            get
            {
                // Only quiz questions are counted. The opinion question added later is excluded,
                // and it is added to the list in place, which raises no change notification.
                return Questions == null ? 0 : Questions.Count(q => !q.IsOpinionQuestion);
            }
        }

        public string OpponentUsername
        {
            get { return Model.Opponent != null ? Model.Opponent.Username : null; }
        }

        public bool OpponentHasPlayed
        {
            // True only for this exact status string; any other status, including null, gives
            // false.
            get { return Model.Status == "wait-second-fight"; }
        }

        public string OpponentHasNotPlayedStr
        {
            get
            {
                // Falls back to the unknown-opponent text when the username is null or empty.
                return !string.IsNullOrEmpty(OpponentUsername)
                    ? string.Format(TogetherStrings.Localize("BattleChallengeOpponentNotPlayed"), OpponentUsername)
                    : TogetherStrings.Localize("BattleChallengeUnknownOpponent");
            }
        }

        public int CorrectQuestionCount
        {
            get { return _correctQuestionCount; }
            set
            {
                if (_correctQuestionCount != value)
                {
                    _correctQuestionCount = value;
                    RaisePropertyChanged(() => CorrectQuestionCount);
                }
            }
        }

        public int OpponentCorrectQuestionCount
        {
            get { return _opponentCorrectQuestionCount; }
            set
            {
                if (_opponentCorrectQuestionCount != value)
                {
                    _opponentCorrectQuestionCount = value;
                    RaisePropertyChanged(() => OpponentCorrectQuestionCount);
                }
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

        public int OpponentScore
        {
            get { return _opponentScore; }
            set
            {
                if (_opponentScore != value)
                {
                    _opponentScore = value;
                    RaisePropertyChanged(() => OpponentScore);
                }
            }
        }

        public int Countdown
        {
            get { return _countdown; }
            set
            {
                if (_countdown != value)
                {
                    _countdown = value;
                    RaisePropertyChanged(() => Countdown);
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

        public void StartQuiz()
        {
            if (!IsReady)
            {
                Log.Console("Cannot start quiz: not ready");
                return;
            }

            // Questions is set by BuildQuestions in the constructor, so the null and empty checks
            // only fail if the battle model produced no list or no questions.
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

            // hide game starting page
            IsRunning = true;

            // reset quiz
            CurrentQuestionIndex = 0;
            // Only the scores are reset here; CorrectQuestionCount and
            // OpponentCorrectQuestionCount keep their current values.
            Score = 0;
            OpponentScore = 0;

            // show first question
            CurrentQuestion = Questions[_currentQuestionIndex];
            // Options are shuffled only for multiple-choice questions, each time such a question
            // is shown.
            if (CurrentQuestion.Model.QuestionTypeHelper == QuestionTypeEnum.MULTIPLE) {
                CurrentQuestion.Model.ShuffleOptions();
            }

            StartTimer();
            Log.Console("Start Quiz");
        }

        protected RelayCommand _saveFightCommand;
        public virtual RelayCommand SaveFightCommand
        {
            get
            {
                // The command is created lazily on first access, and the setter lets a subclass or
                // caller replace it.
                return _saveFightCommand
                        ?? (_saveFightCommand = new RelayCommand(
                                              async () =>
                                              {
                                                  await ExecuteSaveFightAsync();
                                              }));
            }
            set
            {
                _saveFightCommand = value;
            }
        }

        /// <summary>
        /// On success IsBusy stays true, and ShowResultCommand takes over and clears it. On failure
        /// RetryCommand points back at the save so the user can run it again.
        /// </summary>
        protected async Task ExecuteSaveFightAsync()
        {
            try
            {
                IsBusy = true;
                await Fight.SyncToServer();
                ShowResultCommand.Execute(null);
            }
            catch(Exception ex)
            {
                RetryCommand = SaveFightCommand;
                HandleException(ex);
                IsBusy = false;
            }
        }

        protected RelayCommand _showResultCommand;
        public virtual RelayCommand ShowResultCommand
        {
            get
            {
                return _showResultCommand
                        ?? (_showResultCommand = new RelayCommand(
                                              async () =>
                                              {
                                                  await ExecuteShowResultAsync();
                                              }));
            }
            set
            {
                _showResultCommand = value;
            }
        }

        protected async Task ExecuteShowResultAsync()
        {
            try
            {
                IsBusy = true;
                // The battle is fetched again and the result view model is built from that copy
                // rather than from Model.
                var battle = await Api.Instance.GetBattle(Model.Id, "");
                IsBusy = false;
                NavigateToResultCommand.Execute(new BattleResultViewModel(battle));
            }
            catch(Exception ex)
            {
                RetryCommand = ShowResultCommand;
                HandleException(ex);
                IsBusy = false;
            }
        }

        /// <summary>
        /// Every question's answer goes into either opinion_answers or answers by its type. The
        /// answers are saved with SaveAnswers before the server sync runs through SaveFightCommand.
        /// </summary>
        protected void EndQuiz(bool showResults = true)
        {
            IsFinished = true;

            // save fight
            foreach (var question in Questions)
            {
                if (question.IsOpinionQuestion)
                {
                    Fight.opinion_answers.Add(question.CreateBattleAnswer());
                }
                else
                {
                    Fight.answers.Add(question.CreateBattleAnswer());
                }
            }
            Fight.SaveAnswers();

            SaveFightCommand.Execute(null);
        }

        /// <summary>
        /// Ends the current question, whether the call comes from the view, the timer or PauseQuiz.
        /// </summary>
        public void NextQuestion()
        {
            if (CurrentQuestion == null)
            {
                throw new Exception("QuizViewModel.NextStep: current question is not set");
            }

            StopTimer();
            // The answer score is the number of seconds left. For example, with a countdown of 20
            // and an answer given when 12 seconds remain, AnswerScore is 12 and Score rises by 12
            // if the answer is correct and the question is a quiz question.
            CurrentQuestion.AnswerScore = Countdown;
            TimeSpan ts = _timerStopedAt - _timerStartedAt;
            CurrentQuestion.AnswerDelay = (int)ts.TotalMilliseconds;

            if (CurrentQuestion.AnswerIsCorrect)
            {
                CorrectQuestionCount += 1;
                // A correct opinion answer still raises CorrectQuestionCount but adds nothing to
                // Score.
                Score += (CurrentQuestion.IsOpinionQuestion ? 0 : CurrentQuestion.AnswerScore);
            }
            if (CurrentQuestion.OpponentAnswerCorrect) {
                OpponentCorrectQuestionCount += 1;
                // The opponent's delay is converted to whole seconds with integer division. For
                // example, with a countdown of 20 and a delay of 7400 ms, 7400/1000 is 7, so
                // OpponentScore rises by 13.
                OpponentScore += Config.Countdown - (CurrentQuestion.OpponentAnswerDelay/1000);
            }


            // While paused, no load is scheduled; ResumeQuiz loads the next question instead.
            if (!IsPaused)
            {
                if(_loadingNextQuestion) // we are already waiting for loading next question
                {
                    return;
                }

                // The flag is set before the delayed call, so the timer firing again during the
                // wait returns early above.
                _loadingNextQuestion = true;
                // show feedback, stop timer and prepare for next question
                MainThreadHelper.Dispatcher.TimedInvoke(2000, InvokeNextQuestionLoad);
            }
        }

        protected void InvokeNextQuestionLoad()
        {
            // The flag is cleared before the pause check, so a later ResumeQuiz call sees no
            // pending load and calls this method again itself.
            _loadingNextQuestion = false;
            if (IsPaused)
            {
                return;
            }

            // current question is quiz type and there are still more questions: add opinion question
            if (_currentQuestionIndex == Questions.Count - 1
                && !CurrentQuestion.IsOpinionQuestion
                && OpinionQuestions.Count > 0)
            {
                var question = OpinionQuestions[0];
                Questions.Add(new QuestionViewModel(question));
                // removing from OpinionQuestions property's list doesn't work
                OpinionQuestions = OpinionQuestion.SetAnswered(question.Id);
            }

            if (_currentQuestionIndex < Questions.Count - 1)
            {
                // next step
                CurrentQuestionIndex++;
                CurrentQuestion = Questions[_currentQuestionIndex];
                if (CurrentQuestion.Model.QuestionTypeHelper == QuestionTypeEnum.MULTIPLE) {
                    CurrentQuestion.Model.ShuffleOptions();
                }

                // restart timer if this is a quiz question (if this is an opinion question, the timer will be started on view)
                if (!CurrentQuestion.IsOpinionQuestion)
                {
                    StartTimer();
                }
            }
            else
            {
                // exit
                EndQuiz();
            }
        }

        /// <summary>
        /// Pausing ends the current question at once, with the current countdown as its answer
        /// score. A question already answered and waiting for the next one is not ended again.
        /// </summary>
        public void PauseQuiz()
        {
            // IsPaused is set before NextQuestion is called, so NextQuestion records the answer
            // but schedules no load. When a load is already pending, the question has already been
            // scored and is left alone.
            if (IsRunning && !IsFinished)
            {
                IsPaused = true;
                if (!_loadingNextQuestion)
                {
                    NextQuestion();
                }
            }
        }

        /// <summary>
        /// A load still waiting for its delay shows the next question itself.
        /// </summary>
        public void ResumeQuiz()
        {
            if (IsPaused)
            {
                // IsPaused must be cleared first, because InvokeNextQuestionLoad returns early
                // while it is set. With no pending load, the next question is shown at once,
                // without the 2000 delay.
                IsPaused = false;
                if (!_loadingNextQuestion)
                {
                    InvokeNextQuestionLoad();
                }
            }
        }

        protected void StartTimer()
        {
            // The countdown resets to the full configured value for each quiz question, and the
            // start time becomes the base for both HandleTimer and AnswerDelay.
            Countdown = Config.Countdown;
            _timerStartedAt = DateTime.Now;
            _timer.Start();
        }

        protected void StopTimer()
        {
            // The stop time is recorded before NextQuestion subtracts it from the start time to
            // get AnswerDelay.
            _timerStopedAt = DateTime.Now;
            _timer.Stop();
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so this method can run at
        /// the same time as a NextQuestion call from the view.
        /// </summary>
        protected void HandleTimer(object source, ElapsedEventArgs e)
        {
            double elapsedTime = (e.SignalTime - _timerStartedAt).TotalSeconds;
            // Math.Round rounds halves to even. For example, with a countdown of 20 and 3.6 s
            // elapsed, 16.4 gives 16. At 19.5 s elapsed, 0.5 rounds to 0, which ends the question.
            int remainingTime = (int)Math.Round(Config.Countdown - elapsedTime);
            if (remainingTime <= 0)
            {
                // When time runs out, the question is ended with a Countdown of 0, so a correct
                // answer then scores 0 points.
                Countdown = 0;
                StopTimer();
                if (CurrentQuestion != null)
                {
                    NextQuestion();
                }
            }
            else
            {
                Countdown = remainingTime;
            }
        }
    }
}
