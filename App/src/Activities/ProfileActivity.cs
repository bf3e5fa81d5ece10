/*
 * Opens either the profile screen or the login screen, depending on whether the current user is a
 * valid member. The membership check and the title run on every creation. The fragment, a
 * ProfileFragment or a LoginTabsFragment, goes into content_frame only when there is no saved
 * state. The resize soft-input mode shrinks the window for the keyboard.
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

namespace App.Activities
{
    [Activity(Label = "Profile", ParentActivity = typeof(HomeActivity), ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = Android.Content.PM.LaunchMode.SingleTop, WindowSoftInputMode = SoftInput.AdjustResize)]
    [MetaData("android.support.PARENT_ACTIVITY", Value = "ch.selrora.android.App.Activities.HomeActivity")]
    public class ProfileActivity : BaseActivity
    {
		protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // Membership is read once, at creation. Nothing in this class switches fragments if it
            // changes later.
            if (Core.Model.User.CurrentUser.IsValidMember)
            {
                ActionBarTitle = TogetherStrings.Localize("ProfileTitle");

                if (bundle == null)
                {
                    ProfileFragment fr = new ProfileFragment();
                    var ft = SupportFragmentManager.BeginTransaction();
                    ft.Replace(Resource.Id.content_frame, fr);
                    ft.Commit();
                }
            }
            else
            {
                ActionBarTitle = TogetherStrings.Localize("LoginTitle");

                if (bundle == null)
                {
                    var loginTabsFragment = LoginTabsFragment.NewInstance(true);

                    var ft = SupportFragmentManager.BeginTransaction();
                    ft.Replace(Resource.Id.content_frame, loginTabsFragment);
                    ft.Commit();
                }
            }
		}

        protected override int LayoutResource
        {
            get { return Resource.Layout.main_activity_view; }
        }
    }
}
