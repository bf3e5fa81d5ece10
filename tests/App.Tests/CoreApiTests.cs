/*
 * Runs Api.Instance calls against a TestServer whose Answer delegate picks a status and body for
 * each request, and checks which ApiException subtype each failure becomes. WithServer opens the
 * server and a CoreScope pointing the core at the server's URL for the length of one test.
 * server.Requests records each request as method, path and bearer token, so tests can check the
 * order of calls and the tokens they carried.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using App.Core.Comm;
using App.Core.Model;
using Xunit;

namespace App.Tests
{
	[Collection ("Singletons")]
	public class CoreApiTests
	{
		/// <summary>
		/// Builds the status and body pair that an Answer delegate returns; the body defaults to an
		/// empty JSON object.
		/// </summary>
		static Tuple<int, string> A (int status, string body = "{}")
		{
			return Tuple.Create (status, body);
		}

		/// <summary>
		/// The CoreScope is disposed before the server, as nested using statements unwind inner
		/// first.
		/// </summary>
		static async Task WithServer (Func<TestServer, Task> test)
		{
			using (var server = new TestServer ())
			using (new CoreScope (server.Url))
				await test (server);
		}

		[Fact]
		public Task BadRequestGivesFieldErrorsNamedLikeTheProperties ()
		{
			return WithServer (async server => {
				// Snake-case keys whose values are lists become field errors named in PascalCase,
				// in body order; "detail" holds a string, not a list, so it gives no field error.
				server.Answer = (r, b) => A (400, "{\"username\":[\"taken\"],\"birth_year\":[\"too old\",\"no year\"],\"detail\":\"not a list\"}");
				var e = await Assert.ThrowsAsync<ApiValidationException> (() => Api.Instance.UpdateUser ("bob", new User { Email = "bob@example.org" }));
				Assert.Equal (new [] { "Username", "BirthYear" }, e.FieldExceptions.Select (f => f.Field));
				Assert.Equal (new [] { "too old", "no year" }, e.FieldExceptions [1].Errors);

				// A 400 whose body is not JSON still gives a validation error, just with no field
				// errors.
				server.Answer = (r, b) => A (400, "<html>Bad Request</html>");
				e = await Assert.ThrowsAsync<ApiValidationException> (() => Api.Instance.SaveLevelAttempt (new LevelAttempt ()));
				Assert.Empty (e.FieldExceptions);
			});
		}

		[Fact]
		public Task UnauthorisedAfterOneRefreshIsAnAuthorisationError ()
		{
			return WithServer (async server => {
				string refreshBody = null;
				// Non-token paths always answer 401, while the token endpoint hands out tokens
				// numbered by the request count so far, so the trace shows which token each call
				// used.
				server.Answer = (r, b) => {
					if (r.Url.AbsolutePath != "/o/token/")
						return A (401);
					if (b.Contains ("grant_type=refresh_token"))
						refreshBody = b;
					var n = server.Requests.Count;
					return A (200, "{\"access_token\":\"a" + n + "\",\"refresh_token\":\"r" + n + "\"}");
				};
				// Without a stored token, a 401 is an authorisation error at once, and no token
				// request is made.
				await Assert.ThrowsAsync<ApiAuthorisationException> (() => Api.Instance.GetTopics ());
				Assert.Single (server.Requests);

				await Api.Instance.Login ("bob", "secret");
				await Assert.ThrowsAsync<ApiAuthorisationException> (() => Api.Instance.GetTopics ());
				// Login is request 2 and gets a2 and r2; one 401 then triggers one refresh with r2
				// (request 4, giving a4), and the second 401 after the retry ends in the error.
				Assert.Equal (new [] { "GET /api/v1/topics/ ", "POST /o/token/ ", "GET /api/v1/topics/ Bearer a2", "POST /o/token/ ", "GET /api/v1/topics/ Bearer a4" }, server.Requests);
				Assert.Contains ("refresh_token=r2", refreshBody);
			});
		}

		[Fact]
		public Task RejectedTokenGrantIsAnOAuthError ()
		{
			return WithServer (async server => {
				server.Answer = (r, b) => A (400, "{\"error\":\"invalid_grant\"}");
				await Assert.ThrowsAsync<ApiOAuthException> (() => Api.Instance.Login ("bob", "wrong"));
				server.Answer = (r, b) => A (401, "{\"error\":\"invalid_client\"}");
				// Assert.Throws is used here, so the error must come from the AuthorizeFacebook
				// call itself, not from a returned task.
				Assert.Throws<ApiOAuthException> (() => Api.Instance.AuthorizeFacebook ("fb-token"));
			});
		}

		[Fact]
		public Task NoResponseIsAConnectionError ()
		{
			return WithServer (async server => {
				// With connections refused, API and token requests both fail with a connection
				// error that wraps the underlying exception.
				server.Refuse ();
				var e = await Assert.ThrowsAsync<ApiConnectionException> (() => Api.Instance.GetTopics ());
				Assert.NotNull (e.InnerException);
				await Assert.ThrowsAsync<ApiConnectionException> (() => Api.Instance.Login ("bob", "secret"));
			});
		}

		[Fact]
		public Task FailedBattleDeletionIsItsOwnErrorUnlessConnectionOrAuthorisation ()
		{
			return WithServer (async server => {
				// A 204 with an empty body counts as a successful deletion.
				server.Answer = (r, b) => A (204, "");
				Assert.True (await Api.Instance.DeleteBattle (5));
				server.Answer = (r, b) => A (404, "{\"detail\":\"Not found.\"}");
				await Assert.ThrowsAsync<ApiDeleteBattleException> (() => Api.Instance.DeleteBattle (5));
				server.Answer = (r, b) => A (401);
				await Assert.ThrowsAsync<ApiAuthorisationException> (() => Api.Instance.DeleteBattle (5));
				// The password grant succeeds, so Login stores a token; the refresh grant is
				// rejected, so the failed refresh during DeleteBattle surfaces as an OAuth error,
				// not a deletion error.
				server.Answer = (r, b) => r.Url.AbsolutePath != "/o/token/" ? A (401)
					: b.Contains ("grant_type=password") ? A (200, "{\"access_token\":\"a\",\"refresh_token\":\"r\"}") : A (400, "{\"error\":\"invalid_grant\"}");
				await Api.Instance.Login ("bob", "secret");
				await Assert.ThrowsAsync<ApiOAuthException> (() => Api.Instance.DeleteBattle (5));
				server.Refuse ();
				await Assert.ThrowsAsync<ApiConnectionException> (() => Api.Instance.DeleteBattle (5));
				Assert.All (server.Requests.Where (q => !q.StartsWith ("POST /o/token/")), q => Assert.StartsWith ("DELETE /api/v1/battles/5/", q));
			});
		}

		[Fact]
		public Task ForbiddenIsAFacebookErrorOnlyOnFacebookCalls ()
		{
			return WithServer (async server => {
				server.Answer = (r, b) => A (403, "{\"detail\":\"no facebook\"}");
				await Assert.ThrowsAsync<ApiFacebookAuthorisationException> (() => Api.Instance.GetFacebookFriends ());
				// Assert.ThrowsAsync matches the exact type, so the same 403 outside Facebook
				// calls is a plain ApiException.
				await Assert.ThrowsAsync<ApiException> (() => Api.Instance.GetTopics ());
			});
		}
	}
}
