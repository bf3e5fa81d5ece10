/*
 * Runs the account jobs end to end. OnHome starts an in-process server on localhost:8000, opens a
 * HostSession phone in en-US, takes English at the first start, hands the session to the job, and
 * stops the server afterwards even when the job fails. Jobs steer the app with text commands
 * through Run, read the screen back as text, and compare it with the accounts in
 * Server.Store.Users, which Seeded reads directly, and with User.CurrentUser. The last tests check
 * the login and sign-up field rules on view models alone, then profile saving and Facebook linking
 * against the live server. The Singletons collection keeps xUnit from running these tests in
 * parallel with others in that collection, which share the same static state.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using App.Core.Model;
using App.Core.ViewModel;
using Xamarin.Facebook.Login;
using Xunit;
using Xunit.Abstractions;

namespace App.Tests
{
	/// <summary>The account jobs: log in, sign up, Facebook, sign-in errors, profile, each from the first start with English chosen.</summary>
	[Collection ("Singletons")]
	public class AccountJobTests
	{
		readonly ITestOutputHelper _out;
		/// <summary>
		/// Set by StartServer and replaced on every restart, so StopServer stops the server started
		/// last.
		/// </summary>
		Microsoft.AspNetCore.Builder.WebApplication _server;

		public AccountJobTests (ITestOutputHelper output) { _out = output; }

		async Task StartServer ()
		{
			_server = Server.Program.Build (new [] { "--urls", "http://localhost:8000" });
			await _server.StartAsync ();
		}

		async Task StopServer ()
		{
			await _server.StopAsync ();
			await _server.DisposeAsync ();
		}

		// Runs a job on Home against a fresh stubs/Server, after the first start chose English.
		async Task OnHome (Func<HostSession, Task> job)
		{
			await StartServer ();
			try {
				using (var app = new HostSession ("en-US")) {
					Assert.Equal ("", app.Start ());
					Assert.Equal ("", app.Run ("tap SubmitLanguage"));
					await job (app);
				}
			} finally {
				// Stopping in finally frees localhost:8000 even when an assertion fails, so the
				// next test can start its server on the same address.
				await StopServer ();
			}
		}

		string Screen (HostSession app)
		{
			var s = app.Run ("screen");
			// Every screen read is also written to the test output, so a failed assertion can be
			// matched against the text the app showed.
			_out.WriteLine (s);
			return s;
		}

		/// <summary>
		/// Single throws unless exactly one stored account has the name; the tests use it for
		/// accounts they create too, such as dora.
		/// </summary>
		static Server.User Seeded (string name) { return Server.Store.Users.Single (u => u.Username == name); }

		// Logs in on the profile page's login tab; an account in another language than the phone's goes on to Home in it,
		// one in the phone's language shows its profile and goes back to Home.
		static void LogIn (HostSession app, string username, string password)
		{
			Assert.Equal ("", app.Run ("tap homeProfileButton", "tap registration_login_button", "type usernameTextField " + username,
				"type passwordTextField " + password, "tap loginButton"));
			// The branch follows the language stored on the server, not the phone's. For example,
			// ben's account is stored in German, so he goes straight on to Home without the back.
			if (Seeded (username).Language == "en")
				Assert.Equal ("", app.Run ("back"));
		}

		[Fact]
		public Task J8_LogInWithUsernameAndPassword () => OnHome (async app => {
			Assert.Equal ("", app.Run ("tap homeProfileButton", "tap registration_login_button", "type usernameTextField anna", "type passwordTextField", "tap loginButton"));
			Assert.Contains ("passwordTextField BaseEditText error=\"", Screen (app));

			// anna12 is the wrong password: Grant finds no account whose password matches and
			// answers invalid_grant, which the app shows in the login error label.
			Assert.Equal ("", app.Run ("type passwordTextField anna12", "tap loginButton"));
			Assert.Contains ("loginErrorLabel BaseTextView \"Wrong username or password.\"", Screen (app));

			Assert.Equal ("", app.Run ("tap forgotPasswordButton"));
			// The reset page is opened as an outgoing view intent, which the screen text lists.
			Assert.Contains ("intent Intent { act=android.intent.action.VIEW dat=http://www.civics-quiz.example/account/password_reset/ }", Screen (app));

			Assert.Equal ("", app.Run ("type passwordTextField anna1234", "tap loginButton"));
			var screen = Screen (app);
			Assert.StartsWith ("ProfileActivity\n", screen);
			Assert.Contains ("ActionBarTitle BaseTextView \"Profile\"", screen);
			Assert.Contains ("usernameValue BaseTextView \"anna\"", screen);
			Assert.Contains ("emailValue BaseTextView \"anna@mail.example\"", screen);
			Assert.Equal ("anna", User.CurrentUser.Username);
		});

		[Fact]
		public Task J9_CreateAnAccount () => OnHome (async app => {
			// Sign-up starts on the profile page's own tab. The malformed address dora@mail is
			// refused by the app itself, as AccountViewModelsCheckTheirFields shows.
			Assert.Equal ("", app.Run ("tap homeProfileButton", "type usernameTextField ben", "type emailTextField dora@mail",
				"type passwordTextField dora1234", "tap signupButton"));
			Assert.Contains ("emailTextField BaseEditText \"dora@mail\" error=\"Please enter a valid email address.\"", Screen (app));

			Assert.Equal ("", app.Run ("type emailTextField dora@example.com", "tap signupButton"));
			// The taken name comes back in the server's words: Auth.Update compares it, ignoring
			// case, with every other account's name.
			Assert.Contains ("usernameTextField BaseEditText \"ben\" error=\"A user with that username already exists.\"", Screen (app));

			Assert.Equal ("", app.Run ("type usernameTextField dora", "tap signupButton"));
			Assert.Contains ("optionInfosSaveButton Button \"Continue\"", Screen (app));

			// Zip 3000 fits ^[1-9][0-9]{3}$, and 1995 lies between 1900 and the current year, so
			// the server accepts both. Item 1 of the country list is stored as CH.
			Assert.Equal ("", app.Run ("item countrySpinner 1", "type zipTextField 3000", "type birthYearTextField 1995", "tap optionInfosSaveButton"));
			Assert.Contains ("activate_account_text1 BaseTextView \"We have sent an email to dora@example.com.\"", Screen (app));

			Assert.Equal ("", app.Run ("tap start_button"));
			Assert.Contains ("usernameValue BaseTextView \"dora\"", Screen (app));
			var dora = Seeded ("dora");
			Assert.Equal (new [] { "dora@example.com", "dora1234", "CH", "3000", "1995", "en" }, new [] { dora.Email, dora.Password, dora.Country, dora.Zipcode, dora.Birthyear, dora.Language });
			// Update marks an account a member when a password is sent and an e-mail is already
			// stored, which is the case here.
			Assert.True (dora.IsValidMember);
		});

		[Fact]
		public Task J10_SignInWithFacebook () => OnHome (async app => {
			Assert.Equal ("", app.Run ("tap homeProfileButton", "tap registration_login_button", "tap facebookSigninButton"));
			var screen = Screen (app);
			var me = Seeded (User.CurrentUser.Username);
			Assert.Contains ("usernameValue BaseTextView \"" + me.Username + "\"", screen);
			Assert.Equal (LoginManager.StandInToken, me.FacebookToken);
			Assert.True (me.IsValidMember && User.CurrentUser.IsValidMember && User.CurrentUser.IsFacebookEnabled);
		});

		[Fact]
		public Task J11_RecoverFromSignInErrors () => OnHome (async app => {
			LogIn (app, "anna", "anna1234");
			// The restarted server holds none of the tokens it issued before, so the phone's saved
			// sign-in fails and the profile reports an expired session.
			await StopServer ();
			await StartServer ();
			Assert.Equal ("", app.Run ("tap homeProfileButton"));
			var screen = Screen (app);
			Assert.Contains ("errorTitle BaseTextView \"SESSION EXPIRED\"", screen);
			Assert.Contains ("errorActionButton NormalButton \"LOG IN\"", screen);
			Assert.Contains ("errorContinueButton NormalButton \"CONTINUE\"", screen);

			// Continuing leaves the app on a new guest account, named the way POST /users/ names
			// them: guest- followed by eight hex digits from four random bytes.
			Assert.Equal ("", app.Run ("tap errorContinueButton"));
			screen = Screen (app);
			Assert.DoesNotContain ("errorMessage", screen);
			Assert.StartsWith ("guest-", User.CurrentUser.Username);
			Assert.Contains ("usernameValue BaseTextView \"" + User.CurrentUser.Username + "\"", screen);

			Assert.Equal ("", app.Run ("back"));
			LogIn (app, "anna", "anna1234");
			await StopServer ();
			await StartServer ();
			// This time the expiry is answered by logging in again, as ben. His German account
			// sends the app to Home in German.
			Assert.Equal ("", app.Run ("tap homeProfileButton", "tap errorActionButton"));
			Assert.StartsWith ("LoginActivity\n", Screen (app));
			Assert.Equal ("", app.Run ("tap registration_login_button", "type usernameTextField ben", "type passwordTextField ben12345", "tap loginButton"));
			screen = Screen (app);
			Assert.StartsWith ("HomeActivity\n", screen);
			Assert.Contains ("homeChangeLanguageButton Button \"DEUTSCH - ÄNDERN\"", screen);
			Assert.Equal ("ben", User.CurrentUser.Username);
		});

		[Fact]
		public Task J12_ViewTheProfile () => OnHome (async app => {
			// carla's stored profile is in French, so the profile shows French labels and values.
			LogIn (app, "carla", "carla123");
			Assert.Equal ("", app.Run ("tap homeProfileButton"));
			var screen = Screen (app);
			foreach (var line in new [] { "usernameValue BaseTextView \"carla\"", "ageValue BaseTextView \"1978\"", "languageValue BaseTextView \"Français\"",
				"nationalityValue BaseTextView \"Suisse\"", "zipValue BaseTextView \"1200\"", "emailValue BaseTextView \"carla@mail.example\"",
				"profileEditButton BaseButton \"Modifier le profil\"" })
				Assert.Contains (line, screen);
			Assert.DoesNotContain ("loginButton", screen);
		});

		[Fact]
		public Task J13_EditTheProfile () => OnHome (async app => {
			LogIn (app, "ben", "ben12345");
			// Changed on the server since the login: the profile reloads it, and the editing starts from it.
			Seeded ("ben").Zipcode = "6600";
			Assert.Equal ("", app.Run ("tap homeProfileButton", "tap profileEditButton"));
			var screen = Screen (app);
			Assert.Contains ("#10 \"Deutschland\" [selected]", screen);
			Assert.Contains ("profile_edit_zip BaseEditText \"6600\"", screen);
			Assert.Contains ("profile_edit_birthyear BaseEditText \"1990\"", screen);
			Assert.Contains ("#3 \"Deutsch\" [selected]", screen);

			// 0123 fails the server's pattern ^[1-9][0-9]{3}$ at its leading 0. The field error is
			// the server's text, while the summary line is in ben's German.
			Assert.Equal ("", app.Run ("type profile_edit_zip 0123", "tap profile_edit_button"));
			screen = Screen (app);
			Assert.Contains ("validationError BaseTextView \"Bitte überprüfe deine Angaben.\"", screen);
			Assert.Contains ("profile_edit_zip BaseEditText \"0123\" error=\"Enter a valid Swiss zip code.\"", screen);

			// Item 1 of each list gives CH and French, as the stored values show. A changed
			// language sends the app to Home in that language.
			Assert.Equal ("", app.Run ("type profile_edit_zip 8000", "item profile_edit_country 1", "item profile_edit_language 1", "tap profile_edit_button"));
			screen = Screen (app);
			Assert.StartsWith ("HomeActivity\n", screen);
			Assert.Contains ("homeChangeLanguageButton Button \"FRANÇAIS - MODIFIER\"", screen);
			var ben = Seeded ("ben");
			Assert.Equal (new [] { "CH", "8000", "1990", "fr" }, new [] { ben.Country, ben.Zipcode, ben.Birthyear, ben.Language });
		});

		// The rules the jobs rest on.

		[Fact]
		public void LoginViewModelChecksItsFields ()
		{
			using (new CoreScope ()) {
				var model = new LoginViewModel ();
				Assert.False (model.CanLogin);
				// Two characters are too few for a username, so the validator flags it and login
				// stays off.
				model.Username = "an";
				model.Password = "anna1234";
				Assert.False (model.CanLogin);
				Assert.False (model.UsernameValidator.IsValid);
				// The ! is not an allowed character.
				model.Username = "anna!";
				Assert.False (model.CanLogin);
				// The setter trims the surrounding spaces, which leaves a valid anna.
				model.Username = " anna ";
				Assert.Equal ("anna", model.Username);
				Assert.True (model.CanLogin);
			}
		}

		[Fact]
		public void AccountViewModelsCheckTheirFields ()
		{
			using (new CoreScope ()) {
				var create = new AccountCreationInfoViewModel { Username = "dora", Email = "dora@mail", Password = "dora1234" };
				Assert.False (create.IsMandoryInfosValid);
				create.Email = "dora@example.com";
				Assert.True (create.IsMandoryInfosValid);
				// do has only two letters and is too short.
				create.Username = "do";
				Assert.False (create.IsMandoryInfosValid);
			}
		}

		[Fact]
		public Task ProfileEditingSendsOnlyTheChangedFields () => OnHome (async app => {
			LogIn (app, "ben", "ben12345");
			var model = new ProfileEditingViewModel ();
			int saved = 0;
			model.OptionalInfosSaved += (s, e) => saved++;
			// Changed on the server behind the phone's back: a field sent needlessly would overwrite it.
			var ben = Seeded ("ben");
			ben.Birthyear = "1980";
			ben.Country = "FR";
			// A save with nothing changed still raises OptionalInfosSaved but leaves FR and 1980
			// on the server. Update applies only the fields present in the request, so any field
			// not sent keeps its stored value.
			model.UpdateAccountCommand.Execute (null);
			app.Host.Pump ();
			Assert.Equal (1, saved);
			Assert.Equal (new [] { "FR", "", "1980", "de" }, new [] { ben.Country, ben.Zipcode, ben.Birthyear, ben.Language });

			// Only the zip is changed, so only the zip reaches the server: FR and 1980 survive,
			// and the app's own user picks up 8000.
			model.AccountUpdateInfoViewModel.Zip = "8000";
			model.UpdateAccountCommand.Execute (null);
			app.Host.Pump ();
			Assert.Equal (2, saved);
			Assert.Equal (new [] { "FR", "8000", "1980", "de" }, new [] { ben.Country, ben.Zipcode, ben.Birthyear, ben.Language });
			Assert.Equal ("8000", User.CurrentUser.Zipcode);
		});

		[Fact]
		public Task FacebookErrorViewActionLinksFacebook () => OnHome (async app => {
			// The friends ranking asks a member without Facebook to link it.
			LogIn (app, "anna", "anna1234");
			Assert.Equal ("", app.Run ("tap include_home_first_tab_ranking", "item fragment_list_view 0", "tap buttonFilterFacebookFriends"));
			Assert.Contains ("errorLoginButton LoginButton \"CONTINUE WITH FACEBOOK\"", Screen (app));
			Assert.Equal ("", app.Run ("tap errorLoginButton"));
			Assert.DoesNotContain ("errorMessage", Screen (app));
			Assert.Equal (LoginManager.StandInToken, Seeded ("anna").FacebookToken);
		});
	}
}
