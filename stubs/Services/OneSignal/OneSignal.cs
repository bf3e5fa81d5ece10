// Stand-in for the OneSignal push SDK (Com.OneSignal): keeps the handler of opened notifications for the host; no push service.
using System.Collections.Generic;
using Com.OneSignal.Abstractions;

namespace Com.OneSignal
{
	public static class OneSignal
	{
		static readonly IOneSignal _current = new OneSignalShared ();

		public static IOneSignal Current {
			get { return _current; }
		}
	}
}

namespace Com.OneSignal.Abstractions
{
	public delegate void NotificationReceived (OSNotification notification);
	public delegate void NotificationOpened (OSNotificationOpenedResult result);

	public enum OSInFocusDisplayOption
	{
		None,
		InAppAlert,
		Notification
	}

	public interface IOneSignal
	{
		OneSignalShared.Builder StartInit (string appId);
		void SendTag (string key, string value);
	}

	public class OneSignalShared : IOneSignal
	{
		/// <summary>The handler the app gave; the host calls it to deliver a notification the user opens.</summary>
		public NotificationOpened Opened { get; private set; }

		public Builder StartInit (string appId)
		{
			return new Builder (this);
		}

		/// <summary>
		/// Sends nothing here; the SDK sends the tag to OneSignal.
		/// </summary>
		public void SendTag (string key, string value)
		{
		}

		public class Builder
		{
			readonly OneSignalShared _owner;

			internal Builder (OneSignalShared owner)
			{
				_owner = owner;
			}

			public Builder InFocusDisplaying (OSInFocusDisplayOption display)
			{
				return this;
			}

			public Builder HandleNotificationReceived (NotificationReceived handler)
			{
				// The handler is dropped, so no received notification ever reaches it in this
				// stub.
				return this;
			}

			public Builder HandleNotificationOpened (NotificationOpened handler)
			{
				_owner.Opened = handler;
				return this;
			}

			public Builder Settings (Dictionary<string, bool> settings)
			{
				return this;
			}

			public void EndInit ()
			{
			}
		}
	}

	public class OSNotificationPayload
	{
		public string body;
		public int badge;
		public Dictionary<string, object> additionalData = new Dictionary<string, object> ();
	}

	public class OSNotification
	{
		public OSNotificationPayload payload = new OSNotificationPayload ();
	}

	public class OSNotificationOpenedResult
	{
		public OSNotification notification;
	}
}
