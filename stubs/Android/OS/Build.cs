// Stand-in for Android.OS.Build and PowerManager: the device's version and its wake locks.
namespace Android.OS
{
	public enum BuildVersionCodes
	{
		Lollipop = 21,
		O = 26
	}

	public static class Build
	{
		public static class VERSION
		{
			/// <summary>
			/// Always reports API 26, whatever machine runs it.
			/// </summary>
			public static BuildVersionCodes SdkInt { get { return BuildVersionCodes.O; } }
		}
	}

	public enum WakeLockFlags
	{
		ScreenDim = 6
	}

	public class PowerManager : Java.Lang.Object
	{
		public WakeLock NewWakeLock (WakeLockFlags levelAndFlags, string tag) { return new WakeLock (); }

		public class WakeLock : Java.Lang.Object
		{
			public bool IsHeld { get; private set; }
			public void Acquire () { IsHeld = true; }
			public void Release () { IsHeld = false; }
		}
	}
}
