/*
 * Hosts language selection. On first creation, and on each new intent to the single-top instance,
 * it replaces content_frame with a new SelectLanguageFragment. The title uses the home title key
 * rather than one of its own.
 */
using System;
using Android.App;
using Android.OS;
using Android.Content.PM;
using Android.Views;
using App.Core;
using App.Fragments;
using App.Helpers;
using Android.Support.V7.App;
using Android.Content;
using App.Core.Helpers;

namespace App.Activities
{
	[Activity(Label = "SelectLanguage", ParentActivity = typeof(HomeActivity), ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = Android.Content.PM.LaunchMode.SingleTop)]
	[MetaData("android.support.PARENT_ACTIVITY", Value = "ch.selrora.android.App.Activities.HomeActivity")]
	public class SelectLanguageActivity : BaseActivity
	{
		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			// Skipped on recreation, where the fragment manager brings back the existing fragment.
			if (bundle == null)
			{
				CreateAndDisplayFragment();
			}
		}

		protected override void OnNewIntent(Intent intent)
		{
			base.OnNewIntent(intent);

			// Always replaces the fragment, so a repeat launch shows a fresh selection screen.
			CreateAndDisplayFragment();
		}

		private void CreateAndDisplayFragment()
		{
			ActionBarTitle = TogetherStrings.Localize("HomeTitle");

			var selectLanguageFragment = SelectLanguageFragment.NewInstance();
			var fragmentTransaction = SupportFragmentManager.BeginTransaction();
			fragmentTransaction.Replace(Resource.Id.content_frame, selectLanguageFragment);
			fragmentTransaction.Commit();
		}

		protected override int LayoutResource
		{
			get { return Resource.Layout.main_activity_view; }
		}
	}
}
