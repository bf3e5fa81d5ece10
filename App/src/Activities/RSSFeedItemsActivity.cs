/*
 * Lists the items of one RSS feed. The RSSFeedItemsViewModel comes from the intent via
 * GlobalNavigation. It supplies the action bar title through NavigationTitle and is passed to a
 * new RSSFeedItemsFragment on first creation. Without a view model the activity logs and finishes.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Support.V7.App;
using Android.Views;
using App.Core;
using App.Core.Helpers;
using App.Core.ViewModel;
using App.Fragments;
using App.Helpers;
using System;

namespace App.Activities
{
    [Activity(ParentActivity = typeof(HomeActivity), ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = Android.Content.PM.LaunchMode.SingleTop)]
    [MetaData("android.support.PARENT_ACTIVITY", Value = "ch.selrora.android.App.Activities.HomeActivity")]
    public class RSSFeedItemsActivity : BaseActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
			Core.Debug.Log.Console("RSSFeedItemsActivity: OnCreate");
            var rssFeedItemsViewModel = GlobalNavigation.GetParameter<RSSFeedItemsViewModel>(Intent);

			// Base OnCreate must run even when aborting. Null keeps saved fragments that need the
			// view model from being restored.
			if (rssFeedItemsViewModel == null)
			{
				// It cannot navigate
				base.OnCreate(null);
				Core.Debug.Log.Console("Cannot recover navigation, killing activity!!!");
				this.Finish(); // Cannot recover navigate, kill this activity!
				return;
			}

            base.OnCreate(bundle);
            // The title comes from the view model rather than a localized key, so it varies per
            // feed.
            ActionBarTitle = rssFeedItemsViewModel.NavigationTitle;

            if (bundle == null)
            {
                RSSFeedItemsFragment fr = RSSFeedItemsFragment.NewInstance(rssFeedItemsViewModel);
                var ft = SupportFragmentManager.BeginTransaction();
                ft.Replace(Resource.Id.content_frame, fr);
                ft.Commit();
            }
        }

        protected override int LayoutResource
        {
            get { return Resource.Layout.main_activity_view; }
        }
    }
}
