// Stand-in for the HockeyApp crash and usage reporting SDK (HockeyApp.Android): keeps what it is registered with; sends nothing.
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
		public static string AppIdentifier { get; private set; }
		public static CrashManagerListener Listener { get; private set; }

		public static void Register (Context context, string appIdentifier, CrashManagerListener listener)
		{
			AppIdentifier = appIdentifier;
			Listener = listener;
		}
	}
}

namespace HockeyApp.Android.Metrics
{
	public static class MetricsManager
	{
		public static string AppIdentifier { get; private set; }

		public static void Register (Application application, string appIdentifier)
		{
			AppIdentifier = appIdentifier;
		}
	}
}
