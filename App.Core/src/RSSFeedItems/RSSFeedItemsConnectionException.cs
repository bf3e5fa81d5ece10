/*
 * RSS feed exception subtype built from a message and an inner exception.
 */
using System;

namespace App.Core.RSSFeedItems
{
    public class RSSFeedItemsConnectionException : RSSFeedItemsException
	{
		public RSSFeedItemsConnectionException (string message, Exception innerException)
			: base (message, innerException)
		{

		}
	}
}
