using Android.App;
using App.Core.Styles;
using App.Views;

namespace App.Fragments
{
    /// <summary>
    /// Opens links in the browser with its toolbar in the screen's colour (the custom tab extras),
    /// so the page looks part of the screen it came from.
    /// </summary>
    public class WebBrowserHelper
    {
        const string ExtraSession = "android.support.customtabs.extra.SESSION";
        const string ExtraToolbarColor = "android.support.customtabs.extra.TOOLBAR_COLOR";

        readonly Activity _activity;
        readonly BaseStyles _styles;

        public WebBrowserHelper(Activity activity, BaseStyles styles)
        {
            _activity = activity;
            _styles = styles;
        }

        public void OpenUrl(string url)
        {
            var intent = ExternalWebHelper.CreateIntent(url);
            intent.PutExtra(ExtraSession, (string)null);
            intent.PutExtra(ExtraToolbarColor, _styles.ColorBackground.GetValue().ToArgb());
            _activity.StartActivity(intent);
        }
    }
}
