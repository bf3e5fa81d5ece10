// Stand-in for Android.Content.Context: the app's context; its data folder is the user's home folder.
using System;
using System.IO;

namespace Android.Content
{
	public enum FileCreationMode
	{
		Private = 0
	}

	public class Context
	{
		/// <summary>Where the app keeps its files; the host and the tests point HOME at a folder they own.</summary>
		public static string DataFolder {
			get { return Environment.GetFolderPath (Environment.SpecialFolder.UserProfile); }
		}

		public ISharedPreferences GetSharedPreferences (string name, FileCreationMode mode)
		{
			return new SharedPreferences (Path.Combine (DataFolder, "shared_prefs", name + ".xml"));
		}
	}
}
