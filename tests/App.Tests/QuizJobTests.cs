using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Android.Runtime;
using Android.Widget;
using App.Core.Model;
using App.Core.Styles;
using App.Core.ViewModel;
using App.Views;
using Ixsavik.Storage;
using Xunit;

namespace App.Tests
{
	/// <summary>The solo quiz: topics, a topic's levels, playing a level, further info and the result, then the rules they rest on.</summary>
	[Collection ("Singletons")]
	public class QuizJobTests
	{
		// Runs a job on the topics screen (Home, tab 1 "Quiz"), from the first start with English chosen, against a fresh stubs/Server.
		static Task OnTopics (Action<HostSession> job) => HostSession.WithServer (() => {
			using (var app = new HostSession ("en-US")) {
				Assert.Equal ("", app.Start ());
				Shows (app, "SelectLanguageActivity\n");
				Assert.Equal ("", app.Run ("tap SubmitLanguage", "tap include_home_first_tab_topic_quiz"));
				job (app);
			}
			return Task.CompletedTask;
		});

		// The screen once it shows the text: a person looks again while the app works in the background (10 s at most).
		static string Shows (HostSession app, string text)
		{
			var screen = app.Run ("screen");
			for (var i = 0; i < 20 && !screen.Contains (text); i++)
				screen = app.Run ("wait 500", "screen");
			Assert.Contains (text, screen);
			return screen;
		}

		// Waits, with the app running, until done holds (10 s at most).
		static void Until (HostSession app, Func<bool> done)
		{
			for (var i = 0; i < 50 && !done (); i++)
				app.Run ("wait 200");
			Assert.True (done ());
		}

		static Server.User Me { get { return Server.Store.Users.Single (u => u.Username == User.CurrentUser.Username); } }

		static int Count (string screen, string text) { return screen.Split (text).Length - 1; }

		static string Level (int n, string state) { return "LevelItemView_title BaseTextView \"" + n + "\"\n                  LevelItemView_answersCount BaseTextView \"" + state + "\""; }

		// Opens Geography, level 1, once its questions are loaded.
		static string OpenLevel1 (HostSession app)
		{
			Assert.Equal ("", app.Run ("item fragment_list_view 0"));
			Shows (app, Level (1, "0/4"));
			Assert.Equal ("", app.Run ("item recyclerView 0"));
			return Shows (app, "QuizActivity\n");
		}

		// Answers level 1: Bern (right, further info), True (right), the range left at 25 (wrong: 26 cantons, further info),
		// Lake Neuchatel (right), then the opinion poll. The next question comes 0.1 s after the further info is closed, else
		// 2 s after the answer (real timers), so the host waits for it.
		static string PlayLevel1 (HostSession app)
		{
			OpenLevel1 (app);
			Assert.Equal ("", app.Run ("tap questionButton Bern", "tap nextQuestionButton", "wait 1000", "tap questionButton True", "wait 3000",
				"tap rangeConfirmButton", "tap nextQuestionButton", "wait 1000", "tap questionButton Lake Neuchatel", "wait 3000",
				"tap questionButton Yes", "wait 3000"));
			return Shows (app, "ResultActivity\n");
		}

		[Fact]
		public Task J3_TopicsShowNameImageColoursAndCompletion () => OnTopics (app => {
			var screen = Shows (app, "POLITICS");
			Assert.StartsWith ("TopicsActivity\n", screen);
			Assert.Contains ("ActionBarTitle BaseTextView \"Topics\"", screen);
			Assert.Equal (3, Count (screen, "iconImageView ImageView"));
			Assert.Equal (6, Count (screen, "topicSets_completionBarItemView_topLayout"));
			Assert.Equal (1, Count (screen, "newTopicIconImageView"));
			var list = Platform.CurrentActivity.FindViewById<ListView> (Resource.Id.fragment_list_view);
			var rows = Enumerable.Range (0, list.ChildCount).Select (i => list.GetChildAt (i).FindViewById<TextView> (Resource.Id.titleTextView)).ToList ();
			Assert.Equal (new [] { "GEOGRAPHY", "HISTORY", "POLITICS" }, rows.Select (r => r.Text));
			Assert.Equal (new [] { "blue-beige", "red-yellow", "green-yellow" }.Select (s => BaseStyles.GetSchema (s).ColorMenuText.GetValue ()), rows.Select (r => r.TextColor));
		});

