/*
 * Entry point from the launcher and from view intents with the together scheme. It shows a splash
 * fragment and, once LaunchHomeActivity is called, moves on to the home screen or to language
 * selection.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using App.Core;
using App.Fragments;
using App.Activities;

namespace App.Activities
{
	[Activity(Theme="@style/SplashTheme", MainLauncher = true, Icon = "@drawable/ic_launcher", ScreenOrientation = ScreenOrientation.Portrait), IntentFilter(new []{Intent.ActionView}, DataScheme="together", Categories=new []{Intent.CategoryDefault, Intent.CategoryBrowsable})]
	public class SplashActivity : BaseActivity
	{
		// Launches the startup task
		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			// A main launcher intent that arrives while this activity is not the task root means
			// the app's task already exists, so this copy closes instead of starting the app a
			// second time.
			if (!IsTaskRoot)
			{
				// Added to prevent the app from being launched twice. Issue : http://stackoverflow.com/questions/19580606/app-launches-twice-if-players-launches-it-while-android-museum-app-is-running?rq=1
				var intentAction = this.Intent.Action;
				bool intentCategoryIsLauncher = Intent.HasCategory(Intent.CategoryLauncher);
				if (!string.IsNullOrEmpty(intentAction) && intentCategoryIsLauncher && intentAction.Equals(Intent.ActionMain))
				{
					Finish();
					return;
				}
			}

			if (bundle == null)
			{
				var splash = new SplashFragment();
				var fragmentTransaction = SupportFragmentManager.BeginTransaction();
				fragmentTransaction.Replace(Resource.Id.contentLayout, splash);
				fragmentTransaction.Commit();
			}
		}

		public void LaunchHomeActivity()
		{
			Type nextActivityType;
			// Language selection is shown until the stored user choice reports true.
			if (LocalStorageHelper.Instance.GetUserSelectedLanguage() == true)
			{
				nextActivityType = typeof(HomeActivity);
			}
			else
			{
				nextActivityType = typeof(SelectLanguageActivity);
			}
			var intent = new Intent(this, nextActivityType);
			// Finishing here keeps the splash screen out of the back stack of the next screen.
			Finish();
			StartActivity(intent);
			OverridePendingTransition(Resource.Animation.FadeIn, Resource.Animation.FadeOut);
		}

		protected override int LayoutResource
		{
			get
			{
				return Resource.Layout.splash_activity;
			}
		}
	}
}
