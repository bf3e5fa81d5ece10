/*
 * Hosts one battle quiz: an intro fragment, then a stats fragment, then one question fragment per
 * question, each replacing the last in the same content layout, with a score toolbar kept above
 * them. The BattleViewModel travels through FragmentCache under the "BattleViewModel" key, because
 * the constructor reads it from there. StartQuiz is attempted when the stats animation finishes,
 * and again on each IsReady change once that animation is done. If the fragment is paused when an
 * animation ends, _waitingToStartQuiz defers the start to OnResume, and that flag is kept in the
 * saved instance state. While resumed, the fragment holds a screen-dim wake lock and postpones
 * notification messages. Each view-model property change maps to one toolbar or fragment update.
 */
using System;
using Android.OS;
using Android.Views;
using Ixsavik.Toolkit;
using App.Core.ViewModel;
using Android.Widget;
using Android.Graphics;
using App.Core;
using App.Views;
using App.Core.Notification;
using App.Core.Styles;
using System.ComponentModel;
using Android.Support.V4.App;
using App.Core.Debug;

namespace App.Fragments
{
	public class BattleFragment : BaseFragment
    {
        /// <summary>
        /// Bundle key under which _waitingToStartQuiz is saved and restored.
        /// </summary>
        const string IS_WAITING_TO_START_BATTLE = "IS_WAITING_TO_START_BATTLE";

        BattleScoreToolbar _scoreToolbar;
		BattleLaunchFragment _battleLaunchFragment;
		BattleStatsFragment _battleStatFragment;
		RelativeLayout _progressLayout;
		QuestionFragment _questionFragment;
		RelativeLayout _body;
		PowerManager.WakeLock _wakeLock; 
        /// <summary>
        /// True between OnPause and the end of the next OnResume. The animation handlers read it to
        /// decide whether to start the quiz now or defer it.
        /// </summary>
        bool _paused;
        /// <summary>
        /// Set when a start had to be deferred because of a pause. OnResume consumes it and resets
        /// it to false.
        /// </summary>
        bool _waitingToStartQuiz;
        /// <summary>
        /// Gates the IsReady handler, so an early IsReady cannot start the quiz while the intro or
        /// stats animation is still playing.
        /// </summary>
        bool _isCountdownAnimationDone;

        BattleViewModel BattleViewModel { get { return _viewModelBase as BattleViewModel; } }

		/// <summary>
		/// The view-model is stored before construction because the constructor reads it back from
		/// the cache. The Arguments bundle is empty.
		/// </summary>
		public static BattleFragment NewInstance(ViewModelBase viewModel)
		{
			FragmentCache.Instance.SaveFragmentParameter("BattleViewModel", viewModel);

			return new BattleFragment
			{
				Arguments = new Bundle()
			};
		}

        public BattleFragment()
        {
            // Throws when the cache entry is missing or is not a BattleViewModel. The rest of the
            // class then uses BattleViewModel without null checks.
            _viewModelBase = FragmentCache.Instance.GetFragmentParameter("BattleViewModel") as BattleViewModel;

            if (_viewModelBase == null)
            {
                throw new FragmentsViewModelException(typeof(BattleFragment).Name);
            }

            _baseStyles = BattleViewModel != null ? BattleViewModel.Styles : null;
        }

        public override void OnViewStateRestored(Bundle savedInstanceState)
        {
            base.OnViewStateRestored(savedInstanceState);

            // The flag is restored only when the key was saved; otherwise it keeps its default of
            // false.
            if (savedInstanceState != null && savedInstanceState.ContainsKey(IS_WAITING_TO_START_BATTLE))
            {
                _waitingToStartQuiz = savedInstanceState.GetBoolean(IS_WAITING_TO_START_BATTLE);
            }
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            // Keeps a deferred start across recreation, so the resumed fragment still calls
            // PrepareAndStartQuiz.
            outState.PutBoolean(IS_WAITING_TO_START_BATTLE, _waitingToStartQuiz);
            base.OnSaveInstanceState(outState);
        }

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = base.OnCreateView(inflater, container, savedInstanceState);

			_body = view.FindViewById<RelativeLayout>(Resource.Id.fragmentBattleBodyLayout);
			_scoreToolbar = view.FindViewById<BattleScoreToolbar>(Resource.Id.fragmentBattleToolbar);
            _progressLayout = view.FindViewById<RelativeLayout>(Resource.Id.ProgressLayout);

			// A battle that is already running skips the intro and stats fragments and shows the
			// toolbar at once. Otherwise the stats fragment is created now but shown only after
			// the intro animation ends.
			if (!BattleViewModel.IsRunning)
			{
				_battleLaunchFragment = new BattleLaunchFragment();
				_battleStatFragment = BattleStatsFragment.NewInstance(BattleViewModel);
				// Subscribed before the commit, so the intro's AnimationDone cannot fire with no
				// listener.
				_battleLaunchFragment.AnimationDone += HandleIntroAnimationDone;

				FragmentTransaction ft = ChildFragmentManager.BeginTransaction();
				ft.SetCustomAnimations(Resource.Animation.fragment_exit, Resource.Animation.fragment_enter);
				ft.Replace(Resource.Id.fragmentBattleContentLayout, _battleLaunchFragment);
				ft.Commit();
			}
			else
			{
				_scoreToolbar.Visibility = ViewStates.Visible;
			}
		