		[Fact]
		public Task J4_TopicShowsItsLevelsWithTheStatesTheServerComputed () => OnTopics (app => {
			Server.Store.Attempts.Add (new Server.Attempt { User = Me.Id, Level = 11, Score = 2, Correct = 2, Answers = new List<Server.Answer> () });
			Assert.Equal ("", app.Run ("item fragment_list_view 0"));
			var screen = Shows (app, Level (1, "2/4"));
			Assert.StartsWith ("TopicActivity\n", screen);
			Assert.Contains ("ActionBarTitle BaseTextView \"Geography\"", screen);
			Assert.Contains ("textView BaseTextView \"Mountains, lakes, rivers and the cantons.\"", screen);
			Assert.Contains (Level (2, "0/4"), screen);
			screen = app.Run ("item recyclerView 1", "screen");
			Assert.StartsWith ("QuizActivity\n", screen);
			Assert.Contains ("QuestionView_Text BaseTextView \"How high is the Dufourspitze, in metres?\"", screen);
		});

		[Fact]
		public Task J5_PlayingALevelScoresItSavesTheAttemptAndAppendsTheOpinionPoll () => OnTopics (app => {
			var screen = OpenLevel1 (app);
			Assert.Contains ("toolbar_solovalue_question BaseTextView \"1/4\"", screen);
			Assert.Contains ("result_score_value BaseTextView \"0\"", screen);
			Assert.Equal (4, Count (screen, "questionButton QuestionButton"));
			screen = app.Run ("tap questionButton Bern", "tap nextQuestionButton", "wait 1000", "tap questionButton True", "wait 3000", "screen");
			Assert.Contains ("toolbar_solovalue_question BaseTextView \"3/4\"", screen);
			Assert.Contains ("result_score_value BaseTextView \"2\"", screen);
			Assert.Contains ("rangeValue BaseTextView \"25\"", screen);
			Assert.Contains ("rangeValue BaseTextView \"26\"", app.Run ("seek rangeSeekBar 600", "screen"));
			screen = app.Run ("tap rangeConfirmButton", "tap nextQuestionButton", "wait 1000", "tap questionButton Lake Neuchatel", "wait 3000", "screen");
			Assert.Contains ("QuestionView_Text BaseTextView \"Should public transport be free for young people?\"", screen);
			Assert.Contains ("questionButton QuestionButton \"No opinion\"", screen);
			Assert.DoesNotContain ("result_score_value", screen);
			Assert.StartsWith ("ResultActivity\n", app.Run ("tap questionButton Yes", "wait 3000", "screen"));

			Until (app, () => Server.Store.Attempts.Any (a => a.User == Me.Id) && LevelAttempt.LoadLevelAttempts ().Count == 0);
			var attempt = Server.Store.Attempts.Single (a => a.User == Me.Id);
			Assert.Equal ((11, 4, 4), (attempt.Level, attempt.Correct, attempt.Answers.Count));
			Assert.Equal (26f, attempt.Answers.Single (a => a.Question == 103).AnswerRange);
			Assert.Equal (9011, attempt.OpinionAnswers.Single ().AnswerOpinion);
			Assert.Equal (901, SQLiteManager.SyncConnection.Table<AnsweredOpinion> ().Single ().OpinionId);
		});

