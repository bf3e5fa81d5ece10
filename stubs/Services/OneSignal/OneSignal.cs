// Stand-in for the OneSignal push SDK (Com.OneSignal): keeps the app id, settings, handlers and tags it is given; no push service.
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
		public string AppId { get; private set; }
		public bool Initialized { get; private set; }
		public OSInFocusDisplayOption InFocusDisplayType { get; private set; }
		public Dictionary<string, bool> InitSettings { get; private set; }
		/// <summary>The handlers the app gave; the host calls them to deliver a notification.</summary>
		public NotificationReceived Received { get; private set; }
		public NotificationOpened Opened { get; private set; }
		public Dictionary<string, string> Tags { get; } = new Dictionary<string, string> ();

		public Builder StartInit (string appId)
		{
			AppId = appId;
			return new Builder (this);
		}

		public void SendTag (string key, string value)
		{
			Tags [key] = value;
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
				_owner.InFocusDisplayType = display;
				return this;
			}

			public Builder HandleNotificationReceived (NotificationReceived handler)
			{
				_owner.Received = handler;
				return this;
			}

			public Builder HandleNotificationOpened (NotificationOpened handler)
			{
				_owner.Opened = handler;
				return this;
			}

			public Builder Settings (Dictionary<string, bool> settings)
			{
				_owner.InitSettings = settings;
				return this;
			}

			public void EndInit ()
			{
				_owner.Initialized = true;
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
