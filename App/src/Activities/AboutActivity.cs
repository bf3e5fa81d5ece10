/*
 * Hosts the about screen. It gives the base class a layout id and puts a new AboutFragment into
 * the content_frame container. This happens on first creation and again whenever a new intent
 * reaches the single-top instance.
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
using App.Core.Helpers;
using Android.Content;

namespace App.Activities
{
	[Activity(Label = "About", ParentActivity = typeof(HomeActivity), ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = Android.Content.PM.LaunchMode.SingleTop)]
	[MetaData("android.support.PARENT_ACTIVITY", Value = "ch.selrora.android.App.Activities.HomeActivity")]
	public class AboutActivity : BaseActivity
	{
		protected override int LayoutResource
		{
			// The transactions below replace into content_frame, so the layout returned here must
			// contain that container.
			get { return Resource.Layout.main_activity_view; }
		}

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			// A non-null bundle means recreation, and the fragment manager restores the existing
			// fragment. Adding one here would throw away that restored state.
			if (savedInstanceState == null)
			{
				CreateAndDisplayFragment();
			}
		}

		protected override void OnNewIntent(Intent intent)
		{
			base.OnNewIntent(intent);

			CreateAndDisplayFragment();
		}

		private void CreateAndDisplayFragment()
		{
			var aboutFragment = new AboutFragment();
			var fragmentTransaction = SupportFragmentManager.BeginTransaction();
			fragmentTransaction.Replace(Resource.Id.content_frame, aboutFragment);
			fragmentTransaction.Commit();
		}
	}
}