			InitBaseStyles();

			return view;
		}

		public override void RegisterUIEventListeners()
		{

		}

		public override void UnRegisterUIEventListeners()
		{

		}

		void HandleIntroAnimationDone(object sender, EventArgs e)
		{
			// Unsubscribes itself so it runs only once. It also hooks the stats fragment's
			// completion, which leads on to the quiz start.
			_battleLaunchFragment.AnimationDone -= HandleIntroAnimationDone;
			_battleStatFragment.AnimationDone += HandleStatsAnimationDone;

            if (!_paused)
            {
                ChildFragmentManager.BeginTransaction()
                                    .SetCustomAnimations(Resource.Animation.fragment_exit, Resource.Animation.fragment_enter)
                                    .Replace(Resource.Id.fragmentBattleContentLayout, _battleStatFragment)
                                    .Commit();
            }
            else
            {
                // When a pause interrupts the intro, OnResume starts the quiz straight away, so
                // the stats step is not shown and counts as done.
                _isCountdownAnimationDone = true;
                _waitingToStartQuiz = true;
            }
		}

        void HandleStatsAnimationDone(object sender, EventArgs e)
		{
			_battleStatFragment.AnimationDone -= HandleStatsAnimationDone;
			// Marked done before the start attempt. An IsReady change that arrives later then also
			// reaches PrepareAndStartQuiz.
			_isCountdownAnimationDone = true;

            if (!_paused)
            {
                PrepareAndStartQuiz();
            }
            else
            {
                _waitingToStartQuiz = true;
            }
		}

        public override void InitBaseStyles()
        {
            base.InitBaseStyles();

            // Relies on _body and _scoreToolbar, so it only works after the OnCreateView lookups.
            _body.SetBackgroundColor(_baseStyles.ColorBackground.GetValue());
            _scoreToolbar.UpdateColors(_baseStyles);
        }

		public override void OnResume()
		{
			base.OnResume();
			AnalyticsHelper.Instance.SendView("Battle", "Quiz", "");
			var powerManager = (PowerManager)Activity.GetSystemService(Android.Content.Context.PowerService); 
			// A new wake lock is acquired on every resume, and OnPause releases it. The two calls
			// must stay paired.
			_wakeLock = powerManager.NewWakeLock(WakeLockFlags.ScreenDim, "PolitboxDim");               
			_wakeLock.Acquire();
            NotificationManager.Instance.PostponeMessages = true;

            // A deferred start replaces the resume call. For example, if a pause interrupted the
            // stats animation, this resume starts the quiz instead of calling ResumeQuiz.
            if (_waitingToStartQuiz)
            {
                PrepareAndStartQuiz();
                _waitingToStartQuiz = false;
            }
            else
            {
                BattleViewModel.ResumeQuiz();
            }

            // Cleared only after the start-or-resume decision above has been made.
            _paused = false;
		}

		public override void OnPause()
		{
			base.OnPause();

            // Set before the view-model is paused, so an animation that ends from now on defers
            // its start instead of starting the quiz.
            _paused = true;

            BattleViewModel.PauseQuiz();
            _wakeLock.Release();
		}

		protected override void ViewModelToView()
		{
			base.ViewModelToView();

			if (BattleViewModel == null)
			{
				return;
			}

			// Full refresh of every toolbar field. Scores are passed false here, so they appear
			// without animation.
			UpdateCurrentQuestionIndex();
			UpdateOpponentName();
            UpdateScore(false);
            UpdateOpponentScore(false);
            UpdateCountdown();
			UpdateQuestionCount();
			UpdateUserCorrectQuestionCount();
			UpdateOpponentCorrectQuestionCount();
			UpdateOpponentStatus();
			UpdateIsBusy();
		}

        void PrepareAndStartQuiz()
        {
            try
            {
                // The toolbar shows only when the view-model is ready. Exceptions from this step
                // or from StartQuiz are reported through Log.Report and not rethrown.
                _scoreToolbar.Visibility = BattleViewModel.IsReady ? ViewStates.Visible : ViewStates.Gone;
                BattleViewModel.StartQuiz();
            }
            catch(Exception ex)
            {
                Log.Report(ex);
            }
        }

		protected override void HandleViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			base.HandleViewModelPropertyChanged(sender, e);

