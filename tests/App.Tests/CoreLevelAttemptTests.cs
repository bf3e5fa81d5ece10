/*
 * Checks the local queue of level attempts. Save stores an attempt with its answers and opinion
 * answers in SQLite and tries to post it, and LevelAttempt.SyncToServer posts every stored
 * attempt. Attempts the server creates (201) or rejects with 400 are removed, and those that fail
 * in any other way stay queued.
 */
using System;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using App.Core.Model;
using Ixsavik.Storage;
using Xunit;

namespace App.Tests
{
	[Collection ("Singletons")]
	public class CoreLevelAttemptTests
	{
		/// <summary>
		/// Each attempt gets two regular answers and one opinion answer, with question ids built
		/// from the level (level 2 gives 201, 202 and 203), so stored rows can be traced back to
		/// their attempt.
		/// </summary>
		static LevelAttempt Attempt (int level)
		{
			var attempt = new LevelAttempt { level = level, score = 10 * level };
			attempt.answers.Add (new Answer { question = level * 100 + 1, answer_multiple = 3 });
			attempt.answers.Add (new Answer { question = level * 100 + 2, answer_boolean = true });
			attempt.opinion_answers.Add (new Answer { question = level * 100 + 3, answer_opinion = 2, IsOpinion = true });
			return attempt;
		}

		static int[] Stored ()
		{
			return LevelAttempt.LoadLevelAttempts ().Select (a => a.level).OrderBy (l => l).ToArray ();
		}

		[Fact]
		public async Task AttemptsStayQueuedUntilCreatedAndInvalidOnesAreDropped ()
		{
			using (var server = new TestServer ())
			using (new CoreScope (server.Url)) {
				SQLiteManager.SyncConnection.CreateTable<LevelAttempt> ();
				SQLiteManager.SyncConnection.CreateTable<Answer> ();
				server.Refuse ();
				foreach (var level in new [] { 1, 2, 3 })
					await Attempt (level).Save ();
				Assert.Equal (new [] { 1, 2, 3 }, Stored ());
				// The reloaded attempt 2 keeps its two regular answers and its single opinion
				// answer in separate lists.
				var kept = LevelAttempt.LoadLevelAttempts ().Single (a => a.level == 2);
				Assert.Equal (new [] { 201, 202 }, kept.answers.Select (a => a.question));
				Assert.Equal (203, kept.opinion_answers.Single ().question);

				string sent = null;
				server.Accept ();
				server.Answer = (r, b) => {
					var level = JsonDocument.Parse (b).RootElement.GetProperty ("level").GetInt32 ();
					if (level == 2)
						sent = b;
					// Level 1 is rejected and dropped, level 2 meets a non-JSON 500 and stays
					// queued, and level 3 is created and removed.
					return level == 1 ? Tuple.Create (400, "{\"level\":[\"unknown\"]}") : level == 2 ? Tuple.Create (500, "<html>down</html>") : Tuple.Create (201, "{}");
				};
				await LevelAttempt.SyncToServer ();
				Assert.Equal (new [] { 2 }, Stored ());
				// The posted answers array has two entries, so the opinion answer is not among
				// them.
				Assert.Equal (2, JsonDocument.Parse (sent).RootElement.GetProperty ("answers").GetArrayLength ());
				// Only the regular answers of the kept attempt remain in the table, while those of
				// the dropped and created attempts are gone.
				Assert.Equal (new [] { 201, 202 }, SQLiteManager.SyncConnection.Table<Answer> ().ToList ().Where (a => !a.IsOpinion).Select (a => a.question).OrderBy (q => q));

				// A 200 is not treated as created, so attempt 2 stays stored.
				server.Answer = (r, b) => Tuple.Create (200, "{}");
				await LevelAttempt.SyncToServer ();
				Assert.Equal (new [] { 2 }, Stored ());

				server.Answer = (r, b) => Tuple.Create (201, "{}");
				// With the server creating it, saving a new attempt posts it at once and leaves
				// nothing stored.
				await Attempt (4).Save ();
				Assert.Empty (Stored ());
			}
		}
	}
}
