/*
 * Plays the battle features end to end. Each job runs inside HostSession.WithServer, opens one
 * HostSession phone per player, signs the player in with User.LoginUser on the main thread, and
 * opens Battle from Home, while the other player acts straight over HTTP through As, Get and
 * Finished. Until, Duel and Play poll the screen text, and Play answers questions by looking them
 * up in Server.Store.Questions. After the jobs, the duel rules are checked on view models in a
 * CoreScope: the signed-in user is set by reflection, and TimedDuel drives the question timer in
 * place of real time. The Singletons collection keeps xUnit from running these tests in parallel
 * with others in it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using App.Core.Model;
using App.Core.ViewModel;
using Ixsavik.Storage;
using Xunit;
using Xunit.Abstractions;

namespace App.Tests
{
	/// <summary>The battle jobs from Home against a fresh stubs/Server, each player on a phone of their own,
	/// signed in through User.LoginUser; then the rules the duel rests on.</summary>
	[Collection ("Singletons")]
	public class BattleJobTests
	{
		readonly ITestOutputHelper _out;

		public BattleJobTests (ITestOutputHelper output) { _out = output; }

		// The app started on a phone of its own with English chosen, the seeded user (if any) signed in, and Battle opened.
		static HostSession Battle (string user, string password, Action<HostSession> onHome = null)
		{
			var app = new HostSession ("en-US");
			Assert.Equal ("", app.Start ());
			// The first screen can take a moment to appear, so it is polled for before tapping.
			Until (app, "SelectLanguageActivity");
			Assert.Equal ("", app.Run ("tap SubmitLanguage"));
			if (user != null)
				OnMain (app, () => User.LoginUser (user, password));
			// onHome runs on Home before Battle is tapped; J16 restarts the app there to see the
			// splash count the challenges.
			onHome?.Invoke (app);
			Assert.Equal ("", app.Run ("tap include_home_first_tab_battle_mode"));
			return app;
		}

		// A person waits until the screen shows up.
		static string Until (HostSession app, string activity)
		{
			// Up to 50 waits of 200 ms, about 10 s. The screen is then asserted with itself as the
			// failure message, so a timeout shows what was on screen.
			for (var n = 0; n < 50 && Platform.CurrentActivity?.GetType ().Name != activity; n++)
				app.Run ("wait 200");
			var screen = app.Run ("screen");
			Assert.True (screen.StartsWith (activity + "\n"), screen);
			return screen;
		}

		// The duel's intro and the players' stats go by until the first question shows.
		static string Duel (HostSession app)
		{
			// Up to 30 waits of 200 ms. The last screen is returned even when no question showed,
			// which leaves the check to the caller.
			for (var n = 0; n < 30 && !app.Run ("screen").Contains ("QuestionView_Text"); n++)
				app.Run ("wait 200");
			return app.Run ("screen");
		}

		// Runs app code on the main thread, as the app's own handlers do, until it is done.
		static void OnMain (HostSession app, Func<Task> work)
		{
			Exception error = null;
			// The posted lambda is async void, so an exception inside it would not reach the test.
			// It is caught into error, which is asserted null once the host has waited.
			new Handler (Looper.MainLooper).Post (async () => { try { await work (); } catch (Exception e) { error = e; } });
			// wait 0 hands control to the host so the posted work runs before error is read.
			Assert.Equal ("", app.Run ("wait 0"));
			Assert.Null (error);
		}

		// What the host has no command for: the keyboard's action key, and dragging a slider.
		static void Scroll (HostSession app, int id)
		{
			var list = Platform.CurrentActivity.FindViewById<Android.Support.V7.Widget.RecyclerView> (id);
			// Scrolls to the last row on screen, not the last item. In J18 this is enough for the
			// list to fetch more: 10 players before, 12 after.
			OnMain (app, () => { list.ScrollToPosition (list.ChildCount - 1); return Task.CompletedTask; });
		}

		string Screen (HostSession app)
		{
			var s = app.Run ("screen");
			_out.WriteLine (s);
			return s;
		}

		// Plays the duel on screen: every quiz question answered right or wrong by a player who knows the seed; polls get their first option.
		string Play (HostSession app, bool right, List<string> asked = null)
		{
			string screen;
			// At most 30 screens are read. The loop stops on the first screen that is no longer
			// BattleActivity, and that screen is what Play returns.
			for (var n = 0; (screen = Screen (app)).StartsWith ("BattleActivity\n") && n < 30; n++) {
				var text = Regex.Match (screen, "QuestionView_Text BaseTextView \"(.*)\"");
				// Between questions the screen has no question text, so Play waits 500 ms and
				// reads again.
				if (!text.Success) {
					app.Run ("wait 500");
					continue;
				}
				asked?.Add (text.Groups [1].Value);
				// Matched by the exact shown text against the server's quiz questions.
				var q = Server.Store.Questions.FirstOrDefault (x => x.Name == text.Groups [1].Value);
				var options = Regex.Matches (screen, "questionButton QuestionButton \"(.*)\"").Select (m => m.Groups [1].Value).ToList ();
				// A poll, with no matching quiz question, gets options[0]. For a yes-or-no
				// question the first button counts as true: it is tapped when the correct answer
				// is true and a right answer is wanted, or false and a wrong one is wanted. A
				// multiple-choice question gets the option whose correctness matches right.
				if (q == null)
					Assert.Equal ("", app.Run ("tap questionButton " + options [0]));
				else if (q.Range != null) {
					// The slider spans 0 to 1000 over the range: (value − Start) × 1000 / (End −
					// Start). For example, Start 0, End 200 and Correct 50 give 250, and a wrong
					// answer picks Start, which gives 0.
					Assert.Equal ("", app.Run ("seek rangeSeekBar " + (int)Math.Round (((right ? q.Range.Correct.Value : q.Range.Start) - q.Range.Start) * 1000 / (q.Range.End - q.Range.Start)),
						"tap rangeConfirmButton"));
				} else if (q.Boolean != null)
					Assert.Equal ("", app.Run ("tap questionButton " + options [q.Boolean.Correct == right ? 0 : 1]));
				else
					Assert.Equal ("", app.Run ("tap questionButton " + q.Options.First (o => o.IsCorrect == right).Name));
				// Waits up to 40 × 200 ms for this question's text to leave, so one question is
				// not answered twice. text.Value is the whole matched line, not only the question.
				for (var k = 0; k < 40 && Platform.CurrentActivity is App.Activities.BattleActivity && app.Run ("screen").Contains (text.Value); k++)
					app.Run ("wait 200");
			}
			return screen;
		}

		// A phone of the user's own talking to the server, as another player's would.
		static async Task<HttpClient> As (string username)
		{
			// Single throws unless exactly one stored account has the name.
			return await HostSession.SignedIn (Server.Store.Users.Single (u => u.Username == username));
		}

		static async Task<JsonElement> Get (string username, string path)
		{
			return await (await As (username)).GetFromJsonAsync<JsonElement> ("api/v1/" + path);
		}

		static int Total (JsonElement fight)
		{
			// Score plus both bonuses, the figure that result screens are compared with.
			return fight.GetProperty ("score").GetInt32 () + fight.GetProperty ("answer_bonus").GetInt32 () + fight.GetProperty ("speed_bonus").GetInt32 ();
		}

		// A battle the winner opened and both played through the server, the winner answering right and the loser wrong.
		static async Task<int> Finished (string winner, string loser)
		{
			// The winner posts the battle, so the winner's fight is fight_opener; J22 reads it
			// that way.
			var battle = await (await (await As (winner)).PostAsJsonAsync ("api/v1/battles/", new { opponent = loser })).Content.ReadFromJsonAsync<JsonElement> ();
			var id = battle.GetProperty ("id").GetInt32 ();
			// Each side answers every question of the battle: the winner right after 2000 ms, the
			// loser wrong after 9000 ms.
			foreach (var (user, right) in new [] { (winner, true), (loser, false) }) {
				// The (object) casts let null share one conditional type with a bool or a number.
				// A field that does not fit the question's kind stays null, and a multiple-choice
				// answer is the first option whose correctness matches.
				var answers = battle.GetProperty ("questions").EnumerateArray ().Select (q => Server.Store.Questions.Single (x => x.Id == q.GetProperty ("id").GetInt32 ()))
					.Select (q => new Dictionary<string, object> {
						["question"] = q.Id, ["delay_ms"] = right ? 2000 : 9000, ["answer_multiple"] = q.Options.FirstOrDefault (o => o.IsCorrect == right)?.Id,
						["answer_boolean"] = q.Boolean == null ? null : (object)(q.Boolean.Correct == right),
						["answer_range"] = q.Range == null ? null : (object)(right ? q.Range.Correct.Value : q.Range.Start)
					});
				// Each fight is sent with its own player's client.
				Assert.True ((await (await As (user)).PostAsJsonAsync ("api/v1/fights/", new { battle = id, answers })).IsSuccessStatusCode);
			}
			return id;
		}

		[Fact]
		public Task J16_BattleHomeListsTheOpenChallengesAndARejectedOneLeaves () => HostSession.WithServer (async () => {
			// With no one signed in, Battle shows an account-required error whose action opens
			// login.
			using (var app = Battle (null, null)) {
				var screen = Screen (app);
				Assert.Contains ("errorTitle BaseTextView \"ACCOUNT REQUIRED\"", screen);
				Assert.Equal ("", app.Run ("tap errorActionButton"));
				Assert.StartsWith ("LoginActivity\n", Screen (app));
			}
			// ben challenges anna over HTTP, as his own phone would.
			var sent = await (await As ("ben")).PostAsJsonAsync ("api/v1/battles/", new { opponent = "anna" });
			Assert.True (sent.IsSuccessStatusCode);
			// The next start signs anna in again, and the splash counts her new challenge for Home's battle button.
			using (var app = Battle ("anna", "anna1234", a => {
				Assert.Equal ("", a.Start ());
				Assert.Contains ("challengeCountText BaseTextView \"1\"", Until (a, "HomeActivity"));
			})) {
				var screen = Screen (app);
				Assert.StartsWith ("BattleHomeActivity\n", screen);
				Assert.Contains ("battle_main_challenge_count_text BaseTextView \"1\"", screen);
				Assert.Contains ("battle_open_challenge_participant_name BaseTextView \"Ben Keller\"", screen);
				Assert.Contains ("buttonBattleChallengeRight NormalButton \"Play\"", screen);
				Assert.Equal ("", app.Run ("tap buttonBattleChallengeLeft Decline"));
				screen = Screen (app);
				Assert.DoesNotContain ("Ben Keller", screen);
				Assert.Contains ("battle_main_no_challenge_text BaseTextView \"You have no open challenges.\"", screen);
				// The decline reached the server: ben's list of challenges is empty too.
				Assert.Equal (0, (await Get ("ben", "battles/challenges/")).GetArrayLength ());
			}
		});

		[Fact]
		public Task J18_SearchAPlayerFindsNobodyOrBenAndChallengesHim () => HostSession.WithServer (async () => {
			using (var app = Battle ("anna", "anna1234")) {
				Assert.Equal ("", app.Run ("tap battleHomeSearch"));
				var screen = Screen (app);
				Assert.StartsWith ("BattleSearchActivity\n", screen);
				Assert.Contains ("sectionNameTextView TextView \"TOP PLAYERS\"", screen);
				// key sends the field's keyboard action, which runs the search.
				Assert.Equal ("", app.Run ("type BattleSearchTextView nobody", "key BattleSearchTextView"));
				screen = Screen (app);
				Assert.Contains ("sectionMessageTextView TextView \"NO PLAYERS FOUND\"", screen);
				// The players are added under Store.Gate, the lock Auth.Map also takes on the
				// store. Ids 100 to 111 are set by hand, so a guest that POST /users/ makes
				// afterwards gets Max + 1, at least 112.
				lock (Server.Store.Gate)
					for (var i = 0; i < 12; i++)
						Server.Store.Users.Add (new Server.User { Id = 100 + i, Username = "player" + i, Password = "player1234", IsValidMember = true });
				Assert.Equal ("", app.Run ("type BattleSearchTextView player", "key BattleSearchTextView"));
				// The first page lists 10 of the 12 matches; scrolling brings the other 2.
				Assert.Equal (10, Regex.Matches (Screen (app), "usernameView BaseTextView \"player").Count);
				Scroll (app, App.Resource.Id.BattleSearchResultsView);
				Assert.Equal (12, Regex.Matches (Screen (app), "usernameView BaseTextView \"player").Count);
				Assert.Equal ("", app.Run ("type BattleSearchTextView ben", "key BattleSearchTextView"));
				screen = Screen (app);
				Assert.Contains ("usernameView BaseTextView \"ben\"", screen);
				// Player and header rows keep their layout's width: they fill the list.
				var rows = Platform.CurrentActivity.FindViewById<Android.Support.V7.Widget.RecyclerView> (App.Resource.Id.BattleSearchResultsView);
				Assert.All (Enumerable.Range (0, rows.ChildCount), i => Assert.Equal (Android.Views.ViewGroup.LayoutParams.MatchParent, rows.GetChildAt (i).LayoutParameters.Width));
				// A new query sent while the last one still loads lists its own players only.
				var field = Platform.CurrentActivity.FindViewById<EditText> (App.Resource.Id.BattleSearchTextView);
				// Both queries are sent in one pass on the main thread, so the second starts
				// before the first one's answer arrives.
				OnMain (app, () => {
					foreach (var query in new [] { "player", "ben" }) {
						field.Text = query;
						field.OnEditorAction (field.ImeOptions);
					}
					return Task.CompletedTask;
				});
				screen = Screen (app);
				Assert.Contains ("usernameView BaseTextView \"ben\"", screen);
				Assert.DoesNotContain ("usernameView BaseTextView \"player", screen);
				// Meanwhile ben challenges anna: the row's challenge fails, the search screen shows why, and the search offers to play.
				Assert.True ((await (await As ("ben")).PostAsJsonAsync ("api/v1/battles/", new { opponent = "anna" })).IsSuccessStatusCode);
				Assert.Equal ("", app.Run ("tap rowActionButton CHALLENGE"));
				Assert.Contains ("errorTitle BaseTextView \"SOMETHING WENT WRONG\"", Screen (app));
				// Searching again refreshes the row, which now offers to play ben's challenge.
				Assert.Equal ("", app.Run ("key BattleSearchTextView"));
				Assert.Equal ("", app.Run ("tap rowActionButton PLAY"));
				screen = Duel (app);
				Assert.StartsWith ("BattleActivity\n", screen);
				Assert.Contains ("opponentStatus TextView \"ben has not played yet.\"", screen);
				// The server still lists a single challenge for ben, so playing it made no new
				// battle.
				Assert.Equal (1, (await Get ("ben", "battles/challenges/")).GetArrayLength ());
			}
		});

		[Fact]
		public Task J20_J21_TwoPlayersDuelAndEachSeesTheWinnerAndScoresTheServerComputed () => HostSession.WithServer (async () => {
			using (var app = Battle ("anna", "anna1234")) {
				Assert.Equal ("", app.Run ("back", "tap include_home_first_tab_topic_quiz"));
				Assert.Contains ("fragment_list_view ListView", Until (app, "TopicsActivity"));
				Assert.Equal ("", app.Run ("back", "tap include_home_first_tab_battle_mode"));
				Until (app, "BattleHomeActivity");
				Assert.Equal ("", app.Run ("tap battleHomeSearch", "type BattleSearchTextView ben"));
				Assert.Equal ("", app.Run ("key BattleSearchTextView"));
				Assert.Equal ("", app.Run ("tap rowActionButton CHALLENGE"));
				var asked = new List<string> ();
				// anna answers every quiz question right and records each question shown.
				var screen = Play (app, true, asked);
				// Six questions are shown and the sixth is one of the server's opinion polls, so
				// five right answers are counted.
				Assert.Equal (6, asked.Count);
				Assert.Contains (asked [5], Server.Store.Data.Opinions.Select (o => o.Name));
				Assert.StartsWith ("BattleResultActivity\n", screen);
				Assert.Contains ("result_title BaseTextView \"YOUR OPPONENT\"", screen);
				Assert.Contains ("result_correct_answers_value BaseTextView \"5\"", screen);
			}
			// ben's account is German, so his screens read Spielen, VERLOREN and GEWONNEN.
			using (var app = Battle ("ben", "ben12345")) {
				Assert.Contains ("battle_open_challenge_participant_name BaseTextView \"Anna Meier\"", Screen (app));
				Assert.Equal ("", app.Run ("tap buttonBattleChallengeRight Spielen"));
				// ben answers everything wrong; the finished battle on the server gives him 0 and
				// anna the total checked below.
				var screen = Play (app, false);
				// His history holds just this one battle.
				var battle = (await Get ("ben", "battles/history/"))[0];
				Assert.Equal ("finished", battle.GetProperty ("status").GetString ());
				int anna = Total (battle.GetProperty ("fight_opener")), ben = Total (battle.GetProperty ("fight_closer"));
				Assert.True (anna >= 5 * 55 + 10 && ben == 0);
				Assert.Contains ("result_title BaseTextView \"VERLOREN\"", screen);
				Assert.Contains ("result_score_value BaseTextView \"0\"", screen);
				Assert.Contains ("result_title2 BaseTextView \"GEWONNEN\"", screen);
				Assert.Contains ("result_score_value2 BaseTextView \"" + anna + "\"", screen);
				Assert.Equal ("", app.Run ("tap fragmentBattleResultShareButton"));
				Assert.Contains ("intent ", Screen (app));
				// Challenging back from the result opens a new duel that anna has not played, and
				// it becomes her single open challenge.
				Assert.Equal ("", app.Run ("tap fragmentBattleResultChallengeButton Herausfordern"));
				Assert.Contains ("opponentStatus TextView \"anna hat noch nicht gespielt.\"", Duel (app));
				Assert.Equal (1, (await Get ("anna", "battles/challenges/")).GetArrayLength ());
			}
		});

		[Fact]
		public Task J17_RandomOpensABattleTheNextRandomPlayerJoins () => HostSession.WithServer (async () => {
			using (var app = Battle ("anna", "anna1234")) {
				// With no one waiting, a random battle starts and waits for an opponent.
				Assert.Equal ("", app.Run ("tap battleHomeRandom"));
				Assert.Contains ("opponentStatus TextView \"Waiting for an opponent.\"", Duel (app));
			}
			using (var app = Battle ("ben", "ben12345")) {
				// ben's random request joins the battle anna left waiting, so his duel names her
				// as not yet played.
				Assert.Equal ("", app.Run ("tap battleHomeRandom"));
				Assert.Contains ("opponentStatus TextView \"anna hat noch nicht gespielt.\"", Duel (app));
			}
			var battle = (await Get ("anna", "battles/challenges/"))[0];
			// The joined battle lists ben as its closing player.
			Assert.Equal ("ben", battle.GetProperty ("opponent_closer").GetProperty ("username").GetString ());
		});

		[Fact]
		public Task J22_HistoryListsTheFinishedBattlesAndOpensTheirResults () => HostSession.WithServer (async () => {
			// anna beats ben and then loses to carla, which makes one win and one loss.
			var won = await Finished ("anna", "ben");
			await Finished ("carla", "anna");
			using (var app = Battle ("anna", "anna1234")) {
				Assert.Equal ("", app.Run ("tap battleHomeHistory"));
				var screen = Screen (app);
				Assert.StartsWith ("BattleHistoryActivity\n", screen);
				Assert.Contains ("BattleStatisticWinsScoreTextView BaseTextView \"1\"", screen);
				Assert.Contains ("BattleStatisticLossesScoreTextView BaseTextView \"1\"", screen);
				Assert.Contains ("#0 - LinearLayout\n", screen);
				Assert.Contains ("battle_history_player_name BaseTextView \"Carla Rossi\"", screen);
				// Row 1 opens the battle won against ben.
				Assert.Equal ("", app.Run ("item BattleHistoryListView 1"));
				screen = Screen (app);
				Assert.StartsWith ("BattleHistoryResultActivity\n", screen);
				Assert.Contains ("result_title BaseTextView \"WON!\"", screen);
				Assert.Contains ("result_title_prefix2 BaseTextView \"Ben Keller\"", screen);
				var fight = (await Get ("anna", "battles/" + won + "/")).GetProperty ("fight_opener");
				// The shown score is anna's total as the server stores it in fight_opener, since
				// she opened that battle.
				Assert.Contains ("result_score_value BaseTextView \"" + Total (fight) + "\"", screen);
				// Home's own way to a result: through the battle home, with the id as its jump target.
				Assert.Equal ("", app.Run ("back", "back", "back"));
				// The jump goes through the command, with the battle id as its parameter, run on
				// the main thread as a tap would be.
				OnMain (app, () => { new HomeViewModel ().NavigateToBattleResultCommand.Execute (won); return Task.CompletedTask; });
				screen = Until (app, "BattleResultActivity");
				Assert.Contains ("result_title BaseTextView \"WON!\"", screen);
			}
		});

		[Fact]
		public Task J19_FacebookFriendsAreThePlayersWhoLinkedFacebook () => HostSession.WithServer (async () => {
			using (var app = Battle ("anna", "anna1234")) {
				Assert.Equal ("", app.Run ("tap battleHomeFacebookFriends"));
				var screen = Screen (app);
				Assert.StartsWith ("BattleFacebookActivity\n", screen);
				Assert.Contains ("errorLoginButton LoginButton \"CONTINUE WITH FACEBOOK\"", screen);
			}
			// ben links Facebook with a token of his own through the profile PATCH. Update stores
			// it because no other account holds that token.
			var linked = await (await As ("ben")).PatchAsync ("api/v1/users/ben/", JsonContent.Create (new Dictionary<string, string> { ["facebook_access_token"] = "facebook-token-ben" }));
			Assert.True (linked.IsSuccessStatusCode);
			using (var app = Battle ("carla", "carla123")) {
				Assert.Equal ("", app.Run ("tap battleHomeFacebookFriends"));
				var screen = Screen (app);
				// carla's app is in French. Her friends list shows ben, who has linked Facebook,
				// and not anna, who has not.
				Assert.Contains ("battle_open_challenge_participant_name BaseTextView \"ben\"", screen);
				Assert.DoesNotContain ("anna", screen);
				// Friends rows offer only a challenge button: no decline and no new-challenge
				// mark.
				Assert.DoesNotContain ("buttonBattleChallengeLeft", screen);
				Assert.DoesNotContain ("new_battleopenchallenge_notify", screen);
				// wait 1200 gives the invite dialog time to appear; android:button1 is the
				// dialog's positive button.
				Assert.Equal ("", app.Run ("tap fragmentBattleFacebookInvitFriendsButton", "wait 1200"));
				screen = Screen (app);
				Assert.Contains ("dialog\n", screen);
				Assert.Equal ("", app.Run ("tap android:button1", "tap buttonBattleChallengeRight DÉFIER"));
				Assert.Contains ("opponentStatus TextView \"ben n'a pas encore joué.\"", Duel (app));
			}
		});

		[Fact]
		public Task J26_ANotificationOpensTheBattleHomeOrTheResult () => HostSession.WithServer (async () => {
			// ben beats anna in one battle, and anna beats carla in another.
			var id = await Finished ("ben", "anna");
			var won = await Finished ("anna", "carla");
			using (var app = Battle ("anna", "anna1234")) {
				// back leaves Battle for Home before the notifications arrive.
				Assert.Equal ("", app.Run ("back"));
				// Opens a battle-result notification carrying the battle id and the opponent's
				// name. The result shows fully loaded, with no progress bar.
				Assert.Equal ("", app.Run ("push battle_result " + id + " Ben Keller"));
				var screen = Until (app, "BattleResultActivity");
				Assert.Contains ("result_title BaseTextView \"LOST\"", screen);
				Assert.Contains ("result_title_prefix2 BaseTextView \"Ben Keller\"", screen);
				Assert.DoesNotContain ("progressBar", screen);
				// The next result's notification, opened while the result screen is on top, shows that result.
				Assert.Equal ("", app.Run ("push battle_result " + won + " Carla Rossi"));
				screen = Until (app, "BattleResultActivity");
				Assert.Contains ("result_title BaseTextView \"WON!\"", screen);
				Assert.Contains ("result_title_prefix2 BaseTextView \"Carla Rossi\"", screen);
				// A challenge notification opens the battle home.
				Assert.Equal ("", app.Run ("push battle_challenge"));
				Until (app, "BattleHomeActivity");
			}
		});

		// Rules the duel rests on.

		static BattlePlayer Player (int id, string name) { return new BattlePlayer { Id = id, Username = name, Displayname = name }; }

		static void SignedIn (string username)
		{
			// Sets User's static _currentUser directly, so the signed-in user changes with no
			// login and no server.
			CoreScope.Field (typeof (User), "_currentUser").SetValue (null, new User { Username = username });
		}

		/// <summary>
		/// Reaches the view model's timer start and timer handler, so a test can set how long ago a
		/// question was asked.
		/// </summary>
		class TimedDuel : BattleViewModel
		{
			public TimedDuel (Battle battle) : base (battle) { }
			// The question was asked the given seconds ago.
			public void Tick (double seconds)
			{
				var now = DateTime.Now;
				// Backdating the start and firing one tick at now gives the countdown that waiting
				// that long would give.
				_timerStartedAt = now.AddSeconds (-seconds);
				HandleTimer (null, new System.Timers.ElapsedEventArgs (now));
			}
		}

		// Anna's duel against Ben, who answered the first question right after 3.7 s and the second wrong.
		static TimedDuel AnnasDuel ()
		{
			// The fight tables are created on the SQLite connection before the duel is built;
			// Fight.LoadFights later sees a single fight.
			SQLiteManager.SyncConnection.CreateTable<Fight> ();
			SQLiteManager.SyncConnection.CreateTable<FightAnswer> ();
			// Clears OpinionQuestion's static list, so no list from an earlier test carries over.
			CoreScope.Field (typeof (OpinionQuestion), "_list").SetValue (null, null);
			SignedIn ("anna");
			var benFight = new Fight { battle = 7 };
			benFight.answers.Add (new FightAnswer { question = 1, delay_ms = 3700, IsCorrect = true });
			benFight.answers.Add (new FightAnswer { question = 2, delay_ms = 1000, IsCorrect = false });
			// Status wait-second-fight with ben as opener: his fight is done, and anna, signed in,
			// closes the battle.
			return new TimedDuel (new Battle {
				Id = 7, Status = "wait-second-fight", OpponentOpener = Player (2, "ben"), OpponentCloser = Player (1, "anna"), FightOpener = benFight,
				Questions = {
					new Question { Id = 1, QuestionType = "multiple", Options = new List<Option> { new Option { Id = 11, Name = "Bern", IsCorrect = true }, new Option { Id = 12, Name = "Basel" } } },
					new Question { Id = 2, QuestionType = "boolean", Boolean = new QuestionBooleanAnswer { Correct = true } }
				}
			});
		}

		[Fact]
		public void ACorrectAnswerScoresTheSecondsLeftAndTheOpponentScoresFromHisDelay ()
		{
			using (new CoreScope ()) {
				var duel = AnnasDuel ();
				Assert.Equal ("ben", duel.OpponentUsername);
				Assert.True (duel.OpponentHasPlayed);
				Assert.Equal (2, duel.TotalQuizQuestions);
				Assert.Single (Fight.LoadFights ());
				duel.StartQuiz ();
				// Each question starts at 60.
				Assert.Equal (60, duel.Countdown);
				// 7.6 s gone leaves 52, and 59.4 s leaves 1, as the next test shows.
				duel.Tick (7.6);
				Assert.Equal (52, duel.Countdown);
				duel.CurrentQuestion.SetAnswer (duel.CurrentQuestion.Model.Options.Single (o => o.IsCorrect));
				duel.NextQuestion ();
				// A right answer scores the countdown left when it is given, here 52.
				Assert.Equal (52, duel.Score);
				Assert.Equal (1, duel.CorrectQuestionCount);
				// ben's first answer, right after 3700 ms, counts 60 − 3 = 57 for him once anna
				// moves on.
				Assert.Equal (60 - 3, duel.OpponentScore);
				Assert.Equal (1, duel.OpponentCorrectQuestionCount);
				var answer = duel.CurrentQuestion.CreateBattleAnswer ();
				Assert.True (answer.IsCorrect);
				// The answer sent for the question keeps its correctness and its 52.
				Assert.Equal (52, answer.score);
				// Paused and resumed while the next question waits: the answer counts once, and the waiting load alone moves on.
				duel.PauseQuiz ();
				Assert.Equal ((52, 1, 57, 1), (duel.Score, duel.CorrectQuestionCount, duel.OpponentScore, duel.OpponentCorrectQuestionCount));
				duel.ResumeQuiz ();
				Assert.Equal (0, duel.CurrentQuestionIndex);
				duel.PauseQuiz ();
			}
		}

		[Fact]
		public void AQuestionLeftUnansweredEndsWhenTheCountdownRunsOutAndScoresNothing ()
		{
			using (new CoreScope ()) {
				var duel = AnnasDuel ();
				duel.StartQuiz ();
				duel.Tick (59.4);
				Assert.Equal (1, duel.Countdown);
				// At 60.2 s the countdown reaches 0 and the question ends unanswered: wrong, no
				// score, and a delay of at least 60200 ms. The upper bound leaves room for the
				// time the test itself takes.
				duel.Tick (60.2);
				Assert.Equal (0, duel.Countdown);
				Assert.False (duel.CurrentQuestion.AnswerIsCorrect);
				Assert.InRange (duel.CurrentQuestion.AnswerDelay, 60200, 61000);
				Assert.Equal (0, duel.Score);
				// ben's right first answer still gives him 57.
				Assert.Equal (57, duel.OpponentScore);
				duel.PauseQuiz ();
			}
		}

		[Fact]
		public void ABattleSeesItsPlayerAndOpponentFromTheSignedInUser ()
		{
			using (new CoreScope ()) {
				Fight opener = new Fight (), closer = new Fight ();
				var battle = new Battle { OpponentOpener = Player (1, "anna"), OpponentCloser = Player (2, "ben"), FightOpener = opener, FightCloser = closer };
				SignedIn ("anna");
				// Signed in as anna, the opener, she is Player, and the opener's fight holds her
				// results.
				Assert.Equal ("anna", battle.Player.Username);
				Assert.Equal ("ben", battle.Opponent.Username);
				Assert.Same (opener, battle.PlayerResults);
				Assert.Same (closer, battle.OpponentResults);
				// Signed in as ben, the roles swap.
				SignedIn ("ben");
				Assert.Equal ("ben", battle.Player.Username);
				Assert.Same (opener, battle.OpponentResults);
				// A random battle with no closer yet has no opponent for ben, its opener, and no
				// opponent results.
				var random = new Battle { OpponentOpener = Player (2, "ben") };
				Assert.Null (random.Opponent);
				Assert.Null (random.OpponentResults);
				// carla holds neither seat: Player still names her, but she has no results.
				SignedIn ("carla");
				Assert.Equal ("carla", battle.Player.Username);
				Assert.Null (battle.PlayerResults);
			}
		}
	}
}