		[Fact]
		public Task J6_FurtherInfoShowsFeedbackSourceAndTogglesTheFavourite () => OnTopics (app => {
			OpenLevel1 (app);
			var screen = app.Run ("tap questionButton Bern", "screen");
			var dialog = screen.Substring (screen.IndexOf ("dialog\n"));
			Assert.Contains ("question TextView \"What is the federal city of Switzerland?\"", dialog);
			Assert.Contains ("title TextView \"Bern\"", dialog);
			Assert.Contains ("body TextView \"Bern hosts the federal government and parliament.\"", dialog);
			Assert.Matches ("feedback TextView \".+\"", dialog);
			Assert.Contains ("nextQuestionButton NormalButton \"NEXT QUESTION\"", dialog);
			Assert.Contains ("intent Intent { act=android.intent.action.VIEW dat=https://www.admin.example/bern", app.Run ("tap sourceButton", "screen"));
			Assert.Equal ("", app.Run ("tap toggleFavoriteButton"));
			Shows (app, "toggleFavoriteButton NormalButton \"REMOVE FROM FAVOURITES\"");
			Assert.Equal (new [] { 101 }, Me.FavoriteQuestions);
			Assert.Equal ("", app.Run ("tap toggleFavoriteButton"));
			Shows (app, "toggleFavoriteButton NormalButton \"ADD TO FAVOURITES\"");
			Assert.Empty (Me.FavoriteQuestions);
			screen = app.Run ("tap nextQuestionButton", "wait 1000", "screen");
			Assert.DoesNotContain ("dialog\n", screen);
			Assert.Contains ("QuestionView_Text BaseTextView \"The Rhine flows into the North Sea.\"", screen);
		});

		[Fact]
		public Task J7_ResultScoresRatesSharesRanksReplaysAndTheTopicShowsTheNewState () => OnTopics (app => {
			var screen = PlayLevel1 (app);
			Assert.Contains ("header_level_name BaseTextView \"Level: 1\"", screen);
			Assert.Contains ("succeedTitle BaseTextView \"Well done!\"", screen);
			Assert.Contains ("correctAnswersValue BaseTextView \"3\"", screen);
			Assert.Contains ("totalQuestions BaseTextView \"4\"", screen);
			Assert.Contains ("playNextQuiz NormalButton", screen);

			Assert.Contains ("android.intent.extra.TEXT=I scored 3 points in Geography, 1!", app.Run ("tap share", "screen"));
			Assert.Equal ("", app.Run ("touch QuizResultEvaluate_rating 3"));
			var stars = Platform.CurrentActivity.FindViewById<LinearLayout> (Resource.Id.QuizResultEvaluate_rating);
			Until (app, () => Enumerable.Range (0, 5).Count (i => ((ImageView)stars.GetChildAt (i)).Drawable.ResourceId == Resource.Drawable.star_orange) == 4);
			Assert.Equal (4, Server.Store.Ratings [(Me.Id, 11)].Stars);

			Assert.StartsWith ("RankingActivity\n", app.Run ("tap showRanking", "screen"));
			screen = app.Run ("back", "tap playSameQuiz", "screen");
			Assert.StartsWith ("QuizActivity\n", screen);
			Assert.Contains ("toolbar_solovalue_question BaseTextView \"1/4\"", screen);
			Assert.Contains ("result_score_value BaseTextView \"0\"", screen);
			screen = app.Run ("tap questionButton Bern", "tap nextQuestionButton", "tap toolbar_quit", "screen");
			Assert.StartsWith ("TopicActivity\n", screen);
			Assert.Contains (Level (1, "3/4"), screen);
			Until (app, () => Server.Store.Attempts.Count (a => a.User == Me.Id) == 2);
			Assert.Equal (1, Server.Store.Attempts.Last (a => a.User == Me.Id).Correct);
		});

		[Fact]
		public Task J7_ResultOpensTheNextLevel () => OnTopics (app => {
			PlayLevel1 (app);
			var screen = app.Run ("tap playNextQuiz", "screen");
			Assert.StartsWith ("QuizActivity\n", screen);
			Assert.Contains ("QuestionView_Text BaseTextView \"How high is the Dufourspitze, in metres?\"", screen);
		});

		// Rules the jobs rest on.

