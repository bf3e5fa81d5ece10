// Stand-in for the backend's solo quiz API: topics, levels and questions, level attempts and states, ratings,
// opinion questions, rankings, favourites, the about text and contributed questions.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace Server
{
	public static class Quiz
	{
		public static void Map (RouteGroupBuilder api)
		{
			api.MapGet ("/topics/", (HttpContext c) => Store.Run (c, me => Store.Json (Store.Data.Topics.Select (t => new {
				t.Id, t.Name, t.Description, t.Scheme, t.Image, t.IsNew, Levels = t.Levels.Select (l => new { l.Id, NQuestions = l.Questions.Count })
			}))));
			api.MapGet ("/topics/{id:int}/", (HttpContext c, int id) => Store.Run (c, me => {
				var t = Store.Data.Topics.FirstOrDefault (x => x.Id == id);
				return t == null ? Store.NotFound () : Store.Json (new {
					t.Id, t.Name, t.Description, t.Scheme, t.Image, t.IsNew,
					Levels = t.Levels.Select (l => new { l.Id, NQuestions = l.Questions.Count, l.Questions, Rating = Store.Ratings.GetValueOrDefault ((me.Id, l.Id)) })
				});
			}));
			api.MapGet ("/topics/{id:int}/levelstates/", (HttpContext c, int id) => Store.Run (c, me => {
				var t = Store.Data.Topics.FirstOrDefault (x => x.Id == id);
				return t == null ? Store.NotFound () : Store.Json (t.Levels.Select (l => Store.Attempts.Where (a => a.User == me.Id && a.Level == l.Id).ToList ())
					.Where (a => a.Count > 0).Select (a => new {
						a[0].Level, Score = a.Max (x => x.Score), Attempts = a.Count, Achieved = a.Any (x => x.Achieved), MaxCorrectAnswers = a.Max (x => x.Correct)
					}));
			}));
			api.MapGet ("/topics/{id:int}/ranking/", (HttpContext c, int id) => Store.Run (c, me => {
				var t = Store.Data.Topics.FirstOrDefault (x => x.Id == id);
				return t == null ? Store.NotFound () : Ranking (me, c.Request, t.Levels);
			}));
			api.MapGet ("/ranking/", (HttpContext c) => Store.Run (c, me => Ranking (me, c.Request, Store.Levels)));
			api.MapGet ("/opinions/", (HttpContext c) => Store.Run (c, me => Store.Json (Store.Data.Opinions.Where (q => q.StopDate == null || q.StopDate > DateTime.UtcNow))));

			api.MapPost ("/levelattempts/", async (HttpContext c) => {
				var b = await Store.Body (c);
				return Store.Run (c, me => {
					var level = Store.Levels.FirstOrDefault (l => l.Id == Store.Int (b, "level"));
					if (level == null)
						return Store.Invalid ("level", "Invalid pk - object does not exist.");
					var answers = Answer.List (b, "answers");
					foreach (var a in answers) {
						var q = level.Questions.FirstOrDefault (x => x.Id == a.Question);
						a.Correct = q != null && Store.IsCorrect (q, a);
						a.Score = a.Correct ? 1 : 0;
					}
					int correct = answers.Where (a => a.Correct).Select (a => a.Question).Distinct ().Count (), n = level.Questions.Count;
					var attempt = new Attempt {
						User = me.Id, Level = level.Id, Score = correct, Correct = correct, Achieved = n > 0 && correct * 100 / n >= Store.SuccessBound,
						Datetime = DateTime.UtcNow, Answers = answers, OpinionAnswers = Answer.List (b, "opinion_answers")
					};
					Store.Attempts.Add (attempt);
					return Store.Json (new { id = Store.Attempts.Count, level = level.Id, score = correct, correct_answers = correct, achieved = attempt.Achieved }, 201);
				});
			});
			api.MapPost ("/levels/{id:int}/rating/", async (HttpContext c, int id) => {
				var b = await Store.Body (c);
				return Store.Run (c, me => {
					if (!Store.Levels.Any (l => l.Id == id))
						return Store.NotFound ();
					var stars = Store.Int (b, "stars");
					if (stars is not (>= 1 and <= 5))
						return Store.Invalid ("stars", "Ensure this value is between 1 and 5.");
					var created = !Store.Ratings.TryGetValue ((me.Id, id), out var r);
					if (created)
						Store.Ratings[(me.Id, id)] = r = new Rating { Id = Store.Ratings.Count + 1, User = me.Id, Level = id };
					r.Stars = stars.Value;
					r.LastUpdate = DateTime.UtcNow;
					return Store.Json (r, created ? 201 : 200);
				});
			});

			api.MapGet ("/favorites/", (HttpContext c) => Store.Run (c, me => Store.Json (me.FavoriteQuestions.OrderBy (i => i).Select (i => {
				var t = Store.TopicOf (i);
				var node = JsonSerializer.SerializeToNode (Store.Questions.First (q => q.Id == i), Store.Opts).AsObject ();
				node["topic_id"] = t.Id;
				node["topic_name"] = t.Name;
				return node;
			}).ToList ())));
			api.MapPost ("/favorites/", async (HttpContext c) => {
				var b = await Store.Body (c);
				return Store.Run (c, me => {
					var id = Store.Int (b, "question");
					if (id == null || !Store.Questions.Any (q => q.Id == id))
						return Store.Invalid ("question", "Invalid pk - object does not exist.");
					me.FavoriteQuestions.Add (id.Value);
					return Store.Json (new { question = id }, 201);
				});
			});
			api.MapDelete ("/favorites/{id:int}/", (HttpContext c, int id) => Store.Run (c, me => {
				me.FavoriteQuestions.Remove (id);
				return Results.NoContent ();
			}));
			api.MapGet ("/about/", (HttpContext c) => Store.Run (c, me => Store.Json (Store.Data.About)));

			api.MapPost ("/userquestions/", async (HttpContext c) => {
				var f = c.Request.HasFormContentType ? await c.Request.ReadFormAsync () : null;
				var file = f?.Files.GetFile ("image");
				var image = new MemoryStream ();
				if (file != null)
					await file.CopyToAsync (image);
				return Store.Run (c, me => {
					if (f == null || string.IsNullOrWhiteSpace (f["name"]))
						return Store.Invalid ("name", "This field is required.");
					var uq = new UserQuestion {
						Id = Store.UserQuestions.Count + 1, User = me.Id, Name = f["name"], Email = f["email"],
						ShowUsername = bool.TryParse (f["show_username"], out var show) && show
					};
					if (file != null) {
						var path = $"images/userquestions/{uq.Id}{Path.GetExtension (file.FileName)}";
						Store.Files[path] = image.ToArray ();
						uq.Image = path;
					}
					Store.UserQuestions.Add (uq);
					return Store.Json (uq, 201);
				});
			});
			api.MapGet ("/userquestions/", (HttpContext c) => Store.Run (c, me => Store.Json (Store.UserQuestions.Where (q => q.User == me.Id))));
		}

		// Score: the best attempt of each level summed up; only users with points, and the asking user, are ranked.
		static IResult Ranking (User me, HttpRequest r, IEnumerable<Level> levels)
		{
			IEnumerable<User> users = Store.Users;
			if (r.Query.ContainsKey ("friends")) {
				if (me.FacebookToken == null)
					return Store.Json (new { detail = "No Facebook account linked." }, 403);
				users = users.Where (u => u == me || u.FacebookToken != null);
			}
			if (r.Query.TryGetValue ("country", out var country))
				users = users.Where (u => u == me || string.Equals (u.Country ?? "", country, StringComparison.OrdinalIgnoreCase));
			var ids = levels.Select (l => l.Id).ToHashSet ();
			var ranks = users.Select (u => (u, score: (double) Store.Attempts.Where (a => a.User == u.Id && ids.Contains (a.Level)).GroupBy (a => a.Level).Sum (g => g.Max (a => a.Score))))
				.Where (x => x.score > 0 || x.u == me).OrderByDescending (x => x.score).ThenBy (x => x.u.Username, StringComparer.Ordinal)
				.Select ((x, i) => new { Position = i + 1, Score = x.score, User = new { Id = x.u.Id.ToString (), x.u.Username, x.u.Displayname } }).ToList ();
			var mine = ranks.FindIndex (x => x.User.Username == me.Username);
			var from = Math.Max (0, mine - 3);
			return Store.Json (new { Top = ranks.Take (10), Above = ranks.Skip (from).Take (mine - from), User = ranks[mine], Below = ranks.Skip (mine + 1).Take (3) });
		}
	}
}
