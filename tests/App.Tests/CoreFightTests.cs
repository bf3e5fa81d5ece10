/*
 * Checks the local queue of fights. Fight.Save and SaveAnswers store a fight and its answers in
 * SQLite, and SyncToServer or SyncAllToServer post them. A stored fight is deleted once the server
 * creates it (201) or rejects it with 400, and it is kept when there is no connection or on any
 * other status.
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
	public class CoreFightTests
	{
		/// <summary>
		/// Battle numbers of all stored fights, sorted, so the assertions do not depend on storage
		/// order.
		/// </summary>
		static int[] Stored ()
		{
			return Fight.LoadFights ().Select (f => f.battle).OrderBy (b => b).ToArray ();
		}

		static Fight Saved (int battle)
		{
			var fight = new Fight { battle = battle, time = 42 };
			fight.Save ();
			fight.answers.Add (new FightAnswer { question = battle, IsCorrect = true });
			fight.SaveAnswers ();
			return fight;
		}

		[Fact]
		public async Task FightsStayQueuedUntilCreatedAndInvalidOnesAreDropped ()
		{
			using (var server = new TestServer ())
			using (new CoreScope (server.Url)) {
				// Both tables must exist before Saved stores rows in them.
				SQLiteManager.SyncConnection.CreateTable<Fight> ();
				SQLiteManager.SyncConnection.CreateTable<FightAnswer> ();
				server.Refuse ();
				var first = Saved (1);
				await first.SyncToServer ();
				Assert.Equal (new [] { 1 }, Stored ());
				server.Accept ();
				server.Answer = (r, b) => Tuple.Create (400, "{\"battle\":[\"closed\"]}");
				await first.SyncToServer ();
				Assert.Empty (Stored ());
				var second = Saved (2);
				server.Answer = (r, b) => Tuple.Create (201, "{}");
				await second.SyncToServer ();
				Assert.Empty (Stored ());

				foreach (var battle in new [] { 3, 4, 5 })
					Saved (battle);
				server.Answer = (r, b) => {
					var fight = JsonDocument.Parse (b).RootElement;
					var battle = fight.GetProperty ("battle").GetInt32 ();
					// A stored fight is sent again with the answers stored with it.
					if (!fight.GetProperty ("answers").EnumerateArray ().Any (a => a.GetProperty ("question").GetInt32 () == battle))
						return Tuple.Create (500, "");
					// Battle 3 is rejected and dropped, battle 4 gets 503 and stays queued, and
					// battle 5 is created and removed.
					return battle == 3 ? Tuple.Create (400, "{}") : battle == 4 ? Tuple.Create (503, "") : Tuple.Create (201, "{}");
				};
				await Fight.SyncAllToServer ();
				Assert.Equal (new [] { 4 }, Stored ());
				// Only 201 counts as created, so a 200 leaves battle 4 queued.
				server.Answer = (r, b) => Tuple.Create (200, "{}");
				await Fight.SyncAllToServer ();
				Assert.Equal (new [] { 4 }, Stored ());
				// Six requests match one post for each sync that reached the server (first,
				// second, battles 3 to 5, then battle 4 again), with the refused attempt not among
				// them.
				Assert.Equal (6, server.Requests.Count);
			}
		}
	}
}