		static Question Multiple () => new Question { Id = 1, QuestionType = "multiple", FurtherInfo = "i",
			Options = new List<Option> { new Option { Id = 11, Name = "a", IsCorrect = true }, new Option { Id = 12, Name = "b" } } };
		static Question Boolean (bool correct) => new Question { Id = 2, QuestionType = "boolean", FurtherInfo = "i", Boolean = new QuestionBooleanAnswer { Correct = correct } };
		static Question Range () => new Question { Id = 3, QuestionType = "range", FurtherInfo = "i",
			Range = new QuestionRangeAnswer { Start = 0, End = 10, Correct = new QuestionRangeAnswerCorrect { Start = 4.5f, End = 5.5f, Value = 5.25f } } };

		[Fact]
		public void AnswersAreCheckedAgainstTheQuestionsCorrectValues ()
		{
			using (new CoreScope ()) {
				var q = new QuestionViewModel (Multiple ());
				Assert.False (q.AnswerIsSet);
				q.SetAnswer (q.Model.Options [1]);
				Assert.False (q.AnswerIsCorrect);
				q.SetAnswer (q.Model.Options [0]);
				Assert.True (q.AnswerIsCorrect);
				Assert.Equal (11, q.CreateAnswer ().answer_multiple);

				foreach (var correct in new [] { true, false }) {
					var b = new QuestionViewModel (Boolean (correct));
					b.Model.Augment ();
					Assert.Equal (new [] { correct, !correct }, b.Model.Options.Select (o => o.IsCorrect));
					b.SetAnswer (!correct);
					Assert.False (b.AnswerIsCorrect);
					b.SetAnswer (b.Model.Options.Single (o => o.IsCorrect));
					Assert.True (b.AnswerIsCorrect);
					Assert.Equal (correct, b.CreateAnswer ().answer_boolean);
				}

				var r = new QuestionViewModel (Range ());
				foreach (var (value, correct) in new [] { (4.44f, false), (4.499f, true), (5.504f, true), (5.51f, false), (9f, false) }) {
					r.SetAnswer (value);
					Assert.True (correct == r.AnswerIsCorrect, value + " should be " + correct);
				}
				Assert.Equal (9f, r.CreateAnswer ().answer_range);
				Assert.Throws<Exception> (() => r.SetAnswer (true));
				// A culture that writes "5,25" still rounds to the correct value's two decimals.
				var culture = CultureInfo.CurrentCulture;
				CultureInfo.CurrentCulture = new CultureInfo ("de-DE");
				try {
					var german = new QuestionViewModel (Range ());
					german.SetAnswer (4.499f);
					Assert.True (german.AnswerIsCorrect);
				} finally {
					CultureInfo.CurrentCulture = culture;
				}

				var opinion = new QuestionViewModel (new Question { Id = 4, QuestionType = "opinion", Options = new List<Option> { new Option { Id = 41, Name = "yes" } } });
				opinion.Model.Augment ();
				opinion.SetAnswer (opinion.Model.Options.Single (o => o.Id == -1));
				Assert.True (opinion.AnswerIsCorrect);
				Assert.Null (opinion.CreateAnswer ().answer_opinion);
			}
		}

		[Fact]
		public async Task OpinionPollsThatAreAnsweredOrOverAreNotAskedAgain ()
		{
			using (var server = new TestServer ())
			using (new CoreScope (server.Url)) {
				server.Answer = (r, b) => Tuple.Create (200, "[" + string.Join (",", new [] { (901, "null"), (902, "\"2000-01-01T00:00:00Z\""), (903, "\"2099-01-01T00:00:00Z\"") }
					.Select (o => "{\"id\":" + o.Item1 + ",\"name\":\"q\",\"question_type\":\"opinion\",\"stop_date\":" + o.Item2 + ",\"options\":[{\"id\":1,\"name\":\"yes\"}]}")) + "]");
				SQLiteManager.SyncConnection.CreateTable<AnsweredOpinion> ();
				try {
					Assert.Equal (new [] { 901, 903 }, (await OpinionQuestion.Fetch ()).Select (q => q.Id));
					Assert.Equal (new [] { 1, -1 }, OpinionQuestion.List [0].Options.Select (o => o.Id));
					Assert.Equal (new [] { 903 }, OpinionQuestion.SetAnswered (901).Select (q => q.Id));
					Assert.Equal (new [] { 903 }, (await OpinionQuestion.Fetch ()).Select (q => q.Id));
				} finally {
					CoreScope.Field (typeof (OpinionQuestion), "_list").SetValue (null, null);
				}
			}
		}