			if (e.PropertyName == "IsReady")
			{	
                // An IsReady change before the stats animation has finished is ignored.
                // HandleStatsAnimationDone makes the start attempt instead.
                if (_isCountdownAnimationDone)
                {
                    PrepareAndStartQuiz();
                }
			}
			else if (e.PropertyName == "CurrentQuestion")
			{
				// Property names not listed in this chain are ignored.
				UpdateCurrentQuestion();
			}
			else if (e.PropertyName == "CurrentQuestionIndex")
			{
				UpdateCurrentQuestionIndex();
			}
			else if (e.PropertyName == "Score")
			{
                UpdateScore();
			}
			else if (e.PropertyName == "OpponentScore")
			{
                UpdateOpponentScore();
			}
			else if (e.PropertyName == "Countdown")
			{
				UpdateCountdown();
			}
			else if (e.PropertyName == "IsBusy")
			{
				UpdateIsBusy();
			}	
			else if (e.PropertyName == "OpponentUsername")
			{
				UpdateOpponentName();
			}
			else if (e.PropertyName == "CorrectQuestionCount")
			{
				UpdateUserCorrectQuestionCount();
			}
			else if (e.PropertyName == "OpponentCorrectQuestionCount")
			{
				UpdateOpponentCorrectQuestionCount();
			}
			else if (e.PropertyName == "Questions")
			{
				UpdateQuestionCount();
			}
		}
			
		void UpdateIsBusy()
		{
			_progressLayout.Visibility = BattleViewModel.IsBusy ? ViewStates.Visible : ViewStates.Gone;
		}

		void UpdateCurrentQuestionIndex()
		{
            _scoreToolbar.UpdateCurrentQuestionView(BattleViewModel.CurrentQuestionIndex, BattleViewModel.TotalQuizQuestions);
		}

		void UpdateOpponentName()
		{
            _scoreToolbar.UpdateOpponentName(BattleViewModel.OpponentUsername);
		}

        void UpdateScore(bool animated = true)
		{
            _scoreToolbar.UpdateScore(BattleViewModel.Score, _baseStyles, animated);
        }
           
		void UpdateOpponentScore(bool animated = true)
        {
           
            // With no opponent results yet, the toolbar shows a dash instead of a score, and no
            // animation runs.
            if (BattleViewModel.Model.OpponentResults == null)
            {
                _scoreToolbar.OpponentScoreValueView.Text = "-";
            }
            else
            {
                _scoreToolbar.UpdateOpponentScore(BattleViewModel.OpponentScore, _baseStyles, animated);
            }
		}

        void UpdateCountdown()
		{
            // Unlike the scores, the countdown is always passed true for animation, including
            // during the full refresh.
            _scoreToolbar.UpdateCountdown(BattleViewModel.Countdown, _baseStyles, true);
		}

		void UpdateUserCorrectQuestionCount()
		{
            _scoreToolbar.UpdateUserPenaltyBar(BattleViewModel.CorrectQuestionCount, _baseStyles);
		}
		void UpdateOpponentCorrectQuestionCount()
		{
            _scoreToolbar.UpdateOpponentPenaltyBar(BattleViewModel.OpponentCorrectQuestionCount, _baseStyles);
		}

		void UpdateOpponentStatus()
		{
            _scoreToolbar.UpdateOpponentStatus(BattleViewModel.OpponentHasPlayed, BattleViewModel.OpponentHasNotPlayedStr);
		}

		void UpdateQuestionCount()
		{
            _scoreToolbar.UpdateQuestionCount(BattleViewModel.TotalQuizQuestions);
		}

		void UpdateIsReady()
		{
			if (!BattleViewModel.IsReady)
			{
				return;
			}

			try
			{
				_scoreToolbar.Visibility = BattleViewModel.IsReady ? ViewStates.Visible : ViewStates.Gone;

				BattleViewModel.StartQuiz();
			}
			catch (Exception ex)
			{
				Log.Report(ex);
			}
		}

		void UpdateCurrentQuestion()
		{
			// A null question leaves the current child fragment on screen.
			if (BattleViewModel.CurrentQuestion == null)
			{
				return;
			}

			try
			{                
				_scoreToolbar.UpdateVisiblity(!BattleViewModel.CurrentQuestion.IsOpinionQuestion);

				// Detaches the outgoing fragment's handler, so only the current question fragment
				// can advance the quiz.
				if (_questionFragment != null)
				{
					_questionFragment.QuestionButtonClicked -= HandleQuestionButtonClicked;
				}

				// A fresh fragment is built for each question, using the battle's styles and the
				// question's own view-model.
				_questionFragment = QuestionFragment.NewInstance(BattleViewModel.Styles);
                _questionFragment.QuestionViewModel = BattleViewModel.CurrentQuestion;
				_questionFragment.QuestionButtonClicked += HandleQuestionButtonClicked;

				FragmentTransaction ft = ChildFragmentManager.BeginTransaction();
				ft.SetCustomAnimations(Resource.Animation.fragment_exit, Resource.Animation.fragment_enter);
				ft.Replace(Resource.Id.fragmentBattleContentLayout, _questionFragment);
				ft.Commit();
			}
			catch(Exception ex)
			{
				Log.Report(ex);
			}
		}

		void HandleQuestionButtonClicked(object sender, EventArgs e)
		{
			// Advancing goes only through the view-model. The swap to the next fragment happens in
			// UpdateCurrentQuestion when a CurrentQuestion change is raised.
			BattleViewModel.NextQuestion();
		}
			
		protected override int LayoutResource
		{
			get { return Resource.Layout.fragment_battle; }
		}
	}
}
