namespace Ixsavik.Language
{
    /// <summary>
    /// Configuration for locale.
    /// </summary>
    public interface IConfigLanguage
    {
        /// <summary>
        /// Passed straight to CultureInfo, so it must be a culture name that CultureInfo accepts.
        /// </summary>
        string DefaultLanguage { get; }

        /// <summary>
        /// Force default language even when user has other system language.
        /// </summary>
        /// <value><c>true</c> if force default language; otherwise, <c>false</c>.</value>
        bool ForceDefaultLanguage { get; }

        /// <summary>
        /// Gets the allowed languages.
        /// </summary>
        /// <value>The allowed languages.</value>
        string[] AllowedLanguages { get; }
    }
}
