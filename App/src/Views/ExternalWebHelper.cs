using Android.Content;

namespace App.Views
{
	public static class ExternalWebHelper
	{
		/// <summary>
		/// Opens the url in the app the system chooses for it, usually the browser.
		/// </summary>
		public static void OpenUrl(Context context, string url)
		{
			context.StartActivity(CreateIntent(url));
		}

		internal static Intent CreateIntent(string url)
		{
			return new Intent(Intent.ActionView, Android.Net.Uri.Parse(url));
		}
	}
}
