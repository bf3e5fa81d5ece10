/*
 * Shows one topic. It reads the TopicViewModel passed through GlobalNavigation in the launching
 * intent, uses the model's display name as the bar title, and hosts a TopicFragment built from
 * that view model. Up navigation targets TopicsActivity through the manifest parent declaration.
 */
using System;

using Android.App;
using Android.Content.PM;
using Android.OS;
using App.Core.Debug;
using App.Core.ViewModel;
using App.Fragments;

namespace App.Activities
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTop, ParentActivity = typeof(TopicsActivity))]
    [MetaData("android.support.PARENT_ACTIVITY", Value = "ch.togetherinswitzerland.android.App.Activities.TopicsActivity")]
    public class TopicActivity : BaseActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            Log.Console("TopicActivity: OnCreate");
            TopicViewModel topicViewModel = GlobalNavigation.GetParameter<TopicViewModel>(Intent);

            // The parameter can be missing, for example after the process was restarted.
            // base.OnCreate must still run because Android requires it before the activity can
            // finish. Passing null stops old fragments from being restored.
            if (topicViewModel == null)
            {
                base.OnCreate(null);

                Log.Console(message: "Cannot recover navigation, killing activity!!!");
                Finish();
                return;
            }
            base.OnCreate(bundle);
            ActionBarTitle = topicViewModel.Model.DisplayName;

            // Creates the fragment only on a fresh start, because a restored bundle already brings
            // back the existing fragment.
            if (bundle == null)
            {
                TopicFragment topicFragment = TopicFragment.NewInstance(topicViewModel);

                var ft = SupportFragmentManager.BeginTransaction();
                ft.Replace(Resource.Id.FragmentContent, topicFragment);

                ft.Commit();
            }
        }

        protected override int LayoutResource
        {
            get
            {
                return Resource.Layout.Activity_Topic;
            }
        }
    }
}
