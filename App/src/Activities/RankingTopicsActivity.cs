/*
 * Shows topics in ranking mode. A TopicsFragment created with TopicsMode.Ranking fills
 * content_frame on first creation, under a localized ranking title.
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
using App.Core.ViewModel;

namespace App.Activities
{
	[Activity(Label = "RankingTopics", ParentActivity = typeof(HomeActivity), ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = Android.Content.PM.LaunchMode.SingleTop)]
	[MetaData("android.support.PARENT_ACTIVITY", Value = "ch.selrora.android.App.Activities.HomeActivity")]
	public class RankingTopicsActivity : BaseActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // Set on every creation, including recreation, whereas the fragment is added only on
            // first creation.
            ActionBarTitle = TogetherStrings.Localize("RankingTitle");

            if (bundle == null)
            {
	            // The mode is fixed here, and this activity reads nothing from its intent.
	            TopicsFragment fr = TopicsFragment.NewInstance(TopicsViewModel.TopicsMode.Ranking);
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
