/*
 * Checks how Config.Instance resolves a module interface from the config class registered in a
 * SingletonScope. It fails before any registration, fails with the interface's name when the
 * registered class lacks that interface, and returns the registered object once a class
 * implementing it is registered.
 */
using System;
using Ixsavik;
using Ixsavik.Language;
using Xunit;

namespace App.Tests
{
	[Collection ("Singletons")]
	public class ConfigTests
	{
		public interface IOtherModule
		{
		}

		class PlainConfig : Config
		{
		}

		class ModulesConfig : Config, IConfigLanguage, IOtherModule
		{
			public string DefaultLanguage { get { return "en"; } }
			public bool ForceDefaultLanguage { get { return false; } }
			public string[] AllowedLanguages { get { return new [] { "en" }; } }
		}

		[Fact]
		public void InstanceNeedsARegisteredClassImplementingTheModuleInterface ()
		{
			using var scope = new SingletonScope ();
			Assert.Contains ("not been registered", Assert.Throws<Exception> (() => Config.Instance<IConfigLanguage> ()).Message);

			scope.Register (typeof (PlainConfig));
			Assert.Contains ("IConfigLanguage", Assert.Throws<Exception> (() => Config.Instance<IConfigLanguage> ()).Message);
			// ConfigTestModule is expected to throw on construction while only PlainConfig is
			// registered.
			Assert.Throws<Exception> (() => new ConfigTestModule ());

			scope.Register (typeof (ModulesConfig));
			var language = Config.Instance<IConfigLanguage> ();
			Assert.IsType<ModulesConfig> (language);
			// The one registered object serves both interfaces it implements, so the two lookups
			// return the same instance.
			Assert.Same (language, Config.Instance<IOtherModule> ());
		}
	}
}
