// Stand-in for the Android.App dialogs: windows of views listed in Platform while they show; their buttons and items are views to tap.
using System;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.App
{
	public class Dialog : Java.Lang.Object
	{
		public Dialog (Context context)
		{
			Context = context;
			Window = new Window (context);
		}

		public Context Context { get; private set; }
		public Window Window { get; private set; }
		public bool IsShowing { get; private set; }
		internal bool Cancelable = true;
		internal event Action Dismissed;

		public void SetCancelable (bool flag) { Cancelable = flag; }
		public bool RequestWindowFeature (int featureId) { return Window.RequestFeature ((WindowFeatures)featureId); }
		/// <summary>
		/// This stub ignores the flag; Android closes the dialog on an outside touch when it is
		/// set.
		/// </summary>
		public void SetCanceledOnTouchOutside (bool cancel) { }
		public void SetContentView (View view) { Window.SetContentView (view); }
		public void SetContentView (int layoutResID) { Window.SetContentView (layoutResID); }
		public View FindViewById (int id) { return Window.DecorView.FindViewById (id); }
		public T FindViewById<T> (int id) where T : View { return (T)FindViewById (id); }

		public virtual void Show ()
		{
			if (IsShowing)
				return;
			IsShowing = true;
			Platform.Dialogs.Add (this);
			Window.RequestLayout ();
		}

		public virtual void Dismiss ()
		{
			if (!IsShowing)
				return;
			IsShowing = false;
			Platform.Dialogs.Remove (this);
			Dismissed?.Invoke ();
		}

		/// <summary>
		/// Here Cancel only dismisses; Android also calls the cancel listener first.
		/// </summary>
		public void Cancel () { Dismiss (); }
	}

	public class AlertDialog : Dialog
	{
		readonly LinearLayout _panel;
		readonly TextView _title, _message;

		protected internal AlertDialog (Context context) : base (context)
		{
			_panel = new LinearLayout (context) { Orientation = Orientation.Vertical };
			_title = new TextView (context) { Id = Android.Resource.Id.Title, Visibility = ViewStates.Gone };
			_message = new TextView (context) { Id = Android.Resource.Id.Message, Visibility = ViewStates.Gone };
			_panel.AddView (_title);
			_panel.AddView (_message);
			SetContentView (_panel);
		}

		public void SetTitle (string title)
		{
			_title.Text = title;
			_title.Visibility = string.IsNullOrEmpty (title) ? ViewStates.Gone : ViewStates.Visible;
		}

		public void SetMessage (string message)
		{
			_message.Text = message;
			_message.Visibility = string.IsNullOrEmpty (message) ? ViewStates.Gone : ViewStates.Visible;
		}

		internal void AddView (View view) { _panel.AddView (view); }

		public class Builder : Java.Lang.Object
		{
			readonly Context _context;
			string _title, _message;
			bool _cancelable = true;
			string [] _items;
			EventHandler<DialogClickEventArgs> _itemsHandler;
			readonly (string Text, EventHandler<DialogClickEventArgs> Handler) [] _buttons = new (string, EventHandler<DialogClickEventArgs>) [2];

			public Builder (Context context) { _context = context; }

			public Builder SetTitle (string title) { _title = title; return this; }
			public Builder SetMessage (string message) { _message = message; return this; }
			public Builder SetCancelable (bool cancelable) { _cancelable = cancelable; return this; }
			public Builder SetPositiveButton (string text, EventHandler<DialogClickEventArgs> handler) { _buttons [0] = (text, handler); return this; }
			public Builder SetNegativeButton (string text, EventHandler<DialogClickEventArgs> handler) { _buttons [1] = (text, handler); return this; }

			public Builder SetItems (string [] items, EventHandler<DialogClickEventArgs> handler)
			{
				_items = items;
				_itemsHandler = handler;
				return this;
			}

			public AlertDialog Create ()
			{
				var dialog = new AlertDialog (_context);
				dialog.SetTitle (_title);
				dialog.SetMessage (_message);
				dialog.SetCancelable (_cancelable);
				if (_items != null) {
					var list = new ListView (_context) { Id = Android.Resource.Id.List, Adapter = new ArrayAdapter<string> (_context, 0, _items) };
					list.ItemClick += (s, e) => {
						_itemsHandler?.Invoke (dialog, new DialogClickEventArgs (e.Position));
						dialog.Dismiss ();
					};
					dialog.AddView (list);
				}
				int [] ids = { Android.Resource.Id.Button1, Android.Resource.Id.Button2 };
				// Only positive and negative buttons can be built here. The Android builder also
				// offers a neutral button.
				for (var i = 0; i < ids.Length; i++) {
					var (text, handler) = _buttons [i];
					if (text == null)
						continue;
					var which = -1 - i;
					var button = new Button (_context) { Id = ids [i], Text = text };
					button.Click += (s, e) => {
						handler?.Invoke (dialog, new DialogClickEventArgs (which));
						dialog.Dismiss ();
					};
					dialog.AddView (button);
				}
				return dialog;
			}

			public AlertDialog Show ()
			{
				var dialog = Create ();
				dialog.Show ();
				return dialog;
			}
		}
	}

	public class ProgressDialog : AlertDialog
	{
		public ProgressDialog (Context context) : base (context) { AddView (new ProgressBar (context)); }
	}

	public class DatePickerDialog : AlertDialog
	{
		/// <summary>
		/// This stub keeps the listener but never calls it, unlike Android, which reports the
		/// chosen date to it.
		/// </summary>
		public DatePickerDialog (Context context, IOnDateSetListener listener, int year, int month, int dayOfMonth) : base (context)
		{
			Year = year;
			Month = month;
			DayOfMonth = dayOfMonth;
			SetMessage (new DateTime (year, month + 1, dayOfMonth).ToString ("yyyy-MM-dd"));
		}

		public int Year { get; private set; }
		public int Month { get; private set; }
		public int DayOfMonth { get; private set; }

		public interface IOnDateSetListener { }
	}

	public class DialogFragment : Android.Support.V4.App.DialogFragment
	{
	}
}
