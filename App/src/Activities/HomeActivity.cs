/*
 * Portrait-only home screen that places a HomeFragment into the FragmentContent container of the
 * Activity_Home layout. SingleTop reuses an instance that is already on top of the task instead of
 * stacking a new one, and AdjustResize shrinks the window when the soft keyboard opens.
 */
using Android.App;
using Android.OS;

using Android.Content.PM;
using Android.Support.V7.App;
using Android.Support.V7.Widget;

using Android.Views;
using Android.Widget;

using App.Views;
using App.Fragments;
using App.Core.Debug;
using App.Core.ViewModel;
using App.Core.Helpers;
using App.Core.Notification;

using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;

using Ixsavik.Language;
using Ixsavik.Storage;


namespace App.Activities
{
    [Activity(Label = "Home", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTop, WindowSoftInputMode = SoftInput.AdjustResize)]


    public class HomeActivity : BaseActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Only on a fresh start. After recreation the fragment manager restores the existing
            // fragment, so adding it again would create a duplicate.
            if (savedInstanceState == null)
            {
                HomeFragment homefragment = new HomeFragment();

                var ft = SupportFragmentManager.BeginTransaction();
                ft.Replace(Resource.Id.FragmentContent, homefragment);
                ft.Commit();
          
            }
        }

       
        protected override int LayoutResource
        {
            get
            {
 
                return Resource.Layout.Activity_Home;
            }
        }
    }
}
