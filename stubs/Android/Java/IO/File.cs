// Stand-in for Java.IO.File: a path on the machine's file system.
namespace Java.IO
{
	public class File : Java.Lang.Object
	{
		public File (string pathname) { AbsolutePath = System.IO.Path.GetFullPath (pathname); }
		public File (File parent, string child) : this (System.IO.Path.Combine (parent.AbsolutePath, child)) { }
		public File (string parent, string child) : this (System.IO.Path.Combine (parent, child)) { }

		public string AbsolutePath { get; private set; }
		public string Path { get { return AbsolutePath; } }
		public string Name { get { return System.IO.Path.GetFileName (AbsolutePath); } }

		public bool Exists () { return System.IO.File.Exists (AbsolutePath) || System.IO.Directory.Exists (AbsolutePath); }

		public bool CreateNewFile ()
		{
			if (Exists ())
				return false;
			System.IO.File.Create (AbsolutePath).Dispose ();
			return true;
		}

		/// <summary>
		/// A non-empty directory throws IOException here, where Java's delete returns false.
		/// </summary>
		public bool Delete ()
		{
			if (System.IO.File.Exists (AbsolutePath))
				System.IO.File.Delete (AbsolutePath);
			else if (System.IO.Directory.Exists (AbsolutePath))
				System.IO.Directory.Delete (AbsolutePath);
			else
				return false;
			return true;
		}

		public override string ToString () { return AbsolutePath; }
	}
}
