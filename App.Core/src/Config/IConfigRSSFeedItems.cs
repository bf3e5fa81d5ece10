/*
 * Read-only feed settings: news URLs and parsing modes, each in a string-keyed dictionary, plus
 * one video URL.
 */
using System.Collections.Generic;
using App.Core.RSSFeedItems;

namespace App.Core.Config
{
    public interface IConfigRSSFeedItems
    {
        Dictionary <string, string> NewsUrls { get; }

        Dictionary <string, RSSFeedItemParser.RSSFeedParsing> NewsParsingModes { get; }

        string TamaVideoUrl { get; }
    }
}
