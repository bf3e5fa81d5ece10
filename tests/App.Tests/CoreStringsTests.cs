using System.Globalization;
using System.Resources;
using App.Core;
using Xunit;

namespace App.Tests
{
	[Collection ("Singletons")]
	public class CoreStringsTests
	{
		/// <summary>A current set with a blank connection title and nothing else.</summary>
		class Gaps : ResourceManager
		{
			public override string GetString (string name) { return name == "StatusMessageConnectionTitle" ? "" : null; }
		}

		[Fact]
		public void LocalizeFallsBackFromTheCurrentSetToEnglishToTheKey ()
		{
			using (new CoreScope ()) {
				CultureInfo.CurrentCulture = new CultureInfo ("fr-FR");
				Assert.Equal ("Pas de connexion", "StatusMessageConnectionTitle".Localize ());
				Assert.Equal ("NoSuchKey", "NoSuchKey".Localize ());

				CoreScope.Field (typeof (TogetherStrings), "_resourceManagerInstance").SetValue (null, new Gaps ());
				Assert.Equal ("No connection", "StatusMessageConnectionTitle".Localize ());
				Assert.Equal ("Session expired", "StatusMessageAuthorisationTitle".Localize ());
				Assert.Equal ("NoSuchKey", "NoSuchKey".Localize ());
			}
		}
	}
}
