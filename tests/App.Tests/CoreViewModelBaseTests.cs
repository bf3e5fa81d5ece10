using System;
using System.Collections.Generic;
using System.Globalization;
using App.Core;
using App.Core.Comm;
using App.Core.Model;
using App.Core.RSSFeedItems;
using App.Core.ViewModel;
using Xunit;

namespace App.Tests
{
	[Collection ("Singletons")]
	public class CoreViewModelBaseTests
	{
		class Probe : ViewModelBase
		{
			public void Handle (Exception e) { HandleException (e); }
		}

		/// <summary>Action, title and the shown buttons (Action, Cancel, coNtinue, Facebook).</summary>
		static string Describe (StatusMessage m)
		{
			return m.ActionType + " " + m.Title + " " + (m.ShowAction ? "A" : "") + (m.ShowCancel ? "C" : "") + (m.ShowContinue ? "N" : "") + (m.ShowFacebook ? "F" : "");
		}

		[Fact]
		public void ExceptionsBecomeTheirStatusMessages ()
		{
			using (new CoreScope ()) {
				CultureInfo.CurrentCulture = new CultureInfo ("en-US");
				var cases = new Dictionary<Exception, string> {
					{ new ApiAuthorisationException ("401"), "LoginWithNewAccount SESSION EXPIRED AN" },
					{ new ApiOAuthException ("400"), "LoginWithNewAccount SESSION EXPIRED AN" },
					{ new ApiConnectionException ("0", null), "Retry NO CONNECTION A" },
					{ new ApiValidationException ("400", new List<ApiFieldValidationException> ()), "Retry SOMETHING WENT WRONG A" },
					{ new ApiFacebookAuthorisationException ("403"), "Facebook FACEBOOK LOGIN REQUIRED F" },
					{ new FacebookRequiredException (), "Facebook FACEBOOK LOGIN REQUIRED F" },
					{ new ApiDeleteBattleException ("404"), "Retry SOMETHING WENT WRONG AC" },
					{ new ApiException ("500"), "Retry SOMETHING WENT WRONG A" },
					{ new ProfileOptionalFieldRequiredException (), "Profile COMPLETE YOUR PROFILE A" },
					{ new RegistrationRequiredException (), "Login ACCOUNT REQUIRED AC" },
					{ new EmailInvalidException (), "Login INVALID EMAIL AC" },
					{ new AccountIncompleteException (), "Login ACCOUNT INCOMPLETE AC" },
					{ new RSSFeedItemsConnectionException ("dns", null), "Retry NO CONNECTION A" },
					{ new RSSFeedItemsParsingException ("xml", null), "Retry SOMETHING WENT WRONG A" },
				};
				var model = new Probe ();
				foreach (var c in cases) {
					model.Handle (c.Key);
					Assert.Equal (c.Value, Describe (model.ErrorMessage));
				}
				var shown = model.ErrorMessage;
				model.Handle (new InvalidOperationException ());
				Assert.Same (shown, model.ErrorMessage);
			}
		}
	}
}
