/*
 * Hosts the contribution screen. It sets a localized title and replaces content_frame with a new
 * ContributeFragment, both on first creation and on each new intent delivered to the single-top
 * instance. The resize soft-input mode shrinks the window when the keyboard opens, so the
 * fragment's content is laid out above it.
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
    [Activity(ParentActivity = typeof(HomeActivity), ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = Android.Content.PM.LaunchMode.SingleTop, WindowSoftInputMode = SoftInput.AdjustResize)]
    [MetaData("android.support.PARENT_ACTIVITY", Value = "ch.selrora.android.App.Activities.HomeActivity")]
    public class ContributeActivity : BaseActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            
            if (bundle == null)
            {
                CreateAndDisplayFragment();
            }
        }

		protected override void OnNewIntent(Intent intent)
		{
            base.OnNewIntent(intent);
			// A new intent always rebuilds the fragment, which discards anything entered into the
			// previous one.
			CreateAndDisplayFragment();
		}

        private void CreateAndDisplayFragment()
        {
			ActionBarTitle = TogetherStrings.Localize("ContributeTitle");

            var contributeFragment = new ContributeFragment();
            var fragmentTransaction = SupportFragmentManager.BeginTransaction();
            fragmentTransaction.Replace(Resource.Id.content_frame, contributeFragment);
            fragmentTransaction.Commit();
        }

        protected override int LayoutResource
        {
            get { return Resource.Layout.main_activity_view; }
        }
    }
}
