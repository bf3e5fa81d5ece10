// Stand-in for Android.Content.ISharedPreferences and its editor: typed values kept in one XML file.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Android.Content
{
	public interface ISharedPreferences
	{
		bool Contains (string key);
		string GetString (string key, string defValue);
		int GetInt (string key, int defValue);
		long GetLong (string key, long defValue);
		bool GetBoolean (string key, bool defValue);
		ISharedPreferencesEditor Edit ();
	}

	public interface ISharedPreferencesEditor
	{
		ISharedPreferencesEditor PutString (string key, string value);
		ISharedPreferencesEditor PutInt (string key, int value);
		ISharedPreferencesEditor PutLong (string key, long value);
		ISharedPreferencesEditor PutBoolean (string key, bool value);
		ISharedPreferencesEditor Remove (string key);
		bool Commit ();
		void Apply ();
	}

	class SharedPreferences : ISharedPreferences, ISharedPreferencesEditor
	{
		readonly string _path;
		readonly Dictionary<string, object> _values = new Dictionary<string, object> ();

		public SharedPreferences (string path)
		{
			_path = path;
			if (!File.Exists (path))
				return;
			foreach (var e in XElement.Load (path).Elements ()) {
				var v = e.Value;
				_values [(string)e.Attribute ("name")] = e.Name.LocalName switch {
					"int" => int.Parse (v),
					"long" => long.Parse (v),
					"boolean" => bool.Parse (v),
					_ => (object)v
				};
			}
		}

		public bool Contains (string key) { return _values.ContainsKey (key); }

		T Get<T> (string key, T defValue)
		{
			return _values.TryGetValue (key, out var v) ? (T)v : defValue;
		}

		public string GetString (string key, string defValue) { return Get (key, defValue); }
		public int GetInt (string key, int defValue) { return Get (key, defValue); }
		public long GetLong (string key, long defValue) { return Get (key, defValue); }
		public bool GetBoolean (string key, bool defValue) { return Get (key, defValue); }

		/// <summary>
		/// Edit returns this same object in this stub, so each put is visible at once and is
		/// written to the file by any Commit. On Android, changes stay in the editor until it is
		/// committed or applied.
		/// </summary>
		public ISharedPreferencesEditor Edit () { return this; }

		ISharedPreferencesEditor Put (string key, object value)
		{
			if (value == null)
				return Remove (key);
			_values [key] = value;
			return this;
		}

		public ISharedPreferencesEditor PutString (string key, string value) { return Put (key, value); }
		public ISharedPreferencesEditor PutInt (string key, int value) { return Put (key, value); }
		public ISharedPreferencesEditor PutLong (string key, long value) { return Put (key, value); }
		public ISharedPreferencesEditor PutBoolean (string key, bool value) { return Put (key, value); }

		public ISharedPreferencesEditor Remove (string key)
		{
			_values.Remove (key);
			return this;
		}

		public bool Commit ()
		{
			Directory.CreateDirectory (Path.GetDirectoryName (_path));
			new XElement ("map", _values.Select (p => new XElement (
				p.Value switch { int => "int", long => "long", bool => "boolean", _ => "string" },
				new XAttribute ("name", p.Key), p.Value.ToString ()))).Save (_path);
			return true;
		}

		/// <summary>
		/// This stub writes to the file synchronously, unlike Android, which writes in the
		/// background.
		/// </summary>
		public void Apply () { Commit (); }
	}
}
