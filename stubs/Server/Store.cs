// Stand-in for the backend's database: the in-memory data seeded from seed.json, under one lock.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

namespace Server
{
	public class Option
	{
		public int Id { get; set; }
		public string Name { get; set; }
		public bool IsCorrect { get; set; }
	}

	public class BooleanAnswer { public bool Correct { get; set; } }
	public class RangeCorrect { public float Start { get; set; } public float End { get; set; } public float Value { get; set; } }
	public class RangeAnswer { public float Start { get; set; } public float End { get; set; } public RangeCorrect Correct { get; set; } }

	public class Question
	{
		string _image;
		public int Id { get; set; }
		public string Name { get; set; }
		public string QuestionType { get; set; }
		public string Image { get => Store.Abs (_image); set => _image = value; }
		public string FurtherInfo { get; set; }
		public string FurtherInfoLink { get; set; }
		public List<Option> Options { get; set; } = new List<Option> ();
		public BooleanAnswer Boolean { get; set; }
		public RangeAnswer Range { get; set; }
		[JsonIgnore (Condition = JsonIgnoreCondition.WhenWritingNull)]
		public DateTime? StopDate { get; set; }
	}

	public class Level
	{
		public int Id { get; set; }
		public List<Question> Questions { get; set; } = new List<Question> ();
	}

	public class Topic
	{
		string _image;
		public int Id { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
		public string Scheme { get; set; }
		public string Image { get => Store.Abs (_image); set => _image = value; }
		public bool IsNew { get; set; }
		public List<Level> Levels { get; set; } = new List<Level> ();
	}

	public class User
	{
		public int Id { get; set; }
		public string Username { get; set; }
		public string Password { get; set; }
		public string Email { get; set; }
		public string Language { get; set; }
		public string Country { get; set; }
		public string Zipcode { get; set; }
		public string Birthyear { get; set; }
		public string FirstName { get; set; }
		public string LastName { get; set; }
		public string FacebookToken { get; set; }
		public bool IsValidMember { get; set; }
		public bool EmailIsInvalid { get; set; }
		public HashSet<int> FavoriteQuestions { get; set; } = new HashSet<int> ();
		public string Displayname => string.IsNullOrEmpty (FirstName) ? Username : (FirstName + " " + LastName).Trim ();
	}

	public class Answer
	{
		public int Question { get; set; }
		public int Score { get; set; }
		public int DelayMs { get; set; }
		public bool Correct { get; set; }
		public int? AnswerMultiple { get; set; }
		public bool? AnswerBoolean { get; set; }
		public float? AnswerRange { get; set; }
		public int? AnswerOpinion { get; set; }

		public static List<Answer> List (JsonElement body, string name)
		{
			var list = Store.Get (body, name);
			if (list?.ValueKind != JsonValueKind.Array)
				return new List<Answer> ();
			return list.Value.EnumerateArray ().Select (a => new Answer {
				Question = Store.Int (a, "question") ?? 0, DelayMs = Store.Int (a, "delay_ms") ?? 0,
				AnswerMultiple = Store.Int (a, "answer_multiple"), AnswerBoolean = Store.Bool (a, "answer_boolean"),
				AnswerRange = Store.Float (a, "answer_range"), AnswerOpinion = Store.Int (a, "answer_opinion")
			}).ToList ();
		}
	}

	public class Attempt
	{
		public int User, Level, Score, Correct;
		public bool Achieved;
		public DateTime Datetime;
		public List<Answer> Answers, OpinionAnswers;
	}

	public class Rating
	{
		public int Id { get; set; }
		public int User { get; set; }
		public int Level { get; set; }
		public int Stars { get; set; }
		public DateTime LastUpdate { get; set; }
	}

	public class UserQuestion
	{
		string _image;
		public int Id { get; set; }
		public int User { get; set; }
		public string Name { get; set; }
		public bool ShowUsername { get; set; }
		public string Email { get; set; }
		public string Image { get => Store.Abs (_image); set => _image = value; }
	}

	public class FeedItem
	{
		public string Title { get; set; }
		public string Link { get; set; }
		public string Category { get; set; }
		public DateTime Date { get; set; }
		public string Image { get; set; }
	}

	public class Seed
	{
		public List<Topic> Topics { get; set; }
		public List<Question> Opinions { get; set; }
		public Dictionary<string, string> About { get; set; }
		public List<User> Users { get; set; }
		public Dictionary<string, List<FeedItem>> Feeds { get; set; }
		public List<Dictionary<string, string>> Links { get; set; }
	}

