// Stand-in for the Facebook SDK (Xamarin.Facebook): login reports success with a stand-in Facebook token,
// the invite dialog records what was shared; results come back as activity results, as on a phone. Nothing is sent.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Widget;
using Xamarin.Facebook.Share.Model;
using Fragment = Android.Support.V4.App.Fragment;

namespace Xamarin.Facebook
{
	public static class FacebookSdk
	{
		/// <summary>
		/// Does nothing here; the SDK's SdkInitialize sets the SDK up with the given context.
		/// </summary>
		public static void SdkInitialize (Context context)
		{
		}
	}

	public class AccessToken : Java.Lang.Object
	{
		public AccessToken (string token, string userId)
		{
			Token = token;
			UserId = userId;
		}

		public string Token { get; private set; }
		public string UserId { get; private set; }
	}

	public class FacebookException : Exception
	{
		public FacebookException (string message) : base (message) { }
	}

	public interface IFacebookCallback
	{
		void OnCancel ();
		void OnError (FacebookException error);
		void OnSuccess (Java.Lang.Object result);
	}

	public interface ICallbackManager
	{
		bool OnActivityResult (int requestCode, int resultCode, Intent data);
	}

	public static class CallbackManagerFactory
	{
		public static ICallbackManager Create ()
		{
			return new CallbackManager ();
		}
	}

	/// <summary>Hands an activity result to the handler registered for its request code.</summary>
	class CallbackManager : ICallbackManager
	{
		internal const int ResultOk = -1;
		internal readonly Dictionary<int, Action<int>> Handlers = new Dictionary<int, Action<int>> ();

		public bool OnActivityResult (int requestCode, int resultCode, Intent data)
		{
			Action<int> handler;
			if (!Handlers.TryGetValue (requestCode, out handler))
				return false;
			handler (resultCode);
			return true;
		}

		internal static void Register (ICallbackManager manager, int requestCode, IFacebookCallback callback, Func<Java.Lang.Object> result)
		{
			((CallbackManager)manager).Handlers [requestCode] = resultCode => {
				if (resultCode == ResultOk)
					callback.OnSuccess (result ());
				else
					callback.OnCancel ();
			};
		}

		/// <summary>The Facebook screen closes: its result reaches the fragment on the main queue.</summary>
		internal static void Finish (Fragment fragment, int requestCode)
		{
			if (fragment != null)
				new Handler (Looper.MainLooper).Post (() => fragment.OnActivityResult (requestCode, ResultOk, null));
		}
	}
}

namespace Xamarin.Facebook.AppEvents
{
	public static class AppEventsLogger
	{
		/// <summary>
		/// Logs no event here, unlike the SDK, which records the app's activation.
		/// </summary>
		public static void ActivateApp (Application application)
		{
		}
	}
}

namespace Xamarin.Facebook.Login
{
	public class LoginResult : Java.Lang.Object
	{
		public LoginResult (AccessToken accessToken, ICollection<string> recentlyGrantedPermissions)
		{
			AccessToken = accessToken;
			RecentlyGrantedPermissions = recentlyGrantedPermissions;
		}

		public AccessToken AccessToken { get; private set; }
		public ICollection<string> RecentlyGrantedPermissions { get; private set; }
	}

	public class LoginManager
	{
		internal const int RequestCode = 64206;
		/// <summary>The one stand-in Facebook account: every login is this user, granted what was asked.</summary>
		public const string StandInToken = "stand-in-facebook-token";
		public const string StandInUserId = "stand-in-facebook-user";

		public static LoginManager Instance { get; } = new LoginManager ();

		internal LoginResult LogIn (ICollection<string> permissions)
		{
			return new LoginResult (new AccessToken (StandInToken, StandInUserId), new List<string> (permissions));
		}

		/// <summary>
		/// Does nothing here; the SDK's LogOut clears the current access token.
		/// </summary>
		public void LogOut ()
		{
		}
	}
}

namespace Xamarin.Facebook.Login.Widget
{
	/// <summary>A tap logs in and reports the result to the fragment's OnActivityResult.</summary>
	public class LoginButton : Button
	{
		readonly List<string> _permissions = new List<string> { "public_profile" };

		public LoginButton (Context context) : base (context) { Initialize (); }
		public LoginButton (Context context, IAttributeSet attrs) : base (context, attrs) { Initialize (); }
		public LoginButton (Context context, IAttributeSet attrs, int defStyleAttr) : base (context, attrs, defStyleAttr) { Initialize (); }

		void Initialize ()
		{
			// A tap reports success straight to the fragment's OnActivityResult, with no Facebook
			// login screen and never a cancel or an error. The SDK's button opens Facebook login
			// instead.
			Click += (sender, e) => CallbackManager.Finish (Fragment, LoginManager.RequestCode);
		}

		public Fragment Fragment { get; set; }

		public void SetReadPermissions (params string [] permissions)
		{
			_permissions.Clear ();
			_permissions.AddRange (permissions);
		}

		public void RegisterCallback (ICallbackManager callbackManager, IFacebookCallback callback)
		{
			CallbackManager.Register (callbackManager, LoginManager.RequestCode, callback, () => LoginManager.Instance.LogIn (_permissions));
		}
	}
}

namespace Xamarin.Facebook.Share.Model
{
	public class AppInviteContent : Java.Lang.Object
	{
		public string PreviewImageUrl { get; private set; }

		public class Builder
		{
			readonly AppInviteContent _content = new AppInviteContent ();

			/// <summary>
			/// The app link is ignored in this stub.
			/// </summary>
			public Builder SetApplinkUrl (string url) { return this; }
			public Builder SetPreviewImageUrl (string url) { _content.PreviewImageUrl = url; return this; }
			public AppInviteContent Build () { return _content; }
		}
	}
}

namespace Xamarin.Facebook.Share.Widget
{
	public class AppInviteDialog
	{
		const int RequestCode = 64213;
		readonly Fragment _fragment;

		public AppInviteDialog (Fragment fragment)
		{
			_fragment = fragment;
		}

		/// <summary>Every invite shown, in order.</summary>
		public static List<AppInviteContent> Shown { get; } = new List<AppInviteContent> ();

		public static bool CanShow ()
		{
			// Always true here; the SDK checks whether the invite dialog can be shown.
			return true;
		}

		public void RegisterCallback (ICallbackManager callbackManager, IFacebookCallback callback)
		{
			CallbackManager.Register (callbackManager, RequestCode, callback, () => new Result ());
		}

		public void Show (AppInviteContent content)
		{
			Shown.Add (content);
			CallbackManager.Finish (_fragment, RequestCode);
		}

		public class Result : Java.Lang.Object
		{
		}
	}
}
