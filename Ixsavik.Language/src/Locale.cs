using Interfaces;
using Ixsavik.Storage;
using System;
using System.Globalization;
using Java.Util;

namespace Ixsavik.Language
{
    /// <summary>
    /// Singleton that picks the language once, in the constructor: forced default first, then the
    /// stored "Language" choice, then the device language.
    /// </summary>
    public class Locale : ILocale
    {
        private static Locale _instance;
        private PreferenceStorage _storage;

        /// <summary>
        /// Get the current instance.
        /// </summary>
        public static Locale Instance
        {
            get
            {
                if(_instance==null)
                {
                    _instance = new Locale();
                }
                return _instance;
            }
            protected set
            {
                _instance = value;
            }
        }

        /// <summary>
        /// Call when the language has changed.
        /// </summary>
        public event EventHandler LanguageChanged;
        private IConfigLanguage _config;
        private String _defaultLanguage;
        private CultureInfo _cultureInfo;

        /// <summary>
        /// Init, when no config - guess system language
        /// </summary>
        public void Init()
        {
        }

        private Locale()
        {
            _config = Config.Instance<IConfigLanguage>();
            _storage = new PreferenceStorage();
            _defaultLanguage = _config.DefaultLanguage;
            // Stored app language
            if (_config.ForceDefaultLanguage)
            {

                // A forced default wins even when a stored choice exists, but that choice stays
                // stored.
                SetCulture(_defaultLanguage);
            }
            else if (_storage.Exists("Language"))
            {
                // The stored value is not checked against AllowedLanguages here; in this class
                // only ConfigureLanguage writes it, after checking it.
                SetCulture(_storage.GetString("Language"));
            }
            else
            {
                SetDeviceLanguage();
            }
        }
        /// <summary>
        /// Set the current language based on user's system language.
        /// </summary>
        protected void SetDeviceLanguage()
        {        
            // Only the first two characters are compared, e.g. "en_US" becomes "en-US" and then
            // "en", so only two-letter allowed entries can match.
            var deviceLanguage = Java.Util.Locale.Default.ToString().Replace("_", "-");
            if (deviceLanguage.Length > 2)
                deviceLanguage = deviceLanguage.Remove(2);

            // Check if language is allowed:
            var found = false;
            foreach (String lang in _config.AllowedLanguages)
            {
                if (deviceLanguage == lang)
                {
                    SetCulture(deviceLanguage);
                    found = true;
                }
            }
            if (!found)
            {
                SetCulture(_config.DefaultLanguage);
            }
        }

        /// <summary>
        /// Set's application separate culture, not relevant for whole device
        /// </summary>
        /// <param name="lang">Lang.</param>
        protected void SetCulture(string lang)
        {
            var previous = _cultureInfo;
            // CultureInfo throws for an unknown name, and _cultureInfo then keeps its previous
            // value.
            _cultureInfo = new CultureInfo(lang);           
            //if cultureinfo is switched, 
            if (previous != null && previous.Name != lang)
            {
                if (LanguageChanged != null)
                    LanguageChanged(this, EventArgs.Empty);
            }

        }

        /// <summary>
        /// Return's the default language.
        /// </summary>
        /// <value>The name of the default language.</value>
        public string DefaultLanguage
        {
            get
            {
                return _defaultLanguage;
            }
            protected set
            {
                _defaultLanguage = value;
            }
        }

        /// <summary>
        /// Return's the current culture info.
        /// </summary>
        /// <value>The culture info.</value>
        public CultureInfo CultureInfo
        {
            get
            {
                return _cultureInfo;
            }
            protected set
            {
                _cultureInfo = value;
            }
        }
      
        /// <summary>
        /// Configure the language manually.
        /// Note: Invalid settings will be ignored.
        /// </summary>
        /// <param name="lang">Lang.ge.</param>
        public void ConfigureLanguage(string lang)
        {
            // If the requested language is already active, it is not stored. A language that is
            // not allowed is ignored without error.
            if (lang == _cultureInfo.Name)
                return;
            // Check if language is allowed:
            foreach (String l in _config.AllowedLanguages)
            {
                if (l == lang)
                {
                    SetCulture(lang);
                    // Stored only after SetCulture succeeds, so listeners run before the choice is
                    // saved.
                    _storage.AddString("Language", lang);
                    return;
                }
            }
        }

        /// <summary>
        /// Removes the language configuration.
        /// Forces the system to get languages from system again.
        /// </summary>
        public void RemoveLanguageConfiguration()
        {
            _storage.Remove("Language");
            if (_config.ForceDefaultLanguage)
            {
                SetCulture(_config.DefaultLanguage);
            }
            else
            {
                SetDeviceLanguage();
            }
        }

    }
}