	public static class Store
	{
		// Development values of Settings.ClientId / ClientSecret (App.Core/src/Settings.cs).
		public const string ClientId = "YOUR_LOCAL_CLIENT_ID", ClientSecret = "YOUR_LOCAL_CLIENT_SECRET";
		public const int Countdown = 60, SuccessBound = 55;
		public static readonly object Gate = new object ();
		public static readonly JsonSerializerOptions Opts = new JsonSerializerOptions {
			PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower, PropertyNameCaseInsensitive = true
		};
		public static Seed Data;
		public static List<User> Users;
		public static List<Attempt> Attempts;
		public static Dictionary<(int user, int level), Rating> Ratings;
		public static List<UserQuestion> UserQuestions;
		public static Dictionary<string, byte[]> Files;
		public static HashSet<string> SeedImages;
		[ThreadStatic] static string _base;

		public static void Load (string path)
		{
			Data = JsonSerializer.Deserialize<Seed> (File.ReadAllText (path), Opts);
			Users = Data.Users;
			Attempts = new List<Attempt> ();
			Ratings = new Dictionary<(int, int), Rating> ();
			UserQuestions = new List<UserQuestion> ();
			Files = new Dictionary<string, byte[]> ();
			SeedImages = Data.Topics.Select (t => t.Image).Concat (Questions.Select (q => q.Image))
				.Concat (Data.Feeds.Values.SelectMany (f => f).Select (i => i.Image)).Where (i => i != null).ToHashSet ();
		}

		public static IEnumerable<Level> Levels => Data.Topics.SelectMany (t => t.Levels);
		public static IEnumerable<Question> Questions => Levels.SelectMany (l => l.Questions);
		public static Topic TopicOf (int questionId) => Data.Topics.FirstOrDefault (t => t.Levels.Any (l => l.Questions.Any (q => q.Id == questionId)));

		// Seeded and uploaded images are paths under this server; the app gets them as absolute URLs.
		public static string Abs (string path) => path == null || _base == null || path.StartsWith ("http") ? path : _base + path;

		public static bool IsCorrect (Question q, Answer a) => q.QuestionType switch {
			"multiple" => q.Options.Any (o => o.Id == a.AnswerMultiple && o.IsCorrect),
			"boolean" => a.AnswerBoolean == q.Boolean?.Correct,
			"range" => a.AnswerRange >= q.Range?.Correct?.Start && a.AnswerRange <= q.Range.Correct.End,
			_ => false
		};

		// Runs a request under the lock, with its user from the bearer token (401 without one).
		public static IResult Run (HttpContext c, Func<User, IResult> f, bool auth = true)
		{
			lock (Gate) {
				_base = $"{c.Request.Scheme}://{c.Request.Host}/";
				try {
					var me = Auth.FromToken (c);
					if (auth && me == null)
						return Json (new { detail = "Authentication credentials were not provided." }, 401);
					return f (me);
				} finally {
					_base = null;
				}
			}
		}

		// Serialised at once, so the answer is a snapshot taken under the lock.
		public static IResult Json (object o, int code = 200) => Results.Text (JsonSerializer.Serialize (o, Opts), "application/json", Encoding.UTF8, code);

		public static IResult NotFound () => Json (new { detail = "Not found." }, 404);

		public static IResult Invalid (string field, string message) => Json (new Dictionary<string, string[]> { [field] = new[] { message } }, 400);

		public static async Task<JsonElement> Body (HttpContext c)
		{
			try {
				using var d = await JsonDocument.ParseAsync (c.Request.Body);
				return d.RootElement.Clone ();
			} catch (JsonException) {
				return default;
			}
		}

		// Request keys are matched with or without underscores and in any case (snake_case or the C# names).
		public static JsonElement? Get (JsonElement o, string name)
		{
			if (o.ValueKind != JsonValueKind.Object)
				return null;
			foreach (var p in o.EnumerateObject ())
				if (p.Name.Replace ("_", "").Equals (name.Replace ("_", ""), StringComparison.OrdinalIgnoreCase) && p.Value.ValueKind != JsonValueKind.Null)
					return p.Value;
			return null;
		}

		public static string Str (JsonElement o, string name)
		{
			var v = Get (o, name);
			return v == null ? null : v.Value.ValueKind == JsonValueKind.String ? v.Value.GetString () : v.Value.GetRawText ();
		}

		public static int? Int (JsonElement o, string name) => int.TryParse (Str (o, name), out var i) ? i : null;
		public static float? Float (JsonElement o, string name) => float.TryParse (Str (o, name), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var f) ? f : null;
		public static bool? Bool (JsonElement o, string name) => bool.TryParse (Str (o, name), out var b) ? b : null;
	}
}
