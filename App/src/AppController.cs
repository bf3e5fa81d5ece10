/*
 * Sets up the app's process-wide services from an Android application context. Instance lazily
 * creates one shared controller. Init registers the context, navigation, dialog and preference
 * services in the SimpleIoc container, creates the SQLite tables, builds the view-model locator,
 * and starts analytics, Facebook app events, crash reporting and push notifications before setting
 * Ready. Locator stays null until Init has run. Language changes set LanguageHasChanged and update
 * the analytics language, and ShowRootActivity restarts navigation at the home screen.
 */
using System;

using Android.Content;

using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Views;

using Ixsavik;
using Ixsavik.Language;
using Ixsavik.Storage;
using Ixsavik.Toolkit.Services;

using App.Activities;
using App.Core;
using App.Core.Debug;
using App.Core.Model;
using App.Core.ViewModel;
using App.Core.Notification;
using App.Notification;

using Xamarin.Facebook;
using Xamarin.Facebook.AppEvents;

using HockeyApp.Android;
using HockeyApp.Android.Metrics;

namespace App
{
	public class AppController
	{
		private static ViewModelLocator _locator;

		private static AppController _instance;

		public static AppController Instance
		{
			get
			{
				if (_instance == null) {
					_instance = new AppController();
				}
				return _instance;
			}
		}

		public void Init(Context applicationContext)
		{

			// Ready is set only on Init's last line, so a call after a finished run returns at
			// once, while a run that threw partway starts again from the top.
			if (Ready) {
				Log.Console("AppController:Init is ready, nothing to do");
				return;
			}
			Log.Console("AppController:Initalizing variable");

			// SimpleIoc container, containing all the services
			if (!SimpleIoc.Default.IsRegistered<Context>()) {
				// Each service is registered only if the container has none yet, so a registration
				// made earlier is kept rather than replaced.
				SimpleIoc.Default.Register<Context>(() => {
					return applicationContext;
				});
			}

			Config.Register(typeof(Settings));

			// Language Helper
			Locale.Instance.Init();
			// Subscribed after Locale is initialised, so HandleLanguageChange only reacts to later
			// changes; the starting language is copied into analytics below.
			Locale.Instance.LanguageChanged += HandleLanguageChange;

			// SqlLite create table
			SQLiteManager.SyncConnection.CreateTable<User>();
			SQLiteManager.SyncConnection.CreateTable<LevelAttempt>();
			SQLiteManager.SyncConnection.CreateTable<Answer>();
			SQLiteManager.SyncConnection.CreateTable<AnsweredOpinion>();
			SQLiteManager.SyncConnection.CreateTable<Fight>();
			SQLiteManager.SyncConnection.CreateTable<FightAnswer>();

			var nav = new NavigationService();

			// The string keys are the names callers pass to the navigation service to open each
			// activity, so a key must match exactly.
			nav.Configure("PageTopics", typeof(TopicsActivity));
			nav.Configure("PageTopic", typeof(TopicActivity));
			nav.Configure("PageRSSFeedItems", typeof(RSSFeedItemsActivity));
			nav.Configure("PageUsefulLinks", typeof(UsefulLinksActivity));
			nav.Configure("PageQuiz", typeof(QuizActivity));
			nav.Configure("PageLogin", typeof(LoginActivity));
			nav.Configure("PageRanking", typeof(RankingActivity));
			nav.Configure("RankingTopicsPage", typeof(RankingTopicsActivity));
			nav.Configure("PageQuizResult", typeof(ResultActivity));
			nav.Configure("PageProfileEdit", typeof(ProfileEditingActivity));
			nav.Configure("ProfilePage", typeof(ProfileActivity));
			nav.Configure("PageContribute", typeof(ContributeActivity));
			nav.Configure("BattleHomePage", typeof(BattleHomeActivity));
			nav.Configure("BattleMatchPage", typeof(BattleActivity));
			nav.Configure("BattleResultPage", typeof(BattleResultActivity));
			nav.Configure("BattleHistoryResultPage", typeof(BattleHistoryResultActivity));
			nav.Configure("BattleFacebookFriendsPage", typeof(BattleFacebookActivity));
			nav.Configure("BattleHistoryPage", typeof(BattleHistoryActivity));
			nav.Configure("BattleSearchPage", typeof(BattleSearchActivity));
			nav.Configure("PageFavoriteFurtherInfos", typeof(FavoriteFurtherInfosActivity));
			nav.Configure("PageFavoriteFurtherInfo", typeof(FavoriteFurtherInfoActivity));
			nav.Configure("PageAbout", typeof(AboutActivity));
			nav.Configure("ChangeLanguagePage", typeof(SelectLanguageActivity));

			// NavigationService
			if (!SimpleIoc.Default.IsRegistered<INavigationService>()) {
				SimpleIoc.Default.Register<INavigationService>(() => { return nav; });
			}

			var dialog = new DialogService();
			// DialogService
			if (!SimpleIoc.Default.IsRegistered<IDialogService>()) {
				SimpleIoc.Default.Register<IDialogService>(() => { return dialog; });
			}

			// PreferenceStorage
			var preferenceStorage = new PreferenceStorage();
			if (!SimpleIoc.Default.IsRegistered<IPreferenceStorage>()) {
				SimpleIoc.Default.Register<IPreferenceStorage>(() => { return preferenceStorage; });
			}

			// ViewModelLocator
			_locator = new ViewModelLocator();

			AnalyticsHelper.Instance.Init();
			// CultureInfo.Name gives a culture name such as "en-US", which becomes the analytics
			// language.
			AnalyticsHelper.Instance.Language = Locale.Instance.CultureInfo.Name;

			FacebookSdk.SdkInitialize(applicationContext);
			// The context may not be the custom application class. In that case Facebook app
			// activation and metrics registration are skipped, but crash reporting still registers
			// with the plain context.
			TogetherApplication application = applicationContext as TogetherApplication;
			if (application != null) {
				AppEventsLogger.ActivateApp(application);
			}



			// CrashManager and MetricsManager
			var appId = "YOUR_HOCKEYAPP_APP_ID";
			var crashListener = new CustomCrashManagerListener();
			CrashManager.Register(applicationContext, appId, crashListener);
			if (application != null) {
				MetricsManager.Register(application, appId);
			}

			// Crash reports carry the hashed user id once a user with a non-empty hash is set. A
			// user with an empty hash leaves the previous id in place.
			User.UserChanged += (object sender, User user) => {
				if (!string.IsNullOrEmpty(user.HashedUser)) {
					crashListener.CustomUserId = user.HashedUser;
				}
			};


			// The notification manager gets its message factory before the push token is
			// registered.
			NotificationManager.Instance.Init(new MessageFactory());
			NotificationManager.Instance.RegisterPushToken();


			Ready = true;

		}

