/*
 * Hosts the list of favorite further infos. On first creation, and whenever a new intent reaches
 * the single-top instance, it sets the localized title and replaces content_frame with a fresh
 * FavoriteFurtherInfosFragment. A repeated launch therefore shows the list from a new fragment.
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

namespace App.Activities
{
	[Activity(Label = "FavoriteFurtherInfos", ParentActivity = typeof(HomeActivity), ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = Android.Content.PM.LaunchMode.SingleTop)]
	[MetaData("android.support.PARENT_ACTIVITY", Value = "ch.selrora.android.App.Activities.HomeActivity")]
	public class FavoriteFurtherInfosActivity : BaseActivity
	{
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			// A restored instance keeps its saved fragment instead of receiving a new one.
			if (savedInstanceState == null)
			{
				CreateAndDisplayFragment();
			}
		}

		/// <summary>
		/// Single-top launch mode routes a repeat launch here instead of creating a second
		/// activity.
		/// </summary>
		protected override void OnNewIntent(Android.Content.Intent intent)
		{
			base.OnNewIntent(intent);

			CreateAndDisplayFragment();
		}

		private void CreateAndDisplayFragment()
		{
			ActionBarTitle = TogetherStrings.Localize("FavoriteFurtherInfoTitle");

			var favoriteFurtherInfosFragment = FavoriteFurtherInfosFragment.NewInstance();
			var fragmentTransaction = SupportFragmentManager.BeginTransaction();
			fragmentTransaction.Replace(Resource.Id.content_frame, favoriteFurtherInfosFragment);
			fragmentTransaction.Commit();
		}

		protected override int LayoutResource
		{
			get { return Resource.Layout.main_activity_view; }
		}
	}
}
