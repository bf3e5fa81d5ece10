using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Widget;
using App.Core.Debug;
using Ixsavik.Threading;

namespace App.Views
{
	/// <summary>
	/// Shows web images in image views: the placeholder (unless -1) at once, then the image once it
	/// has loaded, scaled down to fit maxSize. Loaded images are kept for the life of the process.
	/// A view shows only the image it was last asked for, so reused list rows stay right.
	/// </summary>
	public class ImageLoader
	{
		static readonly HttpClient Http = new HttpClient();
		static readonly Dictionary<string, Bitmap> Cache = new Dictionary<string, Bitmap>();

		readonly int _maxSize;
		readonly Dictionary<ImageView, string> _requested = new Dictionary<ImageView, string>();

		public ImageLoader(Context context, int maxSize)
		{
			_maxSize = maxSize;
		}

		public void DisplayImage(string url, ImageView imageView, int placeholderResId)
		{
			_requested[imageView] = url;

			Bitmap bitmap;
			lock (Cache)
				Cache.TryGetValue(_maxSize + " " + url, out bitmap);
			if (bitmap != null)
			{
				imageView.SetImageBitmap(bitmap);
				return;
			}

			if (placeholderResId != -1)
				imageView.SetImageResource(placeholderResId);
			if (string.IsNullOrEmpty(url))
				return;

			Task.Run(() => Load(url)).ContinueWith(loaded => MainThreadHelper.Dispatcher.BeginInvoke(() => {
				if (loaded.Result != null && _requested[imageView] == url)
					imageView.SetImageBitmap(loaded.Result);
			}));
		}

		async Task<Bitmap> Load(string url)
		{
			try
			{
				var bytes = await Http.GetByteArrayAsync(url);
				var bitmap = BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length);
				if (bitmap == null)
					return null;

				float scale = Math.Min(1f, (float)_maxSize / Math.Max(bitmap.Width, bitmap.Height));
				if (scale < 1f)
					bitmap = Bitmap.CreateScaledBitmap(bitmap, (int)(bitmap.Width * scale), (int)(bitmap.Height * scale), true);

				lock (Cache)
					Cache[_maxSize + " " + url] = bitmap;
				return bitmap;
			}
			catch (Exception e)
			{
				Log.Console("ImageLoader: cannot load " + url, e.Message);
				return null;
			}
		}
	}
}
