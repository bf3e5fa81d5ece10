/*
 * Base type for RSS feed errors, able to log itself.
 */
using System;
using App.Core.Debug;

namespace App.Core.RSSFeedItems
{
    public class RSSFeedItemsException : Exception
	{
		public RSSFeedItemsException ()
		{

		}

		public RSSFeedItemsException (string message)
			: base (message)
		{

		}

		public RSSFeedItemsException (string message, Exception innerException)
			: base (message, innerException)
		{

		}

		/// <summary>
		/// Logs this exception at Warning severity; the connection and parsing subtypes inherit it.
		/// </summary>
		public void Report()
		{
			Log.Report (this, Log.Severity.Warning);
		}
	}
}
