using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using GalaSoft.MvvmLight.Views;

namespace Ixsavik.Toolkit.Services
{
	/// <summary>
	/// Opens the activity configured for a page key. A parameter stays here under a key that the
	/// intent carries, and the new activity reads it back with GetParameter.
	/// </summary>
	public class NavigationService : INavigationService
	{
		const string ParameterKey = "NavigationParameterKey";

		readonly Dictionary<string, Type> _pagesByKey = new Dictionary<string, Type> ();
		readonly Dictionary<string, object> _parameters = new Dictionary<string, object> ();

		public string CurrentPageKey {
			get {
				var current = BaseActivity.CurrentActivity;
				return current == null ? null : _pagesByKey.FirstOrDefault (p => p.Value == current.GetType ()).Key;
			}
		}

		public void Configure (string key, Type activityType)
		{
			_pagesByKey [key] = activityType;
		}

		public void GoBack ()
		{
			BaseActivity.CurrentActivity.OnBackPressed ();
		}

		public void NavigateTo (string pageKey)
		{
			NavigateTo (pageKey, null, false);
		}

		public void NavigateTo (string pageKey, object parameter)
		{
			NavigateTo (pageKey, parameter, false);
		}

		/// <summary>
		/// With finishCurrent the page that navigates closes, so going back skips it (a finished
		/// quiz or battle is replaced by its result).
		/// </summary>
		public void NavigateTo (string pageKey, object parameter, bool finishCurrent)
		{
			var current = BaseActivity.CurrentActivity;
			if (current == null)
				throw new InvalidOperationException ("No current activity to navigate from");
			if (!_pagesByKey.ContainsKey (pageKey))
				throw new ArgumentException ("No page configured for key " + pageKey, nameof (pageKey));

			var intent = new Intent (current, _pagesByKey [pageKey]);
			if (parameter != null) {
				var id = Guid.NewGuid ().ToString ();
				lock (_parameters)
					_parameters [id] = parameter;
				intent.PutExtra (ParameterKey, id);
			}
			current.StartActivity (intent);
			if (finishCurrent)
				current.Finish ();
		}

		public T GetParameter<T> (Intent intent)
		{
			var id = intent == null ? null : intent.GetStringExtra (ParameterKey);
			object parameter = null;
			if (id != null)
				lock (_parameters)
					_parameters.TryGetValue (id, out parameter);
			return parameter is T ? (T)parameter : default (T);
		}
	}
}
