/*
 * Parses RSS XML into lists of RSSFeedItem. Parse walks rss/channel/item and maps each item with
 * the layout chosen by the RSSFeedParsing value. ParseSrf reads the common fields, and the other
 * layouts call it and then add an image. The XmlParserHelper extensions turn missing elements and
 * unparsable dates into null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Core.Model;
using System.Xml.Linq;

namespace App.Core.RSSFeedItems
{
	public static class RSSFeedItemParser
	{
        public enum RSSFeedParsing
		{
			SwissInfo,
			Rts,
			Rsi,
			Srf
		};

		static readonly XName RssElement = XName.Get ("rss", "");
		static readonly XName ChannelElement = XName.Get ("channel", "");
		static readonly XName ItemElement = XName.Get ("item", "");

        /// <summary>
        /// Null input gives null. Any failure, such as malformed XML, a missing rss or channel
        /// element, or an error inside one item, is wrapped in RSSFeedItemsParsingException; ToList
        /// runs inside the try, so item errors are caught too. An unknown enum value falls back to
        /// the SwissInfo layout.
        /// </summary>
        public static List<RSSFeedItem> Parse (string xml, RSSFeedParsing parsing)
		{
			if (xml == null)
				return null;

			try {
				var entries = XDocument.Parse (xml)
                    .Element (RssElement)
                    .Element (ChannelElement)
                    .Elements(ItemElement);

				switch (parsing) {
				case RSSFeedParsing.SwissInfo:
					return entries.Select(ParseSwissinfo).ToList();
				case RSSFeedParsing.Rts:
					return entries.Select(ParseRts).ToList();
				case RSSFeedParsing.Rsi:
					return entries.Select(ParseRsi).ToList();
				case RSSFeedParsing.Srf:
					return entries.Select(ParseSrf).ToList();
				default:
					return entries.Select(ParseSwissinfo).ToList();
				}
			} catch (Exception ex) {
				throw new RSSFeedItemsParsingException (ex.Message, ex);
			}
		}

        /// <summary>
        /// The image is the url attribute of the enclosure element; an item without one throws, and
        /// that fails the whole parse.
        /// </summary>
        private static RSSFeedItem ParseSwissinfo (XElement entry)
		{
            var result = ParseSrf(entry);
			var enclosureName = XName.Get ("enclosure", "");
            result.Image = entry.Element(enclosureName).Attribute("url").Value;
			return result;
		}

        private static RSSFeedItem ParseRsi (XElement entry)
		{
			var result = ParseSrf (entry);
			var imageName = XName.Get ("image", "");
			result.Image = entry.ElementValue (imageName);
			return result;
		}

        /// <summary>
        /// Takes the text of the first image descendant whose size attribute is "big"; without one,
        /// Image stays null.
        /// </summary>
        private static RSSFeedItem ParseRts (XElement entry)
		{
			var result = ParseSrf (entry);
			var imageName = XName.Get ("image", "");
			var image = entry.Descendants (imageName).FirstOrDefault (el => el.Attribute ("size")?.Value == "big");

			if (image != null) {
				result.Image = image.Value;
			}

			return result;
		}

        /// <summary>
        /// Category becomes Topic, missing elements give null fields, and Image is left null for
        /// the calling layouts to fill.
        /// </summary>
        private static RSSFeedItem ParseSrf (XElement entry)
		{
			var titleName = XName.Get ("title", "");
			var linkName = XName.Get ("link", "");
			var guidName = XName.Get ("guid", "");
			var categoryName = XName.Get ("category", "");
            var pubDateName = XName.Get("pubDate", "");

			var title = entry.ElementValue (titleName);
			var link = entry.ElementValue (linkName);
			var guid = entry.ElementValue (guidName);
			var category = entry.ElementValue (categoryName);
			var date = entry.ElementDate (pubDateName);

            return new RSSFeedItem () {
				Title = title,
				Link = link,
				Guid = guid,
				Image = null,
				Date = date,
				Topic = category
			};
		}
	}

	internal static class XmlParserHelper
	{
		public static string ElementValue (this XElement entry, XName element)
		{
			XElement e = entry.Element (element);
			if (e == null) {
				return null;
			}
			return e.Value.Trim ();
		}

		/// <summary>
		/// Null when the element is missing or its trimmed text does not parse as a date under the
		/// current culture's rules.
		/// </summary>
		public static DateTime? ElementDate (this XElement entry, XName element)
		{
			string s = entry.ElementValue (element);
			if (s == null) {
				return null;
			}

			DateTime dateTime;
			if (!DateTime.TryParse (s, out dateTime)) {
				return null;
			}
			return dateTime;
		}
	}
}
