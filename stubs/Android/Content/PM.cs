// Stand-in for Android.Content.PM: the package manager, which reads the app's manifest, and the enums attributes use.
using System.IO;
using Android.Runtime;

namespace Android.Content.PM
{
	public enum PackageInfoFlags { }

	public enum LaunchMode
	{
		Multiple = 0,
		SingleTop = 1,
		SingleTask = 2,
		SingleInstance = 3
	}

	public enum ScreenOrientation
	{
		Portrait = 1
	}

	public class PackageInfo : Java.Lang.Object
	{
		public string PackageName { get; set; }
		public string VersionName { get; set; }
		public int VersionCode { get; set; }
	}

	public class PackageManager : Java.Lang.Object
	{
		public const string FeatureCameraAny = "android.hardware.camera.any";

		public PackageInfo GetPackageInfo (string packageName, PackageInfoFlags flags)
		{
			var m = Platform.Manifest;
			var ns = Platform.AndroidNs;
			int.TryParse ((string)m?.Attribute (ns + "versionCode"), out var code);
			return new PackageInfo {
				PackageName = packageName,
				VersionName = (string)m?.Attribute (ns + "versionName") ?? Platform.AppVersion.ToString (3),
				VersionCode = m?.Attribute (ns + "versionCode") != null ? code : Platform.AppVersion.Major
			};
		}

		/// <summary>
		/// Reports every feature as missing, where Android asks the device.
		/// </summary>
		public bool HasSystemFeature (string name) { return false; }
	}
}
