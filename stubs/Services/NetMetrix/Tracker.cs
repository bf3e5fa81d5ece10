// Stand-in for the NetMetrix audience tracker: takes its settings and the page urls it is asked to track, sends nothing.
namespace NetMetrix
{
	public class CookieStore
	{
	}

	public class Tracker
	{
		public CookieStore CookieStore { set { } }
		public string Host { set { } }
		public string AppName { set { } }
		public string OperatingSystem { set { } }
		public string Version { set { } }
		public string Unit { set { } }
		public string UserAgent { set { } }

		public void Track (string url)
		{
		}
	}
}
