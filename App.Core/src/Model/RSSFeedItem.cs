/*
 * Downloads an RSS feed and turns it into a list of feed items.
 */
using App.Core.Comm;
using App.Core.RSSFeedItems;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using static App.Core.RSSFeedItems.RSSFeedItemParser;

namespace App.Core.Model
{
    public class RSSFeedItem

    {
        public string Guid { get; set; }

        public string Title { get; set; }

        public string Link { get; set; }

        public DateTime? Date { get; set; }

        public string Topic { get; set; }

        public string Image { get; set; }

        /// <summary>
        /// The whole feed is read as one string and handed to RSSFeedItemParser with the chosen
        /// parsing mode. Only a WebException is wrapped, into RSSFeedItemsConnectionException with
        /// the original as inner exception; parse errors and others pass through unchanged. The
        /// WebClient is disposed once download and parse are done.
        /// </summary>
        public static async Task<List<RSSFeedItem>> FetchAll(string url, RSSFeedParsing parsing)
        {
            try
            {
                using (WebClient client = new WebClient())
                {
                    // Download the string from the url
                    string txData = await client.DownloadStringTaskAsync(url);

                    return RSSFeedItemParser.Parse(txData, parsing);
                }
            }
            catch (WebException ex)
            {
                throw new RSSFeedItemsConnectionException(ex.Message, ex);
            }
        }
    }
}
