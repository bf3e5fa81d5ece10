// Stand-in for the NetMetrix audience tracker: records the page urls it is asked to track, sends nothing.
using System.Collections.Generic;

namespace NetMetrix
{
	public class CookieStore
	{
	}

	public class Tracker
	{
		public CookieStore CookieStore { get; set; }
		public string Host { get; set; }
		public string AppName { get; set; }
		public string OperatingSystem { get; set; }
		public string Version { get; set; }
		public string Unit { get; set; }
		public string UserAgent { get; set; }
		public List<string> Tracked { get; } = new List<string> ();

		public void Track (string url)
		{
			Tracked.Add (url);
		}
	}
}
