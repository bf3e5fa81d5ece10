// Stand-in for Android.Net.Uri: a parsed URI string.
namespace Android.Net
{
	public class Uri : Java.Lang.Object
	{
		readonly string _uri;

		Uri (string uri) { _uri = uri; }

		public static Uri Parse (string uriString) { return new Uri (uriString); }

		public string Scheme { get { var i = _uri.IndexOf (':'); return i < 0 ? null : _uri.Substring (0, i); } }
		public string Path { get { return System.Uri.TryCreate (_uri, System.UriKind.Absolute, out var u) ? System.Uri.UnescapeDataString (u.AbsolutePath) : _uri; } }
		internal string LocalPath { get; set; }

		public override string ToString () { return _uri; }
	}
}
