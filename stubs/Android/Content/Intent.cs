// Stand-in for Android.Content.Intent and ActivityFlags: an action, data and extras, or an activity type to start.
using System;
using System.Collections.Generic;
using Android.OS;

namespace Android.Content
{
	[Flags]
	public enum ActivityFlags
	{
		GrantReadUriPermission = 1,
		ClearTop = 0x4000000,
		NewTask = 0x10000000,
		ClearTask = 0x8000
	}

	public class Intent : Java.Lang.Object
	{
		public const string ActionMain = "android.intent.action.MAIN";
		public const string ActionView = "android.intent.action.VIEW";
		public const string ActionSend = "android.intent.action.SEND";
		public const string ActionPick = "android.intent.action.PICK";
		public const string ActionChooser = "android.intent.action.CHOOSER";
		public const string CategoryLauncher = "android.intent.category.LAUNCHER";
		public const string CategoryDefault = "android.intent.category.DEFAULT";
		public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
		public const string ExtraText = "android.intent.extra.TEXT";
		public const string ExtraSubject = "android.intent.extra.SUBJECT";
		public const string ExtraIntent = "android.intent.extra.INTENT";
		public const string ExtraTitle = "android.intent.extra.TITLE";
		public const string ExtraStream = "android.intent.extra.STREAM";

		readonly Bundle _extras = new Bundle ();

		public Intent () { }
		public Intent (string action) { Action = action; }
		public Intent (string action, Android.Net.Uri uri) { Action = action; Data = uri; }
		/// <summary>
		/// Keeps only the type and drops the context, where Android sets a component from the
		/// package and class.
		/// </summary>
		public Intent (Context packageContext, Type type) { ActivityType = type; }

		public Type ActivityType { get; set; }
		public string Action { get; set; }
		public Android.Net.Uri Data { get; set; }
		public string Type { get; set; }
		public ActivityFlags Flags { get; set; }
		public ICollection<string> Categories { get; } = new List<string> ();
		public Bundle Extras { get { return _extras.IsEmpty ? null : new Bundle (_extras); } }

		public Intent SetFlags (ActivityFlags flags) { Flags = flags; return this; }
		public Intent AddFlags (ActivityFlags flags) { Flags |= flags; return this; }
		public Intent SetAction (string action) { Action = action; return this; }
		public Intent SetData (Android.Net.Uri data) { Data = data; return this; }
		public Intent SetType (string type) { Type = type; return this; }
		/// <summary>
		/// A category added twice is listed twice here, while Android keeps categories as a set.
		/// </summary>
		public Intent AddCategory (string category) { Categories.Add (category); return this; }
		public bool HasCategory (string category) { return Categories.Contains (category); }

		public Intent PutExtra (string name, string value) { _extras.Put (name, value); return this; }
		public Intent PutExtra (string name, int value) { _extras.Put (name, value); return this; }
		public Intent PutExtra (string name, bool value) { _extras.Put (name, value); return this; }
		public Intent PutExtra (string name, Java.Lang.Object value) { _extras.Put (name, value); return this; }

		public bool HasExtra (string name) { return _extras.ContainsKey (name); }
		public string GetStringExtra (string name) { return _extras.GetString (name); }
		public int GetIntExtra (string name, int defaultValue) { return _extras.GetInt (name, defaultValue); }
		public bool GetBooleanExtra (string name, bool defaultValue) { return _extras.GetBoolean (name, defaultValue); }

		public static Intent CreateChooser (Intent target, string title)
		{
			// A null title is still stored as an extra here, where Android leaves the title out.
			return new Intent (ActionChooser).PutExtra (ExtraIntent, target).PutExtra (ExtraTitle, title);
		}

		public override string ToString ()
		{
			// Prints the extras in full, where Android shows only "(has extras)".
			return "Intent { act=" + Action + (Data != null ? " dat=" + Data : "") + (Type != null ? " typ=" + Type : "")
				+ (ActivityType != null ? " cmp=" + ActivityType.Name : "") + (_extras.IsEmpty ? "" : " extras=" + _extras) + " }";
		}
	}
}
