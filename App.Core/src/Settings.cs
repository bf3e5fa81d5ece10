using System;
using System.Collections.Generic;
using Ixsavik.Language;
using System.Linq;
using App.Core.RSSFeedItems;
using App.Core.Config;
using App.Core.Comm;
using App.Core.Notification;
using Ixsavik;
using Ixsavik.Storage;
using System.IO;
using Ixsavik.Platform;

namespace App.Core {
    /// <summary>
    /// Central app configuration. Per-environment values switch on CurrentProfile, and any profile
    /// other than Stage or Development gets the default branch.
    /// </summary>
    public class Settings : Ixsavik.Config, IConfigSQLiteManager, IConfigLanguage, IConfigApi, IConfigQuiz, IConfigNotification,  IConfigSearch, ISupportedLanguages, IConfigRSSFeedItems, IConfigAbout {
        public Settings() {
#if DEBUG
            CurrentProfile = Profile.Development;
#endif
        }

        /// <summary>
        /// Builds a new dictionary on every read. Keys are language codes and should stay in step
        /// with NewsParsingModes and the values of SupportedLanguages.
        /// </summary>
        public Dictionary<string, string> NewsUrls {
            get{
                if (CurrentProfile == Profile.Development)
                    return SupportedLanguages.Values.ToDictionary(lang => lang, lang => BaseUrl + "rss/" + lang + "/");
                return new Dictionary<string, string>()
                {
                    {"en", "http://www.swissinfo.ch/service/eng/rssxml/latest-news/rss"},
                    {"fr", "http://www.rts.ch/info/toute-info/?format=rss/news"},
                    {"it", "http://www.rsi.ch/news/svizzera/?f=rss"},
                    {"de", "http://www.srf.ch/news/bnf/rss/1890"},
                    {"ar", "http://www.swissinfo.ch/service/ara/rssxml/top-news/rss"},
                    {"pt", "http://www.swissinfo.ch/service/por/rssxml/su%C3%AD%C3%A7a-em-breve/rss"},
                    {"es", "http://www.swissinfo.ch/service/spa/rssxml/suiza-en-breve/rss"}
                };
            }
        }

        /// <summary>
        /// Every key in NewsUrls needs an entry here so its feed is parsed with the matching
        /// layout. Several languages share the SwissInfo layout.
        /// </summary>
        public Dictionary<string, RSSFeedItemParser.RSSFeedParsing> NewsParsingModes {
            get {
                return new Dictionary<string, RSSFeedItemParser.RSSFeedParsing>() {
                    { "en", RSSFeedItemParser.RSSFeedParsing.SwissInfo},
                    { "fr", RSSFeedItemParser.RSSFeedParsing.Rts},
                    { "it", RSSFeedItemParser.RSSFeedParsing.Rsi},
                    { "de", RSSFeedItemParser.RSSFeedParsing.Srf},
                    { "ar", RSSFeedItemParser.RSSFeedParsing.SwissInfo},
                    { "pt", RSSFeedItemParser.RSSFeedParsing.SwissInfo},
                    { "es", RSSFeedItemParser.RSSFeedParsing.SwissInfo}
                };
            }
        }

        public string TamaVideoUrl {
            get {
                if (CurrentProfile == Profile.Development)
                    return BaseUrl + "rss/tama/";
                return "https://www.swissinfo.ch/service/eng/rssxml/vlog-tama/rss";
            }
        }

        public string DatabasePath {
            get {
                // The database file sits in the platform folder, so it survives as long as that
                // folder does.
                return Path.Combine(Ixsavik.Platform.Environment.SpecialFolder, "App.db3");
            }
        }

        public bool StoreDateTimeAsTicks {
            get {
                return false;
            }
        }

        /// <summary>
        /// Keys are the display names, each written in its own language. Values are the codes used
        /// everywhere else.
        /// </summary>
        private Dictionary<string, string> _supportedLanguages = new Dictionary<string, string>() {
            { "English", "en" },
            { "Français", "fr" },
            { "Italiano", "it" },
            { "Deutsch", "de" },
            { "العربية", "ar" },
            { "Português", "pt" },
            { "Español", "es" }
        };

        /// <summary>
        /// The list IsRTL checks. A code must match exactly to count as right-to-left.
        /// </summary>
        private List<string> _rightToLeftLanguages = new List<string>(new[] { "ar" });

