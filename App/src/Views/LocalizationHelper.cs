using App.Core;
using Ixsavik.Language;

namespace App.Views
{
	/// <summary>
	/// Text direction and the images that differ by language. Without a language the current one
	/// is used; languages without their own images get the English ones.
	/// </summary>
	public static class LocalizationHelper
	{
		public static bool IsRTL(string languageCode = null)
		{
			return Ixsavik.Config.Instance<ISupportedLanguages>().IsRTL(languageCode ?? CurrentLanguage);
		}

		public static int GetLogoImageResourceId(string languageCode)
		{
			return ForLanguage(languageCode, Resource.Drawable.logo_de, Resource.Drawable.logo_fr, Resource.Drawable.logo_it, Resource.Drawable.logo_en);
		}

		public static int GetBUImageResourceId(string languageCode)
		{
			return ForLanguage(languageCode, Resource.Drawable.bu_logo_de, Resource.Drawable.bu_logo_fr, Resource.Drawable.bu_logo_it, Resource.Drawable.bu_logo_en);
		}

		public static int GetNewTopicImageResourceId()
		{
			return ForLanguage(CurrentLanguage, Resource.Drawable.new_topic_de, Resource.Drawable.new_topic_fr, Resource.Drawable.new_topic_it, Resource.Drawable.new_topic_en);
		}

		static string CurrentLanguage
		{
			get { return Locale.Instance.CultureInfo.Name; }
		}

		static int ForLanguage(string languageCode, int de, int fr, int it, int other)
		{
			switch (languageCode)
			{
			case "de":
				return de;
			case "fr":
				return fr;
			case "it":
				return it;
			default:
				return other;
			}
		}
	}
}
