/*
 * Implements ILocaleHelper by handing each string to the TogetherStrings.Localize lookup.
 */
namespace App.Core
{
	public class DefaultLocaleHelper : ILocaleHelper
	{
		public string Localize (string s)
		{
			return s.Localize ();
		}
	}
}
