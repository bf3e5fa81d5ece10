using System;
using App.Core.RSSFeedItems;
using Xunit;
using static App.Core.RSSFeedItems.RSSFeedItemParser;

namespace App.Tests
{
	public class CoreRSSFeedItemParserTests
	{
		static string Feed (params string [] items)
		{
			return "<?xml version=\"1.0\"?><rss version=\"2.0\"><channel><title>News</title><item>" + string.Join ("</item><item>", items) + "</item></channel></rss>";
		}

		/// <summary>
		/// Padding tests trimming, and the item holds every image layout so each parsing mode can
		/// pick its own.
		/// </summary>
		const string Full = " <title> Vote on Sunday </title><link>http://localhost/n/1</link><guid>n-1</guid><category>Politics</category>"
			+ "<pubDate>Tue, 02 Jan 2024 10:00:00 GMT</pubDate><enclosure url=\"http://localhost/e.jpg\" type=\"image/jpeg\"/>"
			+ "<image>http://localhost/plain.jpg</image><media><image size=\"small\">http://localhost/s.jpg</image><image size=\"big\">http://localhost/b.jpg</image></media>";

		[Fact]
		public void EachLayoutTakesItsOwnImage ()
		{
			// SwissInfo takes the enclosure url, Rts the big media image, Rsi the plain image, and
			// Srf none.
			Assert.Equal ("http://localhost/e.jpg", Parse (Feed (Full), RSSFeedParsing.SwissInfo) [0].Image);
			Assert.Equal ("http://localhost/b.jpg", Parse (Feed (Full), RSSFeedParsing.Rts) [0].Image);
			Assert.Equal ("http://localhost/plain.jpg", Parse (Feed (Full), RSSFeedParsing.Rsi) [0].Image);
			Assert.Null (Parse (Feed (Full), RSSFeedParsing.Srf) [0].Image);
			// Without a big image Rts gives no image rather than falling back to the small one.
			Assert.Null (Parse (Feed ("<title>t</title><image size=\"small\">s.jpg</image>"), RSSFeedParsing.Rts) [0].Image);
		}

		[Fact]
		public void ItemFieldsAreTrimmedAndMissingOnesNull ()
		{
			// The second item lacks most fields; an unreadable pubDate gives a null date rather
			// than an error.
			var items = Parse (Feed (Full, "<title>Only a title</title><pubDate>not a date</pubDate>"), RSSFeedParsing.Srf);
			Assert.Equal (2, items.Count);
			Assert.Equal ("Vote on Sunday", items [0].Title);
			Assert.Equal ("http://localhost/n/1", items [0].Link);
			Assert.Equal ("n-1", items [0].Guid);
			Assert.Equal ("Politics", items [0].Topic);
			// The GMT date is compared in UTC so the local time zone does not matter.
			Assert.Equal (new DateTime (2024, 1, 2, 10, 0, 0, DateTimeKind.Utc), items [0].Date.Value.ToUniversalTime ());
			Assert.Equal ("Only a title", items [1].Title);
			Assert.Null (items [1].Link);
			Assert.Null (items [1].Date);
		}

		[Fact]
		public void UnreadableFeedsAreParsingErrors ()
		{
			// Null input gives null, not an exception.
			Assert.Null (Parse (null, RSSFeedParsing.Rsi));
			// A SwissInfo item without enclosure, a non-RSS document and truncated XML all fail,
			// keeping the cause as the inner exception.
			foreach (var xml in new [] { Feed (Full, "<title>no enclosure</title>"), "<feed><entry/></feed>", "<rss><channel>" }) {
				var e = Assert.Throws<RSSFeedItemsParsingException> (() => Parse (xml, RSSFeedParsing.SwissInfo));
				Assert.NotNull (e.InnerException);
			}
		}
	}
}
