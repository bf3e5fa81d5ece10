using Android.App;
using Android.Content;
using Android.Views.InputMethods;

namespace App.Views
{
	public static class Keyboard
	{
		/// <summary>
		/// Hides the soft keyboard of the view that has the focus, if any.
		/// </summary>
		public static void HideSoftKeyboard(Activity activity)
		{
			var focused = activity.CurrentFocus;
			if (focused == null)
				return;

			var inputMethodManager = (InputMethodManager)activity.GetSystemService(Context.InputMethodService);
			inputMethodManager.HideSoftInputFromWindow(focused.WindowToken, 0);
		}
	}
}
