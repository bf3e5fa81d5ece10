/*
 * Looks up localized strings from embedded resources named by culture. Two ResourceManagers, one
 * for the current culture and one for the default language, are created on first use and cached.
 * Localize tries the first, then the second, then returns the key itself.
 */
using System;
using Ixsavik.Language;
using System.Resources;
using System.Globalization;

using App.Core;
using App.Core.Debug;

namespace App.Core
{
	public static class TogetherStrings
	{
		const string RESOURCE_FILE = "App.Core.Localization.TogetherStrings";

		private static ResourceManager _resourceManagerInstance;
		private static ResourceManager _defaultResourceManagerInstance;

		public static ResourceManager ResourceManagerInstance { 
			get {
				if (_resourceManagerInstance == null) {
					CultureInfo culture = Locale.Instance.CultureInfo;
					// The culture's string form is appended, so a culture named "fr" reads
					// App.Core.Localization.TogetherStrings_fr.
					_resourceManagerInstance = new ResourceManager (RESOURCE_FILE + "_" + culture, typeof(TogetherStrings).Assembly);
				}

				return _resourceManagerInstance;
			}
		}

		public static ResourceManager DefaultResourceManagerInstance { 
			get {
				if (_defaultResourceManagerInstance == null) {
					string culture = Locale.Instance.DefaultLanguage;
					_defaultResourceManagerInstance = new ResourceManager (RESOURCE_FILE + "_" + culture, typeof(TogetherStrings).Assembly);
				}

				return _defaultResourceManagerInstance;
			}
		}

		/// <summary>
		/// Call after the locale changes; otherwise the cached managers keep serving the old
		/// language.
		/// </summary>
		public static void ResetInstances ()
		{
			_resourceManagerInstance = null;
			_defaultResourceManagerInstance = null;
		}

		public static string Localize (this string key)
		{
			var result = ResourceManagerInstance.GetString (key);

			// An empty resource value counts as missing and also triggers the fallback.
			if (string.IsNullOrEmpty (result)) {
				Log.Console ("No strings found in resource file looking for " + key + " in " + Locale.Instance.CultureInfo , "Fallback to " + Locale.Instance.DefaultLanguage);

				result = DefaultResourceManagerInstance.GetString (key);

				if (string.IsNullOrEmpty (result)) {
					Log.Console ("No strings found in resource file when looking for " + key + " in " + Locale.Instance.DefaultLanguage);
					return key;
				}
			}

			return result;
		}
	}
}
