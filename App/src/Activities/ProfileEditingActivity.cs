/*
 * Hosts profile editing. It sets a localized title on every creation and, only on first creation,
 * places a new ProfileEditingFragment in content_frame. Its parent is the home activity, and the
 * resize soft-input mode shrinks the window when the keyboard opens.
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
    [Activity(Label = "ProfileEditing", ParentActivity = typeof(HomeActivity), ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = Android.Content.PM.LaunchMode.SingleTop, WindowSoftInputMode = SoftInput.AdjustResize)]
    [MetaData("android.support.PARENT_ACTIVITY", Value = "ch.selrora.android.App.Activities.HomeActivity")]
    public class ProfileEditingActivity : BaseActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            ActionBarTitle = TogetherStrings.Localize("ProfileEditingTitle");

            // On recreation the fragment manager restores the existing fragment, so none is added.
            if (bundle == null)
            {
                ProfileEditingFragment fr = new ProfileEditingFragment();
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
