/*
 * Reads and writes app preferences through an IPreferenceStorage under fixed string keys: the
 * challenge update time and count, the language choice flag, a version key, the permission prompt
 * state and a solo play counter. It also serves as the IPermissionsPreferences store. The shared
 * Instance is built with no argument, so its storage comes from the SimpleIoc default container.
 */
using System;
using App.Core.Notification.Permissions;
using GalaSoft.MvvmLight.Ioc;
using Ixsavik.Storage;

namespace App.Core
{
	public class LocalStorageHelper : IPermissionsPreferences
	{
		private const string LAST_CHALLENGE_UPDATE_DATETIME_KEY = "LastChallengeUpdateDateTime";
		private const string NEW_CHALLENGES_COUNT_KEY = "NewChallengesCount";
		private const string USER_SELECTED_LANGUAGE = "UserSelectedLanguage";

		private const string HAS_PROMPTED_OS_PERMISSION = "HasPromptedOSPermission";
		private const string DENIED_COUNT = "DeniedCount";
		private const string ASKED_LAST_DATE = "AskedLastDate";
		private const string SOLO_PLAYS_COUNT = "SoloPlaysCount";
		private const string VERSION_KEY = "versionKey";
		private static LocalStorageHelper _instance;

		public static LocalStorageHelper Instance {
			get {
				if (_instance == null) {
					_instance = new LocalStorageHelper ();
				}

				return _instance;
			}
			protected set { 
				_instance = value;
			}
		}

		IPreferenceStorage _prefStorage;

		/// <summary>
		/// An injected storage wins; otherwise IPreferenceStorage must already be registered with
		/// SimpleIoc.Default, because it is resolved once here and kept.
		/// </summary>
		public LocalStorageHelper (IPreferenceStorage storage = null)
		{
			_prefStorage = storage ?? SimpleIoc.Default.GetInstance<IPreferenceStorage> ();
		}

		/// <summary>
		/// Returns new DateTime(), which is year 1, when nothing has been stored, so callers can
		/// read that value as never updated.
		/// </summary>
		public DateTime GetChallengesUpdateDateTime ()
		{
			DateTime result = new DateTime ();
			if (_prefStorage.Exists (LAST_CHALLENGE_UPDATE_DATETIME_KEY)) {
				result = (DateTime)_prefStorage.GetDateTime (LAST_CHALLENGE_UPDATE_DATETIME_KEY);
			}
			return result;
		}

		/// <summary>
		/// Values in year 1, such as default(DateTime), are dropped, which keeps stored times apart
		/// from the year-1 value GetChallengesUpdateDateTime returns when empty.
		/// </summary>
		public void AddChallengeUpdateDateTime (DateTime value)
		{
			if (value.Year != new DateTime ().Year) {
				_prefStorage.AddDateTime (LAST_CHALLENGE_UPDATE_DATETIME_KEY, value);
			}
		}

		public void AddNewChallengesCount (int newChallengesCount)
		{
			_prefStorage.AddInt (NEW_CHALLENGES_COUNT_KEY, newChallengesCount);
		}

		public int GetNewChallengesCount ()
		{
			return _prefStorage.GetInt (NEW_CHALLENGES_COUNT_KEY);
		}

		public void SetUserSelectedLanguage (bool selectedLanguage)
		{
			_prefStorage.AddBool (USER_SELECTED_LANGUAGE, selectedLanguage);
		}

		public bool GetUserSelectedLanguage ()
		{
			return _prefStorage.GetBool (USER_SELECTED_LANGUAGE);
		}

		public string GetVersionKey ()
		{
			return _prefStorage.GetString (VERSION_KEY);
		}

		public void SetVersionKey (string versionKey)
		{
			_prefStorage.AddString (VERSION_KEY, versionKey);
		}

		/// <summary>
		/// Tells a never-written flag apart from a stored false, which HasPromptedOSPermission
		/// cannot do.
		/// </summary>
		public bool HasPromptedOSPermissionValueExists {
			get { 
				return _prefStorage.Exists (HAS_PROMPTED_OS_PERMISSION);
			}
		}

		public bool HasPromptedOSPermission {
			get {
				return _prefStorage.GetBool (HAS_PROMPTED_OS_PERMISSION);
			}
			set {
				_prefStorage.AddBool (HAS_PROMPTED_OS_PERMISSION, value);
			}
		}

		public int DeniedCount {
			get {
				return _prefStorage.GetInt (DENIED_COUNT);
			}
			set {
				_prefStorage.AddInt (DENIED_COUNT, value);
			}
		}

		public DateTime? AskedLastDate {
			get {
				return _prefStorage.GetDateTime (ASKED_LAST_DATE);
			}
			// Assigning null deletes the key instead of storing a value.
			set {
				if (value != null) {
					_prefStorage.AddDateTime (ASKED_LAST_DATE, (DateTime)value);
				} else {
					_prefStorage.Remove (ASKED_LAST_DATE);
				}
			}
		}

		public int SoloPlaysCount {
			get { 
				return _prefStorage.GetInt (SOLO_PLAYS_COUNT);
			}
			set { 
				_prefStorage.AddInt (SOLO_PLAYS_COUNT, value);
			}
		}
	}
}
