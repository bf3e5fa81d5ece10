using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Support.V4.App;
using App.Activities;
using App.Core;
using App.Core.Debug;
using App.Core.ViewModel;
using App.Fragments;
using LogSeverity = App.Core.Debug.Log.Severity;

namespace App.Activities
{
	/// <summary>
	/// Shows the ranking for the view model passed through GlobalNavigation.
	/// </summary>
	[Activity(Label = "Ranking", ScreenOrientation = ScreenOrientation.Portrait,
			LaunchMode = LaunchMode.SingleInstance)]
	public class RankingActivity : BaseActivity
	{
		protected override void OnCreate(Bundle bundle)
		{
			var viewModel = GlobalNavigation.GetParameter<RankingViewModel>(Intent);
			// Without its view model the screen cannot be rebuilt, so it finishes at once.
			// base.OnCreate is still called, with null so no saved fragments are restored.
			if (viewModel == null)
			{	// fixes the mysterious "android.content.ActivityNotFoundException: Unable to find explicit activity class {ch.togetherinswitzerland.android/ch.togetherinswitzerland.android.App.Activities.RankingActivity} have you declared this activity in your AndroidManifest.xml?" issue
				// when the app is not opened via the task manager
				base.OnCreate(null);
				App.Core.Debug.Log.Console("Cannot recover navigation, killing activity!!!");
				Finish();
				return;
			}
			base.OnCreate(bundle);
			// After recreation the fragment manager restores the existing ranking fragment; adding
			// a new one would stack a duplicate.
			if (bundle == null)
			{
				var frag = RankingFragment.NewInstance(viewModel);
				var transaction = SupportFragmentManager.BeginTransaction();
				transaction.Replace(Resource.Id.contentLayout, frag);
				transaction.Commit();
			}
		}

		protected override int LayoutResource
		{
			get
			{
				return Resource.Layout.ranking_activity;
			}
		}
	}
}
