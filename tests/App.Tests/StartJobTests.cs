/*
 * Drives the app end to end through HostSession against the test server. A first start shows
 * language selection, choosing item 3 (Deutsch) leads to a German Home screen, and a second Start
 * in the same session goes straight to Home with German kept. The Singletons collection keeps this
 * test from running beside others that change process-wide state.
 */
using System.Threading.Tasks;
using Xunit;

namespace App.Tests
{
	[Collection ("Singletons")]
	public class StartJobTests
	{
		[Fact]
		public Task FirstStartAsksForTheLanguageThenHomeShowsItAndTheNextStartGoesStraightHome () => HostSession.WithServer (() => {
			using (var app = new HostSession ("en-US")) {
				Assert.Equal ("", app.Start ());
				var screen = app.Run ("screen");
				Assert.StartsWith ("SelectLanguageActivity\n", screen);
				Assert.Contains ("SelectLanguagePrompt BaseTextView \"CHOOSE YOUR LANGUAGE\"", screen);
				Assert.Contains ("#0 \"English\" [selected]", screen);
				Assert.Contains ("#3 \"Deutsch\"", screen);

				Assert.Equal ("", app.Run ("item LanguageSpinner 3", "tap SubmitLanguage"));
				screen = app.Run ("screen");
				Assert.StartsWith ("HomeActivity\n", screen);
				Assert.Contains ("homeFirstTabButton BaseButton \"SPIELEN\"", screen);
				Assert.Contains ("homeChangeLanguageButton Button \"DEUTSCH - ÄNDERN\"", screen);
				foreach (var button in new [] { "SOLO-QUIZ", "DUELL", "FAVORITEN", "MITMACHEN", "RANGLISTE" })
					Assert.Contains ("titleTextView BaseTextView \"" + button + "\"", screen);

				Assert.Equal ("", app.Run ("tap homeSecondTabButton"));
				screen = app.Run ("screen");
				Assert.Contains ("fragment_home_second_buttons_news HomeButton\n", screen);
				Assert.DoesNotContain ("include_home_first_tab_topic_quiz", screen);

				// Starting again in the same session stands for a relaunch; the saved language
				// must skip the selection screen.
				Assert.Equal ("", app.Start ());
				screen = app.Run ("screen");
				Assert.StartsWith ("HomeActivity\n", screen);
				Assert.Contains ("homeChangeLanguageButton Button \"DEUTSCH - ÄNDERN\"", screen);
				Assert.Contains ("titleTextView BaseTextView \"SOLO-QUIZ\"", screen);
			}
			return Task.CompletedTask;
		});
	}
}
