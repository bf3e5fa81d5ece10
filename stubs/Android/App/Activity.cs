// Stand-in for Android.App.Activity: one screen; Platform runs its lifecycle and keeps the stack.
using System;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
	public class Activity : Context
	{
		internal const int Destroyed = -1, Created = 1, Started = 2, Resumed = 3;
		internal int State;
		Window _window;

		public Intent Intent { get; set; }
		public bool IsFinishing { get; internal set; }
		public bool IsTaskRoot { get { return Platform.Activities.FirstOrDefault () == this; } }
		public Window Window { get { return _window ?? (_window = new Window (this)); } }
		public LayoutInflater LayoutInflater { get { return LayoutInflater.From (this); } }
		public View CurrentFocus { get { return Window.DecorView.FindFocus (); } }

		public void SetContentView (int layoutResID) { Window.SetContentView (layoutResID); }
		public void SetContentView (View view) { Window.SetContentView (view); }
		public View FindViewById (int id) { return Window.DecorView.FindViewById (id); }
		public T FindViewById<T> (int id) where T : View { return (T)FindViewById (id); }

		public void RunOnUiThread (Action action)
		{
			if (Looper.MainLooper.Thread == System.Threading.Thread.CurrentThread)
				action ();
			else
				Looper.MainLooper.Enqueue (action);
		}

		/// <summary>
		/// This stub ignores both animations; Android uses them for the next transition.
		/// </summary>
		public void OverridePendingTransition (int enterAnim, int exitAnim) { }

		public virtual void Finish ()
		{
			if (IsFinishing)
				return;
			IsFinishing = true;
			Platform.Finish (this);
		}

		public override void StartActivity (Intent intent) { Platform.StartActivity (this, intent, this); }
		/// <summary>
		/// This stub ignores requestCode, so no result ever comes back, unlike Android.
		/// </summary>
		public virtual void StartActivityForResult (Intent intent, int requestCode) { Platform.StartActivity (this, intent, this); }

		public virtual void OnBackPressed () { Finish (); }
		public virtual bool OnOptionsItemSelected (IMenuItem item) { return false; }
		public virtual bool DispatchTouchEvent (MotionEvent ev) { return false; }
		public virtual void OnCreate (Bundle savedInstanceState, PersistableBundle persistentState) { OnCreate (savedInstanceState); }

		protected internal virtual void OnCreate (Bundle savedInstanceState) { }
		protected internal virtual void OnResume () { }
		protected internal virtual void OnPostResume () { }
		protected internal virtual void OnPause () { }
		protected internal virtual void OnDestroy () { }
		protected internal virtual void OnNewIntent (Intent intent) { }
		protected internal virtual void OnSaveInstanceState (Bundle outState) { }
		protected internal virtual void OnRestoreInstanceState (Bundle savedInstanceState) { }

		internal void NewIntent (Intent intent) { OnNewIntent (intent); }

		internal virtual void Dispatch (int state) { }

		internal void Perform (int target)
		{
			if (State == 0 && target > 0) {
				State = Created;
				OnCreate (null);
				Dispatch (Created);
			}
			// This stub calls no OnStart or OnStop and always passes a null bundle to OnCreate,
			// unlike Android.
			if (State == Created && target > Created && !IsFinishing) {
				State = Started;
				Dispatch (Started);
			}
			if (State == Started && target > Started && !IsFinishing) {
				OnResume ();
				State = Resumed;
				OnPostResume ();
				Dispatch (Resumed);
			}
			if (State == Resumed && target < Resumed) {
				State = Started;
				Dispatch (Started);
				OnPause ();
			}
			if (State == Started && target < Started) {
				State = Created;
				Dispatch (Created);
			}
			if (State == Created && target < Created) {
				State = Destroyed;
				Dispatch (Destroyed);
				OnDestroy ();
			}
		}
	}
}
