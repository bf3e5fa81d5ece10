// Stand-in for the backend's OAuth2 token endpoints (password, refresh and Facebook convert-token grants) and its user accounts.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace Server
{
	public static class Auth
	{
		const int ExpiresIn = 36000;
		static readonly Dictionary<string, (int user, DateTime until)> Access = new Dictionary<string, (int, DateTime)> ();
		static readonly Dictionary<string, int> Refresh = new Dictionary<string, int> ();
		static readonly string[] Languages = { "en", "fr", "it", "de", "ar", "pt", "es" };

		public static void Map (WebApplication app, RouteGroupBuilder api)
		{
			lock (Store.Gate) {
				Access.Clear ();
				Refresh.Clear ();
			}
			app.MapPost ("/o/token/", async (HttpContext c) => {
				var f = c.Request.HasFormContentType ? await c.Request.ReadFormAsync () : null;
				return Store.Run (c, _ => Grant (f, () => f["grant_type"] == "password"
					? Store.Users.FirstOrDefault (u => u.Username == f["username"] && !string.IsNullOrEmpty (u.Password) && u.Password == f["password"])
					: Refresh.Remove (f["refresh_token"].ToString (), out var id) ? Store.Users.FirstOrDefault (u => u.Id == id) : null,
					"password", "refresh_token"), false);
			});
			app.MapPost ("/o/convert-token/", async (HttpContext c) => {
				var f = c.Request.HasFormContentType ? await c.Request.ReadFormAsync () : null;
				return Store.Run (c, _ => Grant (f, () => f["backend"] == "facebook" && !string.IsNullOrEmpty (f["token"])
					? Store.Users.FirstOrDefault (u => u.FacebookToken == f["token"]) : null, "convert_token"), false);
			});

			api.MapPost ("/users/", async (HttpContext c) => {
				var b = await Store.Body (c);
				return Store.Run (c, _ => {
					var id = Store.Users.Max (u => u.Id) + 1;
					var lang = Store.Str (b, "language");
					var u = new User {
						Id = id, Username = "guest-" + Convert.ToHexString (RandomNumberGenerator.GetBytes (4)).ToLowerInvariant (),
						Password = Convert.ToHexString (RandomNumberGenerator.GetBytes (12)).ToLowerInvariant (),
						Email = "", Country = "", Zipcode = "", Birthyear = "", Language = Languages.Contains (lang) ? lang : "en"
					};
					Store.Users.Add (u);
					var json = UserJson (u);
					json["password"] = u.Password;
					return Store.Json (json, 201);
				}, false);
			});
			api.MapGet ("/users/{username}/", (HttpContext c, string username) => Store.Run (c, me => {
				var u = Store.Users.FirstOrDefault (x => x.Username == username);
				return u == null ? Store.Json (new { detail = "Not found." }, 404) : Store.Json (UserJson (u));
			}));
			api.MapMethods ("/users/{username}/", new[] { "PATCH", "PUT" }, async (HttpContext c, string username) => {
				var b = await Store.Body (c);
				return Store.Run (c, me => me.Username != username ? Store.Json (new { detail = "You do not have permission to perform this action." }, 403) : Update (me, b));
			});
		}

		static IResult Grant (IFormCollection f, Func<User> find, params string[] grants)
		{
			if (f == null || f["client_id"] != Store.ClientId || f["client_secret"] != Store.ClientSecret)
				return Store.Json (new { error = "invalid_client" }, 401);
			if (!grants.Contains (f["grant_type"].ToString ()))
				return Store.Json (new { error = "unsupported_grant_type" }, 400);
			var u = find ();
			if (u == null)
				return Store.Json (new { error = "invalid_grant", error_description = "Invalid credentials given." }, 400);
			string access = Token (), refresh = Token ();
			Access[access] = (u.Id, DateTime.UtcNow.AddSeconds (ExpiresIn));
			Refresh[refresh] = u.Id;
			return Store.Json (new { access_token = access, token_type = "Bearer", expires_in = ExpiresIn, refresh_token = refresh, scope = "read write" });
		}

		static string Token () => Convert.ToHexString (RandomNumberGenerator.GetBytes (15)).ToLowerInvariant ();

		public static User FromToken (HttpContext c)
		{
			var h = c.Request.Headers.Authorization.ToString ();
			if (!h.StartsWith ("Bearer ", StringComparison.OrdinalIgnoreCase) || !Access.TryGetValue (h.Substring (7).Trim (), out var t) || t.until < DateTime.UtcNow)
				return null;
			return Store.Users.FirstOrDefault (u => u.Id == t.user);
		}

		public static Dictionary<string, object> UserJson (User u) => new Dictionary<string, object> {
			["username"] = u.Username, ["email"] = u.Email ?? "", ["language"] = u.Language ?? "", ["country"] = u.Country ?? "",
			["zipcode"] = u.Zipcode ?? "", ["birthyear"] = u.Birthyear ?? "",
			["hashed_user"] = Convert.ToHexString (SHA256.HashData (Encoding.UTF8.GetBytes ("user-" + u.Id))).Substring (0, 32).ToLowerInvariant (),
			["is_valid_member"] = u.IsValidMember, ["is_facebook_enabled"] = u.FacebookToken != null,
			["email_is_invalid"] = u.EmailIsInvalid, ["favorite_questions"] = u.FavoriteQuestions.OrderBy (i => i).ToList ()
		};

		// Applies the fields that were sent, or none of them when one is invalid.
		static IResult Update (User me, System.Text.Json.JsonElement b)
		{
			var fb = Store.Str (b, "facebook_access_token");
			if (fb != null) {
				var linked = Store.Users.FirstOrDefault (u => u.FacebookToken == fb);
				if (linked != null)
					return Store.Json (UserJson (linked));
			}
			string username = Store.Str (b, "username"), password = Store.Str (b, "password"), email = Store.Str (b, "email"),
				language = Store.Str (b, "language"), country = Store.Str (b, "country"), zipcode = Store.Str (b, "zipcode"), birthyear = Store.Str (b, "birthyear");
			var errors = new Dictionary<string, string[]> ();
			if (username != null && !Regex.IsMatch (username, "^[a-zA-Z0-9 ._@+-]{3,30}$"))
				errors["username"] = new[] { "Enter a valid username of 3 to 30 characters." };
			else if (username != null && Store.Users.Any (u => u != me && u.Username.Equals (username, StringComparison.OrdinalIgnoreCase)))
				errors["username"] = new[] { "A user with that username already exists." };
			if (password != null && password.Length < 6)
				errors["password"] = new[] { "Ensure this field has at least 6 characters." };
			if (language != null && !Languages.Contains (language))
				errors["language"] = new[] { $"\"{language}\" is not a valid choice." };
			if (country != null && country != "" && !Regex.IsMatch (country, "^[A-Z]{2}$"))
				errors["country"] = new[] { $"\"{country}\" is not a valid choice." };
			if (!string.IsNullOrEmpty (zipcode) && !Regex.IsMatch (zipcode, "^[1-9][0-9]{3}$"))
				errors["zipcode"] = new[] { "Enter a valid Swiss zip code." };
			if (!string.IsNullOrEmpty (birthyear) && !(int.TryParse (birthyear, out var y) && y >= 1900 && y <= DateTime.UtcNow.Year))
				errors["birthyear"] = new[] { $"Enter a year between 1900 and {DateTime.UtcNow.Year}." };
			if (errors.Count > 0)
				return Store.Json (errors, 400);
			me.Username = username ?? me.Username;
			me.Password = password ?? me.Password;
			me.Email = email ?? me.Email;
			me.Language = language ?? me.Language;
			me.Country = country ?? me.Country;
			me.Zipcode = zipcode ?? me.Zipcode;
			me.Birthyear = birthyear ?? me.Birthyear;
			if (fb != null)
				me.FacebookToken = fb;
			// A device account becomes a member once it has an e-mail and its own password, or a Facebook link.
			if (fb != null || password != null && !string.IsNullOrEmpty (me.Email))
				me.IsValidMember = true;
			return Store.Json (UserJson (me));
		}
	}
}
