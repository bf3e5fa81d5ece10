// Stand-in for Android.Runtime, plus Platform: the phone's side (activity stack, dialogs, outside intents, resource names) for the host.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace Android.Runtime
{
	public enum JniHandleOwnership
	{
		DoNotTransfer = 0,
		TransferLocalRef = 1,
		TransferGlobalRef = 2
	}

	[AttributeUsage (AttributeTargets.Assembly)]
	public sealed class ResourceDesignerAttribute : Attribute
	{
		public ResourceDesignerAttribute (string fullName) { FullName = fullName; }
		public string FullName { get; private set; }
		public bool IsApplication { get; set; }
	}

	public static class Platform
	{
		static readonly List<Activity> _activities = new List<Activity> ();
		static Type _resource;
		static XElement _manifest;
		internal static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

		// The running activities, the first started at the bottom; the last is on screen.
		public static IReadOnlyList<Activity> Activities { get { return _activities; } }
		public static Activity CurrentActivity { get { return _activities.LastOrDefault (); } }
		// Dialogs showing, the top one last.
		public static List<Dialog> Dialogs { get; } = new List<Dialog> ();
		// The top dialog showing over the current activity (one of an activity below stays hidden with it).
		public static Dialog CurrentDialog { get { return Dialogs.LastOrDefault (d => d.Context == CurrentActivity || !(d.Context is Activity)); } }
		// Intents started that no activity of the app handles (view a link, share, pick an image, ...).
		public static List<Intent> Intents { get; } = new List<Intent> ();

		// As a fresh process: forgets the last run's screens, creates the app's [Application] class, calls OnCreate,
		// starts its MainLauncher activity and pumps the main queue.
		public static Application Start (Assembly app)
		{
			_activities.Clear ();
			Dialogs.Clear ();
			Intents.Clear ();
			_waiting.Clear ();
			Application created = null;
			Looper.MainLooper.Enqueue (() => {
				var type = app.GetTypes ().First (t => t.GetCustomAttribute<ApplicationAttribute> () != null);
				created = (Application)Activator.CreateInstance (type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
					null, new object [] { IntPtr.Zero, JniHandleOwnership.DoNotTransfer }, null);
				created.OnCreate ();
				var launcher = app.GetTypes ().First (t => t.GetCustomAttribute<ActivityAttribute> ()?.MainLauncher == true);
				created.StartActivity (new Intent (created, launcher).SetAction (Intent.ActionMain).AddCategory (Intent.CategoryLauncher)
					.SetFlags (ActivityFlags.NewTask));
			});
			Looper.MainLooper.RunUntilIdle ();
			return created;
		}

		// The back key: cancels the top dialog if it may be cancelled, else goes to the current activity.
		public static void Back ()
		{
			var dialog = CurrentDialog;
			if (dialog != null) {
				if (dialog.Cancelable)
					dialog.Cancel ();
			} else
				CurrentActivity?.OnBackPressed ();
		}

		// The name of a resource id: the field name in the app's Resource class, or "android:name" for the platform's.
		public static string ResourceName (int id)
		{
			var name = Names (ResourceClass).OrderBy (p => !p.Key.StartsWith ("Id/")).FirstOrDefault (p => p.Value == id).Key;
			if (name != null)
				return name.Substring (name.IndexOf ('/') + 1);
			name = Names (typeof (Android.Resource)).FirstOrDefault (p => p.Value == id).Key;
			return name == null ? null : "android:" + name.Substring (name.IndexOf ('/') + 1).ToLowerInvariant ();
		}

		static readonly Dictionary<Type, Dictionary<string, int>> _names = new Dictionary<Type, Dictionary<string, int>> ();

		static Dictionary<string, int> Names (Type resource)
		{
			if (resource == null)
				return new Dictionary<string, int> ();
			lock (_names) {
				if (!_names.TryGetValue (resource, out var names))
					_names [resource] = names = resource.GetNestedTypes ()
						.SelectMany (k => k.GetFields (BindingFlags.Public | BindingFlags.Static).Where (f => f.FieldType == typeof (int))
							.Select (f => (Key: k.Name + "/" + f.Name, Value: (int)f.GetValue (null))))
						.GroupBy (p => p.Key).ToDictionary (g => g.Key, g => g.First ().Value);
				return names;
			}
		}

		internal static Type ResourceClass {
			get {
				if (_resource == null)
					foreach (var a in AppDomain.CurrentDomain.GetAssemblies ()) {
						var attr = a.GetCustomAttribute<ResourceDesignerAttribute> ();
						if (attr != null && attr.IsApplication)
							_resource = a.GetType (attr.FullName);
					}
				return _resource;
			}
		}

		static readonly Dictionary<string, string> _kinds = new Dictionary<string, string> {
			{ "anim", "Animation" }, { "dimen", "Dimension" }, { "attr", "Attribute" }
		};

		// The id of a resource from its Android kind and name: ("id", "login") in the app's Resource class, ("id", "android:home") in the platform's; 0 if none.
		public static int ResourceId (string kind, string name)
		{
			if (!_kinds.TryGetValue (kind, out var k))
				k = char.ToUpperInvariant (kind [0]) + kind.Substring (1);
			if (name.StartsWith ("android:"))
				return Names (typeof (Android.Resource)).FirstOrDefault (p => p.Key.Equals (k + "/" + name.Substring (8), StringComparison.OrdinalIgnoreCase)).Value;
			return Names (ResourceClass).TryGetValue (k + "/" + name, out var id) ? id : 0;
		}

		internal static (string Kind, string Name) ResourceEntry (int id)
		{
			var key = Names (ResourceClass).FirstOrDefault (p => p.Value == id).Key;
			if (key == null)
				return (null, null);
			var k = key.Substring (0, key.IndexOf ('/'));
			k = _kinds.FirstOrDefault (p => p.Value == k).Key ?? k.ToLowerInvariant ();
			return (k, key.Substring (key.IndexOf ('/') + 1));
		}

		internal static XElement Manifest {
			get {
				if (_manifest == null)
					foreach (var p in new [] { "AndroidManifest.xml", Path.Combine ("Properties", "AndroidManifest.xml") }) {
						var f = Path.Combine (AppContext.BaseDirectory, p);
						if (File.Exists (f))
							return _manifest = XElement.Load (f);
					}
				return _manifest;
			}
		}

		static Assembly AppAssembly { get { return ResourceClass?.Assembly ?? Assembly.GetEntryAssembly (); } }
		internal static string PackageName { get { return (string)Manifest?.Attribute ("package") ?? AppAssembly?.GetName ().Name; } }
		internal static Version AppVersion { get { return AppAssembly?.GetName ().Version ?? new Version (1, 0, 0); } }

		// Fragments waiting for the answer to an outside intent they started for a result, with its request code.
		static readonly Dictionary<Intent, (Android.Support.V4.App.Fragment Caller, int Code)> _waiting = new Dictionary<Intent, (Android.Support.V4.App.Fragment, int)> ();

		internal static void StartActivity (Context from, Intent intent, Java.Lang.Object caller, int requestCode = -1)
		{
			if (intent.ActivityType == null) {
				Intents.Add (intent);
				if (requestCode >= 0 && caller is Android.Support.V4.App.Fragment f)
					_waiting [intent] = (f, requestCode);
				return;
			}
			Looper.MainLooper.Enqueue (() => Launch (intent));
		}

		static void Launch (Intent intent)
		{
			var type = intent.ActivityType;
			var mode = type.GetCustomAttribute<ActivityAttribute> ()?.LaunchMode ?? LaunchMode.Multiple;
			if ((intent.Flags & (ActivityFlags.NewTask | ActivityFlags.ClearTask)) == (ActivityFlags.NewTask | ActivityFlags.ClearTask))
				while (_activities.Count > 0)
					Remove (CurrentActivity);
			var existing = _activities.LastOrDefault (a => a.GetType () == type);
			if (existing != null && ((intent.Flags & ActivityFlags.ClearTop) != 0 || mode >= LaunchMode.SingleTask
				|| (mode == LaunchMode.SingleTop && existing == CurrentActivity))) {
				while (CurrentActivity != existing)
					Remove (CurrentActivity);
				if (mode != LaunchMode.Multiple) {
					existing.Perform (Activity.Started);
					existing.NewIntent (intent);
					existing.Perform (Activity.Resumed);
					return;
				}
				Remove (existing);
			}
			var below = CurrentActivity;
			below?.Perform (Activity.Started);
			var activity = (Activity)Activator.CreateInstance (type);
			activity.Intent = intent;
			_activities.Add (activity);
			activity.Perform (Activity.Resumed);
			if (activity.IsFinishing)
				return;
			below?.Perform (Activity.Created);
		}

		// The outside app's answer (a picked image, ...) to an intent started for a result: the caller's OnActivityResult.
		public static void Answer (Intent request, int resultCode, Intent data)
		{
			if (_waiting.Remove (request, out var w))
				Looper.MainLooper.Enqueue (() => w.Caller.OnActivityResult (w.Code, resultCode, data));
		}

		internal static void Finish (Activity activity)
		{
			Looper.MainLooper.Enqueue (() => {
				if (_activities.Contains (activity))
					Remove (activity);
			});
		}

		// An activity that leaves the task is finishing, whether it finished itself or the task dropped it.
		static void Remove (Activity activity)
		{
			var top = activity == CurrentActivity;
			activity.IsFinishing = true;
			activity.Perform (Activity.Started);
			_activities.Remove (activity);
			if (top)
				CurrentActivity?.Perform (Activity.Resumed);
			foreach (var d in Dialogs.Where (d => d.Context == activity).ToList ())
				d.Dismiss ();
			activity.Perform (Activity.Destroyed);
		}
	}
}
