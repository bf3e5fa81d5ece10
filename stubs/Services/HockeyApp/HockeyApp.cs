// Stand-in for the HockeyApp crash and usage reporting SDK (HockeyApp.Android): takes the registrations; sends nothing.
using Android.App;
using Android.Content;

namespace HockeyApp.Android
{
	public class CrashManagerListener
	{
		public virtual bool ShouldAutoUploadCrashes ()
		{
			return false;
		}

		public virtual string UserID {
			get { return null; }
		}
	}

	public static class CrashManager
	{
		public static void Register (Context context, string appIdentifier, CrashManagerListener listener)
		{
		}
	}
}

namespace HockeyApp.Android.Metrics
{
	public static class MetricsManager
	{
		public static void Register (Application application, string appIdentifier)
		{
		}
	}
}
