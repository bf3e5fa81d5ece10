// The start, standing in for the phone: creates the app's Application through the Android stand-in, starts its launcher
// activity, pumps the main queue, then reads commands: screen, tap ID [TEXT], type ID TEXT, key ID (the keyboard's action key), item ID N,
// touch ID [N], seek ID N (moves a slider to step N), push TYPE [BATTLEID] [TEXT] (the user opens a notification), wait MS, pick FILE (answers
// the gallery), back, quit (closes every screen; ID: a Resource.Id name; TEXT picks among views of one id; touch: a finger down and up on the view or its child N).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Webkit;
using Android.Widget;

namespace Host
{
	public class Host
	{
		// After each step the main queue is pumped while the app is at work, see Pump.
		public int Quiet = 300, Timeout = 30000;
		int _intents;
		// The app's work is what runs in the context of a step, and what that starts: threads at it and web requests under way.
		static readonly AsyncLocal<bool> _step = new AsyncLocal<bool> (c => {
			if (c.ThreadContextChanged)
				Interlocked.Add (ref _working, c.CurrentValue ? 1 : -1);
		});
		static int _working, _requests;

		static Host ()
		{
			ActivitySource.AddActivityListener (new ActivityListener {
				ShouldListenTo = s => s.Name == "System.Net.Http",
				Sample = (ref ActivityCreationOptions<ActivityContext> o) => ActivitySamplingResult.PropagationData,
				ActivityStarted = a => {
					if (_step.Value) {
						a.SetCustomProperty ("step", true);
						Interlocked.Increment (ref _requests);
					}
				},
				ActivityStopped = a => {
					if (a.GetCustomProperty ("step") != null)
						Interlocked.Decrement (ref _requests);
				}
			});
		}

		// Starts the app; the database goes to $HOME/Documents, which the phone's documents folder stands for.
		public string Start ()
		{
			Directory.CreateDirectory (Path.Combine (Environment.GetFolderPath (Environment.SpecialFolder.UserProfile), "Documents"));
			return Step (() => Platform.Start (typeof (App.AppController).Assembly));
		}

		// Runs one command line and returns what it prints.
		public string Run (string line)
		{
			var words = line.Trim ().Split (new [] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
			try {
				switch (words.Length == 0 ? "" : words [0]) {
				case "":
					return "";
				case "quit":
					return Step (() => Platform.Activities.Reverse ().ToList ().ForEach (a => a.Finish ()));
				case "screen":
					return Screen ();
				case "tap":
					var view = Find (words [1], words.Length > 2 ? words [2] : null);
					if (!view.Enabled)
						return "error: " + words [1] + " is disabled\n";
					return Step (() => view.PerformClick ());
				case "type":
					var text = (TextView)Find (words [1]);
					return Step (() => { text.RequestFocus (); text.Text = words.Length > 2 ? words [2] : ""; });
				case "key":
					var field = (TextView)Find (words [1]);
					return Step (() => field.OnEditorAction (field.ImeOptions));
				case "seek":
					var seekBar = (SeekBar)Find (words [1]);
					if (!seekBar.Enabled)
						return "error: " + words [1] + " is disabled\n";
					return Step (() => seekBar.Progress = int.Parse (words [2]));
				case "push":
					return Push (words [1], words.Length > 2 ? words [2] : "");
				case "item":
					return Item (Find (words [1]), int.Parse (words [2].Trim ()));
				case "pick":
					var pick = Platform.Intents.LastOrDefault (i => i.Action == Android.Content.Intent.ActionPick);
					if (pick == null)
						return "error: no gallery open\n";
					return Step (() => Platform.Answer (pick, -1, new Android.Content.Intent ().SetData (Android.Net.Uri.Parse ("file://" + Path.GetFullPath (words [1])))));
				case "touch":
					return Touch (Find (words [1]), words.Length > 2 ? int.Parse (words [2]) : -1);
				case "wait":
					Thread.Sleep (int.Parse (words [1]));
					return Step (() => { });
				case "back":
					return Step (Platform.Back);
				default:
					return "error: unknown command " + words [0] + " (screen, tap ID [TEXT], type ID TEXT, key ID, item ID N, touch ID [N], seek ID N, push TYPE [BATTLEID] [TEXT], wait MS, pick FILE, back, quit)\n";
				}
			} catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is InvalidCastException || e is ArgumentException) {
				return "error: " + (e is ArgumentException ? e.Message : line.Trim () + ": wrong arguments") + "\n";
			}
		}

		string Item (View view, int n)
		{
			if (view is Spinner spinner)
				return n < spinner.Count ? Step (() => spinner.SetSelection (n)) : "error: no item " + n + "\n";
			var row = (view as ViewGroup)?.GetChildAt (n);
			if (row == null)
				return "error: no item " + n + "\n";
			if (view is ListView list)
				return Step (() => { if (!list.PerformItemClick (row, n, list.Adapter.GetItemId (n))) row.PerformClick (); });
			return Step (() => row.PerformClick ());
		}

		// A notification the user opens, delivered through the handler that the app gave the push stand-in.
		string Push (string type, string rest)
		{
			var push = (Com.OneSignal.Abstractions.OneSignalShared)Com.OneSignal.OneSignal.Current;
			if (push.Opened == null)
				return "error: no notification handler\n";
			var notification = new Com.OneSignal.Abstractions.OSNotification ();
			notification.payload.additionalData ["type"] = type;
			var words = rest.Split (new [] { ' ' }, 2);
			if (int.TryParse (words [0], out _)) {
				notification.payload.additionalData ["battleId"] = words [0];
				rest = words.Length > 1 ? words [1] : "";
			}
			notification.payload.body = rest;
			return Step (() => push.Opened (new Com.OneSignal.Abstractions.OSNotificationOpenedResult { notification = notification }));
		}

