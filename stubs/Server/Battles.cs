// Stand-in for the backend's battle API: challenges, random opponents, fights scored from their answers,
// player suggestions and search, Facebook friends.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace Server
{
	public class Fight
	{
		public int Battle { get; set; }
		public DateTime Datetime { get; set; }
		public int Score { get; set; }
		public int CorrectAnswers { get; set; }
		public int Time { get; set; }
		public bool Won { get; set; }
		public int AnswerBonus { get; set; }
		public int SpeedBonus { get; set; }
		public List<Answer> Answers { get; set; } = new List<Answer> ();
		public List<Answer> OpinionAnswers { get; set; }
	}

	public class Battle
	{
		public int Id, Opener;
		public int? Closer;
		public DateTime Created;
		public List<Question> Questions;
		public Fight FightOpener, FightCloser;
		public bool Finished => FightOpener != null && FightCloser != null;
		public bool Has (int user) => Opener == user || Closer == user;
		public Fight FightOf (int user) => Opener == user ? FightOpener : Closer == user ? FightCloser : null;
	}

	public static class Battles
	{
		const int Size = 5, AnswerBonus = 10, SpeedBonus = 5;
		static readonly List<Battle> All = new List<Battle> ();
		static int _next;

		public static void Map (RouteGroupBuilder api)
		{
			lock (Store.Gate) {
				All.Clear ();
				_next = 0;
			}
			api.MapGet ("/battles/challenges/", (HttpContext c) => Store.Run (c, me => Store.Json (All
				.Where (b => !b.Finished && b.Has (me.Id) && !(b.Closer == me.Id && b.FightCloser != null)).Select (b => Json (b, me)).ToList ())));
			api.MapGet ("/battles/history/", (HttpContext c) => Store.Run (c, me => Store.Json (All.Where (b => b.FightOf (me.Id) != null).Select (b => Json (b, me)).ToList ())));
			api.MapPost ("/battles/random/", (HttpContext c) => Store.Run (c, Random));
			api.MapGet ("/battles/{id:int}/", (HttpContext c, int id) => Store.Run (c, me => {
				if (id == 0)
					return Random (me);
				var b = All.FirstOrDefault (x => x.Id == id && x.Has (me.Id));
				return b == null ? Store.NotFound () : Store.Json (Json (b, me));
			}));
			api.MapPost ("/battles/", async (HttpContext c) => {
				var body = await Store.Body (c);
				return Store.Run (c, me => {
					var name = Store.Str (body, "opponent");
					var o = Store.Users.FirstOrDefault (u => u.Username == name);
					if (!me.IsValidMember)
						return MembersOnly ();
					if (o == null || o == me || !o.IsValidMember)
						return Store.Invalid ("opponent", "Unknown player.");
					if (Open (me, o) != null)
						return Store.Invalid ("opponent", "There is already an open battle with this player.");
					return Store.Json (Json (New (me, o), me), 201);
				});
			});
			api.MapDelete ("/battles/{id:int}/", (HttpContext c, int id) => Store.Run (c, me => {
				var b = All.FirstOrDefault (x => x.Id == id && x.Has (me.Id));
				if (b == null)
					return Store.NotFound ();
				if (b.Finished)
					return Store.Invalid ("battle", "A finished battle cannot be deleted.");
				All.Remove (b);
				return Results.NoContent ();
			}));

			api.MapPost ("/fights/", async (HttpContext c) => {
				var body = await Store.Body (c);
				return Store.Run (c, me => {
					var b = All.FirstOrDefault (x => x.Id == Store.Int (body, "battle"));
					if (b == null || !b.Has (me.Id))
						return Store.Invalid ("battle", "Invalid pk - object does not exist.");
					if (b.FightOf (me.Id) != null)
						return Store.Invalid ("battle", "This fight was already played.");
					var f = Score (b, Answer.List (body, "answers"));
					f.OpinionAnswers = Answer.List (body, "opinion_answers");
					if (b.Opener == me.Id)
						b.FightOpener = f;
					else
						b.FightCloser = f;
					if (b.Finished)
						Finish (b);
					return Store.Json (f, 201);
				});
			});

			api.MapGet ("/players/suggestions/", (HttpContext c) => Store.Run (c, me => {
				var others = Store.Users.Where (u => u != me && u.IsValidMember).ToList ();
				return Store.Json (new {
					Random = others.OrderBy (_ => System.Random.Shared.Next ()).Take (3).Select (u => Player (u, me)).ToList (),
					Top = others.OrderByDescending (Wins).ThenBy (u => u.Username, StringComparer.Ordinal).Take (3).Select (u => Player (u, me)).ToList ()
				});
			}));
			api.MapGet ("/players/", (HttpContext c) => Store.Run (c, me => {
				string q = c.Request.Query["search"];
				int limit = int.TryParse (c.Request.Query["limit"], out var l) && l > 0 ? l : 10, offset = int.TryParse (c.Request.Query["offset"], out var o) && o > 0 ? o : 0;
				return Store.Json (Store.Users.Where (u => u != me && u.IsValidMember && (string.IsNullOrEmpty (q) || (u.Username + " " + u.Displayname).Contains (q, StringComparison.OrdinalIgnoreCase)))
					.OrderBy (u => u.Username, StringComparer.OrdinalIgnoreCase).Skip (offset).Take (limit).Select (u => Player (u, me)).ToList ());
			}));
			// Facebook friends: the other users who linked a Facebook account.
			api.MapGet ("/players/facebook-friends/", (HttpContext c) => Store.Run (c, me => me.FacebookToken == null
				? Store.Json (new { detail = "No Facebook account linked." }, 403)
				: Store.Json (Store.Users.Where (u => u != me && u.FacebookToken != null).Select (u => Player (u, me)).ToList ())));
		}

		static IResult MembersOnly () => Store.Json (new { detail = "Only registered members can battle." }, 403);

		// Joins another player's open random battle, or opens one for the next player who asks.
		static IResult Random (User me)
		{
			if (!me.IsValidMember)
				return MembersOnly ();
			var b = All.FirstOrDefault (x => x.Closer == null && x.Opener != me.Id && Open (me, Store.Users.First (u => u.Id == x.Opener)) == null);
			if (b == null)
				return Store.Json (Json (New (me, null), me), 201);
			b.Closer = me.Id;
			return Store.Json (Json (b, me));
		}

		static Battle New (User me, User opponent)
		{
			var b = new Battle {
				Id = ++_next, Opener = me.Id, Closer = opponent?.Id, Created = DateTime.UtcNow,
				Questions = Store.Questions.OrderBy (_ => System.Random.Shared.Next ()).Take (Size).ToList ()
			};
			All.Add (b);
			return b;
		}

		static Battle Open (User a, User b) => All.FirstOrDefault (x => !x.Finished && x.Has (a.Id) && x.Has (b.Id));

		// A correct answer scores the seconds left of the countdown; an unanswered question takes the whole countdown.
		static Fight Score (Battle b, List<Answer> answers)
		{
			var f = new Fight { Battle = b.Id, Datetime = DateTime.UtcNow };
			foreach (var q in b.Questions) {
				var a = answers.FirstOrDefault (x => x.Question == q.Id);
				if (a == null) {
					f.Time += Store.Countdown * 1000;
					continue;
				}
				a.DelayMs = Math.Clamp (a.DelayMs, 0, Store.Countdown * 1000);
				a.Correct = Store.IsCorrect (q, a);
				a.Score = a.Correct ? Store.Countdown - a.DelayMs / 1000 : 0;
				f.Answers.Add (a);
				f.Time += a.DelayMs;
				f.Score += a.Score;
				f.CorrectAnswers += a.Correct ? 1 : 0;
			}
			f.AnswerBonus = b.Questions.Count > 0 && f.CorrectAnswers == b.Questions.Count ? AnswerBonus : 0;
			return f;
		}

		// The faster fight with a correct answer gets the speed bonus; the higher total wins, a draw has no winner.
		static void Finish (Battle b)
		{
			Fight o = b.FightOpener, c = b.FightCloser, fast = o.Time < c.Time ? o : c;
			if (o.Time != c.Time && fast.CorrectAnswers > 0)
				fast.SpeedBonus = SpeedBonus;
			int to = o.Score + o.AnswerBonus + o.SpeedBonus, tc = c.Score + c.AnswerBonus + c.SpeedBonus;
			if (to != tc)
				(to > tc ? o : c).Won = true;
		}

		static int Wins (User u) => All.Count (b => b.Finished && b.FightOf (u.Id)?.Won == true);

		// A player as the viewer sees it: "new" to challenge, "existing" to play an open battle, "forbidden" while waiting for the other.
		static object Player (User u, User viewer)
		{
			if (u == null)
				return null;
			var open = u == viewer ? null : Open (viewer, u);
			return new {
				u.Id, u.Username, u.Displayname, u.FirstName, u.LastName, FightsWon = Wins (u),
				FightsLost = All.Count (b => b.Finished && b.FightOf (u.Id)?.Won == false),
				BattleAction = u == viewer ? null : open == null ? "new" : open.FightOf (viewer.Id) == null ? "existing" : "forbidden",
				BattleId = open?.Id ?? 0
			};
		}

		static object Json (Battle b, User viewer) => new {
			b.Id, b.Created, Status = b.Finished ? "finished" : b.FightOpener != null || b.FightCloser != null ? "wait-second-fight" : "wait-first-fight",
			NQuestions = b.Questions.Count, b.Questions,
			OpponentOpener = Player (Store.Users.FirstOrDefault (u => u.Id == b.Opener), viewer),
			OpponentCloser = Player (Store.Users.FirstOrDefault (u => u.Id == b.Closer), viewer),
			b.FightOpener, b.FightCloser
		};
	}
}
