using System;

namespace Ixsavik.Storage
{
	/// <summary>
	/// Typed key/value storage that survives a restart of the app.
	/// </summary>
	public interface IPreferenceStorage
	{
		bool Exists (string key);
		void Remove (string key);
		string GetString (string key);
		void AddString (string key, string value);
		int GetInt (string key);
		void AddInt (string key, int value);
		bool GetBool (string key);
		void AddBool (string key, bool value);
		DateTime? GetDateTime (string key);
		void AddDateTime (string key, DateTime value);
	}
}
