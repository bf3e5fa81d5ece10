/*
 * Runs one quiz for a topic. It takes the QuizViewModel handed over by navigation, starts it, and
 * mirrors its property changes in the score toolbar, in a question fragment replaced for every
 * question, and in a further-info dialog. User input goes back to the view model through the
 * answer button, quit button, back key and dialog buttons, and the QuizAborted event returns the
 * user to the topic screen. Question index and score are saved in the state bundle and passed to
 * StartQuiz on recreation. A screen wake lock is held from OnResume to OnPause.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.App;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Webkit;
using Android.Widget;
using App;
using App.Activities;
using App.Core;
using App.Core.ViewModel;
using App.Fragments;
using App.Views;
using Java.Lang;
using Ixsavik.Threading;
using Ixsavik.Toolkit;
using Class = Java.Lang.Class;
using Exception = System.Exception;
using String = System.String;
using System.ComponentModel;
using App.Core.Debug;
using FurtherInfoViewModel = App.Core.ViewModel.FurtherInfoViewModel;
using QuizViewModel = App.Core.ViewModel.QuizViewModel;

namespace App.Activities
{
	[Activity(Label = "Quiz", ParentActivity = typeof(TopicActivity), ScreenOrientation = ScreenOrientation.Portrait,
			LaunchMode = LaunchMode.SingleInstance)]
	[MetaData("android.support.PARENT_ACTIVITY", Value = "ch.togetherinswitzerland.android.App.Activities.TopicActivity")]
	public class QuizActivity : ViewModelActivity
	{
		/// <summary>
		/// Bundle keys written in OnSaveInstanceState; the index and score are read back in
		/// OnCreate, the waiting flag in OnRestoreInstanceState.
		/// </summary>
		private const string IS_WAITING_TO_START_QUIZ_KEY = "IS_WAITING_TO_START_QUIZ_KEY";
		private const string CURRENT_QUESTION_INDEX_KEY = "CURRENT_QUESTION_INDEX";
		private const string CURRENT_SCORE_KEY = "CURRENT_SCORE";
		private const string FURTHER_INFO_FRAGMENT_TAG = "FURTHER_INFO_FRAGMENT";

		private SoloScoreToolbar _scoreToolbar;
		private QuestionFragment _questionFragment;
		private RelativeLayout _body;
		private Android.OS.PowerManager.WakeLock _wakeLock;
		private WebBrowserHelper _webHelper;
		private bool _paused;
		private bool _waitingToStartQuiz;
		private FurtherInfoDialogFragment _furtherInfoDialogFragment;
		private FurtherInfoViewModel _furtherInfoViewModel;
		/// <summary>
		/// -1 means no saved state, so PrepareAndStartQuiz starts at question 0 with score 0; the
		/// saved score is only used when an index was restored.
		/// </summary>
		private int _restoredQuestionIndex = -1;
		private int _restoredScore = -1;

		private QuizViewModel QuizViewModel
		{
			get
			{
				return _viewModelBase as QuizViewModel;
			}
		}

		protected override void OnCreate(Bundle savedInstanceState)
		{
			// The view model is fetched before base.OnCreate. When it is missing, base.OnCreate
			// still runs, as Android requires, but with null state, and the activity finishes
			// before any view is looked up.
			_viewModelBase = GlobalNavigation.GetParameter<QuizViewModel>(Intent);
			if (_viewModelBase == null)
			{	// fixes the mysterious "android.content.ActivityNotFoundException: Unable to find explicit activity class  exists in application" issue
				// when the app is not opened via the task manager
				base.OnCreate(null);
				Log.Console("Cannot recover navigation, killing activity!!!");
				Finish();
				return;
			}
			base.OnCreate(savedInstanceState);
			// The topic's schema supplies the colors used by InitBaseStyles and by the web helper,
			// so it must be set before both.
			_baseStyles = QuizViewModel.TopicViewModel.Model.GetSchema();

			_body = FindViewById<RelativeLayout>(Resource.Id.quiz_container);
			_scoreToolbar = FindViewById<SoloScoreToolbar>(Resource.Id.scoreToolbar);

			InitBaseStyles();

			RegisterViewModel();

			_webHelper = new WebBrowserHelper(this, _baseStyles);

			// restore fragment if reopened
			if (savedInstanceState != null)
			{
				// After recreation the fragment manager has already restored the question fragment
				// and any open further-info dialog. They are looked up by container id and by tag,
				// and the dialog's view model comes from the fragment cache so its buttons can be
				// bound again.
				_questionFragment =
				(QuestionFragment)SupportFragmentManager.FindFragmentById(Resource.Id.contentLayout);

				_furtherInfoDialogFragment =
				(FurtherInfoDialogFragment)SupportFragmentManager.FindFragmentByTag(FURTHER_INFO_FRAGMENT_TAG);

				_furtherInfoViewModel = FragmentCache.Instance.GetFragmentParameter("FurtherInfoViewModel") as FurtherInfoViewModel;

				// Missing keys default to 0, so once a bundle exists the quiz resumes from the
				// saved values instead of the -1 default; for example a saved index 3 and score 20
				// lead to StartQuiz(3, 20).
				_restoredQuestionIndex = savedInstanceState.GetInt(CURRENT_QUESTION_INDEX_KEY, 0);
				_restoredScore = savedInstanceState.GetInt(CURRENT_SCORE_KEY, 0);
			}

			PrepareAndStartQuiz();
		}

		/// <summary>
		/// Only reacts when the sender is a FurtherInfoViewModel. It builds a plain-text send
		/// intent and lets the user pick the target app in a chooser titled with the share button
		/// text.
		/// </summary>
		public void OnClickShare(object sender, EventArgs e)
		{
			FurtherInfoViewModel viewModel = sender as FurtherInfoViewModel;
			if (viewModel == null)
			{
				return;
			}

			var shareIntent = new Intent(Intent.ActionSend);
			shareIntent.SetType("text/plain");
			shareIntent.PutExtra(Intent.ExtraText, viewModel.ShareContentText);

			//for gmail
			shareIntent.PutExtra(Intent.ExtraSubject, QuizViewModel.CurrentQuestion.Model.DisplayName);

			var chooserIntent = Intent.CreateChooser(shareIntent, viewModel.ShareButtonText);
			StartActivity(chooserIntent);
		}

		public void OnClickSource(object sender, EventArgs e)
		{
			FurtherInfoViewModel viewModel = sender as FurtherInfoViewModel;
			if (viewModel == null)
			{
				return;
			}

			_furtherInfoDialogFragment.Dialog.Window.SetWindowAnimations(Resource.Style.AnimationQuizOut);
			_webHelper.OpenUrl(viewModel.FurtherInfoLink);
		}

		public void OnClickNextQuestion(object sender, EventArgs e)
		{
			// Sets the dialog's window animation before the delayed call on the main-thread
			// dispatcher moves the view model on.
			_furtherInfoDialogFragment.Dialog.Window.SetWindowAnimations(Resource.Style.AnimationQuizIn);
			MainThreadHelper.Dispatcher.TimedInvoke(100, QuizViewModel.ShowNextQuestionFromFurtherInfo);  // Wait to allow the animation to be displayed
		}

		protected override void OnRestoreInstanceState(Bundle savedInstanceState)
		{
			base.OnRestoreInstanceState(savedInstanceState);
			// The flag is only overwritten when the key exists, so otherwise it keeps false.
			if (savedInstanceState != null && savedInstanceState.ContainsKey(IS_WAITING_TO_START_QUIZ_KEY))
			{
				_waitingToStartQuiz = savedInstanceState.GetBoolean(IS_WAITING_TO_START_QUIZ_KEY);
			}
		}

		protected override void OnSaveInstanceState(Bundle outState)
		{
			outState.PutBoolean(IS_WAITING_TO_START_QUIZ_KEY, _waitingToStartQuiz);
			outState.PutInt(CURRENT_QUESTION_INDEX_KEY, QuizViewModel.CurrentQuestionIndex);
			outState.PutInt(CURRENT_SCORE_KEY, QuizViewModel.Score);
			base.OnSaveInstanceState(outState);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			UnRegisterViewModel();

			// ResetQuiz receives IsFinishing, so it can tell a real exit from a recreation. The
			// null check covers the early exit in OnCreate when navigation brought no view model.
			if (QuizViewModel != null)
			{
				QuizViewModel.ResetQuiz(IsFinishing);
			}
		}

		protected override void RegisterUIEventListeners()
		{
			// Further-info handlers are bound here only when a dialog view model already exists,
			// as after recreation; otherwise ShowHideFurtherInfo binds them when the dialog opens.
			if (_furtherInfoViewModel != null)
			{
				FurtherInfoViewModelBind();
			}

			QuizViewModel.QuizAborted += HandleQuizAborted;
			_scoreToolbar.QuitButton.Click += HandleAbortClick;
		}

		protected override void UnRegisterUIEventListeners()
		{
			if (_furtherInfoViewModel != null)
			{
				FurtherInfoViewModelUnbind();
			}

			QuizViewModel.QuizAborted -= HandleQuizAborted;
			_scoreToolbar.QuitButton.Click -= HandleAbortClick;
		}

		protected override void InitBaseStyles()
		{
			base.InitBaseStyles();

			_body.SetBackgroundColor(_baseStyles.ColorBackground.GetValue());
			_scoreToolbar.UpdateColors(_baseStyles);
		}

		protected override void OnResume()
		{
			base.OnResume();

			AnalyticsHelper.Instance.SendView("Quiz", QuizViewModel.TopicViewModel.Model.Name, QuizViewModel.Model.Name);
			// A new wake lock is taken on every resume and released in OnPause, so each acquire
			// has one matching release.
			var pm = (Android.OS.PowerManager)GetSystemService(PowerService);
			_wakeLock = pm.NewWakeLock(Android.OS.WakeLockFlags.ScreenDim, "PolitboxDim");
			_wakeLock.Acquire();
			_paused = false;
		}

		protected override void OnPostResume()
		{
			base.OnPostResume();

			App.Core.Notification.NotificationManager.Instance.PostponeMessages = true;

			// Quiz is restarted when starting from after having scored 0. It is waiting on post resume, so it can stop timer and save the score.
			if (_waitingToStartQuiz)
			{
				PrepareAndStartQuiz();
				// Clearing the flag after the restart makes a restored waiting state start the
				// quiz only once.
				_waitingToStartQuiz = false;
			}
		}

		protected override void OnPause()
		{
			base.OnPause();
			_paused = true;
			_wakeLock.Release();
		}

		public override void OnBackPressed()
		{
			// Base is not called, so the back key does not close the activity by itself; the quiz
			// ends through AbortQuiz and the QuizAborted event.
			QuizViewModel.AbortQuiz();
		}

		protected override void ViewModelToView()
		{
			if (QuizViewModel == null)
			{
				return;
			}
			UpdateCurrentQuestionIndex();
			UpdateScore(false);
		}

		/// <summary>
		/// Reached from OnCreate, from the IsReady change and from the waiting restart. The toolbar
		/// stays hidden until the view model is ready, and any exception is logged as a warning
		/// instead of ending the activity.
		/// </summary>
		private void PrepareAndStartQuiz()
		{
			try
			{
				_scoreToolbar.Visibility = QuizViewModel.IsReady ? ViewStates.Visible : ViewStates.Gone;

				if (_restoredQuestionIndex < 0)
				{
					QuizViewModel.StartQuiz(0, 0);
				}
				else
				{
					QuizViewModel.StartQuiz(_restoredQuestionIndex, _restoredScore);
				}
			}
			catch(Exception e)
			{
				Log.Report(e, Log.Severity.Warning);
			}
		}

		protected override void HandleViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			base.HandleViewModelPropertyChanged(sender, e);

			// Each handled property name maps to one update and returns; other names are only
			// passed to the base handler.
			if (e.PropertyName == "IsReady")
			{
				PrepareAndStartQuiz();
				return;
			}
			if (e.PropertyName == "CurrentQuestion")
			{
				UpdateCurrentQuestion();
				return;
			}
			if (e.PropertyName == "CurrentQuestionIndex")
			{
				UpdateCurrentQuestionIndex();
				return;
			}
			if (e.PropertyName.Equals("ShowFurtherInfoContent"))
			{
				ShowHideFurtherInfo();
				return;
			}
			if (e.PropertyName == "Score")
			{
				UpdateScore();
				return;
			}
		}

		private void UpdateCurrentQuestionIndex()
		{
			_scoreToolbar.UpdateCurrentQuestionView(QuizViewModel.CurrentQuestionIndex, QuizViewModel.TotalNumberOfQuestion);
		}

		private void UpdateScore(bool animated = true)
		{
			_scoreToolbar.UpdateScore(QuizViewModel.Score, _baseStyles, animated);
		}

		private void UpdateIsReady()
		{
			if (!QuizViewModel.IsReady)
			{
				return;
			}
			PrepareAndStartQuiz();
		}

		/// <summary>
		/// Builds a new fragment for each question and swaps it in with a fade. The old fragment's
		/// click handler is removed first, so a replaced fragment no longer forwards clicks, and
		/// the toolbar is hidden for opinion questions.
		/// </summary>
		private void UpdateCurrentQuestion()
		{
			if (QuizViewModel.CurrentQuestion == null)
			{
				return;
			}

			try
			{
				_scoreToolbar.UpdateVisiblity(!QuizViewModel.CurrentQuestion.IsOpinionQuestion);
				if (_questionFragment != null)
				{	// fix the issue where fragment lost their bitmaps because of recycling
					_questionFragment.QuestionButtonClicked -= HandleQuestionButtonClicked;
				}

				_questionFragment = QuestionFragment.NewInstance(QuizViewModel.TopicViewModel.Model.GetSchema());
				_questionFragment.QuestionViewModel = QuizViewModel.CurrentQuestion;
				_questionFragment.QuestionButtonClicked += HandleQuestionButtonClicked;

				Android.Support.V4.App.FragmentTransaction transaction = SupportFragmentManager.BeginTransaction();
				transaction.SetCustomAnimations(Resource.Animation.FadeIn, Resource.Animation.FadeOut);
				transaction.Replace(Resource.Id.contentLayout, _questionFragment);
				transaction.Commit();
			}
			catch (Exception e)
			{
				Log.Report(e, Log.Severity.Warning);
			}
		}

		/// <summary>
		/// The dialog is shown under a fixed tag so OnCreate can find it again after recreation.
		/// Hiding unbinds the view model before dismissing, then clears both fields so a later call
		/// starts fresh.
		/// </summary>
		private void ShowHideFurtherInfo()
		{
			if (QuizViewModel.ShowFurtherInfoContent)
			{
				_furtherInfoViewModel = QuizViewModel.GetCurrentQuestionFurtherInfoViewModel();
				FurtherInfoViewModelBind();

				_furtherInfoDialogFragment = FurtherInfoDialogFragment.NewInstance(_baseStyles, _furtherInfoViewModel);
				_furtherInfoDialogFragment.Show(SupportFragmentManager, FURTHER_INFO_FRAGMENT_TAG);
			}
			else
			{
				if (_furtherInfoViewModel != null)
				{
					FurtherInfoViewModelUnbind();
					_furtherInfoViewModel = null;
				}
				if (_furtherInfoDialogFragment != null)
				{
					_furtherInfoDialogFragment.Dismiss();
					_furtherInfoDialogFragment = null;
				}
			}
		}

		/// <summary>
		/// Bind and Unbind must stay paired: binding twice would make every dialog button fire its
		/// handler twice.
		/// </summary>
		private void FurtherInfoViewModelBind()
		{
			_furtherInfoViewModel.ShowSource += OnClickSource;
			_furtherInfoViewModel.ShowShare += OnClickShare;
			_furtherInfoViewModel.ShowNextQuestion += OnClickNextQuestion;
		}

		private void FurtherInfoViewModelUnbind()
		{
			_furtherInfoViewModel.ShowSource -= OnClickSource;
			_furtherInfoViewModel.ShowShare -= OnClickShare;
			_furtherInfoViewModel.ShowNextQuestion -= OnClickNextQuestion;
		}

		private void HandleQuestionButtonClicked(object sender, EventArgs e)
		{
			QuizViewModel.ShowFurtherInfoOrNextQuestion();
		}

		private void HandleAbortClick(object sender, EventArgs e)
		{
			QuizViewModel.AbortQuiz();
		}

		private void HandleQuizAborted(object sender, EventArgs e)
		{
			Intent intent = new Intent(this, typeof(TopicActivity));
			// ClearTop returns to the existing topic screen; the single-instance quiz lives in its
			// own task, out of ClearTop's reach, so it finishes itself.
			intent.AddFlags(ActivityFlags.ClearTop);
			StartActivity(intent);
			Finish();
		}

		protected override int LayoutResource
		{
			get
			{
				return Resource.Layout.Quiz;
			}
		}
	}
}
