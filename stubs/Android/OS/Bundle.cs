// Stand-in for Android.OS.Bundle and PersistableBundle: named values.
using System.Collections.Generic;
using System.Linq;

namespace Android.OS
{
	public class Bundle : Java.Lang.Object
	{
		readonly Dictionary<string, object> _values = new Dictionary<string, object> ();

		public Bundle () { }
		public Bundle (Bundle other) { PutAll (other); }

		public bool IsEmpty { get { return _values.Count == 0; } }
		public bool ContainsKey (string key) { return _values.ContainsKey (key); }

		public void PutAll (Bundle other)
		{
			if (other != null)
				foreach (var p in other._values)
					_values [p.Key] = p.Value;
		}

		internal void Put (string key, object value) { _values [key] = value; }

		internal T Get<T> (string key, T defaultValue)
		{
			return _values.TryGetValue (key, out var v) && v is T t ? t : defaultValue;
		}

		public void PutString (string key, string value) { Put (key, value); }
		public void PutInt (string key, int value) { Put (key, value); }
		public void PutBoolean (string key, bool value) { Put (key, value); }
		public void PutLong (string key, long value) { Put (key, value); }
		public string GetString (string key) { return Get<string> (key, null); }
		public string GetString (string key, string defaultValue) { return Get (key, defaultValue); }
		public int GetInt (string key) { return Get (key, 0); }
		public int GetInt (string key, int defaultValue) { return Get (key, defaultValue); }
		public bool GetBoolean (string key) { return Get (key, false); }
		public bool GetBoolean (string key, bool defaultValue) { return Get (key, defaultValue); }
		public long GetLong (string key) { return Get (key, 0L); }

		public override string ToString ()
		{
			return "Bundle[{" + string.Join (", ", _values.Select (p => p.Key + "=" + p.Value)) + "}]";
		}
	}

	/// <summary>
	/// Holds no values here, unlike Android's PersistableBundle.
	/// </summary>
	public sealed class PersistableBundle : Java.Lang.Object { }
}
