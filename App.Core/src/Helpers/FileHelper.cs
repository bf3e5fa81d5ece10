/*
 * Writes byte arrays to files in the user's Personal folder through a lazily created shared
 * instance, which a subclass can replace.
 */
using System;
using System.IO;

namespace App.Core.Helpers
{
	public class FileHelper 
	{
		private static FileHelper _instance;

		public static FileHelper Instance {
			get {
				if (_instance == null) {
					_instance = new FileHelper ();
				}

				return _instance;
			}
			protected set { 
				_instance = value;
			}
		}

		/// <summary>
		/// Any existing file of that name is overwritten, and the full combined path is returned.
		/// </summary>
		public string Save(string fileName, byte[] bytes)
		{
			var path = GetPath (fileName);

			File.WriteAllBytes (path, bytes);

			return path;
		}

		string GetPath (string fileName) { 
			return Path.Combine (System.Environment.GetFolderPath (System.Environment.SpecialFolder.Personal), fileName);
		}
	}
}
