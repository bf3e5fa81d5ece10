/*
 * Shows a web page of useful links for the current locale inside a WebView. Links tapped on that
 * page are opened with WebBrowserHelper instead of inside the WebView. The page URL comes from
 * formatting the configured UsefulLinksUrl with the current culture name. The WebView stays hidden
 * until LinksWebViewClient reports that a page has finished loading.
 */
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Webkit;

using Ixsavik;
using Ixsavik.Language;
using Ixsavik.Toolkit;

using App.Core;
using App.Core.Comm;
using App.Core.Styles;

namespace App.Fragments
{
	public class UsefulLinksFragment: BaseFragment
	{
		private WebView _webview;
		private IConfigApi _config;

		#region Factory methods

		public static UsefulLinksFragment NewInstance()
		{
			return new UsefulLinksFragment {Arguments = new Android.OS.Bundle()};
		}

		#endregion

		public UsefulLinksFragment()
		{
			_config = Config.Instance<IConfigApi>();
			_baseStyles = BaseStyles.GetHomeSchema();
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState)
		{
			var countryCode = Locale.Instance.CultureInfo.Name;
			// If the template contains {0}, a culture name such as fr-FR is inserted at that
			// point.
			var url = string.Format(_config.UsefulLinksUrl, countryCode);

			var view = base.OnCreateView(inflater, container, savedInstanceState);
			_webview = view.FindViewById<WebView>(Resource.Id.webview);
			_webview.SetWebViewClient(new LinksWebViewClient(Activity, _baseStyles));
			_webview.LoadUrl(url);
			// LoadUrl returns before the page loads, so hiding the view now lets OnPageFinished
			// reveal it only once content is there.
			_webview.Visibility = ViewStates.Gone;

			InitBaseStyles();

			return view;
		}

		public override void OnResume()
		{
			base.OnResume();

			AnalyticsHelper.Instance.SendView("UsefulLinks");
		}

		protected override int LayoutResource => Resource.Layout.UsefulLinks;
	}

	public class LinksWebViewClient: WebViewClient
	{
		private WebBrowserHelper _webHelper;

		public LinksWebViewClient(Android.App.Activity activity, BaseStyles baseStyles)
		{
			_webHelper = new WebBrowserHelper(activity, baseStyles);
		}

		public override void OnPageFinished(WebView view, string url)
		{
			view.Visibility = ViewStates.Visible;
		}

		/// <summary>
		/// Returning true tells the WebView that the app handled the navigation, so the WebView
		/// does not load the URL itself.
		/// </summary>
		public override bool ShouldOverrideUrlLoading(WebView view, string url)
		{
			_webHelper.OpenUrl(url);
			return true;
		}

		/// <summary>
		/// Newer Android versions call this request-based overload, so it repeats the string
		/// version's behaviour with the request URL.
		/// </summary>
		public override bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request)
		{
			_webHelper.OpenUrl(request.Url.ToString());
			return true;
		}
	}
}
