/*
 * RSS feed exception subtype that RSSFeedItemParser.Parse throws around any parsing failure.
 */
using System;

namespace App.Core.RSSFeedItems
{
    public class RSSFeedItemsParsingException : RSSFeedItemsException
	{
		public RSSFeedItemsParsingException ()
		{

		}

		public RSSFeedItemsParsingException (string message, Exception innerException)
			: base (message, innerException)
		{

		}
	}
}
