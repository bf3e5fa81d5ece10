/*
 * Turns OneSignal push notifications into Message objects and holds at most one until it may run.
 * Both OneSignal handlers feed HandleNotification, which reads the body, badge and extra data and
 * passes them to AddMessage. AddMessage builds a Message through the factory given to Init, stores
 * it as pending and calls EvaluateMessage. That method displays and then executes the message
 * unless messages are postponed, and turning PostponeMessages off evaluates again. Init must run
 * before RegisterPushToken and before any notification arrives.
 */
using System;
using Com.OneSignal;
using Com.OneSignal.Abstractions;
using App.Core.Model;
using System.Diagnostics;
using App.Core.Notification.Permissions;

namespace App.Core.Notification
{
    /// <summary>
    /// Display and Execute here only clear their own flag; message types made by the factory can
    /// override them to act.
    /// </summary>
    public class Message
    {
        public bool MustDisplay { get; set; }
        public bool MustExecute { get; set; }
        public string Content { get; set; }
        public int Badge { get; set; }
        public string BattleId { get; set; }
        public override string ToString()
        {
            return String.Format("[Message: MustDisplay={0}, MustExecute={1}, Content={2}, BattleId={3}", MustDisplay, MustExecute, Content, BattleId);
        }

        public Message()
        {
            MustDisplay = false;
            MustExecute = false;
            BattleId = null;
        }

        public virtual void Display()
        {
            MustDisplay = false;
        }

        public virtual void Execute()
        {
            MustExecute = false;
        }
    }

    public class NotificationManager
    {
        protected IMessageFactory _messageFactory { get; set; }

        protected Message _pendingMessage { get; set; }

        protected bool _postponeMessages { get; set; }

        /// <summary>
        /// Only a real change has an effect; going from true to false runs EvaluateMessage, so a
        /// message held while postponed is handled at once.
        /// </summary>
        public bool PostponeMessages
        {
            get { return _postponeMessages; }
            set
            {
                if (value != _postponeMessages)
                {
                    _postponeMessages = value;

                    if (!_postponeMessages)
                    {
                        EvaluateMessage();
                    }
                }
            }
        }

        protected bool _foreground;

        /// <summary>
        /// Read by HandleNotificationReceived to decide whether an arriving notification is marked
        /// for display.
        /// </summary>
        public bool Foreground
        {
            get { return _foreground; }
            set
            {
                if (value != _foreground)
                {
                    _foreground = value;
                }
            }
        }

        protected IConfigNotification _config;

        private static NotificationManager _instance;

        public static NotificationManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new NotificationManager();
                }

                return _instance;
            }
            protected set
            {
                _instance = value;
            }
        }

        public NotificationManager()
        {
        }

        /// <summary>
        /// Starts with messages postponed, so anything received before PostponeMessages is set to
        /// false waits as the pending message.
        /// </summary>
        public void Init(IMessageFactory messageFactory)
        {
            _postponeMessages = true;
            _messageFactory = messageFactory;

            _config = Ixsavik.Config.Instance<IConfigNotification>();

            // Each user change pushes the HashedUser tag to OneSignal through UpdateInstallation.
            User.UserChanged += UpdateInstallation;
        }

        public void RegisterPushToken()
        {
            // OneSignal shows nothing itself while the app is in focus, and its automatic
            // permission prompt is disabled; the app id comes from the _config that Init loads.
            OneSignal.Current.StartInit(_config.OneSignalAppId)
                         .InFocusDisplaying(OSInFocusDisplayOption.None)
                         .HandleNotificationReceived(HandleNotificationReceived)
                         .HandleNotificationOpened(HandleNotificationOpened)
                         .Settings(new System.Collections.Generic.Dictionary<string, bool>() { { "kOSSettingsKeyAutoPrompt", false }, { "kOSSettingsKeyInAppLaunchURL", false } })
                         .EndInit();
        }

        void UpdateInstallation(object sender, User user)
        {
            App.Core.Debug.Log.Console("Notifications: Installation updated");
            if (user.HashedUser != null)
            {
                OneSignal.Current.SendTag("HashedUser", user.HashedUser);
            }
        }

        /// <summary>
        /// Logs the pending message even while postponed, in which case it stays pending; otherwise
        /// display runs before execute and the slot is then cleared.
        /// </summary>
        public void EvaluateMessage()
        {
            if (_pendingMessage == null) { return; }

			Debug.Log.Console (_pendingMessage.ToString ());

            var message = _pendingMessage;

            if (_postponeMessages) { return; }

            if (message.MustDisplay)
            {
                message.Display();
            }

            if (message.MustExecute)
            {
                message.Execute();
            }

            _pendingMessage = null;
        }

        protected void AddMessage(string type, string content, int badge = 0, bool mustDisplay = false, bool mustExecute = false, string battleId = null)
        {
            var message = _messageFactory.CreateMessage(type);
            message.Content = content;
            message.Badge = badge;

            message.MustDisplay = mustDisplay;
            message.MustExecute = mustExecute;
            message.BattleId = battleId;

            // Only one message is kept: a new one replaces any pending message that has not been
            // evaluated yet.
            _pendingMessage = message;
            EvaluateMessage();
        }

		/// <summary>
		/// A received notification is displayed only if the app is in the foreground and is never
		/// executed; an opened one is executed but not displayed.
		/// </summary>
		public void HandleNotificationReceived(OSNotification notification)
		{
			HandleNotification (notification, Foreground, false);
		}

		public void HandleNotificationOpened(OSNotificationOpenedResult result)
		{
			HandleNotification (result.notification, false, true);
		}

		private void HandleNotification(OSNotification notification, bool mustDisplay, bool mustExecute)
		{
            if (notification == null) { return; }

            string message = "";
            string battleId = null;
            string type = "";
            int badge = notification.payload.badge;

            message = notification.payload.body;
            // A missing "type" leaves an empty type for the factory, and a missing "battleId"
            // leaves BattleId null.
            if (notification.payload.additionalData.ContainsKey("type")) {
                type = notification.payload.additionalData["type"].ToString();
            }
            if (notification.payload.additionalData.ContainsKey("battleId")) {
                battleId = notification.payload.additionalData["battleId"].ToString();
            }

			AddMessage(type, message, badge, mustDisplay, mustExecute, battleId);
		}
	}
}
