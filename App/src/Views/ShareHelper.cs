using Android.Content;
using Android.Graphics;
using App.Helpers;

namespace App.Views
{
	public static class ShareHelper
	{
		/// <summary>
		/// Shares the text with the image attached, through the apps the system offers.
		/// </summary>
		public static void Share(Context context, Bitmap image, string text)
		{
			var intent = new Intent(Intent.ActionSend);
			intent.SetType("image/png");
			intent.PutExtra(Intent.ExtraText, text);
			intent.PutExtra(Intent.ExtraStream, FileProviderHelper.CreateTempImageFile(context, "share.png", image));
			intent.AddFlags(ActivityFlags.GrantReadUriPermission);
			context.StartActivity(Intent.CreateChooser(intent, null));
		}
	}
}
