/*
 * Checks how BaseStyles.GetSchema turns a "primary-secondary" colour name string into a scheme.
 * Names match without regard to case, the tertiary colour is derived from the pair, and dark or
 * light text is chosen per background. Strings it cannot read give the home scheme object.
 */
using App.Core.Styles;
using Xunit;

namespace App.Tests
{
	public class CoreBaseStylesTests
	{
		/// <summary>
		/// Formats a colour as "R,G,B" so an expected colour compares as one string.
		/// </summary>
		static string Rgb (Color c)
		{
			return c.R + "," + c.G + "," + c.B;
		}

		[Fact]
		public void SchemeStringPicksPrimarySecondaryAndTheirTertiary ()
		{
			var s = BaseStyles.GetSchema ("red-yellow");
			Assert.Equal (new [] { ColorName.Red, ColorName.Yellow, ColorName.Blue }, new [] { s.PrimaryName, s.SecondaryName, s.TertiaryName });
			Assert.Equal ("241,105,103", Rgb (s.ColorBackground));
			Assert.Equal ("244,177,58", Rgb (s.ColorButtonBackground));
			Assert.Equal ("115,183,206", Rgb (s.ColorTertiaryButtonBackground));
			Assert.Equal ("74,74,74", Rgb (s.ColorButtonText));
			Assert.True (s.IsButtonDarkText ());
			Assert.False (s.IsDarkText ());

			s = BaseStyles.GetSchema ("BEIGE-Green");
			Assert.Equal (new [] { ColorName.Beige, ColorName.Green, ColorName.Yellow }, new [] { s.PrimaryName, s.SecondaryName, s.TertiaryName });
			Assert.Equal ("74,74,74", Rgb (s.ColorText));
			Assert.True (s.IsTertiaryButtonDarkText ());
			Assert.True (s.IsDarkText ());
		}

		[Fact]
		public void UnreadableSchemeStringsGiveTheHomeScheme ()
		{
			var home = BaseStyles.GetHomeSchema ();
			Assert.Equal (new [] { ColorName.Blue, ColorName.Green, ColorName.Red }, new [] { home.PrimaryName, home.SecondaryName, home.TertiaryName });
			// Null, empty, one name, three names, a missing second name and an unknown colour name
			// all return the very same home instance.
			foreach (var name in new [] { null, "", "red", "red-yellow-blue", "red-", "purple-green" })
				Assert.Same (home, BaseStyles.GetSchema (name));
		}
	}
}