        #region ISupportedLanguages implementation
        public Dictionary<string, string> SupportedLanguages {
            get {
                return _supportedLanguages;
            }
        }

        public List<string> RightToLeftLanguages {
            get {
                return _rightToLeftLanguages;
            }
        }

        public string DefaultLanguage {
            get {
                return "en";
            }
        }

        public bool ForceDefaultLanguage {
            get {
                return false;
            }
        }

        /// <summary>
        /// Built from the codes in _supportedLanguages on every read, so adding a language there
        /// also allows it here.
        /// </summary>
        public string[] AllowedLanguages {
            get {
                return SupportedLanguages.Values.ToArray();
            }
        }
        #endregion

        #region

        public string BaseUrl {
            get {
                // Only Stage and Development have their own hosts. Every other profile goes to the
                // production host.
                switch (CurrentProfile) {
                    case Profile.Stage:
                        return "https://www.stage.backend.example/";
                    case Profile.Development:
                        return "http://localhost:8000/";
                    default:
                        return "https://www.backend.example/";
                }
            }
        }

        public string ApiUri {
            get {
                return "api/v1/";
            }
        }

        public string OAuthUri {
            get {
                return "o/token/";
            }
        }

        public string OAuthFacebookUri {
            get {
                return "o/convert-token/";
            }
        }

        /// <summary>
        /// Client id and secret must come from the same profile branch, or token requests will pair
        /// mismatched credentials.
        /// </summary>
        public string ClientId {
            get {
                switch (CurrentProfile) {
                    case Profile.Stage:
                        return "YOUR_STAGE_CLIENT_ID";
                    case Profile.Development:
                        return "YOUR_LOCAL_CLIENT_ID";
                    default:
                        return "YOUR_CLIENT_ID";
                }
            }
        }

        public string ClientSecret {
            get {
                switch (CurrentProfile) {
                    case Profile.Stage:
                        return "YOUR_STAGE_CLIENT_SECRET";
                    case Profile.Development:
                        return "YOUR_LOCAL_CLIENT_SECRET";
                    default:
                        return "YOUR_CLIENT_SECRET";
                }
            }
        }

        public string StaticBackendUrl {
            get {
                switch (CurrentProfile) {
                    case Profile.Stage:
                        return "https://static.stage.backend.example/";
                    case Profile.Development:
                        return "http://localhost:8000/static/";
                    default:
                        return "https://static.backend.example/";
                }
            }
        }

        public string ContributeUrl {
            get {
                return BaseUrl + "{0}/#contribute";
            }
        }

        /// <summary>
        /// Same {0} slot as ContributeUrl, placed before the page path.
        /// </summary>
        public string UsefulLinksUrl {
            get {
                return BaseUrl + "{0}/page/links/";
            }
        }

        public string FacebookUrl {
            get {
                return "https://www.facebook.com/swissinfo/posts/10155029106973497";
            }
        }
        #endregion

        #region IConfigQuiz implementation
        /// <summary>
        /// Plain numbers exposed through IConfigQuiz. Their units and how SuccessBound is compared
        /// are set by whatever reads them.
        /// </summary>
        public int Countdown {
            get {
                return 60;
            }
        }

        public int SuccessBound {
            get {
                return 55;
            }
        }

        public int FeedbackTextListSize {
            get {
                return 8;
            }
        }
        #endregion

        /// <summary>
        /// Read through IConfigNotification by NotificationManager.RegisterPushToken, so the
        /// profile must be final before that call.
        /// </summary>
        public string OneSignalAppId {
            get {
                switch (CurrentProfile) {
                    case Profile.Stage:
                        return "YOUR_STAGE_ONESIGNAL_APP_ID";
                    case Profile.Development:
                        return "YOUR_LOCAL_ONESIGNAL_APP_ID";
                    default:
                        return "YOUR_ONESIGNAL_APP_ID";
                }
            }
        }

        public string OneSignalGoogleProjectId {
            get {
                switch (CurrentProfile) {
                    case Profile.Stage:
                        return "YOUR_STAGE_GOOGLE_PROJECT_ID";
                    case Profile.Development:
                        return "YOUR_LOCAL_GOOGLE_PROJECT_ID";
                    default:
                        return "YOUR_GOOGLE_PROJECT_ID";
                }
            }
        }

        public int PageSize {
            get {
                return 10;
            }
        }

        public string CaldezoContactEmail {
            get {
                return "contact@support.example";
            }
        }
    }
}
