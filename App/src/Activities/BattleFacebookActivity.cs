/*
 * Sets up a portrait, single-top screen whose parent is BattleHomeActivity and which shows the
 * Facebook battle fragment. OnCreate runs the base setup, sets a localized title, and on a fresh
 * start puts a new fragment into content_frame. LayoutResource supplies the layout that holds that
 * frame.
 */
using Android.App;
using Android.OS;
using Android.Content.PM;
using App.Fragments;
using App.Helpers;
using Android.Support.V7.App;
using App.Core;

namespace App.Activities
{
    [Activity(Label = "BattleFacebook", ParentActivity = typeof(BattleHomeActivity), ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = Android.Content.PM.LaunchMode.SingleTop)]
    [MetaData("android.support.PARENT_ACTIVITY", Value = "ch.selrora.android.App.Activities.BattleHomeActivity")]
    public class BattleFacebookActivity : BaseActivity
    {
        /// <summary>
        /// Hosts the Facebook battle fragment; its parent for up navigation is BattleHomeActivity.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // Set on every create, including recreation, so the title is present even when the
            // fragment is restored rather than rebuilt.
            ActionBarTitle = TogetherStrings.Localize("BattleFacebookViewTitle");

            // Skipped on recreation, since the fragment manager restores the fragment itself.
            if (bundle == null)
            {
                BattleFacebookFragment fr = new BattleFacebookFragment();
                var ft = SupportFragmentManager.BeginTransaction();
                // Replace removes whatever fragment is already in content_frame before adding this
                // one.
                ft.Replace(Resource.Id.content_frame, fr);
                ft.Commit();
            }
        }

        /// <summary>
        /// The layout returned here must contain content_frame, because the transaction above
        /// targets that id.
        /// </summary>
        protected override int LayoutResource
        {
            get { return Resource.Layout.main_activity_view; }
        }
    }
}
