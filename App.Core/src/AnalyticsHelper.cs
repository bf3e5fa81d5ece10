/*
 * Builds page-view paths and sends them through one shared NetMetrix tracker. Instance creates the
 * object lazily. Init fills in the tracker's fixed identity fields. The write-only Language
 * property stores a three-letter prefix, and SendView joins that prefix with up to three path
 * segments before tracking.
 */
using System;
using NetMetrix;

namespace App.Core
{
	public class AnalyticsHelper
	{
		private static AnalyticsHelper instance;

		private NetMetrix.Tracker _netMetrixTracker;

		private string _languageISOCode;

		private AnalyticsHelper ()
		{
			_netMetrixTracker = new NetMetrix.Tracker {
				CookieStore = new CookieStore(),
			};
		}

		public void Init()
		{
			_netMetrixTracker.Host = "wemfbox.ch";
			_netMetrixTracker.AppName = "together";
			_netMetrixTracker.OperatingSystem = "android";
			_netMetrixTracker.Version = "phone";
			_netMetrixTracker.Unit = "YOUR_NETMETRIX_UNIT";
			_netMetrixTracker.UserAgent = "Mozilla/5.0 (Linux; U; Android-phone)";
		}

		public string Language
		{ 
			set { 
				_languageISOCode = GetLanguageISOCode (value);
			}
		}

		/// <summary>
		/// Null or empty segments are skipped and the result is lower-cased; with Language set to
		/// "fr", SendView("News", "", "Detail") tracks "fre/news/detail".
		/// </summary>
		public void SendView (string nav1 = "", string nav2 = "", string name = "")
		{
			var url = _languageISOCode;
            if (!string.IsNullOrEmpty(nav1))
            {
                url += "/"+nav1;
            }
            if (!string.IsNullOrEmpty(nav2))
            {
                url += "/"+nav2;
            }
            if (!string.IsNullOrEmpty(name))
            {
                url += "/"+name;
            }

            _netMetrixTracker.Track (url.ToLower());
		}

		/// <summary>
		/// Any code not listed, including "en" and null, maps to "eng".
		/// </summary>
		string GetLanguageISOCode (string language)
		{
			switch (language) {
			case "de":
				return "ger";
			case "fr":
				return "fre";
			case "it":
				return "ita";
			case "ar":
				return "ara";
			case "es":
				return "spa";
			case "pt":
				return "por";
			default:
				return "eng";
			}
		}

		public static AnalyticsHelper Instance {
			get {
				if (instance == null)
					instance = new AnalyticsHelper ();

				return instance;
			}
		}
	}
}