		public ViewModelLocator Locator
		{
			get {
				return _locator;
			}
		}

		public bool Ready
		{
			get;
			set;
		}

		public bool LanguageHasChanged
		{
			get;
			set;
		}

		/// <summary>
		/// LanguageHasChanged is only ever set to true here and is not cleared anywhere in this
		/// class.
		/// </summary>
		private void HandleLanguageChange(object sender, EventArgs e)
		{
			LanguageHasChanged = true;

			AnalyticsHelper.Instance.Language = Locale.Instance.CultureInfo.Name;
		}

		public void ShowRootActivity(Context context)
		{
			var toHome = new Intent(context, typeof(HomeActivity));
			// NewTask together with ClearTask empties the existing task, so HomeActivity starts as
			// the only activity. NewTask also allows starting from a context that is not an
			// activity.
			toHome.AddFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
			context.StartActivity(toHome);
		}

		private class CustomCrashManagerListener : CrashManagerListener
		{
			public string CustomUserId
			{
				get;
				set;
			}

			/// <summary>
			/// Returning true uploads crash reports without asking the user first.
			/// </summary>
			public override bool ShouldAutoUploadCrashes()
			{
				return true;
			}

			/// <summary>
			/// Reports the id from the UserChanged handler in Init; it is null until a user with a
			/// hash appears.
			/// </summary>
			public override string UserID
			{
				get {
					return CustomUserId;
				}
			}
		}
	}
}
