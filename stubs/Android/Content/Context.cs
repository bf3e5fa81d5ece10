// Stand-in for Android.Content.Context: the app's context; its data folder is the user's home folder.
using System;
using System.Collections.Generic;
using System.IO;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Content
{
	public enum FileCreationMode
	{
		Private = 0
	}

	public class Context : Java.Lang.Object
	{
		public const string LayoutInflaterService = "layout_inflater";
		public const string InputMethodService = "input_method";
		public const string PowerService = "power";

		/// <summary>Where the app keeps its files; the host and the tests point HOME at a folder they own.</summary>
		public static string DataFolder {
			// This stub uses the user's home folder, where Android gives each app its own private
			// data folder.
			get { return Environment.GetFolderPath (Environment.SpecialFolder.UserProfile); }
		}

		static readonly Dictionary<string, ISharedPreferences> _preferences = new Dictionary<string, ISharedPreferences> ();

		// One instance per file, as on Android, so that no instance overwrites what another wrote.
		public ISharedPreferences GetSharedPreferences (string name, FileCreationMode mode)
		{
			var path = Path.Combine (DataFolder, "shared_prefs", name + ".xml");
			lock (_preferences)
				return _preferences.TryGetValue (path, out var p) ? p : _preferences [path] = new SharedPreferences (path);
		}

		public virtual Context ApplicationContext { get { return Application.Context; } }
		public AssetManager Assets { get { return new AssetManager (); } }
		public Resources Resources { get { return Resources.Shared; } }
		public PackageManager PackageManager { get { return new PackageManager (); } }
		public string PackageName { get { return Platform.PackageName; } }
		public Looper MainLooper { get { return Looper.MainLooper; } }
		public ContentResolver ContentResolver { get { return new ContentResolver (); } }

		public Java.IO.File CacheDir {
			get {
				var dir = new Java.IO.File (Path.Combine (DataFolder, "cache"));
				Directory.CreateDirectory (dir.AbsolutePath);
				return dir;
			}
		}

		public virtual object GetSystemService (string name)
		{
			switch (name) {
			case LayoutInflaterService: return LayoutInflater.From (this);
			case InputMethodService: return new InputMethodManager ();
			case PowerService: return new PowerManager ();
			default: return null;
			}
		}

		public virtual void StartActivity (Intent intent)
		{
			Platform.StartActivity (this, intent, null);
		}

		public void StartActivity (Type type) { StartActivity (new Intent (this, type)); }
	}

	public class ContentResolver : Java.Lang.Object
	{
		public Stream OpenInputStream (Android.Net.Uri uri)
		{
			// This stub reads the URI's path straight from disk, unlike Android, which resolves
			// content URIs through their providers.
			return File.OpenRead (uri.LocalPath ?? uri.Path);
		}
	}

	public class DialogClickEventArgs : EventArgs
	{
		public DialogClickEventArgs (int which) { Which = which; }
		public int Which { get; private set; }
	}
}
