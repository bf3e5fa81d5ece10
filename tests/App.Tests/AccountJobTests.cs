using System;
using System.Linq;
using System.Threading.Tasks;
using Android.Runtime;
using Android.Support.V4.App;
using App.Core.Model;
using App.Core.ViewModel;
using App.Fragments;
using Ixsavik.DataValidation;
using Xamarin.Facebook.Login;
using Xunit;
using Xunit.Abstractions;

namespace App.Tests
{
	/// <summary>The account jobs (issue 8): log in, sign up, Facebook, sign-in errors, profile, each from the first start with English chosen.</summary>
	[Collection ("Singletons")]
	public class AccountJobTests
	{
		readonly ITestOutputHelper _out;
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
				await StopServer ();
			}
		}

		string Screen (HostSession app)
		{
			var s = app.Run ("screen");
			_out.WriteLine (s);
			return s;
		}

		static Server.User Seeded (string name) { return Server.Store.Users.Single (u => u.Username == name); }

		// Logs in on the profile page's login tab and goes back to Home.
		static void LogIn (HostSession app, string username, string password)
		{
			Assert.Equal ("", app.Run ("tap homeProfileButton", "tap registration_login_button", "type usernameTextField " + username,
				"type passwordTextField " + password, "tap loginButton", "back"));
		}

		[Fact]
		public Task J8_LogInWithUsernameAndPassword () => OnHome (async app => {
			Assert.Equal ("", app.Run ("tap homeProfileButton", "tap registration_login_button", "type usernameTextField anna", "type passwordTextField", "tap loginButton"));
			Assert.Contains ("passwordTextField BaseEditText error=\"", Screen (app));

			Assert.Equal ("", app.Run ("type passwordTextField anna12", "tap loginButton"));
			Assert.Contains ("loginErrorLabel BaseTextView \"Wrong username or password.\"", Screen (app));

			Assert.Equal ("", app.Run ("tap forgotPasswordButton"));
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
			Assert.Equal ("", app.Run ("tap homeProfileButton", "type usernameTextField ben", "type emailTextField dora@mail",
				"type passwordTextField dora1234", "tap signupButton"));
			Assert.Contains ("emailTextField BaseEditText \"dora@mail\" error=\"Please enter a valid email address.\"", Screen (app));

			Assert.Equal ("", app.Run ("type emailTextField dora@example.com", "tap signupButton"));
			Assert.Contains ("usernameTextField BaseEditText \"ben\" error=\"A user with that username already exists.\"", Screen (app));

			Assert.Equal ("", app.Run ("type usernameTextField dora", "tap signupButton"));
			Assert.Contains ("optionInfosSaveButton Button \"Continue\"", Screen (app));

			Assert.Equal ("", app.Run ("item countrySpinner 1", "type zipTextField 3000", "type birthYearTextField 1995", "tap optionInfosSaveButton"));
			Assert.Contains ("activate_account_text1 BaseTextView \"We have sent an email to dora@example.com.\"", Screen (app));

			Assert.Equal ("", app.Run ("tap start_button"));
			Assert.Contains ("usernameValue BaseTextView \"dora\"", Screen (app));
			var dora = Seeded ("dora");
			Assert.Equal (new [] { "dora@example.com", "dora1234", "CH", "3000", "1995", "en" }, new [] { dora.Email, dora.Password, dora.Country, dora.Zipcode, dora.Birthyear, dora.Language });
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
			await StopServer ();
			await StartServer ();
			Assert.Equal ("", app.Run ("tap homeProfileButton"));
			var screen = Screen (app);
			Assert.Contains ("errorTitle BaseTextView \"SESSION EXPIRED\"", screen);
			Assert.Contains ("errorActionButton NormalButton \"LOG IN\"", screen);
			Assert.Contains ("errorContinueButton NormalButton \"CONTINUE\"", screen);

			Assert.Equal ("", app.Run ("tap errorContinueButton"));
			screen = Screen (app);
			Assert.DoesNotContain ("errorMessage", screen);
			Assert.StartsWith ("guest-", User.CurrentUser.Username);
			Assert.Contains ("usernameValue BaseTextView \"" + User.CurrentUser.Username + "\"", screen);

			Assert.Equal ("", app.Run ("back"));
			LogIn (app, "anna", "anna1234");
			await StopServer ();
			await StartServer ();
			Assert.Equal ("", app.Run ("tap homeProfileButton", "tap errorActionButton"));
			Assert.StartsWith ("LoginActivity\n", Screen (app));
			Assert.Equal ("", app.Run ("tap registration_login_button", "type usernameTextField ben", "type passwordTextField ben12345", "tap loginButton"));
			screen = Screen (app);
			Assert.StartsWith ("ProfileActivity\n", screen);
			Assert.Contains ("usernameValue BaseTextView \"ben\"", screen);
		});

		[Fact]
		public Task J12_ViewTheProfile () => OnHome (async app => {
			LogIn (app, "carla", "carla123");
			Assert.Equal ("", app.Run ("tap homeProfileButton"));
			var screen = Screen (app);
			foreach (var line in new [] { "usernameValue BaseTextView \"carla\"", "ageValue BaseTextView \"1978\"", "languageValue BaseTextView \"Français\"",
				"nationalityValue BaseTextView \"Switzerland\"", "zipValue BaseTextView \"1200\"", "emailValue BaseTextView \"carla@mail.example\"",
				"profileEditButton BaseButton \"Edit profile\"" })
				Assert.Contains (line, screen);
			Assert.DoesNotContain ("loginButton", screen);
		});

		[Fact]
		public Task J13_EditTheProfile () => OnHome (async app => {
			LogIn (app, "ben", "ben12345");
			Assert.Equal ("", app.Run ("tap homeProfileButton", "tap profileEditButton"));
			var screen = Screen (app);
			Assert.Contains ("#16 \"Germany\" [selected]", screen);
			Assert.Contains ("profile_edit_birthyear BaseEditText \"1990\"", screen);
			Assert.Contains ("#3 \"Deutsch\" [selected]", screen);

			Assert.Equal ("", app.Run ("type profile_edit_zip 0123", "tap profile_edit_button"));
			screen = Screen (app);
			Assert.Contains ("validationError BaseTextView \"Please check your entries.\"", screen);
			Assert.Contains ("profile_edit_zip BaseEditText \"0123\" error=\"Enter a valid Swiss zip code.\"", screen);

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
				model.Username = "an";
				model.Password = "anna1234";
				Assert.False (model.CanLogin);
				Assert.False (model.UsernameValidator.IsValid);
				model.Username = "anna!";
				Assert.False (model.CanLogin);
				model.Username = " anna ";
				Assert.Equal ("anna", model.Username);
				Assert.True (model.CanLogin);
				model.Password = "12345";
				Assert.False (model.CanLogin);
				Assert.False (model.PasswordValidator.IsValid);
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
				create.Password = "abc";
				Assert.False (create.IsMandoryInfosValid);
				create.Password = "dora1234";
				create.Username = "do";
				Assert.False (create.IsMandoryInfosValid);

				var update = new AccountUpdateInfoViewModel ();
				foreach (var (zip, year) in new [] { (create.ZipValidator, create.BirthyearValidator), (update.ZipValidator, update.BirthyearValidator) })
					foreach (var (validator, input, valid) in new [] { (zip, "3000", true), (zip, "30", false), (zip, "30a0", false),
						(year, "1985", true), (year, "1800", false), (year, "85", false) }) {
						validator.Input = input;
						((SyntaxValidator)validator).Evaluate ();
						Assert.True (valid == validator.IsValid, input);
					}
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
			model.UpdateAccountCommand.Execute (null);
			app.Host.Pump ();
			Assert.Equal (1, saved);
			Assert.Equal (new [] { "FR", "", "1980", "de" }, new [] { ben.Country, ben.Zipcode, ben.Birthyear, ben.Language });

			model.AccountUpdateInfoViewModel.Zip = "8000";
			model.UpdateAccountCommand.Execute (null);
			app.Host.Pump ();
			Assert.Equal (2, saved);
			Assert.Equal (new [] { "FR", "8000", "1980", "de" }, new [] { ben.Country, ben.Zipcode, ben.Birthyear, ben.Language });
			Assert.Equal ("8000", User.CurrentUser.Zipcode);
		});

		[Fact]
		public Task ErrorViewActionsRunTheirCommands () => OnHome (async app => {
			// Edit profile: nothing in the app raises it yet, so the profile screen is given the message.
			LogIn (app, "anna", "anna1234");
			Assert.Equal ("", app.Run ("tap homeProfileButton"));
			var profile = (ProfileFragment)((FragmentActivity)Platform.CurrentActivity).SupportFragmentManager.Fragments.Single ();
			profile.ProfileViewModel.ErrorMessage = new StatusMessage { ActionType = StatusMessage.Type.Profile, ActionLabel = "EDIT" };
			app.Host.Pump ();
			Assert.Equal ("", app.Run ("tap errorActionButton"));
			Assert.StartsWith ("ProfileEditingActivity\n", Screen (app));

			// Facebook: the friends ranking asks a member without Facebook to link it.
			Assert.Equal ("", app.Run ("back", "back", "tap include_home_first_tab_ranking", "item fragment_list_view 0", "tap buttonFilterFacebookFriends"));
			Assert.Contains ("errorLoginButton LoginButton \"CONTINUE WITH FACEBOOK\"", Screen (app));
			Assert.Equal ("", app.Run ("tap errorLoginButton"));
			Assert.DoesNotContain ("errorMessage", Screen (app));
			Assert.Equal (LoginManager.StandInToken, Seeded ("anna").FacebookToken);
		});
	}
}
