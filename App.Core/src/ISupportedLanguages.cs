/*
 * Exposes a string-to-string map of supported languages and a list of right-to-left language
 * entries.
 */
using System.Collections.Generic;

namespace App.Core
{
    public interface ISupportedLanguages
    {
        Dictionary<string, string> SupportedLanguages { get; }
        List<string> RightToLeftLanguages { get; }
    }
}
