/*
 * Implements the dialog service by sending every overload to Show. Show builds an alert dialog on
 * the activity in front and returns a task that completes only when a button is pressed. The
 * positive button gives true and the negative one false, and the callback runs before the task
 * completes. The error overloads show only the exception's Message.
 */
using System;
using System.Threading.Tasks;
using Android.Support.V7.App;
using GalaSoft.MvvmLight.Views;

namespace Ixsavik.Toolkit.Services
{
	/// <summary>
	/// Shows messages as alert dialogs over the activity in front. They close only by one of their
	/// buttons, which ends the task.
	/// </summary>
	public class DialogService : IDialogService
	{
		public Task ShowError (string message, string title, string buttonText, Action afterHideCallback)
		{
			return ShowMessage (message, title, buttonText, afterHideCallback);
		}

		public Task ShowError (Exception error, string title, string buttonText, Action afterHideCallback)
		{
			return ShowMessage (error.Message, title, buttonText, afterHideCallback);
		}

		public Task ShowMessage (string message, string title)
		{
			return ShowMessage (message, title, "OK", null);
		}

		public Task ShowMessageBox (string message, string title)
		{
			return ShowMessage (message, title, "OK", null);
		}

		public Task ShowMessage (string message, string title, string buttonText, Action afterHideCallback)
		{
			// The bool result is dropped, so the callback takes no argument and callers see a
			// plain Task.
			return Show (message, title, buttonText, null, confirmed => afterHideCallback?.Invoke ());
		}

		public Task<bool> ShowMessage (string message, string title, string buttonConfirmText, string buttonCancelText, Action<bool> afterHideCallback)
		{
			return Show (message, title, buttonConfirmText, buttonCancelText, afterHideCallback);
		}

		Task<bool> Show (string message, string title, string confirmText, string cancelText, Action<bool> afterHideCallback)
		{
			var done = new TaskCompletionSource<bool> ();
			// This needs an activity that has resumed; the dialog belongs to whichever
			// BaseActivity resumed last.
			var builder = new AlertDialog.Builder (BaseActivity.CurrentActivity);
			builder.SetTitle (title);
			builder.SetMessage (message);
			// Without this, the back key could close the dialog without pressing a button, and the
			// task would never complete.
			builder.SetCancelable (false);
			builder.SetPositiveButton (confirmText, (sender, e) => {
				afterHideCallback?.Invoke (true);
				done.TrySetResult (true);
			});
			// With no cancel text, only the positive button exists, so the task can only finish
			// with true.
			if (cancelText != null)
				builder.SetNegativeButton (cancelText, (sender, e) => {
					afterHideCallback?.Invoke (false);
					done.TrySetResult (false);
				});
			builder.Show ();
			return done.Task;
		}
	}
}
