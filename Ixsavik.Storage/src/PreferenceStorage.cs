/*
 * Keeps typed values in a private shared-preferences file named "Ixsavik", fetched once from the
 * application context. Every write opens an editor and commits it at once. A missing key reads as
 * null, 0 or false, so only Exists can tell a stored zero or false from an absent key. Dates are
 * stored as UTC ticks in a long.
 */
using System;
using Android.App;
using Android.Content;

namespace Ixsavik.Storage
{
	/// <summary>
	/// IPreferenceStorage on the app's shared preferences; every change is written at once.
	/// </summary>
	public class PreferenceStorage : IPreferenceStorage
	{
		ISharedPreferences _preferences;

		public PreferenceStorage ()
		{
			_preferences = Application.Context.GetSharedPreferences ("Ixsavik", FileCreationMode.Private);
		}

		public bool Exists (string key)
		{
			return _preferences.Contains (key);
		}

		public void Remove (string key)
		{
			_preferences.Edit ().Remove (key).Commit ();
		}

		public string GetString (string key)
		{
			return _preferences.GetString (key, null);
		}

		public void AddString (string key, string value)
		{
			_preferences.Edit ().PutString (key, value).Commit ();
		}

		public int GetInt (string key)
		{
			return _preferences.GetInt (key, 0);
		}

		public void AddInt (string key, int value)
		{
			_preferences.Edit ().PutInt (key, value).Commit ();
		}

		public bool GetBool (string key)
		{
			return _preferences.GetBoolean (key, false);
		}

		public void AddBool (string key, bool value)
		{
			_preferences.Edit ().PutBoolean (key, value).Commit ();
		}

		/// <summary>
		/// Null when nothing is stored under the key.
		/// </summary>
		public DateTime? GetDateTime (string key)
		{
			if (!Exists (key))
				return null;
			// Ticks read back are taken as UTC and turned into local time, whatever Kind the value
			// had when it was stored.
			return new DateTime (_preferences.GetLong (key, 0), DateTimeKind.Utc).ToLocalTime ();
		}

		public void AddDateTime (string key, DateTime value)
		{
			// ToUniversalTime treats a DateTime of Kind Unspecified as local time, so such a value
			// is shifted by the local offset before it is stored.
			_preferences.Edit ().PutLong (key, value.ToUniversalTime ().Ticks).Commit ();
		}
	}
}
