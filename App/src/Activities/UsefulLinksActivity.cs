/*
 * Shows the useful links screen with a localized title and a new UsefulLinksFragment in
 * content_frame. Both are built on first creation, and again whenever a new intent reaches the
 * single-top instance instead of starting a second copy of the activity.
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

namespace App.Activities
{
    [Activity(Label = "UsefulLinks", ParentActivity = typeof(HomeActivity), ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = Android.Content.PM.LaunchMode.SingleTop)]
    [MetaData("android.support.PARENT_ACTIVITY", Value = "ch.selrora.android.App.Activities.HomeActivity")]
    public class UsefulLinksActivity : BaseActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // With saved state, the fragment manager restores the existing fragment, so nothing is
            // added.
            if (bundle == null)
            {
                CreateAndDisplayFragment();
            }
        }

		protected override void OnNewIntent(Intent intent)
		{
            base.OnNewIntent(intent);

            // Replace swaps out whatever fragment is present, so repeated intents never stack
            // fragments.
            CreateAndDisplayFragment();
		}

        private void CreateAndDisplayFragment()
        {
            ActionBarTitle = TogetherStrings.Localize("UsefulLinksTitle");

            var usefulLinksFragment = UsefulLinksFragment.NewInstance();
            var fragmentTransaction = SupportFragmentManager.BeginTransaction();
            fragmentTransaction.Replace(Resource.Id.content_frame, usefulLinksFragment);
            fragmentTransaction.Commit();
        }

		protected override int LayoutResource
        {
            get { return Resource.Layout.main_activity_view; }
        }
    }
}
