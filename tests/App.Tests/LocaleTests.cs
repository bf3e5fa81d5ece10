using System;
using System.Globalization;
using Ixsavik;
using Ixsavik.Language;
using Ixsavik.Storage;
using Xunit;

namespace App.Tests
{
	[Collection ("Singletons")]
	public class LocaleTests
	{
		class LanguageConfig : Config, IConfigLanguage
		{
			public static bool Force;
			public string DefaultLanguage { get { return "en"; } }
			public bool ForceDefaultLanguage { get { return Force; } }
			public string[] AllowedLanguages { get { return new [] { "en", "fr", "it" }; } }
		}

		/// <summary>A Locale as the app gets it at start, with this device language.</summary>
		static Locale Start (string deviceCulture)
		{
			CultureInfo.CurrentCulture = new CultureInfo (deviceCulture);
			return (Locale)Activator.CreateInstance (typeof (Locale), true);
		}

		static SingletonScope Scope (bool force)
		{
			var scope = new SingletonScope ();
			scope.Register (typeof (LanguageConfig));
			LanguageConfig.Force = force;
			return scope;
		}

		[Fact]
		public void ForcedDefaultWinsThenStoredChoiceThenAllowedDeviceLanguage ()
		{
			using (Scope (false)) {
				Assert.Equal ("it", Start ("it-IT").CultureInfo.Name);
				Assert.Equal ("en", Start ("ja-JP").CultureInfo.Name);
				new PreferenceStorage ().AddString ("Language", "fr");
				Assert.Equal ("fr", Start ("it-IT").CultureInfo.Name);
				LanguageConfig.Force = true;
				Assert.Equal ("en", Start ("it-IT").CultureInfo.Name);
				Assert.Equal ("fr", new PreferenceStorage ().GetString ("Language"));
			}
		}

		[Fact]
		public void ConfiguredLanguageIsKeptUntilRemoved ()
		{
			using (Scope (false)) {
				var locale = Start ("it-IT");
				var changes = 0;
				locale.LanguageChanged += (s, e) => changes++;
				locale.ConfigureLanguage ("ja");
				locale.ConfigureLanguage ("it");
				Assert.Equal ("it", locale.CultureInfo.Name);
				Assert.False (new PreferenceStorage ().Exists ("Language"));
				Assert.Equal (0, changes);

				locale.ConfigureLanguage ("fr");
				Assert.Equal ("fr", locale.CultureInfo.Name);
				Assert.Equal (1, changes);
				Assert.Equal ("fr", Start ("it-IT").CultureInfo.Name);

				locale.RemoveLanguageConfiguration ();
				Assert.Equal ("it", locale.CultureInfo.Name);
				Assert.Equal (2, changes);
				Assert.Equal ("it", Start ("it-IT").CultureInfo.Name);

				LanguageConfig.Force = true;
				locale.ConfigureLanguage ("fr");
				locale.RemoveLanguageConfiguration ();
				Assert.Equal ("en", locale.CultureInfo.Name);
				Assert.False (new PreferenceStorage ().Exists ("Language"));
				locale.RemoveLanguageConfiguration ();
				Assert.Equal (4, changes);
			}
		}
	}
}
