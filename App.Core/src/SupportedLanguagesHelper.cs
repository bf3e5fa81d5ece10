/*
 * Adds IsRTL to ISupportedLanguages: an exact lookup in RightToLeftLanguages, so with "ar" listed,
 * "AR" gives false.
 */
using System;
using Ixsavik.Language;
using System.Linq;

namespace App.Core
{
	public static class SupportedLanguagesHelper
	{
		public static bool IsRTL (this ISupportedLanguages config, string lang)
		{
			return config.RightToLeftLanguages.Contains (lang);
		}
	}
}
