/*
 * Shows one favorite further-info entry. The FavoriteFurtherInfoViewModel is read back from the
 * intent via GlobalNavigation and handed to a new FavoriteFurtherInfoFragment on first creation.
 * If the view model is missing, the activity logs and finishes at once.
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
using App.Core.ViewModel;
using App.Core.Helpers;

namespace App.Activities
{
	[Activity(ParentActivity = typeof(FavoriteFurtherInfosActivity), ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = Android.Content.PM.LaunchMode.SingleTop)]
	[MetaData("android.support.PARENT_ACTIVITY", Value = "ch.selrora.android.App.Activities.FavoriteFurtherInfosActivity")]
	public class FavoriteFurtherInfoActivity : BaseActivity
	{
		protected override void OnCreate(Bundle bundle)
		{
			Core.Debug.Log.Console("FavoriteFurtherInfoActivity: OnCreate");
			var favoriteFurtherInfoViewModel = GlobalNavigation.GetParameter<FavoriteFurtherInfoViewModel>(Intent);

			// Base OnCreate is still required before Finish. Null keeps saved fragments that
			// needed the view model from being restored.
			if (favoriteFurtherInfoViewModel == null)
			{
				// It cannot navigate
				base.OnCreate(null);
				Core.Debug.Log.Console("Cannot recover navigation, killing activity!!!");
				this.Finish(); // Cannot recover navigate, kill this activity!
				return;
			}

			base.OnCreate(bundle);
			// Uses the same title key as its parent activity, FavoriteFurtherInfosActivity.
			ActionBarTitle = TogetherStrings.Localize("FavoriteFurtherInfoTitle");

			if (bundle == null)
			{
				FavoriteFurtherInfoFragment fr = FavoriteFurtherInfoFragment.NewInstance(favoriteFurtherInfoViewModel);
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