		// Runs an action on the main thread and pumps; a crash of the app is printed.
		string Step (Action action)
		{
			var outer = _step.Value;
			_step.Value = true;
			try {
				new Handler (Looper.MainLooper).Post (action);
				Pump ();
				return "";
			} catch (Exception e) {
				return "crash: " + e + "\n";
			} finally {
				_step.Value = outer;
			}
		}

		// Pumps until nothing was queued for Quiet ms, the app has no thread at work and no web request under way, and the
		// thread pool has no work waiting (which may be the app's), or for Timeout ms at most.
		public void Pump ()
		{
			var end = DateTime.UtcNow.AddMilliseconds (Timeout);
			Func<bool> busy = () => _working > 0 || _requests > 0 || ThreadPool.PendingWorkItemCount > 0;
			Looper.MainLooper.RunUntilIdle (Quiet);
			while (busy () && DateTime.UtcNow < end) {
				while (busy () && DateTime.UtcNow < end)
					Thread.Sleep (10);
				Looper.MainLooper.RunUntilIdle (Quiet);
			}
		}

		static int Id (string name)
		{
			var field = name.StartsWith ("android:")
				? typeof (Android.Resource.Id).GetField (name.Substring (8), System.Reflection.BindingFlags.IgnoreCase | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static)
				: typeof (App.Resource.Id).GetField (name);
			if (field == null)
				throw new ArgumentException ("no id " + name);
			return (int)field.GetValue (null);
		}

		// The dialog on top, else the current activity: what a person sees and can touch.
		static View Root {
			get { return Platform.CurrentDialog?.Window.DecorView ?? Platform.CurrentActivity?.Window.DecorView; }
		}

		static View Find (string name, string text = null)
		{
			var id = Id (name);
			return Shown (Root).FirstOrDefault (v => v.Id == id && (text == null || (v as TextView)?.Text == text))
				?? throw new ArgumentException ("no " + name + (text == null ? "" : " \"" + text + "\"") + " on screen");
		}

		// A finger put down and lifted at the middle of the view, or of its child N, through the activity's touch dispatch.
		string Touch (View view, int n)
		{
			var target = n < 0 ? view : (view as ViewGroup)?.GetChildAt (n) ?? throw new ArgumentException ("no item " + n);
			var at = new int [2];
			target.GetLocationInWindow (at);
			float x = at [0] + target.Width / 2f, y = at [1] + target.Height / 2f;
			var activity = Platform.CurrentActivity;
			return Step (() => {
				activity.DispatchTouchEvent (new MotionEvent (MotionEventActions.Down, x, y));
				activity.DispatchTouchEvent (new MotionEvent (MotionEventActions.Up, x, y));
			});
		}

		static IEnumerable<View> Shown (View view)
		{
			if (view == null || view.Visibility != ViewStates.Visible)
				yield break;
			yield return view;
			if (view is ViewGroup group && !(view is Spinner))
				for (var i = 0; i < group.ChildCount; i++)
					foreach (var v in Shown (group.GetChildAt (i)))
						yield return v;
		}

		// The current activity's visible views, the open dialog, and the outside intents since the last screen.
		string Screen ()
		{
			var s = new StringBuilder ();
			var activity = Platform.CurrentActivity;
			s.Append (activity == null ? "no activity\n" : activity.GetType ().Name + "\n");
			if (activity != null)
				Print (s, activity.Window.DecorView, 1, null);
			if (Platform.CurrentDialog != null) {
				s.Append ("dialog\n");
				Print (s, Platform.CurrentDialog.Window.DecorView, 1, null);
			}
			foreach (var i in Platform.Intents.Skip (_intents))
				s.Append ("intent " + i + "\n");
			_intents = Platform.Intents.Count;
			return s.ToString ();
		}

		static void Print (StringBuilder s, View view, int depth, string prefix)
		{
			if (view.Visibility != ViewStates.Visible)
				return;
			var text = (view as TextView)?.Text;
			var line = view.Id != 0 || !string.IsNullOrEmpty (text) || prefix != null;
			if (line) {
				s.Append (new string (' ', 2 * depth) + prefix + (view.Id != 0 ? Platform.ResourceName (view.Id) ?? view.Id.ToString () : "-") + " " + view.GetType ().Name);
				if (!string.IsNullOrEmpty (text))
					s.Append (" \"" + text + "\"");
				if (view is TextView t && t.Error != null)
					s.Append (" error=\"" + t.Error + "\"");
				if (view is CompoundButton c && c.Checked)
					s.Append (" [checked]");
				if (!view.Enabled)
					s.Append (" [disabled]");
				if (view is WebView web && web.Url != null)
					s.Append (" url=" + web.Url);
				s.Append ("\n");
				depth++;
			}
			if (view is Spinner spinner) {
				for (var i = 0; i < spinner.Count; i++)
					s.Append (new string (' ', 2 * depth) + "#" + i + " \"" + spinner.Adapter.GetItem (i) + "\"" + (i == spinner.SelectedItemPosition ? " [selected]" : "") + "\n");
				return;
			}
			if (view is ViewGroup group)
				for (var i = 0; i < group.ChildCount; i++)
					Print (s, group.GetChildAt (i), depth, view is AdapterView || view is RecyclerView ? "#" + i + " " : null);
		}

		public static void Main ()
		{
			var host = new Host ();
			Console.Write (host.Start ());
			string line;
			while ((line = Console.ReadLine ()) != null) {
				Console.Write (host.Run (line));
				if (line.Trim () == "quit")
					break;
			}
		}
	}
}
