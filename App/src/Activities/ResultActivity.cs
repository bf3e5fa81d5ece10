/*
 * Shows the result of a finished quiz. It takes the QuizResultViewModel handed over by navigation,
 * colors every view from the topic's schema, and fills titles, result view, button visibility and
 * star rating from the view model. Button clicks and rating changes become view-model commands.
 * Touches that start on the rating stars are captured in DispatchTouchEvent and sent to the rating
 * view until the finger lifts, so the surrounding scroll view does not take them. Sharing renders
 * an off-screen copy of the result into a bitmap.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.App;
using Android.Util;
using Android.Views;
using Android.Widget;
using App.Activities;
using App.Core;
using App.Core.Debug;
using App.Core.ViewModel;
using App.Fragments;
using App.Views;
using Exception = System.Exception;
using IDisposable = System.IDisposable;
using String = System.String;
using System.ComponentModel;

namespace App.Activities
{
	[Activity(Label = "Result", ParentActivity = typeof(TopicActivity), ScreenOrientation = ScreenOrientation.Portrait,
			LaunchMode = LaunchMode.SingleInstance)]
	[MetaData("android.support.PARENT_ACTIVITY", Value = "ch.togetherinswitzerland.android.App.Activities.TopicActivity")]
	public class ResultActivity : ViewModelActivity
	{
		private ScrollView _scrollView;
		/// <summary>
		/// Set by a Down inside the star bounds and cleared by the next Up; while it is set,
		/// DispatchTouchEvent sends every event to the rating view.
		/// </summary>
		private bool _isTouchingRatingView;

		private LinearLayout _header;
		private BaseTextView _levelName;
		private BaseTextView _topicName;

		private LinearLayout _centerLayout;
		private ResultView _resultView;

		private RelativeLayout _bottomLayout;
		private NormalButton _playNextQuizButton;
		private NormalButton _playSameQuizButton;
		private NormalButton _showRankingButton;
		private NormalButton _shareButton;
		private NormalButton _showTopicsButton;
		private View _line;
		private QuizEvaluateView _quizEvaluateView;

		private QuizResultViewModel QuizResultViewModel
		{
			get
			{
				return _viewModelBase as QuizResultViewModel;
			}
		}

		protected override void OnCreate(Bundle savedInstanceState)
		{
			// When navigation brought no view model, base.OnCreate still runs with null state and
			// the activity finishes before any view is looked up.
			_viewModelBase = GlobalNavigation.GetParameter<QuizResultViewModel>(Intent);
			if (_viewModelBase == null)
			{	// fixes the mysterious "android.content.ActivityNotFoundException: Unable to find explicit activity class  exists in application" issue
				// when the app is not opened via the task manager
				base.OnCreate(null);
				App.Core.Debug.Log.Console("Cannot recover navigation, killing activity!!!");
				Finish();
				return;
			}
			base.OnCreate(savedInstanceState);
			// The schema must be set before it is handed to the result view and before
			// InitBaseStyles reads its colors.
			_baseStyles = QuizResultViewModel.TopicViewModel.Model.GetSchema();

			ActionBarTitle = TogetherStrings.Localize("QuizResultTitle");

			_scrollView = FindViewById<ScrollView>(Resource.Id.scrollView);
			_header = FindViewById<LinearLayout>(Resource.Id.header);
			_levelName = FindViewById<BaseTextView>(Resource.Id.header_level_name);
			_topicName = FindViewById<BaseTextView>(Resource.Id.header_topic_name);
			_centerLayout = FindViewById<LinearLayout>(Resource.Id.centerLayout);
			_resultView = FindViewById<ResultView>(Resource.Id.resultView);
			_resultView.BaseStyles = _baseStyles;
			// The result view only gets styles and view model here; it is filled later, when
			// ViewModelToView calls its own ViewModelToView.
			_resultView.QuizResultViewModel = QuizResultViewModel;

			_bottomLayout = FindViewById<RelativeLayout>(Resource.Id.bottomLayout);
			_playSameQuizButton = FindViewById<NormalButton>(Resource.Id.playSameQuiz);
			_playSameQuizButton.Text = TogetherStrings.Localize("QuizResultButtonReplay");
			_playNextQuizButton = FindViewById<NormalButton>(Resource.Id.playNextQuiz);
			_playNextQuizButton.Text = TogetherStrings.Localize("QuizResultButtonNextSet");
			_showRankingButton = FindViewById<NormalButton>(Resource.Id.showRanking);
			_showRankingButton.Text = TogetherStrings.Localize("QuizResultButtonRanking");
			_shareButton = FindViewById<NormalButton>(Resource.Id.share);
			_shareButton.Text = TogetherStrings.Localize("QuizResultButtonShare");
			_showTopicsButton = FindViewById<NormalButton>(Resource.Id.showTopics);
			_showTopicsButton.Text = TogetherStrings.Localize("QuizResultButtonTopics");
			_line = FindViewById<View>(Resource.Id.topLine);
			_quizEvaluateView = FindViewById<QuizEvaluateView>(Resource.Id.rating);

			InitBaseStyles();

			RegisterViewModel();
		}

		/// <summary>
		/// Each subscription has a matching removal in UnRegisterUIEventListeners, so a handler
		/// added here needs the same removal there.
		/// </summary>
		protected override void RegisterUIEventListeners()
		{
			_playSameQuizButton.Click += HandlePlaySameQuizClick;
			_playNextQuizButton.Click += HandlePlayNextQuizClick;
			_showRankingButton.Click += _showRankingButton_Click;
			_shareButton.Click += _shareButton_Click;
			_showTopicsButton.Click += _showTopicsButton_Click;
			_quizEvaluateView.RatingChanged += HandleRatingChanged;
		}

		protected override void UnRegisterUIEventListeners()
		{
			_playSameQuizButton.Click -= HandlePlaySameQuizClick;
			_playNextQuizButton.Click -= HandlePlayNextQuizClick;
			_showRankingButton.Click -= _showRankingButton_Click;
			_shareButton.Click -= _shareButton_Click;
			_showTopicsButton.Click -= _showTopicsButton_Click;
			_quizEvaluateView.RatingChanged -= HandleRatingChanged;
		}

		protected override void InitBaseStyles()
		{
			base.InitBaseStyles();

			_scrollView.SetBackgroundColor(_baseStyles.ColorBackground.GetValue());

			_header.SetBackgroundColor(_baseStyles.ColorBackground.GetValue());
			_levelName.SetTextColor(_baseStyles.ColorText.GetValue());
			_topicName.SetTextColor(_baseStyles.ColorText.GetValue());

			_centerLayout.SetBackgroundColor(_baseStyles.ColorBackgroundLine.GetValue());

			_bottomLayout.SetBackgroundColor(_baseStyles.ColorBackground.GetValue());

			_playSameQuizButton.SetColors(_baseStyles);
			_playNextQuizButton.SetColors(_baseStyles);
			_showRankingButton.SetColors(_baseStyles);
			_shareButton.SetColors(_baseStyles);
			_showTopicsButton.SetColors(_baseStyles);

			_line.SetBackgroundColor(_baseStyles.ColorBackgroundLine.GetValue());

			_quizEvaluateView.InitBaseStyles(_baseStyles);
		}

		protected override void OnResume()
		{
			base.OnResume();

			AnalyticsHelper.Instance.SendView("Result", QuizResultViewModel.TopicViewModel.Model.Name, QuizResultViewModel.QuizViewModel.Model.Name);
		}

		/// <summary>
		/// Hit test for the stars: the touch position is compared with the star view's window
		/// location plus its width and height, using strict bounds. Example: stars at (100, 500)
		/// sized 200 by 40 accept a Down at (150, 520) but not one at (100, 520). A Down that hits
		/// sets the flag and, through the check below, is itself sent to the rating view.
		/// </summary>
		public override bool DispatchTouchEvent(MotionEvent ev)
		{
			if (ev.Action == MotionEventActions.Down)
			{
				int x = (int)ev.GetX();
				int y = (int)ev.GetY();

				int[] evaluateStarsInWindow = _quizEvaluateView.GetEvaluateStarsViewLocationInWindow();
				View evaluateStarsView = _quizEvaluateView.FindViewById<View>(Resource.Id.QuizResultEvaluate_rating);
				int evaluateStarsViewStartX = evaluateStarsInWindow[0];
				int evaluateStarsViewEndX = evaluateStarsInWindow[0] + evaluateStarsView.Width;
				int evaluateStarsViewStartY = evaluateStarsInWindow[1];
				int evaluateStarsViewEndY = evaluateStarsInWindow[1] + evaluateStarsView.Height;

				if (x > evaluateStarsViewStartX && x < evaluateStarsViewEndX && y > evaluateStarsViewStartY && y < evaluateStarsViewEndY)
				{
					_isTouchingRatingView = true;
				}
			}

			// The Up ends the capture but is still forwarded, so the rating view sees the complete
			// gesture.
			if (ev.Action == MotionEventActions.Up && _isTouchingRatingView)
			{
				_isTouchingRatingView = false;
				_quizEvaluateView.OnTouchEvaluateStarsViewEvent(ev);
				return true;
			}

			if (_isTouchingRatingView)
			{
				_quizEvaluateView.OnTouchEvaluateStarsViewEvent(ev);
				return true;
			}

			// Touches that started elsewhere take the normal path, so buttons and scrolling keep
			// working.
			return base.DispatchTouchEvent(ev);
		}

		protected override void ViewModelToView()
		{
			_levelName.Text = string.Format(TogetherStrings.Localize("QuizResultPreTitle"), QuizResultViewModel.QuizViewModel.Model.Name);
			_topicName.Text = QuizResultViewModel.TopicViewModel.Model.DisplayName;
			_resultView.ViewModelToView();

			// Each button is shown only when its matching Can flag is true. The rating view is
			// hidden once the result already has a rating, and a null LevelRating shows 0 stars.
			_showRankingButton.Visibility = QuizResultViewModel.CanLoadRanking ? ViewStates.Visible : ViewStates.Gone;
			_playSameQuizButton.Visibility = QuizResultViewModel.CanLoadSameQuiz ? ViewStates.Visible : ViewStates.Gone;
			_playNextQuizButton.Visibility = QuizResultViewModel.CanLoadNextQuiz ? ViewStates.Visible : ViewStates.Gone;

			_quizEvaluateView.Visibility = QuizResultViewModel.HasRating ? ViewStates.Gone : ViewStates.Visible;
			_quizEvaluateView.LevelRating = QuizResultViewModel.LevelRating == null ? 0 : QuizResultViewModel.LevelRating.Stars;
		}

		protected override void HandleViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			base.HandleViewModelPropertyChanged(sender, e);

			if (e.PropertyName == "LevelRating")
			{
				_quizEvaluateView.LevelRating = QuizResultViewModel.LevelRating.Stars;
			}
		}

		private void HandlePlayNextQuizClick(object sender, EventArgs e)
		{
			QuizResultViewModel.LoadNextQuizCommand.Execute(null);
		}

		private void HandlePlaySameQuizClick(object sender, EventArgs e)
		{
			QuizResultViewModel.LoadSameQuizCommand.Execute(null);
		}

		private void _showRankingButton_Click(object sender, EventArgs e)
		{
			QuizResultViewModel.LoadRankingCommand.Execute(null);
		}

		private void HandleRatingChanged(object sender, int rating)
		{
			QuizResultViewModel.UpdateRatingCommand.Execute(rating);
		}

		private void _shareButton_Click(object sender, EventArgs e)
		{
			try
			{
				AnalyticsHelper.Instance.SendView("Share", "QuizResult", null);

				// The share text is the localized template filled with quiz name, topic display
				// name and score. Any failure, including building the image, is logged as a
				// warning.
				string text = string.Format(TogetherStrings.Localize("SocialMessageResult"), QuizResultViewModel.QuizViewModel.Model.Name, QuizResultViewModel.QuizViewModel.TopicViewModel.Model.DisplayName, QuizResultViewModel.Score);
				ShareHelper.Share(this, CreateBitmapFromLayout(text), text);
			}
			catch (Exception ex)
			{
				App.Core.Debug.Log.Report(ex, App.Core.Debug.Log.Severity.Warning);
			}
		}

		private void _showTopicsButton_Click(object sender, EventArgs e)
		{
			var intent = new Intent(this, typeof(TopicsActivity));
			var stackBuilder = Android.Support.V4.App.TaskStackBuilder.Create(this);
			stackBuilder.AddParentStack(Java.Lang.Class.FromType(typeof(TopicsActivity)));
			stackBuilder.AddNextIntent(intent);
			StartActivity(intent);
		}

		/// <summary>
		/// Inflates the sharing layout into a new LinearLayout that is never attached to the
		/// window, so it must be measured and laid out by hand before it can be drawn. Its result
		/// view is filled from the same view model and styles as the on-screen one.
		/// </summary>
		private Bitmap CreateBitmapFromLayout(string text)
		{
			LayoutInflater inflater = (LayoutInflater)GetSystemService(Context.LayoutInflaterService);
			LinearLayout layout = new LinearLayout(this);

			inflater.Inflate(Resource.Layout.ResultSharing, layout, true);

			layout.SetBackgroundColor(_baseStyles.ColorBackgroundLine.GetValue());

			ResultView resultView = layout.FindViewById<ResultView>(Resource.Id.resultView);
			resultView.SetBackgroundColor(_baseStyles.ColorBackgroundLine.GetValue());
			resultView.BaseStyles = _baseStyles;
			resultView.QuizResultViewModel = QuizResultViewModel;
			resultView.AnimationDone = true;
			resultView.ViewModelToView();

			BaseTextView textView = layout.FindViewById<BaseTextView>(Resource.Id.text);
			textView.SetTextColor(_baseStyles.ColorText.GetValue());
			textView.SetBackgroundColor(_baseStyles.ColorBackgroundLine.GetValue());
			textView.Text = text;

			// The size comes from the on-screen center layout plus a 140 dp logo area. At density
			// 2.0 the logo adds 280 px, so a 720 by 1000 px center gives a 720 by 1280 px image.
			// The center layout must already be laid out: a zero width or height makes
			// CreateBitmap throw, and the share handler logs it.
			int logoHeightInDp = 140;
			int logoHeightInPx = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, logoHeightInDp, Resources.DisplayMetrics);
			int height = _centerLayout.Height + logoHeightInPx;
			int width = _centerLayout.Width;

			layout.LayoutParameters = new LinearLayout.LayoutParams(width, height);
			// Exact measure specs force the view to the computed size. Layout then places it at
			// the origin, and Draw paints it onto a canvas backed by an ARGB_8888 bitmap at 4
			// bytes per pixel, so 720 by 1280 px takes about 3.7 MB.
			layout.Measure(View.MeasureSpec.MakeMeasureSpec(width, MeasureSpecMode.Exactly), View.MeasureSpec.MakeMeasureSpec(height, MeasureSpecMode.Exactly));
			Bitmap image = Bitmap.CreateBitmap(width, height, Bitmap.Config.Argb8888);
			Canvas canvas = new Canvas(image);
			layout.Layout(0, 0, width, height);
			layout.Draw(canvas);

			return image;
		}

		protected override int LayoutResource
		{
			get
			{
				return Resource.Layout.Result_RiSe;
			}
		}
	}
}
