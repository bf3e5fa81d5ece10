/*
 * Shared, lazily created helper for checking URLs.
 */
using System;

namespace App.Core
{
	public class NetHelper
	{
		private static NetHelper _instance;

		public static NetHelper Instance {
			get {
				if (_instance == null) {
					_instance = new NetHelper ();
				}

				return _instance;
			}
			protected set { 
				_instance = value;
			}
		}

		public bool IsUrlValid (string url)
		{
			Uri uri;
			return Uri.TryCreate(url, UriKind.Absolute, out uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
		}
	}
}
