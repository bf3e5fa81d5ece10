/*
 * Checks SyntaxValidator and PasswordValidator through Input, IsValid and ViolationsMessages,
 * including which rule messages appear and in what order. One test binds the dispatcher to the
 * main looper, which is why the class joins the Singletons collection.
 */
using System.Collections.Generic;
using Android.OS;
using Ixsavik.DataValidation;
using Ixsavik.Threading;
using Xunit;

namespace App.Tests
{
	[Collection ("Singletons")]
	public class ValidationTests
	{
		[Fact]
		public void SyntaxValidatorListsFailedRulesInOrder ()
		{
			// As the app checks a birth year: digits, four characters, a 19xx/20xx year, may be empty.
			var v = new SyntaxValidator { CanBeEmpty = true };
			v.AddRule (new SyntaxRule (SyntaxRule.NUMERIC, "digits"));
			v.AddRule (new SyntaxRule (SyntaxRule.LENGTH_4, "four"));
			var year = new SyntaxRule (SyntaxRule.VALID_YEAR, "year");
			v.AddRule (year);
			// year is added twice, yet "year" appears once below, so a duplicate rule is expected
			// to be listed only once.
			v.AddRule (year);
			// A rule with a null pattern; its message shows for none of the inputs below.
			v.AddRule (new SyntaxRule (null, "never"));
			// With no Input set yet, the validator is invalid but lists no messages, even though
			// CanBeEmpty is true.
			Assert.False (v.IsValid);
			Assert.Empty (v.ViolationsMessages);

			v.Input = "19a";
			Assert.Equal (new [] { "digits", "four", "year" }, v.ViolationsMessages);
			Assert.False (v.IsValid);
			v.Input = "1850";
			// 1850 passes NUMERIC and LENGTH_4 but fails VALID_YEAR.
			Assert.Equal (new [] { "year" }, v.ViolationsMessages);
			v.Input = "1985";
			Assert.True (v.IsValid);
			Assert.Empty (v.ViolationsMessages);
			v.Input = "";
			Assert.True (v.IsValid);

			v.CanBeEmpty = false;
			// Input moves away from "" and back, so the validator sees a change and evaluates
			// again with CanBeEmpty now false.
			v.Input = null;
			v.Input = "";
			Assert.False (v.IsValid);
			v.Input = "2001";
			// Adding a rule takes effect at once: 2001 passes the year rules and fails only ^1.
			v.AddRule (new SyntaxRule ("^1", "starts with 1"));
			Assert.Equal (new [] { "starts with 1" }, v.ViolationsMessages);
			Assert.False (v.IsValid);
		}

		[Fact]
		public void ChangedRuleIsEvaluatedAgainOnTheMainThread ()
		{
			MainThreadHelper.Dispatcher.Owner = new Handler (Looper.MainLooper);
			var rule = new SyntaxRule (SyntaxRule.LENGTH_3_TO_30, "length");
			var v = new SyntaxValidator { Input = "ab" };
			v.AddRule (rule);
			Assert.False (v.IsValid);

			// Changing a rule's Pattern does not update the validator at once; the new result
			// appears only after RunUntilIdle drains the main looper.
			rule.Pattern = SyntaxRule.NON_EMPTY;
			Assert.False (v.IsValid);
			Looper.MainLooper.RunUntilIdle ();
			Assert.True (v.IsValid);
			var raised = new List<string> ();
			v.PropertyChanged += (sender, e) => raised.Add (e.PropertyName);
			rule.Pattern = SyntaxRule.LENGTH_6_TO_30;
			Looper.MainLooper.RunUntilIdle ();
			Assert.Equal (new [] { "length" }, v.ViolationsMessages);
			// ViolationsMessages is raised before IsValid.
			Assert.Equal (new [] { "ViolationsMessages", "IsValid" }, raised);
		}

		[Fact]
		public void PasswordNeedsSixToThirtyCharactersAndTheMinimalStrength ()
		{
			var p = new PasswordValidator ("short");
			Assert.False (p.IsValid);
			p.Input = "abcde";
			Assert.Equal (new [] { "short" }, p.ViolationsMessages);
			p.Input = new string ('a', 31);
			Assert.False (p.IsValid);
			p.Input = "abcdef";
			Assert.True (p.IsValid);
			Assert.Empty (p.ViolationsMessages);

			var strict = new PasswordValidator ("short") { MinimalStrength = PasswordStrength.Optimal };
			// Evaluate with no Input set gives no messages.
			strict.Evaluate ();
			Assert.Empty (strict.ViolationsMessages);
			strict.Input = "abc";
			// "abc" fails both length and strength, and the validator's own message comes before
			// the strength message.
			Assert.Equal (new [] { "short", "password is too weak" }, strict.ViolationsMessages);
			strict.Input = "abcdef";
			Assert.Equal (new [] { "password is too weak" }, strict.ViolationsMessages);
			Assert.False (strict.IsValid);
		}
	}
}
