// Stand-in for Android.Webkit: a web view that keeps the url it is given and tells its client the page has loaded.
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Webkit
{
	public interface IWebResourceRequest
	{
		Android.Net.Uri Url { get; }
	}

	public class WebViewClient : Java.Lang.Object
	{
		public virtual void OnPageFinished (WebView view, string url) { }
		public virtual bool ShouldOverrideUrlLoading (WebView view, string url) { return false; }
		public virtual bool ShouldOverrideUrlLoading (WebView view, IWebResourceRequest request) { return ShouldOverrideUrlLoading (view, request.Url.ToString ()); }
	}

	public class WebView : ViewGroup
	{
		WebViewClient _client = new WebViewClient ();

		public WebView (Context context) : base (context) { }
		public WebView (Context context, IAttributeSet attrs) : base (context, attrs) { }

		public string Url { get; private set; }

		public void SetWebViewClient (WebViewClient client) { _client = client; }

		public void LoadUrl (string url)
		{
			Url = url;
			Post (() => _client.OnPageFinished (this, url));
		}
	}
}
