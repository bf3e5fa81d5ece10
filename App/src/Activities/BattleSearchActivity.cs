/*
 * Sets up a portrait, single-top screen under BattleHomeActivity that shows the battle search
 * fragment. OnCreate runs the base setup and sets the title on every create. Only a fresh start
 * swaps a new search fragment into content_frame.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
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
	[Activity(Label = "BattleSearchActivity", ParentActivity = typeof(BattleHomeActivity), ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = Android.Content.PM.LaunchMode.SingleTop)]
	[MetaData("android.support.PARENT_ACTIVITY", Value = "ch.selrora.android.App.Activities.BattleHomeActivity")]
	public class BattleSearchActivity : BaseActivity
	{
		/// <summary>
		/// Hosts the opponent search fragment under a localized title.
		/// </summary>
		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			// Runs before the bundle check, so a recreated activity also gets its title.
			ActionBarTitle = TogetherStrings.Localize("BattleSearchTitle");

			// Restored instances keep their existing fragment, so no new one is added.
			if (bundle == null)
			{
				BattleSearchFragment fr = new BattleSearchFragment();
				var ft = SupportFragmentManager.BeginTransaction();
				ft.Replace(Resource.Id.content_frame, fr);
				// Commit schedules the transaction rather than running it at once.
				ft.Commit();
			}
		}

		protected override int LayoutResource
		{
			// Must contain content_frame, the container the fragment transaction above uses.
			get { return Resource.Layout.main_activity_view; }
		}
	}
}
