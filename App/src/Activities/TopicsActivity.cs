/*
 * Hosts the quiz-mode topics list in the shared fragment container and sets the localized action
 * bar title. A new list fragment is built on first creation and again on each new intent delivered
 * to the existing instance, while after recreation the fragment manager keeps the restored one.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using App.Fragments;
using Android.Widget;
using Android.Support.V7.Widget;
using App.Views;
using Android.Views;
using App.Core.ViewModel;
using App.Core.Debug;
using App.Core;

namespace App.Activities
{
    [Activity(Label = "Topics", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTop, ParentActivity = typeof(HomeActivity))]
    [MetaData("android.support.PARENT_ACTIVITY", Value = "ch.togetherinswitzerland.android.App.Activities.HomeActivity")]
    public class TopicsActivity : BaseActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // A null bundle means first creation; after recreation the earlier fragment is
            // restored, so building another here would duplicate it.
            if (bundle == null)
            {
                CreateAndDisplayFragment();
            }
        }

        /// <summary>
        /// With SingleTop, up-navigation from a topic reaches the existing instance here, so the
        /// list fragment and title are rebuilt.
        /// </summary>
        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);

            CreateAndDisplayFragment();
        }

        /// <summary>
        /// Replace removes whatever fragment the container holds, so repeated calls from
        /// OnNewIntent leave one list rather than stacking them.
        /// </summary>
        private void CreateAndDisplayFragment(){
            ActionBarTitle = TogetherStrings.Localize("TopicsTitle");

            var fragment = TopicsFragment.NewInstance(TopicsViewModel.TopicsMode.Quiz);
            var ft = SupportFragmentManager.BeginTransaction();
            ft.Replace(Resource.Id.FragmentContent, fragment);

            ft.Commit();
        }

        protected override int LayoutResource
        {
            get
            {
                // Shares the layout used by TopicActivity.
                return Resource.Layout.Activity_Topic;
            }
        }
    }
}
