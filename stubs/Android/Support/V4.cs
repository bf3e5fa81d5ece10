// Stand-in for the support library v4 (Android.Support.V4.App, .Content): fragments and their managers, transactions, small helpers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.Support.V4.App
{
	public class FragmentActivity : Activity
	{
		FragmentManager _fragments;

		public FragmentManager SupportFragmentManager { get { return _fragments ?? (_fragments = new FragmentManager (this, null)); } }

		internal override void Dispatch (int state) { _fragments?.Dispatch (state); }
	}

	public class Fragment : Java.Lang.Object
	{
		internal int State;
		bool _created;
		FragmentManager _children;
		internal FragmentManager Manager;
		internal int ContainerId;
		internal string FragmentTag;

		public FragmentActivity Activity { get { return Manager?.Host; } }
		public bool IsAdded { get { return Manager != null; } }
		public Context Context { get { return Activity; } }
		public Resources Resources { get { return (Activity ?? throw new InvalidOperationException ("Fragment " + this + " not attached to Activity")).Resources; } }
		public Bundle Arguments { get; set; }
		public View View { get; private set; }
		public string Tag { get { return FragmentTag; } }
		public FragmentManager ChildFragmentManager { get { return _children ?? (_children = new FragmentManager (null, this)); } }

		public virtual void OnCreate (Bundle savedInstanceState) { }
		public virtual View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) { return null; }
		public virtual void OnViewCreated (View view, Bundle savedInstanceState) { }
		public virtual void OnViewStateRestored (Bundle savedInstanceState) { }
		public virtual void OnStart () { }
		public virtual void OnResume () { }
		public virtual void OnPause () { }
		public virtual void OnDestroy () { }
		public virtual void OnSaveInstanceState (Bundle outState) { }
		public virtual void OnActivityResult (int requestCode, int resultCode, Intent data) { }

		public void StartActivity (Intent intent) { Platform.StartActivity (Activity, intent, this); }
		public void StartActivityForResult (Intent intent, int requestCode) { Platform.StartActivity (Activity, intent, this, requestCode); }

		internal virtual void AttachView (ViewGroup container)
		{
			if (View != null)
				container?.AddView (View);
		}

		internal virtual void DetachView ()
		{
			(View?.Parent as ViewGroup)?.RemoveView (View);
		}

		internal void MoveTo (int target)
		{
			if (State == 0 && target > 0) {
				if (!_created) {
					// Saved state is never passed here: OnCreate, OnCreateView and
					// OnViewStateRestored always get null, while the support library passes the
					// saved bundle when a fragment is recreated.
					OnCreate (null);
					_created = true;
				}
				var container = ContainerId == 0 ? null : Manager.Container (ContainerId);
				View = OnCreateView (LayoutInflater.From (Activity), container, null);
				AttachView (container);
				if (View != null)
					OnViewCreated (View, null);
				OnViewStateRestored (null);
				State = Android.App.Activity.Created;
				_children?.Dispatch (State);
			}
			if (State == Android.App.Activity.Created && target > State) {
				OnStart ();
				State = Android.App.Activity.Started;
				Started ();
				_children?.Dispatch (State);
			}
			if (State == Android.App.Activity.Started && target > State) {
				OnResume ();
				State = Android.App.Activity.Resumed;
				_children?.Dispatch (State);
			}
			if (State == Android.App.Activity.Resumed && target < State) {
				_children?.Dispatch (Android.App.Activity.Started);
				OnPause ();
				State = Android.App.Activity.Started;
			}
			// Goes from started to created with no stop callback, and the next step drops the view
			// with no OnDestroyView call, while the support library calls onStop and onDestroyView
			// at these points.
			if (State == Android.App.Activity.Started && target < State) {
				_children?.Dispatch (Android.App.Activity.Created);
				State = Android.App.Activity.Created;
			}
			if (State == Android.App.Activity.Created && target < State) {
				_children?.Dispatch (Android.App.Activity.Destroyed);
				DetachView ();
				View = null;
				State = 0;
			}
			if (State == 0 && target < 0 && _created) {
				OnDestroy ();
				_created = false;
			}
		}

		internal virtual void Started () { }
	}

	public class DialogFragment : Fragment
	{
		bool _dismissing;

		public bool Cancelable { get; set; } = true;
		public Dialog Dialog { get; private set; }

		public virtual Dialog OnCreateDialog (Bundle savedInstanceState) { return new Dialog (Activity); }

		public void Show (FragmentManager manager, string tag)
		{
			manager.BeginTransaction ().Add (this, tag).Commit ();
		}

		public void Dismiss ()
		{
			if (_dismissing)
				return;
			_dismissing = true;
			Dialog?.Dismiss ();
			Manager?.BeginTransaction ().Remove (this).Commit ();
			_dismissing = false;
		}

		internal override void AttachView (ViewGroup container)
		{
			Dialog = OnCreateDialog (null);
			Dialog.SetCancelable (Cancelable);
			if (View != null)
				Dialog.SetContentView (View);
			Dialog.Dismissed += Dismiss;
		}

		internal override void Started () { Dialog?.Show (); }

		internal override void DetachView ()
		{
			if (Dialog != null) {
				Dialog.Dismissed -= Dismiss;
				Dialog.Dismiss ();
				Dialog = null;
			}
		}
	}

	public class FragmentManager : Java.Lang.Object
	{
		readonly FragmentActivity _activity;
		readonly Fragment _parent;
		readonly List<Fragment> _added = new List<Fragment> ();

		internal FragmentManager (FragmentActivity activity, Fragment parent)
		{
			_activity = activity;
			_parent = parent;
		}

		internal FragmentActivity Host { get { return _parent != null ? _parent.Activity : _activity; } }
		int HostState { get { return _parent != null ? _parent.State : _activity.State; } }

		public IList<Fragment> Fragments { get { return _added.ToList (); } }

		public FragmentTransaction BeginTransaction () { return new FragmentTransaction (this); }
		public Fragment FindFragmentById (int id) { return _added.LastOrDefault (f => f.ContainerId == id); }
		public Fragment FindFragmentByTag (string tag) { return _added.LastOrDefault (f => f.Tag == tag); }
		/// <summary>
		/// Stores the fragment object itself in the bundle, while the support library stores a key
		/// that GetFragment uses to find the fragment again after recreation.
		/// </summary>
		public void PutFragment (Bundle bundle, string key, Fragment fragment) { bundle.Put (key, fragment); }
		public Fragment GetFragment (Bundle bundle, string key) { return bundle.Get<Fragment> (key, null); }

		internal ViewGroup Container (int id)
		{
			var root = _parent != null ? _parent.View : Host.Window.DecorView;
			return root?.FindViewById (id) as ViewGroup ?? throw new ArgumentException ("No view found for id 0x" + id.ToString ("x") + " (" + Platform.ResourceName (id) + ") for fragment");
		}

		internal void Dispatch (int state)
		{
			foreach (var f in _added.ToList ())
				if (_added.Contains (f))
					f.MoveTo (state);
		}

		void Attach (Fragment f)
		{
			f.Manager = this;
			_added.Add (f);
			f.MoveTo (HostState);
		}

		void Detach (Fragment f)
		{
			_added.Remove (f);
			f.MoveTo (Android.App.Activity.Destroyed);
			f.Manager = null;
		}

		internal void Execute (List<(char Op, Fragment Fragment)> ops)
		{
			foreach (var (op, f) in ops)
				if (op == 'a')
					Attach (f);
				else if (_added.Contains (f))
					Detach (f);
		}
	}

	public class FragmentTransaction : Java.Lang.Object
	{
		readonly FragmentManager _manager;
		readonly List<(char Op, Fragment Fragment)> _ops = new List<(char, Fragment)> ();

		internal FragmentTransaction (FragmentManager manager) { _manager = manager; }

		public FragmentTransaction Add (int containerViewId, Fragment fragment) { return Add (containerViewId, fragment, null); }
		public FragmentTransaction Add (Fragment fragment, string tag) { return Add (0, fragment, tag); }

		public FragmentTransaction Add (int containerViewId, Fragment fragment, string tag)
		{
			fragment.ContainerId = containerViewId;
			fragment.FragmentTag = tag;
			_ops.Add (('a', fragment));
			return this;
		}

		public FragmentTransaction Replace (int containerViewId, Fragment fragment) { return Replace (containerViewId, fragment, null); }

		public FragmentTransaction Replace (int containerViewId, Fragment fragment, string tag)
		{
			foreach (var f in _manager.Fragments.Where (f => f.ContainerId == containerViewId && f != fragment))
				_ops.Add (('r', f));
			return Add (containerViewId, fragment, tag);
		}

		public FragmentTransaction Remove (Fragment fragment)
		{
			_ops.Add (('r', fragment));
			return this;
		}

		/// <summary>
		/// The animation ids are ignored, and no transition ever runs.
		/// </summary>
		public FragmentTransaction SetCustomAnimations (int enter, int exit) { return this; }
		public FragmentTransaction SetCustomAnimations (int enter, int exit, int popEnter, int popExit) { return this; }

		public int Commit ()
		{
			// Runs the operations at once, while the support library schedules a committed
			// transaction to run later on the main thread.
			_manager.Execute (_ops);
			return -1;
		}
	}

	public static class NavUtils
	{
		public static Intent GetParentActivityIntent (Activity sourceActivity)
		{
			var parent = sourceActivity.GetType ().GetCustomAttribute<ActivityAttribute> ()?.ParentActivity;
			return parent == null ? null : new Intent (sourceActivity, parent);
		}

		public static void NavigateUpTo (Activity sourceActivity, Intent upIntent)
		{
			upIntent.AddFlags (ActivityFlags.ClearTop);
			sourceActivity.StartActivity (upIntent);
			sourceActivity.Finish ();
		}
	}

	public sealed class TaskStackBuilder : Java.Lang.Object
	{
		readonly Context _context;

		TaskStackBuilder (Context context) { _context = context; }

		public List<Intent> Intents { get; } = new List<Intent> ();

		public static TaskStackBuilder Create (Context context) { return new TaskStackBuilder (context); }

		public TaskStackBuilder AddParentStack (Java.Lang.Class sourceActivityClass)
		{
			var at = Intents.Count;
			for (var t = sourceActivityClass.Type.GetCustomAttribute<ActivityAttribute> ()?.ParentActivity; t != null; t = t.GetCustomAttribute<ActivityAttribute> ()?.ParentActivity)
				Intents.Insert (at, new Intent (_context, t));
			return this;
		}

		public TaskStackBuilder AddNextIntent (Intent nextIntent)
		{
			Intents.Add (nextIntent);
			return this;
		}
	}
}

namespace Android.Support.V4.Content
{
	public static class ContextCompat
	{
		public static Drawable GetDrawable (Context context, int id) { return context.Resources.GetDrawable (id); }
	}

	public class FileProvider : Java.Lang.Object
	{
		public static Android.Net.Uri GetUriForFile (Context context, string authority, Java.IO.File file)
		{
			// The content path is the file's path relative to the data folder, with no path name
			// from the provider's XML configuration as the support library adds. A file outside
			// that folder is not rejected here, while the support library throws.
			var path = System.IO.Path.GetRelativePath (Context.DataFolder, file.AbsolutePath).Replace ('\\', '/');
			var uri = Android.Net.Uri.Parse ("content://" + authority + "/" + string.Join ("/", path.Split ('/').Select (Uri.EscapeDataString)));
			uri.LocalPath = file.AbsolutePath;
			return uri;
		}
	}
}
