using Android.App;

namespace App.Views
{
	public static class ProgressDialogFactory
	{
		/// <summary>
		/// A spinning progress dialog that the user cannot dismiss; the screen shows and dismisses it.
		/// </summary>
		public static ProgressDialog CreateProgressDialog(Activity activity)
		{
			var dialog = new ProgressDialog(activity);
			dialog.SetCancelable(false);
			return dialog;
		}
	}
}