		class Quiz : QuizViewModel
		{
			public Quiz (Level level) : base (level, new TopicViewModel (new Topic { Levels = new List<Level> () })) { }

			// Answers the questions in order, right or wrong, as the quiz screen does, then ends without showing the result.
			public void Play (params bool [] right)
			{
				StartQuiz ();
				for (var i = 0; i < right.Length; i++) {
					CurrentQuestion = Questions [i];
					CurrentQuestion.SetAnswer (right [i] == CurrentQuestion.Model.Boolean.Correct);
					ShowFurtherInfoOrNextQuestion ();
				}
				EndQuiz (false);
			}
		}

		[Fact]
		public void ScoreCountsRightAnswersAndSuccessNeedsTheBoundOnceAndTheAttemptIsSavedAndSent ()
		{
			using (var server = new TestServer ())
			using (new CoreScope (server.Url)) {
				var sent = new System.Collections.Concurrent.ConcurrentQueue<int> ();
				server.Answer = (r, b) => {
					sent.Enqueue (System.Text.Json.JsonDocument.Parse (b).RootElement.GetProperty ("score").GetInt32 ());
					return Tuple.Create (201, "{}");
				};
				SQLiteManager.SyncConnection.CreateTable<LevelAttempt> ();
				SQLiteManager.SyncConnection.CreateTable<Answer> ();
				var level = new Level { Id = 7, Questions = Enumerable.Range (0, 9).Select (i => Boolean (i % 2 == 0)).ToList () };
				foreach (var (right, success) in new [] { (4, false), (5, true), (0, true) }) {
					var quiz = new Quiz (level);
					Assert.Equal (9, quiz.TotalQuizQuestions);
					quiz.Play (Enumerable.Range (0, 9).Select (i => i < right).ToArray ());
					Assert.Equal (right, quiz.Score);
					Assert.Equal (success, quiz.Success);
					Assert.True (System.Threading.SpinWait.SpinUntil (() => sent.Contains (right) && LevelAttempt.LoadLevelAttempts ().Count == 0, 10000));
				}
				Assert.Equal (55, Ixsavik.Config.Instance<App.Core.Config.IConfigQuiz> ().SuccessBound);
				Assert.Equal ((3, 5, true), (level.Achievement.Attempts, level.Achievement.MaxCorrectAnswers, level.Achievement.Achieved));
				Assert.Equal ("5/9", new Quiz (level).CurrentAnswerRatio);
			}
		}

		[Fact]
		public void AQuizPausedWhileItsNextQuestionLoadsGoesOnAfterTheResume ()
		{
			using (new CoreScope ()) {
				var quiz = new Quiz (new Level { Id = 7, Questions = new List<Question> { Boolean (true), Boolean (false) } });
				quiz.StartQuiz ();
				quiz.CurrentQuestion.SetAnswer (true);
				quiz.ShowFurtherInfoOrNextQuestion ();
				quiz.ShowNextQuestionFromFurtherInfo ();
				quiz.IsPaused = true;
				Android.OS.Looper.MainLooper.RunUntilIdle ();
				quiz.IsPaused = false;
				quiz.ShowNextQuestionFromFurtherInfo ();
				Android.OS.Looper.MainLooper.RunUntilIdle ();
				Assert.Equal (1, quiz.CurrentQuestionIndex);
			}
		}
	}
}
